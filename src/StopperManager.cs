/*
 * Turns the stopper setting on through the server as a singleton. Start sets SET_DIALOG, and the
 * next Update sends requestSetStopperFlag and moves to DIALOG_CONFIRM, so only one request goes
 * out. On status 1 it shows a STOPPER_ON dialog, records the setting in PlayersStatus and
 * refreshes the config buttons. Closing that dialog opens an information dialog, and closing that
 * one destroys this object. On any other status it shows a network error dialog with a retry
 * option and calls Close straight away.
 */
using UnityEngine;

public class StopperManager : EL_Singleton<StopperManager>
{
	enum StopperStatus
	{
		NONE,
		SET_DIALOG,
		DIALOG_CONFIRM,
	}
	
	int StopperState;
	
	protected override void Initialize()
	{
	}

	public void Close()
	{
		Destroy (gameObject);
	}

	void Start()
	{
		Open ();
	}
	
	void  Open()
	{
		StopperState = (int)StopperStatus.SET_DIALOG;
	}
	
	void  Update()
	{
		StopperStateCheck();
	}
	
	void  StopperStateCheck()
	{
		if (StopperState == (int)StopperStatus.DIALOG_CONFIRM) {
		}
		// The request is sent from the first Update after Start rather than from Start itself.
		if (StopperState == (int)StopperStatus.SET_DIALOG) {
			setStopperState();
		}
	}
	
	void setStopperState()
	{
		NetworkRequestManager.GetInstance().requestSetStopperFlag(1,SetOptionSettingsComplete);
		// Moving off SET_DIALOG right after sending stops later Updates from sending again.
		StopperState = (int)StopperStatus.DIALOG_CONFIRM;
	}

	void onOpenInfomationDialog()
	{
		string title = GameString.GetString( "STOPPER_TITLE" );
		string message = GameString.GetString( "SAFETY_DIALOG_INFOMATION" );
		GameObject.Instantiate(Resources.Load("Prefabs/System/Dialog"));
		EL_Singleton<DialogManager>.GetInstance().SetDialogInfo( 1,title, message );
		EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy( true );
		// Closing the information dialog resets the state and destroys the manager through
		// onConfirmCompleteDelegate_OK.
		EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate( this.onConfirmCompleteDelegate_OK );
	}

	void onConfirmCompleteDelegate_OK(int result) {
		StopperState = (int)StopperStatus.NONE;
		Close ();
	}
	void  SetOptionSettingsComplete(int status)
	{
		Debug.Log ("SetOptionSettingsComplete");
		if( status == 1 )
		{
			string title = GameString.GetString( "STOPPER_TITLE" );
			string message = GameString.GetString( "STOPPER_ON" );
			GameObject.Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo( 1,title, message );
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate( (result) => 
				{
					onOpenInfomationDialog();
				}
			);
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy( true );
			EL_Singleton<PlayersStatus>.GetInstance ().SetConfigStatus_STOPPER ( 1 );
			EL_Singleton<ConfigManager>.GetInstance ().ButtonItemChange ();
		}
		else
		{
			// NG
			Debug.LogWarning ("ERROR:" + status);
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog( 2, status, (result) => 
			// Retry
			{
					if( result == 1 )
					{
						// A retry sends the request directly, without going back through the
						// Update state check.
						setStopperState();
					}
			// Quit
					else
					{
						SetOptionSettingCompleteDelegate_OK(result);
					}                                                                                                                 
				}                                                   
			                                                    );
			StopperState = (int)StopperStatus.NONE;
			Close ();
		}
	}
	void SetOptionSettingCompleteDelegate_OK(int result)
	{
		Debug.Log ("SetOptionSettingCompleteDelegate_OK");
		StopperState = (int)StopperStatus.NONE;
	}
}
