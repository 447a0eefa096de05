/*
 * Drives a settings screen where seven pairs of on/off sprite buttons mirror toggles held in the
 * PlayersStatus singleton, and button handlers write those toggles back and start any follow-up
 * work. ButtonItemChange reads every toggle and sets each pair's sprites and which of its two
 * buttons can be pressed. Update calls it every frame, and most handlers also call it right after
 * changing a value. Two flags gate input: IsRequest is raised while a server call is pending and
 * blocks closing, cache clearing and several toggles until a completion callback lowers it, and
 * IsBackButtonPress stops the toggle handlers once the screen is closing. Some toggles and the
 * account button open child prefabs or DialogManager dialogs instead of changing a value directly.
 */
using UnityEngine;

/// <summary>
/// Initialize and Start are empty, so nothing here checks the sprite fields; all fourteen pair
/// sprites must be assigned before the first Update, because ButtonItemChange uses each of them
/// with no null checks.
/// </summary>
public class ConfigManager : EL_Singleton<ConfigManager>
{
	//親用コンフィグ
	public exSprite ButtonON_1;
	/// <summary>
	/// Pairs are numbered by setting as wired in ButtonItemChange: 1 BGM, 2 SE, 3 ZOKUSEI, 4
	/// STOPPER, 5 UserParentStatus, 6 NOTIFACTIONFULL, 7 NOTIFGRIMORE. After each redraw exactly
	/// one button of a pair is enabled, and it is the one whose handler would change the current
	/// value.
	/// </summary>
	public exSprite ButtonOFF_1;
	public exSprite ButtonON_2;
	public exSprite ButtonOFF_2;
	public exSprite ButtonON_3;
	public exSprite ButtonOFF_3;
	public exSprite ButtonON_4;
	public exSprite ButtonOFF_4;
	public exSprite ButtonON_5;
	public exSprite ButtonOFF_5;
	public exSprite ButtonON_6;
	public exSprite ButtonOFF_6;
	public exSprite ButtonON_7;
	public exSprite ButtonOFF_7;

	//戻るボタン
	public exSprite BackButton;

	//戻るボタンが押された
	private bool IsBackButtonPress = false;

	//通信リクエスト中
	private bool IsRequest = false;

	/// <summary>
	/// Holds the most recent child prefab opened by this screen; each new open overwrites it, and
	/// nothing in this class destroys it.
	/// </summary>
	private GameObject option_obj;

	protected override void Initialize()
	{

	}

	void Start()
	{
	}

	/// <summary>
	/// Because the pairs are re-synced every frame, any ButtonEnable value written elsewhere for
	/// the seven pairs lasts only until the next Update. This includes the disabling done in the
	/// stopper and anshin handlers and by SetStopperButton or SetAnshinButton.
	/// </summary>
	void Update()
	{		
		ButtonItemChange();
	}


	/// <summary>
	/// Lets a caller show the current state immediately, without waiting for the first Update.
	/// </summary>
	public void Init()
	{
		//ボタンステータスセット
		ButtonItemChange();
	}

