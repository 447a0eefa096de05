using UnityEngine;

[AddComponentMenu("Image Effects/Encount Common")]
[ExecuteInEditMode]
public class EncountEffect : ImageEffectBase
{
    #region Public Properties

    /// <summary>
    /// 処理の進捗状況です。[0-1]の範囲で指定してください
    /// </summary>
    public float progress = 0;

    #endregion

    #region Public Members

    /// <summary>
    /// ワイプパターン用テクスチャ
    /// </summary>
    public Texture2D transitionTex;
   

    #endregion

    #region Monobehaviour Functions

    // Called by the camera to apply the image effect
    private void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        // Progress is passed every frame, so changing the field animates the wipe; the shader
        // expects it in 0 to 1.
        material.SetFloat("_Progress", progress);
        material.SetTexture("_TransitionTex", transitionTex);
        
        // The result is written straight into the destination, replacing the camera image with the
        // wipe.
        Graphics.Blit(source, destination, material);
    }

    #endregion
}
