/*
 * Shop tests drive the game through HostTest: each runs scripted taps, waits and typed text from
 * the world map, splits the output into screens and looks for the texts, prices and store requests
 * that a screen or the log holds. The nested classes pick their player and server setup by name
 * through the base constructor. Tests that open the crystal list first hand Prices to Phone. The
 * first test does not, and it sees error -99 with the list closed. BuyWithAge builds the common
 * path through the age dialog for the purchase tests.
 */
using System;
using Xunit;

// The shop: the Shop tab's screen (stamina and card storage for crystals), buying crystals through the store, which
// never completes a purchase here, and the age check before it.
public class ShopTests : HostTest
{
	/// <summary>
	/// Each purchase sent to the store leaves this prefix in the output, followed by the pack's
	/// name and id, so Contains and DoesNotContain on it tell which packs reached the store.
	/// </summary>
	const string Store = "phone: jp.brarovik.enquizwiz.Native.requestPurchase(";

	// The store's prices of the two packs, as the phone answers them.
	const string Prices = "{\"callItemList\": {\"jp.brarovik.enquizwiz.crystal1\": \"$0.99\", \"jp.brarovik.enquizwiz.crystal6\": \"$4.99\"}}";

	// From the world map: the Shop tab, the shop's list, an item, and the age asked for it (a birth year and month).
	static string[] BuyWithAge(string item, int year, params string[] then)
	{
		// The month is always typed as 1, so only the year changes the age entered; the first OK
		// opens the age dialog and the last two close the dialogs after Decide.
		string[] commands = { "tap Shop", "wait 3", "tap Buy", "wait 3", "tap " + item, "wait 2", "tap OK", "wait 1",
			"tap Year", "type " + year, "wait 1", "tap Month", "type 1", "wait 1", "tap Decide", "wait 2", "tap OK", "wait 2" };
		// The shared path comes first and the caller's commands after it, in order; with no extra
		// commands the result is a copy of the shared path.
		string[] all = new string[commands.Length + then.Length];
		commands.CopyTo(all, 0);
		then.CopyTo(all, commands.Length);
		return all;
	}

	[Fact]
	public void CardStorageRisesToItsMostOnTheCardScreenAndTheShopTab_AFullStaminaIsRefused_NoPricesCloseTheShop()
	{
		// The card storage is raised once from the card screen; the Shop tab's CardUp is then
		// refused because storage is at its most, and Recover is refused because stamina is full.
		string[] screens = Screens(PlayFromTheWorldMap("tap Card", "wait 3",
			"tap limitup", "wait 1", "tap Yes", "wait 2", "tap OK", "wait 2", "screen",
			"tap Shop", "wait 3", "tap CardUp", "wait 1", "tap Yes", "wait 2", "screen", "tap OK", "wait 1",
			"tap Recover", "wait 1", "tap Yes", "wait 2", "screen", "tap OK", "wait 1",
			"tap Buy", "wait 3", "screen", "tap OK", "wait 1", "screen"));

		// The crystals drop from the 10 seen in the default setup to 9, one spent on raising the
		// storage.
		Assert.Contains("/105\"", screens[0]);
		Assert.Contains("Crystal \"9\"", screens[0]);
		Assert.Contains("Text \"CARD_LIMIT_UP_CARDLIMIT_ERROR\"", screens[1]);
		Assert.Contains("Text \"SHOP_RECOVER_MAX_MP\"", screens[2]);
		// The refused recovery spends nothing, so the count stays at 9.
		Assert.Contains("Crystal \"9\"", screens[2]);
		// No Phone prices were given here, so opening the list fails with -99 and OK leaves the
		// shop closed.
		Assert.Contains("SYS_ERROR_CODE -99", screens[3]);
		Assert.DoesNotContain("ShopContainer", screens[4]);
	}

	// A player with stamina to fill and one crystal.
	public class Tired : HostTest
	{
		public Tired() : base("tired")
		{
		}

