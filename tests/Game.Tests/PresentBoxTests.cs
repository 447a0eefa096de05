using System.Text.RegularExpressions;
using Xunit;

// The present box (the top menu's Present): the server's presents, one taken or all, the list again.
public class PresentBoxTests : HostTest
{
	[Fact]
	public void OnePresentAndThenAllAreTakenAndLeaveTheBox()
	{
		string output = PlayFromTheWorldMap("tap Menu", "wait 1", "tap Present", "wait 4", "screen",
			"tap Accept#2", "wait 2", "screen", "tap AcceptAll", "wait 2", "screen", "tap OK", "wait 2", "screen", "quit");

		string[] screens = Screens(output);
		Assert.Contains("Title \"SYS_CRYSTAL_UNION 5\"", screens[0]);
		Assert.Contains("Title \"Thunder Cat\"", screens[0]);
		Assert.Contains("Number \"1/1\"", screens[0]);
		Assert.DoesNotContain("Thunder Cat", screens[1]);
		Assert.Contains("Text \"PRESENT_GET 2\"", screens[2]);
		Assert.DoesNotContain("PresentList", screens[3]);
		Assert.Contains("Crystal \"16\"", screens[3]);
	}
}

// A box of thirteen presents and the login bonus's on two pages, in a full card box (5 cards) with crystals near their
// most (12): the card and the five crystals stay in the box, each result with its message.
public class PresentBoxFullTests : HostTest
{
	public PresentBoxFullTests() : base("presentpages") { }

	[Fact]
	public void PresentsWithNoRoomStayWithTheirMessages()
	{
		string output = PlayFromTheWorldMap("tap Menu", "wait 1", "tap Present", "wait 4", "screen",
			"tap Page", "wait 1", "screen", "tap Close", "wait 1", "tap Next", "wait 2", "screen",
			"tap Accept#3", "wait 2", "screen", "tap No", "wait 1",
			"tap AcceptAll", "wait 2", "screen", "tap OK", "wait 2",
			"tap AcceptAll", "wait 2", "screen", "tap OK", "wait 2",
			"tap First", "wait 2", "tap AcceptAll", "wait 2", "screen", "tap OK", "wait 2", "screen", "quit");

		string[] screens = Screens(output);
		Assert.Contains("Number \"1/2\"", screens[0]);
		Assert.Equal(10, Regex.Matches(screens[0], "SYS_MONEY_UNION 100").Count);
		Assert.Contains("PageChangeDialog(Clone)", screens[1]);
		Assert.Contains("Number \"2/2\"", screens[2]);
		Assert.Contains("Title \"Thunder Cat\"", screens[2]);
		Assert.Contains("Text \"PRESENT_ERROR_CARD\"", screens[3]);
		Assert.Contains("Text \"PRESENT_ERROR_MULTI 2\"", screens[4]);
		Assert.Contains("Text \"PRESENT_ERROR_ALL\"", screens[5]);
		Assert.Contains("Text \"PRESENT_GET 10\"", screens[6]);
		Assert.Contains("Number \"1/1\"", screens[7]);
		Assert.Contains("Title \"SYS_CRYSTAL_UNION 5\"", screens[7]);
		Assert.Contains("Title \"Thunder Cat\"", screens[7]);
		Assert.Contains("Money \"6,100\"", screens[7]);
	}
}
