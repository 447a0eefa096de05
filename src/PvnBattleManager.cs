/*
 * Drives the rival players in a multi-player quiz battle as a singleton; its public state is moved
 * by outside SetState calls and by its own tween callbacks. SetPlayerData spawns one PvnPlayer per
 * rival under bg. For each quiz, InitQuiz orders the rivals still in play by their recorded answer
 * times, and Update lets them answer as QuizManager's clock runs. Afterwards, CheckClearPlayer
 * collects the rivals who cleared and plays their effects in a window; the window closes once they
 * all finish, reaching the state that IsClearWindwClosed reports. answerQue and clearQue hold
 * indices into pvnPlayer, with -1 marking empty slots.
 */
using System;
using System.Collections;
using UnityEngine;

public class PvnBattleManager : EL_Singleton<PvnBattleManager> {
  /// <summary>
  /// Holds one of the STATE_ constants below; Update only acts in STATE_QUIZ and
  /// STATE_SHOW_CLEAR_PLAYER.
  /// </summary>
  public int state = 0;
  public const int STATE_INIT		= 0;
  public const int STATE_QUIZ		= 1;
  public const int STATE_GENRE		= 2;
  public const int STATE_IDLE		= 3;
  public const int STATE_NUMBER	= 4;
  public const int STATE_OPEN_WINDOW = 5;
  public const int STATE_SHOW_CLEAR_PLAYER = 6;
  public const int STATE_CLOSE_WINDOW = 7;
  public const int STATE_CELAR_WINDW_CLOSED = 8;
  public const float SUPER_SKILL_FINISH = 0f;

  public GameObject bg;
  private GameObject BattleNumber;
  public SysFontText message;
  private PvnPlayer[] pvnPlayer;
  private int playerNum;
  private int battleCnt;
  private int turn;
  /// <summary>
  /// Player indices sorted by answer time for the current quiz, with cleared players as -1 at the
  /// end.
  /// </summary>
  private int[] answerQue;
  /// <summary>
  /// Indices of the players who cleared this quiz, packed at the front, with the remaining slots
  /// set to -1.
  /// </summary>
  private int[] clearQue;
  /// <summary>
  /// Local x for the next answering player; SetStartPosition leaves it at -200 and AttachAnswer
  /// steps it by 60.
  /// </summary>
  private float posX;
  private String mesStr;
  private GameObject window;

    /// <summary>
    /// Initialization の処理を記述します。
    /// </summary>
    protected override void Initialize()
    {
        
    }

  public void Init() {
    state = STATE_INIT;

    // In tournament events, each deck card with attack of 3000 or more and health or max health of
    // 3000 or more is counted. If any are found, the count followed by every card id is posted as
    // comma-separated text, for example "2,101,102,103".
    if(PlayersStatus.GetInstance().isTournamentEvent){
      ArrayList userDeckDataList = EL_Singleton<GameManager>.GetInstance().GetUserDeckDataList();
      int CheatInt=0;
      foreach (UserDeckData deckData in userDeckDataList)
      {
        if((int)deckData.attack >= 3000){
          if(deckData.maxHealth >= 3000 || (int)deckData.health >= 3000){
            CheatInt++;
          }
        }
      }
      if(CheatInt > 0){
        String sendWord = string.Empty;
        sendWord += CheatInt.ToString();
        foreach (UserDeckData deckData in userDeckDataList)
        {
          sendWord += "," + deckData.cardId.ToString();
        }

        AsyncManager.GetInstance().PostSubData(AsyncManager.PostType.CHEAT_USER,sendWord);
      }
    }
  }

