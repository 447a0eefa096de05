/*
 * Scripts each visit as commands from the world map, with ToTheCards putting the Card tab's tap
 * and wait first, and hands them to PlayFromTheWorldMap, which returns the printed output. In that
 * output each command is echoed as "> command" on its own line and each screen ends with "--\n".
 * ScreenAfter cuts out one screen by the echoed commands that come before it, and LastScreen takes
 * the final one. The assertions then look for an element's name with its quoted text or regex
 * patterns in those slices.
 */
using System;
using System.Linq;
using Xunit;

// The card screens from the Card tab of the world map: the categories, the card list and a card's detail, the decks,
// the mix, the evolution, the sale and the picture book, against the server's player (cards 101 to 106, two decks,
// 5,000 money, a cost of 20).
public class CardTests : HostTest
{
	// The world map's commands to the card screen's categories.
	static string[] ToTheCards(params string[] commands)
	{
		return new[] { "tap Card", "wait 3" }.Concat(commands).ToArray();
	}

	// The screen after the command that printed it, up to the next command.
	static string ScreenAfter(string output, string command)
	{
		// Uses the first match only, so a command that repeats, such as "wait 3", must be given
		// together with the commands before it. For example, "tap Close\n> wait 1\n> tap Sort"
		// matches a run of echoed lines in a row.
		int at = output.IndexOf("> " + command + "\n", StringComparison.Ordinal);
		// The 3 skips the "> " before the command and the newline after it, so the slice begins
		// right after the echoed line.
		string rest = output.Substring(at + command.Length + 3);
		// Commands that print nothing stay inside the slice, which runs to the end of the next
		// screen printed after the match.
		int end = rest.IndexOf("--\n", StringComparison.Ordinal);
		return rest.Substring(0, end);
	}

	[Fact]
	public void CardTabShowsTheCategoriesTheSortedListAndACardsDetail()
	{
		string output = PlayFromTheWorldMap(ToTheCards(
			"screen", "tap deck", "wait 3", "tap Card1", "wait 3", "screen",
			"tap Close", "wait 1", "tap Sort", "wait 1", "tap SortAtk", "wait 1", "tap Close", "wait 1", "screen",
			"tap Back", "wait 2", "screen", "quit"));

		// The first "wait 3" is the one added by ToTheCards, so this is the categories screen
		// printed by the first "screen".
		string categories = ScreenAfter(output, "wait 3");
		Assert.Contains("Limit \"6/100\"", categories);
		Assert.Contains("pictbook [tap]", categories);
		string detail = ScreenAfter(output, "tap Card1");
		Assert.Contains("Name \"Flame Knight\"", detail);
		Assert.Contains("LvTop \"CARD_PARAM_MAXLV\"", detail);
		// Only the first "tap Close" is followed by "tap Sort", so this slice runs past the sort
		// to the screen printed after SortAtk.
		string sorted = ScreenAfter(output, "tap Close\n> wait 1\n> tap Sort");
		// The pattern lets any number of "name <image>" lines stand between Card1's icon set and
		// its Param, so it only requires that the first card after the attack sort shows 600.
		Assert.Matches("Card1 \\[tap\\]\\s+EditCardIconSet\\(Clone\\)(?:\\s+\\S+ <[^>\\n]*>)*\\s+Param \"600\"", sorted);
		Assert.Contains("deck [tap]", LastScreen(output));
	}

