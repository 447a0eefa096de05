/*
 * Lets the player switch decks by swiping, sliding two DeckHolder views. mainHolder shows the
 * outgoing deck and subHolder brings the next one in from the side. InitDeck must run first: it
 * takes the deck number from GameManager, sets the arrows and may slide the view in. Swipe
 * callbacks then reach OnLHit or OnRHit, which check bounds, lockDeck and the moving flag before
 * animating. CloseAnimation slides the current deck out and reports through its callback.
 */
using UnityEngine;
using System.Collections;

//============================================
// スワイプのみで切替を行うにする場合に使用
//============================================
public class DeckSelector : MonoBehaviour
{
    /// <summary>
    /// A release counts as a swipe only if the horizontal travel exceeds this value.
    /// </summary>
    private const float SWIPE_LENGTH = 40f;

    // 現在表示中のデッキ情報
    [SerializeField] private DeckHolder mainHolder;

    // 横からスワイプしてくる次デッキの情報
    [SerializeField] private DeckHolder subHolder;

    // 矢印
    [SerializeField] private GameObject arrowL;
    /// <summary>
    /// SetArrow shows or hides both arrows through their renderers; it does not change whether the
    /// objects are active.
    /// </summary>
    [SerializeField] private GameObject arrowR;

    // デッキ名前テキスト
    [SerializeField] private GameObject text;

    // デッキを変更不可にする場合
    public bool lockDeck = false;

    // 現在のデッキ番号
    public int currentDeckNo { get; private set; }

    // デッキ入れ替え中かどうか
    public bool isMoving { get { return isDeckMoving; } }

    // トランジションするかどうか
    [SerializeField] private bool initTransition = true;

    // 初期化完了コールバック
    System.Action initDeckCallback;

    // デッキ変更中フラグ
    bool isDeckMoving = false;

    // スワイプの開始位置
    Vector3 swipeBeginPos = Vector3.zero;

    // デッキ表示を閉じる時の完了コールバック
    System.Action closeAnimationCallback;

    /// <summary>
    /// Names the way the outgoing deck moves: ToLeft sends mainHolder to -600 and brings subHolder
    /// in from +600, and ToRight is the mirror of this.
    /// </summary>
    enum Direction
    {
        ToLeft,
        ToRight
    }

    /// <summary>
    /// クエスト開始時のデッキを決定する
    /// </summary>
    /// <param name="callback"></param>
    public void InitDeck(System.Action callback)
    {
        int deckNo = EL_Singleton<GameManager>.GetInstance().GetMainDeckNo();
        currentDeckNo = deckNo;  // 現在のデッキ番号を更新
        SetMainDeck(deckNo);     // 現在のデッキに変更
        SetArrow(deckNo);        // 矢印の表示状態を変更

        // Stored so that OnInitDeckComplete, which iTween calls by name on this object, can run it
        // once the tween ends.
        initDeckCallback = callback;

        // デッキ表示の初期化
        if (initTransition)
        {
            // Both holders start 600 to the right, so only mainHolder slides into view while
            // subHolder stays off screen.
            subHolder.transform.localPosition = new Vector3(600.0f, 0.0f, 0.0f);  // 右横に移動
            mainHolder.transform.localPosition = new Vector3(600.0f, 0.0f, 0.0f); // 右横に移動
            iTween.MoveTo(mainHolder.gameObject, iTween.Hash(
                "x", 0.0f,
                "time", 0.2f,
                "easetype", iTween.EaseType.linear,
                "oncomplete", "OnInitDeckComplete",
                "oncompletetarget", this.gameObject
            ));

	        // For defenders the text is first placed 600 right and 100 down; otherwise it slides
	        // from wherever it stands.
	        if (EL_Singleton<GameManager>.GetInstance().IsDefender())
	        {
		        text.transform.localPosition = new Vector3(600.0f, -100.0f, -1.0f);
	        }
            iTween.MoveTo(text, iTween.Hash(
                "x", 0.0f,
                "time", 0.2f,
                "easetype", iTween.EaseType.linear
            ));
        }
        else
        {
            // Without a transition, the callback runs inside InitDeck itself.
            OnInitDeckComplete();
        }
    }

    public void OnInitDeckComplete()
    {
        initDeckCallback();
    }

    void OnLHit()
    {
        // A right swipe goes to the previous deck; it does nothing at deck 0, during a change, or
        // while locked.
        if (currentDeckNo <= 0 || isDeckMoving || lockDeck)
            return;
        // The flag is set before the slide, so swipes during the 0.5 s wait are ignored; only the
        // completion callback clears it.
        isDeckMoving = true;

        SetArrow(currentDeckNo - 1);
        ChangeDeck(currentDeckNo, currentDeckNo - 1, Direction.ToRight, () =>
        {
            // currentDeckNo changes only after the animation, so during a change it still names
            // the outgoing deck.
            currentDeckNo--;
            isDeckMoving = false;
        });
    }

    void OnRHit()
    {
        // With 4 decks, maxCount is 4 and a swipe from deck 3 is ignored, since 3 + 1 >= 4.
        int maxCount = EL_Singleton<GameManager>.GetInstance().GetMaxDeckNum();

        if (currentDeckNo + 1 >= maxCount || isDeckMoving || lockDeck)
            return;
        isDeckMoving = true;

        SetArrow(currentDeckNo + 1);
        ChangeDeck(currentDeckNo, currentDeckNo + 1, Direction.ToLeft, () =>
        {
            currentDeckNo++;
            isDeckMoving = false;
        });
    }