	/// <summary>
	/// For each setting, one branch makes the OFF button the pressable one (sprite btn_off2,
	/// enabled) and leaves the ON button idle (btn_on, disabled); the other branch swaps both, and
	/// then both sprites are committed. BGM, SE and ZOKUSEI take the OFF-enabled branch at value 0,
	/// STOPPER and both notifications take it at value 1, and pair 5 takes it when UserParentStatus
	/// is true. Example: with BGM at 0 only ButtonOFF_1 is enabled; its handler writes 1, so the
	/// next pass enables only ButtonON_1.
	/// </summary>
	public void ButtonItemChange()
	{
		//BGM
		if(EL_Singleton<PlayersStatus>.GetInstance().GetConfigStatus_BGM() == 0)
		{
			ButtonOFF_1.SetSprite(ButtonOFF_1.atlas,ButtonOFF_1.atlas.GetIndexByName("btn_off2"), false);
			ButtonON_1.SetSprite(ButtonON_1.atlas, ButtonON_1.atlas.GetIndexByName("btn_on"), false);	
			ButtonOFF_1.GetComponent<EX2D_Button>().ButtonEnable = true;
			ButtonON_1.GetComponent<EX2D_Button>().ButtonEnable = false;
		}
		else
		{
			ButtonOFF_1.SetSprite(ButtonOFF_1.atlas,ButtonOFF_1.atlas.GetIndexByName("btn_off"), false);
			ButtonON_1.SetSprite(ButtonON_1.atlas, ButtonON_1.atlas.GetIndexByName("btn_on2"), false);	
			ButtonOFF_1.GetComponent<EX2D_Button>().ButtonEnable = false;
			ButtonON_1.GetComponent<EX2D_Button>().ButtonEnable = true;
		}
		ButtonON_1.Commit();
		ButtonOFF_1.Commit();
		//SE
		if(EL_Singleton<PlayersStatus>.GetInstance().GetConfigStatus_SE() == 0)
		{
			ButtonOFF_2.SetSprite(ButtonOFF_2.atlas,ButtonOFF_2.atlas.GetIndexByName("btn_off2"), false);
			ButtonON_2.SetSprite(ButtonON_2.atlas, ButtonON_2.atlas.GetIndexByName("btn_on"), false);	
			ButtonOFF_2.GetComponent<EX2D_Button>().ButtonEnable = true;
			ButtonON_2.GetComponent<EX2D_Button>().ButtonEnable = false;
		}
		else
		{
			ButtonOFF_2.SetSprite(ButtonOFF_2.atlas,ButtonOFF_2.atlas.GetIndexByName("btn_off"), false);
			ButtonON_2.SetSprite(ButtonON_2.atlas, ButtonON_2.atlas.GetIndexByName("btn_on2"), false);	
			ButtonOFF_2.GetComponent<EX2D_Button>().ButtonEnable = false;
			ButtonON_2.GetComponent<EX2D_Button>().ButtonEnable = true;
		}
		ButtonON_2.Commit();
		ButtonOFF_2.Commit();

		//属性変化
		if(EL_Singleton<PlayersStatus>.GetInstance().GetConfigStatus_ZOKUSEI() == 0)
		{
			ButtonOFF_3.SetSprite(ButtonOFF_3.atlas,ButtonOFF_3.atlas.GetIndexByName("btn_off2"), false);
			ButtonON_3.SetSprite(ButtonON_3.atlas, ButtonON_3.atlas.GetIndexByName("btn_on"), false);	
			ButtonOFF_3.GetComponent<EX2D_Button>().ButtonEnable = true;
			ButtonON_3.GetComponent<EX2D_Button>().ButtonEnable = false;
		}
		else
		{
			ButtonOFF_3.SetSprite(ButtonOFF_3.atlas,ButtonOFF_3.atlas.GetIndexByName("btn_off"), false);
			ButtonON_3.SetSprite(ButtonON_3.atlas, ButtonON_3.atlas.GetIndexByName("btn_on2"), false);	
			ButtonOFF_3.GetComponent<EX2D_Button>().ButtonEnable = false;
			ButtonON_3.GetComponent<EX2D_Button>().ButtonEnable = true;
		}
		ButtonON_3.Commit();
		ButtonOFF_3.Commit();

		//ストッパー
		if(EL_Singleton<PlayersStatus>.GetInstance().GetConfigStatus_STOPPER() == 1)
		{
			ButtonOFF_4.SetSprite(ButtonOFF_4.atlas,ButtonOFF_4.atlas.GetIndexByName("btn_off2"), false);
			ButtonON_4.SetSprite(ButtonON_4.atlas, ButtonON_4.atlas.GetIndexByName("btn_on"), false);	
			ButtonOFF_4.GetComponent<EX2D_Button>().ButtonEnable = true;
			ButtonON_4.GetComponent<EX2D_Button>().ButtonEnable = false;
		}
		else
		{
			ButtonOFF_4.SetSprite(ButtonOFF_4.atlas,ButtonOFF_4.atlas.GetIndexByName("btn_off"), false);
			ButtonON_4.SetSprite(ButtonON_4.atlas, ButtonON_4.atlas.GetIndexByName("btn_on2"), false);	
			ButtonOFF_4.GetComponent<EX2D_Button>().ButtonEnable = false;
			ButtonON_4.GetComponent<EX2D_Button>().ButtonEnable = true;
		}
		ButtonON_4.Commit();
		ButtonOFF_4.Commit();

		//安心設定
		if(EL_Singleton<PlayersStatus>.GetInstance().UserParentStatus)
		{
			ButtonOFF_5.SetSprite(ButtonOFF_5.atlas,ButtonOFF_5.atlas.GetIndexByName("btn_off2"), false);
			ButtonON_5.SetSprite(ButtonON_5.atlas, ButtonON_5.atlas.GetIndexByName("btn_on"), false);	
			ButtonOFF_5.GetComponent<EX2D_Button>().ButtonEnable = true;
			ButtonON_5.GetComponent<EX2D_Button>().ButtonEnable = false;
		}
		else
		{
			ButtonOFF_5.SetSprite(ButtonOFF_5.atlas,ButtonOFF_5.atlas.GetIndexByName("btn_off"), false);
			ButtonON_5.SetSprite(ButtonON_5.atlas, ButtonON_5.atlas.GetIndexByName("btn_on2"), false);	
			ButtonOFF_5.GetComponent<EX2D_Button>().ButtonEnable = false;
			ButtonON_5.GetComponent<EX2D_Button>().ButtonEnable = true;
		}
		ButtonON_5.Commit();
		ButtonOFF_5.Commit();

		//体力全快プッシュ
		if(EL_Singleton<PlayersStatus>.GetInstance().GetConfigStatus_NOTIFACTIONFULL() == 1)
		{
			ButtonOFF_6.SetSprite(ButtonOFF_6.atlas,ButtonOFF_6.atlas.GetIndexByName("btn_off2"), false);
			ButtonON_6.SetSprite(ButtonON_6.atlas, ButtonON_6.atlas.GetIndexByName("btn_on"), false);	
			ButtonOFF_6.GetComponent<EX2D_Button>().ButtonEnable = true;
			ButtonON_6.GetComponent<EX2D_Button>().ButtonEnable = false;
		}
		else
		{
			ButtonOFF_6.SetSprite(ButtonOFF_6.atlas,ButtonOFF_6.atlas.GetIndexByName("btn_off"), false);
			ButtonON_6.SetSprite(ButtonON_6.atlas, ButtonON_6.atlas.GetIndexByName("btn_on2"), false);	
			ButtonOFF_6.GetComponent<EX2D_Button>().ButtonEnable = false;
			ButtonON_6.GetComponent<EX2D_Button>().ButtonEnable = true;
		}
		ButtonON_6.Commit();
		ButtonOFF_6.Commit();

		//グリモア取得プッシュ
		if(EL_Singleton<PlayersStatus>.GetInstance().GetConfigStatus_NOTIFGRIMORE() == 1)
		{
			ButtonOFF_7.SetSprite(ButtonOFF_7.atlas,ButtonOFF_7.atlas.GetIndexByName("btn_off2"), false);
			ButtonON_7.SetSprite(ButtonON_7.atlas, ButtonON_7.atlas.GetIndexByName("btn_on"), false);	
			ButtonOFF_7.GetComponent<EX2D_Button>().ButtonEnable = true;
			ButtonON_7.GetComponent<EX2D_Button>().ButtonEnable = false;
		}
		else
		{
			ButtonOFF_7.SetSprite(ButtonOFF_7.atlas,ButtonOFF_7.atlas.GetIndexByName("btn_off"), false);
			ButtonON_7.SetSprite(ButtonON_7.atlas, ButtonON_7.atlas.GetIndexByName("btn_on2"), false);	
			ButtonOFF_7.GetComponent<EX2D_Button>().ButtonEnable = false;
			ButtonON_7.GetComponent<EX2D_Button>().ButtonEnable = true;
		}
		ButtonON_7.Commit();
		ButtonOFF_7.Commit();

	}

