using System.Linq;
using Xunit;

// The area screen and the story quest, from the world map: the stages, a stage's quests, helpers and decks, the
// quest map with its treasure, the retire menu, and the stamina the server keeps.
public class QuestTests : HostTest
{
	// The open stage's quest, the second helper, and the deck dialog that confirms the start.
	internal static readonly string[] ToTheDeck = {
		"tap harbor_on", "wait 4", "tap Stage#2", "wait 3", "tap Bridge Toll", "wait 2", "tap Bob", "wait 2" };

	// The commands of the parts, one after another.
	internal static string[] Commands(params string[][] parts)
	{
		return parts.SelectMany(part => part).ToArray();
	}

	// The area's stages and its event dungeon button (the server's dungeons); a stage's quests, helpers and decks; back
// steps back, to the world map.
	[Fact]
	public void AreaShowsItsStagesAndAStageItsQuestsHelpersAndDecks()
	{
		string[] screens = Screens(PlayFromTheWorldMap("tap harbor_on", "wait 4", "screen",
			"tap EventDungeon", "wait 2", "screen", "tap Back", "wait 2", "tap Stage#2", "wait 3", "tap Bridge Toll", "wait 2", "tap Bob", "wait 2", "screen",
			"back", "wait 1", "back", "wait 1", "back", "wait 2", "screen", "back", "wait 4", "screen", "quit"));

		Assert.Contains("Number \"1\"\n            State <clear>", screens[0]);
		Assert.Contains("Number \"2\"\n            State <new>", screens[0]);
		Assert.Contains("EventDungeon [tap]", screens[0]);
		Assert.Contains("CatsTalk \"Welcome back!\"", screens[0]);
		Assert.Contains("\"Weekend Cave\"", screens[1]);
		Assert.Contains("Title \"Old Bridge\"", screens[2]);
		Assert.Contains("Quest [tap] \"The Bridge\"", screens[2]);
		Assert.Contains("Quest [tap] \"Bridge Toll\"", screens[2]);
		Assert.Contains("Helper [tap] \"Alice\"", screens[2]);
		Assert.Contains("ArrowR [tap]", screens[2]);
		Assert.DoesNotContain("Title \"Old Bridge\"", screens[3]);
		Assert.Contains("Area(Clone)", screens[3]);
		Assert.Contains("WorldMenu(Clone)", screens[4]);
	}

	// A quest spends its stamina, which the server keeps after a retire; short of it, a crystal fills it again and the
	// quest starts, where the sort quiz's treasure, answered in order, gives its money.
	[Fact]
	public void RetireKeepsTheStaminaSpentAndACrystalFillsItForTheQuestAndItsTreasure()
	{
		string[] screens = Screens(PlayFromTheWorldMap(Commands(ToTheDeck,
			new[] { "tap Yes", "wait 2", "tap Menu", "wait 1", "tap Yes", "wait 1", "tap Yes", "wait 4", "screen" }, ToTheDeck,
			new[] { "tap Yes", "wait 1", "screen", "tap Yes", "wait 1", "screen", "tap OK", "wait 7", "screen",
			"tap 1", "tap 2", "tap 3", "tap 4", "wait 6", "screen", "quit" })));

		Assert.Contains("Area(Clone)", screens[0]);
		Assert.Contains("Stamina \"10/30\"", screens[0]);
		Assert.Contains("Text \"STAGE_ERROR_MP 10\"", screens[1]);
		Assert.Contains("Text \"STAGE_HEAL_MP\"", screens[2]);
		Assert.Contains("Crystal \"9\"", screens[2]);
		Assert.Contains("SortQuiz(Clone)", screens[3]);
		Assert.Contains("Count \"x 150\"", screens[4]);
	}
}

// A deck past its cost, which the server refuses (-2), is sent to the card screen.
public class QuestDeckCostTests : HostTest
{
	public QuestDeckCostTests() : base("deckcost")
	{
	}

	[Fact]
	public void DeckPastItsCostIsSentToTheCardScreen()
	{
		string[] screens = Screens(PlayFromTheWorldMap(QuestTests.Commands(QuestTests.ToTheDeck,
			new[] { "tap Yes", "wait 1", "screen", "tap No", "wait 1", "tap Yes", "wait 1", "tap Yes", "wait 4", "screen", "quit" })));

		Assert.Contains("Text \"STAGE_ERROR_DECK_COST\"", screens[0]);
		Assert.Contains("EditCardManager(Clone)", screens[1]);
		Assert.DoesNotContain("Area(Clone)", screens[1]);
	}
}

// Short of stamina with no crystal left (nostamina): the server refuses the quest, then the crystal.
public class QuestNoCrystalTests : HostTest
{
	public QuestNoCrystalTests() : base("nostamina")
	{
	}

	[Fact]
	public void NoStaminaAndNoCrystalAreRefused()
	{
		string[] screens = Screens(PlayFromTheWorldMap(QuestTests.Commands(QuestTests.ToTheDeck,
			new[] { "tap Yes", "wait 1", "screen", "tap Yes", "wait 1", "screen", "quit" })));

		Assert.Contains("Text \"STAGE_ERROR_MP 0\"", screens[0]);
		Assert.Contains("Text \"STAGE_NO_CRYSTAL\"", screens[1]);
	}
}

