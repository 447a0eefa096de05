/*
 * Runs the card-editing tutorial. Each public Try/Talk method first checks the player's tutorial
 * stage in PlayersStatus, then plays a talk script and, where needed, moves the stage forward with
 * SetTutorialProgress before calling the caller's callback. The stages used here go CARD_2,
 * CARD_DECK, CARD_POWERUP, CARD_SALE, FRIEND_OPEN. The mix talks also step through an in-memory
 * MixStep counter, so they must be called in the order base, material, execute, done. Separate
 * one-shot OK dialogs and a single shared finger pointer round out the guidance.
 */
using UnityEngine;
using static Consts;

public class EditCardTutorialManager : EL_Singleton<EditCardTutorialManager>
{
		/// <summary>
		/// Position within the mix talks; each mix talk bumps it by one after its script ends,
		/// which is what unlocks the next talk.
		/// </summary>
		private MixStep m_mixStep;

		/// <summary>
		/// The one finger pointer instance; FingerPoint reuses it and DestroyFingerPoint clears it,
		/// so no more than one is created through these methods.
		/// </summary>
		private GameObject m_pointer;
    
    protected override void Initialize ()
    {

	  }

		/// <summary>
		/// Read from PlayersStatus on every access, so a stage change made by SetTutorialProgress
		/// is seen at the next check.
		/// </summary>
		private TUTORIAL_ID TutorialID{
    	get{
        	return PlayersStatus.GetInstance().TutorialId;
      }
    }
	
		/// <summary>
		/// The Talk prefab is parented here at z -410, in front of the screen, and TalkManager runs
		/// the named script, calling onFinish when it ends.
		/// </summary>
		private void Talk(string scriptName, System.Action onFinish)
    {
        GameObject talk = (GameObject)Instantiate(Resources.Load("Prefabs/Talk/Talk"));
        talk.transform.parent = transform;
        talk.transform.localPosition = new Vector3(0f, 0f, -410f);

        TalkManager.GetInstance().Open(scriptName, gameObject, () => onFinish(), true);
    }
    
    ///////////////////////////////////////////////////////////
    // Category
    ///////////////////////////////////////////////////////////
    
    public void TryTalkIntro (System.Action onSuccess)
    {
        // In any other stage the method returns without calling onSuccess, so the caller gets no
        // callback.
        if (TutorialID != TUTORIAL_ID.CARD_2 && TutorialID != TUTORIAL_ID.CARD_DECK)
        {
            return;
        }
    
        // A Deck flag of 1 means this intro was already played, so the script is skipped and the
        // caller continues at once.
        if (PlayersStatus.GetInstance().GetCardTutorialStatus_Deck() == 1)
        {
            onSuccess();
            return;
        }
        
        Talk("card_2", () =>
        {
            // The stage moves to CARD_DECK first; the Deck flag is set and onSuccess runs only
            // inside that call's completion callback.
            PlayersStatus.GetInstance().SetTutorialProgress(TUTORIAL_ID.CARD_DECK, 0, () =>
            {
                PlayersStatus.GetInstance().SetCardTutorialStatus_Deck(1);
                onSuccess();
            }, true);
        });
    }
    
    public void TryTalkAboutDeck (System.Action onSuccess)
    {
        if (TutorialID != TUTORIAL_ID.CARD_DECK)
        {
            return;
        }
        
        // This talk marks itself done through the PowerUp flag it sets below, so a value of 1
        // skips straight to onSuccess.
        if (PlayersStatus.GetInstance().GetCardTutorialStatus_PowerUp() == 1)
        {
            onSuccess();
            return;
        }
        
        Talk("card_deck", () =>
        {
            PlayersStatus.GetInstance().SetTutorialProgress(TUTORIAL_ID.CARD_POWERUP, 0, () =>
            {
                PlayersStatus.GetInstance().SetCardTutorialStatus_PowerUp(1);
                onSuccess();
            }, true);
        });
    }
    
    ///////////////////////////////////////////////////////////
    // Mix
    ///////////////////////////////////////////////////////////
    
    public bool IsTutorialMix ()
    {
        return TutorialID == TUTORIAL_ID.CARD_POWERUP;
    }
    
    public void TryTalkAboutMix (System.Action onSuccess)
    {
        if (TutorialID != TUTORIAL_ID.CARD_POWERUP)
        {
            return;
        }

        // No script is played at this stage; the call only confirms the stage and lets the caller
        // go on.
        onSuccess();
    }
    
