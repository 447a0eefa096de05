/*
 * Top debug window with id 1. Its buttons add the Game, System or Graphics window component to
 * this object, once each, while Resource and Utility only log.
 */
using UnityEngine;

/// <summary>
/// デバッグメニュートップページ
/// </summary>
[ExecuteInEditMode]
public class DebugMenuTop : DebugMenuBase {

	public DebugMenuTop()
	{
		window_title = "Top";
		id = 1;
	}

	/// <summary>
	/// ウィンドウのオーバライド.
	/// </summary>
	/// <param name="windowID">Window I.</param>
	protected override void WindowFunction(int windowID)
	{
		if(GUILayout.Button("Game")){
			CreateWindow<DebugMenuGame>();
			// Returning skips the Exit button and drag handling for this draw.
			return;
		}

		if(GUILayout.Button("System")){
			CreateWindow<DebugMenuSystem>();
			return;
		}

		if(GUILayout.Button("Graphics")){
			CreateWindow<DebugMenuGraphics>();
			return;
		}

		if(GUILayout.Button("Resource")){
			Debug.Log("Click Button!");
		}

		if(GUILayout.Button("Utility")){
			Debug.Log("Click Button!");
		}

		// オーバライド元のウィンドウファンクションを呼ぶ
		base.WindowFunction (windowID);
	}

	}
