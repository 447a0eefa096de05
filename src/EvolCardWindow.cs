/*
 * Runs the card evolution screen, with one base slot and a row of material slots. A card dropped
 * on a slot goes to OnReceive, which clears the slots, blocks touch and asks EvolCardScene for the
 * material list and base image; OnCompleteDownloadMaterial then fills the slots and releases
 * touch. Submitting checks level, materials and money, shows a refusal or a confirm dialog, and on
 * confirmation requests evolution, releasing touch when the animation starts and emptying the
 * slots when it completes. Refresh keeps the cover, submit button, inventory and money labels in
 * step with the base slot.
 */
using UnityEngine;

public class EvolCardWindow : EditCardWindowBase
{
	private enum RefuseReason
	{
		NO_CARD,
		NO_MONEY,
		NOT_MAX_LEVEL,
	}

	[SerializeField]
	EvolCardCell m_baseCell;

	[SerializeField]
	EvolMaterialCell[] m_materialCells;

	[SerializeField] EffectableLabel m_labelMoney;

	[SerializeField] EffectableLabel m_labelMoneyRequire;

	[SerializeField]
	MaterialFieldCover m_materialFieldCover;

	System.Action m_onBack;

	public void Initialize(System.Action onBack)
	{
		m_onBack = onBack;
		SetupCommonUI();
		// Every cell is registered with this window and emptied before the first Refresh.
		m_baseCell.Entry(this);
		m_baseCell.InitializeAsEmpty();
		foreach (EvolMaterialCell cell in m_materialCells)
		{
			cell.Entry(this);
			cell.InitializeAsEmpty();
		}
		Refresh();

		// チュートリアル進行：進化画面到達
		EditCardTutorialManager.GetInstance().TryTalkAboutEvol(() => { });
	}

	/// <summary>
	/// Always accepts the card: it clears old materials and deselects the previous base before
	/// marking the new card selected.
	/// </summary>
	public bool OnReceive(EditCardInfo info)
	{
		ClearMaterials();
		if (!m_baseCell.IsEmpty) m_baseCell.CurrentInfo.IsSelected = false;
		BlockTouch(true);
		info.IsSelected = true;
		EvolCardScene.GetInstance().RequestMaterialCardInfoAndBaseMiddleImage(info, OnCompleteDownloadMaterial);
		EditCardManager.GetInstance().PlaySound(EditCardManager.SE.CARD_SET);
		return true;
	}

	void OnCompleteDownloadMaterial(EditCardInfo baseInfo, MaterialCardInfo[] materialInfos)
	{
		// The base slot is emptied before it takes the downloaded card.
		if (!m_baseCell.IsEmpty) m_baseCell.InitializeAsEmpty();
		m_baseCell.Initialize(baseInfo);
		for (int i = 0; i < m_materialCells.Length; i++)
		{
			// If there are fewer materials than cells, the extra cells stay empty; materials
			// beyond the cell count are not shown.
			if (i >= materialInfos.Length) continue;
			m_materialCells[i].Initialize(materialInfos[i]);
		}
		Refresh();

		// Touch is released only here, pairing with the block in OnReceive.
		BlockTouch(false);
	}

	public void OnRemove(EvolCardCell cell)
	{
		cell.CurrentInfo.IsSelected = false;
		cell.InitializeAsEmpty();
		ClearMaterials();
		Refresh();
		EditCardManager.GetInstance().PlaySound(EditCardManager.SE.CARD_REMOVE);
	}

    /// <summary>
    /// Checks run in a fixed order of level, then materials, then money, so only the first failing
    /// reason is shown; an empty base does nothing.
    /// </summary>
    protected override void OnSubmit()
    {
        if (this.m_baseCell.IsEmpty)
        {
            return;
        }
        if (this.m_baseCell.CurrentInfo.nowLv != this.m_baseCell.CurrentInfo.maxLv)
        {
            this.RefuseDialog(RefuseReason.NOT_MAX_LEVEL, new System.Action(this.OnRefuseEvol));
        }
        else if (!EvolCardScene.GetInstance().HasAllMaterial(this.m_baseCell.CurrentInfo))
        {
            this.RefuseDialog(RefuseReason.NO_CARD, new System.Action(this.OnRefuseEvol));
        }
        else if (!EvolCardScene.GetInstance().IsPayableEvolMoneyCost(this.m_baseCell.CurrentInfo))
        {
            this.RefuseDialog(RefuseReason.NO_MONEY, new System.Action(this.OnRefuseEvol));
        }
        else
        {
            this.ConfirmDialog(delegate (int r)
            {
                // Only a result of 1 starts evolution; touch stays blocked until the animation
                // begins, and the slots clear only when it completes.
                if (r == 1)
                {
                    this.BlockTouch(true);
                    EvolCardScene.GetInstance().RequestEvol(this.m_baseCell.CurrentInfo, new System.Action(this.OnStartAnimationEvol), new System.Action(this.OnCompleteEvol));
                }
            });
        }
    }

