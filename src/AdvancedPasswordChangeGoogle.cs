/*
 * Runs a password-change form for a Google-linked account. Each of the three field buttons opens a
 * masked on-screen keyboard, stores the typed text in a private string and shows it as asterisks.
 * The send button checks the lengths and that the two new entries match, then calls
 * setPasswordGoogleAccount. The reply shows a dialog: on failure the form is used again, on
 * success it closes with COMPLETE, and the back button closes it with BACK. ChangeState gates all
 * input by enabling child buttons only in MAIN, so presses are ignored while a keyboard, request
 * or dialog is open.
 */
using UnityEngine;

public class AdvancedPasswordChangeGoogle : MonoBehaviour
{
	/// <summary>
	/// Only MAIN versus any other value matters, through ChangeState; the current state is not
	/// stored anywhere.
	/// </summary>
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
	/// Each label holds one asterisk per typed character; OnPressedSend measures these labels, not
	/// the password strings, for the minimum length.
	/// </summary>
	[SerializeField] private SysFontText m_TextPasswordNow;
	[SerializeField] private SysFontText m_TextPasswordNew;
	[SerializeField] private SysFontText m_TextPasswordNew2;

	/// <summary>
	/// Called at most once by Close and then cleared, so a second Close reports nothing.
	/// </summary>
	private System.Action<AdvancedPasswordChangeGoogle.RESULT> m_OnCompleteHandle = null;

	private string m_PasswordNow = string.Empty;
	private string m_PasswordNew = string.Empty;
	private string m_PasswordNew2 = string.Empty;

	public void Open(System.Action<AdvancedPasswordChangeGoogle.RESULT> onCompleteHandle)
	{
		m_OnCompleteHandle = onCompleteHandle;

		this.ChangeState(AdvancedPasswordChangeGoogle.STATE.MAIN);
	}

	public void Close(AdvancedPasswordChangeGoogle.RESULT result)
	{
		// Buttons go off before the callback runs, so the form takes no presses while the caller
		// reacts; Destroy removes the object at the end of the frame.
		this.ChangeState(AdvancedPasswordChangeGoogle.STATE.EXIT);

		if (m_OnCompleteHandle != null)
		{
			m_OnCompleteHandle(result);
			m_OnCompleteHandle = null;
		}

		Object.Destroy(gameObject);
	}


	private void OnPressedPasswordNow(EX2D_Button button)
	{
		this.ChangeState(AdvancedPasswordChangeGoogle.STATE.INPUT);

		GameObject obj_keyboard = Instantiate(Resources.Load("Prefabs/System/Keyboard")) as GameObject;
		obj_keyboard.transform.parent = this.transform;
		obj_keyboard.transform.localPosition = Vector3.zero;

		// Secure, ASCII-capable input of up to 16 characters, starting from the current entry so
		// reopening the field edits what was already typed.
		Keyboard.OpenInfo Info = new Keyboard.OpenInfo();
		Info.default_text = m_PasswordNow;
		Info.text_length_max = 16;
		Info.type = TouchScreenKeyboardType.ASCIICapable;
		Info.secure = true;
		// The result argument is not examined. The returned text replaces the entry and the label
		// is rebuilt as masks, so "pass12" becomes "******". Then the keyboard is destroyed and
		// the buttons are re-enabled.
		obj_keyboard.GetComponent<Keyboard>().Open(Info, delegate(Keyboard.RESULT result, string text) {
			m_PasswordNow = text;
			m_TextPasswordNow.Text = string.Empty;
			for(int i = 0; i < text.Length; i++)
			{
				m_TextPasswordNow.Text += "*";
			}
			Destroy(obj_keyboard);

			this.ChangeState(AdvancedPasswordChangeGoogle.STATE.MAIN);
		});
	}



	private void OnPressedPasswordNew(EX2D_Button button)
	{
		this.ChangeState(AdvancedPasswordChangeGoogle.STATE.INPUT);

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

			this.ChangeState(AdvancedPasswordChangeGoogle.STATE.MAIN);
		});
	}

	

	private void OnPressedPasswordNew2(EX2D_Button button)
	{
		this.ChangeState(AdvancedPasswordChangeGoogle.STATE.INPUT);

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

			this.ChangeState(AdvancedPasswordChangeGoogle.STATE.MAIN);
		});
	}



	private void OnPressedSend(EX2D_Button button)
	{
		this.ChangeState(AdvancedPasswordChangeGoogle.STATE.REQ);

		// Label length equals password length, so entries under 6 characters fail: "abc12" shows
		// "*****", length 5, and opens the error dialog.
		if(m_TextPasswordNow.Text.Length < 6)
		{
			Object.Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(
				DialogManager.TYPE_OK,
				null,
				GameString.GetString("ADVANCED_ERROR_PASSWORD"));
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(delegate(int result) {
				this.ChangeState(AdvancedPasswordChangeGoogle.STATE.MAIN);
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
				this.ChangeState(AdvancedPasswordChangeGoogle.STATE.MAIN);
			});
		}
		else if(m_PasswordNew.CompareTo(m_PasswordNew2) != 0)
		{
			// Reached only when both lengths pass. Since the confirmation must equal the new
			// password, it needs no length check of its own; any difference shows the compare
			// error.
			Object.Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(
				DialogManager.TYPE_OK,
				null,
				GameString.GetString("ADVANCED_ERROR_PASSWORD_COMPARE"));
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(delegate(int result) {
				this.ChangeState(AdvancedPasswordChangeGoogle.STATE.MAIN);
			});
		}
		else
		{
			// 비밀번호 변경
			NetworkRequestManager.GetInstance().setPasswordGoogleAccount(
				m_PasswordNow,
				m_PasswordNew,
				m_PasswordNew2,
				OnSetPasswordGoogleAccountComplete
			);
		}
	}

	/// <summary>
	/// Reply handler: a negative result shows the failure dialog and, once it closes, returns to
	/// MAIN with the entries kept for another try; zero or positive shows success, and closing that
	/// dialog closes the form with COMPLETE.
	/// </summary>
	private void OnSetPasswordGoogleAccountComplete(int result)
	{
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
				this.ChangeState(AdvancedPasswordChangeGoogle.STATE.MAIN);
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
				this.Close(AdvancedPasswordChangeGoogle.RESULT.COMPLETE);
			});
		}
	}


	private void OnPressedBack(EX2D_Button button)
	{
		this.Close(AdvancedPasswordChangeGoogle.RESULT.BACK);
	}

	/// <summary>
	/// Sets ButtonEnable on every EX2D_Button under this object to true only for MAIN; for example,
	/// REQ turns them all off until a later call passes MAIN.
	/// </summary>
	private void ChangeState(AdvancedPasswordChangeGoogle.STATE state)
	{
		EX2D_Button[] button_list = this.GetComponentsInChildren<EX2D_Button>();
		if(button_list != null)
		{
			foreach(EX2D_Button button in button_list)
			{
				button.ButtonEnable = state == AdvancedPasswordChangeGoogle.STATE.MAIN;
			}
		}
	}
}