	[Fact]
	public void DeckIsSavedOnTheServerAndTheCostTheLeaderAndAnUnsavedChangeAreChecked()
	{
		string output = PlayFromTheWorldMap(ToTheCards(
			"tap deck", "wait 3", "drag Card2 Slot4", "wait 1", "tap Submit", "wait 2",
			"drag Card3 Slot5", "wait 1", "tap Submit", "wait 1", "screen", "tap OK",
			"tap DeckRight", "wait 1", "screen", "tap Yes", "wait 2",
			"tap Back", "wait 2", "tap deck", "wait 3", "screen",
			"drag Slot1 Card1", "wait 1", "tap Submit", "wait 1", "tap Back", "wait 1", "tap Yes", "wait 2",
			"tap deck", "wait 3", "screen", "quit"));

		Assert.Contains("Text \"CARD_DECK_DIALOG_WARNING_COSTOVER\"", output);
		Assert.Contains("Text \"CARD_DECK_CHANGE_WARNING_DIALOG_BODY\"", output);
		// The first "tap deck, wait 3" is followed by a drag, so this matches only the second one,
		// after going Back. That is the deck as the server kept it.
		string kept = ScreenAfter(output, "tap deck\n> wait 3\n> screen");
		Assert.Contains("Cost \"CARD_COST20 / 20\"", kept);
		// The cost warning came from the second Submit, so the card dragged into Slot4 was the one
		// saved.
		Assert.Matches("Slot4 \\[tap\\]\\s+EditCardIconSetLarge\\(Clone\\)(?:\\s+\\S+ <[^>\\n]*>)*\\s+Status(?:\\s+\\S+ <[^>\\n]*>)*\\s+HP \"350\"", kept);
		// the deck without its leader was not saved
		Assert.Matches("Slot1 \\[tap\\]\\s+EditCardIconSetLarge\\(Clone\\)(?:\\s+\\S+ <[^>\\n]*>)*\\s+Status(?:\\s+\\S+ <[^>\\n]*>)*\\s+HP \"500\"", LastScreen(output));
	}

	[Fact]
	public void MixRaisesTheBaseWithItsMaterialForItsFeeAndTheHighestLevelAndAwakeningAreChecked()
	{
		string output = PlayFromTheWorldMap(ToTheCards(
			"tap mix", "wait 3", "drag Card3 Base", "wait 1", "screen", "tap OK", "wait 1",
			"drag Card5 Base", "wait 1", "drag Card2 Base", "wait 1", "tap Submit", "wait 1", "screen",
			"tap Yes", "wait 7", "screen", "tap Screen", "wait 2", "screen",
			"tap Base", "wait 3", "screen", "tap Close", "wait 1",
			"drag Base Card1", "wait 1", "drag Card1 Base", "wait 1", "drag Card2 Base", "wait 1", "screen", "quit"));

		Assert.Contains("Text \"CARD_MIX_DIALOG_WARNING_MAXLV\"", ScreenAfter(output, "drag Card3 Base\n> wait 1"));
		string asked = ScreenAfter(output, "tap Submit\n> wait 1");
		// With the player's 5,000 money this fee of 210 leaves the 4,790 checked below.
		Assert.Contains("MoneyRequire \"CARD_VALUE_TOTAL210\"", asked);
		Assert.Contains("Exp \"CARD_GET_EXP100\"", asked);
		Assert.Contains("Text \"CARD_MIX_DIALOG_WARNING_RARE\"", asked);
		Assert.Contains("EXP \"160\"", ScreenAfter(output, "tap Yes\n> wait 7"));
		string mixed = ScreenAfter(output, "tap Screen\n> wait 2");
		Assert.Contains("Money \"4,790\"", mixed);
		// The material is used up in the mix: six cards become five.
		Assert.Contains("Count \"5 / 100\"", mixed);
		string baseCard = ScreenAfter(output, "tap Base\n> wait 3");
		Assert.Contains("Name \"Aqua Mage\"", baseCard);
		Assert.Contains("LvTop \"CARD_LV5/30\"", baseCard);
		// a base at its highest level that can still awaken takes only a material that can awaken it
		Assert.Contains("Text \"CARD_MIX_DIALOG_WARNING_NOT_AWAKE_CARD\"", LastScreen(output));
	}

	[Fact]
	public void MixRaisesALevelOneCardByItsMasterCardsExperienceOfLevelTwo()
	{
		string output = PlayFromTheWorldMap(ToTheCards(
			"tap mix", "wait 3", "drag Card2 Base", "wait 1", "drag Card3 Base", "wait 1", "tap Submit", "wait 7",
			"tap Screen", "wait 2", "screen", "quit"));

		string mixed = LastScreen(output);
		Assert.Contains("HP \"600\"", mixed);
		Assert.Contains("Param \"CARD_LV6\"", mixed);
	}