	void OnRefuseEvol()
	{
	}

	void OnStartAnimationEvol()
	{
		BlockTouch(false);
	}

	void OnCompleteEvol()
	{
		ClearMaterials();
		m_baseCell.InitializeAsEmpty();
		Refresh();
	}

	/// <summary>
	/// Owned cards behind material slots get their selection cleared and may be marked favorite
	/// again.
	/// </summary>
	void ClearMaterials()
	{
		foreach (EvolMaterialCell cell in m_materialCells)
		{
			if (cell.IsEmpty) continue;
			if (cell.MaterialInfo.RealCardInfo != null)
			{
				cell.MaterialInfo.RealCardInfo.IsSelected = false;
				cell.MaterialInfo.RealCardInfo.IsSettableFavorite = true;
			}
			cell.InitializeAsEmpty();
		}
	}

	protected override void OnBack()
	{
		m_onBack();
	}

	private bool IsNowTutorial()
	{
		return true;
	}

	public void Refresh()
	{
		// The cover hides the material area while no base card is set.
		m_materialFieldCover.gameObject.SetActive(m_baseCell.IsEmpty);
		m_materialFieldCover.ShowGuides(!IsNowTutorial());

		RefreshSubmitBtn(EditCardCommonUI.SubmitType.EVOL, IsEvolable());
		m_inventory.Refresh();

		m_labelMoney.SetText(GetMoneyText(), EffectableLabel.Effect.NONE);
		// The required-cost label switches to ALERT when the player cannot pay.
		m_labelMoneyRequire.SetText(GetMoneyRequireText(), EvolCardScene.GetInstance().IsPayableEvolMoneyCost(m_baseCell.CurrentInfo) ? EffectableLabel.Effect.NONE : EffectableLabel.Effect.ALERT);
	}

	public bool IsEvolable()
	{
		return !m_baseCell.IsEmpty
			&& m_baseCell.CurrentInfo.nowLv == m_baseCell.CurrentInfo.maxLv
			&& EvolCardScene.GetInstance().HasAllMaterial(m_baseCell.CurrentInfo)
			&& EvolCardScene.GetInstance().IsPayableEvolMoneyCost(m_baseCell.CurrentInfo);
	}

	public bool IsBaseCard(EditCardInfo cardInfo)
	{
		// Compares by id against the card in the base slot.
		return m_baseCell.CurrentInfo.id == cardInfo.id;
	}

    private void ConfirmDialog(System.Action<int> onCloseComplete)
    {
        string title = GameString.GetString("CARD_EVOL_DIALOG_TITLE");
        string body = GameString.GetString("CARD_EVOL_DIALOG_BODY");
        Object.Instantiate(Resources.Load("Prefabs/System/Dialog"));
        DialogManager.GetInstance().SetDialogInfo(DialogManager.TYPE_YESNO, title, body);
        DialogManager.GetInstance().SetAutoDestroy(true);
        DialogManager.GetInstance().SetOnCloseCompleteDelegate(onCloseComplete);
    }

    private void RefuseDialog(RefuseReason reason, System.Action onOK)
    {
        Debug.Log(reason);
        string body = string.Empty;
        if (reason == RefuseReason.NO_CARD)
        {
            body = GameString.GetString("CARD_EVOL_DIALOG_WARNING_NOCARD");
        }
        else if (reason == RefuseReason.NO_MONEY)
        {
            body = GameString.GetString("CARD_EVOL_DIALOG_WARNING_NOMONEY");
        }
        else if (reason == RefuseReason.NOT_MAX_LEVEL)
        {
            body = GameString.GetString("CARD_EVOL_DIALOG_WARNING_MAXLV");
        }
        string title = GameString.GetString("CARD_EVOL_DIALOG_TITLE");
        Object.Instantiate(Resources.Load("Prefabs/System/Dialog"));
        DialogManager.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, title, body);
        DialogManager.GetInstance().SetAutoDestroy(true);
        DialogManager.GetInstance().SetOnCloseCompleteDelegate(delegate (int r)
        {
            onOK();
        });
    }

	string GetMoneyText()
	{
		// The "#,0" format groups thousands, so 1234567 shows as "1,234,567" with the current
		// culture's separator.
		return PlayersStatus.GetInstance().Money.ToString("#,0");
	}

	string GetMoneyRequireText()
	{
		return string.Format("{0}{1}", GameString.GetString("CARD_VALUE_TOTAL"), GetEvolCost().ToString("#,0"));
	}

	int GetEvolCost()
	{
		// An empty base costs 0.
		if (m_baseCell.IsEmpty) return 0;
		return m_baseCell.CurrentInfo.evolMoney;
	}
}
