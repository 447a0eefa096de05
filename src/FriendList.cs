using UnityEngine;
using System.Collections;

/// <summary>
/// One user row, holding a cheer or follow button, a mutual-follow mark and an optional unread
/// badge. Tapping the background opens the profile by default.
/// </summary>
public class FriendList : MonoBehaviour {
	private FriendData friend_data;
	private Texture2D leader_chara_texture;

	[SerializeField] private SysFontText text_name;
	[SerializeField] private SysFontText text_level;
	[SerializeField] private SysFontText text_comment;

	//ボタン
	public enum BUTTON_TYPE {
		NONE,
		CHEER,
		FOLLOW,
	}
	/// <summary>
	/// button_type is remembered so SetButtonState and the request callbacks know which pair of
	/// buttons to show.
	/// </summary>
	private BUTTON_TYPE button_type = BUTTON_TYPE.NONE;	//初期化し直し用
	public enum BUTTON_STATE {
		NONE,
		ENABLE,
		DISABLE,
	}
	private BUTTON_STATE button_state = BUTTON_STATE.NONE;

	[SerializeField] private GameObject button_cheer_enable;
	[SerializeField] private GameObject button_cheer_disable;
	[SerializeField] private GameObject button_follow_enable;
	[SerializeField] private GameObject button_follow_disable;

	[SerializeField] private exSpriteBorder obj_BG;
	[SerializeField] private GameObject obj_mutual;				//相互フォローマーク

	//2011/11/22 ユーザが持っているBGとかの表示を変えるための変数
	[SerializeField] private GameObject obj_BG_friend;				//他人の場合の背景
	[SerializeField] private GameObject obj_BG_myself;				//自分の場合の背景

	[SerializeField] private GameObject icon_chara;					//リーダーのアイコン
	[SerializeField] private exSprite icon_frame;					//アイコンフレーム
	[SerializeField] private GameObject icon_ss_card_effect;		//ssカードなら有効

	public enum STATE {
		NONE,
		REQUEST
	}
	private STATE state;

	public delegate void OnPressedBGDelegate(FriendData friend_data , Texture2D leader_chara_texture);
	public delegate void OnCheerStartDelegate();
	public delegate void OnCheerEndDelegate();
	public delegate void OnFollowStartDelegate();
	public delegate void OnFollowEndDelegate();
	public delegate void OnBGStartDelegate();
	public delegate void OnBGEndDelegate();
	private OnPressedBGDelegate onPressedBGDelegate;
	private OnCheerStartDelegate onCheerStartDelegate;
	private OnCheerEndDelegate onCheerEndDelegate;
	private OnFollowStartDelegate onFollowStartDelegate;
	private OnFollowEndDelegate onFollowEndDelegate;
	private OnBGStartDelegate onBGStartDelegate;
	private OnBGEndDelegate onBGEndDelegate;

