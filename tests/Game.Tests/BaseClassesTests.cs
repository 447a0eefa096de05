using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The game's base classes that its views bring to life: a scene singleton is the instance from the moment its
// view's copy wakes, and GameString's Initialize at that moment builds the id lookup that every screen's texts
// come from; the quest and helper lists take their taps and drags from a TouchCollision over them.
[Collection("Engine")]
public class BaseClassesTests : EngineTest
{
	Object LoadStrings()
	{
		return View("Prefabs/System/GameString", @"{'components': [{'GameString': {'Strings': [
			{'ID': 'SYS_LV', 'Strings': ['Lv.', '', '', '']},
			{'ID': 'FRIEND_BAN', 'Strings': [' banned\\n{0} ', '', '', '']},
			{'ID': '', 'Strings': ['left empty', '', '', '']}]}}]}");
	}

	// The loaded view is an asset: no instance until it is copied into the scene, the copy at once (in the same
	// frame), and once the copy has been destroyed, one that compares equal to null, as Unity's destroyed objects do.
	[Fact]
	public void GetInstanceIsNullUntilTheViewIsInstantiatedAndAfterItIsDestroyed()
	{
		Object view = LoadStrings();
		Assert.Null(EL_Singleton<GameString>.GetInstance());

		GameObject copy = (GameObject)Object.Instantiate(view);
		Assert.Same(copy.GetComponent<GameString>(), GameString.GetInstance());

		Object.Destroy(copy);
		EngineLoop.Step();
		Assert.True(GameString.GetInstance() == null);
	}

	// GetString finds a string by its id as soon as the view wakes; an unknown id, and the id of an entry left
	// empty, find nothing.
	[Fact]
	public void GameStringLooksUpItsStringsById()
	{
		Object.Instantiate(LoadStrings());

		Assert.Equal("Lv.", GameString.GetString("SYS_LV"));
		Assert.Equal("banned\n{0}", GameString.GetString("FRIEND_BAN"));
		Assert.Null(GameString.GetString("NO_SUCH_ID"));
		Assert.Null(GameString.GetString(""));
	}

	// what a list's handlers receive
	class List : MonoBehaviour
	{
		public TouchCollision.TouchParam touched;
		public Vector3 moved;
		void OnTouch(TouchCollision.TouchParam param) { touched = param; }
		void OnSwipe(TouchCollision.MoveParam param) { moved += param.curMove; }
	}

	// A tap calls the list's touch handler with where it landed and the collision's box, a drag past the
	// threshold calls its swipe handler with each move instead.
	[Fact]
	public void ATapCallsTheTouchHandlerAndADragTheSwipeHandler()
	{
		Object view = View("Prefabs/Quest/QuestListCollision", @"{'components': [{'TouchCollision': {}}],
			'children': [{'name': 'Collision', 'position': [0, 100, 0], 'components': [{'BoxCollider': {'center': [0, -20, 0], 'size': [600, 400, 1]}}]}]}");
		TouchCollision collision = ((GameObject)Object.Instantiate(view)).GetComponent<TouchCollision>();
		List list = new GameObject("QuestList").AddComponent<List>();
		collision.Initialize(list.gameObject, "OnTouch", "OnSwipe", 16f);

		// a tap: the finger moves less than the threshold
		collision.SendMessage("OnPressed", new Vector3(50f, 80f, 0f));
		collision.SendMessage("OnMoved", new Vector3(60f, 85f, 0f));
		collision.SendMessage("OnReleased", new Vector3(60f, 85f, 0f));
		Assert.Equal(new Vector3(60f, 85f, 0f), list.touched.pos);
		Assert.Equal(new Vector3(0f, 100f, 0f), list.touched.hitCollPos);
		Assert.Equal(new Rect(0f, -20f, 600f, 400f), list.touched.hitColl);
		Assert.Equal(Vector3.zero, list.moved);

		// a drag: each move past the threshold scrolls, and the release is no tap
		list.touched = null;
		collision.SendMessage("OnPressed", new Vector3(0f, 0f, 0f));
		collision.SendMessage("OnMoved", new Vector3(0f, 10f, 0f));
		collision.SendMessage("OnMoved", new Vector3(0f, 30f, 0f));
		collision.SendMessage("OnMoved", new Vector3(0f, 45f, 0f));
		collision.SendMessage("OnReleased", new Vector3(0f, 45f, 0f));
		Assert.Equal(new Vector3(0f, 45f, 0f), list.moved);
		Assert.Null(list.touched);
	}
}
