/*
 * Screen that takes a new password twice, checks it on the device, then sends it through
 * NetworkRequestManager. Open stores the caller's callback and enables the buttons. Each password
 * button spawns a keyboard prefab, keeps the typed text and shows it as asterisks. Send validates
 * the entries and issues the request, whose reply goes to OnSetPasswordGoogleAccountComplete.
 * ChangeState enables every child EX2D_Button in MAIN and disables them in any other state, so
 * presses are blocked while a keyboard, request or dialog is pending.
 */
using UnityEngine;

public class AdvancedInputGooglePassword : MonoBehaviour
{
    public enum RESULT
    {
        BACK,
        COMPLETE,
    }

    public enum STATE
    {
        MAIN,
        INPUT,
        REQ,
        DIALOG,
        EXIT,
    }

    /// <summary>
    /// Display labels; they only ever receive asterisks, one per typed character, and never the
    /// plain text.
    /// </summary>
    [SerializeField] private SysFontText m_TextPassword = null;
    [SerializeField] private SysFontText m_TextPassword2 = null;

    System.Action<RESULT> m_OnCompleteHandle = null;

    /// <summary>
    /// Plain-text entries from the keyboard; these, not the labels, are compared and sent.
    /// </summary>
    string m_Password = string.Empty;
    string m_Password2 = string.Empty;

    // open
    public void Open(System.Action<RESULT> onCompleteHandle)
    {
        // Close is the only place this callback is invoked, so it must be set here before any path
        // can reach Close.
        m_OnCompleteHandle = onCompleteHandle;

        ChangeState(STATE.MAIN);
    }

    // close
    public void Close(RESULT result)
    {
        // Buttons are disabled before the callback runs, so nothing on this screen reacts while
        // the caller moves on.
        ChangeState(STATE.EXIT);

        if (m_OnCompleteHandle != null) {
            m_OnCompleteHandle(result);
            // Clearing the handler means the result is reported at most once, even if Close is
            // reached again.
            m_OnCompleteHandle = null;
        }

        Destroy(this.gameObject);
    }

    // inputパスワードがおされたよ、
    void OnPressedPassword(EX2D_Button button)
    {
        ChangeState(STATE.INPUT);

        // The keyboard is parented to this screen and centred on it, so destroying this screen
        // also takes an open keyboard with it.
        GameObject obj_keyboard = Instantiate(Resources.Load("Prefabs/System/Keyboard")) as GameObject;
        obj_keyboard.transform.parent = this.transform;
        obj_keyboard.transform.localPosition = Vector3.zero;
        Keyboard.OpenInfo info = new Keyboard.OpenInfo();
        // Reopening starts from the previously entered value; entry is masked and capped at 16
        // characters.
        info.default_text = m_Password;
        info.text_length_max = 16;
        info.type = TouchScreenKeyboardType.ASCIICapable;
        info.secure = true;

        obj_keyboard.GetComponent<Keyboard>().Open(info, (result, text) => {
            m_Password = text;
            // The mask is rebuilt from scratch, e.g. a 7-character entry yields "*******".
            m_TextPassword.Text = string.Empty;
            for(int i = 0; i < text.Length; i++)
                m_TextPassword.Text += "*";

            Destroy(obj_keyboard);

            // Buttons come back only once the keyboard has returned its text.
            ChangeState(STATE.MAIN);
        });
    }

    // input2パスワードがおされたよ、
    void OnPressedPassword2(EX2D_Button button)
    {
        ChangeState(STATE.INPUT);

        GameObject obj_keyboard = Instantiate(Resources.Load("Prefabs/System/Keyboard")) as GameObject;
        obj_keyboard.transform.parent = this.transform;
        obj_keyboard.transform.localPosition = Vector3.zero;
        Keyboard.OpenInfo info = new Keyboard.OpenInfo();
        info.default_text = m_Password2;
        info.text_length_max = 16;
        info.type = TouchScreenKeyboardType.ASCIICapable;
        info.secure = true;

        obj_keyboard.GetComponent<Keyboard>().Open(info, (result, text) => {
            m_Password2 = text;
            m_TextPassword2.Text = string.Empty;
            for(int i = 0; i < text.Length; i++)
                m_TextPassword2.Text += "*";

            Destroy(obj_keyboard);

            ChangeState(STATE.MAIN);
        });
    }

