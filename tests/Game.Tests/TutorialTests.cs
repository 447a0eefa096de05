using Xunit;

// A new player's first tutorials: the world map's first talk opens the first area and points at it, with the other
// tabs locked; the area's talk points at the first stage and its quest, the helper list's talk at a helper; the quest's
// two battles open with their talks; after the result the area's talk asks to go to the cards, whose screen opens
// with its own talk. Each step the game posts is kept by the server: the card screen reads it back.
public class TutorialTests : HostTest
{
	[Fact]
	public void NewPlayerIsLedThroughTheFirstQuestToTheCards()
	{
		string[] screens = Screens(Play(null, "wait 3", "tap Next", "wait 4", "tap OK", "tap OK", "wait 2", "tap Talk",
			"tap Name", "type Alice", "tap Decide", "tap Check", "tap Decide", "wait 1", "tap BG", "tap Decide", "wait 1", "tap Yes",
			"wait 3", "screen", "tap Talk", "wait 2", "tap Card", "wait 3", "screen", "tap harbor_on", "wait 5", "screen",
			"tap Talk", "wait 2", "tap Stage#1", "wait 4", "screen", "tap Slime Hunt", "wait 4", "screen", "tap Talk", "wait 2",
			"tap Helper", "wait 3", "seed 1", "tap Yes", "wait 10", "screen", "tap Talk", "wait 3", "tap Genre1", "wait 4",
			"tap Answer2", "wait 7", "tap Genre1", "wait 4", "tap Answer1", "wait 15",
			"tap Answer1", "tap Answer3", "tap Answer4", "tap Answer2", "wait 13", "screen", "tap Talk", "wait 3",
			"tap Genre1", "wait 4", "tap Answer2", "wait 7", "tap Genre1", "wait 4", "tap Answer1", "wait 14", "screen",
			"tap OK", "wait 6", "tap Talk", "wait 2", "screen", "tap Yes", "wait 4", "screen", "quit"));

		Assert.Contains("Message \"area_open\"", screens[0]);
		Assert.DoesNotContain("LoginBonusCtrl", screens[0]);
		Assert.Contains("WorldMenu(Clone)", screens[1]);
		Assert.Contains("Area [tap] <harbor_on>\n              Name <harbor_name>\n              Finger(Clone)", screens[1]);
		Assert.Contains("Message \"area\"", screens[2]);
		Assert.Contains("State <clear>\n            Finger(Clone)", screens[3]);
		Assert.Contains("Cost \"STAGE_REQUIRE_MP 3\"\n              Finger(Clone)", screens[3]);
		Assert.Contains("Message \"helper_select\"", screens[4]);
		Assert.Contains("Message \"battle_1\"", screens[5]);
		Assert.Contains("Message \"battle_2\"", screens[6]);
		Assert.Contains("ResultMain(Clone)", screens[7]);
		Assert.Contains("Message \"card_open\"", screens[8]);
		Assert.Contains("Text \"TUTORIAL_CARD_CONF\"", screens[8]);
		Assert.Contains("Message \"card_2\"", screens[9]);
	}
}

// The card tutorial, from its first talk on the card screen, through the decks, the mix (its base, its material and
// its submit pointed at in turn) and the sale's talk, back to the world map with the quest tab open again.
public class CardTutorialTests : HostTest
{
	public CardTutorialTests() : base("cardtutorial")
	{
	}

