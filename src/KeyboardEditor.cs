/*
 * Shows an IMGUI text field at rect for editing a string of at most text_length characters. Open
 * sets the starting text, the limit and the callback, and the close button hands the current text
 * to the callback and destroys the object.
 */
using UnityEngine;

public class KeyboardEditor : MonoBehaviour
{
    // ハンドル
    public delegate void OnCloseCompleteDelegate(string _text);

    //--------------------------------
    private string text;
    private int text_length;
    public Rect rect;

    // ロード後に処理を任せる子供用
    private OnCloseCompleteDelegate onCloseCompleteDelegate;

    //--------------------------------
    private void Start()
    {
    }

    // Update is called once per frame
    private void Update()
    {
    }

    private void OnGUI()
    {
        // Runs for every GUI event and writes the edited text back each time.
        text = GUI.TextField(rect, text, text_length);
    }

    public void Open(string _text, int _text_length, OnCloseCompleteDelegate handle)
    {
        onCloseCompleteDelegate = handle;
        text = _text;
        text_length = _text_length;
    }

    //--------------------------------
    private void OnPressedClose(EX2D_Button button)
    {
        if (onCloseCompleteDelegate != null)
        {
            onCloseCompleteDelegate(text);
        }
        Destroy(gameObject);
    }

}
