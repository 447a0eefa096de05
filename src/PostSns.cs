/*
 * Shows a pair of share buttons for a message given to Open, laid out side by side or stacked. The
 * Facebook button posts the message as a feed and shows the returned text in an OK dialog. The
 * Twitter button first sends a server request and posts the message only when the result is not
 * negative, offering a retry on error. Close only records the CLOSE state.
 */
using UnityEngine;
using System;

public class PostSns : MonoBehaviour
{
	//--------------------------------------------------
	// Enum

	public enum STATE
	{
		MAIN,
		CLOSE,
	}
	
	//--------------------------------------------------
	// Inspector

	// Button
	[SerializeField] private EX2D_Button	m_ButtonFB;
	[SerializeField] private EX2D_Button	m_ButtonTwitter;

	//--------------------------------------------------
	// Property

	//--------------------------------------------------
	// Method
	private const int		POS			= 35;
	private const int		POS_Y		= -1;

	private string				msg;
	private System.Action		m_OnCloseCompleteHandle;
	private STATE				state			= STATE.MAIN;
	
	//--------------------------------------------------

	void Start()
	{
	}
	
	void Update()
	{
	}

	// open
    public void Open( bool isHorizontal, string message, System.Action onCloseCompleteHandle = null )
	{
		// ボタン配置
		this.SetButtonPos( isHorizontal );

		// 文章
		this.msg = message;

		//-----------------
		this.m_OnCloseCompleteHandle = onCloseCompleteHandle;
	}
  
	private void SetButtonPos( bool isHorizontal )
	{
		if( isHorizontal )
		{
			this.m_ButtonFB.transform.localPosition = new Vector3(-POS, 0, POS_Y);
			this.m_ButtonTwitter.transform.localPosition = new Vector3(POS, 0, POS_Y);
		}
		else
		{
			this.m_ButtonFB.transform.localPosition = new Vector3(0, POS, POS_Y);
			this.m_ButtonTwitter.transform.localPosition = new Vector3(0, -POS, POS_Y);
		}
	}

	// close
	public void Close()
	{
		// Close works once: any later call finds CLOSE and returns.
		if( this.state != STATE.MAIN )
		{
			return;
		}
		this.state = STATE.CLOSE;
	}

	//--------------------------------------------------
	// UI Event

	private void OnPressedClose( EX2D_Button button )
	{
		this.Close ();
	}

	/// <summary>
	/// Facebook Button Event
	/// </summary>
	/// <param name="button">Button.</param>
	private void OnPressedFB( EX2D_Button button )
	{
		// The dialog prefab is instantiated first, then DialogManager is given the OK type and
		// retMsg and set to destroy the dialog on its own.
		FacebookConnectHelper.PostFeedFacebook(this.msg, GameString.GetString("POST_FEED_IMG"), retMsg => {
			UnityEngine.Object obj = UnityEngine.Resources.Load("Prefabs/System/Dialog");
			GameObject go = (GameObject)Instantiate(obj);
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null, retMsg);
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
		});
	}

	/// <summary>
	/// Twitter Button Event
	/// </summary>
	/// <param name="button">Button.</param>
	private void OnPressedTwitter( EX2D_Button button )
	{
		NetworkRequestManager.GetInstance().requestTwFbEvent(false, OnTwEventComplete);
	}
	
	private void OnTwEventComplete(int resultu)
	{
		Debug.Log("OnTwEventComplete: " + resultu);
		
		// A negative result is an error. The yes/no dialog retries with this same handler, so
		// retries can repeat until one succeeds or the player declines.
		if (resultu < 0)
		{
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, resultu, (_result =>
			{
				if (_result == DialogManager.RESULT_YES)
				{
					NetworkRequestManager.GetInstance().requestTwFbEvent(false, OnTwEventComplete);
				}
			}));
		}
		else
		{
			SNS.Twitter.PostMessage_us(this.msg);
		}
	}

	public void SetButtonActive(bool isActive)
	{
		// The Facebook button is hidden on every call whatever isActive is; only the Twitter
		// button follows the flag.
		this.m_ButtonFB.gameObject.SetActive(false);
		this.m_ButtonTwitter.gameObject.SetActive(isActive);
	}
}
