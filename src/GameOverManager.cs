/*
 * Runs the end-of-battle sequence as a singleton. Init picks a normal or defender path and stores
 * the close callback, and Update then performs one start-up step for that path. The normal path
 * fades an overlay, plays the logo and, after two seconds, asks whether to continue: continuing
 * goes through a server request and revives via QuizManager, while declining shows a tip dialog.
 * The defender path plays one of two prefab animations chosen by SetDefenderType, so that must be
 * called before Update runs. Close fires the stored callback, stops the music and destroys this
 * object.
 */
using System;
using UnityEngine;

public class GameOverManager : EL_Singleton<GameOverManager> {
  public enum RESULT {
    GAME_OVER,
    CONTINUE
  }

  public delegate void OnCloseCompleteDelegate(RESULT _result);
  public enum DEF_RESULT {
    TIME_UP,
    GAME_OVER,
  };
  /// <summary>
  /// Number of tip entries that OpenTipsWindow cycles through; the saved counter wraps at this
  /// value.
  /// </summary>
  private const int CONTINUE_TIPS_MAX_NUM = 5;
  /// <summary>
  /// Result code from the crystal request that sends the player to the shop dialog instead of the
  /// network error dialog.
  /// </summary>
  public const int ERROR_SHORTAGE_CRYSTAL = -1;
  private enum STATE
  {
    INIT,
    EXEC,
    INIT_DEFENDER,
    EXEC_DEFENDER
  }

  [SerializeField]
  private exSprite fader;
  [SerializeField]
  private GameObject logo;
  /// <summary>
  /// Update acts only on INIT and INIT_DEFENDER, moving each to its EXEC state so the start-up runs
  /// once; the EXEC states do nothing.
  /// </summary>
  private STATE state = STATE.INIT;

  public bool isInitialized = false;

  private DEF_RESULT m_defResult;
  private OnCloseCompleteDelegate onCloseCompleteDelegate = null;

    /// <summary>
    /// Initialization の処理を記述します。
    /// </summary>
    protected override void Initialize()
    {

    }

  public void Init(OnCloseCompleteDelegate _handle) {
    // The path is fixed here: defender games never reach the continue dialog and go straight to
    // the logo animation.
    state = (EL_Singleton<GameManager>.GetInstance().IsDefender() == false) ? STATE.INIT : STATE.INIT_DEFENDER;

    onCloseCompleteDelegate = _handle;

    logo.SetActive(false);
    // The overlay starts fully transparent; OnFadeOut raises its alpha later.
    fader.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
    fader.Commit();

    isInitialized = true;
  }

  public void Close(RESULT _result) {
    // The callback is cleared after use, so a second Close cannot report twice.
    if (onCloseCompleteDelegate != null) {
      onCloseCompleteDelegate(_result);
      onCloseCompleteDelegate = null;
    }
    // Unity defers the destruction to the end of the frame, so the sound calls below still run.
    Destroy(gameObject);
    EL_Singleton<SoundManager>.GetInstance().StopBGM();
    EL_Singleton<SoundManager>.GetInstance().SetBGMVolume(1.0f);
    isInitialized = false;
  }

  public void SetDefenderType(DEF_RESULT result)
  {
      m_defResult = result;
  }

  void Update () {
    switch(state) {
    case STATE.INIT:
      state = STATE.EXEC;

      logo.SetActive(true);
      logo.animation.Play();
      // Raises the overlay alpha linearly from 0 to 0.5 over half a second through OnFadeOut.
      iTween.ValueTo(gameObject, iTween.Hash(
                      "from", 0,
                      "to", 0.5f,
                      "time", 0.5f,
                      "onupdate", "OnFadeOut",
                      "easetype", iTween.EaseType.linear));
      // Serves as a two-second timer: the tweened value is not used, and its completion opens the
      // continue dialog once the logo has had time to play.
      iTween.ValueTo(gameObject, iTween.Hash(
                      "from", 0,
                      "to", 1,
                      "time", 2.0f,
                      "onupdate", "dummy",
                      "oncomplete", "OpenContinueConfirm"));
      break;
    case STATE.INIT_DEFENDER:
      state = STATE.EXEC_DEFENDER;
      OnDefenderLogo();
      break;
    }
  }