	[Fact]
	public void EvolutionTurnsTheBaseAtItsHighestLevelIntoItsNextCard()
	{
		string output = PlayFromTheWorldMap(ToTheCards(
			"tap evol", "wait 3", "tap Talk", "wait 1",
			"drag Card6 Base", "wait 1", "tap Submit", "wait 1", "screen", "tap OK", "wait 1",
			"drag Card1 Base", "wait 1", "tap Submit", "wait 1", "tap Yes", "wait 4", "screen",
			"tap Screen", "wait 2", "screen", "quit"));

		// The first "tap Submit, wait 1" is the one for Card6, which is refused because it is not
		// at its highest level.
		Assert.Contains("Text \"CARD_EVOL_DIALOG_WARNING_MAXLV\"", ScreenAfter(output, "tap Submit\n> wait 1"));
		Assert.Contains("Text \"CARD_EVOL Flame Lord\"", ScreenAfter(output, "tap Yes\n> wait 4"));
		string evolved = LastScreen(output);
		// Starting from 5,000, the evolution cost 500, and one of the six cards is gone.
		Assert.Contains("Money \"4,500\"", evolved);
		Assert.Contains("Count \"5 / 100\"", evolved);
	}

	[Fact]
	public void DetailOfTheEvolvedCardOfRarityFiveShowsTheFavouriteAndTheShareButtons()
	{
		string output = PlayFromTheWorldMap(ToTheCards(
			"tap evol", "wait 3", "tap Talk", "wait 1", "drag Card1 Base", "wait 1", "tap Submit", "wait 1", "tap Yes", "wait 4",
			"tap Screen", "wait 2", "tap Card1", "wait 3", "screen", "quit"));

		string detail = LastScreen(output);
		Assert.Contains("Name \"Flame Lord\"", detail);
		Assert.Contains("LvBottom \"CARD_LV_NEXT200\"", detail);
		Assert.Contains("Favorite [tap] <card_detail_evolution_favbtn_off>", detail);
		Assert.Contains("Twitter [tap]", detail);
	}

	[Fact]
	public void SaleOfTwoCardsAfterTheRareConfirmRaisesTheMoneyAndAFavouriteIsNotSold()
	{
		string output = PlayFromTheWorldMap(ToTheCards(
			"tap sell", "wait 3", "tap Card2", "wait 3", "tap Favorite", "wait 1", "tap Close", "wait 1",
			"drag Card2 Sell1", "wait 1", "screen",
			"drag Card1 Sell1", "wait 1", "drag Card3 Sell1", "wait 1", "tap Submit", "wait 1", "screen",
			"tap Yes", "wait 3", "screen", "quit"));

		// The card was made a favourite first, so dragging it to the sale slot adds nothing to the
		// total.
		Assert.Contains("Total \"CARD_SELL_TOTAL0\"", ScreenAfter(output, "drag Card2 Sell1\n> wait 1"));
		string asked = ScreenAfter(output, "tap Submit\n> wait 1");
		Assert.Contains("Total \"CARD_SELL_TOTAL400\"", asked);
		Assert.Contains("Text \"CARD_SELL_DIALOG_WARNING_RARE\"", asked);
		string sold = LastScreen(output);
		// Starting from 5,000, the two cards sold for 400 together, and six cards become four.
		Assert.Contains("Money \"5,400\"", sold);
		Assert.Contains("Count \"4 / 100\"", sold);
	}

	[Fact]
	public void PictureBookPagesItsCollectionShowsACardAndTheRewardsAndGoesBack()
	{
		string output = PlayFromTheWorldMap(ToTheCards(
			"tap pictbook", "wait 3", "screen", "tap Entry#1", "wait 3", "screen", "tap Close", "wait 1",
			"tap Next", "wait 1", "screen", "tap Reward", "wait 2", "tap Icon", "wait 3", "screen",
			"tap Close", "wait 1", "tap Close", "wait 1", "tap Back", "wait 3", "screen", "quit"));

		// These checks show 4 of the 30 entries collected and the book opening on the first of two
		// pages, with Next turning to the second.
		string book = ScreenAfter(output, "tap pictbook\n> wait 3");
		Assert.Contains("Got \"4\"", book);
		Assert.Contains("Max \"30\"", book);
		Assert.Contains("Page \"1/2\"", book);
		Assert.Contains("Name \"Flame Knight\"", ScreenAfter(output, "tap Entry#1\n> wait 3"));
		Assert.Contains("Page \"2/2\"", ScreenAfter(output, "tap Next\n> wait 1"));
		string rewards = ScreenAfter(output, "tap Icon\n> wait 3");
		Assert.Contains("Main \"Collect 5 cards\"", rewards);
		Assert.Contains("Name \"Flame Lord\"", rewards);
		Assert.Contains("deck [tap]", LastScreen(output));
	}
}
