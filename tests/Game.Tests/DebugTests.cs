/*
 * Runs the game through Play with a scripted list of commands, such as taps, touches and waits,
 * and checks its text output. Each "screen" command writes a screen dump preceded by "> screen".
 * Splitting on that marker puts the first dump in screens[1], the second in screens[2], and so on.
 * The nested Overlays tests instead build single components on the bare engine and advance it
 * frame by frame with EngineLoop.Step.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

// The debug tools from the start: the overlay (DebugCommand), the debug menu that eight taps in the bottom-left
// corner open (DebugManager), its scene dump, and the title's delete-save-data button.
public class DebugTests : HostTest
{
	/// <summary>
	/// Builds an array holding the same command the given number of times.
	/// </summary>
	static string[] Repeat(int times, string command)
	{
		string[] commands = new string[times];
		for (int i = 0; i < times; i++) commands[i] = command;
		return commands;
	}

	[Fact]
	public void EightTapsInTheCornerInARowOpenTheDebugMenuAndItsSystemPageDumpsTheScene()
	{
		// Any earlier dump is deleted first, so a stale file can't make the test pass.
		string dump = Path.GetFullPath("scene.txt");
		File.Delete(dump);
		string[] commands = new string[0];
		// The parts are joined in order. The touch at 200 200 breaks the first run of seven corner
		// taps. One corner touch follows it, then the first screen, where that run is one tap
		// long. Seven more corner touches make eight in a row before the second screen.
		foreach (string[] part in new[] {
			new[] { "wait 4", "tap DEBUG ON", "wait 1" },
			Repeat(7, "touch 10 10"), new[] { "touch 200 200", "touch 10 10", "screen" },
			Repeat(7, "touch 10 10"), new[] { "screen", "tap System", "wait 1", "tap Dump Scene", "wait 1", "quit" } })
		{
			int at = commands.Length;
			Array.Resize(ref commands, at + part.Length);
			part.CopyTo(commands, at);
		}
		string output = Play("player-token", commands);

		string[] screens = output.Split(new[] { "> screen" }, StringSplitOptions.None);
		// The overlay's speed toggle shows that DEBUG ON took effect, while the debug menu's Top
		// window is not open yet.
		Assert.Contains("OnGUI toggle: Speed x10", screens[1]);
		Assert.DoesNotContain("OnGUI window: Top", screens[1]);
		Assert.Contains("OnGUI window: Top", screens[2]);
		string scene = File.ReadAllText(dump);
		File.Delete(dump);
		// The dump lists the Main(Clone) root and, indented beneath it, the TitleManager
		// component.
		Assert.Contains("+Main(Clone)", scene);
		Assert.Contains("    - TitleManager", scene);
	}

	[Fact]
	public void DeletingTheSaveDataResetsToTheTitleAsANewPlayer()
	{
		// Close dismisses the first dialog at the title. Yes confirms the deletion.
		string output = Play("player-token", "wait 4", "tap Close", "wait 1", "screen", "tap DeleteSaveData", "wait 1", "tap Yes", "wait 4", "screen", "quit");

		string[] screens = output.Split(new[] { "> screen" }, StringSplitOptions.None);
		// PhoneChange is offered only after the reset, when the game treats the player as new.
		Assert.DoesNotContain("PhoneChange", screens[1]);
		Assert.Contains("PhoneChange [tap]", screens[2]);
	}

	// The overlay and the exception list on the engine alone.
	[Collection("Engine")]
	public class Overlays : EngineTest
	{
		class Throwing : MonoBehaviour
		{
			/// <summary>
			/// Throws on every frame, so the viewer keeps receiving the same exception until the
			/// object is gone.
			/// </summary>
			void Update()
			{
				throw new InvalidOperationException("broken");
			}
		}

		[Fact]
		public void TheOverlaysSpeedToggleRunsTheGameTenTimesFaster()
		{
			new GameObject("DebugCommand").AddComponent<DebugCommand>();
			EngineLoop.Step();
			Assert.DoesNotContain("Speed x10", EngineHost.ScreenText());
			try
			{
				Assert.True(EngineHost.Tap("DEBUG ON"));
				EngineLoop.Step();
				EngineLoop.Step();
				Assert.True(EngineHost.Tap("Speed x10"));
				EngineLoop.Step();
				EngineLoop.Step();
				// Time.timeScale is engine-wide state, so the finally block puts it back to 1 for
				// the tests that run afterwards.
				Assert.Equal(10f, Time.timeScale);
			}
			finally
			{
				Time.timeScale = 1f;
			}
		}

		[Fact]
		public void TheExceptionViewerListsTheExceptionsFromTheFirstOnUntilCleared()
		{
			new GameObject("ExceptionViewer").AddComponent<ExceptionViewer>();
			GameObject broken = new GameObject("Broken");
			broken.AddComponent<Throwing>();
			EngineLoop.Step();
			// Clear already appears after the first frame, and the exception text after the
			// second.
			Assert.Contains("Clear", EngineHost.ScreenText());
			EngineLoop.Step();
			Assert.Contains("OnGUI text: InvalidOperationException: broken", EngineHost.ScreenText());
			// The thrower is destroyed before Clear is tapped, so no new exception refills the
			// list.
			UnityEngine.Object.Destroy(broken);
			Assert.True(EngineHost.Tap("Clear"));
			EngineLoop.Step();
			EngineLoop.Step();
			Assert.DoesNotContain("broken", EngineHost.ScreenText());
		}
	}
}
