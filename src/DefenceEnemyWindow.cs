/*
 * Keeps a UI element positioned over a 3D object. Each frame it projects a point 2.5 units above
 * the parent through the view camera and re-centres the resulting screen position. It then writes
 * that position as this object's local position. Initialize must supply both the parent and the
 * camera; without a parent, the element stays where it is.
 */
using UnityEngine;

public class DefenceEnemyWindow : MonoBehaviour {

    private GameObject m_parent;
    private Camera     m_viewCamera;
    private Vector3    m_worldPos;

    //-------------------------------------------------------------------------------
    /*
     * Public関数
     */
    //-------------------------------------------------------------------------------
    public void Initialize(GameObject parent, Camera viewCamera)
    {
        m_parent = parent;
        m_viewCamera = viewCamera;
    }

    //-------------------------------------------------------------------------------
    /*
     * mono
     */
    //-------------------------------------------------------------------------------
    void Start () {
	}
	
	// Update is called once per frame
	void Update () {
        if (m_parent != null)
        {
            Vector3 pp = m_parent.transform.position + new Vector3(0, 2.5f, 0);

            //2D空間座標に変換
            Vector3 scpos = m_viewCamera.WorldToScreenPoint(pp);
            // Screen points are measured from the lower-left corner, so subtracting half the UI
            // screen size moves the origin to the centre. For example, pixel (800, 450) on a
            // 1600x900 screen becomes (0, 0). z keeps the depth from the view camera.
            Vector3 screenPos = new Vector3(scpos.x - EL_Singleton<GameManager>.GetInstance().UICamera.GetScreenWidth() / 2f,
                                            scpos.y - EL_Singleton<GameManager>.GetInstance().UICamera.GetScreenHeight() / 2f,
                                            scpos.z
                                            );

            this.gameObject.transform.localPosition = screenPos;

        }
	}
}