    public void TalkMixSelectBase (System.Action onFinish)
    {
        // Reset on every call, so the step check below always passes and calling this restarts the
        // mix sequence.
        m_mixStep = MixStep.SELECT_BASE;
    
        if (TutorialID != TUTORIAL_ID.CARD_POWERUP || m_mixStep != MixStep.SELECT_BASE)
        {
            return;
        }
        
        EditCardTutorialManager.GetInstance().DestroyFingerPoint();

        Talk("card_powerup_1", () =>
        {
            // Moves to SELECT_MATERIAL, which TalkMixSelectMaterial requires.
            m_mixStep += 1;
            
            onFinish();
        });
    }
    
    public void TalkMixSelectMaterial (System.Action onFinish)
    {
        if (TutorialID != TUTORIAL_ID.CARD_POWERUP || m_mixStep != MixStep.SELECT_MATERIAL)
        {
            return;
        }
        
        EditCardTutorialManager.GetInstance().DestroyFingerPoint();
        
        Talk("card_powerup_2", () =>
        {
            // Moves to EXECUTE, which TalkMixExecute requires.
            m_mixStep += 1;
            
            onFinish();
        });
    }
    
    public void TalkMixExecute (System.Action onFinish)
    {
        if (TutorialID != TUTORIAL_ID.CARD_POWERUP || m_mixStep != MixStep.EXECUTE)
        {
            return;
        }
        
        EditCardTutorialManager.GetInstance().DestroyFingerPoint();
        
        Talk("card_powerup_3", () =>
        {
            // Moves to DONE, which TalkMixDone requires along with the CARD_SALE stage.
            m_mixStep += 1;
            
            onFinish();
        });
    }
    
    public void TalkMixDone (System.Action onFinish)
    {
        // Needs both the DONE step and the CARD_SALE stage, which TryRequestDoneMixTutorialStep
        // sets after the mix is carried out.
        if (TutorialID != TUTORIAL_ID.CARD_SALE || m_mixStep != MixStep.DONE)
        {
            return;
        }
        
        EditCardTutorialManager.GetInstance().DestroyFingerPoint();
        
        Talk("card_powerup_4", () =>
        {
            m_mixStep += 1;
            
            onFinish();
        });
    }

    public void TryRequestDoneMixTutorialStep(System.Action onFinish)
    {
        // Outside CARD_POWERUP the callback runs at once; inside it the stage moves to CARD_SALE
        // first and onFinish waits for that call.
        if (PlayersStatus.GetInstance().TutorialId != TUTORIAL_ID.CARD_POWERUP)
            onFinish();
        else
        {
            PlayersStatus.GetInstance().SetTutorialProgress(TUTORIAL_ID.CARD_SALE, 0, () =>
            {
                onFinish();
            }, true);
        }
    }
    
    ///////////////////////////////////////////////////////////
    // Sell
    ///////////////////////////////////////////////////////////
    
    public void TryTalkAboutSell (System.Action onSuccess)
    {
        if (TutorialID != TUTORIAL_ID.CARD_SALE)
        {
            return;
        }
        
        Talk("card_sale", () =>
        {
            // No flag is stored for this talk; moving the stage to FRIEND_OPEN is what stops it
            // from playing again, since the check above needs CARD_SALE.
            PlayersStatus.GetInstance().SetTutorialProgress(TUTORIAL_ID.FRIEND_OPEN, 0, () =>
            {
                onSuccess();
            }, true);
        });
    }
    
    ///////////////////////////////////////////////////////////
    // Evol
    ///////////////////////////////////////////////////////////
    
    public void TryTalkAboutEvol (System.Action onSuccess)
    {
        // Unlike the stage-based talks, this one depends only on the Evol flag, and once it is 1
        // the method returns without calling onSuccess.
        if (PlayersStatus.GetInstance().GetCardTutorialStatus_Evol() == 1)
        {
            return;
        }
        
        string scriptName = "card_evol_1";
        
        // Relies on the enum order: any stage at or past CARD_2 (the first visit of the card main
        // screen) gets the second script.
        if (TutorialID >= TUTORIAL_ID.CARD_2)
        {
            scriptName = "card_evol_2";
        }

        Talk(scriptName, () =>
        {
            PlayersStatus.GetInstance().SetCardTutorialStatus_Evol(1);
            onSuccess();
        });
    }
    
    
    
