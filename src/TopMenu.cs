/*
 * Singleton that toggles the top-menu list panel. menu_mode moves from DISABLE to OPEN when the
 * panel is spawned, and to ENABLE when its grow tween finishes. It returns to DISABLE when
 * OnMenuList is pressed again or TopMenuList_Button_PushBack is called; both of these destroy the
 * panel.
 */
using UnityEngine;

public class TopMenu : EL_Singleton<TopMenu> 
{
	public enum MENU_MODE
	{
		DISABLE = 0,
		OPEN,
		ENABLE
	};
	private GameObject TopMenuList_Obj;
	private TopMenu.MENU_MODE menu_mode;
	private GameObject TopMenuButton_EF;
	protected override void Initialize()
	{

	}
	// Use this for initialization
	void Start () {

	}
	// Update is called once per frame
	void Update () 
	{
	}

	public TopMenu.MENU_MODE GetMenuMode()
	{
		return menu_mode;
	}

	void OnMenuList_CompleteHandler()
	{
		menu_mode = TopMenu.MENU_MODE.ENABLE;
	}

	void TopMenuButton_EF_CompleteHandler()
	{
	}

	void OnReleased( Vector3 dest )
	{
	}

	void OnMenuList( EX2D_Button button )
	{
		Debug.Log( "|--OnMenuList--|" );

		if( menu_mode == TopMenu.MENU_MODE.DISABLE )
		{
			menu_mode = TopMenu.MENU_MODE.OPEN;
			Destroy( TopMenuList_Obj );
			TopMenuList_Obj = (GameObject)Instantiate( Resources.Load("Prefabs/TopMenu/TopMenu_MenuList") );
			TopMenuList_Obj.transform.parent = transform;
			TopMenuList_Obj.transform.position = new Vector3(TopMenuList_Obj.transform.position.x, TopMenuList_Obj.transform.position.y, -420);
			// Squashes the panel to a tenth of its height, and the tween multiplies that by ten.
			// For example, a height of 1 becomes 0.1 and grows back to 1 in 0.5 seconds.
			// OnMenuList_CompleteHandler then runs on this object and sets ENABLE.
			TopMenuList_Obj.transform.localScale = new Vector3( TopMenuList_Obj.transform.localScale.x, TopMenuList_Obj.transform.localScale.y * 0.1f, TopMenuList_Obj.transform.localScale.z );
			iTween.ScaleTo( TopMenuList_Obj, iTween.Hash("y",TopMenuList_Obj.transform.localScale.y * 10f, "time", 0.5f,
			                                             "oncomplete","OnMenuList_CompleteHandler","oncompletetarget",this.gameObject ));
		}
		else
		{
			Destroy( TopMenuList_Obj );
			menu_mode = TopMenu.MENU_MODE.DISABLE;
		}
	}

	public void TopMenuList_Button_PushBack()
	{
		Destroy( TopMenuList_Obj );
		menu_mode = TopMenu.MENU_MODE.DISABLE;
	}
}