	[Fact]
	public void CardTutorialLeadsThroughTheDecksAndTheMixBackToTheWorldMap()
	{
		string[] screens = Screens(PlayFromTheWorldMap("screen", "tap Card", "wait 3", "screen",
			"tap Talk", "wait 2", "tap deck", "wait 3", "tap Talk", "wait 2", "screen", "tap Back", "wait 3", "tap mix", "wait 3",
			"tap Talk", "wait 2", "screen", "drag Card1 Base", "wait 2", "tap Talk", "wait 2", "drag Card4 Material1", "wait 2",
			"screen", "tap Talk", "wait 2", "tap Submit", "wait 8", "tap Screen", "wait 3", "screen", "tap Talk", "wait 2",
			"tap Back", "wait 3", "screen", "tap Talk", "wait 4", "screen", "quit"));

		Assert.DoesNotContain("WorldArea", screens[0]);
		Assert.Contains("Card [tap] <btn_card_off>\n          Finger(Clone)", screens[0]);
		Assert.Contains("Message \"card_2\"", screens[1]);
		Assert.Contains("Back [tap]\n              Finger(Clone)", screens[2]);
		Assert.Contains("Param \"CARD_LV5\"\n                  Finger(Clone)", screens[3]);
		Assert.Contains("Message \"card_powerup_3\"", screens[4]);
		Assert.Contains("Message \"card_powerup_4\"", screens[5]);
		Assert.Contains("Count \"5 / 100\"", screens[5]);
		Assert.Contains("Message \"card_sale\"", screens[6]);
		Assert.Contains("Area [tap] <harbor_on>", screens[7]);
	}
}

// The friends tutorial, on a player at its step (only the friends tab open): its talks point at the search, back,
// the following list, back, the follower list in turn; the last one opens the quest tab again.
public class FriendTutorialTests : HostTest
{
	public FriendTutorialTests() : base("lockedtabs")
	{
	}

	[Fact]
	public void FriendTutorialLeadsThroughTheSearchAndTheListsBackToTheQuests()
	{
		string[] screens = Screens(PlayFromTheWorldMap("tap Friend", "wait 3", "tap Talk", "wait 2", "screen",
			"tap Search", "wait 3", "tap ByLevel", "wait 3", "screen", "tap Talk", "wait 2", "tap Back", "wait 3", "screen",
			"tap Following", "wait 3", "tap Talk", "wait 2", "tap Back", "wait 3", "screen", "tap Follower", "wait 3", "screen",
			"tap Talk", "wait 2", "tap Quest", "wait 4", "screen", "quit"));

		Assert.Contains("Search [tap]\n            Finger(Clone)", screens[0]);
		Assert.Contains("Message \"friend_search\"", screens[1]);
		Assert.Contains("Following [tap]\n            Finger(Clone)", screens[2]);
		Assert.Contains("Follower [tap]\n            Finger(Clone)", screens[3]);
		Assert.Contains("Message \"friend_follower\"", screens[4]);
		Assert.Contains("Area [tap] <harbor_on>", screens[5]);
	}
}

// The event boss tutorial, on a player at its step with Dragon Hill cleared three times: the area's talk points at
// Dragon Hill, whose list points at its fourth quest; after that quest's boss a talk opens the tutorial's boss battle
// (/tutorial/battle: the server's deck against its boss), whose end talks and result lead back to the area; its last
// tutorial talk shows the area's event dungeons and clears the tutorial.
public class EventBossTutorialTests : HostTest
{
	public EventBossTutorialTests() : base("eventboss")
	{
	}

