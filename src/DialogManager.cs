/*
 * Tracks the single current Dialog and serves as the entry point for opening it. A Dialog
 * registers itself through Attach when it is created, closing the previous one with RESULT_NO.
 * SetDialogInfo and SetOnCloseCompleteDelegate then act on the registered dialog. The error
 * helpers instantiate the dialog prefab and fill it with localized error texts. OnDialogClosed,
 * called by the dialog after it closes, raises OnCloseDialogEvent.
 */
using System;
using UnityEngine;

public class DialogManager : EL_Singleton<DialogManager>
{
	public const int TYPE_OK = 1;
	public const int TYPE_YESNO = 2;
	public const int TYPE_NETWORK = 3;
	public const int RESULT_NO = 0;
	public const int RESULT_YES = 1;
	private Dialog dialog;
	public delegate void OnOpenDialogDelegate();
	public event OnOpenDialogDelegate OnOpenDialogEvent;
	public delegate void OnCloseDialogDelegate();
	public event OnCloseDialogDelegate OnCloseDialogEvent;

	protected override void Initialize()
	{
	}

	private void Update()
	{
	}

	// Dialogインスタンスを登録
	public void Attach(Dialog _dialog)
	{
		if (dialog != null)
		{
			// The old dialog shrinks out with NO and still calls its own close handler.
			dialog.Close(RESULT_NO);
		}

		dialog = _dialog;
	}

	// 共通Dialogを作成
	public void SetDialogInfo(int _type, string _header, string _text)
	{
		if (dialog != null)
			dialog.Open(_type, _header, _text);

		// The open event fires even when no dialog is registered.
		if (OnOpenDialogEvent != null)
		{
			OnOpenDialogEvent();
		}
	}

	// Dialogの取得
	public Dialog GetDialog()
	{
		return dialog;
	}

	// 共通Dialogでデリゲートをセットする
	public void SetOnCloseCompleteDelegate(System.Action<int> handle)
	{
		if (dialog != null)
		{
			dialog.SetOnCloseCompleteDelegate(handle);
		}
		else
		{
			// With no dialog to wait for, the handler is answered at once with RESULT_NO.
			if (handle != null)
			{
				handle.Invoke(0); // 0 == no
			}
		}
	}

	// 自動削除設定
	public void SetAutoDestroy(bool _isAutoDestroy)
	{
	}

	// 即座に削除
	public void Destroy()
	{
	}

	// すべて削除
	public void DestroyAll()
	{
		// まだ呼ばれていない場合は削除中にnullになっちゃう
		if (dialog == null)
		{
			return;
		}

		// コールバック切る
		dialog.SetOnCloseCompleteDelegate(null);

		// NOの結果で閉じる
		dialog.Close(RESULT_NO);
	}

	/// <summary>
	/// ネットワークエラーダイアログのインスタンス化
	/// </summary>
	/// <returns>The network error dialog.</returns>
	/// <param name="type">Type.</param>
	/// <param name="errorCode">Error code.</param>
	/// <param name="onCompleteHandle">On complete handle.</param>
	public Dialog InvokeNetworkErrorDialog(int type, int errorCode, System.Action<int> onCompleteHandle)
	{
		// Instantiating runs Dialog.Awake, which attaches the new dialog here, so the calls below
		// configure it and not an older one.
		GameObject dialogPrefab = (GameObject)Instantiate(Resources.Load("Prefabs/System/Dialog"));
		Dialog dialog = dialogPrefab.GetComponent<Dialog>();

		SetDialogInfo(
			type,
			GameString.GetString("NETWORK_ERROR_H"),
			this.GetNetworkErrorMessage(type, errorCode)
		);

		SetAutoDestroy(true);
		SetOnCloseCompleteDelegate(onCompleteHandle);
		return dialog;
	}

	/// <summary>
	/// 通信エラーメッセージ文字列を取得します。
	/// </summary>
	/// <returns>The network error message.</returns>
	/// <param name="type">Type.</param>
	/// <param name="errorCode">Error code.</param>
	private string GetNetworkErrorMessage(int type, int errorCode)
	{
		// Error code -100000 selects the timeout texts and -1121 selects SYS_CACHE_WARNING. Any
		// other code gets the generic text plus the code: for example, type 1 with code 500 gives
		// NETWORK_ERROR_OK, a newline, then SYS_ERROR_CODE formatted with "500".
		if (errorCode == -100000)
		{
			return GameString.GetString((type == TYPE_YESNO) ? "NETWORK_ERROR_TIMEOUT_YESNO" : "NETWORK_ERROR_TIMEOUT_OK");
		}
		else if (errorCode == -1121)
		{
			return GameString.GetString("SYS_CACHE_WARNING");
		}
		return GameString.GetString((type == TYPE_YESNO) ? "NETWORK_ERROR_YESNO" : "NETWORK_ERROR_OK") + "\n" + string.Format(GameString.GetString("SYS_ERROR_CODE"), errorCode.ToString());
	}

	/// <summary>
	/// 通信エラーダイアログのインスタンス化
	/// <param name="type">Type.</param>
	/// <param name="errorCode">Error code.</param>
	/// <param name="onCompleteHandle">On complete handle.</param>
	/// </summary>
	public void InvokeCommonErrorDialog(int type, int errorCode, System.Action<int> onCompleteHandle)
	{
		GameObject dialogPrefab = (GameObject)Instantiate(Resources.Load("Prefabs/System/Dialog"));
		// Same flow as InvokeNetworkErrorDialog but with the SYS_ERROR texts; the created dialog
		// is not returned.
		SetDialogInfo(type, GameString.GetString("SYS_ERROR_H"), GameString.GetString((type == TYPE_YESNO) ? "SYS_ERROR_YESNO" : "SYS_ERROR_OK") + "\n" + string.Format(GameString.GetString("SYS_ERROR_CODE"), errorCode.ToString()));
		SetAutoDestroy(true);
		SetOnCloseCompleteDelegate(onCompleteHandle);
	}

	/// <summary>
	/// Dialog 側から閉じた時に呼ばれます
	/// </summary>
	public void OnDialogClosed()
	{
		if (OnCloseDialogEvent != null)
		{
			OnCloseDialogEvent();
		}
	}
}
