/*
 * Runs the card-draw flow and its screens: a confirmation dialog, a server draw request, a
 * card-image download and a completion callback. Along the way it swaps the menu, animation and
 * result prefabs under this object. One state field gates every entry point: Play, ChangeScene and
 * the preview toggle start only from NONE, and during a draw only OnPlayComplete puts state back
 * to NONE. Scene changes are deferred: ChangeScene only records the target, and Update builds it
 * on a later frame. Prices, the retry id and the downloaded textures persist between draws and are
 * read by other screens through the getters.
 */
using UnityEngine;
using System;
using System.Collections;

public class GachaManager : EL_Singleton<GachaManager>
{
	public enum SCENE
	{
		NONE,
		MENU,
		EVENT,
		RESULT,
	}
	/// <summary>
	/// Scene that ChangeScene_Impl builds; it is written only at the moment state moves to
	/// CHANGE_SCENE_EXEC.
	/// </summary>
	SCENE next_scene = SCENE.MENU;
	/// <summary>
	/// Current screen instance; every scene build destroys it and instantiates a replacement.
	/// </summary>
	GameObject scene_obj = null;

	public enum STATE
	{
		NONE,
		PLAY,
		CHANGE_SCENE_FADE_OUT,
		CHANGE_SCENE_EXEC,
		GACHA_PREVIEW_STATUS,
	}
	/// <summary>
	/// Gate for all entry points; NONE is the only idle value, and canPressButton reports exactly
	/// that.
	/// </summary>
	STATE state = STATE.NONE;

	public delegate void OnPlayCompleteDelegate( int result );
	/// <summary>
	/// Held until OnPlayComplete invokes it once and clears it.
	/// </summary>
	OnPlayCompleteDelegate onPlayCompleteDelegate = null;

	Consts.GACHA_ID exec_gacha_id = Consts.GACHA_ID.FRIEND;
	string m_execGachaToken = string.Empty;
	/// <summary>
	/// Negative draw results that get their own dialogs in OnGachaExeComplete; any other negative
	/// result goes to the network error dialog.
	/// </summary>
	const int ERROR_NO_COST = -1;
	const int ERROR_NO_EVENT = -3;

	/// <summary>
	/// Default prices, overwritten by the setters and by nextGachaCost from the server.
	/// GetCrystalNum_us picks one to send with each request, and SetBodyText_us shows it in the
	/// confirmation text.
	/// </summary>
	int m_gachaNormalMate = 200;
	int m_gacha10LenNormalMate = 2000;
	int m_gachaRareCrystal = 5;
	int m_gacha10LenCrystal = 50;
	int m_gachaEventCrystal = 5;
	int m_gachaEvent10LenCrystal = 50;

	int m_execGachaKey = 0;

	int result_num = 0;
	ArrayList result_list = null;

	public enum IMG_KIND
	{
		MIDDLE,
		BIG,
		MAX,
	}

	/// <summary>
	/// Two textures per drawn card, in result order: slot i*2 holds the smaller image and slot
	/// i*2+1 the larger one, as laid out in OnGachaExeComplete.
	/// </summary>
	Texture2D[] result_texture = null;
	/// <summary>
	/// Textures of the previous multi-card draw, kept until the next multi-card draw destroys them.
	/// </summary>
	Texture2D[] m_oldResultTexture = null;
	/// <summary>
	/// Set by Play; it switches the request to the tutorial id and the confirmation to the tutorial
	/// text. isTutorialResult starts equal but can be changed through SetTutorialResult.
	/// </summary>
	bool isTutorial = false;

	bool isTutorialResult = false;

	bool shouldReloadMenu = false;

	/// <summary>
	/// Zero for a fresh draw; set from each server reply and sent back unchanged on a retry.
	/// </summary>
	int gachaRetryId = 0;

	public bool canPressButton
	{
		get
		{
			return (state == STATE.NONE);
		}
	}

	[SerializeField]
	private GameObject obj_collider;
	
	private GameObject obj_BG = null;
	static readonly Vector3 m_bgPos = new Vector3( 0, 0, 100 );
	public Consts.GACHA_ID GetExecGachaId()
	{
		return exec_gacha_id;
	}	

