using Xunit;

// Serial codes (the top menu's Serial): the server's campaigns, a code typed and sent, the present it puts in the box.
public class SerialCodeTests : HostTest
{
	[Fact]
	public void ARightCodePutsItsPresentInTheBoxOnceAndAWrongOneIsRefused()
	{
		string output = PlayFromTheWorldMap("tap Menu", "wait 1", "tap Serial", "wait 3", "screen",
			"tap Code#2", "type quiz2016", "tap Send#2", "wait 2", "screen", "tap OK", "wait 1",
			"tap Code#2", "type QUIZ2015", "tap Send#2", "wait 2", "screen", "tap OK", "wait 2", "screen",
			"tap Code#2", "type QUIZ2015", "tap Send#2", "wait 2", "screen", "quit");

		string[] screens = Screens(output);
		Assert.Contains("Title \"Spring code\"", screens[0]);
		Assert.Contains("Title \"Launch code\"", screens[0]);
		Assert.Contains("Text \"SERIAL_CODE_ERROR_INVALID\"", screens[1]);
		Assert.Contains("Text \"SERIAL_CODE_SUCCESS 0\"", screens[2]);
		Assert.Contains("Number \"4\"", screens[3]);
		Assert.Contains("Text \"SERIAL_CODE_ERROR_ALREADY\"", screens[4]);
	}
}

// The server refuses a code as of a campaign past its end (-4).
public class SerialCodeEndedTests : HostTest
{
	public SerialCodeEndedTests() : base("serialover") { }

	[Fact]
	public void AnEndedCampaignRefusesItsCode()
	{
		string output = PlayFromTheWorldMap("tap Menu", "wait 1", "tap Serial", "wait 3",
			"tap Code#2", "type QUIZ2015", "tap Send#2", "wait 2", "screen", "quit");

		Assert.Contains("Text \"SERIAL_CODE_ERROR_OVER\"", LastScreen(output));
	}
}

// The server refuses a code as of a campaign not started (-5).
public class SerialCodeNotStartedTests : HostTest
{
	public SerialCodeNotStartedTests() : base("serialunder") { }

	[Fact]
	public void ACampaignNotStartedRefusesItsCode()
	{
		string output = PlayFromTheWorldMap("tap Menu", "wait 1", "tap Serial", "wait 3",
			"tap Code#2", "type QUIZ2015", "tap Send#2", "wait 2", "screen", "quit");

		Assert.Contains("Text \"SERIAL_CODE_ERROR_UNDER\"", LastScreen(output));
	}
}
