/*
 * Singleton that spawns press effects: each OnPressed method instantiates its prefab under this
 * object at the given X and Y, with Z fixed at -598.
 */
using UnityEngine;

public class ex2dptContainer : EL_Singleton<ex2dptContainer> {

	/// <summary>
	/// Overwritten on every press, so it refers only to the most recently spawned effect.
	/// </summary>
	private GameObject pressedPT_obj;

	protected override void Initialize() {
    }
	
	void Start () {
	
	}
	
	void Update () {
	
	}
		
	public void OnPressed_PtOn2(Vector3 in_pos)
	{
		 pressedPT_obj = (GameObject)Instantiate( Resources.Load( "Prefabs/ex2DButton/_PT/ex2dpt2" ) );
		 pressedPT_obj.transform.parent = this.gameObject.transform;
		 pressedPT_obj.transform.position = new Vector3(in_pos.x,in_pos.y,-598) ;
		
	}

	public void OnPressed_PtOn(Vector3 in_pos)
	{
		 pressedPT_obj = (GameObject)Instantiate( Resources.Load( "Prefabs/ex2DButton/_PT/ex2dpt1" ) );
		 pressedPT_obj.transform.parent = this.gameObject.transform;
		 pressedPT_obj.transform.position = new Vector3(in_pos.x,in_pos.y,-598) ;
		
	}
}
