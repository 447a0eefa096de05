/*
 * Shows the result of a single-card gacha draw. Start reads the first entry of the manager's
 * result list and fills in the card's name, HP, ATK and skill labels. It also builds the evolution
 * balls, chooses which one-more and back/retry controls to show, and puts a copy of the result
 * texture on the card. A small state machine gates input: the button handlers act only in MAIN,
 * and PLAY marks a pending draw or network request. TUTORIAL and TUTORIAL_EXEC run a talk sequence
 * from Update after the master fade ends. ChangeScene sets the starting state, and shows a present
 * warning first if the card needs one.
 */
using UnityEngine;

public class GachaResult : MonoBehaviour {

	/// <summary>
	/// MAIN lets the handlers act. PLAY is set while a draw or retry-done request is pending.
	/// TUTORIAL waits in Update for the master fade to end. TUTORIAL_EXEC lasts while the talk is
	/// open.
	/// </summary>
	private enum STATE {
		MAIN,
		PLAY,
		TUTORIAL,
		TUTORIAL_EXEC
	}
	
	//カード本体のオブジェクト
	[SerializeField] GameObject obj_card;

	/// <summary>
	/// Shown only when cardData.isEvolutionCard() is true in Start; obj_awake_mark below follows
	/// isAwakeCard() the same way.
	/// </summary>
	[SerializeField] GameObject obj_evolution_mark;
	[SerializeField] GameObject obj_awake_mark;

	//カード名のテキスト
	[SerializeField] SysFontText text_name;
	//HPのテキスト
	[SerializeField] exSpriteFont text_hp;
	//ATKのテキスト
	[SerializeField] exSpriteFont text_atk;
	//スペシャルスキルの名称
	[SerializeField] SysFontText text_skill_s;
	//アンサースキルの名称
	[SerializeField] SysFontText text_skill_a;

	//もう一度ガチャを引くボタン（友達ガチャ）
	[SerializeField] GameObject obj_onemore_mate;
	//もう一度ガチャを引くボタン（クリスタルガチャ）
	[SerializeField] GameObject obj_onemore_crystal;
	/// <summary>
	/// One-more button for event gachas, shown by ControlBtn_us for the EVENT and EVENT_RETRY ids
	/// when not in retry mode.
	/// </summary>
	[SerializeField] GameObject obj_onemore_event;

	//正面のカードのテクスチャ
	Texture2D texture_card;

	//メインの状態
	STATE state;

	/// <summary>
	/// Parent of the ball objects that createEvol instantiates, one per possible evolution step.
	/// </summary>
	[SerializeField]
	private GameObject	m_evolParent;
	
	/// <summary>
	/// Width set by createEvol to 48 plus 32 for each possible evolution step.
	/// </summary>
	[SerializeField]
	private exSpriteBorder	m_evolBG;
	
	/// <summary>
	/// Label moved by createEvol to the left edge of the ball row.
	/// </summary>
	[SerializeField]
	private GameObject		m_evolText;
	
	/// <summary>
	/// Enabled in Start only when the card has answer skill data; m_ButtonSpecialSkill below does
	/// the same for special skill data.
	/// </summary>
	[SerializeField] EX2D_Button	m_ButtonAnswerSkill;
	[SerializeField] EX2D_Button	m_ButtonSpecialSkill;

	[SerializeField] exSpriteFont breedText;

	/// <summary>
	/// Shown only outside retry mode; m_RetryScreen below is shown only inside it, so exactly one
	/// of the two is active.
	/// </summary>
	[SerializeField]
	private GameObject	m_BackBtn;
	[SerializeField]
	private GameObject	m_RetryScreen;

	/// <summary>
	/// texture_card is a copy made by Instantiate in Start, so this component destroys it here.
	/// </summary>
	void OnDestroy() {
		Utils.DestroyTexture(ref texture_card);
	}
	
