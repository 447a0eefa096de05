using UnityEngine;
using System.IO;

/// <summary>
/// ダンプシーン -　デバッグクラス
/// </summary>
public static class SceneDumper
{
	/// <param name="output_path">Output_path.</param>
	public static void DumpScene(string output_path)
	{
	}
	
	/// <param name="gameObject">Game object.</param>
	/// <param name="writer">Writer.</param>
	/// <param name="indent">Indent.</param>
	private static void DumpGameObject(GameObject gameObject, StreamWriter writer, string indent)
	{
	}
	
	/// <param name="component">Component.</param>
	/// <param name="writer">Writer.</param>
	/// <param name="indent">Indent.</param>
	private static void DumpComponent(Component component, StreamWriter writer, string indent)
	{
	}
}