  public void SetPlayerData(ArrayList _player,Texture2D[] pvnTexArray,bool is_resume){
    // The arrays are sized by the rival count here, so this must run before InitQuiz, Update or
    // any method that walks answerQue.
    playerNum = _player.Count;
    pvnPlayer = new PvnPlayer[playerNum];
    answerQue = new int[playerNum];
    PlayersStatus.GetInstance().InitPvnData(playerNum, is_resume);
    for(int i=0;i<playerNum;i++){
      pvnPlayer[i] = ((GameObject)Instantiate(Resources.Load("Prefabs/Battle/PvnPlayer"))).GetComponent<PvnPlayer>();
      pvnPlayer[i].transform.parent = bg.transform;
      // Rivals start off to the right at x 500 until SetStartPosition lines them up.
      pvnPlayer[i].transform.localPosition = new Vector3(500,0,-10);
      pvnPlayer[i].SetData((PvnMatchUserData)_player[i]);
      pvnPlayer[i].SetTexture(pvnTexArray[i]);
    }


    exSprite bgSprite = bg.GetComponent<exSprite>();
    bgSprite.color = new Color(0,0,0,0.5f);
    bgSprite.Commit();
  }

  public void PrepareNextQuiz() {
    for(int i = 0; i<playerNum; i++){
      pvnPlayer[i].state = PvnPlayer.STATE_IDLE;
  }
}

  void Update () {
    switch(state) {
      case STATE_INIT:
      break;
      case STATE_NUMBER:
      break;
      case STATE_QUIZ:
        float time = EL_Singleton<QuizManager>.GetInstance().time;
        int quizNum = EL_Singleton<QuizManager>.GetInstance().QuizNum;
        for(int i = 0; i<playerNum; i++){
          // Cleared rivals are -1 and skipped; each of the others checks its recorded time for
          // this battle and quiz against the clock.
          if(answerQue[i] == -1){
            continue;
          }
          pvnPlayer[answerQue[i]].CheckTime(battleCnt,time,quizNum);
        }

        break;
      case STATE_GENRE:
        break;
      case STATE_IDLE:
        break;
      case STATE_OPEN_WINDOW:
        break;
      case STATE_SHOW_CLEAR_PLAYER:
        bool isContinue = false;
        // Only when every cleared rival has reached STATE_CLEAR_MOVED does the window close; one
        // still animating resets the flag and stops the scan.
        for(int i=0;i<playerNum;i++){
          if(clearQue[i]==-1){
            continue;
          }
          if(pvnPlayer[clearQue[i]].state == PvnPlayer.STATE_CLEAR_MOVED){
            isContinue = true;
          }else{
            isContinue = false;
            break;
          }
        }
        if(isContinue){
          for(int i=0;i<playerNum;i++){
            if (clearQue[i] == -1)
            {
              continue;
            }
            if(pvnPlayer[clearQue[i]].state == PvnPlayer.STATE_CLEAR_MOVED){
              pvnPlayer[clearQue[i]].state = PvnPlayer.STATE_CLEARED;
            }
          }
          state = STATE_CLOSE_WINDOW;

          iTween.ScaleTo(window.gameObject, iTween.Hash(
            "y", 0,
            "time", 0.3f,
            "oncomplete", "OnWindowClosed",
            "oncompletetarget", gameObject,
            "easetype", iTween.EaseType.linear));

        }
        break;
      case STATE_CLOSE_WINDOW:
        break;
    }

    // Runs in every state: the battle-number effect is removed once its animation stops.
    if(BattleNumber != null && BattleNumber.animation.isPlaying == false){
      Destroy(BattleNumber);
      BattleNumber = null;
    }
  }

  /// <summary>
  /// Unlike the close in STATE_SHOW_CLEAR_PLAYER, this leaves state unchanged, and its completion
  /// calls OnWindowDestroy, which tolerates a window that is already gone.
  /// </summary>
  public void CloseClearWindow()
  {
    if (window != null)
    {
      iTween.ScaleTo(window.gameObject, iTween.Hash(
            "y", 0,
            "time", 0.3f,
            "oncomplete", "OnWindowDestroy",
            "oncompletetarget", gameObject));

      for(int i=0;i<playerNum;i++){
        pvnPlayer[i].destroyWindow();
      }
    }
  }

  public void OnWindowDestroy()
  {
    if (window != null)
    {
      Destroy(window);
      window = null;
    }
  }


