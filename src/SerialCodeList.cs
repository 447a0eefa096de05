/*
 * One row of the serial code list. SetupInfo stores the row index and serial data, fills the
 * texts, clears the code and keeps two callbacks that the row's buttons later call with the
 * current code text.
 */
using System;
using UnityEngine;

/// <summary>
/// シリアルコード入力リストアイテム
/// </summary>
public class SerialCodeList : MonoBehaviour
{
	[SerializeField]
	private SysFontText text_title;
	[SerializeField]
	private SysFontText text_info;
	[SerializeField]
	private SysFontText text_code;
	[SerializeField]
	private EX2D_Button button_code;
	[SerializeField]
	private EX2D_Button button_send;

	private Action<int, string, int>	mOnPressedCode = null;
	private Action<int, int, string>	mOnPressedSend = null;

	private int mIndex;
	private SerialData mSerialData = null;


	void Start()
	{
	}
	
	/// <summary>
	/// Must run before either button is pressed, since both handlers read mSerialData.
	/// </summary>
	public void SetupInfo(int index, SerialData serialData, string title, string info, Action<int, string, int> onPressedCode, Action<int, int, string> onPressedSend)
	{
		mIndex = index;
		mSerialData = serialData;
		text_title.Text = title;
		text_info.Text = info;
		SetCode(string.Empty);

		mOnPressedCode = onPressedCode;
		mOnPressedSend = onPressedSend;

	}
	public void SetCode(string code)
	{
		text_code.Text = code;
	}



	/// EX2D_Button Delegates
	private void OnPressedCode(EX2D_Button button)
	{
		if(mOnPressedCode != null)
		{
			// The input length is passed on and used by the menu as the keyboard's maximum text
			// length.
			mOnPressedCode(mIndex, text_code.Text, mSerialData.inputLen);
		}
	}
	private void OnPressedSend(EX2D_Button button)
	{
		if(mOnPressedSend != null)
		{
			mOnPressedSend(mIndex, mSerialData.id, text_code.Text);
		}
	}

	public void SetButtonEnable(bool isEnable)
	{
		button_code.ButtonEnable = isEnable;
		button_send.ButtonEnable = isEnable;
	}

	/// <summary>
	/// A fixed height that the menu adds, together with its line spacing, to place the next row.
	/// </summary>
	public float GetHeight()
	{
		return 160;
	}
}
