/*
 * Plays the single-card gacha reveal. It reads the first gacha result and builds a GachaMatrix
 * from its rarity and attribute, which picks the start, temple, board, light and animation
 * variants. Start runs Setup, which dresses the scene and stops every animation, then spawns a
 * camera and a GachaEventUI. Update waits in TOUCH_WAIT until the master fade ends, then calls
 * Open once; Open plays the chosen animations and starts a timer that moves the state to SKIP_OK.
 * Only in SKIP_OK does a button press switch to the result scene, and OnDestroy restores the UI
 * camera and frees spawned objects.
 */
using System.Linq;
using UnityEngine;

/// <summary>
/// 加算ガチャ演出
/// </summary>
public class GachaEventCrystal : MonoBehaviour
{
    [SerializeField]
    private GameObject obj_chara_card;      //カードポジションオブジェクト

    [SerializeField]
    private GameObject obj_chara_shadow;    //カードポジションオブジェクト


    [SerializeField]
    private GameObject[] obj_door;    //扉オブジェクト
    [SerializeField]
    private GameObject m_objLightKira;
    [SerializeField]
    private GameObject m_objLightA;
    [SerializeField]
    private GameObject m_objLightB;
    [SerializeField]
    private GameObject m_objStart;
    [SerializeField]
    private GameObject[] m_colTempleFloor;
    [SerializeField]
    private GameObject[] m_colTempleWall;
    [SerializeField]
    private GameObject[] m_colTempleCircle;
    [SerializeField]
    private GameObject[] m_colBoardMainTex;
    [SerializeField]
    private GameObject[] m_colBoard;
    [SerializeField]
    private GameObject m_animBoard;
    [SerializeField]
    private GameObject m_effBoardA;
    [SerializeField]
    private GameObject m_effBoardB;
    [SerializeField]
    private GameObject m_camera;
    [SerializeField]
    private GameObject m_cameraFog;
    [SerializeField]
    private GameObject obj_crystal;
    [SerializeField]
    private GameObject obj_coin;
    [SerializeField]
    private GameObject obj_evolution_mark;

    private GameObject obj_camera;
    private GameObject obj_UI;


    /// <summary>
    /// Built in Setup from the first result's rarity and attribute; every later variant choice
    /// (start, temple, board, lights, break) reads from it, so Setup must run before Open or
    /// OnBoardColorChange.
    /// </summary>
    private GachaMatrix m_gachaMatrix;
    /// <summary>
    /// Running index into m_boardTable, advanced by OnBoardColorChange; Setup resets it to 0, which
    /// is GREEN.
    /// </summary>
    private int m_boardChangeNum;

    /// <summary>
    /// Spawned by setBoardTexture for SILVER or GOLD boards and destroyed in OnDestroy.
    /// </summary>
    private GameObject m_silverRing;
    private GameObject m_goldRing;

    public enum STATE
    {
        TOUCH_WAIT = 0,
        EXEC,    //演出開始中
        SKIP_OK, //演出スキップ開始
        CLOSE      //演出成功で終了
    }
    /// <summary>
    /// Starts as TOUCH_WAIT, the enum's zero value; Update moves it to EXEC, the skip timer to
    /// SKIP_OK, and a button press to CLOSE, which keeps further presses from changing scene again.
    /// </summary>
    private STATE state;
    private GachaEventUI gachaEventUi;

    public float skip_delay_time = 1.0f;

    // 演出で使われるガチャボード色
    static readonly GachaMatrix.BoardType[] m_boardTable =
    {
        GachaMatrix.BoardType.GREEN,
        GachaMatrix.BoardType.SILVER,
        GachaMatrix.BoardType.GOLD
    };

