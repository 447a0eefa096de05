/*
 * Runs the back button in the card list header. Each frame it enables or disables the button from
 * CardManager and CardTutorial state, and at certain tutorial steps places the tutorial finger on
 * it. A press is ignored while touch is locked or the card status view is open. Otherwise
 * CardManager is reinitialised, except in mode 1 with submit status 1, where BackAndDeckChange
 * opens a yes/no dialog whose close callback decides between submitting and reinitialising.
 */
using UnityEngine;

//トレーナーカード一覧表示管理コンポーネントクラス
public class CardListHeader : MonoBehaviour {
    public GameObject BackButton;
    /// <summary>
    /// Cached once in Awake, so BackButton must carry an EX2D_Button or every later use of this
    /// field fails.
    /// </summary>
    private EX2D_Button backButtonEx2dButton;

    private void Awake () {
        backButtonEx2dButton = BackButton.GetComponent<EX2D_Button> ();
    }


    private void Update () {
        
        // The enable state is recomputed every frame; the network and tutorial-deck checks further
        // down run after this and can only force it off.
        if ( EL_Singleton < CardManager>.GetInstance() .getIsCardStatusView() )
        {
            backButtonEx2dButton.ButtonEnable = false;
        }
        else
        {
            backButtonEx2dButton.ButtonEnable = true;
        }

        //チュートリアル関連
        //一覧戻る指をセット
        if(EL_Singleton<CardTutorial>.GetInstance().getCardTutorialMode() == 1001  
            && EL_Singleton<CardManager>.GetInstance().GetMode() == 1 
            && !EL_Singleton<CardTutorial>.GetInstance().getIsFingerEnable()  ){
            // Uses the button's x and y with a fixed z of -360, passed as both positions to
            // CardTutorialFingerInit.
            Vector3 pos = new Vector3(BackButton.transform.position.x, BackButton.transform.position.y, -360);
            EL_Singleton<CardTutorial>.GetInstance().CardTutorialFingerInit(pos,pos);
            // Moving the tutorial mode to 1002 keeps this block from firing again on later frames.
            EL_Singleton<CardTutorial>.GetInstance().setCardTutorialMode(1002);
        }

        if ( EL_Singleton<CardManager>.GetInstance() .GetMode() == 2  ) 
        {
            if(EL_Singleton<CardTutorial>.GetInstance().getCardTutorialMode() == 2006 
                && !EL_Singleton<CardTutorial>.GetInstance().getIsFingerEnable()  ){
                // No mode change here, so only the getIsFingerEnable check stops the finger being
                // re-created every frame at step 2006.
                Vector3 pos = new Vector3(BackButton.transform.position.x, BackButton.transform.position.y, -360);
                EL_Singleton<CardTutorial>.GetInstance().CardTutorialFingerInit(pos,pos);
            }
        }

        if ( EL_Singleton<CardTutorial>.GetInstance().IsNetworkUpdate) {
            backButtonEx2dButton.ButtonEnable = false;
        } else if ( EL_Singleton<CardTutorial>.GetInstance().IsTutorialDeck()) {
            backButtonEx2dButton.ButtonEnable = false;
        }
    }

    //戻るボタン押し
    void OnBackButton (EX2D_Button button) {

        // Either guard returns before the sound and finger removal run.
        if ( EL_Singleton< CardManager>.GetInstance().isTouchLocked() ) {
            return;
        }

        if ( EL_Singleton<CardManager>.GetInstance() .getIsCardStatusView() ) {
            return;
        }

        // When getIsBackOk is false the press has no effect at all.
        if ( EL_Singleton<CardManager>.GetInstance() .getIsBackOk() ){
            EL_Singleton<CardTutorial>.GetInstance().CardTutorialFingerDestroy();
            EL_Singleton<CardManager>.GetInstance().CardManager_SEPlay(2);
            //デッキ編成中でデッキ編成から戻る時は、デッキが編成されているか確認する
            if (EL_Singleton<CardManager>.GetInstance().GetMode() == 1 )
            {

                if(EL_Singleton<CardManager>.GetInstance().getSubmitButtonStatus() == 1) {
                    BackAndDeckChange();
                } else {
                    EL_Singleton<CardManager>.GetInstance().setInitExec(false);
                    // The init flag is cleared before Init, the same pair used in the dialog's
                    // non-confirm path.
                    EL_Singleton<CardManager>.GetInstance().Init();
                }
            } else {
                EL_Singleton<CardManager>.GetInstance().setInitExec(false);
                EL_Singleton<CardManager>.GetInstance().Init();
            }
        }
    }

    public void BackAndDeckChange() {
        string title = GameString.GetString( "CARD_DECKBACK_DIALOG_TITLE" );
        string body = GameString.GetString( "CARD_DECKBACK_DIALOG_BODY" );
        Instantiate( Resources.Load( "Prefabs/System/Dialog" ) );
        EL_Singleton<DialogManager>.GetInstance().SetDialogInfo( DialogManager.TYPE_YESNO ,title ,body);
        EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate( (result)=>onConfirmCompleteDelegate_BackAndDeckChange(result) );
        EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
    }


    private void onConfirmCompleteDelegate_BackAndDeckChange( int result ){
        // Only result 1 submits; any other value takes the reset path.
        if (result == 1) {
            Debug.Log("result 1");
            EL_Singleton<CardManager>.GetInstance().OnSubmitButton(true,1);
            EL_Singleton<CardManager>.GetInstance().SetRendaSafe(1f);
        } else {
            Debug.Log("result else");
            EL_Singleton<CardTutorial>.GetInstance().CardTutorialFingerDestroy();
            //初期化実行OFF
            EL_Singleton<CardManager>.GetInstance().setInitExec(false);
            EL_Singleton<CardManager>.GetInstance().Init();
        }
    }
}
