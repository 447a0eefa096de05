/*
 * Singleton that hosts the picture-book sub-screens and switches between them with fades. Init
 * fills the prefab table, creates the card list scene and starts its preload. Update then waits in
 * CHANGE_SCENE_EXEC until the scene stops loading, fades in, calls onFadeInComplete and enters
 * RUN. changeScene fades out first, then builds the new scene the same way. The back button goes
 * to the card main scene when the current scene returns true.
 */
using UnityEngine;

public class PictBookManager : EL_Singleton<PictBookManager> {

	//Define-------------------
	public enum SCENE {
		NONE = 0,
		CARD_LIST,
		MAX,
	}
    private enum STATE {
        IDLE = 0,
        RUN,
        CHANGE_SCENE,
        CHANGE_SCENE_EXEC,
    };

    //Serialize----------------
    [SerializeField]
    private Object m_cardListPrefab;

    //Members------------------
    private Object[] m_sceneTable;
    private SCENE m_curScene;
    private SCENE m_nextScene;
    private GameObject m_sceneObj;
    private IPictBookScene m_sceneClass;
    private STATE m_state;


    //Properties---------------
    public GameObject Debug_getSceneObj() { return(m_sceneObj); }


    //UnityMethods-------------
    public bool isRunning() { return(m_state == STATE.RUN); }
    
    protected override void Initialize () {
	}

    public void Init() {
        // Indexed by SCENE; the NONE slot is null, so booting NONE does nothing.
        m_sceneTable = new Object[2];
        m_sceneTable[(int)SCENE.NONE] = null;
        m_sceneTable[(int)SCENE.CARD_LIST] = m_cardListPrefab;

        // The first scene skips the fade-out and goes straight to waiting for its load.
        m_state = STATE.CHANGE_SCENE_EXEC;

	    bootScene( SCENE.CARD_LIST );
        m_sceneClass.preLoad();
    }    

    private void changeScene( SCENE nextScene )
    {
        m_state = STATE.CHANGE_SCENE;
        m_nextScene = nextScene;

    }

	// Update is called once per frame
	public void Update () {
        switch (m_state)
        {
            case STATE.CHANGE_SCENE:
                // The state leaves CHANGE_SCENE before the fade starts, so each request starts one
                // fade; the fade callback moves on to EXEC.
                m_state = STATE.IDLE;

                EL_Singleton<FaderManager>.GetInstance().FadeOut_Master(() =>
                    {
                        bootScene(m_nextScene);
                        m_sceneClass.preLoad();
                        m_state = STATE.CHANGE_SCENE_EXEC;
                    }
                );
                break;

            case STATE.CHANGE_SCENE_EXEC:
                // Fade-in starts only once the scene reports it has finished loading.
                if (!m_sceneClass.isLoading())
                {
                    m_state = STATE.IDLE;
                    EL_Singleton<FaderManager>.GetInstance().FadeIn_Master(() =>
                    {
                        m_sceneClass.onFadeInComplete();
                        m_state = STATE.RUN;
                    }
                    );
                }
                break;
            default:
                break;
        }
	}

    private void bootScene(SCENE scene)
    {
        // Replaces the current scene object with a new one, even when it is the same scene, which
        // is only logged.
        if (m_sceneTable[(int)scene] != null)
        {
            if (scene == m_curScene)
            {
                Debug.Log("same scene load. scene:" + scene);
            }
            Destroy(m_sceneObj);
            m_sceneObj = Instantiate(m_sceneTable[(int)scene]) as GameObject;
            m_sceneObj.transform.parent = gameObject.transform;
            m_sceneObj.transform.localPosition = new Vector3(0.0f, 0.0f, -1.0f);
            m_sceneObj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

            // 初期化とシーンクラスの取得
            m_sceneClass = m_sceneObj.GetComponent<IPictBookScene>();
            m_sceneClass.initialize();

            m_curScene = scene;
        }
    }

    private void OnBackButton(EX2D_Button button)
    {
        // Leaves only when the scene returns true, and turns the button off first so a second
        // press cannot start another scene change.
        if (m_sceneClass.onBackButtonPressed())
        {
            //二回押して読み込みエラーを起こす対策
            button.ButtonEnable = false;
            EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.CARD_MAIN);
        }
    }
}
