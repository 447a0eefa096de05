using UnityEngine;

/// <summary>
/// デバッグメニューの基本クラスになっています.
/// 
/// </summary>
[ExecuteInEditMode]
public class DebugMenuBase : MonoBehaviour {
	/// <summary>
	/// The identifier.
	/// </summary>
	protected int					id;
	/// <summary>
	/// The window rect.
	/// </summary>
	protected Rect					windowRect = new Rect(20, 20, 120, 50);
	 protected string				window_title = string.Empty;

	private void OnGUI()
	{
		// Each subclass needs a distinct id, since GUILayout.Window keys its window by id.
		windowRect = GUILayout.Window(id, windowRect, WindowFunction, window_title);
	}

	/// <summary>
	/// ウィンドウのオーバライド.
	/// </summary>
	/// <param name="windowID">Window I.</param>
	protected virtual void WindowFunction(int windowID)
	{
		if(GUILayout.Button("Exit")){
			// Removes only this component; the GameObject and the other windows stay.
			Destroy(this);
		}

		// ウィンドウのドラッグを可能にし登録を行う
		GUI.DragWindow ();
	}

	/// <summary>
	/// ウィンドウを作成する.
	/// </summary>
	/// <typeparam name="T">DebugMenuBase が継承しているクラス.</typeparam>
	protected void CreateWindow<T>() where T : DebugMenuBase
	{				
		// At most one window of each type per GameObject.
		if(gameObject.GetComponent<T>() == null)
		{
			gameObject.AddComponent<T>();
		}
	}
	}
