using Xunit;

// Text data ships under Resources: a talk script is read from its CSV file, line by line.
[Collection("Engine")]
public class TextAssetTests : EngineTest
{
	[Fact]
	public void TalkScriptIsReadFromItsCsvFile()
	{
		WriteResource("CSV/Event/prologue.csv", "TALK,1,Hello\nEVENT,OnEventNickName\n");
		Assert.Equal(new[] { "TALK,1,Hello", "EVENT,OnEventNickName", "" }, TalkManager.readFileCSV("prologue"));
	}
}