	public string GetExecGachaToken()
	{
		return m_execGachaToken;
	}

	public int GetResultNum()
	{
		return result_num;
	}

	public ArrayList GetResultList()
	{
		return result_list;
	}

	public Texture2D GetResultTexture( int index , IMG_KIND kind )
	{
		// Because MAX is 2, each card owns two slots. For example, index 3 with BIG (1) gives
		// 3*2+1 = 7. After a multi-card draw those slots hold the small and middle images, so
		// MIDDLE and BIG return those.
		int idx = index * (int)IMG_KIND.MAX + (int)kind;

		return result_texture[ idx ];
	}

	public Texture2D[] getResultTextureList()
	{
		return result_texture;
	}
	
	public bool GetShouldReloadMenu()
	{
		return shouldReloadMenu;
	}
	
	public void SetShouldReloadMenu( bool param )
	{
		shouldReloadMenu = param;
	}
	
	public void SetMateGachaCost( int cost )
	{
		m_gachaNormalMate = cost;
	}
	
	public void Set10LenMateGachaCost( int cost )
	{
		m_gacha10LenNormalMate = cost;
	}

	public void SetRareGachaCost( int cost )
	{
		m_gachaRareCrystal = cost;
	}
	
	public void Set10LenGachaCost( int cost )
	{
		m_gacha10LenCrystal = cost;
	}

	public void SetEventGachaCost( int cost )
	{
		m_gachaEventCrystal = cost;
	}

	public void SetEvent10LenGachaCost( int cost )
	{
		m_gachaEvent10LenCrystal = cost;
	}

	public int GachaRetryId
	{
		set
		{
			this.gachaRetryId = value;			
		}
		get
		{
			return this.gachaRetryId;
		}
	}
	
	protected override void Initialize()
	{
	}

	public void Init()
	{
		// 基本的に最初は暗転中.
		ChangeScene(SCENE.MENU, true);
		EL_Singleton<SoundManager>.GetInstance().Play( SoundManager.BGM.Main );
		obj_collider.SetActive( false );
	}

	public void Update()
	{
		switch(state)
		{
			case STATE.CHANGE_SCENE_EXEC:
				// State returns to NONE before the build, so ChangeScene, Play and canPressButton
				// accept calls again once the new scene exists.
				state = STATE.NONE;
			
				ChangeScene_Impl();

				if( EL_Singleton<FaderManager>.GetInstance().isFade( FaderManager.TYPE.MASTER ) )
				{
					EL_Singleton<FaderManager>.GetInstance().FadeIn_Master(null);
				}
				break;
		}
	}

