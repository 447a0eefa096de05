/*
 * Singleton that owns the present screen: Init requests the menu scene and starts the main BGM,
 * and the next Update replaces the current scene object with a new PresentMenu prefab under this
 * manager.
 */
using UnityEngine;

public class PresentManager : EL_Singleton<PresentManager>
{

	public enum SCENE
	{
		NONE,
		MENU,
	}

	public enum STATE
	{
		MAIN,
	}

	private STATE state;
	private SCENE next_scene;
	private GameObject scene_object;

	protected override void Initialize()
	{
	}

	public void Init()
	{
		ChangeScene(SCENE.MENU);
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.BGM.Main);
	}

	void Update()
	{
		switch(next_scene)
		{
		case SCENE.MENU:
			// Cleared first so each request swaps the scene once.
			next_scene = SCENE.NONE;
			Destroy(scene_object);
			scene_object = (GameObject)Instantiate(Resources.Load("Prefabs/Present/PresentMenu"));
			scene_object.gameObject.transform.parent = gameObject.transform;
			scene_object.transform.localPosition = Vector3.zero;
			break;
		}
	}

	public void ChangeScene(SCENE scene)
	{
		next_scene = scene;
	}
}
