/*
 * Shows a full-screen image whose frame scales with the screen shape. Tapping the background fades
 * the master fader out, and when that fade completes the stored callback runs once and the object
 * is destroyed.
 */
using UnityEngine;

////////////////////////////////////////////////////////////////////////////////
// 告知画像の表示
////////////////////////////////////////////////////////////////////////////////
public class ComingSoon : MonoBehaviour
{
	//////////////////////////////////////////////////////////////////////////////
	// 変数宣言
	//////////////////////////////////////////////////////////////////////////////
	[SerializeField]
	private MeshRenderer m_MeshRenderer;
	[SerializeField]
	private Transform m_AdjustWindow;

	/// <summary>
	/// Set by Open and cleared after its single call in Finalize.
	/// </summary>
	private System.Action m_OnComplete;


	//////////////////////////////////////////////////////////////////////////////
	// コードはここから！
	//////////////////////////////////////////////////////////////////////////////
	public void Open(Texture2D texture, System.Action onComplete)
	{
		m_OnComplete = onComplete;

		// 開く処理
		m_MeshRenderer.material.mainTexture = texture;

		// 画面に合わせて枠を拡大縮小
		float aspect = Camera.main.aspect;
		// The scale is the camera's width/height ratio divided by 0.75. A 9:16 screen (0.5625)
		// gives 0.75, and a 0.75 screen gives 1.
		float num = aspect / 0.75f;
		m_AdjustWindow.localScale = new Vector3(num, num, 1.0f);
	}

	private void OnPressedBG(EX2D_Button button)
	{
		Close();
	}

	// 閉じる処理
	public void Close()
	{
		EL_Singleton<FaderManager>.GetInstance().FadeOut_Master(
			delegate
			{
				Finalize();
			}
		);
	}

	private void Finalize()
	{
		if (m_OnComplete != null)
		{
			m_OnComplete();
			m_OnComplete = null;
		}

		Destroy(gameObject);
	}
}
