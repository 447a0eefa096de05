using System;
using System.IO;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The menus, the world map and the own profile, from the start.
public class MenuTests : HostTest
{
	// Status opens the own profile from the server; the comment typed is cut to 40 letters, and the server keeps it
	// for the next open.
	[Fact]
	public void OwnProfileShowsTheCommentTheServerKept()
	{
		string[] screens = Screens(PlayFromTheWorldMap("tap Menu", "wait 1", "screen", "tap Status", "wait 2", "screen",
			"tap EditComment", "wait 1", "type Quiz every day, with friends and cards too!", "wait 2",
			"tap ProfileSelf(Clone)/Close", "wait 1", "tap Status", "wait 2", "screen", "quit"));

		Assert.Contains("TopMenu_MenuList(Clone)", screens[0]);
		Assert.Contains("LoginQuizReward [tap]", screens[0]);
		Assert.Contains("Comment \"Hello\"", screens[1]);
		Assert.Contains("Name \"Player\"", screens[1]);
		Assert.Contains("Comment \"Quiz every day, with friends and cards t\"", screens[2]);
	}

	[Fact]
	public void BottomTabsSwitchTheScene()
	{
		string[] screens = Screens(PlayFromTheWorldMap("tap Card", "wait 3", "screen", "tap Quest", "wait 4", "screen", "quit"));

		Assert.Contains("Card [tap] <btn_card_on>", screens[0]);
		Assert.DoesNotContain("WorldMenu(Clone)", screens[0]);
		Assert.Contains("Quest [tap] <btn_quest_on>", screens[1]);
		Assert.Contains("WorldMenu(Clone)", screens[1]);
	}

	// The server's two areas: a tap on the locked one does nothing, one on the open one leaves for the area screen.
	[Fact]
	public void OpenAreaLeadsToTheAreaScreenLockedOneDoesNothing()
	{
		string[] screens = Screens(PlayFromTheWorldMap("tap royal_capital_off", "wait 2", "screen", "tap harbor_on", "wait 4", "screen", "quit"));

		Assert.Contains("Area [tap] <royal_capital_off>", screens[0]);
		Assert.Contains("Area [tap] <harbor_on>", screens[0]);
		Assert.DoesNotContain("WorldMenu(Clone)", screens[1]);
		Assert.Contains("TopMenu(Clone)", screens[1]);
	}

	// A registered player's world map: the login bonus, then the news, then the newer version's offer.
	[Fact]
	public void WorldMapEventsComeInTurn()
	{
		Directory.CreateDirectory(DataFolder);
		File.WriteAllText(Path.Combine(DataFolder, "Phone.json"), "{\"isNewVersionAppExists\": true}");
		string output = Play("player-token", "wait 4", "tap Close", "wait 1", "tap Next", "wait 4", "screen",
			"tap Screen", "wait 1", "tap OK", "wait 1", "screen", "tap Close", "wait 2", "screen", "tap Yes", "wait 1", "quit");
		string[] screens = Screens(output);

		Assert.Contains("LoginBonusCtrl(Clone)", screens[0]);
		Assert.Contains("Text \"NOTIFY_NEWS\"", screens[1]);
		Assert.DoesNotContain("SYS_NEW_VERSION", screens[1]);
		Assert.Contains("SYS_NEW_VERSION", screens[2]);
		Assert.Contains("OpenURL: market://", output);
	}
}

// A login stamp card of ten days: the login bonus ends, and the world map follows.
public class TenDayLoginBonusTests : HostTest
{
	public TenDayLoginBonusTests() : base("tendaybonus")
	{
	}

	[Fact]
	public void TheLoginBonusOfTenDaysEndsOnTheWorldMap()
	{
		string output = Play("player-token", "wait 4", "tap Close", "wait 1", "tap Next", "wait 4", "screen",
			"tap Screen", "wait 1", "tap OK", "wait 1", "tap Close", "wait 4", "screen", "quit");
		string[] screens = Screens(output);

		Assert.Contains("LoginBonusCtrl(Clone)", screens[0]);
		Assert.Contains("WorldMenu(Clone)", screens[1]);
	}
}

