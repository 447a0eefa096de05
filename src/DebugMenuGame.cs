using UnityEngine;

/// <summary>
/// デバッグメニュー内　ゲームクラス
/// </summary>
[ExecuteInEditMode]
public class DebugMenuGame : DebugMenuBase {

	public DebugMenuGame()
	{
		window_title = "Game";
		id = 2;
	}

	/// <summary>
	/// ウィンドウのオーバライド.
	/// </summary>
	/// <param name="windowID">Window I.</param>
	protected override void WindowFunction(int windowID)
	{
		// オートプレイ切り替え
		DebugManager.GetInstance().isAutoPlaying = GUILayout.Toggle(DebugManager.GetInstance().isAutoPlaying, "AutoPlay");

		// オーバライド元のウィンドウファンクションを呼ぶ
		base.WindowFunction (windowID);
	}

	}
