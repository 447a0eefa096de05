using System;
using System.IO;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The card screen's categories open step by step as the tutorial goes on: the decks with the card tutorial, the mix
// with its power-up step, the sale and the storage limit-up with its sale step, the evolution and the picture book
// from the evolution tutorial's first step.
[Collection("Engine")]
public class CardCategoryTests : EngineTest
{
	const string WindowView = "Prefabs/EditCard/Common/EditCardCategoryWindow";

	// deck, mix, sell, limitup, evol, pictbook: o open, - locked
	string Open(Consts.TUTORIAL_ID id)
	{
		GameObject scene = new GameObject("Scene");
		scene.AddComponent<PlayersStatus>().TutorialId = id;
		scene.AddComponent<EditCardTutorialManager>();
		GameObject window = (GameObject)Object.Instantiate(Resources.Load(WindowView));
		EngineLoop.Step();
		char[] marks = Array.ConvertAll(new[] { "deck", "mix", "sell", "limitup", "evol", "pictbook" },
			name => window.transform.Find(name).GetComponent<EX2D_Button>().ButtonEnable ? 'o' : '-');
		Object.Destroy(scene);
		Object.Destroy(window);
		EngineLoop.Step();
		return new string(marks);
	}

	[Fact]
	public void CategoriesOpenAsTheCardTutorialGoesOn()
	{
		string view = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", WindowView + ".prefab");
		WriteResource(WindowView + ".prefab", File.ReadAllText(view));

		Assert.Equal("------", Open(Consts.TUTORIAL_ID.DUMMY_15));
		Assert.Equal("o-----", Open(Consts.TUTORIAL_ID.CARD_OPEN));
		Assert.Equal("oo----", Open(Consts.TUTORIAL_ID.CARD_POWERUP));
		Assert.Equal("oooo--", Open(Consts.TUTORIAL_ID.FRIEND_OPEN));
		Assert.Equal("oooo--", Open(Consts.TUTORIAL_ID.CARD_EVOL_OPEN));
		Assert.Equal("oooooo", Open(Consts.TUTORIAL_ID.CARD_EVOL_1));
	}
}
