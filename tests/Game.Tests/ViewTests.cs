using UnityEngine;
using Xunit;

// Views: a prefab's view file, loaded by Resources.Load and copied into the scene by Instantiate, drives the
// game's own scripts (fields joined by path, clips whose events call the scripts back).
[Collection("Engine")]
public class ViewTests : EngineTest
{
	// An SS card's entrance: its clip's end event reaches the card through the relay on the animated object.
	const string SsCardView = @"{'components': [{'cardStatusView_CardNewSS': {
		'EvolStampIcon_obj': 'Evol', 'AwakeStampIcon_obj': 'Awake',
		'ssCharaObject': 'Chara', 'ssBGObject': 'BG', 'ssCharaBigObject': 'CharaBig',
		'ssIconLight': 'Light', 'fire': 'Fire', 'water': 'Water', 'thunder': 'Thunder', 'particleFire': 'Fire/Particle',
		'animationHost': 'Anim', 'animationCallback': 'Anim'}}],
	'children': [
		{'name': 'Evol', 'components': [{'MeshRenderer': {}}]},
		{'name': 'Awake', 'components': [{'MeshRenderer': {}}]},
		{'name': 'Chara', 'components': [{'MeshRenderer': {}}]},
		{'name': 'BG', 'components': [{'MeshRenderer': {}}]},
		{'name': 'CharaBig', 'components': [{'MeshRenderer': {}}]},
		{'name': 'Fire', 'active': false, 'children': [{'name': 'Particle', 'components': [{'ParticleSystem': {'duration': 1}}]}]},
		{'name': 'Light', 'active': false},
		{'name': 'Water'},
		{'name': 'Thunder'},
		{'name': 'Anim', 'components': [
			{'Animation': {'playAutomatically': false,
				'clips': [{'name': 'cardIN', 'length': 0.5, 'events': [{'time': 0.5, 'function': 'OnCardInFinished'}]}]}},
			{'cardStatusView_CardNewSSAnimation': {}}]}]}";

	[Fact]
	public void SsCardEntranceCallsBackWhenItsClipEnds()
	{
		GameObject view = (GameObject)View("Prefabs/Card/SSCard", SsCardView);
		cardStatusView_CardNewSS first = ((GameObject)UnityEngine.Object.Instantiate(view)).GetComponent<cardStatusView_CardNewSS>();
		cardStatusView_CardNewSS second = ((GameObject)UnityEngine.Object.Instantiate(view)).GetComponent<cardStatusView_CardNewSS>();
		Texture2D firstChara = new Texture2D(4, 4), secondChara = new Texture2D(4, 4);
		first.Setup(new cardStatusView_Card.SetupInfo { EvolMarkParam = 1, attr = 0 }, firstChara, null, null);
		second.Setup(new cardStatusView_Card.SetupInfo { EvolMarkParam = 0, attr = 0 }, secondChara, null, null);

		bool entered = false;
		first.CardIn(() => entered = true);
		EngineLoop.Run(0.4f);
		Assert.False(entered);
		Assert.True(first.transform.Find("Fire").gameObject.activeSelf);
		EngineLoop.Run(0.2f);
		Assert.True(entered);
		Assert.True(first.transform.Find("Light").gameObject.activeSelf);

		// Each copy of the view has its own material: the second card's picture leaves the first's alone.
		Assert.Same(firstChara, first.transform.Find("Chara").renderer.material.mainTexture);
		Assert.True(first.EvolStampIcon_obj.renderer.enabled);
		Assert.False(second.EvolStampIcon_obj.renderer.enabled);
	}
}