    // デッキ情報を生成
    void SetMainDeck(int deckNo)
    {
        SetDeck(deckNo, mainHolder);
    }

    void SetSubDeck(int deckNo)
    {
        SetDeck(deckNo, subHolder);
    }

    /// <summary>
    /// The arrays keep the deck's order, so holder slot i shows deck entry i.
    /// </summary>
    void SetDeck(int deckNo, DeckHolder holder)
    {
        UserDeckData[] decks = EL_Singleton<GameManager>.GetInstance().GetUserDeck(deckNo);

        System.Collections.Generic.List<Texture2D> textures = new System.Collections.Generic.List<Texture2D>();
        System.Collections.Generic.List<int> attrs = new System.Collections.Generic.List<int>();
        System.Collections.Generic.List<int> raritys = new System.Collections.Generic.List<int>();

        foreach (UserDeckData data in decks)
        {
            textures.Add(data.smallTexture);
            attrs.Add(data.attr);
            raritys.Add(data.rarity);
        }

        holder.SetIcons(textures.ToArray(), attrs.ToArray(), raritys.ToArray());
    }

    void ChangeDeck(int fromNo, int toNo, Direction direction, System.Action callback)
    {
        StartCoroutine(_ChangeDeck(fromNo, toNo, direction, callback));
    }

    IEnumerator _ChangeDeck(int fromNo, int toNo, Direction direction, System.Action callback)
    {
        // After a change the new deck is shown by subHolder while mainHolder sits off screen.
        // Reloading both holders here and snapping mainHolder back to 0 lets every change start
        // from the same layout.
        SetMainDeck(fromNo);
        SetSubDeck(toNo);

        if (direction == Direction.ToLeft)
        {
            // 右から左に来る
            mainHolder.transform.localPosition = Vector3.zero;      // 本体を初期化
            iTween.MoveTo(mainHolder.gameObject, iTween.Hash(       
                "x", -600.0f,
                "time", 0.2f,
                "easetype", iTween.EaseType.linear
            ));

            subHolder.transform.localPosition = new Vector3(600.0f, 0.0f, 0.0f);   // 右側に移動
            iTween.MoveTo(subHolder.gameObject, iTween.Hash(
                "x", 0.0f,
                "time", 0.2f,
                "easetype", iTween.EaseType.linear
            ));
        }
        else
        {
            mainHolder.transform.localPosition = Vector3.zero;
            iTween.MoveTo(mainHolder.gameObject, iTween.Hash(
                "x", 600.0f,
                "time", 0.2f,
                "easetype", iTween.EaseType.linear
            ));

            subHolder.transform.localPosition = new Vector3(-600.0f, 0.0f, 0.0f);
            iTween.MoveTo(subHolder.gameObject, iTween.Hash(
                "x", 0.0f,
                "time", 0.2f,
                "easetype", iTween.EaseType.linear
            ));
        }

        // The 0.5 s wait outlasts the 0.2 s tweens, so the callback runs only after both holders
        // have stopped.
        yield return new WaitForSeconds(0.5f);
        callback();
    }

    // デッキ表示を閉じる
    public void CloseAnimation(System.Action callback)
    {
        // The visible deck may sit in subHolder after a change. mainHolder is reloaded and snapped
        // to 0 while subHolder moves off, so the deck that slides out is the selected one.
        SetMainDeck(currentDeckNo);  // デッキカードアイコンを再設定

        subHolder.transform.localPosition = new Vector3(600.0f, 0.0f, 0.0f);
        mainHolder.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
        closeAnimationCallback = callback;
        iTween.MoveTo(mainHolder.gameObject, iTween.Hash(
            "x", 600.0f,
            "time", 0.2f,
            "easetype", iTween.EaseType.linear,
            "oncomplete", "OnCloseAnimationComplete",
			"oncompletetarget", this.gameObject
        ));

        // The defender text is snapped to its on-screen spot before it slides 600 to the right.
        if (EL_Singleton<GameManager>.GetInstance().IsDefender())
        {
	        text.transform.localPosition = new Vector3(0.0f, -100.0f, -1.0f);
        }
        iTween.MoveTo(text, iTween.Hash(
            "x", 600.0f,
            "time", 0.2f,
            "easetype", iTween.EaseType.linear
        ));
    }

    void OnCloseAnimationComplete()
    {
        closeAnimationCallback();
    }

    // 矢印を設定する
    void SetArrow(int deckNo)
    {
        // With 4 decks, deck 0 shows only the right arrow, deck 3 only the left, and decks 1 and 2
        // show both.
        bool isLeft = (deckNo > 0);
        arrowL.renderer.enabled = isLeft;

        int maxCount = EL_Singleton<GameManager>.GetInstance().GetMaxDeckNum();
        bool isRight = (deckNo < maxCount - 1);
        arrowR.renderer.enabled = isRight;
    }

    // スワイプ開始(TapGestureからコールバック)
    void OnPressedSwipe(Vector3 pos)
    {
        // Only the x of this position is used when the swipe ends.
        swipeBeginPos = pos;
    }

    // スワイプ終了(TapGestureからコールバック)
    void OnReleasedSwipe(Vector3 pos)
    {
        // For example, a start x of 100 and an end x of 150 is a rightward drag over 40, so it
        // calls OnLHit. A start of 150 and an end of 100 calls OnRHit, and drags of 40 or less do
        // nothing.
        if (swipeBeginPos.x < pos.x - SWIPE_LENGTH)
        {
            OnLHit();
        }
        else if (swipeBeginPos.x > pos.x + SWIPE_LENGTH)
        {
            OnRHit();
        }
    }
}
