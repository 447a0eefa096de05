/*
 * Selection screen that reports one choice (quiz, Google or back) to its caller and then destroys
 * itself. Each button handler maps straight to Close with its RESULT, and ChangeState enables the
 * child buttons only in MAIN.
 */
using UnityEngine;

public class AdvancedMenu : MonoBehaviour
{
    public enum RESULT
    {
        BACK,
        QUIZ,
        GOOGLE,
    }

    public enum STATE
    {
        MAIN,
        EXIT,
    }

    [SerializeField] private EX2D_Button m_ButtonGoogle = null;

    System.Action<RESULT> m_OnCompleteHandle = null;

    // open
    public void Open(System.Action<RESULT> onCompleteHandle)
    {
        m_OnCompleteHandle = onCompleteHandle;

        ChangeState(STATE.MAIN);
    }

    // close
    public void Close(RESULT result)
    {
        // Buttons are disabled before the callback and the handler is cleared after it, so a
        // choice is reported at most once.
        ChangeState(STATE.EXIT);

        if (m_OnCompleteHandle != null) {
            m_OnCompleteHandle(result);
            m_OnCompleteHandle = null;
        }

        Destroy(this.gameObject);
    }

    // 秘密の質問がおされたよ、
    void OnPressedQuiz(EX2D_Button button)
    {
        Close(RESULT.QUIZ);
    }

    // Google選択がおされたよ、
    void OnPressedGoogle(EX2D_Button button)
    {
        Close(RESULT.GOOGLE);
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
}
