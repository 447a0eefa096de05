/*
 * Runs the card-screen tutorial as a singleton. Stages are chosen by comparing the player's saved
 * tutorial id with the card manager's current mode. When TutorialStartCheck finds a stage's
 * conditions met for the first time, it spawns a talk prefab and opens a scripted talk, and that
 * talk's completion delegate advances progress. Progress is kept in two places: the player's
 * tutorial id, written through SetTutorialProgress, and the local CARD_TUTORIAL_MODE step, which
 * the power-up talks walk from POWERUP_0 to POWERUP_F while Update polls it each frame.
 * IsLocalTutorialEnable blocks new talks while one is running. An iTween-looped finger prefab
 * points at controls, and a separate simple mode shows one-off OK dialogs instead of talks.
 */
using UnityEngine;
using static Consts;

public class CardTutorial : EL_Singleton<CardTutorial> {

	/// <summary>
	/// Local step values, grouped in thousands per stage: deck steps in the 1000s, power-up steps
	/// in the 2000s and sell steps in the 3000s. NONE (0) is the value CARD_TUTORIAL_MODE holds
	/// before any stage sets it.
	/// </summary>
	public enum CardTutorialMode{
		NONE 		= 0,
		DECK_0 		= 1000,
		DECK_1		= 1001,
		DECK_2		= 1002,
		POWERUP_0	= 2000,
		POWERUP_1	= 2001,
		POWERUP_2	= 2002,
		POWERUP_3	= 2003,
		POWERUP_4	= 2004,
		POWERUP_5	= 2005,
		POWERUP_F	= 2006,
		SELL_0 		= 3000,
		SELL_1 		= 3001,
		ALL_END		= 9999	
    }

	/// <summary>
	/// Set to true only when the sale talk starts, because that talk's delegate ends by changing
	/// scene. Nothing in this class sets it back.
	/// </summary>
	private bool m_isChangeScene 	= false;
	/// <summary>
	/// True while a SetTutorialProgress call with a completion callback is pending. The callback
	/// clears it, and IsNetworkUpdate exposes it to other code.
	/// </summary>
	private bool m_isNetworkTutorialUpdate = false;

	/// <summary>
	/// One-shot flags, one per talk, set before the talk opens so that repeated TutorialStartCheck
	/// calls in the same mode cannot open it again. They live only as long as this instance.
	/// </summary>
	private bool ISTalkDeck1 		= false;
	private bool ISTalkDeck2 		= false;
	private bool ISpowerup1 		= false;
	private bool ISSell1			= false;
    private bool ISTalkEvol 		= false;

	/// <summary>
	/// True from CardManagerTalkInit until a talk's delegate clears it. Every branch of
	/// TutorialStartCheck requires it to be false.
	/// </summary>
	private bool IsLocalTutorialEnable = false;

	/// <summary>
	/// Holds a CardTutorialMode value as an int. TutrialState reads it here, and other code reads
	/// it through getCardTutorialMode.
	/// </summary>
	private int CARD_TUTORIAL_MODE	= 0;

	/// <summary>
	/// Null until CardTutorialFingerInit creates it. pos1dump and pos2dump are the start and end
	/// points of the finger's looping move.
	/// </summary>
	GameObject finger = null;
	bool IstutorialFingerEnable = false;
	UnityEngine.Vector3 pos1dump;
	UnityEngine.Vector3 pos2dump;

	protected override void Initialize()
	{
	}

	public bool IsChangeScene
    {
        get{ return m_isChangeScene;}
    }

