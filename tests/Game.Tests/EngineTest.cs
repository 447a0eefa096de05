using System;
using System.IO;
using UnityEngine;
using Object = UnityEngine.Object;

// Base of the tests that run the game's scripts on the engine stand-in: each has the scene to itself (empty at its
// start and emptied at its end) and Resources and data folders of its own, put back as they were at its end.
public abstract class EngineTest : IDisposable
{
	readonly string m_Folder = Path.Combine(Path.GetTempPath(), "engine-test-" + Guid.NewGuid().ToString("N"));
	readonly string m_OldResources = EngineHost.ResourcesPath;
	readonly string m_OldData = EngineHost.DataPath;

	protected EngineTest()
	{
		EmptyScene();
		EngineHost.ResourcesPath = Path.Combine(m_Folder, "Resources");
		EngineHost.DataPath = Path.Combine(m_Folder, "Data");
	}

	public void Dispose()
	{
		EmptyScene();
		EngineHost.ResourcesPath = m_OldResources;
		EngineHost.DataPath = m_OldData;
		if (Directory.Exists(m_Folder)) Directory.Delete(m_Folder, true);
	}

	static void EmptyScene()
	{
		foreach (GameObject go in Object.FindSceneObjectsOfType(typeof(GameObject))) Object.Destroy(go);
		EngineLoop.Step();
	}

	// Writes a file under the test's Resources folder.
	protected void WriteResource(string file, string text)
	{
		string path = Path.Combine(EngineHost.ResourcesPath, file);
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		File.WriteAllText(path, text);
	}

	// Writes the view file of a prefab path (' standing for " in the JSON) and loads the view.
	protected Object View(string path, string json)
	{
		WriteResource(path + ".prefab", json.Replace('\'', '"'));
		return Resources.Load(path);
	}
}
