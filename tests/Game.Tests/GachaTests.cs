/*
 * Each test plays a registered player from the world map through the Gacha tab, cuts what the
 * start printed at each "screen" command, and checks those screens in order. The classes that pass
 * a name to the base lay that server data folder over the default data, so the same draws meet a
 * full card box, a retry gacha, a closed gacha or locked tabs. The retry test plays two starts
 * against one server and data folder, so the second start finds what the server kept from the
 * first.
 */
using System.Text.RegularExpressions;
using Xunit;

// The gacha (the Gacha tab): the server's gachas, a draw for its cost, its effect, the cards drawn, one more.
public class GachaTests : HostTest
{
	[Fact]
	public void AFriendDrawShowsItsEffectAndItsCardForTheFriendPoints()
	{
		// The screens in order are the gacha menu, the draw's confirmation, the draw's effect, the
		// result after the effect is tapped, and the menu again after Back.
		string output = PlayFromTheWorldMap("tap Gacha", "wait 4", "screen",
			"tap FriendDraw", "wait 1", "screen", "tap Yes", "wait 3", "screen",
			"wait 2", "tap Screen", "wait 3", "screen", "tap Back", "wait 3", "screen", "quit");

		string[] screens = Screens(output);
		Assert.Contains("FriendPoint \"GACHA_MY_FP 200\"", screens[0]);
		Assert.Contains("FriendDraw10 [tap]", screens[0]);
		Assert.Contains("CrystalDraw [tap]", screens[0]);
		// The confirmation reads cost then points held, 100 of 200, so the menu after the draw
		// shows 200 - 100 = 100.
		Assert.Contains("Text \"GACHA_CONF_FP 100 200\"", screens[1]);
		Assert.Contains("GachaEvent(Clone)", screens[2]);
		Assert.Contains("Name \"Aqua Mage\"", screens[2]);
		Assert.Contains("GachaResult(Clone)", screens[3]);
		Assert.Contains("Name \"Aqua Mage\"", screens[3]);
		Assert.Contains("OneMoreFriend [tap]", screens[3]);
		Assert.Contains("FriendPoint \"GACHA_MY_FP 100\"", screens[4]);
	}

	[Fact]
	public void TenCardsAreDrawnForTheFriendPointsAndNoMoreWhenTheyRunOut()
	{
		string output = PlayFromTheWorldMap("tap Gacha", "wait 4", "tap FriendDraw10", "wait 1", "tap Yes", "wait 3", "screen",
			"wait 2", "tap Screen", "wait 3", "screen", "tap Icon#10", "wait 3", "screen", "tap Close", "wait 2",
			"tap OneMoreFriend", "wait 1", "tap Yes", "wait 2", "screen", "quit");

		string[] screens = Screens(output);
		Assert.Contains("GachaEvent_Mate10Len(Clone)", screens[0]);
		Assert.Contains("GachaResult_10Card(Clone)", screens[1]);
		// The brackets are escaped so the pattern matches the literal "Icon [tap]"; exactly ten
		// means one icon for each card of the ten draw.
		Assert.Equal(10, Regex.Matches(screens[1], "Icon \\[tap\\]").Count);
		Assert.Contains("Name \"Goblin\"", screens[2]);
		// The one more friend draw after the ten is refused for too few friend points.
		Assert.Contains("Text \"GACHA_ERROR_MATE\"", screens[3]);
	}

	[Fact]
	public void CrystalDrawsTakeTheirCrystalsUntilTooFewAreLeft()
	{
		string output = PlayFromTheWorldMap("tap Gacha", "wait 4", "tap CrystalDraw", "wait 1", "tap Yes", "wait 3", "screen",
			"wait 5", "tap Screen", "wait 3", "screen",
			"tap OneMoreCrystal", "wait 1", "tap Yes", "wait 8", "tap Screen", "wait 3", "tap Back", "wait 3",
			"tap CrystalDraw", "wait 1", "tap Yes", "wait 2", "screen", "quit");

		string[] screens = Screens(output);
		Assert.Contains("GachaEventCrystal(Clone)", screens[0]);
		Assert.Contains("Name \"Flame Lord\"", screens[1]);
		// Five crystals are left after the first draw and none after the second, so the third draw
		// is refused and the count stays at 0.
		Assert.Contains("Crystal \"5\"", screens[1]);
		Assert.Contains("Text \"GACHA_ERROR_CRYSTAL\"", screens[2]);
		Assert.Contains("Crystal \"0\"", screens[2]);
	}
}

// A full card box (room for 5 cards): the friend draws are refused, with the card screen offered; a crystal draw's
// card goes to the present box.
public class GachaFullCardBoxTests : HostTest
{
	/// <summary>
	/// The server reads its data with data/fullcardbox laid over it, a card box with room for 5
	/// cards.
	/// </summary>
	public GachaFullCardBoxTests() : base("fullcardbox") { }

