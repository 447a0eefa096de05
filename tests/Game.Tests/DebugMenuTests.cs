using UnityEngine;
using Xunit;

// The OnGUI debug menus: drawn each frame, clicked by their labels.
[Collection("Engine")]
public class DebugMenuTests : EngineTest
{
	[Fact]
	public void GraphicsMenuListsTheLoadedTexturesAndExitClosesIt()
	{
		// Loaded first, so the menu has a texture to list.
		Resources.Load("Textures/Common/nextstory");
		GameObject debug = new GameObject("Debug");
		debug.AddComponent<DebugMenuGraphics>();
		EngineLoop.Step();
		Assert.Contains(": nextstory 16 Bytes", EngineHost.ScreenText());

		Assert.True(EngineHost.Tap("Exit"));
		// Two steps pass before checking that the component is gone and its list no longer drawn.
		EngineLoop.Step();
		EngineLoop.Step();
		Assert.Null(debug.GetComponent<DebugMenuGraphics>());
		Assert.DoesNotContain("nextstory", EngineHost.ScreenText());
	}
}