  private void OnFadeOut(float _val) {
    fader.color = new Color(1.0f, 1.0f, 1.0f, _val);
    fader.Commit();
  }

  private void OpenContinueConfirm() {
    GameObject dialog = (GameObject)Instantiate(Resources.Load("Prefabs/System/Dialog"));
    bool issend = false;
    Debug.Log("gameover: " + EL_Singleton<GameManager>.GetInstance().GetCurrentQuestData().stageTitle + ", " + EL_Singleton<GameManager>.GetInstance().GetCurrentQuestData().dungeonType);
    // Quests with dungeonType 1 get only a one-button game-over notice; closing it disables
    // resume, sets the out-game flag and moves on to the tip dialog.
    if (EL_Singleton<GameManager>.GetInstance().GetCurrentQuestData().dungeonType == 1) {
      EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(1, GameString.GetString("GAMEOVER_HEAD"), GameString.GetString("GAMEOVER_BODY"));
      EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
      EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((int _result) => {
        EL_Singleton<PlayersStatus>.GetInstance().SetDisableResume();
        EL_Singleton<GameManager>.GetInstance().SetGotoOutGame(true);
        OpenTipsWindow();
      });
      issend = true;
    }

    if (issend == false) {
      // Otherwise a two-button dialog shows the player's crystal count. Result 1 requests a
      // continue, result 0 asks for confirmation before giving up, and any other result does
      // nothing.
      EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(2, GameString.GetString("CONTINUE_HEAD"), string.Format(GameString.GetString("CONTINUE_BODY"), EL_Singleton<PlayersStatus>.GetInstance().Crystal));
      EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
      EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((int _result) => {
        if (_result == 1) {
          RequestContinue();
        } else if (_result == 0) {
          OpenGameOverConfirm();
        }
      });
    }
  }

  // 防衛ゲーム
  private void OnDefenderLogo()
  {
      GameObject asset = null;
      if (m_defResult == DEF_RESULT.GAME_OVER)
      {
          asset = (GameObject)Instantiate(Resources.Load("Prefabs/Event/Defence/Btl_gameover"));
      }
      else
      {
          asset = (GameObject)Instantiate(Resources.Load("Prefabs/Event/Defence/Btl_turnend"));
      }
      // The prefab must carry a OneShotAnim; its completion callback receives the played object
      // and destroys it.
      OneShotAnim _anim = asset.GetComponent<OneShotAnim>();
      _anim.PlayAnim(String.Empty, OnDefenderLogoAnimComplete);
  }

  // 防衛ロゴアニメーション終了
  private void OnDefenderLogoAnimComplete(GameObject playObj)
  {
      Destroy(playObj);
      OnDef2Result();
  }

  private void RequestContinue() {
    // When continueValue is 1, the server is asked through requestCheckContinue; any other value
    // spends one crystal through requestUsingCrystal.
    int continueValue = EL_Singleton<PlayersStatus>.GetInstance().continueValue;

    if (continueValue == 1) {
      NetworkRequestManager.GetInstance().requestCheckContinue(OnCheckContinueComplete);
    } else {
      NetworkRequestManager.GetInstance().requestUsingCrystal(1, OnUsingCrystalComplete);
    }
  }

  private void OnCheckContinueComplete(int result, UserStatusData userStatusData) {
    // The returned user status is stored before the result is checked, so it is applied on errors
    // as well.
    EL_Singleton<PlayersStatus>.GetInstance().SetUserStatusData(userStatusData, true);

    if (result < 0) {
      // On a network error, closing the error dialog retries the same request, whatever button was
      // pressed.
      EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(1, result,
        delegate(int _result) {
          RequestContinue();
        });
    } else {
      OnContinueComplete();
    }
  }

