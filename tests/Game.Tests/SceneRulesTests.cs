using System;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The engine's rules that the game's scripts rest on: a prefab copied into the scene with its own objects, the
// scripts called frame by frame, messages by name, objects destroyed at the end of a frame.
[Collection("Engine")]
public class SceneRulesTests : EngineTest
{
	// CardCharacter's SS attack: the particle copied from its prefab follows its ball; the ball destroyed goes at
	// the end of the frame, then the particle stops emitting and is destroyed 2 seconds later. The prefab itself
	// never runs.
	[Fact]
	public void SsBallParticleFollowsItsBallThenOutlivesItByTwoSeconds()
	{
		Object prefab = View("Prefabs/Battle/Effect/BallSSParticle", "{'components': [{'ParticleSystem': {}}, {'BallSSParticle': {}}]}");
		GameObject ball = new GameObject("ball");
		GameObject particle = (GameObject)Object.Instantiate(prefab, ball.transform.position, Quaternion.identity);
		particle.GetComponent<BallSSParticle>().parent = ball;
		ball.transform.position = new Vector3(1f, 2f, 3f);
		EngineLoop.Step();
		Assert.Equal(new Vector3(1f, 2f, 3f), particle.transform.position);

		Object.Destroy(ball);
		Assert.True(ball != null);
		EngineLoop.Step();
		Assert.True(ball == null);
		Assert.Equal(0f, particle.particleSystem.emissionRate);
		EngineLoop.Run(1.9f);
		Assert.True(particle);
		EngineLoop.Run(0.2f);
		Assert.False(particle);
		Assert.True(prefab);
	}

	// A drag reaches the swipe's private handlers by name with its point, as EX2D_Button sends them; the view's
	// MAX_ACC (a private saved field) caps the move, and the momentum left at the release decays each frame.
	[Fact]
	public void SwipeTakesTheButtonMessagesAndItsMomentumDecaysEachFrame()
	{
		Object prefab = View("Prefabs/Common/Swipe", "{'components': [{'SwipeCtrl': {'MAX_ACC': 10}}]}");
		GameObject swipe = (GameObject)Object.Instantiate(prefab);
		swipe.SendMessage("OnPressed", Vector3.zero, SendMessageOptions.DontRequireReceiver);
		swipe.SendMessage("OnMoved", new Vector3(15f, 4f, 0f), SendMessageOptions.DontRequireReceiver);
		Assert.Equal(new Vector3(10f, 4f, 0f), swipe.GetComponent<SwipeCtrl>().GetAcc());

		swipe.SendMessage("OnReleased", new Vector3(15f, 4f, 0f), SendMessageOptions.DontRequireReceiver);
		EngineLoop.Step();
		Assert.Equal(new Vector3(9f, 3.6f, 0f), swipe.GetComponent<SwipeCtrl>().GetAcc());
	}

	// A damage number is set up right after it is copied (its Awake has run, no Update yet): on the GUI path it
	// rises without the world path's squash, fades, and is gone when its last tween's message arrives.
	[Fact]
	public void DamageNumberSetUpAfterItsCopyTakesTheGuiPathAndGoesAfterItsFade()
	{
		Object prefab = View("Prefabs/Battle/Effect/DamageFont", "{'components': [{'MeshRenderer': {}}, {'exSpriteFont': {}}, {'DamageFont': {}}]}");
		GameObject damageFont = (GameObject)Object.Instantiate(prefab);
		damageFont.transform.parent = new GameObject("CardHPBG").transform;
		damageFont.GetComponent<exSpriteFont>().text = "120";
		damageFont.GetComponent<DamageFont>().SetGUI();
		damageFont.transform.localPosition = Vector3.zero;
		EngineLoop.Run(0.5f);
		Assert.Equal(Vector3.one, damageFont.transform.localScale);
		Assert.InRange(damageFont.transform.localPosition.y, 10f, 20f);
		EngineLoop.Run(0.2f);
		Assert.InRange(damageFont.GetComponent<exSpriteFont>().topColor.a, 0f, 0.9f);
		EngineLoop.Run(0.3f);
		Assert.False(damageFont);
	}

