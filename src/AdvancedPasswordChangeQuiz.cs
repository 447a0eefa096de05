/*
 * Runs a password-change form for a quiz account and sends it with changeQuizAccountPassword. The
 * three entry buttons each create a secure keyboard under this object; its callback saves the
 * plain text, writes an asterisk mask to the matching label and re-enables the form. Sending first
 * disables every button. It then either shows a validation dialog whose closing returns to MAIN,
 * or issues the request, whose reply decides between returning to MAIN and closing with COMPLETE.
 * Close disables the buttons, hands the result to the Open callback once and destroys the form.
 */
using UnityEngine;

public class AdvancedPasswordChangeQuiz : MonoBehaviour
{
	public enum STATE
	{
		MAIN = 0,
		INPUT,
		REQ,
		DIALOG,
		EXIT,
	}

	public enum RESULT
	{
		BACK = 0,
		COMPLETE,
	}

	/// <summary>
	/// Masked labels; on send, their lengths, not the stored strings, are compared against the
	/// minimum of 6.
	/// </summary>
	[SerializeField] private SysFontText m_TextPasswordNow;
	[SerializeField] private SysFontText m_TextPasswordNew;
	[SerializeField] private SysFontText m_TextPasswordNew2;

	private System.Action<AdvancedPasswordChangeQuiz.RESULT> m_OnCompleteHandle = null;

	/// <summary>
	/// Plain-text entries sent to the server; each starts empty and is replaced whole by each
	/// keyboard result.
	/// </summary>
	private string m_PasswordNow = string.Empty;
	private string m_PasswordNew = string.Empty;
	private string m_PasswordNew2 = string.Empty;

	public void Open(System.Action<AdvancedPasswordChangeQuiz.RESULT> onCompleteHandle)
	{
		// Buttons start enabled; a later Open replaces the stored callback.
		m_OnCompleteHandle = onCompleteHandle;

		this.ChangeState(AdvancedPasswordChangeQuiz.STATE.MAIN);
	}

	public void Close(AdvancedPasswordChangeQuiz.RESULT result)
	{
		this.ChangeState(AdvancedPasswordChangeQuiz.STATE.EXIT);

		if (m_OnCompleteHandle != null)
		{
			m_OnCompleteHandle(result);
			m_OnCompleteHandle = null;
		}

		Object.Destroy(gameObject);
	}


	private void OnPressedPasswordNow(EX2D_Button button)
	{
		// Buttons are disabled before the keyboard exists, so the keyboard instantiated next is
		// not affected by this call.
		this.ChangeState(AdvancedPasswordChangeQuiz.STATE.INPUT);

		GameObject obj_keyboard = Instantiate(Resources.Load("Prefabs/System/Keyboard")) as GameObject;
		obj_keyboard.transform.parent = this.transform;
		obj_keyboard.transform.localPosition = Vector3.zero;

		Keyboard.OpenInfo Info = new Keyboard.OpenInfo();
		Info.default_text = m_PasswordNow;
		// The 16-character cap together with the minimum of 6 on send gives a valid length of 6 to
		// 16.
		Info.text_length_max = 16;
		Info.type = TouchScreenKeyboardType.ASCIICapable;
		Info.secure = true;
		// Whatever text comes back is stored regardless of the result value; one asterisk is
		// appended per character, so an empty result clears the label.
		obj_keyboard.GetComponent<Keyboard>().Open(Info, delegate(Keyboard.RESULT result, string text) {
			m_PasswordNow = text;
			m_TextPasswordNow.Text = string.Empty;
			for(int i = 0; i < text.Length; i++)
			{
				m_TextPasswordNow.Text += "*";
			}
			Destroy(obj_keyboard);

			this.ChangeState(AdvancedPasswordChangeQuiz.STATE.MAIN);
		});
	}



	private void OnPressedPasswordNew(EX2D_Button button)
	{
		this.ChangeState(AdvancedPasswordChangeQuiz.STATE.INPUT);

		GameObject obj_keyboard = Instantiate(Resources.Load("Prefabs/System/Keyboard")) as GameObject;
		obj_keyboard.transform.parent = this.transform;
		obj_keyboard.transform.localPosition = Vector3.zero;

		Keyboard.OpenInfo Info = new Keyboard.OpenInfo();
		Info.default_text = m_PasswordNew;
		Info.text_length_max = 16;
		Info.type = TouchScreenKeyboardType.ASCIICapable;
		Info.secure = true;
		obj_keyboard.GetComponent<Keyboard>().Open(Info, delegate(Keyboard.RESULT result, string text) {
			m_PasswordNew = text;
			m_TextPasswordNew.Text = string.Empty;
			for(int i = 0; i < text.Length; i++)
			{
				m_TextPasswordNew.Text += "*";
			}
			Destroy(obj_keyboard);

			this.ChangeState(AdvancedPasswordChangeQuiz.STATE.MAIN);
		});
	}

	