    void OnPressedSend(EX2D_Button button)
    {
        // State stays REQ with buttons disabled until a dialog close returns to MAIN or the
        // request reply is handled.
        ChangeState(STATE.REQ);

        // The do/while(false) lets each failed check break out before the request is sent.
        do {
            // The mask length equals the password length, so a 5-character password fails this
            // minimum of 6.
            if(m_TextPassword.Text.Length < 6) {
                Instantiate(Resources.Load("Prefabs/System/Dialog"));
                EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null, GameString.GetString("ADVANCED_ERROR_PASSWORD"));
                EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
                EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((result) => {
                    ChangeState(STATE.MAIN);
                });
                break;
            }

            // パスワードとパスワード再入力が等しくない場合、
            if(m_Password.CompareTo(m_Password2) != 0) {
                Instantiate(Resources.Load("Prefabs/System/Dialog"));
                EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null, GameString.GetString("ADVANCED_ERROR_PASSWORD_COMPARE"));
                EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
                EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((result) => {
                    ChangeState(STATE.MAIN);
                });
                break;
            }

            // Reached only when both checks pass; the reply arrives later in
            // OnSetPasswordGoogleAccountComplete.
            NetworkRequestManager.GetInstance().setPasswordGoogleAccount(
                string.Empty,
                m_Password,
                m_Password2,
                this.OnSetPasswordGoogleAccountComplete);

        } while(false);
    }

    // Googleアカウント設定リクエストコンプリート
    private void OnSetPasswordGoogleAccountComplete(int result)
    {
        // Any negative code counts as failure and returns to MAIN for another try; zero or
        // positive counts as success.
        if(result < 0) {
            Instantiate(Resources.Load("Prefabs/System/Dialog"));
            EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null, GameString.GetString("ADVANCED_PASSWORD_GOOGLE_FAILED"));
            EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
            EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((_result) => {
                ChangeState(STATE.MAIN);
            });
        } else {
            // 統合データにGoogleアカウント情報とパスワード設定済みフラグを追加で更新
            AdvancedUserData data = new AdvancedUserData();
            // A fresh AdvancedUserData carries the current account value together with
            // isPasswordSet before it is handed to PlayersStatus.
            data.googleAccount = EL_Singleton<PlayersStatus>.GetInstance().GetAdvancedUserAccount(true);
            data.isPasswordSet = true;
            EL_Singleton<PlayersStatus>.GetInstance().SetAdvancedUserInfo(data);

            // 完了ダイアログ表示
            Instantiate(Resources.Load("Prefabs/System/Dialog"));
            EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null, GameString.GetString("ADVANCED_PASSWORD_GOOGLE_SUCCESS"));
            EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
            EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((_result) => {
                // アダブレMenu画面へ戻る
                Close(RESULT.COMPLETE);
            });
        }
    }

    // もどるがおされたよ、
    void OnPressedBack(EX2D_Button button)
    {
        // Back closes right away, with no validation and no request.
        Close(RESULT.BACK);
    }

    // 状態変更
    void ChangeState(STATE state)
    {
        // Buttons are looked up on every call, so whatever child EX2D_Buttons exist at that moment
        // are toggled.
        EX2D_Button[] buttons = this.GetComponentsInChildren<EX2D_Button>();
        if(buttons != null) {
            foreach(EX2D_Button button in buttons) {
                button.ButtonEnable = state == STATE.MAIN;
            }
        }
    }
}
