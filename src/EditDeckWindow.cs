/*
 * Shows a row of deck containers that the player slides between, fills or empties their cells by
 * dropping or removing cards, and saves the focused deck. Initialize builds one container per deck
 * slot, and each cell reports drops and removals back to OnReceive and OnRemove. Unsaved changes
 * are tracked by m_isEdit together with the container's own IsChanged. Switching decks, saving and
 * going back all check that state first, and may ask the player through a dialog before going on.
 * Refresh redraws the submit button, the inventory and the arrow buttons after every change.
 */
using System;
using System.Linq;
using UnityEngine;

//====================================================================================
// EditDeckWindow
//====================================================================================
public class EditDeckWindow : EditCardWindowBase
{
    /// <summary>
    /// Horizontal spacing between containers. Container n sits at local x = n * 600, and the list
    /// is moved by the negative of that to bring deck n to the list's origin.
    /// </summary>
    private const float CONTAINER_MARGIN = 600f;

    [SerializeField]
    private GameObject m_deckContainerList;
    [SerializeField]
    private EX2D_Button m_btnToRightDeck;
    [SerializeField]
    private EX2D_Button m_btnToLeftDeck;

    /// <summary>
    /// Holds one container per deck slot, indexed by deck number. It is filled in Initialize and
    /// never resized.
    /// </summary>
    private EditDeckContainer[] m_deckContainers;
    /// <summary>
    /// The container the player is editing. It stays null until the first DeckSlideTo, and the null
    /// checks in IsEdit and IsOverCostLimit rely on that.
    /// </summary>
    private EditDeckContainer m_currentDeckContainer;
    private EditDeckScene m_scene;
    /// <summary>
    /// Set on any receive or remove, and cleared on rollback or after a successful save. It counts
    /// as a change even when the container's own IsChanged reports none.
    /// </summary>
    private bool m_isEdit;
    private Action m_onBack;

    /// <summary>
    /// Read from the manager on each access rather than cached, so the container count and the
    /// arrow bounds follow the manager's current limit.
    /// </summary>
    private int DeckMax
    {
        get { return EL_Singleton<EditCardManager>.GetInstance().MAX_DECK_LIMIT; }
    }

    //====================================================================================
    // 初期化
    //====================================================================================
    public void Initialize(EditDeckScene scene, Action onBack)
    {
        m_scene = scene;
        m_onBack = onBack;
        SetupCommonUI();

        // One prefab instance is made per slot and placed 600 apart. For example, slot 2 goes to
        // local x 1200 under the list object.
        m_deckContainers = new EditDeckContainer[DeckMax];
        for (var no = 0; no < DeckMax; no++)
        {
            var prefab = Instantiate(Resources.Load("Prefabs/EditCard/Deck/EditDeckContainer")) as GameObject;
            prefab.transform.parent = m_deckContainerList.transform;
            prefab.transform.localPosition = new Vector3(no * CONTAINER_MARGIN, 0f, 0f);
            var container = prefab.GetComponent<EditDeckContainer>();
            container.Initialize(no);
            m_deckContainers[no] = container;
        }
        // Each cell is given this window so its drop and remove events reach OnReceive and
        // OnRemove.
        foreach (var container in m_deckContainers)
            foreach (var cell in container.m_cells)
                cell.Entry(this);

        var mainNo = EL_Singleton<GameManager>.GetInstance().GetMainDeckNo();
        // The first slide is immediate. No container is focused yet, so IsEdit returns false and
        // no dialog can appear.
        DeckSlideTo(mainNo, immediate: true);

        if (EL_Singleton<PlayersStatus>.GetInstance().IsSimpleCardTutorial)
            EL_Singleton<EditCardTutorialManager>.GetInstance().TrySimpleDeckTutorialDialog();
        else
            EL_Singleton<EditCardTutorialManager>.GetInstance().TryTalkAboutDeck(
                () => EL_Singleton<EditCardTutorialManager>.GetInstance().FingerPoint(m_commonUI.BackButton.transform, new Vector3(0, 0, -30)));
    }

    //====================================================================================
    // デッキ編集中かどうかの判断
    //====================================================================================
    private bool IsEdit()
    {
        // Before any deck is focused, nothing counts as being edited.
        if (m_currentDeckContainer == null)
            return false;
        return m_currentDeckContainer.IsChanged() || m_isEdit;
    }

