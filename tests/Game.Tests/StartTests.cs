/*
 * Each test feeds the host a scripted list of commands (waits, taps, typing, screen dumps, quit)
 * and then searches the captured text, where the last screen dump shows where the player ends up.
 */
using Xunit;

// The start: a new player through the prologue, a registered player through the title, to the world map.
public class StartTests : HostTest
{
	[Fact]
	public void NewPlayerGoesThroughThePrologueToTheWorldMapWithTheNameTyped()
	{
		// A null token plays a new player; the first Decide comes before any name is typed, which
		// gives the name error checked below.
		string output = Play(null,
			"wait 3", "tap Next", "wait 4",
			"tap OK", "wait 1", "tap OK", "wait 2",
			"tap Talk", "wait 1",
			"tap Decide", "wait 1", "screen", "tap OK", "wait 1",
			"tap Name", "type Alice", "tap Decide", "wait 1",
			"tap Check", "tap Decide", "wait 1",
			"tap BG", "wait 1", "tap Decide", "wait 1", "tap Yes", "wait 3",
			"screen", "quit");

		Assert.Contains("Text \"TUTORIAL_NAME_ERROR\"", output);
		string world = LastScreen(output);
		Assert.Contains("WorldMenu(Clone)", world);
		Assert.Contains("Name \"Alice\"", world);
		Assert.DoesNotContain("PrologueMain", world);
	}

	[Fact]
	public void RegisteredPlayerIsLoggedInAtTheTitleAndGoesToTheWorldMap()
	{
		// AdvancedInfo0002 is looked for in the whole output because it shows before the last
		// dump, and PrologueMain must appear nowhere in it.
		string output = Play("player-token",
			"wait 4", "screen", "tap Close", "wait 1",
			"tap Next", "wait 4", "tap Screen", "wait 1", "tap OK", "wait 1",
			"tap Close", "wait 4",
			"screen", "quit");

		Assert.Contains("AdvancedInfo0002(Clone)", output);
		string world = LastScreen(output);
		Assert.Contains("WorldMenu(Clone)", world);
		Assert.Contains("TopMenu(Clone)", world);
		Assert.DoesNotContain("PrologueMain", output);
	}
}
