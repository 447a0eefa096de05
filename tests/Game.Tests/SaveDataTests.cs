using System;
using System.IO;
using UnityEngine;
using Xunit;

// Game.SaveData keeps the game's save in CryptoPrefs: what it saves is read back in the next run, and is not
// kept in plain text. Its DeleteAll clears that save and leaves the plain PlayerPrefs alone.
[Collection("Engine")]
public class SaveDataTests : IDisposable
{
	readonly string m_Data = Path.Combine(Path.GetTempPath(), "savedata-" + Guid.NewGuid().ToString("N"));
	readonly string m_Other = Path.Combine(Path.GetTempPath(), "savedata-" + Guid.NewGuid().ToString("N"));
	readonly string m_OldData = EngineHost.DataPath;

	public SaveDataTests()
	{
		Directory.CreateDirectory(m_Data);
		Directory.CreateDirectory(m_Other);
		EngineHost.DataPath = m_Data;
	}

	public void Dispose()
	{
		EngineHost.DataPath = m_OldData;
		Directory.Delete(m_Data, true);
		Directory.Delete(m_Other, true);
	}

	[Fact]
	public void SavedValuesComeBackInTheNextRunAndAreNotStoredInPlainText()
	{
		Game.SaveData.SetString("QUEST_START_VER", "1.5.5 Zanzibar");
		Game.SaveData.SetInt("HAS_SAVEDATA", 2);
		Game.SaveData.SetFloat("VOLUME", 0.25f);
		Game.SaveData.Save();

		// another data folder, then this one again: PlayerPrefs is read back from its file
		EngineHost.DataPath = m_Other;
		Assert.False(CryptoPrefs.HasKey("HAS_SAVEDATA"));
		EngineHost.DataPath = m_Data;
		Assert.Equal("1.5.5 Zanzibar", CryptoPrefs.GetString("QUEST_START_VER", ""));
		Assert.Equal(2, CryptoPrefs.GetInt("HAS_SAVEDATA", 0));
		Assert.Equal(0.25f, CryptoPrefs.GetFloat("VOLUME", 0f));
		Assert.DoesNotContain("Zanzibar", File.ReadAllText(Path.Combine(m_Data, "PlayerPrefs.txt")));
	}

	[Fact]
	public void DeleteAllClearsTheSaveAndKeepsThePlainPrefs()
	{
		Game.SaveData.SetString("QUEST_START_VER", "1.5.5");
		Game.SaveData.SetIntNotEncrypt("FIRST", 1);
		Game.SaveData.Save();

		Game.SaveData.DeleteAll();
		Assert.False(Game.SaveData.HasKey("QUEST_START_VER"));
		Assert.Equal("none", CryptoPrefs.GetString("QUEST_START_VER", "none"));
		Assert.Equal(1, PlayerPrefs.GetInt("FIRST", 0));
	}
}
