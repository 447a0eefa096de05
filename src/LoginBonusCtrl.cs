/*
 * Runs the login bonus sequence. initialize stores an exit callback, disables the full-screen
 * button and asks the server for stamp data. An error reply shows a dialog that retries the
 * request. A reply with no bonus due closes at once. Otherwise the data is stored and the bonus
 * scene is spawned, and its box tween chains into updateLoginBonus, which hands the data to a
 * LoginBonusManager. When the manager reports completion the screen button is enabled. A press
 * then shows a dialog, and closing that dialog destroys the spawned objects and calls close, which
 * reports whether a bonus was given and destroys this object.
 */
using UnityEngine;
using System.Collections;

//=========================================================
// ログインボーナス制御クラス
//=========================================================
public class LoginBonusCtrl : MonoBehaviour {
	/// <summary>
	/// Receives true when the server returned a non-zero stampOrder and the bonus was shown, false
	/// when it returned zero.
	/// </summary>
	public delegate void OnLoginBonusExit(bool isBonus);

	[SerializeField]
	private EX2D_Button m_screenButton;

	GameObject		m_loginBonusShadow;
	GameObject		m_loginCamera;
	GameObject		m_loginBonusObj;
	GameObject		m_loginCamera2D;
	GameObject		m_loginBonusUI;
	GameObject		m_loginLightObj;
	GameObject		m_loginBonusMainObj;

	/// <summary>
	/// Filled only by onStampGetComplete when stampOrder is non-zero. updateLoginBonus passes
	/// m_stampOrder and the two lists to LoginBonusManager, and bootLoginBonus passes
	/// m_stampGoAround to LoginBonusUI.Open.
	/// </summary>
	int				m_stampOrder;
	System.Collections.ArrayList	m_stampPresentDataList;
	System.Collections.ArrayList	m_stampItemListDataList;
	int				m_stampGoAround;

	bool 			m_isItemPresent;		//ボーナスアイテム獲得時true

	private OnLoginBonusExit m_loginBonusExit;

	//=========================================================
	// イニシャライズ
	//=========================================================
	public void initialize(OnLoginBonusExit _handle){
		m_loginBonusExit = _handle;

		//タッチ判定off
		m_screenButton.ButtonEnable = false;

		// Touch stays off until LoginBonusManager reports completion, so the closing dialog cannot
		// be opened while the bonus animation is still running; the server's answer arrives in
		// onStampGetComplete.
		requestLoginStamp();
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}


	//=========================================================
	// Closeしたときに行う処理
	//=========================================================
	private void close(){
		// The null check lets initialize be given no handler; this object is destroyed either way.
		if(m_loginBonusExit!=null){
			m_loginBonusExit(m_isItemPresent);
		}
		Destroy(gameObject);
	}

	//=========================================================
	// スタンプ情報取得
	//=========================================================
	private void requestLoginStamp() {
		NetworkRequestManager.GetInstance().requestStampGet(onStampGetComplete);
	}

