/*
 * Runs the card evolution animation as a singleton. Start sets step 1 and spawns an event camera
 * and the CardEvolUI prefab. UiOpen moves to END and shows the evolved name, and 0.5 seconds later
 * GoNextOk moves to END_WAIT. A button press before END doubles Time.timeScale and sets the skip
 * flag, and a press at END_WAIT calls EndMov, which restores the main UI and destroys this object.
 */
using UnityEngine;

public class CardsMov_Evol : EL_Singleton<CardsMov_Evol> {

    /// <summary>
    /// The steps are compared as ints, so their order matters: OnButtonReleased tests whether the
    /// step is less than END.
    /// </summary>
    public enum MOV_STEP : int {
        INIT,           // 0.初期設定
        START,          // 1.演出開始から状態不明(canvas消してる)
        RESULT_START,   // 2.リザルトUI召喚中
        END,            // 3.演出終了
        END_WAIT,       // 4.演出終了後待ちの際段階
        GO_NEXT,        // 5
    };

    private GameObject obj_UI;
    private GameObject obj_camera;
    private int CardsMovSteps;
    private bool IsSkip = false;

    // Sigleton用宣言
    protected override void Initialize() {
    }

    public int getCardsMovSteps() {
        return CardsMovSteps;
    }
    public void setCardsMovSteps(int _step) {
        CardsMovSteps = _step;
    }
    public bool getCardsMovIsSkip() {
        return IsSkip;
    }
    public void setCardsMovIsSkip(bool _IsSkip) {
        IsSkip = _IsSkip;
    }

    /// <summary>
    /// Initialization
    /// </summary>
    void Start () {

        setCardsMovSteps(1);

        obj_camera = (GameObject)Instantiate(Resources.Load("Prefabs/Camera/EventCamera2D"));
        obj_UI = (GameObject)Instantiate(Resources.Load("Prefabs/Card/_Hoshi/CardEvolUI"));
        obj_UI.transform.parent = this.transform;
        obj_UI.transform.localPosition = Vector3.zero;
    }

    void OnDestroy()
    {
        // Resets the speed however this object is destroyed, since a skip sets it to 2.
        Time.timeScale = 1f;
    }

    // Update is called once per frame
    void Update () {
    }

    /// <summary>
    /// Raises the button released event.
    /// </summary>
    /// <param name="dest">Destination.</param>
    void OnButtonReleased(Vector3 dest) {
        // 演出中
        if (getCardsMovSteps() < (int)MOV_STEP.END)
        {
            // 演出速度2倍にする(暫定仕様)
            Time.timeScale = 2f;
            setCardsMovIsSkip(true);
        }
            
        // 演出終了後
        else if (getCardsMovSteps() == (int)MOV_STEP.END)
        {
        }
        // 演出終了待ち
        else if (getCardsMovSteps() == (int)MOV_STEP.END_WAIT)
        {
            EndMov();
        }
        // 次へいく
        else if (getCardsMovSteps() == (int)MOV_STEP.GO_NEXT)
        {
            // 通常状態以外は何もしない
            return;
        }
    }

    // アニメーションを終了させる
    void EndMov()
    {

        // GO_NEXT is set first so any further press returns early while the scene shuts down.
        Debug.Log("Evol OnButtonReleased");
        //日本人大好きなので日本語でコメント。クリックしてシーン終了押した時点ですぐにUIを復活させる。
        setCardsMovSteps((int)MOV_STEP.GO_NEXT);
        EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.BGM.Main);
        EL_Singleton<GameManager>.GetInstance().UICamera.enabled = true;
        EL_Singleton<EvolCardScene>.GetInstance().OnCompleteEvolAnimation();

        Destroy(obj_camera);
        Destroy(this.gameObject);
    }

    /// <summary>
    /// 演出　アニメーション終了待ち。ここで未決定案件をすべてクリアしておく。
    /// </summary>
    void iTweenEndWait() {
        iTween.ValueTo(gameObject, iTween.Hash(
            "from", 1f,
            "to", 0f,
            "time", 0.5f,
            "onupdate", "OnUpdateWait",
            "easeType", iTween.EaseType.linear,
            "oncomplete", "GoNextOk",
            "oncompletetarget", gameObject
            ));
    }

    void GoNextOk(){

        setCardsMovSteps((int)MOV_STEP.END_WAIT);
    }
    void OnUpdateWait(float param) {
    }

    public void UiOpen()
    {
        setCardsMovSteps((int)MOV_STEP.END);

        //--動化のメッセージ
        string strMsg = string.Empty;

        strMsg = EL_Singleton<EvolCardScene>.GetInstance().AfterEvolName;


            // Resets normal speed before the result UI is shown.
            Time.timeScale = 1f;
            string strMsg1 = GameString.GetString ("CARD_EVOL");
                    // Each "[" in the evolved name gets a leading space, so "A[B]" becomes "A
                    // [B]".
                    obj_UI.GetComponent<CardEvolUI> ().Open (strMsg1 +" "+ strMsg.Replace("[", " ["));

        iTweenEndWait();

    }

}