	// Use this for initialization
	void Awake(){
		// Rows open the profile by default. Passing null to SetOnPressedBGDelegate disables the
		// background button.
		SetOnPressedBGDelegate(InvokeProfile);
	}

	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}


	public void Setup(FriendData data ,  Texture2D texture , bool isMutual , bool isDispNew , bool isMyself = false) {
		Debug.Log("FriendList.Setup: " + data.userId + ", " + data.leaderCardImg);

		obj_BG_friend.SetActive(!isMyself);	//2011/11/22追加（友達BGの表示/非表示）
		obj_BG_myself.SetActive(isMyself);	//2011/11/22追加（自分BGの表示/非表示）

		friend_data = data;
		text_name.Text = data.name;
		text_level.Text = "Lv." + data.level.ToString();
		text_comment.Text = data.appealComment;
		leader_chara_texture = texture;

		//リーダーのアイコン
		icon_chara.renderer.material.mainTexture = leader_chara_texture;
		Cards.ReplaceFrame(icon_frame , data.leaderCardAttr , data.leaderCardRarity);
		// Rarity 9 or above turns on the extra card effect.
		icon_ss_card_effect.SetActive(data.leaderCardRarity >= 9);

		//相互フォロー
		obj_mutual.SetActive(isMutual);


		//新着マーク表示
		if(isDispNew == true && data.noReadNum > 0){
			GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/System/Badge"));
			obj.transform.parent = gameObject.transform;
			obj.transform.localPosition = new Vector3(-225 , -20 , -5);
			// The badge gets 99 as its cap for the unread count.
			obj.GetComponent<Badge>().SetNumber(data.noReadNum , 99);
		}
	}

	//ボタンの種類をセット
	public void SetButtonType(BUTTON_TYPE _button_type , BUTTON_STATE _button_state) {
		button_type = _button_type;
		SetButtonState(_button_state);
	}

	//ボタンの状態をセット
	public void SetButtonState(BUTTON_STATE _button_state) {
		button_state = _button_state;

		//ボタンの状態を変更
		button_cheer_enable.SetActive(button_type == BUTTON_TYPE.CHEER && button_state == BUTTON_STATE.ENABLE);
		button_cheer_disable.SetActive(button_type == BUTTON_TYPE.CHEER && button_state == BUTTON_STATE.DISABLE);
		button_follow_enable.SetActive(button_type == BUTTON_TYPE.FOLLOW && button_state == BUTTON_STATE.ENABLE);
		button_follow_disable.SetActive(button_type == BUTTON_TYPE.FOLLOW && button_state == BUTTON_STATE.DISABLE);
	}


	//BGが押された後の処理を設定
	public void SetOnPressedBGDelegate(OnPressedBGDelegate handle) {
		onPressedBGDelegate = handle;

		//デリゲートが未設定ならボタンを無効にする
		obj_BG.gameObject.GetComponent<EX2D_Button>().ButtonEnable = (onPressedBGDelegate != null);
	}

	//デリゲートを設定
	public void SetDelegate(OnCheerStartDelegate _onCheerStartDelegate , OnCheerEndDelegate _onCheerEndDelegate , OnFollowStartDelegate _onFollowStartDelegate  , OnFollowEndDelegate _onFollowEndDelegate , OnBGStartDelegate _onBGStartDelegate , OnBGEndDelegate _onBGEndDelegate) {
		onCheerStartDelegate = _onCheerStartDelegate;
		onCheerEndDelegate = _onCheerEndDelegate;
		onFollowStartDelegate = _onFollowStartDelegate;
		onFollowEndDelegate = _onFollowEndDelegate;
		onBGStartDelegate = _onBGStartDelegate;
		onBGEndDelegate = _onBGEndDelegate;
	}
	

	private void OnPressedBG(EX2D_Button button) {
		//プロフィールを呼び出す
		if(onPressedBGDelegate != null) {
			onPressedBGDelegate(friend_data , leader_chara_texture);
		}

		//ページ遷移を通知
		if(onBGStartDelegate != null) {
			onBGStartDelegate();
		}
	}

	private void InvokeProfile(FriendData friend_data , Texture2D leader_chara_texture) {
		if(ProfileManager.isEnable() == true){return;}
		if(EL_Singleton<FriendManager>.GetInstance().GetState() != FriendManager.STATE.NONE){return;}
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Decide, -1);
		EL_Singleton<FriendManager>.GetInstance().RequestFriendDetail(friend_data , leader_chara_texture ,
			   OnSendGreetingComplete,
			   OnAddFollowUserComplete,
			   OnDeleteFollowUserComplete,
			   OnProfileComplete);
	}

	private void OnProfileComplete() {
		//ページ遷移を通知
		if(onBGEndDelegate != null) {
			onBGEndDelegate();
		}
	}

	private void OnPressedCheerEnable(EX2D_Button button) {
		if(ProfileManager.isEnable() == true){return;}
		if(EL_Singleton<FriendManager>.GetInstance().GetState() != FriendManager.STATE.NONE){return;}
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Decide, -1);
		EL_Singleton<FriendManager>.GetInstance().RequestSendGreeting(friend_data , OnSendGreetingComplete);
		if(onCheerStartDelegate != null) {
			onCheerStartDelegate();
		}
	}

	private void OnSendGreetingComplete(int result, int pointTotal) {
		// Only a positive result counts as success. The end callback fires either way so the
		// caller can unlock its UI.
		if(result > 0) {
			//ボタンをグレーアウト
			if(button_type == BUTTON_TYPE.CHEER) {
				SetButtonState(BUTTON_STATE.DISABLE);
			}
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Greeting, -1); 
		}
		
		//非同期処理の終了を通知
		if(onCheerEndDelegate != null) {
			onCheerEndDelegate();
		}
	}


	private void OnPressedFollowEnable(EX2D_Button button) {
		if(ProfileManager.isEnable() == true){return;}
		if(EL_Singleton<FriendManager>.GetInstance().GetState() != FriendManager.STATE.NONE){return;}
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Decide, -1);
		EL_Singleton<FriendManager>.GetInstance().RequestAddFollowUser(friend_data , OnAddFollowUserComplete);

		//非同期を通知
		if(onFollowStartDelegate != null) {
			onFollowStartDelegate();
		}
	}
	private void OnAddFollowUserComplete(int result, UserStatusData userStatusData , FriendTotalNumData friendTotalNumData , ArrayList friendFollowStatusDataList) {
		if(result > 0) {
			//ボタンをグレーアウト
			if(button_type == BUTTON_TYPE.FOLLOW) {
				SetButtonState(BUTTON_STATE.DISABLE);
			}
			if(button_type == BUTTON_TYPE.CHEER){
				// After a follow, the cheer button opens up again unless this user has already
				// been cheered.
				SetButtonState(friend_data.greetingFlag ? BUTTON_STATE.DISABLE : BUTTON_STATE.ENABLE);
			}
		}

		//相互判定
		if(result > 0) {
			// On success the first entry of the status list decides whether the user now follows
			// back.
			FriendFollowStatusData data = (FriendFollowStatusData)friendFollowStatusDataList[0];
			obj_mutual.SetActive(data.isFollower);
		}


		//非同期処理の終了を通知
		if(onFollowEndDelegate != null) {
			onFollowEndDelegate();
		}
	}
	private void OnDeleteFollowUserComplete(int result, UserStatusData userStatusData , FriendTotalNumData friendTotalNumData) {
		if(result > 0) {
			//ボタンをグレーに設定
			if(button_type == BUTTON_TYPE.FOLLOW) {
				SetButtonState(BUTTON_STATE.ENABLE);
			}
			if(button_type == BUTTON_TYPE.CHEER){
				SetButtonState(BUTTON_STATE.DISABLE);
			}
		}

		//相互判定を無効
		if(result > 0) {
			obj_mutual.SetActive(false);
		}
	}


	//リストを有効無効
	public void SetButtonEnable(bool _isButtonEnable) {
		// The background stays off without a profile handler, even when the list is enabled.
		obj_BG.gameObject.GetComponent<EX2D_Button>().ButtonEnable = (_isButtonEnable && onPressedBGDelegate != null);
		button_cheer_enable.GetComponent<EX2D_Button>().ButtonEnable = _isButtonEnable;
		button_cheer_disable.GetComponent<EX2D_Button>().ButtonEnable = _isButtonEnable;
		button_follow_enable.GetComponent<EX2D_Button>().ButtonEnable = _isButtonEnable;
		button_follow_disable.GetComponent<EX2D_Button>().ButtonEnable = _isButtonEnable;
	}

	//リストの高さを返す
	public float GetHeight(){
		// The row height is used for spacing in the list, so it must be set on the prefab before
		// layout.
		return (float)obj_BG.height;
	}
}
