/*
 * Debug runner that plays every event talk file in the project's Assets/Resources/CSV/Event folder
 * in turn, resolving it against the current working directory. Each file gets a fresh Talk prefab
 * with auto text and event commands set to skip. The coroutine waits for the talk's done callback
 * before moving on. OnGUI shows the current file name and a progress counter, and the completion
 * handler fires after the last file.
 */
using UnityEngine;
using System.Collections;
using System.IO;
//using TalkManager_Status;

public class TalkEventCheck : MonoBehaviour {
	private string m_FileName;
	private string m_Page;
	void OnGUI() {
		GUI.Label (new Rect (0, 10, 100, 100), m_FileName ?? string.Empty);
		GUI.Label (new Rect (0, 20, 100, 100), m_Page ?? string.Empty);
	}

	public void Open(System.Action onCompleteHandle) {
		StartCoroutine( PlayAll(onCompleteHandle) );
	}

	private IEnumerator PlayAll(System.Action onCompleteHandle) {
		string dir = Directory.GetCurrentDirectory() + "/Assets/Resources/CSV/Event/";
		string[] paths = Directory.GetFiles (dir);
		for (int i = 0; i < paths.Length; i++) {

			string path = paths [i];
			string ext = Path.GetExtension (path);
			if (ext == ".meta") { continue; }

			// The counter uses the raw index, so .meta files count toward both numbers.
			m_Page = i + "/" + paths.Length;

			m_FileName = Path.GetFileNameWithoutExtension (path);
			GameObject talk = (GameObject)Instantiate ((GameObject)Resources.Load ("Prefabs/Talk/Talk"));
			talk.transform.parent = this.transform;
			talk.transform.localPosition = new Vector3 (0f, 0f, -410f);
			talk.GetComponent<TalkManager> ().DebugAutoTextSkip = true;
			talk.GetComponent<TalkManager> ().DebugEventCommandSkip = true;
			
			bool isDone = false;
			EL_Singleton<SoundManager>.GetInstance ().Play (SoundManager.BGM.Main);
			// The name without extension is passed as the talk to open; the callback flips isDone,
			// which the loop below polls each frame so files play strictly one at a time.
			EL_Singleton<TalkManager>.GetInstance ().Open (m_FileName, this.gameObject, () => {
				isDone = true;
			}, true, null);
			while (!isDone) {
				yield return new WaitForEndOfFrame();
			}
		}

		if (onCompleteHandle != null) {
			onCompleteHandle ();
			onCompleteHandle = null;
		}
	}
}