    #region デッキの切り替え

    //====================================================================================
    // デッキの切り替え
    //====================================================================================
    private void DeckSlideTo(int deckNo, bool immediate = false, bool force = false)
    {
        // force only skips this unsaved-changes check. The cost check below still runs even after
        // the player agreed to discard.
        if (IsEdit() && !force)
        {
            ShowDeckChangeWarningDialog((bool yes) =>
            {
                // Answering no leaves the current deck focused and its edits untouched. Answering
                // yes drops the edits with Rollback, then retries the slide with force set so the
                // dialog is not shown again.
                if (yes)
                {
                    m_isEdit = false;
                    m_currentDeckContainer.Focus(false);
                    m_currentDeckContainer.Rollback();
                    DeckSlideTo(deckNo, immediate, true);
                }
            });
            return;
        }

        // The player cannot leave a deck whose total cost is over the limit. The slide is refused
        // and a dialog explains why.
        if (IsOverCostLimit())
        {
            ShowDeckChangeCostOverDialog();
            return;
        }

        var _deckNo = deckNo;

        #region tweenとコールバック
        var _immediate = immediate;
        // For example, deck 2 gives x = -1200, which cancels container 2's local offset of 1200.
        var _x = deckNo * -CONTAINER_MARGIN;

        if (_immediate == true)
        {
            m_deckContainerList.transform.localPosition = new Vector3(_x, 0f, 0f);
        }
        else
        {
            // iTween calls OnCompleteDeckSlide by name through the "oncomplete" string, passing
            // the deck number. Renaming that method would silently break the link.
            iTween.MoveTo(m_deckContainerList,
                iTween.Hash(
                    "time", 0.5f,
                    "x", _x,
                    "islocal", true,
                    "oncompletetarget", gameObject,
                    "oncomplete", "OnCompleteDeckSlide",
                    "oncompleteparams", _deckNo));
        }
        #endregion

        // Focus and refresh happen right away, while an animated slide is still moving, not when
        // it finishes.
        FocusDeckContainer(_deckNo);
        Refresh();
    }
    private void FocusDeckContainer(int deckNo)
    {
        if (m_currentDeckContainer != null)
            m_currentDeckContainer.Focus(false);
        m_currentDeckContainer = m_deckContainers[deckNo];
        m_currentDeckContainer.Focus(true);
    }
    /// <summary>
    /// Target of the iTween "oncomplete" message, found by its name.
    /// </summary>
    private void OnCompleteDeckSlide(int deckNo)
    {
    }
    public void OnButtonRight()
    {
        var toDeckNo = m_currentDeckContainer.No + 1;
        // At the last slot (DeckMax - 1) the right button does nothing. The left button below
        // stops the same way at 0.
        if (toDeckNo > DeckMax - 1)
            return;
        DeckSlideTo(toDeckNo);
    }
    public void OnButtonLeft()
    {
        var toDeckNo = m_currentDeckContainer.No - 1;
        if (toDeckNo < 0)
            return;
        DeckSlideTo(toDeckNo);
    }

    #endregion

    #region セルに変更があったとき

    //====================================================================================
    // デッキにいれる or そこにあるカードを在庫に戻して新しいカードを入れる
    //====================================================================================
    public bool OnReceive(EditDeckCell cell, EditCardInfo info)
    {
        // Selection flags change at once, before the image load finishes. The card already in the
        // cell, if any, is released, and the incoming card is marked as taken.
        if (!cell.IsEmpty)
            cell.CurrentInfo.IsSelected = false;
        info.IsSelected = true;

        // Touch stays blocked until the middle image for the new card is loaded and the callback
        // below has swapped the cards.
        BlockTouch(true);
        EL_Singleton<EditCardManager>.GetInstance().RequestImageMiddle(new EditCardInfo[] { info }, () =>
        {
            // The old card's inventory cell, if one is found, is redrawn as unselected before the
            // deck cell is cleared and refilled.
            if (!cell.IsEmpty)
            {
                var invCell = m_inventory.SearchCell(cell.CurrentInfo);
                if (invCell != null)
                    invCell.Initialize(cell.CurrentInfo, false);
                cell.Initialize(null);
            }

            cell.Initialize(info);
            Refresh();
            BlockTouch(false);

            EL_Singleton<EditCardManager>.GetInstance().PlaySound(EditCardManager.SE.CARD_SET);
        });

        // The edit flag is set without waiting for the callback. The method returns true on every
        // path.
        m_isEdit = true;
        return true;
    }

