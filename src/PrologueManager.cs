/*
 * Drives the prologue scene from story to registration to the world scene. After the master fade
 * ends, it plays the Story prefab and then the talk script. The talk calls back for nickname,
 * agreement and first-card input, which are stored in PlayersStatus.register_user_param before the
 * talk resumes with TalkManager.Next. Registration sends those choices to the server, re-prompting
 * for the name on invite or banned-word errors and offering retry or a fatal scene on other
 * failures. When the talk ends, user status and deck data are fetched and stored in GameManager,
 * and the world scene is loaded.
 */
using UnityEngine;
//using CommonDialog;

public class PrologueManager : EL_Singleton<PrologueManager> {

	public enum STATE {
		INIT,
	}

	public const int ERROR_INVITE = -5;	// 招待IDが不正です

	// -------------------------------------------------- //
	// Inspecter変数
	// -------------------------------------------------- //
	// ギルド背景
	[SerializeField]
	private GameObject guild_BG = null;


	// -------------------------------------------------- //
	// privateメンバ変数
	// -------------------------------------------------- //

	// 状態
	private STATE state;


	/// <summary>
	/// Set by each talk event handler and used later to resume the talk with Next. InputExit and a
	/// successful registration therefore require an event to have run first.
	/// </summary>
	private TalkManager manager;

	// -------------------------------------------------- //
	// MonoBehaviour
	// -------------------------------------------------- //
	protected override void Initialize() {

	}

	// -------------------------------------------------- //
	// MonoBehaviour
	// -------------------------------------------------- //
	void Start() {
		guild_BG.SetActive( false );
	}

	// -------------------------------------------------- //
	// MonoBehaviour
	// -------------------------------------------------- //
	void Update() {
		switch( state ) {
			case STATE.INIT: {
				if ( EL_Singleton<FaderManager>.GetInstance().isFading( FaderManager.TYPE.MASTER )==true ) {
					break;
				}
				// INIT is 0, so this makes state 1, which no case handles; the story is opened
				// exactly once and Update then does nothing.
				state = state + 1;
				OpenStory_1();
			}
			break;
		}
	}

	// -------------------------------------------------- //
	// privateメソッド
	// -------------------------------------------------- //
	private void OpenStory_1() {
		guild_BG.SetActive( false );

		// The story is parented here at the local origin, and its close callback starts the talk.
		GameObject story = (GameObject)Instantiate( Resources.Load( "Prefabs/Tutorial/Story" ) );
		story.transform.parent = this.transform;
		story.transform.localPosition = Vector3.zero;
		story.GetComponent<Story>().Open( OpenTalk );
	}

	private void OpenTalk() {
		guild_BG.SetActive( true );
		GameObject talk = (GameObject)Instantiate( Resources.Load( "Prefabs/Talk/Talk" ) );
		talk.transform.parent = this.transform;
		talk.transform.localPosition = new Vector3( 0.0f, 0.0f, -410.0f );
		// When the prologue talk finishes, the user status is requested, which starts the status,
		// deck and world-scene chain below.
		EL_Singleton<TalkManager>.GetInstance().Open( "prologue", gameObject, () => {
			// 通信:休み明けで一時的にステータス更新がとまっていたのを無理やり再起動で対応
			EL_Singleton<PlayersStatus>.GetInstance().NetworkRequest_UserStatusData( OnUserStatusDataUpdateComplete );
		}, true, null );
	}
	
	private void OnEventNickName(TalkManager _manager) {
		manager = _manager;
		
		InputNickName(OnInputNickNameCloseComplete);
	}
	
	/// 名前入力の表示
	private void InputNickName(NickName.OnCloseCompleteDelegate handle) {
		GameObject obj_nickname = (GameObject)Instantiate( Resources.Load( "Prefabs/Tutorial/NickName" ) );
		obj_nickname.transform.parent = this.transform;
		obj_nickname.transform.localPosition = new Vector3( 0.0f, 0.0f, -450.0f );
		// The panel starts from the values already in register_user_param, so a re-prompt shows
		// what the user entered before.
		obj_nickname.GetComponent<NickName>().Open( EL_Singleton<PlayersStatus>.GetInstance().register_user_param.name, EL_Singleton<PlayersStatus>.GetInstance().register_user_param.invite, handle );
	}
	
	/// 名前入力が閉じた
	private void OnInputNickNameCloseComplete( string _name, string _invite ) {
		EL_Singleton<PlayersStatus>.GetInstance().register_user_param.name = _name;
		EL_Singleton<PlayersStatus>.GetInstance().register_user_param.invite = _invite;
		
		InputAgreement();
	}
	
	/// 同意書入力の表示
	private void InputAgreement() {
		GameObject obj_agreement = (GameObject)Instantiate( Resources.Load( "Prefabs/Tutorial/Agreement" ) );
		obj_agreement.transform.parent = this.transform;
		obj_agreement.transform.localPosition = new Vector3( 0.0f, 0.0f, -450.0f );
		obj_agreement.GetComponent<Agreement>().Open(OnInputAgreementCloseComplete);
	}
	
	/// 同意書入力が閉じた
	private void OnInputAgreementCloseComplete( int result, bool _isAgreement ) {
		// A non-negative result saves the agreement flag and resumes the talk. A negative one
		// sends the user back to the name panel, which leads to the agreement again.
		if ( result >= 0 ) {
			// はいボタンを押した場合
			EL_Singleton<PlayersStatus>.GetInstance().register_user_param.isAgreement = _isAgreement;

			InputExit();
		} else {
			// いいえボタンを押した場合
			InputNickName(OnInputNickNameCloseComplete);
		}
	}
	
	private void InputExit() {
		manager.Next();
	}
	
