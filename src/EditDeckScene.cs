/*
 * Entry and exit point for the deck editing screen, plus the request that saves a deck. Enter
 * loads card info and middle deck images before it builds the window and removes the top menu and
 * category window. RequestUpdateDeck keeps its arguments in fields so that a retry after a network
 * error sends the same data. On success the local multi-deck data is rebuilt from the server's
 * reply, textures are reloaded and released, and then the caller's callback runs.
 */
using UnityEngine;
using System.Linq;
using static Consts;

public class EditDeckScene : EL_Singleton<EditDeckScene>
{
  private System.Action m_onExit;
  private EditDeckWindow m_window;

  private EditCardManager Manager
  {
    get{return EL_Singleton<EditCardManager>.GetInstance();}
  }

  protected override void Initialize(){}

  public void Refresh()
  {
    m_window.Refresh();
  }

	public void Enter(System.Action onExit = null)
  {
    // Kept until Exit, which calls it once and clears it.
    m_onExit = onExit;
    Manager.RequestCardInfo(() =>
      {
        Manager.RequestDeckImageMiddle(() => 
          {
            // The window is built only after both requests finish, then the old screens are
            // removed and the master fader fades in.
            SetupWindow();
            GameManager.GetInstance().DestroyTopMenu();
            Manager.DestoryCategoryWindow();
            FaderManager.GetInstance().FadeIn_Master();
          });
      });
  }

  private void SetupWindow()
  {
    m_window = ((GameObject)Instantiate(Resources.Load("Prefabs/EditCard/Deck/EditDeckWindow"))).GetComponent<EditDeckWindow>();
    m_window.transform.parent = Manager.transform;
    m_window.transform.localPosition = new Vector3(0, 0, -100);
    m_window.Initialize(this, Exit);
  }

	public void Exit ()
  {
    Destroy (m_window.gameObject);
    EL_Singleton<EditCardManager>.GetInstance().ReleaseMiddleCardTextureAll();
    m_window = null;

    if (m_onExit != null)
    {
      m_onExit();
      m_onExit = null;
    }
  }

  public bool IsSettableAsNew (int cost)
  {
    if (m_window == null)
    {
    	// With no deck window open, any cost is accepted.
    	return true;
    }
  
    return m_window.IsSettableAsNew(cost);
  }

  /// <summary>
  /// These three fields hold the pending update so NetworkRequestUpdateDeck can be called again
  /// unchanged after an error.
  /// </summary>
  private System.Action m_onCompleteRequestUpdateDeck;
  
  private int m_deckNoTemp;
  
  private int[] m_deckIdArrayTemp;

	public void RequestUpdateDeck(int deckNo, EditCardInfo[] infos, System.Action onComplete)
  {
    m_onCompleteRequestUpdateDeck = onComplete;
    m_deckNoTemp = deckNo;
    m_deckIdArrayTemp = infos.Select(i => i.id).ToArray();

    NetworkRequestUpdateDeck();
  }
  
  private void NetworkRequestUpdateDeck ()
  {
    // The server's deck number is one-based, so zero-based deck 0 is sent as 1.
    NetworkRequestManager.GetInstance().requestUserDeckChange(m_deckIdArrayTemp, m_deckNoTemp + 1, OnFinishUpdateDeck, OnFinishUpdateDeckError);
  }
  
  private void OnFinishUpdateDeck (int result, int[][] decks, int mainDeckNo)
  {
    if (result < 0)
    {
      // A negative result is an error and goes to the same retry dialog as a transport error.
      ShowFatalDialog(result, NetworkRequestUpdateDeck);
      return;
    }

    System.Collections.Generic.List<int> _cardIDs = new System.Collections.Generic.List<int>();
    System.Collections.Generic.List<UserDeckData[]> _deckDatas = new System.Collections.Generic.List<UserDeckData[]>();

    // Every returned deck is rebuilt from locally known card info by instance id, so each id is
    // expected to be found by SearchCardInfo.
    foreach (int[] deck in decks)
    {
      System.Collections.Generic.List<UserDeckData> datas = new System.Collections.Generic.List<UserDeckData>();

      foreach (int id in deck)
      {
        EditCardInfo info = EL_Singleton<EditCardManager>.GetInstance().SearchCardInfo(id);
        datas.Add(info.DeckData);
        _cardIDs.Add(info.cardID);
      }

      _deckDatas.Add(datas.ToArray());
    }

    GameManager.GetInstance().SetUserMultiDeckData(_deckDatas.ToArray());
    // The main deck number comes back one-based and is stored zero-based.
    GameManager.GetInstance().SetMainDeckNo(mainDeckNo - 1);
    EL_Singleton<EditCardManager>.GetInstance().ReleaseMiddleCardTexture();

    GameManager.GetInstance().LoadUserDeckSmallTexturesOfLeaderCards(() =>
      {
        // Once leader textures are loaded, deck order is refreshed, extra textures are released
        // and unused assets unloaded before the caller resumes.
        EL_Singleton<EditCardManager>.GetInstance().RefreshDeckOrder();
        EL_Singleton<EditCardManager>.GetInstance().ReleaseMiddleCardTexture();
        GameManager.GetInstance().ReleaseUserDeckSmallTextureExceptLeaderCard();
        Resources.UnloadUnusedAssets();

        m_onCompleteRequestUpdateDeck();
      });
  }
  
  private void OnFinishUpdateDeckError (int result)
  {
    ShowFatalDialog(result, NetworkRequestUpdateDeck);
  }
  
  private void ShowFatalDialog (int result, System.Action onCancel)
  {
    DialogManager.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, result, (_result) =>
    {
      // A result of 0 leaves for the fatal scene, and any other answer retries through onCancel.
      if (_result == 0)
      {
        GameManager.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
      }
      else
      {
        onCancel();
      }
    });
  }
}
