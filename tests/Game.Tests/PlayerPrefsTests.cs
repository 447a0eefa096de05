using System;
using System.IO;
using UnityEngine;
using Xunit;

// The game's saved settings live in a file of the data folder, written when the game saves them.
[Collection("Engine")]
public class PlayerPrefsTests : IDisposable
{
	readonly string m_Data = Path.Combine(Path.GetTempPath(), "data-" + Guid.NewGuid().ToString("N"));
	readonly string m_OtherData = Path.Combine(Path.GetTempPath(), "data-" + Guid.NewGuid().ToString("N"));
	readonly string m_OldData = EngineHost.DataPath;

	public void Dispose()
	{
		EngineHost.DataPath = m_OldData;
		foreach (string folder in new[] { m_Data, m_OtherData })
			if (Directory.Exists(folder)) Directory.Delete(folder, true);
	}

	[Fact]
	public void WhatTheGameSavesOutlivesARestartAndWhatItDidNotSaveIsLost()
	{
		EngineHost.DataPath = m_Data;
		CryptoPrefs.SetString("token", "abc");
		CryptoPrefs.Save();
		CryptoPrefs.SetString("nickname", "Taro");

		// The program starts again: the settings are read from the data folder's file.
		EngineHost.DataPath = m_OtherData;
		Assert.False(CryptoPrefs.HasKey("token"));
		EngineHost.DataPath = m_Data;
		Assert.Equal("abc", CryptoPrefs.GetString("token", null));
		Assert.False(CryptoPrefs.HasKey("nickname"));
	}
}