	private void OnEventChooseFirstCard(TalkManager _manager) {
		manager = _manager;
		
		GameObject obj_ChooseFirstCard = (GameObject)Instantiate( Resources.Load( "Prefabs/Tutorial/ChooseFirstCard" ) );
		obj_ChooseFirstCard.transform.parent = gameObject.transform;
		obj_ChooseFirstCard.transform.localPosition = new Vector3( 0.0f, 0.0f, -450.0f );
		obj_ChooseFirstCard.GetComponent<ChooseFirstCard>().Open((int card_id)=>{
			EL_Singleton<PlayersStatus>.GetInstance().register_user_param.card_id = card_id;
			registerUser();
		} );
	}

	private void registerUser() {
		PlayersStatus ps = EL_Singleton<PlayersStatus>.GetInstance();
		bool hasValneTix = Native.hasValneTixHome();
		UserFromAttributeData fromData = Native.GetInstallReferrer();
		// The true, 0, 0 arguments are fixed here. The result comes back to
		// OnRegisterUserComplete, which may call this again on retry.
		NetworkRequestManager.GetInstance().registerUser( ps.register_user_param.name, ps.register_user_param.isAgreement, true, 0, 0, ps.register_user_param.invite, hasValneTix, ps.register_user_param.card_id, fromData, OnRegisterUserComplete );
	}

	// Nickname,talk_macro,card_id変更用通信リクエストがかえってきた
	private void OnRegisterUserComplete( int result ) {

		Debug.Log("OnRegisterUserComplete:" + result);
		
		// The two specific negative codes are tested before the generic result < 0 branch. For
		// example, -5 shows the invite error, while -3 would fall through to the network-error
		// dialog.
		if (result == ERROR_INVITE) {
			//招待コードエラー表示
			Instantiate( Resources.Load( "Prefabs/System/Dialog" ) );
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(1, null, GameString.GetString("TUTORIAL_INVITE_ERROR"));
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((int _result)=>{
				// Re-input goes to OnReInputNickNameCloseComplete, which re-registers directly
				// without reopening the agreement panel.
				InputNickName(OnReInputNickNameCloseComplete);
			});
		}
        // NG
        else if (result == -21000)
        {
            Instantiate(Resources.Load("Prefabs/System/Dialog"));
            EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(1, null, GameString.GetString("SYS_NG_WORD"));
            EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
            EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((int _result) =>
            {
                InputNickName(OnReInputNickNameCloseComplete);
            });
        }
        // ネットワークエラー
        else if ( result < 0 ) {
			Debug.LogError( "Fatal error:" + result );

			// The dialog callback returns 0 to go to the fatal scene; any other value retries the
			// registration with the current parameters.
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog( 2, result, (int _result)=>{
				if (_result == 0) {
					EL_Singleton<GameManager>.GetInstance().ChangeScene( GameManager.SceneState.FATAL );
				} else {
					registerUser();
				}
			});
		} else {
			// Registration succeeded, so the talk resumes.
			manager.Next();
		}
	}

	/// 名前入力が閉じた
	private void OnReInputNickNameCloseComplete( string _name, string _invite ) {
		EL_Singleton<PlayersStatus>.GetInstance().register_user_param.name = _name;
		EL_Singleton<PlayersStatus>.GetInstance().register_user_param.invite = _invite;
		registerUser();
	}

	private void OnUserStatusDataUpdateComplete(int result) {
		if (result < 0) {
			Debug.LogError( "Fatal error:" + result );

			// Every close of this dialog retries the status request, so a failing request repeats
			// until it succeeds.
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog( 1, result, (int _result)=>{
				EL_Singleton<PlayersStatus>.GetInstance().NetworkRequest_UserStatusData( OnUserStatusDataUpdateComplete );
			});
		} else {
			NetworkRequestManager.GetInstance().requestUserMultiDeckData( AbstractNetworkAction.userId, OnUserDeckDataComplete );
		}
	}

	private void OnUserDeckDataComplete( int result, int mainDeckNo, UserDeckData[][] decks ) {
		// Decks are treated as failed if the call failed, no main deck index came back, or the
		// array is null or empty.
		if (result < 0 || mainDeckNo < 0 || decks == null || decks.Length <= 0) {
			Debug.LogError( "Fatal error:" + result );

			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog( 2, result, (int _result)=>{
				if (_result == 0) {
					EL_Singleton<GameManager>.GetInstance().ChangeScene( GameManager.SceneState.FATAL );
				} else {
					NetworkRequestManager.GetInstance().requestUserMultiDeckData( AbstractNetworkAction.userId, OnUserDeckDataComplete );
				}
			});
		} else {
			EL_Singleton<GameManager>.GetInstance().SetUserMultiDeckData( decks );
			EL_Singleton<GameManager>.GetInstance().SetMainDeckNo( mainDeckNo );
			// The deck count becomes the maximum number of decks; three returned decks set it to
			// 3.
			EL_Singleton<GameManager>.GetInstance().SetMaxDeckNum( decks.Length );
			EL_Singleton<GameManager>.GetInstance().LoadUserDeckSmallTexturesOfLeaderCards(()=>{
				// 年齢制限の認可がない場合そのダイアログ出す
				if (EL_Singleton<PlayersStatus>.GetInstance().FriendMask) {
					
					// With FriendMask set, the world scene opens only after the warning dialog
					// closes; otherwise it opens directly once the textures are loaded.
					Instantiate( Resources.Load( "Prefabs/System/Dialog" ) );
					EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(1, null, GameString.GetString("TUTORIAL_UNDER_AGE_WORNING"));
					EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
					EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((int _result)=>{
						OpenStory_2();
					});

				} else {
					OpenStory_2();
				}
			});
		}
	}
	
	private void OpenStory_2() {
		EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.WORLD);
	}
}