	/// <summary>
	/// The handler receives 0 when the draw is refused, cancelled or fails on cost, and 1 after the
	/// card images arrive. With _isRetry the confirmation is skipped and the current gachaRetryId
	/// is sent.
	/// </summary>
	public void Play( Consts.GACHA_ID id , string token , bool _isFree , bool _isTutorial , OnPlayCompleteDelegate handler , bool _isRetry=false )
	{
		// While another operation is running, this completes at once with 0. OnPlayComplete also
		// resets state to NONE and deactivates the collider.
		if( state != STATE.NONE )
		{
			OnPlayComplete(0);
			return;
		}
		state = STATE.PLAY;
		obj_collider.SetActive( true );

		this.exec_gacha_id = id;
		m_execGachaToken = token;
		isTutorial = _isTutorial;
		isTutorialResult = _isTutorial;
		onPlayCompleteDelegate = handler;
		
		PlayersStatus playersStatus = EL_Singleton<PlayersStatus>.GetInstance();
		// Only the two friend ids check the card cap. For example, with 95 cards owned and a cap
		// of 100, FRIEND passes (96) but FRIEND_10 is refused (105 > 100).
		if( (id == Consts.GACHA_ID.FRIEND && (playersStatus.UserNowCard + 1) > playersStatus.UserMaxCard ) ||
			(id == Consts.GACHA_ID.FRIEND_10 && ( playersStatus.UserNowCard + 10) > playersStatus.UserMaxCard ) )
		{
			// 所有カードの上限を超えガチャ不可
			GameObject dialog = (GameObject)UnityEngine.Object.Instantiate( Resources.Load( "Prefabs/System/Dialog" ) );
			string sMessage = string.Empty;
			if( id == Consts.GACHA_ID.FRIEND )
			{
				sMessage = GameString.GetString("GACHA_ERROR_CARD_NUM");
			}
			else
			{
				sMessage = GameString.GetString("GACHA_ERROR_CARD_NUM_10");
			}
			
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(
				DialogManager.TYPE_YESNO,
				null,
				sMessage );
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy( true );
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate( 
					delegate(int result) {
					// YES (1) switches to the card screen without calling OnPlayComplete; any
					// other answer finishes with 0.
					if( result == 1 )
					{
						EL_Singleton<GameManager>.GetInstance().ChangeScene( GameManager.SceneState.CARD_MAIN );
					}
					else
					{
						OnPlayComplete(0);
					}
				});
		}
		else if(_isRetry )
		{
			// A retry sends the retry id stored from the last successful reply, with no dialog.
			PlayExec();
		}
		else
		{
			// A fresh draw resets the retry id, so the request sends 0 and SetResultObjPos_us
			// later uses the default position.
			this.gachaRetryId = 0;
			
			string sTitle = SetTitleText_us();
			string sMessage = SetBodyText_us(_isFree);
			
			GameObject dialog = (GameObject)UnityEngine.Object.Instantiate( Resources.Load( "Prefabs/System/Dialog" ) );
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(
				DialogManager.TYPE_YESNO,
				sTitle,
				sMessage );
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy( true );
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate( 
					delegate(int result) {
						if( result == 1 )
						{
							PlayExec();
						}
						else
						{
							OnPlayComplete(0);
						}
				});
		}
	}
	
	string SetTitleText_us()
	{
		string sTitle = string.Empty;
		// Friend ids are tested first and event ids second; every other id, the tutorial included,
		// gets the crystal title.
		if( IsFriendGacha( exec_gacha_id ) )
		{
			sTitle = GameString.GetString( "GACHA_FP" );
		}
		else if( IsEventGacha( exec_gacha_id ) || IsEvent10LenGacha( exec_gacha_id ) )
		{
			sTitle = GameString.GetString( "GACHA_EVENT" );
		}
		else
		{
			sTitle = GameString.GetString( "GACHA_CRYSTAL" );
		}
		
		return sTitle;
	}
	
	string SetBodyText_us(bool _isFree)
	{
		PlayersStatus playersStatus = EL_Singleton<PlayersStatus>.GetInstance();
		string sMessage = string.Empty;
		// _isFree matters only for single FRIEND. Balances use "#,0", so 12345 is shown as
		// "12,345".
		if( exec_gacha_id == Consts.GACHA_ID.FRIEND )
		{
			if( false == _isFree )
			{
				sMessage = string.Format( GameString.GetString( "GACHA_CONF_FP" ) , m_gachaNormalMate , playersStatus.FriendPoint.ToString("#,0"));
			}
			else
			{
				sMessage = GameString.GetString( "GACHA_CONF_FREE" );
			}
		} 
		else if( exec_gacha_id == Consts.GACHA_ID.FRIEND_10 )
		{
			sMessage = string.Format( GameString.GetString( "GACHA_CONF_FP" ) , m_gacha10LenNormalMate , playersStatus.FriendPoint.ToString("#,0"));
		}
		else if( Is10LenGacha(  exec_gacha_id ) && !IsEvent10LenGacha( exec_gacha_id ) )
		{
			sMessage = string.Format( GameString.GetString( "GACHA_CONF_CRYSTAL" ) , m_gacha10LenCrystal , playersStatus.Crystal.ToString("#,0"));
		}
		else if( IsEventGacha( exec_gacha_id ) )
		{
			sMessage = string.Format( GameString.GetString( "GACHA_CONF_CRYSTAL" ) , m_gachaEventCrystal , playersStatus.Crystal.ToString("#,0"));
		}
		else if( IsEvent10LenGacha( exec_gacha_id ) )
		{
			sMessage = string.Format( GameString.GetString( "GACHA_CONF_CRYSTAL" ) , m_gachaEvent10LenCrystal , playersStatus.Crystal.ToString("#,0"));
		}
		else
		{
			// The tutorial text appears only for ids that reach this last branch; a tutorial draw
			// of any other id shows that id's price.
			if( isTutorial )
			{
				sMessage = GameString.GetString( "GACHA_CONF_TUTORIAL" );
			}
			else
			{
				sMessage = string.Format( GameString.GetString( "GACHA_CONF_CRYSTAL" ) , m_gachaRareCrystal , playersStatus.Crystal.ToString("#,0"));
			}
		}
		
		return sMessage;
	}
	

