/*
 * When the object starts, plays an attack sound effect and spawns the PT_G1 prefab as a child at
 * this object's position. IsOpen prevents a repeated Open call from spawning a second copy.
 */
using UnityEngine;

public class CardsMovTextMAX : MonoBehaviour {

    private GameObject PT1_obj;
    private bool IsOpen;

    /// <summary>
    /// Initialization
    /// </summary>
    void Start () {
        Open();
    }

    // Update is called once per frame
    void Update () {

    }

    void Open() {
        if (IsOpen == false) {
            IsOpen = true;

            EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Atk_W);

            //--動的読込
            PT1_obj = (GameObject)Instantiate (Resources.Load ("Prefabs/Card/_Hoshi/PT_G1"));
            //--UI系はParentを登録しないと表示がおかしくなるので登録
            PT1_obj.transform.parent = this.gameObject.transform;
            PT1_obj.transform.position = this.gameObject.transform.position;
        }
    }

}