		/// <summary>
		/// Shows the deck OK dialog once: while the Deck flag is not 1 the dialog opens, and
		/// closing it sets the flag whatever the result.
		/// </summary>
		public void TrySimpleDeckTutorialDialog ()
    {
        if (PlayersStatus.GetInstance().GetCardTutorialStatus_Deck() == 1)
        {
            return;
        }
    
        string title = GameString.GetString("TUTO_CARD_DIALOG_DECK_TITLE");
        string body = GameString.GetString("TUTO_CARD_DIALOG_DECK_BODY");

        GameObject gameobj = Instantiate(Resources.Load ("Prefabs/System/Dialog")) as GameObject;
        DialogManager.GetInstance().SetDialogInfo((int)DialogManager.TYPE_OK, title, body);
        DialogManager.GetInstance().SetOnCloseCompleteDelegate(
            (result) => { OnFinishSimpleDeck(result); });
        DialogManager.GetInstance().SetAutoDestroy(true);	
    }
    
    private void OnFinishSimpleDeck(int result)
    {
        PlayersStatus.GetInstance().SetCardTutorialStatus_Deck(1);
    }
    
    
    /// <summary>
    /// Same one-shot pattern as the deck dialog, guarded and completed by the PowerUp flag.
    /// </summary>
    public void TrySimpleMixTutorialDialog ()
    {
        if(PlayersStatus.GetInstance().GetCardTutorialStatus_PowerUp() == 1){
            return;
        }
        
        string title = GameString.GetString("TUTO_CARD_DIALOG_POWERUP_TITLE");
        string body = GameString.GetString("TUTO_CARD_DIALOG_POWERUP_BODY");

        GameObject gameobj = Instantiate(Resources.Load ("Prefabs/System/Dialog")) as GameObject;
        DialogManager.GetInstance().SetDialogInfo((int)DialogManager.TYPE_OK, title, body);
        DialogManager.GetInstance().SetOnCloseCompleteDelegate(
            (result) => { OnFinishSimpleMix(result); });
        DialogManager.GetInstance().SetAutoDestroy(true);	
    }
    
    private void OnFinishSimpleMix(int result)
    {
        PlayersStatus.GetInstance().SetCardTutorialStatus_PowerUp(1);
    }
    
    
    /// <summary>
    /// Same one-shot pattern, guarded and completed by the Sell flag.
    /// </summary>
    public void TrySimpleSellTutorialDialog ()
    {
        if (PlayersStatus.GetInstance().GetCardTutorialStatus_Sell() == 1)
        {
            return;
        }
        
        string title = GameString.GetString("TUTO_CARD_DIALOG_SELL_TITLE");
        string body = GameString.GetString("TUTO_CARD_DIALOG_SELL_BODY");

        GameObject gameobj = Instantiate(Resources.Load ("Prefabs/System/Dialog")) as GameObject;
        DialogManager.GetInstance().SetDialogInfo((int)DialogManager.TYPE_OK, title, body);
        DialogManager.GetInstance().SetOnCloseCompleteDelegate(
            (result) => { OnFinishSimpleSell(result); });
        DialogManager.GetInstance().SetAutoDestroy(true);	
    }
    
    private void OnFinishSimpleSell(int result)
    {
        PlayersStatus.GetInstance().SetCardTutorialStatus_Sell(1);
    }

	public void DestroyFingerPoint ()
    {
        if (m_pointer == null)
        {
            return;
        }

        Destroy (m_pointer);
        // Cleared so that the next FingerPoint call builds a new pointer.
        m_pointer = null;
    }

		public void FingerPoint (Transform target, Vector3 relative)
    {
        // An existing pointer is only reparented and moved, keeping a single finger on screen.
        if (m_pointer != null)
        {
            m_pointer.transform.parent        = target;
            m_pointer.transform.localPosition = relative;

            return;
        }

        m_pointer = (GameObject)Instantiate (Resources.Load ("Prefabs/Tutorial/Finger"));
        m_pointer.transform.parent        = target;
        m_pointer.transform.localPosition = relative;
    }

		/// <summary>
		/// The finger starts at frm plus frmRelative in frm's local space, then loops a 0.9-second
		/// linear move to the target's world position plus toRelative, which is a world-space
		/// offset. The end point is fixed when the tween starts.
		/// </summary>
		public void FingerPointToPoint (Transform frm, Vector3 frmRelative, Transform to, Vector3 toRelative)
    {
        FingerPoint (frm, frmRelative);
        
        iTween.MoveTo (m_pointer.gameObject,
            iTween.Hash (
            "position", to.transform.position + toRelative,
            "time",     0.9f,
            "easeType", iTween.EaseType.linear,
            "looptype", iTween.LoopType.loop));
    }




		/// <summary>
		/// The values are sequential, so m_mixStep += 1 walks SELECT_BASE, SELECT_MATERIAL,
		/// EXECUTE, DONE in this order.
		/// </summary>
		private enum MixStep
    {
        SELECT_BASE,
        SELECT_MATERIAL,
        EXECUTE,
        DONE
    }
}