    //====================================================================================
    // デッキから外してインベントリに戻す
    //====================================================================================
    public void OnRemove(EditDeckCell cell)
    {
        // Expects a cell that holds a card, since CurrentInfo is read without a null check.
        cell.CurrentInfo.IsSelected = false;
        var invCell = m_inventory.SearchCell(cell.CurrentInfo);
        if (invCell != null)
            invCell.Initialize(cell.CurrentInfo, false);

        cell.Initialize(null);
        Refresh();
        m_isEdit = true;

        EL_Singleton<EditCardManager>.GetInstance().PlaySound(EditCardManager.SE.CARD_REMOVE);
    }

    #endregion

    #region view周りを更新

    public void Refresh()
    {
        // Saving is allowed only when there are changes, the deck has a leader, and the total cost
        // is within the limit.
        RefreshSubmitBtn(EditCardCommonUI.SubmitType.DECK, IsEdit() && m_currentDeckContainer.HasLeader() && !IsOverCostLimit());
        m_currentDeckContainer.Refresh();
        // Every container except the focused one is rolled back. Unsaved changes therefore survive
        // only in the deck currently shown.
        foreach (var container in m_deckContainers)
        {
            if (m_currentDeckContainer == container)
                continue;
            container.Rollback();
        }
        m_inventory.Refresh();

        // The arrows hide at the ends. At deck 0 the left arrow is hidden, and at DeckMax - 1 the
        // right one is.
        m_btnToLeftDeck.gameObject.SetActive(m_currentDeckContainer.No > 0);
        m_btnToRightDeck.gameObject.SetActive(m_currentDeckContainer.No < (DeckMax - 1));
    }

    #endregion

    #region デッキを編集確定する

    //====================================================================================
    // 現在のデッキを保存する
    //====================================================================================
    protected override void OnSubmit()
    {
        CommitDeck(OnCompleteRequestUpdateDeck);
    }
    /// <summary>
    /// Each failed guard calls onFailed if one was given. In the over-cost case it is called only
    /// after the dialog is closed.
    /// </summary>
    private void CommitDeck(Action onSuccess, Action onFailed = null)
    {
        if (!IsEdit())
        {
            Debug.LogWarning("no need to update");
            if (onFailed != null)
                onFailed();
            return;
        }

        if (!m_currentDeckContainer.HasLeader())
        {
            Debug.LogWarning("not found leader");
            if (onFailed != null)
                onFailed();
            return;
        }

        if (IsOverCostLimit())
        {
            ShowCostoverDialog((int result) =>
            {
                if (onFailed != null)
                    onFailed();
            });
            return;
        }

        BlockTouch(true);
        // Only filled cells are sent, in the order FindCellsNotEmpty returns them, together with
        // the focused container's deck number.
        var cells = m_currentDeckContainer.FindCellsNotEmpty().Select(c => c.CurrentInfo).ToArray();
        m_scene.RequestUpdateDeck(m_currentDeckContainer.No, cells,
            () =>
            {
                // onSuccess runs before touch is unblocked. When the window is left through
                // OnBack, onSuccess is m_onBack itself.
                onSuccess();
                BlockTouch(false);
            });
    }
    private void OnCompleteRequestUpdateDeck()
    {
        // After a save, the cleared flag and the left-justified cells make the saved layout the
        // new state that IsEdit compares against.
        m_isEdit = false;
        m_currentDeckContainer.DoLeftJustifiy();
        Refresh();
    }

    #endregion

    #region デッキ編集時のダイアログを表示

    private bool IsOverCostLimit()
    {
        if (m_currentDeckContainer == null)
            return false;
        // The comparison is strict, so a total exactly equal to UserCostMax is allowed.
        return m_currentDeckContainer.TotalCost() > EL_Singleton<PlayersStatus>.GetInstance().UserCostMax;
    }
    /// <summary>
    /// Rebuilds deck order numbers for deckNo. Every card the manager lists for that deck is first
    /// set to order 0. The filled cells of the focused container are then numbered 1, 2, 3, and so
    /// on, in cell order.
    /// </summary>
    private void UpdateDeck(int deckNo)
    {
        //各カードのデッキ番号・オーダーリセット
        EditCardInfo[] infoArray = EL_Singleton<EditCardManager>.GetInstance().SearchDeckCardInfos(deckNo);

        foreach (var i in infoArray)
        {
            i.setDeckOrder(deckNo, 0);
        }

        //デッキ編集シーン上にあるデッキ番号とそのオーダーをセット
        EditCardInfo[] selectedCards = CellToInfo(m_currentDeckContainer.FindCellsNotEmpty());

        int deckOrder = 1;

        foreach (var infos in selectedCards)
        {
            infos.setDeckOrder(deckNo, deckOrder);
            deckOrder++;
        }
    }