	//=========================================================
	// リクエストコールバック
	//=========================================================
	private void onStampGetComplete(int result,int stampOrder,int stampDay,System.Collections.ArrayList stampPresentDataList,System.Collections.ArrayList stampItemListDataList,int stampGoAround) {
		bool isErr = false;

		// Any negative result is an error except -3, which falls through to the normal branch and
		// is judged by stampOrder like a success.
		if( result < 0 && result != -3 ){
			isErr = true;
		}
		
		if( isErr ){
			// Closing the dialog sends the same request again, so the flow stays here until a
			// non-error result arrives.
			DialogManager.GetInstance ().InvokeNetworkErrorDialog ( DialogManager.TYPE_OK, result, (int _result) => {
				requestLoginStamp();
			});
		}else{
			//ボーナス獲得状態
			if(stampOrder!=0){
				//取得した情報格納
				m_stampOrder = stampOrder;
				m_stampPresentDataList = stampPresentDataList;
				m_stampItemListDataList = stampItemListDataList;
				m_stampGoAround = stampGoAround;
				m_isItemPresent = true;

				bootLoginBonus();

			}else{
				// A stampOrder of zero means nothing is spawned: the exit callback gets false and
				// the object is destroyed straight away.
				m_isItemPresent = false;
				close();
			}
		}
	}

//=========================================================
// ログインボーナス起動
//=========================================================
	void bootLoginBonus ()
	{
		// 影ちゃん登場
		m_loginBonusShadow = (GameObject)Instantiate (Resources.Load ("Prefabs/LoginBonus/Shadow"));
		// Parented to this object and placed 50 units nearer on z than it, in world space.
		m_loginBonusShadow.transform.parent = gameObject.transform;
		m_loginBonusShadow.transform.position = new Vector3 (gameObject.transform.position.x, gameObject.transform.position.y, gameObject.transform.position.z - 50.0f);

//----------------------------------------------------------

		// カメラ登場
		m_loginCamera = (GameObject)Instantiate (Resources.Load ("Prefabs/LoginBonus/LoginCamera"));
		m_loginCamera.transform.parent = transform;
		// The camera, box, light and manager all get the same -500 shift on x and y from their
		// prefab positions, which keeps their prefab-relative layout; changing one offset without
		// the others misaligns the scene.
		m_loginCamera.transform.position = new Vector3 (m_loginCamera.transform.position.x - 500.0f, m_loginCamera.transform.position.y - 500.0f, m_loginCamera.transform.position.z);

//----------------------------------------------------------
		// 箱登場
		m_loginBonusObj = (GameObject)Instantiate (Resources.Load ("Prefabs/LoginBonus/Ita"));
		m_loginBonusObj.transform.parent = transform;
		// The box starts 5 units right of its final spot, and targetPosition removes those 5, so
		// the tween slides it 5 units left; e.g. prefab x 0 gives start -495 and target -500.
		m_loginBonusObj.transform.position = new Vector3 (m_loginBonusObj.transform.position.x + 5.0f - 500.0f, m_loginBonusObj.transform.position.y - 500.0f, m_loginBonusObj.transform.position.z);

		// ターゲット座標
		Vector3 targetPosition = new Vector3 ( m_loginBonusObj.transform.position.x - 5.0f, m_loginBonusObj.transform.position.y, m_loginBonusObj.transform.position.z);

//----------------------------------------------------------
		// 各要素登場
		m_loginCamera2D = (GameObject)Instantiate (Resources.Load ("Prefabs/LoginBonus/LoginCamera2D"));
		m_loginCamera2D.transform.parent = transform;
		// The 2D camera and UI shift their localPosition, with an extra -600 on y; e.g. local
		// (0,0) becomes (-500,-1100).
		m_loginCamera2D.transform.localPosition = new Vector3 (m_loginCamera2D.transform.localPosition.x - 500.0f, m_loginCamera2D.transform.localPosition.y - 600.0f - 500.0f, m_loginCamera2D.transform.localPosition.z);

		m_loginBonusUI = (GameObject)Instantiate (Resources.Load ("Prefabs/LoginBonus/LoginBonusUI"));
		m_loginBonusUI.transform.parent = transform;
		m_loginBonusUI.transform.localPosition = new Vector3 (m_loginBonusUI.transform.localPosition.x - 500.0f, m_loginBonusUI.transform.localPosition.y - 600.0f - 500.0f, m_loginBonusUI.transform.localPosition.z);
		// The UI clamps the go-around count to 0..99. The box tween that follows lasts 0.5s and
		// calls updateLoginBonus on this object when it ends, which continues the sequence.
		m_loginBonusUI.GetComponent<LoginBonusUI> ().Open(m_stampGoAround);

		// 箱移動
		iTween.MoveTo (m_loginBonusObj, iTween.Hash ("position", targetPosition, "time", 0.5f, "easeType", iTween.EaseType.easeOutCirc, "oncomplete", "updateLoginBonus", "oncompletetarget", gameObject));

	}

	//=========================================================
	// ログインボーナス更新
	//=========================================================
	void updateLoginBonus ()
	{
		// 光奥
		m_loginLightObj = (GameObject)Instantiate (Resources.Load ("Prefabs/LoginBonus/lightita"));
		m_loginLightObj.transform.parent = transform;
		m_loginLightObj.transform.position = new Vector3 (m_loginLightObj.transform.position.x - 500.0f, m_loginLightObj.transform.position.y - 500.0f, m_loginLightObj.transform.position.z);

		// ログインボーナスマネージャ
		m_loginBonusMainObj = (GameObject)Instantiate (Resources.Load ("Prefabs/LoginBonus/LoginManager"));
		m_loginBonusMainObj.transform.parent = transform;
		m_loginBonusMainObj.transform.position = new Vector3 (m_loginBonusMainObj.transform.position.x - 500.0f, m_loginBonusMainObj.transform.position.y - 500.0f, m_loginBonusMainObj.transform.position.z);
		// Called right after Instantiate, so the manager holds its data before its own Start runs;
		// onLoginBonusCompelete is the hook that later enables the screen button.
		m_loginBonusMainObj.GetComponent<LoginBonusManager> ().Initialize (m_stampOrder,m_stampPresentDataList,m_stampItemListDataList,onLoginBonusCompelete);

		// 箱破壊
		Destroy (m_loginBonusObj);
	}

	//=========================================================
	// ログインボーナス終了時
	//=========================================================
	void onLoginBonusCompelete ()
	{
		//タッチ判定onnにしておく
		m_screenButton.ButtonEnable = true;
	}

	//=========================================================
	// ボタンの押下イベント
	//=========================================================
	void OnButtonPress(EX2D_Button button){

		// The screen button is switched on only in onLoginBonusCompelete, after the manager
		// reaches its end phase.
		Instantiate(Resources.Load("Prefabs/System/Dialog"));

		DialogManager.GetInstance().SetDialogInfo( 
		                                          DialogManager.TYPE_OK, 
		                                          GameString.GetString("LOGINBONUS_TITLE"),
		                                          GameString.GetString("LOGINBONUS_BODY") );

		DialogManager.GetInstance().SetAutoDestroy(true);

		DialogManager.GetInstance().SetOnCloseCompleteDelegate(
			(int result) => {
				// The box is not in this list because updateLoginBonus already destroyed it; the
				// others go before close destroys this object.
				Destroy(m_loginBonusShadow);
				Destroy(m_loginCamera);
				Destroy(m_loginCamera2D);
				Destroy(m_loginBonusUI);
				Destroy(m_loginLightObj);
				Destroy(m_loginBonusMainObj);

				close();	//Close
			}
		);
	}
}
