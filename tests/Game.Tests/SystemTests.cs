/*
 * Plays the game from the start or from the world map with scripted commands and checks the text
 * output. Phone sets what the phone side reports. The nested classes pass a name to the HostTest
 * constructor to run against a server answering with an error. Screen dumps are split on the ">
 * screen" marker, so screens[1] holds the first dump. AssertServerTold checks a line the server
 * logged.
 */
using System;
using Xunit;

// The system jobs from the start: the soft reset, the web pages and their messages, the version-up, and (with
// the server made to answer an error) the fatal error and the version error.
public class SystemTests : HostTest
{
	[Fact]
	public void HoldingTheScreenThreeSecondsOffersTheSoftResetWhichGoesToTheTitle()
	{
		// The third touch argument is the hold time. A two-second hold is below the three seconds
		// in the test's name, so no reset dialog appears. A 3.5-second hold brings it up, and Yes
		// leads to the title.
		string output = PlayFromTheWorldMap("touch 100 100 2", "screen", "touch 100 100 3.5", "screen", "tap Yes", "wait 3", "screen", "quit");

		string[] screens = output.Split(new[] { "> screen" }, StringSplitOptions.None);
		Assert.DoesNotContain("SYS_SOFTWARE_RESET", screens[1]);
		Assert.Contains("Text \"SYS_SOFTWARE_RESET\"", screens[2]);
		Assert.Contains("TitleMain(Clone)", screens[3]);
		Assert.DoesNotContain("World(Clone)", screens[3]);
	}

	[Fact]
	public void TheNewsPageOpensItsLinksAndMailAndClosesOnItsMessage()
	{
		// Each page command sends the open page a message. goto_browser with a URL opens that URL,
		// an address with a subject and body opens a mail, and close_window closes the page.
		string output = PlayFromTheWorldMap("tap Menu", "wait 1", "tap Information", "wait 1",
			"page goto_browser|http://example.com/page", "page support@mail.example|Subject|Body", "page close_window", "wait 1",
			"screen", "quit");

		// The news page is loaded from the local test server.
		Assert.Contains("WebView: http://127.0.0.1:", output);
		Assert.Contains("/news/show/", output);
		Assert.Contains("OpenURL: http://example.com/page", output);
		Assert.Contains("OpenURL: mailto:support@mail.example?subject=1001Subject&body=", output);
		// After close_window, no Notification window remains on the last screen.
		Assert.DoesNotContain("Notification(Clone)", LastScreen(output));
	}

	[Fact]
	public void ANewerVersionOnThePhoneIsOfferedAndYesOpensTheMarket()
	{
		// The phone reports that a newer app version exists.
		Phone("{\"isNewVersionAppExists\": true}");

		string output = PlayFromTheWorldMap("screen", "tap Yes", "wait 1", "quit");

		Assert.Contains("Text \"SYS_NEW_VERSION\"", output);
		Assert.Contains("OpenURL: market://details?id=", output);
	}

	[Fact]
	public void APushMessageOpensItsScreenInsteadOfTheTitle()
	{
		// A Friend push message leads to the friend screen without the title.
		Phone("{\"getMessageFromGCM\": \"Friend\"}");

		string output = Play("player-token", "wait 5", "screen", "quit");

		Assert.Contains("FriendMain(Clone)", output);
		Assert.DoesNotContain("TitleMain", output);
	}

	[Fact]
	public void APushMessageOfAnotherKindGoesToTheTitle()
	{
		// Any other kind of push message, such as Present here, falls back to the title.
		Phone("{\"getMessageFromGCM\": \"Present\"}");

		string output = Play("player-token", "wait 5", "screen", "quit");

		Assert.Contains("TitleMain(Clone)", output);
	}

	[Fact]
	public void ADeckChangedInTheMiddleOfAQuestIsReportedWithTheQuestsLog()
	{
		// Auto Play and seed 1 keep the quest run repeatable. The test only checks what the server
		// was told.
		PlayFromTheWorldMap("tap DEBUG ON", "wait 1", "tap Auto Play", "wait 1", "tap harbor_on", "wait 4", "tap Stage#2", "wait 3",
			"tap Bridge Toll", "wait 2", "tap Bob", "wait 2", "seed 1", "tap Yes", "wait 7", "tap 1", "tap 2", "tap 3", "tap 4", "wait 20",
			"tap SP Skill", "wait 40", "tap Talk", "wait 90", "quit");

		// The expected report line is matched as is.
		const string report = "GameServer: cheat report flg:4 sst:100:3|100:3|100:3|";
		AssertServerTold(report);
	}

	public class FatalError : HostTest
	{
		public FatalError() : base("fatal")
		{
		}

		[Fact]
		public void AFailedLoadGivenUpIsFatalAndGoesBackToTheTitle()
		{
			// The first screen shows the load error with code -1. Declining the retry with No
			// brings up the fatal error, and OK leads back to the title.
			string output = PlayFromTheWorldMap("tap Menu", "wait 1", "tap Present", "wait 3", "screen", "tap No", "wait 2", "screen", "tap OK", "wait 3", "screen", "quit");

			string[] screens = output.Split(new[] { "> screen" }, StringSplitOptions.None);
			Assert.Contains("SYS_ERROR_CODE -1", screens[1]);
			Assert.Contains("Text \"FATAL_ERROR\"", screens[2]);
			Assert.Contains("TitleMain(Clone)", screens[3]);
		}
	}

	public class ImageError : HostTest
	{
		public ImageError() : base("imageerror")
		{
		}

		[Fact]
		public void AnImageThatCantBeHadIsReportedToTheServer()
		{
			string output = PlayFromTheWorldMap("tap harbor_on", "wait 5", "screen", "quit");

			Assert.Contains("SYS_ERROR_CODE -1119", LastScreen(output));
			// The posted body carries the error code and the name of the image that couldn't be
			// loaded.
			const string post = "GameServer: client post {\"agent\":\"\",\"type\":0,\"body\":\"-1119,area_1.jpg\"}";
			AssertServerTold(post);
		}
	}

	public class VersionError : HostTest
	{
		public VersionError() : base("versionerror")
		{
		}

		[Fact]
		public void TheServersVersionErrorAsksForTheNewVersionInTheMarket()
		{
			// A version error from the server shows its dialog at start, and Yes opens the market
			// page.
			string output = Play("player-token", "wait 4", "screen", "tap Yes", "wait 1", "quit");

			Assert.Contains("Text \"NETWORK_ERROR_VERSION\"", output);
			Assert.Contains("OpenURL: market://details?id=", output);
		}
	}
}
