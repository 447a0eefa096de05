using Xunit;

// Serial codes (the top menu's Serial): the server's campaigns, a code typed and sent, the present it puts in the box.
public class SerialCodeTests : HostTest
{
	[Fact]
	public void ARightCodePutsItsPresentInTheBoxOnceAndAWrongOneIsRefused()
	{
		string output = PlayFromTheWorldMap("tap Menu", "wait 1", "tap Serial", "wait 3", "screen",
			"tap Code", "type quiz2016", "tap Send", "wait 2", "screen", "tap OK", "wait 1",
			"tap Code", "type QUIZ2015", "tap Send", "wait 2", "screen", "tap OK", "wait 2", "screen",
			"tap Code", "type QUIZ2015", "tap Send", "wait 2", "screen", "quit");

		string[] screens = Screens(output);
		Assert.Contains("Title \"Spring code\"", screens[0]);
		Assert.Contains("Title \"Launch code\"", screens[0]);
		Assert.Contains("Text \"SERIAL_CODE_ERROR_INVALID\"", screens[1]);
		Assert.Contains("Text \"SERIAL_CODE_SUCCESS 0\"", screens[2]);
		Assert.Contains("Number \"3\"", screens[3]);
		Assert.Contains("Text \"SERIAL_CODE_ERROR_ALREADY\"", screens[4]);
	}
}

// A campaign past its end refuses its code.
public class SerialCodeEndedTests : HostTest
{
	public SerialCodeEndedTests() : base("bonus.json", ServerDataFile("bonus.json", "\"endDate\": \"2030-12-31\"", "\"endDate\": \"2015-12-31\"")) { }

	[Fact]
	public void AnEndedCampaignRefusesItsCode()
	{
		string output = PlayFromTheWorldMap("tap Menu", "wait 1", "tap Serial", "wait 3",
			"tap Code", "type QUIZ2015", "tap Send", "wait 2", "screen", "quit");

		Assert.Contains("Text \"SERIAL_CODE_ERROR_OVER\"", LastScreen(output));
	}
}

// A campaign before its start refuses its code.
public class SerialCodeNotStartedTests : HostTest
{
	public SerialCodeNotStartedTests() : base("bonus.json", ServerDataFile("bonus.json", "\"endDate\": \"2030-12-31\"",
		"\"startDate\": \"2030-12-01\", \"endDate\": \"2030-12-31\"")) { }

	[Fact]
	public void ACampaignNotStartedRefusesItsCode()
	{
		string output = PlayFromTheWorldMap("tap Menu", "wait 1", "tap Serial", "wait 3",
			"tap Code", "type QUIZ2015", "tap Send", "wait 2", "screen", "quit");

		Assert.Contains("Text \"SERIAL_CODE_ERROR_UNDER\"", LastScreen(output));
	}
}