    public bool IsNetworkUpdate
    {
        get{ return m_isNetworkTutorialUpdate;}
    }
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		// Polls the power-up sub-steps every frame.
		TutrialState();
	}

	/// <summary>
	/// Tests five stages in order. Each needs no talk open, a matching tutorial id and card mode,
	/// and its own one-shot flag unset. Any opened talk sets IsLocalTutorialEnable through
	/// CardManagerTalkInit, so every later branch fails and at most one talk opens per call.
	/// </summary>
	public void TutorialStartCheck(){
		if( !IsLocalTutorialEnable
			&& getTutorialStatus() == (int)TUTORIAL_ID.CARD_DECK 
			&& EL_Singleton<CardManager>.GetInstance().GetMode() == (int)CardManager.CardManagerMode.DECK 
			&& !ISTalkDeck1){
				ISTalkDeck1 = true;
				CardManagerTalkInit((int)TUTORIAL_ID.CARD_DECK);
				// Saves CARD_DECK progress immediately with no callback. TutorialDelegate_card_2
				// saves it again once the talk ends.
				EL_Singleton<PlayersStatus>.GetInstance().SetTutorialProgress(TUTORIAL_ID.CARD_DECK, 0, null, true);
		}
		
		if( !IsLocalTutorialEnable
			&& IsTutorialDeck() 
			&& EL_Singleton<CardManager>.GetInstance().GetMode() == (int)CardManager.CardManagerMode.ADD 
			&& !ISTalkDeck2){
				ISTalkDeck2 = true;
				CardTutorialFingerDestroy();
				// The value passed is the player's current tutorial id, so an id of CARD_POWERUP
				// opens the "card_deck" talk rather than a power-up talk.
				CardManagerTalkInit((int)TUTORIAL_ID.CARD_POWERUP);
		}

		if( !IsLocalTutorialEnable
			&& IsTutorialPowerUp() 
			&& EL_Singleton<CardManager>.GetInstance().GetMode() == (int)CardManager.CardManagerMode.MIX
			&& !ISpowerup1){
				ISpowerup1 = true;
				CardManagerTalkInit((int)TUTORIAL_ID.CARD_SALE);
		}
		
		if( !IsLocalTutorialEnable
			&& IsTutorialSell() 
			&& EL_Singleton<CardManager>.GetInstance().GetMode() == (int)CardManager.CardManagerMode.DECK 
			&& !ISSell1){
				ISSell1 = true;
				// Passes a CardManagerMode value through the same int parameter that the other
				// branches use for TUTORIAL_ID values. The branches in CardManagerTalkInit stay
				// distinct only while those int values differ.
				CardManagerTalkInit((int)(CardManager.CardManagerMode.SALE_0));
		}

		// Thresholds on the raw tutorial id: an id of 25 to 31 opens EVOL_1 and an id of 32 or
		// more opens EVOL_2. In both cases the evolution status must still be 0.
		if( !IsLocalTutorialEnable
			&& getTutorialStatus() > 24 
			&& EL_Singleton<PlayersStatus>.GetInstance().GetCardTutorialStatus_Evol() == 0
			&& EL_Singleton<CardManager>.GetInstance().GetMode() == (int)CardManager.CardManagerMode.EVOL 
			&& !ISTalkEvol){
				if( getTutorialStatus() >= 32 ){
					CardManagerTalkInit((int)CardManager.CardManagerMode.EVOL_2);
					ISTalkEvol = true;
				}else{
					CardManagerTalkInit((int)CardManager.CardManagerMode.EVOL_1);
					ISTalkEvol = true;
				}
		}
	}

	/* TUTORIAL DECK */
	public bool IsTutorialDeck(){
		// True only while the player's tutorial id equals CARD_POWERUP.
		if( getTutorialStatus() == (int)TUTORIAL_ID.CARD_POWERUP ){
			return true;
		}else{
			return false;
		}
	}

	/* TUTORIAL POWERUP */
	public bool IsTutorialPowerUp(){
		if( getTutorialStatus() == (int)TUTORIAL_ID.CARD_SALE ){
			return true;
		}else{
			return false;
		}
	}

	/* TUTORIAL SELL */
	public bool IsTutorialSell(){
		if( getTutorialStatus() == (int)TUTORIAL_ID.BATTLE_08 ){
			return true;
		}else{
			return false;
		}
	}

	void TalkManager_set(){
		// Loads the talk prefab, parents it under this object and places it at local z -410.
		GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/Talk/Talk"));
        obj.transform.parent = gameObject.transform;
        obj.transform.localPosition = new Vector3(0f, 0.0f, -410.0f);
	}

	/* TUTORIAL Talk Start */
    void CardManagerTalkInit(int param){
    	// Locks out further talks before any branch runs. Each branch's delegate is responsible
    	// for clearing the lock.
    	IsLocalTutorialEnable = true;
    	TalkManager_set();
		/* CARD DECK 1 */
		if( param == (int)TUTORIAL_ID.CARD_DECK )
		{
			EL_Singleton<TalkManager>.GetInstance().Open("card_2", gameObject, TutorialDelegate_card_2);
		}
		
		/* CARD DECK 2 */
		if( param == (int)TUTORIAL_ID.CARD_POWERUP )
		{
			CardTutorialFingerDestroy();
            EL_Singleton<TalkManager>.GetInstance().Open("card_deck", gameObject, TutorialDelegate_card_deck);
		}
		
		/* CARD MIXX 1 */
		if( param == (int)TUTORIAL_ID.CARD_SALE )
		{
			// The power-up talks alternate: each delegate sets an odd step (1, 3, 5), and
			// CardManagerTalkSubs turns that odd step into the next even one while opening the
			// next talk.
			setCardTutorialMode((int)CardTutorialMode.POWERUP_0);
			CardTutorialFingerDestroy();
            EL_Singleton<TalkManager>.GetInstance().Open("card_powerup_1", gameObject, TutorialDelegate_card_powerup_1);
		}
		/* CARD SALE */
		if( param == (int)CardManager.CardManagerMode.SALE_0 )
		{
			// Marks the pending scene change before the talk opens, because
			// TutorialDelegate_card_sale ends by switching to the world scene.
			m_isChangeScene = true;
			setCardTutorialMode((int)CardTutorialMode.SELL_0);
			CardTutorialFingerDestroy();
            EL_Singleton<TalkManager>.GetInstance().Open("card_sale", gameObject, TutorialDelegate_card_sale);
		}
		/* EVOLUTION 1 */
		if( param == (int)CardManager.CardManagerMode.EVOL_1 )
		{
            EL_Singleton<TalkManager>.GetInstance().Open("card_evol_1", gameObject, TutorialDelegate_evol_1);
			return;
		}
		/* EVOLUTION 2 */
		if( param == (int)CardManager.CardManagerMode.EVOL_2 )
		{
            EL_Singleton<TalkManager>.GetInstance().Open("card_evol_2", gameObject, TutorialDelegate_evol_2);
			return;
		}
		return;
    }

	/* TUTORIAL Talk Sub Start */
	public void CardManagerTalkSubs(int param){
		// Advances POWERUP_1 to 2 and POWERUP_3 to 4, each opening the next talk. POWERUP_5 opens
		// the last talk without changing the step. IsLocalTutorialEnable is not touched here, so
		// it stays true from the first power-up talk until TutorialDelegate_card_powerup_4.
		if( param == (int)CardTutorialMode.POWERUP_1 ){
			setCardTutorialMode((int)CardTutorialMode.POWERUP_2);
			CardTutorialFingerDestroy();
			TalkManager_set();
            EL_Singleton<TalkManager>.GetInstance().Open("card_powerup_2", gameObject, TutorialDelegate_card_powerup_2);
			return;
		}
		if( param == (int)CardTutorialMode.POWERUP_3 ){
			setCardTutorialMode((int)CardTutorialMode.POWERUP_4);
			CardTutorialFingerDestroy();
			TalkManager_set();
            EL_Singleton<TalkManager>.GetInstance().Open("card_powerup_3", gameObject, TutorialDelegate_card_powerup_3);
		}
		if( param == (int)CardTutorialMode.POWERUP_5 ){
			// The step stays POWERUP_5 while this talk is open. TutrialState will therefore
			// recreate the finger on the next frame in MIX mode, after this call destroys it.
			CardTutorialFingerDestroy();
			TalkManager_set();
            EL_Singleton<TalkManager>.GetInstance().Open("card_powerup_4", gameObject, TutorialDelegate_card_powerup_4);
		}
	}

	public int getTutorialStatus(){
		int tutorial_id = 0;
		// Every stage check compares against this int form of the player's tutorial id.
		tutorial_id = (int)EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId();
		return tutorial_id;
	}

	void TutorialDelegate_card_2(){
    	// The local step, the lock release and the deck status change all wait inside the save
    	// callback, so no new talk can start until the save reports back.
    	m_isNetworkTutorialUpdate = true;
		EL_Singleton<PlayersStatus>.GetInstance().SetTutorialProgress( TUTORIAL_ID.CARD_DECK, 0, () => {
    		m_isNetworkTutorialUpdate = false;
			setCardTutorialMode((int)CardTutorialMode.DECK_0);
			IsLocalTutorialEnable = false;
			EL_Singleton<PlayersStatus>.GetInstance().SetCardTutorialStatus_Deck(1);
		}, true);
	}

	void TutorialDelegate_card_deck(){
		// Same pattern as TutorialDelegate_card_2, saving CARD_POWERUP and setting step DECK_1 and
		// the power-up status.
		m_isNetworkTutorialUpdate = true;
		EL_Singleton<PlayersStatus>.GetInstance().SetTutorialProgress( TUTORIAL_ID.CARD_POWERUP, 0, () => {
    		m_isNetworkTutorialUpdate = false;
			setCardTutorialMode((int)CardTutorialMode.DECK_1);
			IsLocalTutorialEnable = false;
			EL_Singleton<PlayersStatus>.GetInstance().SetCardTutorialStatus_PowerUp(1);
		}, true);
	}

	void TutorialDelegate_card_sale(){
		// Saves FRIEND_OPEN progress, then changes to the world scene only inside the callback,
		// after the save completes.
		m_isNetworkTutorialUpdate = true;
		EL_Singleton<PlayersStatus>.GetInstance().SetTutorialProgress( TUTORIAL_ID.FRIEND_OPEN, 0, () => {
    		m_isNetworkTutorialUpdate = false;
			setCardTutorialMode((int)CardTutorialMode.SELL_1);
			IsLocalTutorialEnable = false;
			EL_Singleton<GameManager>.GetInstance().ChangeScene( GameManager.SceneState.WORLD );
		}, true);
	}

	void TutorialDelegate_card_powerup_1(){
		// Only sets step POWERUP_1. The next talk waits for a CardManagerTalkSubs(POWERUP_1) call.
		setCardTutorialMode((int)CardTutorialMode.POWERUP_1);
	}

	void TutorialDelegate_card_powerup_2(){
		CardTutorialFingerDestroy();
		setCardTutorialMode((int)CardTutorialMode.POWERUP_3);
	}

	void TutorialDelegate_card_powerup_3(){
		CardTutorialFingerDestroy();
		setCardTutorialMode((int)CardTutorialMode.POWERUP_5);
	}

	/// <summary>
	/// Final power-up step. Unlike the deck delegates, it saves CARD_SALE progress without a
	/// callback and releases the lock immediately.
	/// </summary>
	void TutorialDelegate_card_powerup_4(){
		CardTutorialFingerDestroy();
		setCardTutorialMode((int)CardTutorialMode.POWERUP_F);
		EL_Singleton<PlayersStatus>.GetInstance().SetTutorialProgress( TUTORIAL_ID.CARD_SALE, 0, null, true );
		IsLocalTutorialEnable = false;
	}

	public int getCardTutorialMode(){
		return CARD_TUTORIAL_MODE;
	}

	public void setCardTutorialMode(int in_mode){
		CARD_TUTORIAL_MODE = in_mode;
	}

	void TutorialDelegate_evol_1(){
		// Setting the evolution status to 1 makes TutorialStartCheck's evolution condition, which
		// needs status 0, fail from now on.
		IsLocalTutorialEnable = false;
		EL_Singleton<PlayersStatus>.GetInstance().SetCardTutorialStatus_Evol(1);
	}

	void TutorialDelegate_evol_2(){
		IsLocalTutorialEnable = false;
		EL_Singleton<PlayersStatus>.GetInstance().SetCardTutorialStatus_Evol(1);
	}

	public void CardTutorialFingerInit( UnityEngine.Vector3 in_pos1,  UnityEngine.Vector3 in_pos2 ){
		// Removes any previous finger first so that only one exists. The two points are stored for
		// fingerTweenHandle and resetFingerMove.
		GameObject.Destroy(finger);
		finger = (GameObject)Instantiate(Resources.Load("Prefabs/Tutorial/Finger"));
        finger.transform.parent = gameObject.transform;
        finger.transform.position = in_pos1;
		IstutorialFingerEnable = true;
		pos1dump = in_pos1;
		pos2dump = in_pos2;
		// A 0.9 s linear move whose completion calls fingerTweenHandle on this object, which
		// restarts it. With equal points, as TutrialState passes, the finger stays still while the
		// loop keeps running.
		iTween.MoveTo(finger.gameObject,iTween.Hash("position",in_pos2,"time",0.9f,"easeType",iTween.EaseType.linear,"oncomplete","fingerTweenHandle","oncompletetarget",gameObject));
	}

	public void setActiveFinger(bool isDisp){
		// Requires a finger created by CardTutorialFingerInit and not yet destroyed.
		finger.SetActive(isDisp);
	}

	public void resetFingerMove(){
		CardTutorialFingerInit(pos1dump, pos2dump);
	}

	public void setFingerPosition(UnityEngine.Vector3 _pos1){
		// Changes only the start point. It takes effect when the loop next restarts.
		pos1dump = _pos1;
	}

	void fingerTweenHandle(){
		// Jumps back to the start and tweens again, looping until the finger is destroyed.
		finger.transform.position = pos1dump;
		iTween.MoveTo(finger,iTween.Hash("position",pos2dump,"time",0.9f,"easeType",iTween.EaseType.linear,"oncomplete","fingerTweenHandle","oncompletetarget",gameObject));
	}

	public bool getIsFingerEnable(){
		return IstutorialFingerEnable;
	}

	public void CardTutorialFingerDestroy(){
		Debug.Log("CardTutorialFingerDestroy");
		// Clearing the flag lets the POWERUP_5 branch of TutrialState rebuild the finger.
		IstutorialFingerEnable = false;
		GameObject.Destroy(finger);
	}

	void TutrialState(){
		// Acts only while the tutorial id is CARD_SALE and the card manager is in MIX mode. Steps
		// 2 and 4 destroy the finger on every such frame. Step 5 keeps a finger on the submit
		// button at z -360 and writes sell status 1 each frame, and POWERUP_F also writes sell
		// status 1.
		if( getTutorialStatus() == (int)TUTORIAL_ID.CARD_SALE ){
			if( getCardTutorialMode() == (int)CardTutorialMode.POWERUP_1 
				&& EL_Singleton<CardManager>.GetInstance().GetMode() == (int)CardManager.CardManagerMode.MIX ){
					Debug.Log("POWERUP_1");
			}
			else if( getCardTutorialMode() == (int)CardTutorialMode.POWERUP_2 
				&& EL_Singleton<CardManager>.GetInstance().GetMode() == (int)CardManager.CardManagerMode.MIX ){
					Debug.Log("POWERUP_2");
					CardTutorialFingerDestroy();
			}
			else if( getCardTutorialMode() == (int)CardTutorialMode.POWERUP_3 
				&& EL_Singleton<CardManager>.GetInstance().GetMode() == (int)CardManager.CardManagerMode.MIX ){
					Debug.Log("POWERUP_3");
			}
			else if( getCardTutorialMode() == (int)CardTutorialMode.POWERUP_4 
				&& EL_Singleton<CardManager>.GetInstance().GetMode() == (int)CardManager.CardManagerMode.MIX ){
					Debug.Log("POWERUP_4");
					CardTutorialFingerDestroy();
			}
			else if( getCardTutorialMode() == (int)CardTutorialMode.POWERUP_5 
				&& EL_Singleton<CardManager>.GetInstance().GetMode() == (int)CardManager.CardManagerMode.MIX ){
					Debug.Log("POWERUP_5");
					if( !getIsFingerEnable() ){
						UnityEngine.Vector3 setPos = new UnityEngine.Vector3(EL_Singleton<CardManager>.GetInstance().getSubmitButtonPos().x, 
																	EL_Singleton<CardManager>.GetInstance().getSubmitButtonPos().y, 
																	-360);
						CardTutorialFingerInit(setPos, setPos);
					}
					EL_Singleton<PlayersStatus>.GetInstance().SetCardTutorialStatus_Sell(1);
			}
			else if( getCardTutorialMode() == (int)CardTutorialMode.POWERUP_F 
				&& EL_Singleton<CardManager>.GetInstance().GetMode() == (int)CardManager.CardManagerMode.MIX ){
					EL_Singleton<PlayersStatus>.GetInstance().SetCardTutorialStatus_Sell(1);
					Debug.Log("POWERUP_F");
			}
			else{
				return;
			}
		}else{
			return;
		}
	}

	/* Dialog - Deck */
	public void TutoriarDialog_Deck(){
		// The variable named ok holds the dialog title.
		string ok = GameString.GetString("TUTO_CARD_DIALOG_DECK_TITLE");
		string body = GameString.GetString("TUTO_CARD_DIALOG_DECK_BODY");

        // Instantiates the dialog prefab, then configures it through the DialogManager singleton:
        // an OK button, auto-destroy, and a close handler. The deck status is written as 1.
        GameObject.Instantiate(Resources.Load("Prefabs/System/Dialog"));
		EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogButtons.OK, ok, body);
        EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate( (result) =>{
			onConfirmCompleteDelegate_DeckOK(result);
		});
        EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
		EL_Singleton<PlayersStatus>.GetInstance().SetCardTutorialStatus_Deck(1);
	}

	void onConfirmCompleteDelegate_DeckOK(int result){
	}

	/* Dialog - PowerUp */
	public void TutoriarDialog_PowerUp(){
		string ok = GameString.GetString("TUTO_CARD_DIALOG_POWERUP_TITLE");
		string body = GameString.GetString("TUTO_CARD_DIALOG_POWERUP_BODY");

        GameObject.Instantiate(Resources.Load("Prefabs/System/Dialog"));
		EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogButtons.OK, ok, body);
        EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate( (result) =>{
			onConfirmCompleteDelegate_PowerUpOK(result);
		});
        EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
		EL_Singleton<PlayersStatus>.GetInstance().SetCardTutorialStatus_PowerUp(1);
	}

	void onConfirmCompleteDelegate_PowerUpOK(int result){
	}

	/* Dialog - Sell */
	public void TutoriarDialog_Sell(){
		string ok = GameString.GetString("TUTO_CARD_DIALOG_SELL_TITLE");
		string body = GameString.GetString("TUTO_CARD_DIALOG_SELL_BODY");

        GameObject.Instantiate(Resources.Load("Prefabs/System/Dialog"));
		EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogButtons.OK, ok, body);
        EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate( (result) =>{
			onConfirmCompleteDelegate_SellOK(result);
		});
        EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
		EL_Singleton<PlayersStatus>.GetInstance().SetCardTutorialStatus_Sell(1);
	}

	void onConfirmCompleteDelegate_SellOK(int result){
		// The only non-empty close handler. It writes the sell status again when the dialog
		// closes.
		EL_Singleton<PlayersStatus>.GetInstance().SetCardTutorialStatus_Sell(1);
	}

	public void TutorialDialogInit(){
		// The simple tutorial path. In ADD, MIX or LIST mode, a dialog is shown only while its
		// status is 0, and the status is set to 1 before showing, so a second call does not show
		// it again.
		Debug.Log( "TutorialDialogInit : " + EL_Singleton<PlayersStatus>.GetInstance().IsSimpleCardTutorial );
		if( EL_Singleton<PlayersStatus>.GetInstance().IsSimpleCardTutorial ){
			if( EL_Singleton<CardManager>.GetInstance().GetMode() == (int)CardManager.CardManagerMode.ADD 
				&& EL_Singleton<PlayersStatus>.GetInstance().GetCardTutorialStatus_Deck() == 0 ){
					EL_Singleton<PlayersStatus>.GetInstance().SetCardTutorialStatus_Deck(1);
					TutoriarDialog_Deck();
			}
			if( EL_Singleton<CardManager>.GetInstance().GetMode() == (int)CardManager.CardManagerMode.MIX 
				&& EL_Singleton<PlayersStatus>.GetInstance().GetCardTutorialStatus_PowerUp() == 0 ){
					EL_Singleton<PlayersStatus>.GetInstance().SetCardTutorialStatus_PowerUp(1);
					TutoriarDialog_PowerUp();
			}
			if( EL_Singleton<CardManager>.GetInstance().GetMode() == (int)CardManager.CardManagerMode.LIST 
				&& EL_Singleton<PlayersStatus>.GetInstance().GetCardTutorialStatus_Sell() == 0 ){
					EL_Singleton<PlayersStatus>.GetInstance().SetCardTutorialStatus_Sell(1);
					TutoriarDialog_Sell();
			}
		}
	}
}
