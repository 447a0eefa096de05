/*
 * Stretches a transition quad over the dialog camera's view every frame and adjusts its texture so
 * the image fits the UI camera's screen width. The size comes from the ResizeCamera on
 * GameManager's dialog camera. The horizontal texture scale and offset are derived from the ratio
 * of that width to the UI camera's screen width.
 */
using UnityEngine;

public class TransitionScreen : MonoBehaviour
{
    Material mat;

	// Use this for initialization
	void Start () {
        MeshRenderer renderer = GetComponent<MeshRenderer>();
        // Reading renderer.materials gives this renderer its own material instances, so the
        // texture changes below affect only this quad.
        mat = renderer.materials[0];

	}
	
	// Update is called once per frame
	void Update () {
        Camera camera_ = GameManager.GetInstance().UICamera;
        Camera cameraConfirm_ = GameManager.GetInstance().UICameraDialog;

        ResizeCamera resize = cameraConfirm_.GetComponent<ResizeCamera>();
        Vector2 size = new Vector2(resize.GetWidth(), resize.GetHeight());
        transform.localScale = new Vector3(size.x * 1.0008f, size.y * 0.91f, 1);

        // The scale is 2 * size.x / screenWidth, and the offset is (scale - 2) * -0.25. When the
        // widths are equal, the scale is 2 and the offset 0. When size.x is half the screen width,
        // the scale is 1 and the offset 0.25.
        mat.SetTextureScale("_MainTex", new Vector2(2.0f / (camera_.GetScreenWidth() / size.x), 1));
        mat.SetTextureOffset("_MainTex", new Vector2((2.0f / (camera_.GetScreenWidth() / size.x) - 2.0f) * -0.25f, 0));
	}
}
