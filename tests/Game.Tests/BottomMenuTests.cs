using System;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The bottom menu opens its buttons step by step as the tutorial goes on: the card button with the card tutorial,
// and only the card button while that tutorial runs; the tournament after its opening talk; the gacha once the
// tournament is cleared.
[Collection("Engine")]
public class BottomMenuTests : IDisposable
{
	readonly GameObject m_Scene = new GameObject("Scene");
	readonly PlayersStatus m_Player;
	readonly BottomMenuManager m_Menu;

	public BottomMenuTests()
	{
		m_Player = m_Scene.AddComponent<PlayersStatus>();
		m_Menu = m_Scene.AddComponent<BottomMenuManager>();
	}

	public void Dispose()
	{
		Object.Destroy(m_Scene);
		EngineLoop.Step();
	}

	// quest, tournament, card, gacha, friend
	string Open(Consts.TUTORIAL_ID id)
	{
		m_Player.TutorialId = id;
		Func<bool, char> mark = on => on ? 'o' : '-';
		return new string(new[] {
			mark(m_Menu.CheckButtonEnableQuest()), mark(m_Menu.CheckButtonEnableTournament()),
			mark(m_Menu.CheckButtonEnableCard()), mark(m_Menu.CheckButtonEnableGacha()),
			mark(m_Menu.CheckButtonEnableFriend()) });
	}

	[Fact]
	public void ButtonsOpenAsTheTutorialGoesOn()
	{
		Assert.Equal("o----", Open(Consts.TUTORIAL_ID.AREA));
		Assert.Equal("o---o", Open(Consts.TUTORIAL_ID.BATTLE_1));
		Assert.Equal("o-o-o", Open(Consts.TUTORIAL_ID.CARD_OPEN));
		Assert.Equal("--o--", Open(Consts.TUTORIAL_ID.CARD_DECK));
		Assert.Equal("--o--", Open(Consts.TUTORIAL_ID.CARD_SALE));
		Assert.Equal("o-o-o", Open(Consts.TUTORIAL_ID.FRIEND_OPEN));
		Assert.Equal("----o", Open(Consts.TUTORIAL_ID.FRIEND));
		Assert.Equal("o-o-o", Open(Consts.TUTORIAL_ID.TOURNAMENT_OPEN));
		Assert.Equal("-oo-o", Open(Consts.TUTORIAL_ID.TOURNAMENT));
		Assert.Equal("-oooo", Open(Consts.TUTORIAL_ID.TOURNAMENT_CLEAR));
		Assert.Equal("ooooo", Open(Consts.TUTORIAL_ID.COMPLETE));
	}
}