    /// <summary>
    /// 開始処理
    /// </summary>
    void Start()
    {
        Setup();

        // Spawned after Setup and destroyed in OnDestroy; the UI is parented beside this object,
        // not under it.
        obj_camera = (GameObject)Instantiate(Resources.Load("Prefabs/Camera/EventCamera2D"));
        obj_UI = (GameObject)Instantiate(Resources.Load("Prefabs/Gacha/GachaEventUI"));
        obj_UI.transform.parent = this.transform.parent;
        obj_UI.transform.localPosition = Vector3.zero;


        gachaEventUi = obj_UI.GetComponent<GachaEventUI>();
        // Set here, before Update can call Open, because OpenWindow and OpenRarity read these
        // delays when they start their timers.
        gachaEventUi.rarity_delay_time = 7.0f;
        gachaEventUi.window_delay_time = 7.0f;

        EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.BGM.Gacha);
    }

    void ResizeTobira()
    {
        transform.Find("gacha_tobira").localScale *= 1.2f;
    }

    /// <summary>
    /// セットアップ
    /// </summary>
    void Setup()
    {
		// ガチャ結果
        GachaManager gm = EL_Singleton<GachaManager>.GetInstance();
        // Only the first result is shown; an empty result list would throw here.
        GachaUserCardData data = (GachaUserCardData)gm.GetResultList()[0];
        
        // 情報計算
        m_gachaMatrix = new GachaMatrix();
        m_gachaMatrix.setup((Consts.RARITY)data.cardData.rarity, data.cardData.attr);
		m_boardChangeNum = 0;
        
        // ドア変更
        for (int i = 0; i < obj_door.Length; ++i)
        {
            obj_door[i].renderer.material.mainTexture = (Texture2D)Resources.Load("Textures/Gacha/gachatobira_rare");
        }

        Utils.DeactivateChildren(obj_crystal, true);
        Utils.DeactivateChildren(obj_coin, false);

        // スタート変更
        if (m_gachaMatrix.getStartType() == GachaMatrix.StartType.RARE)
        {
			Utils.DeactivateChildren(m_objStart, true);
		}
        else
        {
			Utils.DeactivateChildren(m_objStart, false);
        }

        // 神殿テクスチャ差し替え
		string sBase = string.Empty;
		// Fire gives "_red" for both names; YELLOW gives floor and wall "_yellow" but the circle
		// "mahoujin_add_kiiro"; any other temple type falls back to "_blue".
		string sCircle = string.Empty;
		if (m_gachaMatrix.getTempleType() == GachaMatrix.TempleType.ATTR_FIRE) {
			sBase   = "_red";
			sCircle = "_red";
		} else if (m_gachaMatrix.getTempleType() == GachaMatrix.TempleType.YELLOW) {
			sBase   = "_yellow";
			sCircle = "_kiiro";
		} else {
			sBase   = "_blue";
			sCircle = "_blue";
		}
		Texture2D texBaseFloor = (Texture2D)Resources.Load("Textures/Gacha/gacha_tex/gachajimencol" + sBase);
		Texture2D texBaseHead  = (Texture2D)Resources.Load("Textures/Gacha/gacha_tex/gachakabecol"  + sBase);
		Texture2D texCircle    = (Texture2D)Resources.Load("Textures/Gacha/gacha_tex/mahoujin_add"  + sCircle);
		for (int i = 0; i < m_colTempleFloor.Length; i++) {
			m_colTempleFloor[i].renderer.material.mainTexture = texBaseFloor;
		}
		for (int i = 0; i < m_colTempleWall.Length; i++) {
			// Each wall renderer needs two materials: slot 0 takes the floor texture and slot 1
			// the wall head texture.
			m_colTempleWall[i].renderer.materials[0].mainTexture = texBaseFloor;
			m_colTempleWall[i].renderer.materials[1].mainTexture = texBaseHead;
		}
		for (int i = 0; i < m_colTempleCircle.Length; i++) {
			m_colTempleCircle[i].renderer.material.mainTexture = texCircle;
		}

        // 初期色変更
        setBoardTexture(m_gachaMatrix.getBoardType());

		// Each light group's children are switched by the matrix's matching flag.
		Utils.DeactivateChildren(m_objLightKira, m_gachaMatrix.checkLightKira());
		Utils.DeactivateChildren(m_objLightA,    m_gachaMatrix.checkLightA());
		Utils.DeactivateChildren(m_objLightB,    m_gachaMatrix.checkLightB());

		// The break flag picks board effect A or B here, and Open reads the same flag to pick the
		// matching sekiban, camera and silhouette animations, so the two choices stay paired.
		if (m_gachaMatrix.checkBreak()) {
			Utils.DeactivateChildren(m_effBoardA, true);
			Utils.DeactivateChildren(m_effBoardB, false);
		} else {
			Utils.DeactivateChildren(m_effBoardA, false);
			Utils.DeactivateChildren(m_effBoardB, true);
		}

        // キャラ画像
        Texture2D tex        = gm.GetResultTexture(0, GachaManager.IMG_KIND.MIDDLE);
        Texture2D texShadow  = gm.GetResultTexture(0, GachaManager.IMG_KIND.BIG);
        // The shadow texture is applied only when the middle texture loaded; otherwise both
        // renderers keep their existing textures.
        if (tex)
        {
            obj_chara_card.renderer.material.mainTexture = tex;
            obj_chara_card.renderer.material.mainTexture.wrapMode = TextureWrapMode.Repeat;

            obj_chara_shadow.renderer.material.mainTexture = texShadow;
            obj_chara_shadow.renderer.material.mainTexture.wrapMode = TextureWrapMode.Repeat;
        }

        obj_evolution_mark.SetActive(data.cardData.isEvolutionCard());

        // カメラを止める
        GameManager gm2 = EL_Singleton<GameManager>.GetInstance();
        // Disabled for the reveal and re-enabled in OnDestroy; the scene's animations are then
        // stopped until Open.
        gm2.UICamera.enabled = false;


        // アニメーションを止める
        Utils.AnimationPlayAll(this.gameObject, false);
    }

    /// <summary>
    /// ドア開き演出開始
    /// </summary>
    void Open()
    {
        // アニメーションを再生する
        string[] names = new string[] { "sekiban", "Main Camera", "moya", "chara1" };
        // Setup stopped every animation; only objects with these names restart here.
        Utils.AnimationPlayAll(this.gameObject, true, names);

        if (m_gachaMatrix.getStartType() == GachaMatrix.StartType.RARE)
        {
            m_cameraFog.animation.Play("flash_new01");
        }
        else
        {
            m_cameraFog.animation.Play("flash_new02");
        }

        if (m_gachaMatrix.checkBreak())
        {
            m_animBoard.animation.Play("sekiban_ani01");
            m_camera.animation.Play("cam_new01");
            obj_chara_shadow.animation.Play("silet01");
        }
        else
        {
            m_animBoard.animation.Play("sekiban_ani02");
            m_camera.animation.Play("cam_new02");
            obj_chara_shadow.animation.Play("silet02");
        }

        // After skip_delay_time seconds OnSkipDelayComplete sets SKIP_OK, which is what lets
        // OnPressedButton leave the scene.
        iTween.ValueTo(this.gameObject, iTween.Hash(
           "from", 0,
           "to", 1,
           "time", skip_delay_time,
           "onupdate", "dummy",
           "oncomplete", "OnSkipDelayComplete")
        );

        //状態更新
        GachaUserCardData data = (GachaUserCardData)EL_Singleton<GachaManager>.GetInstance().GetResultList()[0];

        string cardName = data.cardData.name;
        // Window and rarity appear after their own delays (7 s each, set in Start); rarities below
        // A get no rarity effect.
        gachaEventUi.OpenWindow(cardName);
        gachaEventUi.OpenRarity((Consts.RARITY)data.cardData.rarity);
        gachaEventUi.CloseTouch();
    }

    /// <summary>
    /// 板テクスチャ変更
    /// </summary>
	void setBoardTexture(GachaMatrix.BoardType type)
    {
        Texture2D tex;
        // SILVER and GOLD also spawn a ring prefab under this object and play the circle sound at
        // pitch 1.1 or 1.2; any other type only swaps to the green texture.
        if (type == GachaMatrix.BoardType.SILVER)
        {
			tex = (Texture2D)Resources.Load("Textures/Gacha/sekiban/sekibanFIX_silver");
			m_silverRing = (GameObject)Instantiate(Resources.Load("Prefabs/Gacha/silver"));
			m_silverRing.transform.parent = this.gameObject.transform;
			m_silverRing.transform.localPosition = Vector3.zero; 

			EL_Singleton<SoundManager>.GetInstance().PlayPitch(SoundManager.SE.GachaCircle, 1.1f, -1);
        }
        else if(type == GachaMatrix.BoardType.GOLD)
        {
            tex = (Texture2D)Resources.Load("Textures/Gacha/sekiban/sekiban_gold");
			m_goldRing = (GameObject)Instantiate(Resources.Load("Prefabs/Gacha/gold"));
			m_goldRing.transform.parent = this.gameObject.transform;
			m_goldRing.transform.localPosition = Vector3.zero; 

			EL_Singleton<SoundManager>.GetInstance().PlayPitch(SoundManager.SE.GachaCircle, 1.2f, -1);
        }
        else
        {
            tex = (Texture2D)Resources.Load("Textures/Gacha/sekiban/sekiban_green");
        }

        for (int i = 0; i < m_colBoardMainTex.Length; i++) {
			m_colBoardMainTex[i].renderer.material.mainTexture = tex;
		}
		for (int i = 0; i < m_colBoard.Length; i++) {
			// These boards take the texture in material slot 1, unlike m_colBoardMainTex which
			// uses the main material.
			m_colBoard[i].renderer.materials[1].mainTexture = tex;
		}
    }

    /// <summary>
    /// スキップ解禁
    /// </summary>
    void OnSkipDelayComplete()
    {
        state = STATE.SKIP_OK;
    }


    void OnDestroy()
    {
        // Stops all sound effects and destroys spawned objects, then turns the UI camera back on
        // if it still exists.
        EL_Singleton<SoundManager>.GetInstance().StopAllSE();
		Destroy(m_silverRing);
		Destroy(m_goldRing);
		Destroy(obj_camera);
        Destroy(obj_UI);
        GameManager gm = EL_Singleton<GameManager>.GetInstance();
        if (gm.UICamera != null)
        {
            gm.UICamera.enabled = true;
        }
    }

    /// <summary>
    /// 毎フレーム処理
    /// </summary>
    void Update()
    {
        // Only TOUCH_WAIT does work; the fade check runs every frame, and switching to EXEC before
        // Open ensures Open runs once.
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

    /// <summary>
    /// GachaMatrix.getColorChange gives how many colour steps to advance for step no. From 0, a
    /// result of 1 gives index 1 and SILVER, a later 1 gives 2 and GOLD; a result of 2 from 0 jumps
    /// straight to GOLD. GREEN is never re-applied here, and once the index reaches 3 no texture
    /// changes. A zero result only replays the circle sound, at pitch 1.1 when the count is exactly
    /// 1 and 1.0 otherwise.
    /// </summary>
    public void OnBoardColorChange(int no)
    {
        int num = m_gachaMatrix.getColorChange(no);
        if (num > 0)
        {
            m_boardChangeNum += num;
            if (m_boardChangeNum < 3)
            {
                setBoardTexture(m_boardTable[m_boardChangeNum]);
            }
        }
        else
        {
            if (m_boardChangeNum == 1)
            {
                EL_Singleton<SoundManager>.GetInstance().PlayPitch(SoundManager.SE.GachaCircle, 1.1f, -1);
            }
            else
            {
                EL_Singleton<SoundManager>.GetInstance().PlayPitch(SoundManager.SE.GachaCircle, 1.0f, -1);
            }
        }
    }

    private void OnPressedButton(EX2D_Button button)
    {
        switch(state)
        {
            // Presses before the skip timer ends are ignored, and presses in CLOSE match no case
            // and do nothing.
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