  /// <summary>
  /// Only STATE_NUMBER and STATE_QUIZ trigger setup; any other value is just stored.
  /// </summary>
  public void SetState(int _s) {
    state = _s;

    switch (state) {
    case STATE_NUMBER:
      SetBattleNumMessage();
      break;
    case STATE_QUIZ:
      InitQuiz();
      break;
    }
  }
  public void InitQuiz() {
    battleCnt = PlayersStatus.GetInstance().pvnBattleCnt;
    
    Debug.Log("battleCnt:"+battleCnt.ToString());
    turn = EL_Singleton<QuizManager>.GetInstance().QuizNum;
    // First pass: each rival starts at its own index; those already cleared become -1, and the
    // rest are prepared.
    for(int i=0;i<answerQue.Length;i++){
      answerQue[i] = i;
      PvnPlayer playerA = pvnPlayer[answerQue[i]];
      if(playerA.state == PvnPlayer.STATE_CLEARED){
        answerQue[i] = -1;
        continue;
      }
      playerA.Prepare();
    }

    // Sort: a -1 at position i swaps with the entry at j, pushing -1s back, and among live entries
    // a smaller answer time moves forward. Example: players 0 and 2 with times 3.0 and 1.5, and
    // player 1 cleared: [0,-1,2] becomes [2,-1,0], then [2,0,-1].
    for(int i=0; i<answerQue.Length-1; i++){
      for(int j=i+1;j<answerQue.Length;j++){
        int tmp;
        if (answerQue[i] == -1){
          tmp = answerQue[j];
          answerQue[j] = answerQue[i];
          answerQue[i] = tmp;
        }else{
          if (answerQue[j] == -1)
          {
            continue;
          }
          PvnPlayer playerA = pvnPlayer[answerQue[i]];
          PvnPlayer playerB = pvnPlayer[answerQue[j]];
          if (playerA.aTime[battleCnt,turn] > playerB.aTime[battleCnt,turn])
          {
            tmp = answerQue[j];
            answerQue[j] = answerQue[i];
            answerQue[i] = tmp;
          }
        }
      }
    }

    SetStartPosition();
  }

  public void AttachAnswer(PvnPlayer _player) {
    // OnAnswerMoved is sent to the moving player's own object; the next rival lands 60 units
    // further right.
    iTween.MoveTo(_player.gameObject, iTween.Hash("x", posX, "isLocal", true, "time", 0.5f,
      "oncomplete", "OnAnswerMoved"));
    posX += 60;
  }

  public void SetCollect(Boolean _collect, float time) {
    for(int i=0; i<answerQue.Length;i++){
      if (answerQue[i] == -1)
      {
        continue;
      }
      PvnPlayer playerA = pvnPlayer[answerQue[i]];
      // Every live rival still in PvnPlayer.STATE_IDLE is told to Move.
      if(playerA.state == PvnPlayer.STATE_IDLE){
        playerA.Move();
      }
    }
   }

  public void MoveAllAway() {
    int moveCnt = 0;
    for(int i = 0; i < answerQue.Length;i++){
      if(answerQue[i] == -1){
        continue;
      }
      moveCnt ++;
    }
    for(int i = 0; i < answerQue.Length;i++){
      if(answerQue[i] == -1){
        continue;
      }
      // Distance and duration grow with the number of live rivals: with 3 live, each moves left by
      // 100 + 180 = 280 units over 0.6 seconds.
      iTween.MoveTo(pvnPlayer[answerQue[i]].gameObject,
        iTween.Hash("x", pvnPlayer[answerQue[i]].transform.localPosition.x - 100 - (moveCnt * 60),
                    "islocal", true,
                    "time", 0.2f * moveCnt,
                    "easetype", iTween.EaseType.linear));
    }
  }

  public bool CheckClearPlayer(){
    // Rebuilt on each call; because hits are packed from the front, clearQue[0] alone tells
    // whether anyone cleared.
    clearQue = new int[playerNum];
    for(int i=0;i<playerNum;i++){
      clearQue[i]=-1;
    }
    int clearCount = 0;
    for(int i=0;i<playerNum;i++){
      if(pvnPlayer[i].CheckClear(EL_Singleton<QuizManager>.GetInstance().QuizNum)){
        clearQue[clearCount] = i;
        clearCount++;
      }
    }
    if(clearQue[0] != -1){
      SetClearMessage();
      return true;
    }
    return false;
  }