	[Fact]
	public void WithNoRoomTheFriendDrawsLeadToTheCardScreenAndACrystalCardGoesToThePresentBox()
	{
		string output = PlayFromTheWorldMap("tap Gacha", "wait 4", "tap FriendDraw10", "wait 1", "screen", "tap No", "wait 1",
			"tap CrystalDraw", "wait 1", "tap Yes", "wait 8", "tap Screen", "wait 3", "screen", "tap OK", "wait 1",
			"tap Menu", "wait 1", "tap Present", "wait 4", "screen",
			"tap Gacha", "wait 4", "tap FriendDraw", "wait 1", "screen", "tap Yes", "wait 4", "screen", "quit");

		string[] screens = Screens(output);
		// The ten draw is refused before any Yes; No turns down the offered card screen, so play
		// goes on to the crystal draw.
		Assert.Contains("Text \"GACHA_ERROR_CARD_NUM_10\"", screens[0]);
		Assert.Contains("Text \"GACHA_WARNING_CARD_NUM\"", screens[1]);
		Assert.Contains("Title \"Flame Lord\"", screens[2]);
		// The single friend draw is refused too, and its Yes opens the card screen, which
		// screens[4] shows.
		Assert.Contains("Text \"GACHA_ERROR_CARD_NUM\"", screens[3]);
		Assert.Contains("EditCardManager(Clone)", screens[4]);
	}
}

// A crystal gacha whose draw must be taken or drawn again (CRYSTAL_RETRY).
public class GachaRetryTests : HostTest
{
	public GachaRetryTests() : base("retrygacha") { }

	[Fact]
	public void ARetryDrawIsDrawnAgainAndAtTheNextStartShownAgainUntilItIsTaken()
	{
		// A retry result offers GetCard and Redraw instead of one more draw, and a redraw takes
		// its crystals again.
		string output = PlayFromTheWorldMap("tap Gacha", "wait 4",
			"tap CrystalDraw", "wait 1", "tap Yes", "wait 8", "tap Screen", "wait 3", "screen",
			"tap Redraw", "wait 1", "tap Yes", "wait 8", "tap Screen", "wait 3", "screen", "quit");
		string[] screens = Screens(output);
		Assert.Contains("Name \"Flame Lord\"", screens[0]);
		Assert.Contains("GetCard [tap]", screens[0]);
		Assert.DoesNotContain("OneMoreCrystal", screens[0]);
		Assert.Contains("Name \"Flame Knight\"", screens[1]);
		Assert.Contains("Crystal \"5\"", screens[1]);

		// A new start against the same server and data folder: the draw not taken is shown again
		// after the prompt, and it is the redrawn Flame Knight, not the first Flame Lord.
		output = PlayFromTheWorldMap("screen", "tap OK", "wait 3", "screen", "tap GetCard", "wait 1", "tap Yes", "wait 3", "screen", "quit");
		screens = Screens(output);
		Assert.Contains("Text \"TO_INVOKE_RESULT\"", screens[0]);
		Assert.Contains("Name \"Flame Knight\"", screens[1]);
		Assert.Contains("GetCard [tap]", screens[1]);
		Assert.Contains("GachaMenu(Clone)", screens[2]);
	}
}

// A gacha no longer held (-3): the draw is refused and the list loaded again.
public class GachaClosedTests : HostTest
{
	public GachaClosedTests() : base("gachaclosed") { }

	[Fact]
	public void ADrawOfAGachaNoLongerHeldReloadsTheList()
	{
		// The data/gachaclosed folder makes the server answer the draw with -3.
		string output = PlayFromTheWorldMap("tap Gacha", "wait 4", "tap FriendDraw", "wait 1", "tap Yes", "wait 2", "screen",
			"tap OK", "wait 4", "screen", "quit");

		string[] screens = Screens(output);
		Assert.Contains("Text \"GACHA_ERROR_EVENT_DATE\"", screens[0]);
		Assert.Contains("FriendDraw [tap]", screens[1]);
		// After OK the list is loaded again and no dialog is left open.
		Assert.DoesNotContain("Dialog", screens[1]);
	}
}

// In the friends tutorial (before the tournament is cleared) the gacha is locked: a push that opens it is turned back
// to the world map.
public class GachaLockedTests : HostTest
{
	public GachaLockedTests() : base("lockedtabs") { }

	[Fact]
	public void ThePushToTheLockedGachaEndsOnTheWorldMap()
	{
		// The phone's answer file hands the start a push naming the gacha; Play is called
		// directly, without the world map commands, because the push is acted on while the game
		// starts.
		Phone("{\"getMessageFromGCM\": \"Gacha\"}");
		string output = Play("player-token", "wait 4", "screen", "tap OK", "wait 4", "screen", "quit");

		Assert.Contains("Text \"GACHA_OMIT\"", Screens(output)[0]);
		Assert.Contains("World(Clone)", LastScreen(output));
	}
}
