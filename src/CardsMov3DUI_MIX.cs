/*
 * Plays the result animation after cards are combined. It reads the base card's stats from before
 * and after the combine, slides two windows into view, then animates HP, ATK, EXP, the
 * remaining-EXP counter and an EXP gauge, one level at a time. Each step is a set of
 * iTween.ValueTo tweens, and the gauge tween names the next step as its oncomplete handler, so
 * control runs UIFirstActionEnd, LevelUP_FirstAction, LevelUP_Next for each later level,
 * LevelUP_Not and then LevelUP_Finalize. GaugeTime, LevelUpCountNow and the level-up arrays carry
 * state between these steps. Progress is reported through the CardsMov_Gousei step number, and
 * that singleton's skip flag sends every step to SkipAction instead.
 */
using UnityEngine;
using System.Collections;

public class CardsMov3DUI_MIX : MonoBehaviour {

    //演出に関わるもろもろ
    private const float GaugeTimeDefault = 0.5f;
    /// <summary>
    /// Duration of each gauge tween. The counter tweens run 0.05 seconds shorter. It starts at 0.5,
    /// and LevelUP_Next shortens it with every level gained.
    /// </summary>
    private float GaugeTime = GaugeTimeDefault;

    public exSpriteFont exText_LV;
    public exSpriteFont exText_EXP;
    public exSpriteFont exText_NextEXP;
    public exSpriteFont exText_beforeHP;
    public exSpriteFont exText_beforeATK;
    public exSpriteFont exText_afterHP;
    public exSpriteFont exText_afterATK;
    public GameObject LevelUpTextPos;
    public exSpriteBorder gaugeIn;
    public exSprite Window;
    public exSpriteBorder GaugeWindow;
    public exSpriteAnimation font0;
    public exSpriteAnimation font1;
    public exSprite exSprite_L;
    public exSprite exSprite_V;
    public GameObject PT_point;

    private int beforeHP = 0;
    private int beforeATK = 0;
    private int beforeLV = 0;
    private int beforeEXP = 0;
    private int beforeNowLvEXP = 0;
    private int beforeNextEXP = 0;
    /// <summary>
    /// The card's maximum level. Once AfterLV reaches it, the level tweens are replaced by the MAX
    /// display.
    /// </summary>
    private int MaxLVs = 0;

    private int AfterHP = 0;
    private int AfterATK = 0;
    private int AfterLV = 0;
    private int AfterEXP = 0;
    private int AfterNowLvEXP = 0;
    private int AfterNextEXP = 0;

    private bool isAwakeSkillUp = false;
    private int oldAwakeSkillLevel = 0;
    private int newAwakeSkillLevel = 0;
    private int LevelFont0 = 0;
    private int LevelFont1 = 0;

    /// <summary>
    /// Per-level values copied from AfterlevelData and indexed by level-up step, so entry 0 is the
    /// first level gained. Each array has 100 slots.
    /// </summary>
    private int[] LevelUpInfo_Lv = new int[100];
    private int[] LevelUpInfo_Exp = new int[100];
    private int[] LevelUpInfo_Hp = new int[100];
    private int[] LevelUpInfo_ATK = new int[100];

    /// <summary>
    /// The list of gained levels from MixCardScene. Open casts each entry to LevelUpInfoData.
    /// </summary>
    private System.Collections.ArrayList AfterlevelData = null;

    private Vector3 Default_WindowPosition;
    private Vector3 Default_GaugeWindowPosition;
    private float StartScale = 0f;
    private float LastScale = 0f;

    /// <summary>
    /// Holds the LevelUpText objects that LevelUP_Next spawns, indexed by LevelUpCountNow.
    /// IsSetLVUPOBJ ensures the array is created only once, with AfterLV slots.
    /// </summary>
    private GameObject[] levelupText = null;
    private bool IsSetLVUPOBJ = false;
    /// <summary>
    /// Lets LevelUP_Finalize run its body once, because both the normal chain and SkipAction lead
    /// to it.
    /// </summary>
    private bool IsFinalized = false;
    private bool IsMaxObj = false;
    private GameObject max_obj = null;

    /// <summary>
    /// LevelUpCountMax is the number of levels gained. LevelUpCountNow is the step being animated:
    /// it is 0 during LevelUP_FirstAction and goes up by one at each LevelUP_Next call.
    /// </summary>
    private int LevelUpCountMax = 0;
    private int LevelUpCountNow = 0;

    /// <summary>
    /// Initialization
    /// </summary>
    void Start () {
        Open();
    }

