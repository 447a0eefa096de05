/*
 * Singleton that owns the active defence sub-scene, one of the main, member or ranking prefabs,
 * instantiated under itself and driven through its IDefenceScene component. Init builds the main
 * scene directly with no fade or network load. ChangeScene fades out, finalises and destroys the
 * old scene object, unloads unused assets, and builds and initialises the new one. It fades in
 * only after the new scene's LoadNetworkData calls back, and finishes with OnFadeInCompleted.
 */
using UnityEngine;

public class DefenceManager : EL_Singleton<DefenceManager>
{
	public enum Scene
	{
		MAIN = 0,			// メインシーン。
		MEMBER,				// 人員集めシーン。
		RANKING,			// ランキングシーン。
		MAX
	}

	private Scene					m_scene;	// シーン。
	private GameObject				m_obj;		// シーンオブジェクト。
	private IDefenceScene			m_sceneObj;	// シーンスクリプト。
	private System.Action			m_networkCallBack;	// 通信完了コールバック。

	// パブリック。

	// 初期化。
	protected override void Initialize()
	{
		return;
	}

	public void Init()
	{
		// デフォルトシーンを指定する。
		m_scene = Scene.MAIN;
		// m_scene is set to MAIN first so a later ChangeScene(MAIN) is ignored; this path skips
		// LoadNetworkData and calls OnFadeInCompleted straight away.
		CreateMainScene();

		m_sceneObj = (IDefenceScene)m_obj.GetComponent( typeof(IDefenceScene) );
		m_sceneObj.Initialize ();
		m_sceneObj.OnFadeInCompleted ();

		return;
	}

	// 終了処理。
	public void Exit()
	{
		// Only finalises the current scene script; its object is left in place.
		if(m_sceneObj != null)
		{
			m_sceneObj.FinalizeScene();
		}

		return;
	}
	
	// Use this for initialization
	void Start ()
	{
		return;
	}
	
	// Update is called once per frame
	void Update ()
	{
		return;
	}

	// シーン切り替え。
	public void ChangeScene(Scene scene)
	{
		//----前のシーンと値が一緒だったら切り替えを行わない。
		if(scene == m_scene)
		{
			return;
		}

		EL_Singleton<FaderManager>.GetInstance().FadeOut_Master(delegate() {		// 画面をフェードアウトさせる。
			// m_scene changes only once the fade-out has finished, while the same-scene check
			// above runs at call time.
			m_scene = scene;

			//----スクリプト終了処理。
			if (m_sceneObj != null)
			{
				m_sceneObj.FinalizeScene();
			}
			
			// シーン切り替えにより不要になったオブジェクトを削除する。
			Destroy (m_obj);
			
			Resources.UnloadUnusedAssets ();

			//----シーン切り替え。
			switch(scene)
			{
			case Scene.MAIN:
				CreateMainScene();
				break;
			case Scene.MEMBER:
				CreateMemberScene();
				break;
			case Scene.RANKING:
				CreateRankingScene();
				break;
			default:
				break;
			}

			// Each scene prefab has to carry an IDefenceScene component, since its methods are
			// called here without a null check.
			m_sceneObj = (IDefenceScene)m_obj.GetComponent( typeof(IDefenceScene) );
			m_sceneObj.Initialize ();
			
			// ネット通信して、戻ってきたらフェードインさせる。
			m_sceneObj.LoadNetworkData (delegate()
			                            { 
				EL_Singleton<FaderManager>.GetInstance ().FadeIn_Master (delegate() {
					m_sceneObj.OnFadeInCompleted ();
				});
			});
		});

		return;
	}

	private void CreateMainScene()
	{
		// Unlike the member and ranking scenes, the main scene hides the top menu with
		// InvokeTopMenu(false) rather than destroying it.
		m_obj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Event/Defence/DefenceMain"));
		m_obj.transform.parent		  = this.transform;
		m_obj.transform.localPosition = Vector3.zero;
		m_obj.transform.localScale	  = Vector3.one;

		// メニュー破壊。
		GameManager.GetInstance().InvokeTopMenu(false);
		GameManager.GetInstance().DestroyBottomMenu();
	}

	private void CreateMemberScene()
	{
		m_obj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Event/Defence/DefenceMember"));
		m_obj.transform.parent		  = this.transform;
		m_obj.transform.localPosition = Vector3.zero;
		m_obj.transform.localScale	  = Vector3.one;

		// メニュー破壊。
		GameManager.GetInstance().DestroyTopMenu();
		GameManager.GetInstance().DestroyBottomMenu();

		return;
	}
	
	private void CreateRankingScene()
	{
		m_obj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Event/Defence/DefenceRanking"));
		m_obj.transform.parent		  = this.transform;
		m_obj.transform.localPosition = Vector3.zero;
		m_obj.transform.localScale	  = Vector3.one;

		// メニュー破壊。
		GameManager.GetInstance().DestroyTopMenu();
		GameManager.GetInstance().DestroyBottomMenu();

		return;
	}

	/// <summary>
	/// 終了。
	/// </summary>
	public void ExitDefenceScene()
	{
		//----シーン遷移:インビジ用。
		GameManager.GetInstance().ChangeScene(GameManager.SceneState.WORLD);
	}
	
	/// <summary>
	/// 特攻情報を読み込む。
	/// </summary>
	/// <param name="act">Act.</param>
	public void LoadDefenceData(System.Action act)
	{
		m_networkCallBack = act;

		// Completes at once with result 1, which LoadDefenceDataComplete ignores, so the callback
		// runs before this method returns.
		LoadDefenceDataComplete(1);

		return;
	}
	
	/// <summary>
	/// 特攻情報の読み込み完了後。
	/// </summary>
	/// <param name="result">Result.</param>
	private void LoadDefenceDataComplete(int result)
	{
		// 処理完了時に呼ぶ処理。
		m_networkCallBack();
		
		return;
	}
}