	private void PlayExec()
	{
		int crystalNum = GetCrystalNum_us();
		Consts.GACHA_ID gachaId;
		// Only the id sent to the server changes; GetCrystalNum_us still prices exec_gacha_id.
		if( isTutorial )
		{
			gachaId = Consts.GACHA_ID.TUTORIAL;
		}
		else
		{
			gachaId = exec_gacha_id;
		}
		Debug.Log("PlayExec gachaId: " + gachaId + ", retryId: " + this.gachaRetryId + ", token: " + m_execGachaToken + ", crystal: " + crystalNum );
		NetworkRequestManager.GetInstance().requestGachaExe( ( int )gachaId , m_execGachaToken , this.gachaRetryId , crystalNum , new NetworkRequestManager.GachaExeDelegate( OnGachaExeComplete ) );
	}
	

	/// <summary>
	/// Price sent with the request, chosen in the same order as SetBodyText_us. For example,
	/// CARD_10 gives m_gacha10LenCrystal (default 50), FRIEND_10 gives the friend-point price
	/// (default 2000), and single FRIEND gives 0.
	/// </summary>
	int GetCrystalNum_us()
	{
		int cost = 0;
		if( IsCrystalGacha( exec_gacha_id ) )
		{
			cost = m_gachaRareCrystal;
		}
		else if( Is10LenGacha( exec_gacha_id ) && !IsEvent10LenGacha( exec_gacha_id ) )
		{
			cost = m_gacha10LenCrystal;
		}
		else if( IsEventGacha( exec_gacha_id ) )
		{
			cost = m_gachaEventCrystal;
		}
		else if( IsEvent10LenGacha( exec_gacha_id ) )
		{
			cost = m_gachaEvent10LenCrystal;
		}
		else if( exec_gacha_id == Consts.GACHA_ID.FRIEND_10 )
		{
			cost = m_gacha10LenNormalMate;
		}
		return cost;
	}
	