// The server's areas say that the second one has just opened: the world map unveils it, then offers it.
public class AreaUnlockTests : HostTest
{
	public AreaUnlockTests() : base("unlock")
	{
	}

	[Fact]
	public void NewAreaIsUnveiledThenOpen()
	{
		string[] screens = Screens(PlayFromTheWorldMap("wait 2", "screen", "tap OK", "wait 3", "screen", "quit"));

		Assert.Contains("WorldEvent(Clone)", screens[0]);
		Assert.Contains("Text \"WORLD_EVENT_NEW AREA_01_0\"", screens[0]);
		Assert.Contains("WorldMenu(Clone)", screens[1]);
		Assert.Contains("Area [tap] <royal_capital_on>", screens[1]);
	}
}

// The server's last area is open: the world map tells once that the story goes on soon.
public class ComingSoonTests : HostTest
{
	public ComingSoonTests() : base("comingsoon")
	{
	}

	[Fact]
	public void ComingSoonShowsOnce()
	{
		string[] first = Screens(PlayFromTheWorldMap("screen", "tap BG", "wait 3", "screen", "quit"));
		string again = LastScreen(PlayFromTheWorldMap("screen", "quit"));

		Assert.Contains("ComingSoon(Clone)", first[0]);
		Assert.DoesNotContain("WorldMenu(Clone)", first[0]);
		Assert.Contains("Area [tap] <water_on>", first[1]);
		Assert.DoesNotContain("ComingSoon(Clone)", again);
		Assert.Contains("WorldMenu(Clone)", again);
	}
}

// A player on the old menus gets the old-style bottom menu, with the badges that the server's status tells of.
public class OldMenuTests : HostTest
{
	public OldMenuTests() : base("oldmenu")
	{
	}

	[Fact]
	public void OldStyleBottomMenuShowsItsBadges()
	{
		string screen = LastScreen(PlayFromTheWorldMap("screen", "quit"));
		int friend = screen.IndexOf("Friend [tap]", StringComparison.Ordinal);

		Assert.Contains("BottomMenuOldStyle(Clone)", screen);
		Assert.Contains("Badge <badge_tournament>", screen);
		Assert.Contains("EventBadge2 <badge_gacha_event2>", screen);
		Assert.DoesNotContain("badge_gacha_event1", screen);
		Assert.Contains("Badge1 <badge_shop1>", screen);
		Assert.DoesNotContain("badge_shop2", screen);
		Assert.Contains("Number \"2\"", screen.Substring(friend, screen.IndexOf("Shop [tap]", StringComparison.Ordinal) - friend));
	}
}

// The bottom menu is masked while a request runs.
[Collection("Engine")]
public class BottomMenuMaskTests : IDisposable
{
	readonly GameObject m_Scene = new GameObject("Scene");

	public void Dispose()
	{
		NetworkRequestManager.requestAreaDataListStatus = NetworkRequestManager.NETWORKREQUESTSTATUS_INIT;
		Object.Destroy(m_Scene);
		EngineLoop.Step();
	}

	[Fact]
	public void MaskShowsWhileARequestRuns()
	{
		m_Scene.AddComponent<PlayersStatus>();
		GameObject menu = (GameObject)Object.Instantiate(Resources.Load("Prefabs/BottomMenu/BottomMenu"));
		menu.transform.parent = m_Scene.transform;
		GameObject mask = menu.transform.Find("Mask").gameObject;

		NetworkRequestManager.requestAreaDataListStatus = NetworkRequestManager.NETWORKREQUESTSTATUS_DOING;
		EngineLoop.Step();
		Assert.True(mask.activeSelf);
		NetworkRequestManager.requestAreaDataListStatus = NetworkRequestManager.NETWORKREQUESTSTATUS_DONE;
		EngineLoop.Step();
		Assert.False(mask.activeSelf);
	}
}