	[Fact]
	public void EventBossTutorialPlaysTheTutorialBossBattleAndClearsTheTutorial()
	{
		string output = PlayFromTheWorldMap("tap harbor_on", "wait 5", "screen", "tap Talk", "wait 2", "tap Stage#3", "wait 4", "screen",
			"tap Dragon's Lair", "wait 4", "tap Helper", "wait 3", "seed 1", "tap Yes", "wait 10",
			"tap Genre1", "wait 4", "tap Answer4", "wait 7", "tap Genre1", "wait 4", "tap Answer1", "wait 17",
			"tap Genre1", "wait 4", "tap Genre1", "wait 4", "tap Answer1", "wait 7", "tap Answer1", "wait 7", "screen",
			"tap Talk", "wait 3", "tap Genre1", "wait 4", "tap Answer4", "wait 7", "tap Genre1", "wait 4", "tap Answer3", "wait 7",
			"tap Genre1", "wait 4", "tap Answer4", "wait 7", "tap Genre1", "wait 4", "tap Answer1", "wait 7",
			"tap Genre1", "wait 4", "tap Answer2", "wait 7", "tap Genre1", "wait 4", "tap Answer2", "wait 11", "screen",
			"tap Talk", "wait 8", "tap OK", "wait 6", "screen", "tap Talk", "wait 3", "screen", "quit");
		string[] screens = Screens(output);

		Assert.Contains("Message \"event_boss\"", screens[0]);
		Assert.Contains("Number \"3\"\n            Finger(Clone)", screens[1]);
		Assert.Contains("Quest [tap] \"Dragon's Lair\"\n                Cost \"STAGE_REQUIRE_MP 3\"\n              Finger(Clone)", screens[1]);
		Assert.Contains("Message \"event_boss_battle\"", screens[2]);
		Assert.Contains("Message \"event_boss_after_battle\"", screens[3]);
		Assert.Contains("Message \"event_wiz_cat\"", screens[4]);
		Assert.DoesNotContain("AreaGuild", screens[4]);
		Assert.Contains("AreaGuild(Clone)\n            EventDungeon [tap]", screens[5]);
		Assert.Contains("unlockAchievement(YOUR_TUTORIAL_CLEAR_ACHIEVEMENT_ID, 100)", output);
	}
}

// Story talks that the server's data names: the second area's story file at the story step the player is at, then a
// quest's own talks at its start (a name, its pictures from the server, a comma written <C>) and before its boss.
public class StoryTalkTests : HostTest
{
	public StoryTalkTests() : base("story")
	{
	}

	[Fact]
	public void AreaAndQuestPlayTheStoryTalksTheirDataName()
	{
		string[] screens = Screens(PlayFromTheWorldMap("tap royal_capital_on", "wait 5", "screen", "tap Talk", "wait 2",
			"tap Stage", "wait 4", "tap Into the Woods", "wait 3", "tap Helper", "wait 3", "seed 1", "tap Yes", "wait 6", "screen",
			"tap Talk", "wait 8", "tap Genre1", "wait 4", "tap Answer2", "wait 7", "tap Genre1", "wait 4", "tap Answer1", "wait 7",
			"tap Genre1", "wait 4", "tap Answer4", "wait 11", "screen", "tap Talk", "wait 10", "screen", "quit"));

		Assert.Contains("Message \"ex_2_open\"", screens[0]);
		Assert.Contains("CharaName \"Ranger\"\n            Message \"Stay on the path, traveller.\"", screens[1]);
		Assert.Contains("Progress \"99%\"", screens[2]);
		Assert.Contains("Message \"A wolf howls ahead.\"", screens[2]);
		Assert.Contains("BattleUI(Clone)", screens[3]);
	}
}

// The tournament's clear and the first gacha, on a player who has won the tutorial's match: the finger on the
// tournament tab, the guild's clear talk leading to the gacha, its free tutorial draw and the result's talk.
public class TournamentTutorialTests : HostTest
{
	public TournamentTutorialTests() : base("tournamentclear")
	{
	}

	[Fact]
	public void TournamentClearLeadsToTheTutorialGachaDraw()
	{
		string[] screens = Screens(PlayFromTheWorldMap("screen", "tap Tournament", "wait 4", "screen", "tap Talk", "wait 5",
			"tap CrystalDraw", "wait 3", "screen", "tap Yes", "wait 12", "tap Screen", "wait 4", "screen", "quit"));

		Assert.Contains("Tournament [tap] <btn_tournament_off>\n          Finger(Clone)", screens[0]);
		Assert.Contains("Message \"tournament_clear\"", screens[1]);
		Assert.Contains("Text \"GACHA_CONF_TUTORIAL\"", screens[2]);
		Assert.Contains("Name \"Flame Lord\"", screens[3]);
		Assert.Contains("Message \"gacha_result\"", screens[3]);
	}
}