	private void OnPressedPasswordNew2(EX2D_Button button)
	{
		// Confirmation entry; it is only compared with m_PasswordNew and is never length-checked
		// on its own.
		this.ChangeState(AdvancedPasswordChangeQuiz.STATE.INPUT);

		GameObject obj_keyboard = Instantiate(Resources.Load("Prefabs/System/Keyboard")) as GameObject;
		obj_keyboard.transform.parent = this.transform;
		obj_keyboard.transform.localPosition = Vector3.zero;

		Keyboard.OpenInfo Info = new Keyboard.OpenInfo();
		Info.default_text = m_PasswordNew2;
		Info.text_length_max = 16;
		Info.type = TouchScreenKeyboardType.ASCIICapable;
		Info.secure = true;
		obj_keyboard.GetComponent<Keyboard>().Open(Info, delegate(Keyboard.RESULT result, string text) {
			m_PasswordNew2 = text;
			m_TextPasswordNew2.Text = string.Empty;
			for(int i = 0; i < text.Length; i++)
			{
				m_TextPasswordNew2.Text += "*";
			}
			Destroy(obj_keyboard);

			this.ChangeState(AdvancedPasswordChangeQuiz.STATE.MAIN);
		});
	}



	private void OnPressedSend(EX2D_Button button)
	{
		// Every button stays off from here until an error dialog closes or the reply's dialog
		// closes.
		this.ChangeState(AdvancedPasswordChangeQuiz.STATE.REQ);

		// Minimum length 6, read from the mask: a 7-character password shows 7 asterisks and
		// passes, while 5 characters show 5 and fail.
		if(m_TextPasswordNow.Text.Length < 6)
		{
			Object.Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(
				DialogManager.TYPE_OK,
				null,
				GameString.GetString("ADVANCED_ERROR_PASSWORD"));
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(delegate(int result) {
				this.ChangeState(AdvancedPasswordChangeQuiz.STATE.MAIN);
			});
		}
		else if(m_TextPasswordNew.Text.Length < 6)
		{
			Object.Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(
				DialogManager.TYPE_OK,
				null,
				GameString.GetString("ADVANCED_ERROR_PASSWORD"));
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(delegate(int result) {
				this.ChangeState(AdvancedPasswordChangeQuiz.STATE.MAIN);
			});
		}
		else if(m_PasswordNew.CompareTo(m_PasswordNew2) != 0)
		{
			// A non-zero CompareTo means the two new entries differ, such as "secret1" against
			// "secret2", which gives the compare error.
			Object.Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(
				DialogManager.TYPE_OK,
				null,
				GameString.GetString("ADVANCED_ERROR_PASSWORD_COMPARE"));
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(delegate(int result) {
				this.ChangeState(AdvancedPasswordChangeQuiz.STATE.MAIN);
			});
		}
		else
		{
			// 비밀번호 변경
			NetworkRequestManager.GetInstance().changeQuizAccountPassword(
				m_PasswordNow,
				m_PasswordNew,
				m_PasswordNew2,
				OnChangeQuizAccountPasswordComplete
			);
		}
	}

	private void OnChangeQuizAccountPasswordComplete(int result)
	{
		// A negative result means failure: after the dialog the form returns to MAIN with all
		// three entries kept. Any other value counts as success, and closing that dialog closes
		// the form with COMPLETE.
		if(result < 0)
		{
			// 처리 오류
			Object.Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(
				DialogManager.TYPE_OK,
				null,
				GameString.GetString("ADVANCED_PASSWORD_CHANGE_FAILED"));
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(delegate(int _result) {
				this.ChangeState(AdvancedPasswordChangeQuiz.STATE.MAIN);
			});
		}
		else
		{
			// 처리 성공
			Object.Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(
				DialogManager.TYPE_OK,
				null,
				GameString.GetString("ADVANCED_PASSWORD_CHANGE_SUCCESS"));
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(delegate(int _result) {
				this.Close(AdvancedPasswordChangeQuiz.RESULT.COMPLETE);
			});
		}
	}


	private void OnPressedBack(EX2D_Button button)
	{
		this.Close(AdvancedPasswordChangeQuiz.RESULT.BACK);
	}

	/// <summary>
	/// Button availability is the only effect: true for MAIN, false for INPUT, REQ, DIALOG and
	/// EXIT.
	/// </summary>
	private void ChangeState(AdvancedPasswordChangeQuiz.STATE state)
	{
		EX2D_Button[] button_list = this.GetComponentsInChildren<EX2D_Button>();
		if(button_list != null)
		{
			foreach(EX2D_Button button in button_list)
			{
				button.ButtonEnable = state == AdvancedPasswordChangeQuiz.STATE.MAIN;
			}
		}
	}
}
