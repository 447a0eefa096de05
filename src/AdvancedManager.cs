/*
 * Hosts one sub-screen at a time and routes between them by each screen's result. Open picks the
 * first screen from isChild: the quiz input for a child, the menu otherwise. ChangeScene destroys
 * the current screen before instantiating the next prefab as a child, and wires that screen's
 * completion callback back into ChangeScene or Close. A COMPLETE from either input screen ends the
 * whole flow, any other result from them returns to the menu, and the menu's BACK closes with
 * BACK.
 */
using UnityEngine;

public class AdvancedManager : MonoBehaviour
{
    public enum RESULT
    {
        BACK,       // キャンセルもこちら
        COMPLETE,
    }

    public enum SCENE
    {
        MENU,
        INPUT_QUIZ,
        INPUT_GOOGLE,
        EXIT,
    }

    [SerializeField] private Object m_PrefabMenu = null;
    [SerializeField] private Object m_PrefabInput = null;
    [SerializeField] private Object m_PrefabInputGoogle = null;    

    /// <summary>
    /// The one current sub-screen; replaced on every ChangeScene call.
    /// </summary>
    GameObject m_SceneObject = null;

    System.Action<RESULT> m_OnCompleteHandle = null;
    /// <summary>
    /// Forwarded to the quiz screen; true until Open sets it.
    /// </summary>
    bool m_IsChild = true;

    // open
    public void Open(System.Action<RESULT> onCompleteHandle, bool isChild)
    {
        m_OnCompleteHandle = onCompleteHandle;
        m_IsChild = isChild;

        // isChildがfalse（=保護者の場合）は選択画面を表示、isChildがtrue（=子供の場合）は入力画面へ
        if(isChild) {
            ChangeScene(SCENE.INPUT_QUIZ);
        }
        else {
            ChangeScene(SCENE.MENU);
        }
    }

    public void ChangeScene(SCENE scene)
    {
        // The old screen is removed first, so m_SceneObject then refers only to the new one.
        Destroy(m_SceneObject);
        m_SceneObject = null;

        switch(scene) {
        // MENU is handled by this default branch. The menu's QUIZ and GOOGLE results open the
        // matching input screen, and any other result closes with BACK.
        default:
            m_SceneObject = Instantiate(m_PrefabMenu) as GameObject;
            m_SceneObject.transform.parent = this.transform;
            m_SceneObject.transform.localPosition = Vector3.zero;
            m_SceneObject.GetComponent<AdvancedMenu>().Open((result) => {
                switch(result) {
                case AdvancedMenu.RESULT.QUIZ:
                    this.ChangeScene(SCENE.INPUT_QUIZ);
                    break;
                case AdvancedMenu.RESULT.GOOGLE:
                    this.ChangeScene(SCENE.INPUT_GOOGLE);
                    break;
                default:
                    this.Close(RESULT.BACK);
                    break;
                }
            });
            break;
        case SCENE.INPUT_QUIZ:
            m_SceneObject = Instantiate(m_PrefabInput) as GameObject;
            m_SceneObject.transform.parent = this.transform;
            m_SceneObject.transform.localPosition = Vector3.zero;
            // The quiz screen receives m_IsChild so its labels and messages match the kind of
            // user.
            m_SceneObject.GetComponent<AdvancedInputQuiz>().Open((result) => {
                switch(result) {
                case AdvancedInputQuiz.RESULT.COMPLETE:
                    // 完了した場合は選択画面を飛ばして抜ける
                    this.Close(RESULT.COMPLETE);
                    break;
                default:
                    // ここではどちらもMenu画面へ飛ばす
                    this.ChangeScene(SCENE.MENU);
                    break;
                }
            }, m_IsChild);
            break;
        case SCENE.INPUT_GOOGLE:
                m_SceneObject = Instantiate(m_PrefabInputGoogle) as GameObject;
                m_SceneObject.transform.parent = this.transform;
                m_SceneObject.transform.localPosition = Vector3.zero;
                // Same routing as the quiz screen, but this screen's Open takes no isChild.
                m_SceneObject.GetComponent<AdvancedInputGoogle>().Open((result) => {
                    switch(result) {
                        case AdvancedInputGoogle.RESULT.COMPLETE:
                           // 完了した場合は選択画面を飛ばして抜ける
                            this.Close(RESULT.COMPLETE);
                            break;
                        default:
                           // ここではどちらもMenu画面へ飛ばす
                            this.ChangeScene(SCENE.MENU);
                            break;
                    }
                });
                break;
        }
    }

    // close
    public void Close(RESULT result)
    {
        // The scene is torn down first, then the handler runs once and is cleared, then this
        // object is destroyed.
        ChangeScene(SCENE.EXIT);

        if (m_OnCompleteHandle != null) {
            m_OnCompleteHandle(result);
            m_OnCompleteHandle = null;
        }

        Destroy(this.gameObject);
    }
}