		[Fact]
		public void ShopTabRecoversTheStaminaForACrystal_WithoutOneTheCardUpOffersTheShop()
		{
			// The single crystal goes on the recovery, so the later CardUp has none and offers the
			// shop, whose prices come from this answer.
			Phone(Prices);
			string[] screens = Screens(PlayFromTheWorldMap("tap Shop", "wait 3",
				"tap Recover", "wait 1", "tap Yes", "wait 2", "screen", "tap OK", "wait 1",
				"tap CardUp", "wait 1", "tap Yes", "wait 2", "screen", "tap Yes", "wait 3", "screen"));

			Assert.Contains("Text \"STAGE_HEAL_MP\"", screens[0]);
			Assert.Contains("Stamina \"30/30\"", screens[0]);
			Assert.Contains("Crystal \"0\"", screens[0]);
			Assert.Contains("Text \"CARD_LIMIT_UP_CRYSTAL_ERROR\"", screens[1]);
			Assert.Contains("ShopContainer(Clone)", screens[2]);
			Assert.Contains("Price \"$0.99\"", screens[2]);
			Assert.Contains("Price \"$4.99\"", screens[2]);
		}
	}

	[Fact]
	public void BuyingCrystalsAsksTheAgeOnce_ThenTheStoreWhichCompletesNothing()
	{
		Phone(Prices);
		// Month 13 is rejected and leaves the age dialog open; month 4 is then accepted and the
		// six-crystal pack goes to the store.
		string output = PlayFromTheWorldMap("tap Shop", "wait 3", "tap Buy", "wait 3", "tap image_button2", "wait 2", "screen",
			"tap OK", "wait 1", "tap Year", "type 2000", "wait 1", "tap Month", "type 13", "wait 1", "tap Decide", "wait 1", "screen",
			"tap OK", "wait 1", "tap Month", "type 4", "wait 1", "tap Decide", "wait 2", "tap OK", "wait 2",
			"tap image_button1", "wait 2", "screen");
		string[] screens = Screens(output);

		Assert.Contains("Text \"SYS_AGE_SET_BEFORE\"", screens[0]);
		Assert.Contains("Age(Clone)", screens[1]);
		Assert.Contains("Text \"TUTORIAL_AGE_ERROR\"", screens[1]);
		Assert.Contains(Store + "Crystal 6, jp.brarovik.enquizwiz.crystal6,", output);
		Assert.Contains(Store + "Crystal 1, jp.brarovik.enquizwiz.crystal1,", output);
		// SYS_AGE_SET_BEFORE appears only once, so the second pack goes straight to the store
		// without asking the age again.
		Assert.Equal(output.IndexOf("SYS_AGE_SET_BEFORE"), output.LastIndexOf("SYS_AGE_SET_BEFORE"));
		// The store completes nothing, so the crystals stay at 10 and no dialog is left open.
		Assert.Contains("Crystal \"10\"", screens[2]);
		Assert.Contains("ShopContainer(Clone)", screens[2]);
		Assert.DoesNotContain("Dialog", screens[2]);
	}

	[Fact]
	public void AChildsAccountIsRefusedThePurchase()
	{
		Phone(Prices);
		// An age of 8 stops at CHILD_LOCK, and no pack of any kind is requested.
		string output = PlayFromTheWorldMap(BuyWithAge("image_button1", DateTime.Now.Year - 8, "screen"));

		Assert.Contains("Text \"CHILD_LOCK\"", LastScreen(output));
		Assert.DoesNotContain(Store, output);
	}

	[Fact]
	public void APlayerUnder18MayBuyOnlyWithinTheMonthsLimit()
	{
		Phone(Prices);
		// Back from the world map, which loads the player's status again with the age, the second item is over the limit.
		string output = PlayFromTheWorldMap(BuyWithAge("image_button1", DateTime.Now.Year - 15,
			"tap Quest", "wait 4", "tap Shop", "wait 3", "tap Buy", "wait 3", "tap image_button2", "wait 2", "screen"));

		// At 15 the one-crystal pack reaches the store; after the world map reloads the status,
		// the six-crystal pack is held back by the month's limit.
		Assert.Contains(Store + "Crystal 1,", output);
		Assert.DoesNotContain(Store + "Crystal 6,", output);
		Assert.Contains("Text \"AGELIMIT_SHOP_BODY\"", LastScreen(output));
	}

	// The shop of a player whose parental lock is on (password 1234) and whose age is known: each purchase asks the
	// password first.
	public class ParentalLock : HostTest
	{
		public ParentalLock() : base("parentallock")
		{
		}