    private void ShowCostoverDialog(Action<int> onClose)
    {
        var title = GameString.GetString("CARD_DECKBACK_DIALOG_TITLE");
        var body = GameString.GetString("CARD_DECK_DIALOG_WARNING_COSTOVER");
        // The dialog prefab is instantiated before DialogManager is given its type, text,
        // auto-destroy setting and close callback.
        Instantiate(Resources.Load("Prefabs/System/Dialog"));
        EL_Singleton<DialogManager>.GetInstance().SetDialogInfo((int)DialogManager.TYPE_OK, title, body);
        EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
        EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(onClose);
    }

    private void ShowDeckChangeWarningDialog(Action<bool> allowChangeDeckCallback)
    {
        var title = GameString.GetString("CARD_DECK_CHANGE_WARNING_DIALOG_TITLE");
        var body = GameString.GetString("CARD_DECK_CHANGE_WARNING_DIALOG_BODY");
        Instantiate(Resources.Load("Prefabs/System/Dialog"));
        EL_Singleton<DialogManager>.GetInstance().SetDialogInfo((int)DialogManager.TYPE_YESNO, title, body);
        EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(
            result => {
                // Any result other than YES, including closing by other means, is passed on as
                // false.
                if (result == (int)DialogManager.RESULT_YES)
                    allowChangeDeckCallback(true);
                else
                    allowChangeDeckCallback(false);
            }
        );
        EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
    }

    private void ShowDeckChangeCostOverDialog()
    {
        var title = GameString.GetString("CARD_DECK_CHANGE_COST_OVER_TITLE");
        var body = GameString.GetString("CARD_DECK_CHANGE_COST_OVER_BODY");
        Instantiate(Resources.Load("Prefabs/System/Dialog"));
        EL_Singleton<DialogManager>.GetInstance().SetDialogInfo((int)DialogManager.TYPE_OK, title, body);
        EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(
            result => {
            }
        );
        // The close callback is empty, so this dialog only informs the player.
        EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
    }

    protected override void OnBack()
    {
        // With unsaved changes, the player is asked whether to save before leaving. Without
        // changes, the window closes at once.
        if (IsEdit())
            BackAfterConfirmChangedDialog(BackWithUpdateDeck);
        else
            m_onBack();
    }

    private void BackAfterConfirmChangedDialog(Action<bool> confirmUpdateDeckCallback)
    {
        var title = GameString.GetString("CARD_DECKBACK_DIALOG_TITLE");
        var body = GameString.GetString("CARD_DECKBACK_DIALOG_BODY");

        Instantiate(Resources.Load("Prefabs/System/Dialog"));
        EL_Singleton<DialogManager>.GetInstance().SetDialogInfo((int)DialogManager.TYPE_YESNO, title, body);
        EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(
            result => confirmUpdateDeckCallback(result == (int)DialogManager.RESULT_YES)
        );
        EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
    }

    private void BackWithUpdateDeck(bool yes)
    {
        // m_onBack is passed for both success and failure, so leaving still happens when the save
        // is skipped or refused. Only the network request itself decides when the success path
        // runs.
        if (yes)
            CommitDeck(m_onBack, m_onBack);
        else
            m_onBack();
    }

    #endregion

    #region デッキ編集時に必要な計算

    /// <summary>
    /// Checks whether a card of the given cost still fits. For example, with a total of 40 and a
    /// limit of 50, a cost of 10 fits but 11 does not. With no deck focused, any cost is accepted.
    /// </summary>
    public bool IsSettableAsNew(int cost)
    {
        if (m_currentDeckContainer == null)
            return true;

        return m_currentDeckContainer.TotalCost() + cost <= EL_Singleton<PlayersStatus>.GetInstance().UserCostMax;
    }

    #endregion
}
