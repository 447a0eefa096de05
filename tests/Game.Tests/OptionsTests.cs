using System.IO;
using Xunit;

// The options (the top menu's Option button): the toggles kept in the saved settings, the notification's alarm, the
// stopper turned off, the cache cleared, the back key; and the achievements.
public class OptionsTests : HostTest
{
	[Fact]
	public void OptionsAreKeptInTheSavedSettingsAndTheNotificationSetsThePhonesAlarmAgainAtTheNextStart()
	{
		Directory.CreateDirectory(Path.Combine(DataFolder, "Cache"));
		File.WriteAllText(Path.Combine(DataFolder, "Cache", "card.png"), "cached");
		File.WriteAllText(Path.Combine(DataFolder, "PlayerPrefs.txt"), "i\tSTOPPER_ENABLE\t1\n");
		string output = PlayFromTheWorldMap(
			"tap Menu", "wait 1", "tap Achievement", "tap Option", "wait 1",
			"tap BGM/Off", "tap SE/Off", "tap Attribute/Off", "tap Grimoire/On", "wait 1",
			"tap Stopper/Off", "wait 1", "screen", "tap OK", "wait 1",
			"tap CacheClear", "wait 1", "tap Yes", "wait 1", "screen", "tap OK", "wait 1",
			"back", "wait 1", "screen", "quit");

		Assert.Contains("GooglePlayGameService.unlockAchievement(", output);
		Assert.Contains("GooglePlayGameService.showAchievements()", output);
		Assert.Contains("Header \"STOPPER_TITLE\"\n          Text \"STOPPER_OFF\"", output);
		Assert.Matches(@"AppHelper\.setNotificationAlarm\(1, 3\d{3}, Grimoire, A grimoire is waiting, grimore\)", output);
		Assert.Contains("Text \"SYS_CACHE_CLEAR_COMPLETED\"", output);
		Assert.False(File.Exists(Path.Combine(DataFolder, "Cache", "card.png")));
		Assert.DoesNotContain("Config(Clone)", LastScreen(output));
		string saved = File.ReadAllText(Path.Combine(DataFolder, "PlayerPrefs.txt"));
		Assert.Contains("BGM_ENABLE\t1", saved);
		Assert.Contains("SE_ENABLE\t1", saved);
		Assert.Contains("ZOKUSEI_ENABLE\t1", saved);
		Assert.Contains("STOPPER_ENABLE\t0", saved);

		// The next start shows the kept settings, posts the kept flag with the user status and sets the alarm again;
		// turning it off cancels it.
		output = PlayFromTheWorldMap("tap Menu", "wait 1", "tap Option", "wait 1", "screen", "tap Grimoire/Off", "quit");
		Assert.Contains("BGM\n          On [tap] <btn_on2>\n          Off [tap] <btn_off>", output);
		Assert.Contains("Grimoire\n          On [tap] <btn_on>\n          Off [tap] <btn_off2>", output);
		string login = output.Substring(0, output.IndexOf("> tap Grimoire/Off"));
		Assert.Contains("AppHelper.setNotificationAlarm(1, ", login);
		Assert.DoesNotContain("setNotificationAlarm", output.Substring(login.Length));
		Assert.Contains("AppHelper.cancelNotificationAlarm(1)", output.Substring(login.Length));
	}
}

// While the settings' request runs (here the stopper's, which the server refuses), neither Close nor the back key
// closes them: only once its error dialog is closed.
public class OptionsRequestTests : HostTest
{
	public OptionsRequestTests() : base("stopperrefused")
	{
	}

	[Fact]
	public void SettingsStayOpenWhileTheirRequestRuns()
	{
		Directory.CreateDirectory(DataFolder);
		File.WriteAllText(Path.Combine(DataFolder, "PlayerPrefs.txt"), "i\tSTOPPER_ENABLE\t1\n");
		string output = PlayFromTheWorldMap("tap Menu", "wait 1", "tap Option", "wait 1", "tap Stopper/Off", "wait 1",
			"back", "tap Close", "wait 1", "screen", "tap OK", "wait 1", "back", "wait 1", "screen", "quit");

		string refused = output.Substring(output.IndexOf("> screen"));
		Assert.Contains("Text \"NETWORK_ERROR_OK\\nSYS_ERROR_CODE -1\"", refused);
		Assert.Contains("Config(Clone)", refused.Substring(0, refused.IndexOf("> tap OK")));
		Assert.DoesNotContain("Config(Clone)", LastScreen(output));
		Assert.Contains("STOPPER_ENABLE\t1", File.ReadAllText(Path.Combine(DataFolder, "PlayerPrefs.txt")));
	}
}
