// Stand-in for UnityEngine.Resources: the game's assets, read from the Resources folder (EngineHost.ResourcesPath,
// src/Resources copied beside the program). Resources.Load(path) looks, case-insensitively as Unity does, for a
// file whose name is the path's last part plus one extension (so "JSON/AreaAchievement.json" is the file
// JSON/AreaAchievement.json.txt, or AreaAchievement.json.json):
// - .prefab: a view, built by ViewLoader (the file format is at its top) into a GameObject that is an asset, not
//   live, until Object.Instantiate copies it into the scene;
// - .txt .json .csv .bytes .xml: a TextAsset with the file's text;
// - .png: a Texture2D of the image's size.
// An asset loaded once is kept and given again, until UnloadAsset or UnloadUnusedAssets. Art with no file is a
// blank placeholder, and a view path with no file a blank GameObject, so a missing view shows where the code
// looks for its component. What kind a path without a file is follows the type asked for; without one, the
// path's first folder: Textures (a Texture2D), Sound (an AudioClip), CSV and JSON (text: none, so null), any other
// (Prefabs, Models ...) a GameObject.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public sealed class Resources
	{
		static readonly string[] s_ViewExtensions = { ".prefab" };
		static readonly string[] s_TextExtensions = { ".txt", ".json", ".csv", ".bytes", ".xml" };
		static readonly string[] s_ImageExtensions = { ".png" };

		static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

		public static Object Load(string path) { return Load(path, null); }

		public static Object Load(string path, Type systemTypeInstance)
		{
			string key = (systemTypeInstance != null ? systemTypeInstance.Name : "") + ":" + path;
			Object asset;
			if (s_Loaded.TryGetValue(key, out asset) && asset) return asset;
			asset = Read(path, systemTypeInstance);
			if (asset != null) s_Loaded[key] = asset;
			return asset;
		}

		// The assets of the type in the folder at that path and the folders below it (files only).
		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			List<Object> found = new List<Object>();
			string folder = FindFolder(path);
			if (folder != null)
				foreach (string file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
				{
					string relative = file.Substring(EngineHost.ResourcesPath.Length).TrimStart('/', '\\');
					string assetPath = Path.Combine(Path.GetDirectoryName(relative), Path.GetFileNameWithoutExtension(relative)).Replace('\\', '/');
					Object asset = FileAsset(file, assetPath, systemTypeInstance);
					if (asset != null) found.Add(asset);
				}
			return found.ToArray();
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			s_Loaded.Clear();
			return new AsyncOperation();
		}

		public static void UnloadAsset(Object assetToUnload)
		{
			foreach (KeyValuePair<string, Object> pair in new List<KeyValuePair<string, Object>>(s_Loaded))
				if ((object)pair.Value == (object)assetToUnload) s_Loaded.Remove(pair.Key);
		}

		// Every object that exists, assets included.
		public static Object[] FindObjectsOfTypeAll(Type type) { return Object.FindAll(type, true); }

		// The Resources folder changed (EngineHost): forget what was read from the old one.
		internal static void Forget() { s_Loaded.Clear(); }

		static Object Read(string path, Type type)
		{
			string folder = FindFolder(Path.GetDirectoryName(path));
			string name = Path.GetFileName(path);
			if (folder != null)
			{
				List<string> files = new List<string>();
				foreach (string file in Directory.GetFiles(folder))
					if (string.Equals(Path.GetFileNameWithoutExtension(file), name, StringComparison.OrdinalIgnoreCase)) files.Add(file);
				// a view before text before an image, when there are several
				files.Sort((a, b) => Kind(a).CompareTo(Kind(b)));
				foreach (string file in files)
				{
					Object asset = FileAsset(file, path, type);
					if (asset != null) return asset;
				}
			}
			return Placeholder(path, type);
		}

		static int Kind(string file)
		{
			string extension = Path.GetExtension(file).ToLowerInvariant();
			if (Array.IndexOf(s_ViewExtensions, extension) >= 0) return 0;
			if (Array.IndexOf(s_TextExtensions, extension) >= 0) return 1;
			if (Array.IndexOf(s_ImageExtensions, extension) >= 0) return 2;
			return 3;
		}

		// The asset a file holds, if it is of the type asked for (any, when null).
		static Object FileAsset(string file, string path, Type type)
		{
			Object asset;
			switch (Kind(file))
			{
				case 0:
					if (type != null && !type.IsAssignableFrom(typeof(GameObject))) return null;
					return ViewLoader.Load(file, Path.GetFileName(path));
				case 1:
					if (type != null && !type.IsAssignableFrom(typeof(TextAsset))) return null;
					asset = new TextAsset(File.ReadAllText(file));
					break;
				case 2:
					if (type != null && !type.IsAssignableFrom(typeof(Texture2D))) return null;
					asset = Texture2D.FromImage(File.ReadAllBytes(file));
					break;
				default:
					return null;
			}
			asset.name = Path.GetFileName(path);
			return asset;
		}

		// A blank asset for a path with no file, of the type asked for, else of the kind its first folder says.
		static Object Placeholder(string path, Type type)
		{
			if (type == null || type == typeof(Object))
			{
				string first = path.Split('/')[0].ToLowerInvariant();
				type = first == "textures" ? typeof(Texture2D) : first == "sound" ? typeof(AudioClip) : first == "csv" || first == "json" ? typeof(TextAsset) : typeof(GameObject);
			}
			string name = Path.GetFileName(path);
			Object blank;
			if (type == typeof(GameObject)) blank = GameObject.CreateAsset(name);
			else if (type == typeof(Texture2D) || type == typeof(Texture)) blank = new Texture2D(2, 2);
			else if (type == typeof(Material)) blank = new Material();
			else if (type == typeof(AudioClip)) blank = new AudioClip();
			else return null;
			blank.name = name;
			return blank;
		}

		// The folder at that path under the Resources folder (names matched case-insensitively), or null.
		static string FindFolder(string path)
		{
			string folder = EngineHost.ResourcesPath;
			if (!Directory.Exists(folder)) return null;
			foreach (string part in (path ?? "").Split(new[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries))
			{
				string next = null;
				foreach (string dir in Directory.GetDirectories(folder))
					if (string.Equals(Path.GetFileName(dir), part, StringComparison.OrdinalIgnoreCase)) next = dir;
				if (next == null) return null;
				folder = next;
			}
			return folder;
		}
	}
}