	// A target line moves to its end, whose message starts the line's wait by name: 0.2 seconds there, then
	// it is destroyed.
	[Fact]
	public void TargetLineStaysAtItsEndForItsWaitThenGoes()
	{
		Object prefab = View("Prefabs/Battle/Effect/TargetLineFire", "{'components': [{'TrailRenderer': {}}, {'TargetLine': {}}]}");
		GameObject line = (GameObject)Object.Instantiate(prefab);
		line.GetComponent<TargetLine>().Setup(Vector3.zero, new Vector3(10f, 1f, 0f));
		EngineLoop.Run(1.1f);
		Assert.Equal(new Vector3(10f, 0f, 0.25f), line.transform.position);
		EngineLoop.Run(0.05f);
		Assert.True(line);
		EngineLoop.Run(0.15f);
		Assert.False(line);
	}

	// SoundManager's jingle: a sound that has played out destroys its object, and the object's OnDestroy hands
	// the end to the completion callback.
	[Fact]
	public void JingleCallsItsCompletionWhenItsObjectIsDestroyed()
	{
		Object prefab = View("Prefabs/Sound/Jingle", "{'components': [{'AudioSource': {}}, {'OneShotSE': {}}]}");
		GameObject jingle = (GameObject)Object.Instantiate(prefab);
		OneShotSE se = jingle.GetComponent<OneShotSE>();
		se.SE = (AudioClip)Resources.Load("Sound/Jingle/Win");
		int completed = 0;
		se.SetCompleteDelegate(() => completed++);
		EngineLoop.Step();
		Assert.False(jingle);
		Assert.Equal(1, completed);
	}

	// Each copy of a view has its own objects: the guides a cover hides are those of its own copy.
	[Fact]
	public void EachCopyOfAViewReferencesItsOwnObjects()
	{
		Object prefab = View("Prefabs/EditCard/Cover", @"{'components': [{'MaterialFieldCover': {'m_guides': ['Guide1', 'Guide2']}}],
			'children': [{'name': 'Guide1'}, {'name': 'Guide2'}]}");
		GameObject first = (GameObject)Object.Instantiate(prefab), second = (GameObject)Object.Instantiate(prefab);
		first.GetComponent<MaterialFieldCover>().ShowGuides(false);
		Assert.False(first.transform.Find("Guide2").gameObject.activeSelf);
		Assert.True(second.transform.Find("Guide2").gameObject.activeSelf);
		Assert.True(((GameObject)prefab).transform.Find("Guide2").gameObject.activeSelf);
	}

	// GameOverManager's defence logo: the clip played by the logo's coroutine reports back once it has ended.
	[Fact]
	public void DefenceLogoReportsBackWhenItsClipEnds()
	{
		Object prefab = View("Prefabs/Event/Defence/Btl_gameover", @"{'components': [
			{'Animation': {'playAutomatically': false, 'clips': [{'name': 'gameover', 'length': 1.0}]}}, {'OneShotAnim': {}}]}");
		GameObject logo = (GameObject)Object.Instantiate(prefab);
		GameObject reported = null;
		logo.GetComponent<OneShotAnim>().PlayAnim(String.Empty, played => reported = played);
		EngineLoop.Run(0.9f);
		Assert.Null(reported);
		EngineLoop.Run(0.2f);
		Assert.Same(logo, reported);
	}

	// The app sent to the background: PlayersStatus saves as it does on quit, so the next run's PlayersStatus,
	// loading in its Awake, finds the player's world and area.
	[Fact]
	public void GoingToTheBackgroundSavesThePlayersPlaceForTheNextRun()
	{
		GameObject scene = new GameObject("GameManager");
		scene.AddComponent<GameManager>();
		PlayersStatus status = scene.AddComponent<PlayersStatus>();
		status.currentWorldId = 2;
		status.currentAreaId = 3;
		EngineLoop.Pause(true);
		Object.Destroy(scene);
		EngineLoop.Step();

		PlayersStatus next = new GameObject("PlayersStatus").AddComponent<PlayersStatus>();
		Assert.Equal(2, next.currentWorldId);
		Assert.Equal(3, next.currentAreaId);
	}

	// A script that throws in Update is logged as an exception and the frames go on: the exception viewer, which
	// registered for the log in its Awake, shows the errors from the first on.
	[Fact]
	public void AScriptsExceptionReachesTheExceptionViewerAndTheFramesGoOn()
	{
		new GameObject("Viewer").AddComponent<ExceptionViewer>();
		new GameObject("Clock").AddComponent<Clock>();
		try
		{
			EngineLoop.Step();
			Assert.Contains("NullReferenceException", EngineHost.ScreenText());
			EngineLoop.Step();
			Assert.Contains("NullReferenceException", EngineHost.ScreenText());
		}
		finally
		{
			Application.RegisterLogCallback(null);
		}
	}
}