  private void OnUsingCrystalComplete(int result, UserStatusData userStatusData) {
    EL_Singleton<PlayersStatus>.GetInstance().SetUserStatusData(userStatusData, true);

    // When crystals run short, a dialog offers the shop, and its close is handled by
    // OnShopDialogComplete.
    if (result == ERROR_SHORTAGE_CRYSTAL) {
      GameObject dialog = (GameObject)Instantiate(Resources.Load("Prefabs/System/Dialog"));
      EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(2, null, GameString.GetString("STAGE_NO_CRYSTAL"));
      EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
      EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(OnShopDialogComplete);
    } else if (result < 0) {
      // For other errors, button 0 goes back to the continue dialog and any other button retries
      // the request.
      EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(2, result
        , delegate(int _result) {
          if (_result == 0) {
            OpenContinueConfirm();
          } else {
            RequestContinue();
          }
      });
    } else {
      RequestContinue();
    }
  }

  private void OnContinueComplete() {
    // Revives everyone through QuizManager, plays the greeting sound and resumes the music before
    // reporting CONTINUE.
    EL_Singleton<QuizManager>.GetInstance().SetResurrectionAll();
    EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.GreetingAll, -1);
    EL_Singleton<SoundManager>.GetInstance().ResumeBGM();

    // 戻り値で、リザルト画面へ通知
    Close(RESULT.CONTINUE);
  }

  private void OnShopDialogComplete(int result) {
    if (result == 1) {
      // The shop is placed under the GUI manager at z -450. When ShopManager's callback runs, the
      // continue dialog reopens and re-reads the crystal count.
      GameObject shop = (GameObject)Instantiate(Resources.Load("Prefabs/Shop/ShopContainer"));
      shop.transform.parent = EL_Singleton<GameManager>.GetInstance().GuiManager.transform;
      shop.transform.localPosition = new Vector3(0, 0, -450);
      EL_Singleton<ShopManager>.GetInstance().Init(delegate() {
        OpenContinueConfirm();
      });
    } else {
      OpenContinueConfirm();
    }
  }

  private void OpenGameOverConfirm() {
    GameObject dialog = (GameObject)Instantiate(Resources.Load("Prefabs/System/Dialog"));
    EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(2, GameString.GetString("CONTINUE_HEAD"), GameString.GetString("CONTINUE_CHECK"));
    EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
    // Result 1 confirms the game over and leads to the tips; result 0 returns to the continue
    // dialog.
    EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((int _result) => {
      if (_result == 1) {
        EL_Singleton<PlayersStatus>.GetInstance().SetDisableResume();
        EL_Singleton<GameManager>.GetInstance().SetGotoOutGame(true);
        OpenTipsWindow();
      } else if (_result == 0) {
        OpenContinueConfirm();
      }
    });
  }

  private void OpenTipsWindow() {
    DialogManager dialogManager = EL_Singleton<DialogManager>.GetInstance();
    GameObject dialog = (GameObject)Instantiate(Resources.Load("Prefabs/System/Dialog"));
    // Example: a saved TIPS_COUNT of 7 gives 7 % 5 = 2, so the dialog shows the keys TIPS_02 and
    // TIPS_02_TITLE, and 3 is saved for next time.
    int tipsCounter = Game.SaveData.GetInt("TIPS_COUNT", 0) % CONTINUE_TIPS_MAX_NUM;
    string tipsFormat = string.Format("TIPS_{0:D2}", tipsCounter);
    string title = string.Format("{0}_TITLE", tipsFormat);
    dialogManager.SetDialogInfo(1, GameString.GetString(title), GameString.GetString(tipsFormat));
    dialogManager.SetAutoDestroy(true);
    // Closing the tip with any button ends the sequence with GAME_OVER.
    dialogManager.SetOnCloseCompleteDelegate((int _result) => {
      Close(RESULT.GAME_OVER);
    });

    tipsCounter = (tipsCounter + 1) % CONTINUE_TIPS_MAX_NUM;
    Game.SaveData.SetInt("TIPS_COUNT", tipsCounter);
  }

  private void OnDef2Result()
  {
      // Ends like a declined continue, but without the tip dialog.
      EL_Singleton<PlayersStatus>.GetInstance().SetDisableResume();
      EL_Singleton<GameManager>.GetInstance().SetGotoOutGame(true);
      Close(RESULT.GAME_OVER);
  }
}
