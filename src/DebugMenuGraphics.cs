using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// デバッグメニュー内　グラフィッククラス
/// </summary>
[ExecuteInEditMode]
public class DebugMenuGraphics : DebugMenuBase {
	/// <summary>
	/// The select tex identifier.
	/// </summary>
	private int		select_tex_id = -1;

	/// <summary>
	/// The scroll list position.
	/// </summary>
	private Vector2 scrollListPos = new Vector2(0, 0);

	/// <summary>
	/// DebugMenuGraphics
	/// </summary>
	public DebugMenuGraphics()
	{
		windowRect = new Rect(20, 20, 240, 50);
		window_title = "Graphics";
		id = 4;
	}

	/// <summary>
	/// Windows the function.
	/// </summary>
	/// <param name="windowID">Window I.</param>
	protected override void WindowFunction(int windowID)
	{
		GUILayout.Label("Tex List");
		// Texture 一覧を取得する
		Object[] textures = Resources.FindObjectsOfTypeAll(typeof(Texture));
		List<string> texture_name_list = new List<string>();
		int cnt = 0;
		foreach(Texture t in textures)
		{
			texture_name_list.Add(cnt.ToString() + " : " + t.name + " " + UnityEngine.Profiler.GetRuntimeMemorySize(t).ToString() +" Bytes");
			cnt++;
		}

		scrollListPos = GUILayout.BeginScrollView(scrollListPos, GUILayout.Width(320), GUILayout.Height(150));
			// 選択ボタン
			select_tex_id = GUILayout.SelectionGrid(select_tex_id, texture_name_list.ToArray(), 1);
		GUILayout.EndScrollView();

		if(select_tex_id != -1 && select_tex_id < textures.Length)
		{
			// Shares scrollListPos with the list above, so both scroll views move together.
			scrollListPos = GUILayout.BeginScrollView(scrollListPos, GUILayout.Width(320), GUILayout.Height(150));
			GUILayout.Box(textures[select_tex_id] as Texture);
			GUILayout.EndScrollView();
		}

		// オーバライド元のウィンドウファンクションを呼ぶ
		base.WindowFunction (windowID);
	}

	}