  private void SetClearMessage()
  {
    window = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/FlactalWindow"));
    window.transform.parent = transform;
    window.transform.localPosition = new Vector3(0, 150, -100);
    // The window starts flattened to zero height and grows to full height in 0.3 seconds, after
    // which OnWindowOpened runs.
    window.transform.localScale = new Vector3(1, 0, 1);
    iTween.ScaleTo(window.gameObject, iTween.Hash(
      "y", 1f,
      "time", 0.3f,
      "oncomplete", "OnWindowOpened",
      "oncompletetarget", gameObject,
      "easetype", iTween.EaseType.linear));
    for(int i=0;i<playerNum;i++){
      if(clearQue[i] == -1){
        break;
      }
    }
    state = STATE_OPEN_WINDOW;
  }

  private void OnWindowOpened()
  {
    float delay = 0.0f;
    state = STATE_SHOW_CLEAR_PLAYER;
    for(int i=0;i<playerNum;i++){
      if(clearQue[i] == -1){
        break;
      }

      // Clear effects are staggered 2 seconds apart in clearQue order, stopping at the first -1.
      pvnPlayer[clearQue[i]].SetClearEffect(window.transform.position,delay);
      delay += 2f;
    }
  }

  void OnWindowClosed(){
    Destroy(window);
    window = null;
    // IsClearWindwClosed reports true from this state until SetState changes it.
    state = STATE_CELAR_WINDW_CLOSED;
  }

  public void DestroyFlactalWindow()
  {
    // Removes the window at once, without the shrink tween, and empties clearQue, which stays null
    // until CheckClearPlayer first runs.
    if (window != null)
    {
      Destroy(window);
      window = null;
    }
    if (clearQue != null)
    {
      for (int i = 0; i < playerNum; i++)
      {
        clearQue[i] = -1;
      }
    }
  }

  private void SetBattleNumMessage() {
    battleCnt = PlayersStatus.GetInstance().pvnBattleCnt;

    for(int i=0; i<playerNum; i++){
      pvnPlayer[i].UpdateCurrentBattle(battleCnt);
    }

    if (BattleNumber != null) {
      Destroy(BattleNumber);
      BattleNumber = null;
    }

    // The prefab is chosen by battle number clamped to 1..5: battleCnt 0 loads PVNBattleNumber1,
    // and 7 loads PVNBattleNumber5.
    string effectPath = "Prefabs/Battle/PVNBattleNumber" + Mathf.Clamp((battleCnt+1),1,5);
    BattleNumber = Instantiate(Resources.Load(effectPath)) as GameObject;

    BattleNumber.transform.parent = gameObject.transform;
    BattleNumber.transform.localPosition = new Vector3(0,0,-200);
  }

  void OnNumberMoved() {
    iTween.MoveTo(BattleNumber.gameObject, iTween.Hash(
      "x", -600,
      "time", 1f,
      "islocal", true,
      "easetype", iTween.EaseType.linear,
      "oncomplete", "OnNumberMoved",
      "delay", 1f,
      "oncompletetarget", gameObject));
  }

  public bool IsClearWindwClosed(){
    if(state == STATE_CELAR_WINDW_CLOSED){
      return true;
    }else{
      return false;
    }
  }


  public void AddRivalsScore() {
    for(int i=0;i<playerNum;i++){
      // Each rival receives its own index in pvnPlayer.
      pvnPlayer[i].AddScore(i);
    }
  }

  public void SetAnsweredAll() {
    for(int i=0; i<answerQue.Length; i++){
      if(answerQue[i] == -1){
        continue;
      }
      // Only live rivals are marked answered; cleared slots (-1) are skipped.
      pvnPlayer[answerQue[i]].state = PvnPlayer.STATE_ANSWERED;
    }
  }

  public void SetStartPosition(){
    // Live rivals line up from x 500 in steps of 50 in answer order, for example 500, 550 and 600
    // for three; posX then resets to -200 as the first slot for AttachAnswer.
    posX = 500;
    for(int i=0; i<answerQue.Length; i++){
      if(answerQue[i] == -1){
        continue;
      }
      pvnPlayer[answerQue[i]].transform.localPosition = new Vector3(posX,0,-10);
      posX+=50;
    }

    posX = -200;
  }
}
