/*
 * Plays the ten-card gacha reveal. Setup reads the first ten results and, for each one, sets a
 * board texture by rarity, the card picture and up to three light groups, then starts all
 * animations. Update waits for the master fade to end, moves to EXEC and calls Open once, which
 * starts a coroutine that sets SKIP_OK after skip_delay_time. A screen or button press in SKIP_OK
 * plays the decide sound and changes to the result scene, but screen presses are ignored while the
 * camera animation still plays.
 */
using UnityEngine;

/// <summary>
/// 加算ガチャ演出
/// </summary>
public class GachaEvent_10Card : MonoBehaviour
{
    public enum STATE
    {
        TOUCH_WAIT = 0,
        EXEC,    //演出開始中
        SKIP_OK, //演出スキップ開始
        CLOSE      //演出成功で終了
    }
    private STATE state;

    /// <summary>
    /// Per-card arrays indexed by result position 0 to 9; each needs at least ten entries.
    /// </summary>
    [SerializeField]
    private GameObject[] m_cardObj;
    [SerializeField]
    private GameObject[] m_boardMaterial;
    [SerializeField]
    private GameObject[] m_lightKira;
    [SerializeField]
    private GameObject[] m_lightA;
    [SerializeField]
    private GameObject[] m_lightB;
    [SerializeField]
    private GameObject m_skipButton;
    [SerializeField]
    private Animation m_cameraAnim;

    private GameObject obj_camera;

    public float skip_delay_time = 0.6f;

    // Use this for initialization
    void Start ()
    {
        //ガチャイベントマネージャの初期化
        Setup();

        obj_camera = (GameObject)Instantiate(Resources.Load("Prefabs/Camera/EventCamera2D"));
        EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.BGM.Gacha);
    }

    void Setup()
    {
        GachaManager gm = EL_Singleton<GachaManager>.GetInstance();
        System.Collections.ArrayList resultArray = gm.GetResultList();
        // Assumes at least ten results and ten entries in every per-card array, or the indexing
        // throws.
        for (int i = 0; i < 10; ++i)
        {
            GachaUserCardData data = (GachaUserCardData)resultArray[i];
            setBoardTexture(m_boardMaterial[i], (Consts.RARITY)data.cardData.rarity);

            // キャラ画像
            Texture2D tex = gm.getResultTextureList()[i*2 + 1];
            if (tex)
            {
                m_cardObj[i].renderer.material.mainTexture = tex;
                m_cardObj[i].renderer.material.mainTexture.wrapMode = TextureWrapMode.Repeat;
            }

            // Rarity is compared as a raw number: 3 or more lights kira, 5 or more also lights A,
            // 7 or more also lights B.
            Utils.DeactivateChildren(m_lightKira[i], (data.cardData.rarity >= 3));
            Utils.DeactivateChildren(m_lightA[i],    (data.cardData.rarity >= 5));
            Utils.DeactivateChildren(m_lightB[i],    (data.cardData.rarity >= 7));
        }

        Utils.AnimationPlayAll(this.gameObject, true);
    }

    /// <summary>
    /// ドア開き演出開始
    /// </summary>
    void Open()
    {
        StartCoroutine("OnSkipDelayComplete", skip_delay_time);
    }

    void setBoardTexture(GameObject obj, Consts.RARITY rare)
    {
        Texture2D tex;
        // B gets green, B_PLUS silver, and every other rarity gold.
        if (rare == Consts.RARITY.B)
        {
            tex = (Texture2D)Resources.Load("Textures/Gacha/sekiban/sekiban_green");
        }
        else if (rare == Consts.RARITY.B_PLUS)
        {
            tex = (Texture2D)Resources.Load("Textures/Gacha/sekiban/sekibanFIX_silver");
        }
        else
        {
            tex = (Texture2D)Resources.Load("Textures/Gacha/sekiban/sekiban_gold");
        }

        obj.renderer.material.mainTexture = tex;
    }

    /// <summary>
    /// スキップ解禁
    /// </summary>
    System.Collections.IEnumerator OnSkipDelayComplete(float time)
    {
        yield return new WaitForSeconds(time);
        state = STATE.SKIP_OK;
    }

    void OnDestroy()
    {
        EL_Singleton<SoundManager>.GetInstance().StopAllSE();
        Destroy(obj_camera);
    }

    /// <summary>
    /// 毎フレーム処理
    /// </summary>
	void Update () 
    {
        switch (state)
        {
            case STATE.TOUCH_WAIT:
                //フェード処理が終わったら
                if (!EL_Singleton<FaderManager>.GetInstance().isFading(FaderManager.TYPE.MASTER))
                {
                    state = STATE.EXEC;

                    Open();
                }
                break;
        }
	}
    private void OnPressedScreen(EX2D_Button button)
    {
        //演出がまだ終わっていないならなにもしない
        if(m_cameraAnim.IsPlaying("gacha_10ren_ani"))
        {
            return;
        }
        switch (state)
        {
        case STATE.SKIP_OK:
            //シーンを切り替える
            state = STATE.CLOSE;
            EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Decide);
            EL_Singleton<GachaManager>.GetInstance().ChangeScene(GachaManager.SCENE.RESULT);
            break;
        }
    }
    private void OnPressedButton(EX2D_Button button)
    {
        switch (state)
        {
            // Button presses are ignored until the skip delay ends, with no check on the camera
            // animation.
            case STATE.EXEC:
                break;
            case STATE.SKIP_OK:
                //シーンを切り替える
                state = STATE.CLOSE;
                EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Decide);
                EL_Singleton<GachaManager>.GetInstance().ChangeScene(GachaManager.SCENE.RESULT);
                break;
        }
    }
}