	private void OnGachaExeComplete( int result , ArrayList gachaResultList , UserStatusData userStatusData , int retryId , int nextGachaCost , bool shouldReloadMenu )
	{
		Debug.Log( "GACHA " + exec_gacha_id + ": " + result );
		Debug.Log("retryId: " + retryId );
		
		// Branches are tested in order, so each specific error code is handled before the generic
		// negative case.
		if( result == ERROR_NO_EVENT )
		{
			// ガチャ開催時間外
			GameObject dialog = (GameObject)UnityEngine.Object.Instantiate( Resources.Load( "Prefabs/System/Dialog" ) );
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(
				DialogManager.TYPE_OK,
				null,
				GameString.GetString("GACHA_ERROR_EVENT_DATE") );
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy( true );
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate( 
				delegate(int _result) {
					EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.GACHA_MAIN);
				}
			);
		}
		else if( result == ERROR_NO_COST &&
			( IsCrystalGacha( exec_gacha_id ) || 
			  Is10LenGacha( exec_gacha_id ) ||
			  IsEventGacha( exec_gacha_id ) ||
			  IsEvent10LenGacha( exec_gacha_id ) ) )
		{
			GameObject dialog = (GameObject)UnityEngine.Object.Instantiate( Resources.Load( "Prefabs/System/Dialog" ) );
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(
				DialogManager.TYPE_YESNO,
				null,
				GameString.GetString("GACHA_ERROR_CRYSTAL") );
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy( true );
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate( OnShopDialogComplete );
		}
		else if( result == ERROR_NO_COST && IsFriendGacha( exec_gacha_id ) )
		{
			GameObject dialog = (GameObject)UnityEngine.Object.Instantiate( Resources.Load( "Prefabs/System/Dialog" ) );
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(
				DialogManager.TYPE_OK,
				null,
				GameString.GetString("GACHA_ERROR_MATE") );
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy( true );
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate( 
				delegate(int _result) {
					OnPlayComplete(0);
				}
			);
		}
		else if( result < 0 )
		{
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog( 
				DialogManager.TYPE_OK ,
				result ,
				delegate(int _result){
					EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
				});
		}
		else
		{
			// Only the four exact base ids take the new price; RETRY variants and friend ids
			// ignore it, and a value of zero or less keeps the current price.
			if( nextGachaCost > 0 )
			{
				if( exec_gacha_id == Consts.GACHA_ID.CRYSTAL )
				{
					m_gachaRareCrystal = nextGachaCost;
				}
				else if( exec_gacha_id == Consts.GACHA_ID.CARD_10 )
				{
					m_gacha10LenCrystal = nextGachaCost;
				}
				else if( exec_gacha_id == Consts.GACHA_ID.EVENT )
				{
					m_gachaEventCrystal = nextGachaCost;
				}
				else if( exec_gacha_id == Consts.GACHA_ID.EVENT_10 )
				{
					m_gachaEvent10LenCrystal = nextGachaCost;
				}
			}
						
			this.shouldReloadMenu = shouldReloadMenu;
			
			// 無料消費
			if( exec_gacha_id == Consts.GACHA_ID.FRIEND )
			{
				// Any successful single FRIEND draw clears the GameManager free flag, whether or
				// not the draw was offered as free.
				EL_Singleton<GameManager>.GetInstance().SetGachaFree( false );
			}
			else if(  Is10LenGacha( exec_gacha_id ) || IsEvent10LenGacha( exec_gacha_id ) )
			{
				// The reorder happens before the list is stored, so the result screen sees the
				// highest-rarity card last; FRIEND_10 results are not reordered.
				changeLastCard(gachaResultList);
			}
			
			result_num = result;
			result_list = gachaResultList;
			
			EL_Singleton<PlayersStatus>.GetInstance().SetUserStatusData( userStatusData , true );
			this.gachaRetryId = retryId;

			// Two paths per card, in the slot layout that GetResultTexture reads. For example, 10
			// cards give 20 paths, and card 4 uses slots 8 and 9.
			string[] cardImgPath = new string [ result_list.Count * 2 ];
			for( int i = 0 ; i < result_list.Count ; ++i )
			{
				GachaUserCardData gachaUserCard = (GachaUserCardData)result_list[i];
				if( Is10LenGacha( exec_gacha_id ) || IsEvent10LenGacha( exec_gacha_id )  || exec_gacha_id == Consts.GACHA_ID.FRIEND_10 )
				{
					cardImgPath[ i*2+0 ] = Cards.GetImagePath(gachaUserCard.cardData.smallImg);
					cardImgPath[ i*2+1 ] = Cards.GetImagePath(gachaUserCard.cardData.middleImg);
				}
				else
				{
					cardImgPath[ i*2+0 ] = Cards.GetImagePath(gachaUserCard.cardData.middleImg);
					cardImgPath[ i*2+1 ] = Cards.GetImagePath(gachaUserCard.cardData.bigImg);
				}
			}
	
			// Control continues in OnImagesByPathComplete once every texture is received.
			NetworkRequestManager.GetInstance().requestImagesByPath(cardImgPath, new NetworkRequestManager.RecievedAllTextures(OnImagesByPathComplete), 0);
		}
	}
	
	private void OnImagesByPathComplete(int result, Texture2D[] textureArray)
	{
		// A negative result is only logged; the array is still stored and the draw still completes
		// with 1.
		if (result < 0)
		{
			Debug.LogError("Fatal error:" + result);
		}

		if( Is10LenGacha(  exec_gacha_id ) || IsEvent10LenGacha( exec_gacha_id ) || exec_gacha_id == Consts.GACHA_ID.FRIEND_10 )
		{
			// Textures are rotated through three steps: the textures two multi-card draws back are
			// destroyed, the last draw's textures become the old set, and the new array becomes
			// current.
			Utils.DestroyTexture( ref m_oldResultTexture );
			m_oldResultTexture = result_texture;
			
			result_texture = textureArray;

		}
		else
		{
			// A single draw destroys the previous current textures at once.
			Utils.DestroyTexture( ref result_texture );
			result_texture = textureArray;
		}
		
		OnPlayComplete(1);
	}
	

	private void OnShopDialogComplete(int result)
	{
		// 1 is the YES answer, which opens the shop under the GUI root; either answer then
		// finishes the draw with 0.
		if( result == 1 )
		{
			// shop移動
			GameObject obj = (GameObject)(UnityEngine.Object.Instantiate( Resources.Load( "Prefabs/Shop/ShopContainer" ) ));
			obj.transform.parent = EL_Singleton<GameManager>.GetInstance().GuiManager.transform;
			obj.transform.localPosition = new Vector3(0,0,-450);
			EL_Singleton<ShopManager>.GetInstance().Init(null);
		}
		
		OnPlayComplete(0);
	}
	
	private void OnPlayComplete(int result)
	{
		state = STATE.NONE;
		obj_collider.SetActive( false );

		if( onPlayCompleteDelegate != null )
		{
			// The handler is cleared before it runs, so it can start another Play and register a
			// new handler without that handler being wiped.
			OnPlayCompleteDelegate handler = onPlayCompleteDelegate;
			onPlayCompleteDelegate = null;
			handler( result );
		}
	}


	public void ChangeScene( SCENE scene , bool is_immediate = false )
	{
		// Ignored while a draw, a fade or the preview is active.
		if( state != STATE.NONE )
		{
			return;
		}

		if( is_immediate )
		{
			state = STATE.CHANGE_SCENE_EXEC;
			next_scene = scene;
		}
		else
		{
			state = STATE.CHANGE_SCENE_FADE_OUT;
			// State stays at CHANGE_SCENE_FADE_OUT until the fade callback; only then are
			// next_scene and the EXEC state set.
			EL_Singleton<FaderManager>.GetInstance().FadeOut_Master( delegate() {

				state = STATE.CHANGE_SCENE_EXEC;
				next_scene = scene;
	        } );
		}
	}
	private void ChangeScene_Impl()
	{
		switch(next_scene)
		{
			// Any unlisted value, including NONE, builds the menu.
			default:
			case SCENE.MENU:
				GameObject.Destroy( scene_obj );
				scene_obj = (GameObject)( UnityEngine.Object.Instantiate( Resources.Load( "Prefabs/Gacha/GachaMenu" ) ) );
				scene_obj.transform.parent = this.gameObject.transform;
				scene_obj.transform.localPosition = Vector3.back;
				scene_obj.transform.localScale = Vector3.one;

				// Unity compares a destroyed object as equal to null, so the background is rebuilt
				// after the EVENT scene destroyed it.
				if( obj_BG == null )
				{
					obj_BG = ( GameObject )UnityEngine.Object.Instantiate( Resources.Load(@"Prefabs/Card/CardBack" ) );
					obj_BG.transform.parent = this.gameObject.transform;
					obj_BG.transform.localPosition = m_bgPos;
					obj_BG.transform.localScale = Vector3.one;
				}

				EL_Singleton<GameManager>.GetInstance().InvokeTopMenu( false );
				EL_Singleton<GameManager>.GetInstance().InvokeBottomMenu( BottomMenuManager.ID.GACHA ,false);
				break;
			case SCENE.EVENT:
				GameObject.Destroy( scene_obj );
				// The animation prefab depends on the draw id; the ten-card crystal and event
				// prefab is offset by -1000 on x.
				if( IsCrystalGacha( exec_gacha_id ) || IsEventGacha( exec_gacha_id ) )
				{
					scene_obj = (GameObject)( UnityEngine.Object.Instantiate( Resources.Load("Prefabs/Gacha/GachaEventCrystal") ) );
					scene_obj.transform.parent = this.gameObject.transform;
					scene_obj.transform.localPosition = Vector3.back;
				}
				else if( Is10LenGacha( exec_gacha_id ) || IsEvent10LenGacha( exec_gacha_id ) )
				{
					scene_obj = (GameObject)( UnityEngine.Object.Instantiate( Resources.Load("Prefabs/Gacha/GachaEvent_10Len") ) );
					scene_obj.transform.parent = this.gameObject.transform;
					scene_obj.transform.localPosition = Vector3.back + new Vector3( -1000, 0, 0);
				}
				else if( exec_gacha_id == Consts.GACHA_ID.FRIEND_10 )
				{
					scene_obj = (GameObject)( UnityEngine.Object.Instantiate( Resources.Load("Prefabs/Gacha/GachaEvent_Mate10Len") ) );
					scene_obj.transform.parent = this.gameObject.transform;
					scene_obj.transform.localPosition = Vector3.back;
				}
				else
				{
					scene_obj = (GameObject)( UnityEngine.Object.Instantiate( Resources.Load("Prefabs/Gacha/GachaEvent") ) );
					scene_obj.transform.parent = this.gameObject.transform;
					scene_obj.transform.localPosition = Vector3.back;
				}
				scene_obj.transform.localScale = Vector3.one;
				
				// The animation scene runs without the background and without the top and bottom
				// menus.
				GameObject.Destroy(obj_BG);
				
				EL_Singleton<GameManager>.GetInstance().DestroyTopMenu();
				EL_Singleton<GameManager>.GetInstance().DestroyBottomMenu();
				break;
			case SCENE.RESULT:
				GameObject.Destroy( scene_obj );
				// Multi-card results clear each card's larger-image slot after the result object
				// is initialized; the small-image slots stay readable through GetResultTexture.
				if( Is10LenGacha( exec_gacha_id ) || IsEvent10LenGacha( exec_gacha_id ) || exec_gacha_id == Consts.GACHA_ID.FRIEND_10 )
				{
					scene_obj = (GameObject)( UnityEngine.Object.Instantiate( Resources.Load("Prefabs/Gacha/GachaResult_10Card") ) );
					( (GachaResult_10Card)scene_obj.GetComponent( typeof(GachaResult_10Card) ) ).initialize();
					for( int i = 0 ; i < result_list.Count ; ++i )
					{
						result_texture[ i * 2 + 1 ] = null;
					}
				}
				else
				{
					scene_obj = (GameObject)( UnityEngine.Object.Instantiate( Resources.Load("Prefabs/Gacha/GachaResult") ) );
				}
				scene_obj.transform.parent = this.gameObject.transform;
				SetResultObjPos_us();
				scene_obj.transform.localScale = Vector3.one;

				if( obj_BG == null )
				{
					obj_BG = ( GameObject )UnityEngine.Object.Instantiate( Resources.Load(@"Prefabs/Card/CardBack" ) );
					obj_BG.transform.parent = this.gameObject.transform;
					obj_BG.transform.localPosition = m_bgPos;
					obj_BG.transform.localScale = Vector3.one;
				}

				EL_Singleton<GameManager>.GetInstance().InvokeTopMenu( false );
				EL_Singleton<GameManager>.GetInstance().InvokeBottomMenu( BottomMenuManager.ID.GACHA, false );
				break;
		}

		// Runs after every build, so assets that the destroyed prefabs held can be released.
		Resources.UnloadUnusedAssets();
	}
	
	void SetResultObjPos_us()
	{
		// Any positive retry id places the result at z -400 instead of Vector3.back.
		if( 0 < gachaRetryId   )
		{
			scene_obj.transform.localPosition = new Vector3( 0 ,0 ,-400 );
		}
		else
		{
			scene_obj.transform.localPosition = Vector3.back;
		}
	}

	/// <summary>
	/// Moves the highest-rarity card to the end of the list. The comparison uses &gt;=, so ties go
	/// to the later index. For example, if cards 1 and 3 share the top rarity at or above A, card 3
	/// is swapped with the last card. If no card reaches A, card 0 is swapped to the end.
	/// </summary>
	void changeLastCard( ArrayList list )
	{
		int last = list.Count - 1;
		int max = 0;
		int maxRarity = (int)Consts.RARITY.A;
		for( int i = 0 ; i <= last ; ++i )
		{
			GachaUserCardData info = (GachaUserCardData)(list[i]);
			if( info.cardData.rarity >= maxRarity )
			{
				max = i;
				maxRarity = info.cardData.rarity;
			}
		}
		
		if( max != last )
		{
			object obj = list[ max ];
			list[ max ] = list[ last ];
			list[ last ] = obj;
		}
	}
	
	public void OnOpenGachaPreviewStatus()
	{
		// Opens only from idle and disables swiping on this object until OnCloseGachaPreviewStatus
		// restores it.
		if(state != STATE.NONE )
		{
			return;
		}
		
		EX2D_SwipeController.SetEnable(false, this.gameObject);
		state = STATE.GACHA_PREVIEW_STATUS;
	}
	
	public void OnCloseGachaPreviewStatus()
	{
		if(state != STATE.GACHA_PREVIEW_STATUS )
		{
			return;
		}
		
		EX2D_SwipeController.SetEnable(true, this.gameObject);
		state = STATE.NONE;
	}

	
	public bool IsTutorial()
	{
		// Reads the player's tutorial progress; it does not read the isTutorial field that Play
		// sets.
		Consts.TUTORIAL_ID tutorialId = EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId();
		int tutorialSubId            = EL_Singleton<PlayersStatus>.GetInstance().GetTutorialIdSub( );

		if( tutorialId == Consts.TUTORIAL_ID.TOURNAMENT_CLEAR && 
			tutorialSubId > 0 )
		{
			return true;
		}
		return false;
	}

	public bool IsTutorialResult()
	{
		return isTutorialResult;
	}
	public void SetTutorialResult( bool _isTutorialResult )
	{
		isTutorialResult = _isTutorialResult;
	}
	
	public bool IsCrystalGacha( Consts.GACHA_ID gachaId )
	{
		if( gachaId == Consts.GACHA_ID.CRYSTAL  || gachaId == Consts.GACHA_ID.CRYSTAL_RETRY )
		{
			return true;
		}
		return false;
	}
	/// <summary>
	/// This includes the event ten-card IDs, so else-if chains that test this before
	/// IsEvent10LenGacha must exclude event IDs for the event check to match.
	/// </summary>
	public bool Is10LenGacha( Consts.GACHA_ID gachaId )
	{
		if( gachaId == Consts.GACHA_ID.CARD_10 || gachaId == Consts.GACHA_ID.CARD_10_RETRY || gachaId == Consts.GACHA_ID.EVENT_10 || gachaId == Consts.GACHA_ID.EVENT_10_RETRY )
		{
			return true;
		}
		return false;
	}
	public bool IsEventGacha( Consts.GACHA_ID gachaId )
	{
		if( gachaId == Consts.GACHA_ID.EVENT || gachaId == Consts.GACHA_ID.EVENT_RETRY  )
		{
			return true;
		}
		return false;
	}
	public bool IsEvent10LenGacha( Consts.GACHA_ID gachaId )
	{
		if( gachaId == Consts.GACHA_ID.EVENT_10 || gachaId == Consts.GACHA_ID.EVENT_10_RETRY  )
		{
			return true;
		}
		return false;
	}
	/// <summary>
	/// True only for FRIEND and FRIEND_10.
	/// </summary>
	public bool IsFriendGacha( Consts.GACHA_ID gachaId )
	{
		if( gachaId == Consts.GACHA_ID.FRIEND || gachaId == Consts.GACHA_ID.FRIEND_10 )
		{
			return true;
		}
		return false;
	}
}
