/*
 * The test writes a small script and copies of the real Talk, SE and BGM prefabs into the engine's
 * resources, builds a minimal scene of camera, GUI controller and managers, opens the talk on an
 * Owner object, and steps the engine loop, checking the view's text, pictures, clip and fade alpha
 * between taps.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// A talk script of Resources/CSV/Event on the talk view: its names and pictures (from Textures/NPC, or the
// downloaded ones by number), its sound, music and fade, its text typed out (a comma written <C>), a tap that first
// shows the whole text and then goes on, an event that holds the script until its method goes on, and the close.
[Collection("Engine")]
public class TalkScriptTests : EngineTest
{
	/// <summary>
	/// Owner has the method that the EVENT line names; it only keeps the TalkManager passed in, so
	/// the test decides when the script goes on.
	/// </summary>
	class Owner : MonoBehaviour
	{
		public TalkManager Asked;

		void OnEventAsk(TalkManager manager)
		{
			Asked = manager;
		}
	}

	[Fact]
	public void ScriptPlaysItsCommandsAndWaitsForItsEvent()
	{
		// The prefabs are copied from the Resources folder beside the test binaries so that the
		// Find paths below match the real view's layout.
		foreach (string file in new[] { "Prefabs/Talk/Talk.prefab", "Prefabs/Sound/SE.prefab", "Prefabs/Sound/BGM.prefab" })
			WriteResource(file, File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", file)));
		// DLIMG,R,1 picks the one downloaded texture set below, and BGM,3 gives the clip named
		// BGM003.
		WriteResource("CSV/Event/test_talk.csv", "NAME,L,Hero\nIMG,L,hero\nDLIMG,R,1\nSE,2\nBGM,3\nFADE,OUT_BACK,0.1,BLACK\n"
			+ "TALK,L,Hello<C> world\nEVENT,OnEventAsk\nTALK,NONE,Bye bye\n");
		Object.Instantiate(View("Scene", @"{'children': [
			{'name': 'UICamera', 'components': [{'Camera': {'orthographic': true, 'orthographicSize': 400}}]},
			{'name': 'GUIController', 'components': [{'EX2D_GUIController': {'GUICamera': 'UICamera', 'GUILayerMask': -1}}]},
			{'name': 'PT', 'components': [{'ex2dptContainer': {}}]},
			{'name': 'GameManager', 'components': [{'GameManager': {'enabled': false}}]},
			{'name': 'PlayersStatus', 'components': [{'PlayersStatus': {}}]},
			{'name': 'SoundManager', 'components': [{'SoundManager': {}}]},
			{'name': 'FaderManager', 'components': [{'FaderManager': {'fader': ['FaderManager/A', 'FaderManager/B', 'FaderManager/C'],
				'obj_nowloading': 'FaderManager/NowLoading'}}], 'children': [{'name': 'A'}, {'name': 'B'}, {'name': 'C'},
				{'name': 'NowLoading', 'active': false, 'components': [{'NowLoading': {'obj_BG': 'FaderManager/NowLoading/BG'}}], 'children': [{'name': 'BG'}]}]}]}"));
		Texture2D downloaded = new Texture2D(2, 2);
		GameManager.GetInstance().SetCurrentPrologueTexture(new[] { downloaded });
		Owner owner = new GameObject("Owner").AddComponent<Owner>();
		GameObject talk = (GameObject)Object.Instantiate(Resources.Load("Prefabs/Talk/Talk"));
		bool closed = false;
		talk.GetComponent<TalkManager>().Open("test_talk", owner.gameObject, () => closed = true, false);
		EngineLoop.Run(2f);

		Transform view = talk.transform;
		Assert.Equal("Hero", view.Find("Window/CharaName").GetComponent<SysFontText>().Text);
		Assert.Equal("Hello, world", view.Find("Window/Message").GetComponent<SysFontText>().Text);
		Assert.Equal("hero", view.Find("Adjust/AdjustL/CharaL").renderer.material.mainTexture.name);
		Assert.Same(downloaded, view.Find("Adjust/AdjustR/CharaR").renderer.material.mainTexture);
		Assert.Equal("BGM003", SoundManager.GetInstance().getCurrentBGM().audio.clip.name);
		Assert.Equal(1f, view.Find("FadeBack").GetComponent<exSprite>().color.a);

		// The text is already whole, so this tap goes on to the EVENT line, which calls OnEventAsk
		// and leaves the message unchanged.
		Assert.True(EngineHost.Tap("Talk"));
		EngineLoop.Run(1f);
		Assert.Same(talk.GetComponent<TalkManager>(), owner.Asked);
		Assert.Equal("Hello, world", view.Find("Window/Message").GetComponent<SysFontText>().Text);

		// Next resumes the script; the tap made while Bye bye is typing shows it whole, and NONE
		// leaves the name empty.
		owner.Asked.Next();
		EngineLoop.Step();
		Assert.True(EngineHost.Tap("Talk"));
		EngineLoop.Step();
		EngineLoop.Step();
		Assert.Equal("Bye bye", view.Find("Window/Message").GetComponent<SysFontText>().Text);
		Assert.Equal(string.Empty, view.Find("Window/CharaName").GetComponent<SysFontText>().Text);
		Assert.False(closed);

		// A tap on the last whole line ends the script, so the callback runs and the talk object
		// is destroyed, which Unity's bool conversion reports as false.
		Assert.True(EngineHost.Tap("Talk"));
		EngineLoop.Run(1f);
		Assert.True(closed);
		Assert.False(talk);
	}
}
