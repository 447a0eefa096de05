/*
 * Lets the user pick one of four security questions, type an answer and send both with
 * changeQuizAccountQuestion. Open fills the selector with four question strings. An unmasked
 * keyboard writes the answer straight into its label, and send checks that a question is chosen
 * and the answer is not empty. On a successful reply, the new question and answer are written into
 * PlayersStatus before the form closes with COMPLETE; on failure the form returns to MAIN.
 * ChangeState enables the child buttons only in MAIN.
 */
using UnityEngine;
using System.Collections.Generic;

public class AdvancedSecretChange : MonoBehaviour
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

	[SerializeField] private SysFontText m_TextSecretAnswer;
	[SerializeField] private EX2D_Select m_SecretQuestion;
	
	private System.Action<AdvancedSecretChange.RESULT> m_OnCompleteHandle = null;

	public void Open(System.Action<AdvancedSecretChange.RESULT> onCompleteHandle)
	{
		m_OnCompleteHandle = onCompleteHandle;

		List<string> list = new List<string>();
		list.Add(GameString.GetString("ADVANCED_SECRET_Q1"));
		list.Add(GameString.GetString("ADVANCED_SECRET_Q2"));
		list.Add(GameString.GetString("ADVANCED_SECRET_Q3"));
		list.Add(GameString.GetString("ADVANCED_SECRET_Q4"));
		// The list order fixes the question numbers: indexes 0 to 3 here are sent as types 1 to 4.
		m_SecretQuestion.Setup(GameString.GetString("ADVANCED_SECRET_Q"), list, null, null);

		this.ChangeState(AdvancedSecretChange.STATE.MAIN);
	}

	public void Close(AdvancedSecretChange.RESULT result)
	{
		this.ChangeState(AdvancedSecretChange.STATE.EXIT);

		if (m_OnCompleteHandle != null)
		{
			m_OnCompleteHandle(result);
			m_OnCompleteHandle = null;
		}

		Object.Destroy(gameObject);
	}


	private void OnPressedSecretAnswer(EX2D_Button button)
	{
		this.ChangeState(AdvancedSecretChange.STATE.INPUT);

		GameObject obj_keyboard = Instantiate(Resources.Load("Prefabs/System/Keyboard")) as GameObject;
		obj_keyboard.transform.parent = this.transform;
		obj_keyboard.transform.localPosition = Vector3.zero;

		Keyboard.OpenInfo Info = new Keyboard.OpenInfo();
		// The label itself holds the answer, with no separate string; input is shown unmasked and
		// capped at 50 characters.
		Info.default_text = m_TextSecretAnswer.Text;
		Info.text_length_max = 50;
		Info.type = TouchScreenKeyboardType.ASCIICapable;
		obj_keyboard.GetComponent<Keyboard>().Open(Info, delegate(Keyboard.RESULT result, string text) {
			m_TextSecretAnswer.Text = text;
			Destroy(obj_keyboard);

			this.ChangeState(AdvancedSecretChange.STATE.MAIN);
		});
	}

	

	private void OnPressedSend(EX2D_Button button)
	{
		this.ChangeState(AdvancedSecretChange.STATE.REQ);

		// 보안질문 선택여부
		if(m_SecretQuestion.SelectedIndex == -1)
		{
			// A SelectedIndex of -1 means no question is chosen; the send stops here with an error
			// dialog.
			Object.Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(
				DialogManager.TYPE_OK,
				null,
				GameString.GetString("ADVANCED_ERROR_SECRET_Q"));
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(delegate(int result) {
				this.ChangeState(AdvancedSecretChange.STATE.MAIN);
			});
		}
		// 답변 입력여부
		else if(m_TextSecretAnswer.Text.Length == 0)
		{
			// An empty answer is rejected; any non-empty answer is accepted, even a single
			// character.
			Object.Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(
				DialogManager.TYPE_OK,
				null,
				GameString.GetString("ADVANCED_ERROR_SECRET_A"));
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(delegate(int result) {
				this.ChangeState(AdvancedSecretChange.STATE.MAIN);
			});
		}
		else
		{
			// Questions go to the server numbered from 1: selecting the third item (index 2) sends
			// 2+1 = 3.
			NetworkRequestManager.GetInstance().changeQuizAccountQuestion(
				m_SecretQuestion.SelectedIndex+1,
				m_TextSecretAnswer.Text,
				OnChangeQuizAccountQuestionComplete
				);
		}
	}

	private void OnChangeQuizAccountQuestionComplete(int result)
	{
		// A negative result is failure; the form returns to MAIN with its inputs intact.
		if(result < 0)
		{
			// 처리 오류
			Object.Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(
				DialogManager.TYPE_OK,
				null,
				GameString.GetString("ADVANCED_SECRET_Q_CHANGE_FAILED"));
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(delegate(int _result) {
				this.ChangeState(AdvancedSecretChange.STATE.MAIN);
			});
		}
		else
		{
			// 처리 성공
			Object.Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(
				DialogManager.TYPE_OK,
				null,
				GameString.GetString("ADVANCED_SECRET_Q_CHANGE_SUCCESS"));
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(delegate(int _result) {
				// After success, the local account info is replaced with the new question number
				// and answer, keeping the email read from PlayersStatus, before the form closes.
				AdvancedUserData info = new AdvancedUserData();
				info.email = EL_Singleton<PlayersStatus>.GetInstance().GetAdvancedUserAccount(false);
				info.secretQuestionType = m_SecretQuestion.SelectedIndex+1;
				info.secretQuestionAnswer = m_TextSecretAnswer.Text;
				EL_Singleton<PlayersStatus>.GetInstance().SetAdvancedUserInfo(info);

				this.Close(AdvancedSecretChange.RESULT.COMPLETE);
			});
		}
	}


	private void OnPressedBack(EX2D_Button button)
	{
		this.Close(AdvancedSecretChange.RESULT.BACK);
	}

	/// <summary>
	/// Sets ButtonEnable on every child EX2D_Button to true for MAIN only and to false for any
	/// other state.
	/// </summary>
	private void ChangeState(AdvancedSecretChange.STATE state)
	{
		EX2D_Button[] button_list = this.GetComponentsInChildren<EX2D_Button>();
		if(button_list != null)
		{
			foreach(EX2D_Button button in button_list)
			{
				button.ButtonEnable = state == AdvancedSecretChange.STATE.MAIN;
			}
		}
	}
}
