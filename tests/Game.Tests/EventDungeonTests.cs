using Xunit;

// The event dungeons of the area, from the start: their list, a dungeon's talk and quests, the league a quest asks
// for, and a quest played in event mode to its result, which the server keeps.
public class EventDungeonTests : HostTest
{
	[Fact]
	public void ADungeonsQuestIsPlayedToItsResult()
	{
		string[] screens = Screens(PlayFromTheWorldMap("tap DEBUG ON", "tap Auto Play", "tap harbor_on", "wait 5",
			"tap EventDungeon", "wait 3", "screen", "tap Moon Tower", "wait 3", "tap Talk", "wait 3", "screen", "tap Back", "wait 3",
			"tap Weekend Cave", "wait 3", "screen", "tap Cave Depths", "wait 3", "tap Helper#2", "wait 3", "tap Yes", "wait 2", "screen",
			"tap OK", "wait 1", "tap No", "wait 2", "tap Back", "wait 3", "tap Cave Mouth", "wait 3", "tap Helper", "wait 3", "screen",
			"tap Yes", "wait 60", "screen", "tap OK", "wait 3", "screen", "quit"));

		Assert.Contains("Name [tap] \"Weekend Cave\"", screens[0]);
		Assert.Contains("Date \"Limited time\"", screens[0]);
		Assert.Contains("Name [tap] \"Moon Tower\"", screens[0]);
		Assert.Contains("Name [tap] \"Tower Gate\"", screens[1]);
		Assert.DoesNotContain("Name [tap] \"Weekend Cave\"", screens[1]);
		Assert.Contains("Name [tap] \"Cave Depths\"", screens[2]);
		Assert.Contains("Rank \"Silver League\"", screens[2]);
		Assert.Contains("Text \"STAGE_ERROR_RANK\"", screens[3]);
		Assert.Contains("Helper [tap] \"Alice\"", screens[4]);
		Assert.Contains("ArrowR [tap]", screens[4]);
		Assert.Contains("Quest \"Cave Mouth\"", screens[5]);
		Assert.Contains("Stage \"Weekend Cave\"", screens[5]);
		Assert.Contains("Money \"50\"", screens[5]);
		Assert.Contains("Money \"5,050\"", screens[6]);
		Assert.Contains("EventDungeon [tap]", screens[6]);
	}

	// A web page's goto_eventquest shows the area and opens its event dungeons.
	[Fact]
	public void TheWebPagesLinkOpensTheDungeons()
	{
		string screen = LastScreen(PlayFromTheWorldMap("tap Menu", "wait 1", "tap Information", "wait 1", "page goto_eventquest", "wait 8",
			"screen", "quit"));

		Assert.Contains("Area(Clone)", screen);
		Assert.Contains("Name [tap] \"Weekend Cave\"", screen);
	}
}
