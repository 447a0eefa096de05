using UnityEngine;

public class CardsMovEventControll : MonoBehaviour {

    private GameObject last_gui;

    /// <summary>
    /// Initialization
    /// </summary>
    void Start () {
 }

    // Update is called once per frame
    void Update () {
 }

    /// <summary>
    /// Called by name, through a message, and has no other caller in this file. Each call creates
    /// another result UI.
    /// </summary>
    void On3DGUI() {
            last_gui = (GameObject)Instantiate(Resources.Load("Prefabs/Card/_Hoshi/Gousei_3DUI"));
            last_gui.transform.parent = this.gameObject.transform;

    }

}