    // Update is called once per frame
    void Update () {

        // Checked every frame. While the flag stays set, SkipAction runs on every frame and
        // restarts its tweens, and the IsFinalized guard keeps the finishing work to one run.
        if (EL_Singleton<CardsMov_Gousei>.GetInstance().getCardsMovIsSkip()) {
            SkipAction();
        }

    }

    /// <summary>
    /// Open this instance.
    /// </summary>
    void Open(){

        // Step 2 marks the result UI as running. In this state a button press on CardsMov_Gousei
        // speeds the animation up and sets the skip flag instead of ending the scene.
        EL_Singleton<CardsMov_Gousei>.GetInstance().setCardsMovSteps(2);

        EditCardInfo before = EL_Singleton<MixCardScene>.GetInstance().GetBeforeMixBase();

        beforeHP = before.nowHp;
        beforeATK = before.attack;
        beforeLV = before.nowLv;
        beforeEXP = (int)before.totalExp;
        beforeNowLvEXP = (int)before.nowExp;
        beforeNextEXP = (int)before.nextExp;

        EditCardInfo after = EL_Singleton<MixCardScene>.GetInstance().GetAfterMixBase();

        AfterHP = after.nowHp;
        AfterATK = after.attack;
        AfterLV = after.nowLv;
        AfterEXP = (int)after.totalExp;
        AfterNowLvEXP = (int)after.nowExp;

        AfterNextEXP = (int)after.nextExp;

        MaxLVs = (int)after.maxLv;

        AfterlevelData = EL_Singleton<MixCardScene>.GetInstance().GetAfterLevelData();
        MixCardScene.AwakeLevelUpInfo awakeLevelUpInfo = EL_Singleton<MixCardScene>.GetInstance().GetAwakeLevelUpInfo();
        isAwakeSkillUp = awakeLevelUpInfo.isAwakeSkillUp;
        oldAwakeSkillLevel = awakeLevelUpInfo.oldAwakeSkillLevel;
        newAwakeSkillLevel = awakeLevelUpInfo.newAwakeSkillLevel;

        // ********************************
        //gauge perのStart値を計算
        // ********************************
        int       Nowbase    = (beforeNextEXP - beforeNowLvEXP);  //次までの必要経験値
        // The gauge's start fraction is the progress into the current level divided by that
        // level's span. For example, nowExp 100, nextExp 300 and totalExp 150 give a span of 200
        // and progress of 50, so perCulc returns 25 and StartScale becomes 0.25.
        int       Nowlimit   = (beforeEXP - beforeNowLvEXP);    //現在の経験値-前回の経験値
        // If either the span or the progress is zero, the division is skipped and StartScale keeps
        // its earlier value, which is 0 on first use.
        if ((Nowbase != 0) && (Nowlimit != 0)) {
            int   Nowdump    = perCulc(Nowlimit, Nowbase);
            Debug.Log("perdump : "+Nowdump);
            if (Nowdump > 0) {
                StartScale = ((float)Nowdump * 0.01f);
                Debug.Log("StartScale:"+StartScale);
                gaugeIn.GetComponentInChildren<exSpriteBorder>().scale = new Vector2(StartScale, 1f);
                gaugeIn.GetComponentInChildren<exSpriteBorder>().Commit();
            } else {
                StartScale = 0f;
                gaugeIn.GetComponentInChildren<exSpriteBorder>().scale = new Vector2(StartScale, 1f);
                gaugeIn.GetComponentInChildren<exSpriteBorder>().Commit();
            }
            Debug.Log(perCulc(Nowlimit, Nowbase)+"per");
        } else {
        }

        //--出力
        Debug.Log("beforeHP:"+(int)beforeHP + "===================!!!!!!!!!!!!!!!!");
        Debug.Log("beforeATK:"+(int)beforeATK);
        Debug.Log("beforeLV:"+(int)beforeLV);
        Debug.Log("beforeEXP:"+(int)beforeEXP);
        Debug.Log("beforeNowLvEXP:"+(int)beforeNowLvEXP);
        Debug.Log("beforeNextEXP:"+(int)beforeNextEXP);
        Debug.Log("AfterHP:"+(int)AfterHP);
        Debug.Log("AfterATK:"+(int)AfterATK);
        Debug.Log("AfterLV:"+(int)AfterLV);
        Debug.Log("AfterEXP:"+(int)AfterEXP);
        Debug.Log("AfterNowLvEXP:"+(int)AfterNowLvEXP);
        Debug.Log("NextEXP:"+(int)AfterNextEXP+ "===================!!!!!!!!!!!!!!!!");
        Debug.Log("MAX LV:"+(int)MaxLVs+ "===================!!!!!!!!!!!!!!!!");

        // The level list is copied into the fixed arrays so later steps can index them by
        // LevelUpCountNow.
        LevelUpCountMax = (int)AfterlevelData.Count;
        if (LevelUpCountMax > 0){
            LevelUpInfoData CurrentData = new LevelUpInfoData();
            for (int i=0; i<LevelUpCountMax; i++) {
                CurrentData = (LevelUpInfoData)AfterlevelData[i];
                Debug.Log("===================================");
                Debug.Log("LV  : "+CurrentData.lv);
                Debug.Log("EXP : "+CurrentData.exp);
                Debug.Log("HP  : "+CurrentData.hp);
                Debug.Log("ATK : "+CurrentData.attack);
                LevelUpInfo_Lv[i] = CurrentData.lv;
                LevelUpInfo_Exp[i] = CurrentData.exp;
                LevelUpInfo_Hp[i] = CurrentData.hp;
                LevelUpInfo_ATK[i] = CurrentData.attack;
            }
        } else {
        }

        //Pos管理用
        Default_WindowPosition = Window.gameObject.transform.position;
        // Home positions are saved first. Then the window is pushed 600 units down and the gauge
        // window 600 units right, and UIFirstAction tweens both back to the saved positions.
        Window.gameObject.transform.position = new Vector3(Window.gameObject.transform.position.x, Window.gameObject.transform.position.y - 600f, Window.gameObject.transform.position.z);
        Default_GaugeWindowPosition = GaugeWindow.gameObject.transform.position;
        GaugeWindow.gameObject.transform.position = new Vector3(GaugeWindow.gameObject.transform.position.x + 600f, GaugeWindow.gameObject.transform.position.y, GaugeWindow.gameObject.transform.position.z);

        // This call must come after the offsets so the slide-in starts from the moved positions.
        UIFirstAction();

    }