	/// <summary>
	/// The BGM status is written before BGM_Config_Controll is called with SoundManager's current
	/// track, so that call runs after the change; OnButton_BGMON mirrors this with value 0.
	/// </summary>
	private void OnButton_BGMOFF(EX2D_Button button)
	{
		if(IsBackButtonPress) return;
		Debug.Log ("OnButton_BGMOFF");
		EL_Singleton<PlayersStatus>.GetInstance().SetConfigStatus_BGM(1);
		EL_Singleton<SoundManager>.GetInstance().BGM_Config_Controll(EL_Singleton<SoundManager>.GetInstance().getCurrentBGM());

		ButtonItemChange();
	}
							
	private void OnButton_BGMON(EX2D_Button button)
	{
		if(IsBackButtonPress) return;
		Debug.Log ("OnButton_BGMON");
		EL_Singleton<PlayersStatus>.GetInstance().SetConfigStatus_BGM(0);
		EL_Singleton<SoundManager>.GetInstance().BGM_Config_Controll(EL_Singleton<SoundManager>.GetInstance().getCurrentBGM());

		ButtonItemChange();

	}

	private void OnButton_SEOFF(EX2D_Button button)
	{
		if(IsBackButtonPress) return;
		Debug.Log ("OnButton_SEOFF");
		EL_Singleton<PlayersStatus>.GetInstance().SetConfigStatus_SE(1);
		ButtonItemChange();
	}
							
