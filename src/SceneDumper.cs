/*
 * Writes the scene hierarchy to a text file, one line per object prefixed "+" and one per
 * component prefixed "- ", indented two spaces per depth. DumpScene starts from each root object,
 * and DumpGameObject recurses through the child transforms.
 */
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
		// The path is relative to the process working directory, and any existing file is
		// overwritten.
		using (StreamWriter writer = new StreamWriter(output_path))
		{
			// ルートのオブジェクトから階層をたどる
			foreach (GameObject gameObject in Object.FindSceneObjectsOfType(typeof(GameObject)))
			{
				// Only roots start a walk; children are reached by recursion, so none is written
				// twice.
				if (gameObject.transform.parent == null)
				{
					DumpGameObject(gameObject, writer, string.Empty);
				}
			}
		}
		Debug.Log("DumpScene: " + output_path);
	}
	
	/// <param name="gameObject">Game object.</param>
	/// <param name="writer">Writer.</param>
	/// <param name="indent">Indent.</param>
	private static void DumpGameObject(GameObject gameObject, StreamWriter writer, string indent)
	{
		writer.WriteLine(indent + "+" + gameObject.name);
		foreach (Component component in gameObject.GetComponents<Component>())
		{
			DumpComponent(component, writer, indent + "  ");
		}
		foreach (Transform child in gameObject.transform)
		{
			DumpGameObject(child.gameObject, writer, indent + "  ");
		}
	}
	
	/// <param name="component">Component.</param>
	/// <param name="writer">Writer.</param>
	/// <param name="indent">Indent.</param>
	private static void DumpComponent(Component component, StreamWriter writer, string indent)
	{
		writer.WriteLine(indent + "- " + component.GetType().Name);
	}
}