		[Fact]
		public void AWrongPasswordIsRefusedThePurchase_TheRightOneGoesToTheStore()
		{
			Phone(Prices);
			string output = PlayFromTheWorldMap("tap Shop", "wait 3", "tap Buy", "wait 3",
				"tap image_button1", "wait 2", "tap Password", "type 9999", "wait 2", "tap Decide", "wait 2", "screen", "tap OK", "wait 2",
				"tap image_button1", "wait 2", "tap Password", "type 1234", "wait 2", "tap Decide", "wait 2", "screen");
			// The cut ends at the first OK after the first screen, so it holds only the
			// wrong-password attempt and not the later request.
			string refused = output.Substring(0, output.IndexOf("> tap OK", output.IndexOf("> screen")));

			Assert.Contains("Text \"SAFETY_SHOP_BODY\"", refused);
			Assert.DoesNotContain("requestPurchase", refused);
			Assert.Contains(Store + "Crystal 1,", output);
			Assert.DoesNotContain("SafetyCheckWindow", LastScreen(output));
		}
	}

	// The server fails the use of crystals: the recovery gives up to the fatal error.
	public class ServerError : HostTest
	{
		public ServerError() : base("usecrystalerror")
		{
		}

		[Fact]
		public void AFailedRecoveryIsFatal()
		{
			string[] screens = Screens(PlayFromTheWorldMap("tap Shop", "wait 3", "tap Recover", "wait 1", "tap Yes", "wait 2", "screen",
				"tap OK", "wait 2", "screen"));

			// The server's -500 for the crystal use comes first; its OK then leads to the fatal
			// error.
			Assert.Contains("SYS_ERROR_CODE -500", screens[0]);
			Assert.Contains("Text \"FATAL_ERROR\"", screens[1]);
		}
	}

	// The parental lock and the stopper, set from the options, on a player whose age is known.
	public class Options : HostTest
	{
		public Options() : base("ageset")
		{
		}

		[Fact]
		public void TheParentalLockIsSetWithTwoSamePasswordsAndTurnedOffWithTheRightOne()
		{
			// Passwords 1234 and 9999 differ and are refused; two 1234s turn the lock on; 9999
			// cannot turn it off, but 1234 can.
			string[] screens = Screens(PlayFromTheWorldMap("tap Menu", "wait 1", "tap Option", "wait 1",
				"tap Parental/On", "wait 1", "tap OK", "wait 1", "tap Password", "type 1234", "wait 2", "tap Password2", "type 9999", "wait 2",
				"tap Decide", "wait 1", "screen", "tap OK", "wait 1",
				"tap Parental/On", "wait 1", "tap OK", "wait 1", "tap Password", "type 1234", "wait 2", "tap Password2", "type 1234", "wait 2",
				"tap Decide", "wait 1", "screen", "tap OK", "wait 1",
				"tap Parental/Off", "wait 1", "tap Password", "type 9999", "wait 2", "tap Decide", "wait 1", "screen", "tap OK", "wait 1",
				"tap Parental/Off", "wait 1", "tap Password", "type 1234", "wait 2", "tap Decide", "wait 1", "screen"));

			Assert.Contains("Text \"SAFETY_ERROR_PASSWORD\"", screens[0]);
			Assert.Contains("Text \"SAFETY_ON\"", screens[1]);
			Assert.Contains("Text \"SAFETY_ERROR_PASSWORD\"", screens[2]);
			Assert.Contains("Text \"SAFETY_OFF\"", screens[3]);
		}

		[Fact]
		public void TheStopperRefusesAPackOverItsLimitAndLetsTheSmallerOneGoToTheStore()
		{
			Phone(Prices);

			string output = PlayFromTheWorldMap("tap Menu", "wait 1", "tap Option", "wait 1",
				"tap Stopper/On", "wait 1", "tap OK", "wait 1", "tap OK", "wait 1", "tap Close", "wait 1",
				"tap Shop", "wait 3", "tap Buy", "wait 3", "tap image_button2", "wait 2", "screen", "tap OK", "wait 2",
				"tap image_button1", "wait 2", "screen");
			// The output up to the OK that closes the refusal holds the stopper's message for the
			// larger pack.
			string refused = output.Substring(0, output.IndexOf("> tap OK", output.IndexOf("> screen")));

			Assert.Contains("Text \"STOPPER_SHOP_BODY\"", refused);
			// Before the smaller pack is tapped no request has been made, so the refused pack
			// never reached the store.
			Assert.DoesNotContain("requestPurchase", output.Substring(0, output.IndexOf("> tap image_button1")));
			Assert.Contains(Store + "Crystal 1,", output);
		}
	}
}
