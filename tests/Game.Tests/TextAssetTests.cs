using System;
using System.IO;
using UnityEngine;
using Xunit;

// Text data ships under Resources: a talk script is read from its CSV file, line by line.
[Collection("Engine")]
public class TextAssetTests : IDisposable
{
	readonly string m_Resources = Path.Combine(Path.GetTempPath(), "text-" + Guid.NewGuid().ToString("N"));
	readonly string m_OldResources = EngineHost.ResourcesPath;

	public TextAssetTests()
	{
		EngineHost.ResourcesPath = m_Resources;
	}

	public void Dispose()
	{
		EngineHost.ResourcesPath = m_OldResources;
		Directory.Delete(m_Resources, true);
	}

	[Fact]
	public void TalkScriptIsReadFromItsCsvFile()
	{
		Directory.CreateDirectory(Path.Combine(m_Resources, "CSV/Event"));
		File.WriteAllText(Path.Combine(m_Resources, "CSV/Event/prologue.csv"), "TALK,1,Hello\nEVENT,OnEventNickName\n");
		Assert.Equal(new[] { "TALK,1,Hello", "EVENT,OnEventNickName", "" }, TalkManager.readFileCSV("prologue"));
	}
}
