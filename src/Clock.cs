/*
 * Sets three clock hands to the system's local time by rotating each one about its local z axis.
 * Initialize applies the time once, and Update applies it again every frame.
 */
using UnityEngine;

public class Clock : MonoBehaviour {

    // 短針
    [SerializeField]
    GameObject m_hourHand;
    // 長針
    [SerializeField]
    GameObject m_minuteHand;
    // 秒針
    [SerializeField]
    GameObject m_secondHand;

    //-------------------------------------------------------------------------------
    /*
     * Public関数
     */
    //-------------------------------------------------------------------------------
    public void Initialize()
    {
        UpdateClockHand();
    }

    //-------------------------------------------------------------------------------
	/*
	 * mono
	 */
    //-------------------------------------------------------------------------------
	void Update () {
        UpdateClockHand();
	}
    //-------------------------------------------------------------------------------
	/*
	 * private関数
	 */
    //-------------------------------------------------------------------------------
    void UpdateClockHand()
    {
        //-------------------------------------------------------------
        // 現在時刻を取得
        //-------------------------------------------------------------
        System.DateTime dt = System.DateTime.Now;
        int hour = dt.Hour;
        int min = dt.Minute;
        int sec = dt.Second;

        //-------------------------------------------------------------
        // 現在時刻の時 分 秒から各針の　z回転を求める
        // rotation.z
        //-------------------------------------------------------------
        float hourAng = (hour % 12) * -30.0f + (min % 60) * -0.5f;
        float minAng = (min % 60) * -6.0f;
        // Only whole seconds and minutes are used, so the second and minute hands step 6 degrees
        // at a time instead of sweeping smoothly.
        float secAng = (sec % 60) * -6.0f;

        // AngleAxis about (0,0,1) replaces the whole local rotation, so any earlier tilt on a hand
        // is discarded.
        m_hourHand.transform.localRotation = Quaternion.AngleAxis(hourAng, new Vector3(0, 0, 1));
        m_minuteHand.transform.localRotation = Quaternion.AngleAxis(minAng, new Vector3(0, 0, 1));
        m_secondHand.transform.localRotation = Quaternion.AngleAxis(secAng, new Vector3(0, 0, 1));
    }
}