// A stage whose first quest is still locked (lockedquest): only the open quest is listed, and a tap on it opens the
// helpers.
public class LockedQuestTests : HostTest
{
	public LockedQuestTests() : base("lockedquest")
	{
	}

	[Fact]
	public void TheOpenQuestAfterALockedOneOpensTheHelpers()
	{
		string[] screens = Screens(PlayFromTheWorldMap("tap harbor_on", "wait 4", "tap Stage#2", "wait 3", "screen",
			"tap Bridge Toll", "wait 2", "screen", "quit"));

		Assert.DoesNotContain("The Bridge\"", screens[0]);
		Assert.Contains("Quest [tap] \"Bridge Toll\"", screens[0]);
		Assert.Contains("Helper [tap] \"Bob\"", screens[1]);
	}
}

// The boss stage just cleared (areaclear): the area tells its lines, shows its reward card and goes to the world map.
public class AreaClearTests : HostTest
{
	public AreaClearTests() : base("areaclear")
	{
	}

	[Fact]
	public void BossStageClearedShowsTheAreaClearAndItsCardThenTheWorldMap()
	{
		string[] screens = Screens(PlayFromTheWorldMap("tap harbor_on", "wait 5", "screen",
			"tap GetCard", "wait 4", "screen", "tap Screen", "wait 5", "screen", "quit"));

		Assert.Contains("Message \"ARCS_01_00\"", screens[0]);
		Assert.Contains("Upper \"AREA_CLEAR_BONUS 1\"", screens[1]);
		Assert.Contains("Lower \"CARD_GET Flame Lord\"", screens[1]);
		Assert.Contains("WorldMenu(Clone)", screens[2]);
	}
}

// A whole quest: a sort quiz's treasure, a battle, the boss and its talk, won in the battle's auto play (seed 1);
// the result, its level-up, clear present and the helper followed; the area shows the stage cleared, and what the
// server keeps (level, money, stamina).
public class WholeQuestTests : HostTest
{
	// From the world map to the boss's talk: the battles won by the auto play, the same at each run (seed 1).
	internal static readonly string[] ToTheBossTalk = QuestTests.Commands(new[] { "tap DEBUG ON", "wait 1", "tap Auto Play", "wait 1" },
		QuestTests.ToTheDeck, new[] { "seed 1", "tap Yes", "wait 7", "tap 1", "tap 2", "tap 3", "tap 4", "wait 60" });

	// On to the result's clear present, the level-up's dialogs closed.
	internal static readonly string[] ToTheClearPresent = QuestTests.Commands(ToTheBossTalk,
		new[] { "tap Talk", "wait 90", "tap OK", "wait 2", "tap OK", "wait 20", "tap OK", "wait 2" });

	[Fact]
	public void QuestWithATreasureAndBattlesReachesItsResultTheHelperAndTheStageCleared()
	{
		string output = PlayFromTheWorldMap(QuestTests.Commands(ToTheBossTalk, new[] { "screen", "tap Talk", "wait 90", "screen",
			"tap OK", "wait 2", "tap OK", "wait 20", "tap OK", "wait 2", "screen", "tap OK", "wait 2", "tap Yes", "wait 2", "screen",
			"tap OK", "wait 6", "screen", "quit" }));
		string[] screens = Screens(output);

		Assert.Contains("Message \"The troll blocks the bridge!\"", screens[0]);
		Assert.Contains("Money \"450\"", screens[1]);
		Assert.Contains("Exp \"600\"", screens[1]);
		Assert.Contains("Text \"RESULT_LVUP_STAMINA 2\"", screens[1]);
		Assert.Contains("Text \"QUEST_CLEAR_PRESENT 1\"", screens[2]);
		Assert.Contains("Text \"FRIEND_FOLLOW_SUCCESS Bob\"", screens[3]);
		Assert.Contains("Upper \"STAGE_CLEAR_BONUS 2\"", screens[4]);
		Assert.Contains("Number \"3\"\n            State <new>", screens[4]);
		Assert.Contains("Level \"11\"", screens[4]);
		Assert.Contains("Money \"5,450\"", screens[4]);
	}
}

// A full card box (cardlimit: the player's 6 cards in 6 places, Old Bridge already cleared): the quest's reward card
// passes the limit; back in the area, and at the next quest's start, the player is asked to make room, and Yes goes
// to the card screen.
public class QuestCardLimitTests : HostTest
{
	public QuestCardLimitTests() : base("cardlimit")
	{
	}

	[Fact]
	public void CardsPastTheLimitAreSentToTheCardScreenFromTheAreaAndTheQuestStart()
	{
		string[] screens = Screens(PlayFromTheWorldMap(QuestTests.Commands(WholeQuestTests.ToTheClearPresent,
			new[] { "tap OK", "wait 2", "tap No", "wait 6", "screen", "tap WindowNoHeader/No", "wait 2",
			"tap Bridge Toll", "wait 2", "tap Bob", "wait 2", "tap Yes", "wait 1", "screen",
			"tap WindowNoHeader/Yes", "wait 4", "screen", "quit" })));

		Assert.Contains("Text \"STAGE_ERROR_CARD_NUM\"", screens[0]);
		Assert.Contains("Area(Clone)", screens[0]);
		Assert.Contains("Text \"STAGE_ERROR_CARD_NUM\"", screens[1]);
		Assert.Contains("Stage(Clone)", screens[1]);
		Assert.Contains("EditCardManager(Clone)", screens[2]);
	}
}
