using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// The OnGUI debug menus: drawn each frame, clicked by their labels.
[Collection("Engine")]
public class DebugMenuTests : EngineTest
{
	[Fact]
	public void GraphicsMenuListsTheLoadedTexturesAndExitClosesIt()
	{
		Resources.Load("Textures/Common/nextstory");
		GameObject debug = new GameObject("Debug");
		debug.AddComponent<DebugMenuGraphics>();
		EngineLoop.Step();
		Assert.Contains(": nextstory 16 Bytes", EngineHost.ScreenText());

		Assert.True(EngineHost.Tap("Exit"));
		EngineLoop.Step();
		EngineLoop.Step();
		Assert.Null(debug.GetComponent<DebugMenuGraphics>());
		Assert.DoesNotContain("nextstory", EngineHost.ScreenText());
	}

	// The texture shown is selected in the list, then it is gone: the list is shorter, and the menu stays with Exit.
	[Fact]
	public void GraphicsMenuStaysWhenTheSelectedTextureIsGone()
	{
		Texture2D texture = new Texture2D(2, 2);
		texture.name = "shown";
		GameObject debug = new GameObject("Debug");
		debug.AddComponent<DebugMenuGraphics>();
		EngineLoop.Step();
		Assert.True(EngineHost.Tap(Regex.Match(EngineHost.ScreenText(), @"OnGUI choice: (\d+ : shown .*)").Groups[1].Value.Trim()));
		EngineLoop.Step();
		Object.Destroy(texture);
		EngineLoop.Step();
		EngineLoop.Step();
		Assert.DoesNotContain(": shown", EngineHost.ScreenText());

		Assert.True(EngineHost.Tap("Exit"));
		EngineLoop.Step();
		EngineLoop.Step();
		Assert.Null(debug.GetComponent<DebugMenuGraphics>());
	}
}