    /// <summary>
    /// UIs the first action.
    /// </summary>
    void UIFirstAction(){

        //--演出--
            //ゲージ
            gaugeIn.GetComponentInChildren<exSpriteBorder>().scale = new Vector2(StartScale, 1f);
            gaugeIn.GetComponentInChildren<exSpriteBorder>().Commit();
            //レベル
            if (beforeLV >= 10) {
                // The level is drawn as two digit sprites, so level 37 sets frames 3 and 7. Levels
                // below 10 get a leading 0 frame.
                font0.SetFrame("3DUIFONT_Animation", (int)(beforeLV / 10));
                font1.SetFrame("3DUIFONT_Animation", (int)(beforeLV % 10));
            } else {
                font0.SetFrame("3DUIFONT_Animation", 0);
                font1.SetFrame("3DUIFONT_Animation", (int)beforeLV);
            }
            exText_EXP.GetComponentInChildren<exSpriteFont>().text = ((int)beforeEXP).ToString();
            exText_EXP.GetComponentInChildren<exSpriteFont>().Commit();
            // The remaining-EXP text stays blank until the first counter tween writes to it.
            exText_NextEXP.GetComponentInChildren<exSpriteFont>().text = string.Empty;
            exText_NextEXP.GetComponentInChildren<exSpriteFont>().Commit();
            //ステータス
            exText_beforeHP.GetComponentInChildren<exSpriteFont>().text = ((int)beforeHP).ToString();
            exText_beforeHP.GetComponentInChildren<exSpriteFont>().Commit();
            exText_beforeATK.GetComponentInChildren<exSpriteFont>().text = ((int)beforeATK).ToString();
            exText_beforeATK.GetComponentInChildren<exSpriteFont>().Commit();

        iTween.MoveTo(GaugeWindow.gameObject, iTween.Hash("x", Default_GaugeWindowPosition.x, "time", 0.2f, "easeType", iTween.EaseType.easeOutCirc));
        // Only the window tween has an oncomplete handler. It is the longer tween at 0.3 seconds,
        // so the level steps start after both windows have arrived.
        iTween.MoveTo(Window.gameObject, iTween.Hash("y", Default_WindowPosition.y, "time", 0.3f, "easeType", iTween.EaseType.easeOutCirc,"oncomplete","UIFirstActionEnd","oncompletetarget",gameObject));
    }
    /// <summary>
    /// 演出　Actionの最初の読込
    /// </summary>
    void UIFirstActionEnd(){

        if (EL_Singleton<CardsMov_Gousei>.GetInstance().getCardsMovIsSkip()) {
            SkipAction();
        } else {
            // If levels were gained, the gauge fills once for each level. If none were gained,
            // control goes straight to the final partial fill.
            if (LevelUpCountMax > 0) {
                LevelUP_FirstAction("LevelUP_Next");
            } else {
                LevelUP_Not();
            }
        }
    }
    //--演出--
    /// <summary>
    /// レベルUPするがゲージは０からスタート
    /// </summary>
    /// <param name="in_handle">In_handle.</param>
    void LevelUP_FirstAction(string in_handle){
        Debug.Log("=========================LevelUP_FirstAction=========================");
        if (EL_Singleton<CardsMov_Gousei>.GetInstance().getCardsMovIsSkip()) {
            SkipAction();
        } else {
            EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.ZoomIn);
            Debug.Log("StartScale : " + StartScale);
            // Sets the base duration at the start of the chain, before the tweens below read
            // GaugeTime.
            GaugeTime = 0.5f;
            iTweenHPAction(beforeHP, LevelUpInfo_Hp[LevelUpCountNow]);
            iTweenATKAction(beforeATK, LevelUpInfo_ATK[LevelUpCountNow]);
            Debug.Log("EXP:"+(LevelUpInfo_Exp[LevelUpCountNow]-beforeNowLvEXP));
            // The remaining-EXP counter runs from beforeNextEXP minus beforeEXP down to 0.
            int defaultNEXP = beforeNextEXP - beforeEXP;
            iTweenNEXPAction(defaultNEXP, 0);
            iTweenEXPAction(beforeEXP, LevelUpInfo_Exp[LevelUpCountNow]);
            // The gauge fills from the start fraction to full. When it finishes, iTween calls
            // in_handle, which is LevelUP_Next when this method is called from UIFirstActionEnd.
            iTweengaugeAction(StartScale, 1f, in_handle);
        }
    }
    /// <summary>
    /// 演出　次の演出
    /// </summary>
    void LevelUP_Next() {
        Debug.Log("=========================LevelUP_Next=========================");
        EL_Singleton<SoundManager> .GetInstance().Play(SoundManager.SE.ZoomIn);

        if (!IsSetLVUPOBJ) { //最初の１回だけ
            IsSetLVUPOBJ = true;
            // Slot 0 is never filled, because the count is raised before it is used as an index.
            levelupText = new GameObject[AfterLV];
        }

        if (EL_Singleton<CardsMov_Gousei>.GetInstance().getCardsMovIsSkip()) {
            SkipAction();
        } else {
            // The count goes up before use, so the first call animates entry 0 to entry 1. For
            // example, with LevelUpCountMax 3, LevelUP_FirstAction animates entry 0, this method
            // animates entries 1 and 2, and the call that reaches count 3 goes to LevelUP_Not.
            LevelUpCountNow++;
            levelupText [LevelUpCountNow] = (GameObject)Instantiate (Resources.Load ("Prefabs/Card/_Hoshi/LevelUpText"));
            levelupText [LevelUpCountNow].transform.parent = this.gameObject.transform;
            levelupText [LevelUpCountNow].transform.position = LevelUpTextPos.transform.position;

            // The displayed level is the starting level plus the levels reached so far. Starting
            // at level 5, the first call shows 6.
            int view_lv = beforeLV + LevelUpCountNow;
            if (view_lv >= 10) {
                font0.SetFrame ("3DUIFONT_Animation", (int)(view_lv / 10));
                font1.SetFrame ("3DUIFONT_Animation", (int)(view_lv % 10));
            } else {
                font0.SetFrame ("3DUIFONT_Animation", 0);
                font1.SetFrame ("3DUIFONT_Animation", (int)view_lv);
            }

            //艦隊コンボと同じ演出速度で最後の時間を速くする。
            GaugeTime -= 0.02f;
            // GaugeTime drops by 0.02 per level from 0.5 and is clamped at 0.3, so long chains
            // speed up. It reaches the floor after about ten calls.
            if (GaugeTime <= 0.3f) {
                GaugeTime = 0.3f;
            }

            string fin_handle = string.Empty;
            if (LevelUpCountNow < LevelUpCountMax) {
                fin_handle = "LevelUP_Next";
                iTweenHPAction (LevelUpInfo_Hp [LevelUpCountNow - 1], LevelUpInfo_Hp [LevelUpCountNow]); //HP
                iTweenATKAction (LevelUpInfo_ATK [LevelUpCountNow - 1], LevelUpInfo_ATK [LevelUpCountNow]); //ATK
                Debug.Log (LevelUpCountNow + "||EXP:" + (LevelUpInfo_Exp [LevelUpCountNow] - LevelUpInfo_Exp [LevelUpCountNow - 1]));
                // The remaining EXP for this level is the gap between consecutive Exp entries,
                // counted down to 0.
                iTweenNEXPAction (LevelUpInfo_Exp [LevelUpCountNow] - LevelUpInfo_Exp [LevelUpCountNow - 1], 0); //NextEXP
                iTweenEXPAction (LevelUpInfo_Exp [LevelUpCountNow - 1], LevelUpInfo_Exp [LevelUpCountNow]); //EXP
                // The gauge restarts from empty, and its oncomplete handler calls this method
                // again.
                iTweengaugeAction (0, 1f, fin_handle); //EXPゲージ
            } else {
                // Once the count reaches the total, LevelUP_Not draws the last partial level.
                LevelUP_Not ();
            }
        }
    }
    /// <summary>
    /// レベルアップ演出。これ以上レベルアップしないときの演出
    /// </summary>
    void LevelUP_Not(){
        Debug.Log("=========================LevelUP_Not=========================");
        Debug.Log("LevelUpCountNow:"+LevelUpCountNow);
        if (EL_Singleton<CardsMov_Gousei>.GetInstance().getCardsMovIsSkip()) {
            SkipAction();
        } else {
            EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.ZoomIn);

            //--演出--
            float    Nowlimit    = (AfterNextEXP - AfterNowLvEXP);   //次までの必要経験値
            float    Nowbase    = (AfterEXP - AfterNowLvEXP);       //現在の経験値-前回の経験値
            // Here Nowlimit is the span and Nowbase is the progress, the reverse of Open. For
            // example, totalExp 450 in a level running from 400 to 600 gives 50 of 200, so the
            // result is 25 and LastScale becomes 0.25.
            if ((Nowbase != 0f) && (Nowlimit != 0f)) {
                int   Nowdump    = perCulc(Nowbase,Nowlimit);
                Debug.Log("perdump : "+Nowdump);
                Debug.Log("LevelUpInfo_Lv       : "+LevelUpInfo_Lv[LevelUpCountNow]);
                Debug.Log("LevelUpInfo_Exp       : "+LevelUpInfo_Exp[LevelUpCountNow]);
                Debug.Log("AfterEXP       : "+AfterEXP);
                Debug.Log("AfterNextEXP   : "+AfterNextEXP);
                Debug.Log("AfterNowLvEXP  : "+AfterNowLvEXP);
                Debug.Log("DefaultPoint   : "+Nowbase);
                Debug.Log("DefaultBase    : "+Nowlimit);
                Debug.Log("perdump        : "+Nowdump);
                // A non-zero fill restores the 0.5 second duration for the final tween. A zero
                // fill keeps the shortened GaugeTime.
                if (Nowdump != 0) {
                    LastScale = ((float)Nowdump * 0.01f);
                    GaugeTime = 0.5f;
                } else {
                    LastScale = 0f;
                }
                Debug.Log("LastScale      : "+LastScale);
            } else {
            }

            if (LevelUpCountMax > 0){
                Debug.Log("=========================LevelUpCountMax " + LevelUpCountMax + " =========================");
                // A card at max level skips the final tweens and shows the MAX state instead.
                if (AfterLV >= MaxLVs){
                    MaxLVAction();
                } else {
                    // LevelUpCountNow equals LevelUpCountMax at this point, so index
                    // LevelUpCountNow-1 is the last level-up entry.
                    iTweenHPAction(LevelUpInfo_Hp[LevelUpCountNow-1], AfterHP);
                    iTweenATKAction(LevelUpInfo_ATK[LevelUpCountNow-1], AfterATK);
                    Debug.Log(LevelUpCountNow+"||EXP:"+(AfterNowLvEXP-LevelUpInfo_Exp[LevelUpCountNow]));
                    // The remaining-EXP counter runs from the new level's full span down to what
                    // is still left.
                    int      defaultNEXP    = AfterNextEXP - AfterNowLvEXP;
                    int      afterNEXP      = AfterNextEXP - AfterEXP;
                    iTweenNEXPAction(defaultNEXP, afterNEXP);
                    // The EXP counter restarts from beforeEXP, not from the last level-up entry.
                    iTweenEXPAction(beforeEXP, AfterEXP);
                    // The gauge fills from empty to LastScale and then calls LevelUP_Finalize.
                    iTweengaugeAction(0, LastScale, "LevelUP_Finalize");
                }
            } else {
                Debug.Log("=========================LevelUpCountMax " + LevelUpCountMax + " =========================");
                // With no levels gained, one set of tweens moves every value from before to after,
                // and the gauge moves from the start fraction to LastScale within the same level.
                int      Bebase      = (beforeNextEXP - beforeNowLvEXP);
                int      Belimit     = (beforeEXP - beforeNowLvEXP);
                // This recomputes the same start fraction as Open. A zero span gives a start of 0,
                // as in Open.
                int      Bedump       = (Bebase != 0) ? perCulc(Belimit,Bebase) : 0;
                StartScale    = ((float)Bedump * 0.01f);
                iTweenHPAction(beforeHP, AfterHP);
                iTweenATKAction(beforeATK, AfterATK);
                int      defaultNEXP    = beforeNextEXP - beforeEXP;
                int      afterNEXP      = AfterNextEXP - AfterEXP;
                Debug.Log("beforeEXP  : "+beforeEXP);
                Debug.Log("beforeNextEXP  : "+beforeNextEXP);
                Debug.Log("beforeNowLvEXP : "+beforeNowLvEXP);
                Debug.Log("AfterNextEXP   : "+AfterNextEXP);
                Debug.Log("AfterNowLvEXP  : "+AfterNowLvEXP);
                Debug.Log("AfterNowLvEXP  : "+AfterNowLvEXP);
                Debug.Log("StartScale"+StartScale);
                Debug.Log("LastScale"+LastScale);
                iTweenNEXPAction(defaultNEXP, afterNEXP);
                iTweenEXPAction(beforeEXP, AfterEXP);
                iTweengaugeAction(StartScale, LastScale, "LevelUP_Finalize");
            }
        }
    }
    /// <summary>
    /// 演出終了処理
    /// </summary>
    void LevelUP_Finalize() {
        Debug.Log("=========================LevelUP_Finalize=========================");
        if (IsFinalized == false) {
            IsFinalized = true;
            // Restores normal speed after the skip button set Time.timeScale to 2.
            Time.timeScale = 1f;
            // At max level, the L and V letters and both digit sprites are hidden and the UI_MAX
            // prefab is spawned at PT_point. IsMaxObj prevents a second copy.
            if ((AfterLV >= MaxLVs)&&(IsMaxObj == false)){
                exSprite_L.GetComponent<exSprite>().enabled = false;
                exSprite_V.GetComponent<exSprite>().enabled = false;
                font0.GetComponent<exSprite>().enabled = false;
                font1.GetComponent<exSprite>().enabled = false;
                IsMaxObj = true;
                max_obj = (GameObject)Instantiate (Resources.Load ("Prefabs/Card/_Hoshi/UI_MAX"));
                max_obj.transform.parent = PT_point.transform;
                max_obj.transform.position = PT_point.transform.position;
            }
            // At step 3 a button press does nothing. iTweenEndWait moves the state to END_WAIT
            // after 0.5 seconds, and from then on a press ends the scene.
            EL_Singleton<CardsMov_Gousei>.GetInstance().setCardsMovSteps(3);
            iTweenEndWait();
            if (isAwakeSkillUp) {
                Instantiate(Resources.Load("Prefabs/System/Dialog"));
                // The dialog shows how many levels the awake skill rose. For example, old 2 and
                // new 4 put 2 into the description format.
                int diff = newAwakeSkillLevel - oldAwakeSkillLevel;
                EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, GameString.GetString("CARD_AWAKE_DIALOG_TITLE"), string.Format(GameString.GetString("CARD_AWAKE_DIALOG_DESCRIPTION"), diff));
                EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
            }
            Debug.Log("LevelUpCountNow:"+LevelUpCountNow);
        }
    }
    /// <summary>
    /// 演出　アニメーション終了待ち。ここで未決定案件をすべてクリアしておく。
    /// </summary>
    void iTweenEndWait() {
        // A 0.5 second tween with an empty update handler that works only as a timer for calling
        // GoNextOk.
        iTween.ValueTo(gameObject, iTween.Hash("from", 1f, "to", 0f, "time", 0.5f, "onupdate", "OnUpdateWait", "easeType", iTween.EaseType.linear, "oncomplete", "GoNextOk", "oncompletetarget", gameObject));
    }
    /// <summary>
    /// END_WAIT lets the next button press on CardsMov_Gousei close the scene.
    /// </summary>
    void GoNextOk(){
        EL_Singleton<CardsMov_Gousei>.GetInstance().setCardsMovSteps((int)CardsMov_Gousei.MOV_STEP.END_WAIT);
    }
    void OnUpdateWait(float param) {
    }
    /// <summary>
    /// Shows the final level and values immediately, with remaining EXP at 0. The gauge tween from
    /// 0 to 0 only waits GaugeTime before calling LevelUP_Finalize.
    /// </summary>
    void MaxLVAction(){
        Debug.Log("=========================MaxLVAction=========================");
        if (AfterLV >= 10) {
            font0.SetFrame("3DUIFONT_Animation", (int)(AfterLV / 10));
            font1.SetFrame("3DUIFONT_Animation", (int)(AfterLV % 10));
        } else {
            font0.SetFrame("3DUIFONT_Animation", 0);
            font1.SetFrame("3DUIFONT_Animation", (int)AfterLV);
        }
        OnUpdateAfterHPValue(AfterHP);
        OnUpdateAfterATKValue(AfterATK);
        OnUpdateAfterNEXPValue(0);
        OnUpdateAfterEXPValue(AfterEXP);
        iTweengaugeAction(0, 0, "LevelUP_Finalize");
    }
    void SkipAction(){
        Debug.Log("=========================SkipAction=========================");
        if (AfterLV >= MaxLVs){
            MaxLVAction();
        } else {
            // Marks every level step as done before the final values are drawn.
            LevelUpCountNow = LevelUpCountMax;
            int    Gousei_Nowlimit    = (int)(AfterNextEXP - AfterNowLvEXP);  //次までの必要経験値
            int    Gousei_Nowbase    = (int)(AfterEXP - AfterNowLvEXP);      //現在の経験値-前回の経験値
            // Computes LastScale from the after-values the same way LevelUP_Not does, but without
            // its zero checks.
            int   Gousei_Nowdump    = perCulc(Gousei_Nowbase,Gousei_Nowlimit);
            Debug.Log("perdump : "+Gousei_Nowdump);
            if (Gousei_Nowdump != 0) {
                LastScale = ((float)Gousei_Nowdump * 0.01f);
                GaugeTime = 0.5f;
            } else {
                LastScale = 0f;
            }
            if (AfterLV >= 10){
                font0.SetFrame("3DUIFONT_Animation",(int)(AfterLV / 10));
                font1.SetFrame("3DUIFONT_Animation",(int)(AfterLV % 10));
            } else {
                font0.SetFrame("3DUIFONT_Animation",0);
                font1.SetFrame("3DUIFONT_Animation", (int)AfterLV);
            }
            OnUpdateAfterHPValue(AfterHP);
            OnUpdateAfterATKValue(AfterATK);
            // This text is replaced on the next tween updates by the NEXP tween, which holds
            // AfterNextEXP minus AfterEXP.
            OnUpdateAfterNEXPValue(AfterNextEXP);
            OnUpdateAfterEXPValue(AfterEXP);
            int   Earrival_EXP    = (int)(AfterNextEXP - AfterEXP);
            Debug.Log("AfterNextEXP   : "+AfterNextEXP);
            Debug.Log("AfterNowLvEXP  : "+AfterNowLvEXP);
            iTweenNEXPAction(Earrival_EXP, Earrival_EXP);
            iTweenEXPAction(AfterEXP, AfterEXP);
            // Tweens whose start and end are equal hold their values for GaugeTime and then call
            // LevelUP_Finalize, so skipping ends the same way the normal chain does.
            iTweengaugeAction(LastScale, LastScale, "LevelUP_Finalize");
        }
    }
    /// <summary>
    /// レベルアップ演出。指定された位置まで移動する
    /// </summary>
    /// <param name="in_Start_X">In_ start_ x.</param>
    /// <param name="in_End_X">In_ end_ x.</param>
    /// <param name="in_handle">In_handle.</param>
    void iTweengaugeAction(float in_Start_X, float in_End_X, string in_handle){
        // iTween passes each interpolated value to OnUpdateGaugeWidth and, when the tween
        // completes, sends in_handle to this object. This handler is what advances the step chain.
        iTween.ValueTo(gameObject, 
                       iTween.Hash("from", in_Start_X, 
                                   "to", in_End_X, 
                                   "time", GaugeTime, 
                                   "onupdate", "OnUpdateGaugeWidth", 
                                   "easeType", iTween.EaseType.easeOutCirc, 
                                   "oncomplete",in_handle,"oncompletetarget",gameObject));
    }
    /// <summary>
    /// HPのiTween
    /// </summary>
    /// <param name="in_Start">In_ start.</param>
    /// <param name="in_End">In_ end.</param>
    void iTweenHPAction(float in_Start, float in_End){
        // The counter tweens use linear easing and GaugeTime minus 0.05, so with GaugeTime 0.5
        // they end at 0.45 seconds, before the gauge completes and the next step starts. None of
        // them has an oncomplete handler.
        iTween.ValueTo(gameObject, 
                       iTween.Hash("from", in_Start, 
                                   "to", in_End, 
                                   "time", GaugeTime - 0.05f, 
                                   "onupdate", "OnUpdateAfterHPValue", 
                                   "easeType", iTween.EaseType.linear));
    }
    /// <summary>
    /// ATKのiTween
    /// </summary>
    /// <param name="in_Start">In_ start.</param>
    /// <param name="in_End">In_ end.</param>
    void iTweenATKAction(float in_Start, float in_End){
        iTween.ValueTo(gameObject, 
                       iTween.Hash("from", in_Start, 
                                   "to", in_End, 
                                   "time", GaugeTime - 0.05f, 
                                   "onupdate", "OnUpdateAfterATKValue", 
                                   "easeType", iTween.EaseType.linear));
    }
    /// <summary>
    /// NextEXPのiTween
    /// </summary>
    /// <param name="in_Start">In_ start.</param>
    /// <param name="in_End">In_ end.</param>
    void iTweenNEXPAction(float in_Start, float in_End){
        iTween.ValueTo(gameObject, 
                       iTween.Hash("from", in_Start, 
                                   "to", in_End, 
                                   "time", GaugeTime - 0.05f, 
                                   "onupdate", "OnUpdateAfterNEXPValue", 
                                   "easeType", iTween.EaseType.linear));
    }
    /// <summary>
    /// EXPのiTween
    /// </summary>
    /// <param name="in_Start">In_ start.</param>
    /// <param name="in_End">In_ end.</param>
    void iTweenEXPAction(float in_Start, float in_End){
        iTween.ValueTo(gameObject, 
                       iTween.Hash("from", in_Start, 
                                   "to", in_End, 
                                   "time", GaugeTime - 0.05f, 
                                   "onupdate", "OnUpdateAfterEXPValue", 
                                   "easeType", iTween.EaseType.linear));
    }

    /// <summary>
    /// Raises the update gauge width event.
    /// </summary>
    /// <param name="param">Param.</param>
    void OnUpdateGaugeWidth(float param) {
        // param is the fill fraction, where 0 is empty and 1 is full, applied as the border
        // sprite's x scale.
        gaugeIn.GetComponentInChildren<exSpriteBorder>().scale = new Vector2(param, 1f);
        gaugeIn.GetComponentInChildren<exSpriteBorder>().Commit();
    }

    /// <summary>
    /// Raises the update A HP value event.
    /// </summary>
    /// <param name="param">Param.</param>
    void OnUpdateAfterHPValue(float param) {
        // The cast truncates toward zero, so a tween value of 12.9 shows as 12.
        int param_int = (int)param;
        exText_afterHP.GetComponentInChildren<exSpriteFont>().text = param_int.ToString();
        exText_afterHP.GetComponentInChildren<exSpriteFont>().Commit();
    }
    /// <summary>
    /// Raises the update A ATK value event.
    /// </summary>
    /// <param name="param">Param.</param>
    void OnUpdateAfterATKValue(float param) {
        int param_int = (int)param;
        exText_afterATK.GetComponentInChildren<exSpriteFont>().text = param_int.ToString();
        exText_afterATK.GetComponentInChildren<exSpriteFont>().Commit();
    }
    /// <summary>
    /// Raises the update A ne XP value event.
    /// </summary>
    /// <param name="param">Param.</param>
    void OnUpdateAfterNEXPValue(float param) {
        int param_int = (int)param;
        exText_NextEXP.GetComponentInChildren<exSpriteFont>().text = param_int.ToString();
        exText_NextEXP.GetComponentInChildren<exSpriteFont>().Commit();
    }
    /// <summary>
    /// Raises the update A EX P value event.
    /// </summary>
    /// <param name="param">Param.</param>
    void OnUpdateAfterEXPValue(float param) {
        int param_int = (int)param;
        exText_EXP.GetComponentInChildren<exSpriteFont>().text = param_int.ToString();
        exText_EXP.GetComponentInChildren<exSpriteFont>().Commit();
    }

    /// <summary>
    /// Perの計算
    /// </summary>
    /// <returns>The culc.</returns>
    /// <param name="in_a">In_a.</param>
    /// <param name="in_base">In_base.</param>
    int perCulc(float in_a, float in_base){
        float in_per = 0f;
        // Computes a percentage and rounds it up, so 1 of 3 gives 33.33 and returns 34. Open and
        // LevelUP_Not call it only with a non-zero base.
        in_per    = ((in_a / in_base) * 100f);
        Debug.Log("per" + in_per.ToString());
        return Mathf.CeilToInt(in_per);
    }

}
