/*
 * Lists the player and the matched PvN opponents as rows that slide into place, sets the swipe
 * range for the list, and shows a tutorial pointer on the next button when needed. The rows come
 * from GameManager's match user list and from the texture array stored by GuildPvN in the same
 * order. The next button sets the stage id, clears the last rank and moves to the quest scene.
 */
using UnityEngine;
using System.Collections;


public class GuildPvNMember : MonoBehaviour {

	[ SerializeField ]
	private GameObject obj_button = null;

	public GameObject scroll_parent = null;

	private GameObject finger = null;

	public float dbg_list_time			= 0.5f;
	public float dbg_list_delay			= 0.1f;
	public float dbg_list_delay_offset	= 0.5f;
	public float dbg_list_default_pos	= 600f;
	public float dbg_bg_delay 			= 1.5f;
	public float dbg_bg_speed			= 100f;

	public float list_default_y			= 150f;
	public float list_line_height		= 5f;
	public float swipe_max_y_offset		= -400f;



	


	void Start() {

		//	登録ユーザーデータ反映
		ArrayList 	list = EL_Singleton<GameManager>.GetInstance().GetPvnMatchUserDataList();
		Texture2D[]	texture_array = EL_Singleton<GameManager>.GetInstance().GetPvnMatchUserTexture();

		// One extra row: index 0 is the player, and index i is match user i - 1.
		int num = list.Count + 1; 

		//	リスト生成
		float height_sum = 0f;
		for( int i = 0; i < num; i++ ) {
			GameObject obj = ( GameObject )Instantiate( Resources.Load( "Prefabs/Friend/FriendList" ) );
			obj.transform.parent			= scroll_parent.transform;
			// Rows start at x 600 and stack downward by the running height. If every row has
			// height h, row i sits at y = 150 - i * (h + 5).
			obj.transform.localPosition		= new Vector3( dbg_list_default_pos, list_default_y - height_sum, -1.0f );
			obj.transform.localScale		= Vector3.one;
			// Rows slide to x 0 one after another with a delay of 0.1 * i + 0.5, so row 0 starts
			// at 0.5 s and row 3 at 0.8 s.
			iTween.MoveTo( obj, iTween.Hash( 
				"x",        0, 
				"islocal",  true, 
				"time",     dbg_list_time,
				"delay",    dbg_list_delay * i + dbg_list_delay_offset,
				"easetype", iTween.EaseType.easeOutQuart
			) );
		
			FriendList	friend_list = obj.GetComponent< FriendList >(); 
			height_sum += friend_list.GetHeight();
			height_sum += list_line_height;

			FriendData	data		= new FriendData();
			Texture2D	texture		= null;
			bool		is_myself	= ( i == 0 ); 
			if( is_myself ) {
				//	自分
				data.name			= EL_Singleton< PlayersStatus >.GetInstance().UserName;
				data.level			= (int)EL_Singleton< PlayersStatus >.GetInstance().Level;
				data.appealComment	= EL_Singleton< PlayersStatus >.GetInstance().Comment;

				data.leaderCardAttr		= EL_Singleton< GameManager >.GetInstance().GetLeaderUserDeckData().attr;
				data.leaderCardRarity	= EL_Singleton< GameManager >.GetInstance().GetLeaderUserDeckData().rarity;

				texture						= EL_Singleton< GameManager >.GetInstance().GetLeaderUserDeckData().smallTexture;
			}
			else {
				//	ユーザ
				PvnMatchUserData _data = ( PvnMatchUserData )( list[ i - 1 ] );
				data.name			= _data.name; 
				data.level			= (int)( _data.lv ); 
				data.appealComment	= _data.comment;

				data.leaderCardAttr		= _data.leaderCard.attr;
				data.leaderCardRarity	= _data.leaderCard.rarity;
				
				// Needs texture_array to hold at least list.Count entries, in list order.
				texture					= texture_array[ i - 1 ];
			}
			friend_list.Setup( data, texture, false, false, is_myself ); 
			friend_list.SetButtonType( FriendList.BUTTON_TYPE.NONE, FriendList.BUTTON_STATE.NONE );
			friend_list.SetOnPressedBGDelegate( null );
		}


		// The scroll limit is the total height minus 400, clamped at 0, so a list shorter than 400
		// does not scroll.
		EX2D_SwipeController.SetSwipeInfo( new EX2D_SwipeController.SwipeInfo {
			target		= scroll_parent, 
			pos_max		= new Vector2( 0f, Mathf.Max( 0f, height_sum + swipe_max_y_offset ) )
		} );

		Consts.TUTORIAL_ID mode = EL_Singleton< PlayersStatus >.GetInstance().GetTutorialId();
		if( mode == Consts.TUTORIAL_ID.TOURNAMENT_CLEAR ) {
			Destroy( finger );
			finger = ( GameObject )Instantiate( Resources.Load( "Prefabs/Tutorial/Finger" ) );
			finger.transform.parent 		= obj_button.transform;
			finger.transform.localPosition 	= new Vector3( 0f, 0f, -100f );
			finger.GetComponent< Finger >().Setup( Finger.TYPE.UP, true );
		}
	}

	private void OnPressedNext( EX2D_Button button ) {
		EL_Singleton< PlayersStatus >.GetInstance().SetStageId(999);
		EL_Singleton< GameManager >.GetInstance().SetPvnLastRank( null );
		EL_Singleton< GameManager >.GetInstance().ChangeScene( GameManager.SceneState.QUEST );
	}
}
