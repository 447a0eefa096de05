/*
 * SS card view whose three-argument Setup applies the base stamp logic, then sets the character
 * and background textures. Its helpers hide the inside frame or show the SS icon light, and
 * DisableInsideFrame expects insideFrameObject to be assigned.
 */
using UnityEngine;

public class cardStatusView_CardSS : cardStatusView_Card {
    [SerializeField]
    private GameObject ssCharaObject;
    [SerializeField]
    private GameObject ssBGObject;
    [SerializeField]
    private GameObject insideFrameObject;
    
    [SerializeField]
    private GameObject ssIconLight;

    public void Setup(SetupInfo info, Texture2D chara, Texture2D bg) {
        Setup(info);
        ssCharaObject.renderer.material.mainTexture = chara;
        ssBGObject.renderer.material.mainTexture = bg;
    }

    public void DisableInsideFrame() {
        insideFrameObject.SetActive(false);
    }
    
    public void EnableSSIconLight() {
        ssIconLight.SetActive(true);
    }
}
