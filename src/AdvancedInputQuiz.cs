using UnityEngine;
using System.Collections.Generic;

public class AdvancedInputQuiz : MonoBehaviour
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
    [SerializeField] private SysFontText m_TextMailHeader = null; // 次郎画面用
    [SerializeField] private SysFontText m_TextMail = null;
    [SerializeField] private SysFontText m_TextPassword = null;
    [SerializeField] private SysFontText m_TextPassword2 = null;
    [SerializeField] private SysFontText m_TextSecretAnswer = null;
    [SerializeField] private EX2D_Select m_SecretQuestion = null;

    System.Action<RESULT> m_OnCompleteHandle = null;

    string m_Password = string.Empty;
    string m_Password2 = string.Empty;
    bool   m_IsChild = true;

    // open
    public void Open(System.Action<RESULT> onCompleteHandle, bool isChild)
    {
        m_OnCompleteHandle = onCompleteHandle;
        m_IsChild = isChild;
        SetLayoutAtAge_us();
        List<string> questions = new List<string>();
        questions.Add(GameString.GetString("ADVANCED_SECRET_Q1"));
        questions.Add(GameString.GetString("ADVANCED_SECRET_Q2"));
        questions.Add(GameString.GetString("ADVANCED_SECRET_Q3"));
        questions.Add(GameString.GetString("ADVANCED_SECRET_Q4"));
        m_SecretQuestion.Setup(GameString.GetString("ADVANCED_SECRET_Q"), questions, null, null);

        ChangeState(STATE.MAIN);
    }

    // close
    public void Close(RESULT result)
    {
        ChangeState(STATE.EXIT);

        if (m_OnCompleteHandle != null) {
            m_OnCompleteHandle(result);
            m_OnCompleteHandle = null;
        }

        Destroy(this.gameObject);
    }

    // Mailがおされたよ、
    void OnPressedMail(EX2D_Button button)
    {
        ChangeState(STATE.INPUT);

        GameObject obj_keyboard = Instantiate(Resources.Load("Prefabs/System/Keyboard")) as GameObject;
        obj_keyboard.transform.parent = this.transform;
        obj_keyboard.transform.localPosition = Vector3.zero;
        Keyboard.OpenInfo info = new Keyboard.OpenInfo();
        info.default_text = m_TextMail.Text == null ? string.Empty : m_TextMail.Text;
        info.text_length_max = 50;
#if UNITY_EDITOR && UNITY_ANDROID
        info.type = TouchScreenKeyboardType.Default;
#else
        info.type = TouchScreenKeyboardType.EmailAddress;
#endif  
        obj_keyboard.GetComponent<Keyboard>().Open(info, (result, text) => {
            m_TextMail.Text = text;

            Destroy(obj_keyboard);

            ChangeState(STATE.MAIN);
        });
    }

    // inputパスワードがおされたよ、
    void OnPressedPassword(EX2D_Button button)
    {
        ChangeState(STATE.INPUT);

        GameObject obj_keyboard = Instantiate(Resources.Load("Prefabs/System/Keyboard")) as GameObject;
        obj_keyboard.transform.parent = this.transform;
        obj_keyboard.transform.localPosition = Vector3.zero;
        Keyboard.OpenInfo info = new Keyboard.OpenInfo();
        info.default_text = m_Password;
        info.text_length_max = 16;
        info.type = TouchScreenKeyboardType.ASCIICapable;
        info.secure = true;

        obj_keyboard.GetComponent<Keyboard>().Open(info, (result, text) => {
            m_Password = text;
            m_TextPassword.Text = string.Empty;
            for(int i = 0; i < text.Length; i++)
                m_TextPassword.Text += "*";

            Destroy(obj_keyboard);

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

    // secret answerがおされたよ、
    void OnPressedSecretAnswer(EX2D_Button button)
    {
        ChangeState(STATE.INPUT);

        GameObject obj_keyboard = Instantiate(Resources.Load("Prefabs/System/Keyboard")) as GameObject;
        obj_keyboard.transform.parent = this.transform;
        obj_keyboard.transform.localPosition = Vector3.zero;
        Keyboard.OpenInfo info = new Keyboard.OpenInfo();
        info.default_text = m_TextSecretAnswer.Text;
        info.text_length_max = 50;
        info.type = TouchScreenKeyboardType.ASCIICapable;

        obj_keyboard.GetComponent<Keyboard>().Open(info, (result, text) => {
            m_TextSecretAnswer.Text = text;

            Destroy(obj_keyboard);

            ChangeState(STATE.MAIN);
        });
    }

    // Send がおされたよ、
    void OnPressedSend(EX2D_Button button)
    {
        ChangeState(STATE.REQ);

        do {
            if(m_TextMail.Text.Length <= 0) {
                Instantiate(Resources.Load("Prefabs/System/Dialog"));
                string msg_text = Utils.MakeAccountEmptyErrorText_us( ! m_IsChild );
                EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null, msg_text);
                EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
                EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((result) => {
                    ChangeState(STATE.MAIN);
                });
                break;
            }

            if (m_TextMail.Text.Length < 5){
                Instantiate(Resources.Load("Prefabs/System/Dialog"));
                string msg_text = string.Empty;
                msg_text = MakeErrorText_us(GameString.GetString("ADVANCED_ERROR_MAIL_MIN"));
                EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null, msg_text);
                EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
                EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((result) => {
                    ChangeState(STATE.MAIN);

                });
                break;
            }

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

            // 質問未入力チェック
            if(m_SecretQuestion.SelectedIndex == -1) {
                Instantiate(Resources.Load("Prefabs/System/Dialog"));
                EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null, GameString.GetString("ADVANCED_ERROR_SECRET_Q"));
                EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
                EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((result) => {
                    ChangeState(STATE.MAIN);
                });
                break;
            }
            
            // 回答入力チェック
            if(m_TextSecretAnswer.Text.Length == 0) {
                Instantiate(Resources.Load("Prefabs/System/Dialog"));
                EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null, GameString.GetString("ADVANCED_ERROR_SECRET_A"));
                EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
                EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((result) => {
                    ChangeState(STATE.MAIN);
                });
                break;
            }

            NetworkRequestManager.GetInstance().createQuizAccount(
                m_TextMail.Text,
                m_Password,
                m_Password2,
                m_SecretQuestion.SelectedIndex+1,   // 0:エラー, 1-4:問題タイプ
                m_TextSecretAnswer.Text,
                this.OnCreateQuizAccountComplete);

        } while(false);
    }

    // QuizAccount作成リクエストのコンプリートコールバック
    private void OnCreateQuizAccountComplete(int result)
    {
        if(result == 2) {   // 登録済みの場合は2が返る。
            Instantiate(Resources.Load("Prefabs/System/Dialog"));
            EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null, GameString.GetString("ADVANCED_ERROR_ALREADY"));
            EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
            EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((_result) => {
                ChangeState(STATE.MAIN);
            });
        }
        else if(result == -4) {
            Instantiate(Resources.Load("Prefabs/System/Dialog"));
            string msg_text = MakeErrorText_us(GameString.GetString("ADVANCED_ERROR_INVALID_MAIL"));
            EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null, msg_text);
            EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
            EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((_result) => {
                ChangeState(STATE.MAIN);
            });
        }
        else if(result == -5) {
            Instantiate(Resources.Load("Prefabs/System/Dialog"));
            EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null, GameString.GetString("ADVANCED_ERROR_INVALID_PASSWORD"));
            EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
            EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((_result) => {
                ChangeState(STATE.MAIN);
            });
        }
        else if(result == -7) {
            Instantiate(Resources.Load("Prefabs/System/Dialog"));
            string msg_text = MakeErrorText_us(GameString.GetString("ADVANCED_ERROR_ALREADY_MAIL"));
            EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null, msg_text);
            EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
            EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((_result) => {
                ChangeState(STATE.MAIN);
            });
        }
        else if(result < 0) {
            Instantiate(Resources.Load("Prefabs/System/Dialog"));
            EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null, GameString.GetString("ADVANCED_ERROR"));
            EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
            EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((_result) => {
                ChangeState(STATE.MAIN);
            });
        }
        else {
            // 統合データにemailを追加で更新
            AdvancedUserData data = new AdvancedUserData();
            data.email = m_TextMail.Text;
            EL_Singleton<PlayersStatus>.GetInstance().SetAdvancedUserInfo(data);

            // 完了ダイアログ表示
            Instantiate(Resources.Load("Prefabs/System/Dialog"));
            EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null, GameString.GetString("ADVANCED_OK"));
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
        Close(RESULT.BACK);

    }

    // 状態変更
    void ChangeState(STATE state)
    {
        EX2D_Button[] buttons = this.GetComponentsInChildren<EX2D_Button>();
        if(buttons != null) {
            foreach(EX2D_Button button in buttons) {
                button.ButtonEnable = state == STATE.MAIN;
            }
        }
    }
    // 次郎、パパ、ママのリストの年齢が違う時に記入の表示を変更する
    private string MakeErrorText_us( string format )
    {
        string msg_text = string.Empty;
        if(m_IsChild) {
            msg_text = string.Format(format, GameString.GetString("CHILD_ID"));
        }
        else {
            msg_text = string.Format(format, GameString.GetString("EMAIL"));
        }
        return msg_text;
    }
    public void SetLayoutAtAge_us()
    {
        string label_text = this.MakeErrorText_us(GameString.GetString("ADVANCED_INPUT_MIN_5")); 
        m_TextMailHeader.Text = label_text;
      
    }
}
