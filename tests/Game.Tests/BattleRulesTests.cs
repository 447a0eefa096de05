using System;
using System.Collections;
using System.IO;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The battle's rules on its own views: the deck of the battle screen, its cards and their buffs.
[Collection("Engine")]
public class BattleRulesTests : EngineTest
{
	// The Quick skill's effect: each living card of the skill's attributes gets the Quick buff, which doubles its
	// attacks, for the skill's turns; a card of another attribute and a fallen card get none.
	[Fact]
	public void QuickSkillDoublesTheAttacksOfTheLivingCardsOfItsAttributesForItsTurns()
	{
		EngineHost.ResourcesPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources");
		// the quest, suspended while its battle runs
		GameObject quest = new GameObject("Quest");
		quest.AddComponent<QuestManager>();
		quest.SetActive(false);
		Object.Instantiate(Resources.Load("Prefabs/Battle/BattleUI"));
		DeckManager deck = DeckManager.GetInstance();
		ArrayList cards = new ArrayList();
		foreach (int attr in new[] { 0, 1, 2, 0 })
		{
			cards.Add(new UserDeckData { attr = attr, health = 100, currentHp = cards.Count < 3 ? 100 : 0 });
		}
		deck.InitCardList(cards);

		deck.SetupSpecialQuick(2, 1 << 0 | 1 << 1);
		Card.Buff quick = deck.cards[0].GetBuff(Card.BuffType.Quick);
		Assert.Equal(2, quick.value);
		Assert.Equal(2, quick.turn);
		Assert.NotNull(deck.cards[1].GetBuff(Card.BuffType.Quick));
		Assert.Null(deck.cards[2].GetBuff(Card.BuffType.Quick));
		Assert.Null(deck.cards[3].GetBuff(Card.BuffType.Quick));

		deck.FirstUpdateByTurn();
		EngineLoop.Step();
		Assert.NotNull(deck.cards[0].GetBuff(Card.BuffType.Quick));
		deck.FirstUpdateByTurn();
		EngineLoop.Step();
		Assert.Null(deck.cards[0].GetBuff(Card.BuffType.Quick));
	}
}