	// Use this for initialization
	void Start () {
		// Only entry 0 of the result list is used, so the list must hold at least one
		// GachaUserCardData.
		GachaUserCardData data = (GachaUserCardData)EL_Singleton<GachaManager>.GetInstance().GetResultList()[0];

		//カード名の前に改行コードを入れて表示位置を調整
		text_name.Text			= Utils.MultiLineCardName(data.cardData.name);
		//HPのテキストセット
		text_hp.text			= string.Format(GameString.GetString("GACHA_HP"),(int)data.cardData.health);
		text_hp.Commit();
		//ATKのテキストセット
		text_atk.text			= string.Format(GameString.GetString("GACHA_ATK"),(int)data.cardData.attack);
		text_atk.Commit();
		//スペシャルスキル名を表示
		text_skill_s.Text		= (data.cardData.spSkillData == null) ? GameString.GetString("GACHA_SKILL_NONE") : data.cardData.spSkillData.name;
		//アンサースキル名を表示
		text_skill_a.Text		= (data.cardData.answerSkillData == null) ? GameString.GetString("GACHA_SKILL_NONE") : data.cardData.answerSkillData.name;

		// The skill dialogs can still be opened for a card without skill data and fall back to
		// GACHA_SKILL_NONE there.
		m_ButtonSpecialSkill.ButtonEnable = (data.cardData.spSkillData != null);
		m_ButtonAnswerSkill.ButtonEnable  = (data.cardData.answerSkillData != null);
		
		//ガチャの種類によるボタン表示切替
		ControlBtn_us();
		
		//SNSボタン制御
		SetSnsButton_us(data.cardData.rarity, data.cardData.name);

		//限界突破マークの表示有無
		obj_evolution_mark.SetActive( data.cardData.isEvolutionCard() );
		//覚醒マークの表示有無
		obj_awake_mark.SetActive( data.cardData.isAwakeCard() );
		//覚醒状況の表示
		createEvol(data.cardData.attr, data.cardData.evoMax, data.cardData.evoNow);
		
		//画像セット
		Utils.DestroyTexture(ref texture_card);
		// Instantiate copies the manager's MIDDLE texture for result 0, so this screen can destroy
		// its own copy without affecting the manager's. The DestroyTexture call just above
		// releases any copy made earlier.
		texture_card = (Texture2D)(Instantiate(EL_Singleton<GachaManager>.GetInstance().GetResultTexture(0,GachaManager.IMG_KIND.MIDDLE)));
		obj_card.renderer.material.mainTexture = texture_card;

		breedText.text = data.cardData.breedName;
		breedText.Commit();
		
		//状態チェックをして演出を制御
		ChangeScene();
		
		// The main BGM starts after ChangeScene, so it is already playing while a present dialog
		// or the tutorial talk is open.
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.BGM.Main);
	}
	
	/**
	 * 限界突破ボール制御
	 */
	void createEvol( int type, int evolMax , int evolNum ) {
		// Ball layout example: evolMax 3 gives posOffset -(24+96) = -120 and a background width of
		// 48+96 = 144. The text goes at x -120 and the balls at -88, -56 and -24.
		float posOffset = -( 24 + evolMax * 32 );
		
		m_evolBG.width = 48 + 32 * evolMax;
		m_evolText.transform.localPosition = new Vector3 ( posOffset, 0, -1);
		
		// With evolMax 0 no balls are made, and the background keeps a width of 48.
		for( int i = 0; i < evolMax; i++ ) {
			GameObject prefb = (GameObject)Instantiate( Resources.Load ( "Prefabs/Card/CardEvolBall" ) );
			CardEvolBall ball = (CardEvolBall)prefb.GetComponent(typeof(CardEvolBall));
			ball.transform.parent			= m_evolParent.transform;
			ball.transform.localPosition	= new Vector3( posOffset + (i + 1) * 32, 0, -1);
			
			// Balls below evolNum take the element colour; the rest are black. For example,
			// evolNum 2 of evolMax 3 gives two coloured balls and one black ball.
			if( i < evolNum ) {
				ball.setElement( type );
			} else {
				ball.setBlack();
			}
		}
	}
	
	/**
	 * OneMoreガチャボタン表示の制御
	 */
	private void ControlBtn_us() {
		// Decides which one-more buttons show and whether the back button or the retry screen
		// appears.
		GachaManager gacMng = EL_Singleton<GachaManager>.GetInstance();

		// ボタン配置
		obj_onemore_mate.SetActive( gacMng.GetExecGachaId() == Consts.GACHA_ID.FRIEND );
		
		// Retry mode is any positive GachaRetryId.
		bool retryMode = ( 0 < gacMng.GachaRetryId );
		m_BackBtn.SetActive( !retryMode );
		m_RetryScreen.SetActive( retryMode );
		
		// The mate button is set on its own line above, so with the FRIEND id it stays visible
		// even in retry mode. Only the crystal and event buttons are hidden here.
		if( gacMng.GetExecGachaId() == Consts.GACHA_ID.FRIEND
		    ||
		    retryMode ) {
			// ねむりの回廊済みであれば全部消しちゃう
			obj_onemore_crystal.SetActive(false);
			obj_onemore_event.SetActive(false);
		}
		// イベントガチャ
		else if( gacMng.GetExecGachaId() == Consts.GACHA_ID.EVENT
				 ||
				 gacMng.GetExecGachaId() == Consts.GACHA_ID.EVENT_RETRY
			) {
			// EVENT or EVENT_RETRY outside retry mode shows only the event button.
			obj_onemore_event.SetActive(true);
			obj_onemore_crystal.SetActive(false);
		}
		else {
			// Any other gacha id shows the crystal one-more button.
			obj_onemore_event.SetActive(false);
			obj_onemore_crystal.SetActive(true);
		}
	}	
	
	
	/**
	 * 演出状態を判定して演出を制御する
	 */
	void ChangeScene() {
		// The state is reset to MAIN on every call, so the present dialog keeps the buttons usable
		// while it is open.
		state = STATE.MAIN;
		GachaUserCardData data = (GachaUserCardData)EL_Singleton<GachaManager>.GetInstance().GetResultList()[0];
		// Read again on each call, so after the present dialog closes the tutorial check still
		// takes place.
		bool isTutorial = EL_Singleton<GachaManager>.GetInstance().IsTutorialResult();
		
		if (data.present) {
			//プレゼントフラグがTRUEなら警告ダイアログを表示
			//表示する前にプレゼントフラグをFALSEにして2回以上ダイアログが出ないようにしておく
			data.present = false;
			Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null, GameString.GetString("GACHA_WARNING_CARD_NUM"));
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			// The close callback calls ChangeScene again. Because present is now false, that
			// second call reaches the tutorial check. A card with both flags shows the warning
			// first and then the tutorial.
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((int result) => {
				ChangeScene();
			});
		} else if (isTutorial) {
			//チュートリアルが完了していなければ
			//チュートリアルを作って完了フラグを立てる、チュートリアル演出へ
			EL_Singleton<GachaManager>.GetInstance().SetTutorialResult(false);
			state = STATE.TUTORIAL;
		}
	}

	/**
	 * 引き直しボタンが押された
	 */
	public void OnPressedReInvoke_us(EX2D_Button button) {
		// Ignored during a pending draw or the tutorial.
		if (state != STATE.MAIN) {
			return;
		}

		Instantiate(Resources.Load("Prefabs/System/Dialog"));
		EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(
			DialogManager.TYPE_YESNO, 
			null, 
			GameString.GetString("GACHA_RETRY"));
		EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
		EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(
			(int ret)=>{
				if( ret == 1 ) {
					// PLAY blocks the other handlers until OnRetryExeComplete_us returns the
					// screen to MAIN or leaves the scene. The final true argument is passed only
					// on the retry path.
					state = STATE.PLAY;
					GachaManager gachaMng = EL_Singleton<GachaManager>.GetInstance();
					gachaMng.Play( gachaMng.GetExecGachaId(), gachaMng.GetExecGachaToken(), false, false, OnRetryExeComplete_us, true );
				}
			});
	}

	/// <summary>
	/// A positive result resets the retry gacha state and moves to the EVENT scene. Any other
	/// result shows a network error dialog. Answering 1 there sends the same draw again with this
	/// method as its callback, so it loops until success or a refusal. A refusal restores MAIN.
	/// </summary>
	private void OnRetryExeComplete_us( int result ) {
		GachaManager gachaMng = EL_Singleton<GachaManager>.GetInstance();
		
		if( 0 < result ) {
			CheckRegisterAction.ResetRetryGacha_us();
			gachaMng.ChangeScene(GachaManager.SCENE.EVENT, false);
		} else {
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, result, 
			                                                                   (int _result) => {
				if( _result == 1 ) {
					gachaMng.Play( gachaMng.GetExecGachaId(), gachaMng.GetExecGachaToken(), false, false, OnRetryExeComplete_us, true );
				} else {
					state = STATE.MAIN;
				}
			});
		}
	}
	
	/**
	 * 演出の終了待ちなどの制御
	 */
	void Update () {
		// Only TUTORIAL needs per-frame work. The talk opens once the master fader stops. The
		// state moves to TUTORIAL_EXEC first so the talk is created only once, and the talk's
		// close delegate returns the state to MAIN.
		switch(state) {
		case STATE.TUTORIAL:
			//チュートリアル用に一定時間処理を待つ
			if (EL_Singleton<FaderManager>.GetInstance().isFading(FaderManager.TYPE.MASTER)) {
				return;
			}
			state = STATE.TUTORIAL_EXEC;
			GameObject talk = Instantiate(Resources.Load("Prefabs/Talk/Talk")) as GameObject;
			talk.transform.parent = this.transform;
			talk.transform.localPosition = new Vector3(0, 0, -410);
			EL_Singleton<TalkManager>.GetInstance().Open("gacha_result", this.gameObject, delegate() {
				state = STATE.MAIN;
			}, true, null);
			break;
		}
	}
	
	/**
	 * OnePlusボタン押された
	 */
	void OnPressedOnemore(EX2D_Button button)
	{
		// Ignored unless MAIN. PLAY is set before the draw so a second press cannot start another
		// draw.
		if (state != STATE.MAIN) {
			return;
		}
		state = STATE.PLAY;
		EL_Singleton<GachaManager>.GetInstance().Play(
			EL_Singleton<GachaManager>.GetInstance().GetExecGachaId(),
			EL_Singleton<GachaManager>.GetInstance().GetExecGachaToken(),
			false,
			false,
			OnPlayComplete);
		
	}
	/**
	 * プレイ完了　失敗した場合にパラメータ1を受け取るので状態を戻しておく
	 */
	void OnPlayComplete(int result) {
		// A positive result moves to the EVENT scene. Any other value restores MAIN so the buttons
		// work again.
		if (result > 0) {
			EL_Singleton<GachaManager>.GetInstance().ChangeScene(GachaManager.SCENE.EVENT, false);
		} else {
			state = STATE.MAIN;
		}
	}
	/**
	 * 戻るボタンが押されたらメニューへ戻る
	 */
	void OnBackButton(EX2D_Button button)
	{
		if (state != STATE.MAIN) {
			return;
		}
		// When the reload flag is set, it is cleared first and the scene goes through GameManager
		// to GACHA_MAIN. Otherwise the gacha manager just shows its MENU scene.
		if (EL_Singleton<GachaManager>.GetInstance().GetShouldReloadMenu()) {
			EL_Singleton<GachaManager>.GetInstance().SetShouldReloadMenu(false);
			EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.GACHA_MAIN);
		} else {
			EL_Singleton<GachaManager>.GetInstance().ChangeScene(GachaManager.SCENE.MENU, false);
		}
	}
	
	/**
	 * アンサースキルボタンが押された
	 */
	private void OnPressedAnswerSkill(EX2D_Button button)
	{
		// The title is the skill name and the body is the skill text. Both fall back to
		// GACHA_SKILL_NONE when the card has no answer skill.
		GachaUserCardData data = (GachaUserCardData)EL_Singleton<GachaManager>.GetInstance().GetResultList()[0];
		string skillName = (data.cardData.answerSkillData == null) ? GameString.GetString("GACHA_SKILL_NONE") : data.cardData.answerSkillData.name;
		string skillText = (data.cardData.answerSkillData == null) ? GameString.GetString("GACHA_SKILL_NONE") : data.cardData.answerSkillData.text;
		
		Instantiate(Resources.Load("Prefabs/System/Dialog"));
		EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, skillName, skillText);
	}
	
	/**
	 * スペシャルスキルボタンが押された
	 */
	private void OnPressedSpecialSkill(EX2D_Button button)
	{
		GachaUserCardData data = (GachaUserCardData)EL_Singleton<GachaManager>.GetInstance().GetResultList()[0];
		// Timing is 0 without a special skill. A positive timing formats CARD_SKILL_DESCRIPTION
		// with the description and the timing, and a timing of 0 shows the description unchanged.
		int timing = (data.cardData.spSkillData == null) ? 0 : (int)data.cardData.spSkillData.timing;
		string skillName = (data.cardData.spSkillData == null) ? GameString.GetString("GACHA_SKILL_NONE") : data.cardData.spSkillData.name;
		string scrollDescription = (data.cardData.spSkillData == null) ? GameString.GetString("GACHA_SKILL_NONE") : data.cardData.spSkillData.text;

		string fullText = timing > 0 ? 
			string.Format(GameString.GetString("CARD_SKILL_DESCRIPTION"), scrollDescription, timing) : scrollDescription;
		
		Instantiate(Resources.Load("Prefabs/System/Dialog"));
		EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, skillName, fullText);
	}

	/// <summary>
	/// Asks for confirmation to accept the card. Answering 1 sets PLAY and sends
	/// requestGachaRetryDone for the current gacha id.
	/// </summary>
	private void OnGetCard_us(EX2D_Button button) {
		if (state != STATE.MAIN) {
			return;
		}
		Instantiate(Resources.Load("Prefabs/System/Dialog"));
		EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(
			DialogManager.TYPE_YESNO, 
			null, 
			GameString.GetString("GACHA_ACCEPT"));
		EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
		EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(
			(int result)=>{
				if( result == 1 ) {
					int gachaId = (int)EL_Singleton<GachaManager>.GetInstance().GetExecGachaId();
					state = STATE.PLAY;
					NetworkRequestManager.GetInstance().requestGachaRetryDone( gachaId, OnGachaRetryDoneComplete );
				}
			});
	}

	/// <summary>
	/// On success the state must be MAIN before OnBackButton is called, because OnBackButton
	/// returns at once in any other state.
	/// </summary>
	private void OnGachaRetryDoneComplete( int result ) {
		if( 0 < result ) {
			state = STATE.MAIN;
			OnBackButton(null);
		} else {
			// On failure, answering 1 resends the request and the state stays PLAY. Any other
			// answer returns to MAIN.
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, result, 
			                                                                   (int _result) => {
				if( _result == 1 ) {
					int gachaId = (int)EL_Singleton<GachaManager>.GetInstance().GetExecGachaId();
					NetworkRequestManager.GetInstance().requestGachaRetryDone( gachaId, OnGachaRetryDoneComplete );
				} else {
					state = STATE.MAIN;
				}
			});
		}
	}

	/**
	 * 画面を押した
	 */
	private void OnTouchScreen(EX2D_Button button)
	{
	}

	/**
	 * SNSボタン(カードをゲット(神引きした)シールボタン)
	 */
	private void SetSnsButton_us( int cardRarity, string cardNm ){
		// Fills POST_FEED_GACHA with the rarity text and the shortened card name. It then opens a
		// PostSns object under this screen at (165, 184) with an empty callback.
		string rarityStr = Utils.GetRarityText( cardRarity );
		string formedFeed = GameString.GetString("POST_FEED_GACHA");
		string cardName = Utils.CutCardName(cardNm);
		//文章の設定
		string feedStr = string.Format( formedFeed, rarityStr, cardName);
		//ボタン情報セット
		GameObject SnsBtnInfo;
		SnsBtnInfo = (GameObject)Instantiate( Resources.Load ( "Prefabs/Friend/PostSns" ) );
		SnsBtnInfo.transform.parent = this.transform;
		SnsBtnInfo.transform.localPosition = new Vector3( 165, 184, 0);
		SnsBtnInfo.GetComponent<PostSns>().Open( false, feedStr, delegate() { } );
	}
}