	/// <summary>
	/// The Decide sound is played only after SE has been set back to 0 and the buttons redrawn.
	/// </summary>
	private void OnButton_SEON(EX2D_Button button)
	{
		if(IsBackButtonPress) return;
		Debug.Log ("OnButton_SEON");
		EL_Singleton<PlayersStatus>.GetInstance().SetConfigStatus_SE(0);
		ButtonItemChange();
		
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Decide, -1);
	}

	private void OnButton_ZOKUSEIOFF(EX2D_Button button)
	{
		if(IsBackButtonPress) return;
		Debug.Log ("OnButton_ZOKUSEIOFF");
		EL_Singleton<PlayersStatus>.GetInstance().SetConfigStatus_ZOKUSEI(1);
		ButtonItemChange();
	}
							
	private void OnButton_ZOKUSEION(EX2D_Button button)
	{
		if(IsBackButtonPress) return;
		Debug.Log ("OnButton_ZOKUSEION");
		EL_Singleton<PlayersStatus>.GetInstance().SetConfigStatus_ZOKUSEI(0);
		ButtonItemChange();
	}

	/// <summary>
	/// Unlike STOPPERON, this change goes through the server. It raises IsRequest, disables and
	/// unlinks BackButton, disables pair 4, and sends requestSetStopperFlag(0). The local STOPPER
	/// value is written only in SetStopperOptionSettingsComplete on status 1, and further taps are
	/// ignored while IsRequest stays set.
	/// </summary>
	private void OnButton_STOPPEROFF(EX2D_Button button)
	{
		if(IsRequest) return;
		if(IsBackButtonPress) return;
		Debug.Log ("OnButton_STOPPEROFF");

		//リクエンストスタート
		IsRequest = true;
		BackButton.GetComponent<EX2D_Button>().ButtonEnable = false;
		BackButton.GetComponent<EX2D_Button>().IsLinkedInBackButton = false;
		ButtonOFF_4.GetComponent<EX2D_Button>().ButtonEnable = false;
		ButtonON_4.GetComponent<EX2D_Button>().ButtonEnable = false;

		NetworkRequestManager.GetInstance().requestSetStopperFlag(0,new NetworkRequestManager.SetOptionSettingsDelegate(SetStopperOptionSettingsComplete));
	}

	
	/// <summary>
	/// Sets pair 4's enable flags directly: the first argument goes to the OFF button and the
	/// second to ON. ButtonItemChange overwrites both on the next Update.
	/// </summary>
	public void SetStopperButton(bool _param_1, bool _param_2)
	{
		ButtonOFF_4.GetComponent<EX2D_Button>().ButtonEnable = _param_1;
		ButtonON_4.GetComponent<EX2D_Button>().ButtonEnable = _param_2;
	}
	
	/// <summary>
	/// Works the same way for pair 5; the first argument goes to OFF and the second to ON.
	/// </summary>
	public void SetAnshinButton(bool _param_1, bool _param_2)
	{
		ButtonOFF_5.GetComponent<EX2D_Button>().ButtonEnable = _param_1;
		ButtonON_5.GetComponent<EX2D_Button>().ButtonEnable = _param_2;
	}


	/// <summary>
	/// Status 1 counts as success: an OK dialog with the stopper title and message is shown, and
	/// STOPPER is set to 0 locally. Any other status shows the network error dialog and leaves the
	/// local value unchanged. Both dialogs send their close to
	/// SetStopperOptionSettingCompleteDelegate_OK, so IsRequest and BackButton stay locked until
	/// the player dismisses the dialog.
	/// </summary>
	void SetStopperOptionSettingsComplete(int status)
	{
		Debug.Log("SetOptionSettingsComplete");

		if(status == 1)
		{
			string title = GameString.GetString("STOPPER_TITLE");
			string message = GameString.GetString("STOPPER_OFF");
			// The dialog prefab is created first and then configured through DialogManager, the
			// same order used for every dialog in this class.
			Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, title, message);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((int result) => SetStopperOptionSettingCompleteDelegate_OK(result));
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);

			EL_Singleton<PlayersStatus>.GetInstance().SetConfigStatus_STOPPER(0);
			ButtonItemChange();
		}
		else
		{
			Debug.LogWarning("ERROR:" + status);
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_OK, status, (int result) => SetStopperOptionSettingCompleteDelegate_OK(result));
			ButtonItemChange();
		}
	}

	/// <summary>
	/// Ends a stopper request by clearing IsRequest and re-enabling and relinking BackButton. The
	/// result argument is ignored, so the success and error paths unlock in the same way.
	/// </summary>
	void SetStopperOptionSettingCompleteDelegate_OK(int result)
	{
		IsRequest = false;
		BackButton.GetComponent<EX2D_Button>().ButtonEnable = true;
		BackButton.GetComponent<EX2D_Button>().IsLinkedInBackButton = true;


		Debug.Log("SetOptionSettingCompleteDelegate_OK");

	}

	/// <summary>
	/// Makes no request: both stopper buttons are disabled, and a StopperManager prefab is parented
	/// under this screen at local z -30, the offset every child opened here uses.
	/// </summary>
	private void OnButton_STOPPERON(EX2D_Button button)
	{
		if(IsBackButtonPress) return;
		Debug.Log ("OnButton_STOPPERON");

		ButtonOFF_4.GetComponent<EX2D_Button>().ButtonEnable = false;
		ButtonON_4.GetComponent<EX2D_Button>().ButtonEnable = false;
		option_obj = (GameObject)Instantiate(Resources.Load("Prefabs/Advanced/StopperManager"));
		option_obj.transform.parent = this.gameObject.transform;
		option_obj.transform.localPosition = new Vector3(0,0,-30);
	}

	/// <summary>
	/// Opens SafetyCheckManager only when UserParentStatus is true. When it is false, the two
	/// pair-5 buttons are still disabled, but only until the next ButtonItemChange.
	/// </summary>
	private void OnButton_ANSHINOFF(EX2D_Button button)
	{
		if(IsBackButtonPress) return;
		Debug.Log ("OnButton_ANSHINOFF");

		ButtonOFF_5.GetComponent<EX2D_Button>().ButtonEnable = false;
		ButtonON_5.GetComponent<EX2D_Button>().ButtonEnable = false;
		if(EL_Singleton<PlayersStatus>.GetInstance().UserParentStatus)
		{
			option_obj = (GameObject)Instantiate(Resources.Load("Prefabs/Advanced/SafetyCheckManager"));
			option_obj.transform.parent = this.gameObject.transform;
			option_obj.transform.localPosition = new Vector3(0,0,-30);
		}
	}


	/// <summary>
	/// Turning a notification off needs no server call: the value becomes 0, the buttons are
	/// redrawn, and setUserLocalNotifications is called after the write. NOTIFGRIMOREOFF below
	/// follows the same steps.
	/// </summary>
	private void OnButton_NOTIFACTIONFULLOFF(EX2D_Button button)
	{
		if(IsRequest) return;
		if(IsBackButtonPress) return;
		Debug.Log ("OnButton_NOTIFACTIONFULLOFF");
		EL_Singleton<PlayersStatus>.GetInstance().SetConfigStatus_NOTIFACTIONFULL(0);
		ButtonItemChange();
		EL_Singleton<PlayersStatus>.GetInstance().setUserLocalNotifications();

	}

	/// <summary>
	/// Turning a notification on writes 1 and redraws first, then raises IsRequest, locks
	/// BackButton and requests user status data through PlayersStatus, with DelegateUserStatus as
	/// the callback that releases the lock. NOTIFGRIMOREON uses the same sequence.
	/// </summary>
	private void OnButton_NOTIFACTIONFULLON(EX2D_Button button)
	{
		if(IsRequest) return;
		if(IsBackButtonPress) return;
		Debug.Log ("OnButton_NOTIFACTIONFULLON");
		EL_Singleton<PlayersStatus>.GetInstance().SetConfigStatus_NOTIFACTIONFULL(1);
		ButtonItemChange();

		//リクエンストスタート
		IsRequest = true;
		BackButton.GetComponent<EX2D_Button>().ButtonEnable = false;
		BackButton.GetComponent<EX2D_Button>().IsLinkedInBackButton = false;
		EL_Singleton<PlayersStatus>.GetInstance().NetworkRequest_UserStatusData(new PlayersStatus.OnUserStatusDataCompleteDelegate(this.DelegateUserStatus));
	}


	private void OnButton_NOTIFGRIMOREOFF(EX2D_Button button)
	{
		if(IsRequest) return;
		if(IsBackButtonPress) return;
		Debug.Log ("OnButton_NOTIFGRIMOREOFF");
		EL_Singleton<PlayersStatus>.GetInstance().SetConfigStatus_NOTIFGRIMORE(0);
		ButtonItemChange();
		EL_Singleton<PlayersStatus>.GetInstance().setUserLocalNotifications();
	}

	private void OnButton_NOTIFGRIMOREON(EX2D_Button button)
	{
		if(IsRequest) return;
		if(IsBackButtonPress) return;
		Debug.Log ("OnButton_NOTIFGRIMOREON");
		EL_Singleton<PlayersStatus>.GetInstance().SetConfigStatus_NOTIFGRIMORE(1);
		ButtonItemChange();

		//リクエンストスタート
		IsRequest = true;
		BackButton.GetComponent<EX2D_Button>().ButtonEnable = false;
		BackButton.GetComponent<EX2D_Button>().IsLinkedInBackButton = false;
		EL_Singleton<PlayersStatus>.GetInstance().NetworkRequest_UserStatusData(new PlayersStatus.OnUserStatusDataCompleteDelegate(this.DelegateUserStatus));
	}


	/// <summary>
	/// A negative status shows the network error dialog, and closing that dialog re-sends the same
	/// request with this method as its callback. IsRequest therefore stays true, and the screen
	/// cannot close, until a call returns zero or more. Example: statuses -1 then 0 mean two
	/// requests and one dialog before the unlock.
	/// </summary>
	void DelegateUserStatus(int status)
	{
		Debug.Log("DelegateUserStatus");
		if(status < 0)
		{
			Debug.LogWarning("ERROR:" + status);
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_OK, status, (int result) => {EL_Singleton<PlayersStatus>.GetInstance().NetworkRequest_UserStatusData(new PlayersStatus.OnUserStatusDataCompleteDelegate(this.DelegateUserStatus));});
		}
		else
		{
			IsRequest = false;
			BackButton.GetComponent<EX2D_Button>().ButtonEnable = true;
			BackButton.GetComponent<EX2D_Button>().IsLinkedInBackButton = true;
		}
	}

	/// <summary>
	/// When UserParentStatus is false, an OK dialog is shown and SafetyManager opens only after
	/// that dialog closes. When it is already true, the buttons are only disabled until the next
	/// redraw.
	/// </summary>
	private void OnButton_ANSHINON(EX2D_Button button)
	{
		if(IsBackButtonPress) return;
		Debug.Log ("OnButton_ANSHINON");

		ButtonOFF_5.GetComponent<EX2D_Button>().ButtonEnable = false;
		ButtonON_5.GetComponent<EX2D_Button>().ButtonEnable = false;
		if(!EL_Singleton<PlayersStatus>.GetInstance().UserParentStatus)
		{
			string title = GameString.GetString("SAFETY_TITLE");
			string message = GameString.GetString("STOPPER_DIALOG_INFOMATION");
			Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, title, message);
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(onSafetyDelegate_OK);
		}
	}

	/// <summary>
	/// Opens SafetyManager whatever the dialog result was, as a child at the same offset as the
	/// other prefabs.
	/// </summary>
	void onSafetyDelegate_OK(int result)
	{
		option_obj = (GameObject)Instantiate(Resources.Load("Prefabs/Advanced/SafetyManager"));
		option_obj.transform.parent = this.gameObject.transform;
		option_obj.transform.localPosition = new Vector3(0,0,-30);
	}

	/// <summary>
	/// Handles three cases. An advanced user of type 3 gets AdvancedConfirmQuiz, type 4 gets
	/// AdvancedConfirmGoogle, and any other type gets nothing. A non-advanced user gets
	/// AdvancedInfo, whose result is passed to OpenAdvancedManager_us. Dialogs opened here are
	/// parented to this transform with their local scale reset to one, and unlike the toggle
	/// handlers this method checks neither IsRequest nor IsBackButtonPress.
	/// </summary>
	public void OnButtonAccount(EX2D_Button button){

		Debug.Log ("OnButtonAccount");

		//設定済みか
		if(EL_Singleton<PlayersStatus>.GetInstance().IsAdvancedUser())
		{
			//アカウント引き継ぎ会員の種類
			switch(EL_Singleton<PlayersStatus>.GetInstance().GetAdvancedUserType())
			{
				//id=番号未定
				case 3:

					GameObject dlg = Instantiate(Resources.Load("Prefabs/Advanced/AdvancedConfirmQuiz")) as GameObject;
					dlg.transform.parent = this.transform;
					dlg.transform.localPosition = new Vector3(0,0,-30);
					dlg.transform.localScale = Vector3.one;
					// The result chooses the follow-up dialog: PASSWORD opens the password change
					// and SECRET opens the secret-question change, while any other result opens
					// nothing. Both follow-up callbacks are empty.
					dlg.GetComponent<AdvancedConfirmQuiz>().Open(EL_Singleton<PlayersStatus>.GetInstance().GetAdvancedUserAccount(false), (AdvancedConfirmQuiz.RESULT result) => {
						//パスワード変更
						if (result == AdvancedConfirmQuiz.RESULT.PASSWORD){
							GameObject password_dlg = Instantiate(Resources.Load("Prefabs/Advanced/AdvancedPasswordChangeQuiz")) as GameObject;
							password_dlg.transform.parent = this.transform;
							password_dlg.transform.localPosition = new Vector3(0,0,-30);
							password_dlg.transform.localScale = Vector3.one;
							password_dlg.GetComponent<AdvancedPasswordChangeQuiz>().Open((AdvancedPasswordChangeQuiz.RESULT _result) => {
								
							});
						}
						//秘密の質問変更
						else if(result == AdvancedConfirmQuiz.RESULT.SECRET)
						{
							GameObject secret_dlg = Instantiate(Resources.Load("Prefabs/Advanced/AdvancedSecretChange")) as GameObject;
							secret_dlg.transform.parent = this.transform;
							secret_dlg.transform.localPosition = new Vector3(0,0,-30);
							secret_dlg.transform.localScale = Vector3.one;
							secret_dlg.GetComponent<AdvancedSecretChange>().Open((AdvancedSecretChange.RESULT _result) => {
								
							});
						}
					});
					break;
					
				//id=グーグル
				case 4:
	
					// Read once before the dialog opens. This captured value picks both the label
					// key and, on PASSWORD, whether the change prefab or the input prefab opens,
					// so the callback does not see a later change to the status.
					bool isGoogleAccountPasswordSet = EL_Singleton<PlayersStatus>.GetInstance().IsGoogleAccountPasswordSet();

					GameObject google_dlg = Instantiate(Resources.Load("Prefabs/Advanced/AdvancedConfirmGoogle")) as GameObject;
					google_dlg.transform.parent = this.transform;
					google_dlg.transform.localPosition = new Vector3(0,0,-30);
					google_dlg.transform.localScale = Vector3.one;
					google_dlg.GetComponent<AdvancedConfirmGoogle>().Open(
					GameString.GetString(isGoogleAccountPasswordSet ? "ADVANCED_PASSWORD_CHANGE":"ADVANCED_PASSWORD_GOOGLE"),
					 EL_Singleton<PlayersStatus>.GetInstance().GetAdvancedUserAccount(true), (AdvancedConfirmGoogle.RESULT result) => {

						//PWが設定されていない場合は設定を促す
						if (result == AdvancedConfirmGoogle.RESULT.PASSWORD){
							if(isGoogleAccountPasswordSet)
							{
								GameObject password_goole = Instantiate(Resources.Load("Prefabs/Advanced/AdvancedPasswordChangeGoogle")) as GameObject;
								password_goole.transform.parent = this.transform;
								password_goole.transform.localPosition = new Vector3(0,0,-30);
								password_goole.transform.localScale = Vector3.one;
								password_goole.GetComponent<AdvancedPasswordChangeGoogle>().Open((AdvancedPasswordChangeGoogle.RESULT _result) => {
								});
							}
							else
							{
								GameObject password_goole = Instantiate(Resources.Load("Prefabs/Advanced/AdvancedInputGooglePassword")) as GameObject;
								password_goole.transform.parent = this.transform;
								password_goole.transform.localPosition = new Vector3(0,0,-30);
								password_goole.transform.localScale = Vector3.one;
								password_goole.GetComponent<AdvancedInputGooglePassword>().Open((AdvancedInputGooglePassword.RESULT _result) => {
								});
								
							}
						}
					});
					break;
					
			}			
		}
		else
		{
			//外部キーの登録画面へ
			option_obj =  (GameObject)Instantiate(Resources.Load("Prefabs/Advanced/AdvancedInfo0001"));
			option_obj.transform.parent = this.gameObject.transform;
			option_obj.transform.localPosition = new Vector3(0,0,-30);
			option_obj.GetComponent<AdvancedInfo>().Open( (AdvancedInfo.RESULT result) => {
				OpenAdvancedManager_us(result);
			});
		}
	}

	/// <summary>
	/// Because the enum is compared with 0, every result with a non-zero underlying value opens
	/// AdvancedManager. Only OK_13UNDER sets to true the flag passed as Open's second argument.
	/// </summary>
	private void OpenAdvancedManager_us(AdvancedInfo.RESULT result)
	{
		//外部キー登録
		if(result != 0)
		{
			option_obj = (GameObject)Instantiate(Resources.Load("Prefabs/Advanced/AdvancedManager"));
			option_obj.transform.parent = this.gameObject.transform;
			option_obj.transform.localPosition = new Vector3(0,0,-30);
			bool thirteen = false; //13以下か
			if(result == AdvancedInfo.RESULT.OK_13UNDER)
			{
				thirteen = true;
			}
				
			option_obj.GetComponent<AdvancedManager>().Open( (AdvancedManager.RESULT _result) => {
			}, thirteen);
			
		}
	}

	////////////////////////////////////////
	// ボタン処理
	////////////////////////////////////////

	//戻るボタンが押された
	public void OnButtonPressed_Close(EX2D_Button button)
	{
		// Closing is refused while a request is pending. Otherwise IsBackButtonPress is set before
		// Destroy, which Unity defers to the end of the frame, so toggle handlers that still fire
		// in that frame return early.
		if(IsRequest) return;
		IsBackButtonPress = true;
		Debug.Log ("OnButtonPressed_Close");
		Destroy(this.gameObject);
	}

	//キャッシュデータ消去
	public void OnButtonPressed_CacheClear(EX2D_Button button)
	{
		// Blocked while a request is pending. A YES/NO dialog asks first, and only result 1 calls
		// ImageCache.DeleteImageCacheAll and clears PlayersStatus.ProductPriceDic; a second OK
		// dialog then confirms completion.
		if(IsRequest) return;
		Instantiate(Resources.Load("Prefabs/System/Dialog"));
		EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_YESNO, null, GameString.GetString("SYS_CACHE_CLEAR_WARNING"));
		EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
		EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate( (int result) => {
			if (result == 1){
				//データ削除
				ImageCache.DeleteImageCacheAll();
				EL_Singleton<PlayersStatus>.GetInstance().ProductPriceDic = null;
				Instantiate(Resources.Load("Prefabs/System/Dialog"));
				EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null, GameString.GetString("SYS_CACHE_CLEAR_COMPLETED"));
				EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			}
		});
	}	

}
