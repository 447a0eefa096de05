using UnityEngine;
using Xunit;

// Text entry: the game opens the phone's keyboard and gets what the player typed when it closes.
[Collection("Engine")]
public class KeyboardTests : EngineTest
{
	[Fact]
	public void TypedTextComesBackTrimmedAndCutToTheLimit()
	{
		GameObject go = new GameObject("Keyboard");
		string typed = null;
		go.AddComponent<Keyboard>().Open(new Keyboard.OpenInfo { text_length_max = 8, type = TouchScreenKeyboardType.ASCIICapable }, (result, text) => typed = text);
		EngineLoop.Run(0.5f);
		Assert.Null(typed);

		Assert.True(EngineHost.Type("  Taro Yamada  "));
		EngineLoop.Step();
		Assert.Equal("Taro Yam", typed);
		EngineLoop.Step();
		Assert.False(go);
	}
}
