/*
 * Fills one PvN ranking row from a player's data, leader texture and score: name, level, turns,
 * time, previous rank with an up/down marker, and a rank badge or number. Ranks 1 to 3 use badge
 * sprites, with a frame only on the final result. The player's own row gets a separate background
 * sprite.
 */
using UnityEngine;

public class GuildPvNList : MonoBehaviour {

	[ SerializeField ]
	private exSprite obj_BG = null;

	[ SerializeField ]
	private exSprite obj_rank = null;

	[ SerializeField ]
	private exSprite obj_rank_frame = null;

	[ SerializeField ]
	private exSprite obj_rank_change = null;

	[ SerializeField ]
	private GameObject obj_icon = null;

	[ SerializeField ]
	private exSprite obj_icon_frame = null;

	[ SerializeField ]
	private SysFontText text_name = null;

	[ SerializeField ]
	private SysFontText text_lv = null;

	[ SerializeField ]
	private SysFontText text_turn = null;

	[ SerializeField ]
	private SysFontText text_time = null;

	[ SerializeField ]
	private SysFontText text_before = null;

	[ SerializeField ]
	private exSpriteFont text_rank_other = null;

	[ SerializeField ]
	private GameObject icon_ss_card_effect = null;



	


	void Start() {

	}
	
	void Update() {

	}

	public void Setup( FriendData friend_data, Texture2D texture, PvnResult.PvnScore score_data, PvnResult.TYPE type, bool is_myself ) {
		text_name 	.Text = friend_data.name; 
		text_lv		.Text = "Lv." + friend_data.level; 

		text_turn	.Text = score_data.turn.ToString(); 
		// Formats with two decimals and drops a ".00" part, so 12 shows as "12" and 12.5 as
		// "12.50".
		string time = string.Format( "{0:f2}", score_data.time ).Replace( ".00", string.Empty ); 
		text_time	.Text = string.Format( GameString.GetString( "PVN_SEC" ), time ); 


		// A negative last rank means there is no earlier rank, so the row shows a dash and hides
		// the change marker.
		if( score_data.rank_last < 0 ) {
			text_before		.Text = "-";
			obj_rank_change.gameObject.SetActive( false ); 
		}
		else {
			// Ranks are zero-based, so 1 is added for display before the suffix from Utils.
			int rank = score_data.rank_last + 1; 
			text_before	.Text = string.Format( GameString.GetString( "PVN_ORDER" ), rank + Utils.GetNumberSuffix( rank ) );

			// A smaller rank number is better: going from rank_last 4 to rank_now 2 picks rankUP,
			// and equal values pick rankNoCHANGE.
			string frame_key = score_data.rank_now < score_data.rank_last ? "rankUP" : ( score_data.rank_now > score_data.rank_last ? "rankDOWN" : "rankNoCHANGE" );
			int frame_index = obj_rank_change.atlas.GetIndexByName( frame_key ); 
			obj_rank_change.SetSprite( obj_rank_change.atlas, frame_index ); 
			obj_rank_change.Commit();
		}


		obj_icon.renderer.material.mainTexture = texture; 
		Cards.ReplaceFrame( obj_icon_frame, friend_data.leaderCardAttr, friend_data.leaderCardRarity );
		icon_ss_card_effect.SetActive( friend_data.leaderCardRarity >= 9 );


		// rank_now 0 to 2 maps to sprite names ending in 1 to 3, and the numeric rank text is
		// hidden.
		if( score_data.rank_now < 3 ) {
			//	1～3位
			int rank_index = obj_rank.atlas.GetIndexByName( "tournament_ranking" + ( score_data.rank_now + 1 ) ); 
			obj_rank.SetSprite( obj_rank.atlas, rank_index ); 
			obj_rank.Commit();
			text_rank_other.gameObject.SetActive( false ); 

			if( type == PvnResult.TYPE.FINAL ) {
				int flame_index =  obj_rank_frame.atlas.GetIndexByName( "rankingFrame" + ( score_data.rank_now + 1 ) ); 
				obj_rank_frame.SetSprite( obj_rank_frame.atlas, flame_index ); 
				obj_rank_frame.Commit();
			}
			else {
				obj_rank_frame.gameObject.SetActive( false ); 
			}
		}
		else {
			//	それ以下
			text_rank_other.text = ( score_data.rank_now + 1 ).ToString(); 
			text_rank_other.Commit();
			obj_rank_frame.gameObject.SetActive( false ); 
		}


		if( is_myself ) {
		int flame_index =  obj_BG.atlas.GetIndexByName( "bg_frame_player" );    
		obj_BG.SetSprite( obj_BG.atlas, flame_index ); 
		obj_BG.Commit();
		}
	}

	public float GetHeight() {
		return 100f;
	}
}
