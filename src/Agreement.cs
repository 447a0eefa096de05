/*
 * Runs a terms-of-use consent screen. The toggle flips a checkmark and plays a confirm or cancel
 * sound, and the text button opens the terms page in a notification view. OK closes with result 1
 * only while agreement is checked; otherwise it shows an error dialog and stays open. Back closes
 * with -1, and Close passes the result and the current agreement flag to the callback.
 */
using UnityEngine;
using System;

public class Agreement : MonoBehaviour
{
	System.Action<int, bool> m_OnComplete;
	
	[SerializeField] GameObject obj_ageement_check;
	
	[SerializeField] bool isAgreement = true;
    
    // Use this for initialization
	void Start ()
	{
		obj_ageement_check.SetActive( isAgreement );
	}
    
    // Update is called once per frame
	void Update ()
	{
	    
	}
    
    public void Open( System.Action<int, bool> onComplete = null )
    {
		m_OnComplete = onComplete;
	}
    
    public void Close( int result )
    {
		Destroy( gameObject );
		
		if( m_OnComplete != null )
		{
			m_OnComplete( result, isAgreement );
			// Clearing the callback after use means a second Close does not invoke it again.
			m_OnComplete = null;
		}
	}
    
    void OnPressedOK( EX2D_Button button )
    {
		if( ! isAgreement )
		{
			Instantiate( Resources.Load("Prefabs/System/Dialog") );
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo( 1, null, GameString.GetString("TUTORIAL_AGREEMENT_ERROR") );
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy( true );
		}
		else
		{
			Close( 1 );
		}
	}
	
	void OnPressedAgreement( EX2D_Button button )
	{
		isAgreement = ! isAgreement;
		obj_ageement_check.SetActive( isAgreement );
		EL_Singleton<SoundManager>.GetInstance().Play((isAgreement ? SoundManager.SE.Decide : SoundManager.SE.Cancel), -1);
	}
	
	void OnPressedAgreementText( EX2D_Button button )
	{
		Instantiate( Resources.Load("Prefabs/System/Notification") );
		EL_Singleton<NotificationManager>.GetInstance().Open( AbstractNetworkAction.HOST + "/help/termsnew", GameString.GetString("SYS_TERM_USE") );
	}
	
	void OnBackButton( EX2D_Button button )
	{
		Close( -1 );
	}
}
