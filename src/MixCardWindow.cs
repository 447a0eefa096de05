/*
 * Runs the card-mixing screen. The first cell in m_cells holds the base card and the other cells
 * hold material cards. Cards dropped from the inventory go through OnReceive, which checks the
 * level and awakening rules. It fills the base cell after an asynchronous middle-image request, or
 * fills the next empty material cell right away. After each change, Refresh recomputes the submit
 * button and the experience, cost, money and awakening labels. Submitting sends the filled cells
 * to the scene's mix request, and OnCompleteMix clears the materials and reloads the base card if
 * it can still be mixed.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public class MixCardWindow : EditCardWindowBase
{
	/// <summary>
	/// Index 0 is the base cell, shown large, and the rest are material cells. FindEmpty fills
	/// cells in list order, so the base is always filled before any material.
	/// </summary>
	[SerializeField]
	private List<MixCardCell> m_cells;

	[SerializeField]
	private EffectableLabel m_labelMoney;

	[SerializeField]
	private EffectableLabel m_labelMoneyRequire;

	[SerializeField]
	private EffectableLabel m_labelExp;

	[SerializeField]
	private EffectableLabel m_labelAwakePercentage;

	[SerializeField]
	private MaterialFieldCover m_materialFieldCover;

	/// <summary>
	/// Set by Initialize and invoked by OnBack, so Initialize must run before the back button is
	/// usable.
	/// </summary>
	System.Action m_onBack;

	/// <summary>
	/// Always the first cell, so m_cells must not be empty.
	/// </summary>
	MixCardCell LeaderCell
	{
		get { return m_cells[0]; }
	}

	//ベースカードをセットするステップかどうか
	public bool IsSelectBaseStep()
	{
		return LeaderCell.IsEmpty;
	}

	/// <summary>
	/// Gives each cell its window, size and index, then empties it before the first Refresh. The
	/// sort button is hooked to StopTranslation so that sorting does not run against icons still in
	/// flight.
	/// </summary>
	public void Initialize(System.Action onBack)
	{
		m_onBack = onBack;

		SetupCommonUI();

		int index = 0;
		foreach (MixCardCell cell in m_cells)
		{
			if (cell == LeaderCell)
			{
				cell.Entry(this, MixCardCell.Size.LARGE, index);
			}
			else
			{
				cell.Entry(this, MixCardCell.Size.SMALL, index);
			}

			cell.InitializeAsEmpty();
			++index;
		}

		m_inventory.SetOnPushSortButton(StopTranslation);

		Refresh();

		// チュートリアル
		if(PlayersStatus.GetInstance().IsSimpleCardTutorial){
			EL_Singleton<EditCardTutorialManager>.GetInstance().TrySimpleMixTutorialDialog();
		}else{
			EL_Singleton<EditCardTutorialManager>.GetInstance().TalkMixSelectBase(PointInventoryToBase);
		}
	}

	public void OnDrag(MixCardCell cell)
	{
		StopTranslation();
	}

	/// <summary>
	/// Returns true when the card is accepted. For the base cell, true is returned before the cell
	/// is filled, because filling waits on the middle-image callback.
	/// </summary>
	public bool OnReceive(MixCardCell cell, EditCardInfo info)
	{
		StopTranslation();

		// A card at max level can be a base only while it has awake skills left to gain. For
		// example, with 3 awake skills and awakeSkillLevel 3 it is rejected, and with level 2 it
		// passes.
		if (LeaderCell.IsEmpty)
		{
			if (info.nowLv == info.maxLv)
			{
				//Max LV カードの場合で
				if (info.awakeSkills == null || info.awakeSkills.Length <= 0)
				{
					//覚醒スキルが設定されていない場合
					MaxLevelWarningDialog();
					return false;
				}
				if (info.awakeSkills != null && info.awakeSkillLevel >= info.awakeSkills.Length)
				{
					//Max LV かつ 覚醒最大Ver.のベースカードを選択しようとした場合
					MaxLevelAndAwakeSkillWarningDialog();
					return false;
				}
			}
		}

		// Because cells are searched in order, the base cell is picked whenever it is empty.
		MixCardCell emptyCell = FindEmpty();
		if (emptyCell == null)
		{
			Debug.LogWarning("full");
			return false;
		}

		// Touch stays blocked until OnCompleteLeaderMiddleImage fills the cell and unblocks it, so
		// no second card can claim the base in the meantime.
		if (emptyCell == LeaderCell)
		{
			info.IsSelected = true;
			BlockTouch(true);
			EL_Singleton<MixCardScene>.GetInstance().RequestLeaderMiddleImage(info, OnCompleteLeaderMiddleImage);
		}
		else
		{
			// A base already at max level can only gain awakening. A material that adds 0 percent
			// is refused: a different cardID with awakeProb 0 gives 0.
			if (LeaderCell.CurrentInfo.nowLv >= LeaderCell.CurrentInfo.maxLv)
			{
				int percentage = GetCardPercentage(LeaderCell.CurrentInfo, info);
				if (percentage <= 0)
				{
					//最大レベルのカードを選択し、合成素材に覚醒カードが設定していない場合
					NotAwakeCardWarningDialog();
					return false;
				}
			}

			if (IsAwakeCard(info))
			{
				EditCardInfo leader = LeaderCell.CurrentInfo;
				if(leader.awakeSkills != null && leader.awakeSkillLevel >= leader.awakeSkills.Length){
					//ベースカードが覚醒最大Ver.の場合
					MaxAwakeLevelWarningDialog();
					return false;
				}
				// The check uses the total before this card is added, so the last accepted card
				// can push the raw sum past the cap. For example, a cap of 100 with a 60 already
				// set still accepts another 60, giving 120, and GetAwakePercentage clamps the
				// shown value to 100. A third card is then refused.
				if (GetAwakePercentage() >= GetAwakeMaxPercentage())
				{
					//これ以上覚醒素材カードを設定できない
					LimitAwakeLevelWarningDialog();
					return false;
				}
			}

			// Cleared while the card sits in a slot; OnRemove sets it back to true.
			info.IsSelected = true;
			info.IsSettableFavorite = false;
			emptyCell.Initialize(info);
			Refresh();
			EL_Singleton<EditCardManager>.GetInstance().PlaySound(EditCardManager.SE.CARD_SET);
			m_inventory.DestroySwipeMessage();
			// チュートリアル
			EL_Singleton<EditCardTutorialManager>.GetInstance().TalkMixExecute(TutorialPointSubmitButton);
		}
		return true; 
	}

	/// <summary>
	/// Completes the deferred base fill started in OnReceive or OnCompleteMix, then releases the
	/// touch block.
	/// </summary>
	void OnCompleteLeaderMiddleImage(EditCardInfo info)
	{
		LeaderCell.Initialize(info);
		Refresh();
		BlockTouch(false);

		EL_Singleton<EditCardManager>.GetInstance().PlaySound(EditCardManager.SE.CARD_SET);

		m_inventory.DestroySwipeMessage();

		// チュートリアル
		EL_Singleton<EditCardTutorialManager>.GetInstance().TalkMixSelectMaterial(PointInventoryToMaterial);
	}

	/// <summary>
	/// Needs a base card, at least one material and a cost the scene says the player can pay.
	/// </summary>
	public bool IsMixable()
	{
		if (!LeaderCell.IsEmpty &&
			m_cells.Skip(1).Where(c => !c.IsEmpty).Count() > 0 &&
			EL_Singleton<MixCardScene>.GetInstance().IsPayableCostMoney(CalcCost()))
		{
			return true;
		}

		return false;
	}

	// Max Level のカードが合成カードとして選択できるか
	bool IsMixableLeaderCard(EditCardInfo info)
	{
		if (info.nowLv == info.maxLv)
		{
			//Max LV カードの場合で
			if (info.awakeSkills == null || info.awakeSkills.Length <= 0)
			{
				//覚醒スキルが設定されていない場合
				return false;
			}
			if (info.awakeSkills != null && info.awakeSkillLevel >= info.awakeSkills.Length)
			{
				//Max LV かつ 覚醒最大Ver.のベースカードを選択しようとした場合
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// With no base the cost is 0. Otherwise the scene prices the base against the number of filled
	/// material cells.
	/// </summary>
	int CalcCost()
	{
		if (LeaderCell.IsEmpty)
		{
			return 0;
		}

		return EL_Singleton<MixCardScene>.GetInstance().CalcTotalCost(
			LeaderCell.CurrentInfo,
			m_cells.Skip(1).Where(c => !c.IsEmpty).Count()
			);
	}

	/// <summary>
	/// Sums each material's contribution against the base and clamps the total to
	/// GetAwakeMaxPercentage. It returns 0 when there is no base or the base has no awake skill
	/// array.
	/// </summary>
	int GetAwakePercentage()
	{
		if(LeaderCell == null || LeaderCell.IsEmpty || LeaderCell.CurrentInfo.awakeSkills == null){
			return 0;
		}

		int percentage = 0;
		foreach (MixCardCell cell in m_cells.Skip(1))
		{
			// 後の処理でcell.CurrentInfoにアクセスするのでnullチェックを追加
			if (cell != null && !cell.IsEmpty)
			{
				percentage += GetCardPercentage(LeaderCell.CurrentInfo, cell.CurrentInfo);
			}
		}
		int awakeMaxPercentage = GetAwakeMaxPercentage();
		if (percentage >= awakeMaxPercentage)
		{
			percentage = awakeMaxPercentage;
		}
		return percentage;
	}

	/// <summary>
	/// Each remaining awake level is worth 100. For example, 3 skills at awakeSkillLevel 1 give
	/// 200. Callers must make sure a base with a non-null awakeSkills exists.
	/// </summary>
	int GetAwakeMaxPercentage()
	{
		return (LeaderCell.CurrentInfo.awakeSkills.Length - LeaderCell.CurrentInfo.awakeSkillLevel) * 100;
	}

	/// <summary>
	/// A copy of the same cardID is worth its own awake level plus one, times 100: a copy at level
	/// 1 gives 200. Any other card is worth its awakeProb.
	/// </summary>
	int GetCardPercentage(EditCardInfo baseCardInfo, EditCardInfo subCardInfo)
	{
		if (baseCardInfo.cardID == subCardInfo.cardID)
		{
			return (subCardInfo.awakeSkillLevel + 1) * 100;
		}
		return subCardInfo.awakeProb;
	}

	/// <summary>
	/// False while there is no base, or when the base has no awake skills. Otherwise a card counts
	/// when it shares the base's cardID or has a positive awakeProb.
	/// </summary>
	public bool IsAwakeCard(EditCardInfo info)
	{
		if (LeaderCell.IsEmpty || !HasCardAwakeSkills(LeaderCell.CurrentInfo))
		{
			return false;
		}

		if (LeaderCell.CurrentInfo.cardID == info.cardID)
		{
			return true;
		}

		if (info.awakeProb > 0)
		{
			return true;
		}
		return false;
	}

	bool HasCardAwakeSkills(EditCardInfo info)
	{
		return (info.awakeSkills != null && info.awakeSkills.Length > 0);
	}

	/// <summary>
	/// Returns null when every cell is filled, and OnReceive then refuses the card.
	/// </summary>
	MixCardCell FindEmpty()
	{
		foreach (MixCardCell cell in m_cells)
		{
			if (cell.IsEmpty)
			{
				return cell;
			}
		}

		return null;
	}

	bool IsNowTutorial(){
		return true;
	}

	public void Refresh()
	{
		// The cover hides the material area until a base card is chosen.
		m_materialFieldCover.gameObject.SetActive(LeaderCell.IsEmpty);
		m_materialFieldCover.ShowGuides(!IsNowTutorial());
		RefreshSubmitBtn(EditCardCommonUI.SubmitType.MIX, IsMixable());
		m_inventory.Refresh();
		EffectableLabel.Effect noneEffect = EffectableLabel.Effect.NONE;
		m_labelExp.SetText(GetExpText(), noneEffect);
		m_labelMoney.SetText(GetUserMoneyText(), noneEffect);
		m_labelMoneyRequire.SetText(GetUserMoneyRequiredText(), noneEffect);
		m_labelAwakePercentage.SetText(GetAwakwPercentageText(), EffectableLabel.Effect.NONE);
	}

	/// <summary>
	/// The card's flags are reset before the cell is emptied, because the animations below clear
	/// CurrentInfo.
	/// </summary>
	public void OnRemove(MixCardCell cell)
	{
		StopTranslation();

		cell.CurrentInfo.IsSelected = false;
		cell.CurrentInfo.IsSettableFavorite = true;

		if (cell == LeaderCell)
		{
			RemoveTargetAnimation(cell);
		}
		else
		{
			// Removing a material also shifts the later materials left, so filled material cells
			// stay packed at the front where FindEmpty expects them.
			DoLeftJustifyAnimation(cell);
		}

		Refresh();

		EL_Singleton<EditCardManager>.GetInstance().PlaySound(EditCardManager.SE.CARD_REMOVE);
	}

	/// <summary>
	/// When the card's inventory cell is found, that cell is re-initialized and the slot icon
	/// slides toward it. The slot is emptied in either case.
	/// </summary>
	void RemoveTargetAnimation(MixCardCell removeCell)
	{
		InventoryCardCell search = m_inventory.SearchCell(removeCell.CurrentInfo);
		if (search != null)
		{
			search.Initialize(removeCell.CurrentInfo, false);
			removeCell.IconTranslate(search.transform, delegate() { }, -200f);
		}
		removeCell.InitializeAsEmpty();
	}

	/// <summary>
	/// Each cell from the removed index takes its right neighbour's info, and the neighbour's icon
	/// slides into it and refreshes it on arrival; the last cell is then emptied. For example, with
	/// cells [B, M1, M2, M3], removing M1 gives [B, M2, M3, empty].
	/// </summary>
	void DoLeftJustifyAnimation(MixCardCell removeCell)
	{
		RemoveTargetAnimation(removeCell);
		int index = m_cells.IndexOf(removeCell);
		// Nothing needs to shift when the removed cell is last or the next cell is already empty.
		if (index >= m_cells.Count - 1)
		{
			//最後尾
			return;
		}
		if (m_cells[index + 1].IsEmpty)
		{
			//次も空
			return;
		}
		for (int i = index; i + 1 < m_cells.Count; ++i)
		{
			MixCardCell left = m_cells[i];
			MixCardCell right = m_cells[i + 1];
			left.SetReceivableIconTrans(right.CurrentInfo);
			if(!right.IsEmpty){
				right.IconTranslate(left.transform, delegate()
				{
					left.Refresh();
				}, -80f);
			}
		}
		m_cells.Last().InitializeAsEmpty();
	}

	protected override void OnSubmit()
	{
		StopTranslation();

		if (!IsMixable())
		{
			return;
		}

		BlockTouch(true);

		// The base comes first because it sits at index 0 and IsMixable requires it.
		// getIsMixSozaiRareOver relies on this order by skipping the first entry.
		EditCardInfo[] infos = m_cells.Where(c => !c.IsEmpty).Select(c => c.CurrentInfo).ToArray();

		if (getIsMixSozaiRareOver(infos))
		{
			string title = GameString.GetString("CARD_MIX_DIALOG_TITLE");
			string text = GameString.GetString("CARD_MIX_DIALOG_WARNING_RARE");
			Object obj = (GameObject)Resources.Load("Prefabs/System/Dialog");
			Object.Instantiate(obj);
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_YESNO, title, text);
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(delegate(int result)
			{
				// Only a result of 1 goes ahead with the mix; any other result just releases the
				// touch block.
				if (result != 1)
				{
					BlockTouch(false);
				}
				else
				{
					EL_Singleton<MixCardScene>.GetInstance().RequestMixData(infos, OnCompleteMix);
				}
			});
		}
		else
		{
			EL_Singleton<MixCardScene>.GetInstance().RequestMixData(infos, OnCompleteMix);
		}
	}

	private bool getIsMixSozaiRareOver(EditCardInfo[] infos)
	{
		// Only materials are checked; a material of rarity 3 or more triggers the confirmation
		// dialog.
		foreach (EditCardInfo info in infos.Skip(1))
		{
			if (info.rarity >= 3) return true;
		}
		return false;
	}

	void OnCompleteMix()
	{
		// Looks up the base again by id, because the mix changed its level and awakening.
		EditCardInfo search = EL_Singleton<EditCardManager>.GetInstance().SearchCardInfo(m_cells[0].CurrentInfo.id);
		if (!IsMixableLeaderCard(search))
		{
			m_cells[0].InitializeAsEmpty();
		}

		foreach (MixCardCell cell in m_cells.Skip(1))
		{
			cell.InitializeAsEmpty();
		}

		Refresh();

		BlockTouch(false);

		// チュートリアル
		EL_Singleton<EditCardTutorialManager>.GetInstance().TalkMixDone(TutorialPointBackButton);

		// When the upgraded base is still eligible, it is loaded back into the base cell through
		// the same blocked middle-image path used for a fresh selection.
		if (IsMixableLeaderCard(search))
		{
			search.IsSelected = true;
			BlockTouch(true);
			EL_Singleton<MixCardScene>.GetInstance().RequestLeaderMiddleImage(search, OnCompleteLeaderMiddleImage);
		}
	}

	protected override void OnBack()
	{
		StopTranslation();
		m_onBack();
	}

	/// <summary>
	/// Called at the start of each user action, so icon slides finish before cell contents change.
	/// </summary>
	void StopTranslation()
	{
		foreach (MixCardCell cell in m_cells)
		{
			cell.StopTranslation();
		}
	}

	string GetExpText()
	{
		EditCardInfo[] materials = m_cells.Skip(1).Where(c => !c.IsEmpty).Select(c => c.CurrentInfo).ToArray();
		// Experience comes from the scene based on the base and the filled materials, and is
		// formatted with thousands separators.
		return string.Format("{0}{1}", GameString.GetString("CARD_GET_EXP"), EL_Singleton<MixCardScene>.GetInstance().CalcExp(LeaderCell.CurrentInfo, materials).ToString("#,0"));
	}

	string GetUserMoneyText()
	{
		return EL_Singleton<PlayersStatus>.GetInstance().Money.ToString("#,0");
	}

	string GetUserMoneyRequiredText()
	{
		return string.Format("{0}{1}", GameString.GetString("CARD_VALUE_TOTAL"), CalcCost().ToString("#,0"));
	}

	string GetAwakwPercentageText()
	{
		// The localized string supplies the placement, and "N0" gives a whole number with group
		// separators.
		return string.Format(GameString.GetString("CARD_AWAKE_PERCENTAGE"), GetAwakePercentage().ToString("N0"));
	}

	bool HasEnoughMoney()
	{
		return CalcCost() <= EL_Singleton<PlayersStatus>.GetInstance().Money;
	}

	// チュートリアル用
	void PointInventoryToBase(){
		EditCardInfo baseInfo = EL_Singleton<EditCardManager>.GetInstance().FindMixTutorialBaseInfo();
		var invCellObj = m_inventory.SearchCell(baseInfo).gameObject;
		var compCellObj  = LeaderCell.gameObject;
		EL_Singleton<EditCardTutorialManager>.GetInstance()
		.FingerPointToPoint(invCellObj.transform,new Vector3(0,0,-20),compCellObj.transform,new Vector3(0,0,-20));
		m_inventory.CreateSwipeMessage();
	}
	void PointInventoryToMaterial(){
		// Locks the base cell so the tutorial card cannot be dragged away, then points at the
		// first material cell.
		LeaderCell.LockDrag(true);
		EditCardInfo baseInfo = EL_Singleton<EditCardManager>.GetInstance().FindMixTutorialMaterialInfo();
		var invCellObj = m_inventory.SearchCell(baseInfo).transform;
		var compCellObj  = m_cells[1].transform;
		EL_Singleton<EditCardTutorialManager>.GetInstance()
		.FingerPointToPoint(invCellObj.transform,new Vector3(0,0,-20),compCellObj.transform,new Vector3(0,0,-20));
		m_inventory.CreateSwipeMessage();
	}
	void TutorialPointSubmitButton(){
		// Locks the material cell and the inventory, leaving only the submit button to press.
		m_cells[1].LockDrag(true);
		m_inventory.LockDragCards(true);
		EL_Singleton<EditCardTutorialManager>.GetInstance()
		.FingerPoint(m_commonUI.SubmitButton.transform,new Vector3(0,0,-30));
	}
	void TutorialPointBackButton(){
		// Unlocks every drag that the earlier tutorial steps locked, then points at the back
		// button.
		LeaderCell.LockDrag(false);
		m_cells[1].LockDrag(false);
		m_inventory.LockDragCards(false);
		EL_Singleton<EditCardTutorialManager>.GetInstance()
		.FingerPoint(m_commonUI.BackButton.transform,new Vector3(0,0,-30));
	}

	/// <summary>
	/// Each warning dialog loads the dialog prefab with an OK button and blocks touch until the
	/// dialog finishes closing.
	/// </summary>
	void MaxLevelWarningDialog()
	{
		string title = GameString.GetString("CARD_MIX_DIALOG_TITLE");
		string text = GameString.GetString("CARD_MIX_DIALOG_WARNING_MAXLV");
		Object obj = (GameObject)Resources.Load("Prefabs/System/Dialog");
		Object.Instantiate(obj);
		EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, title, text);
		EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
		BlockTouch(true);
		EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(delegate(int result)
		{
			BlockTouch(false);
		});
	}

	void MaxLevelAndAwakeSkillWarningDialog()
	{
		string title = GameString.GetString("CARD_MIX_DIALOG_TITLE");
		string text = GameString.GetString("CARD_MIX_DIALOG_WARNING_MAXLV_MAXAWAKE");
		Object obj = (GameObject)Resources.Load("Prefabs/System/Dialog");
		Object.Instantiate(obj);
		EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, title, text);
		EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
		BlockTouch(true);
		EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(delegate(int result)
		{
			BlockTouch(false);
		});
	}

	void NotAwakeCardWarningDialog()
	{
		string title = GameString.GetString("CARD_MIX_DIALOG_TITLE");
		string text = GameString.GetString("CARD_MIX_DIALOG_WARNING_NOT_AWAKE_CARD");
		Object obj = (GameObject)Resources.Load("Prefabs/System/Dialog");
		Object.Instantiate(obj);
		EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, title, text);
		EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
		BlockTouch(true);
		EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(delegate(int result)
		{
			BlockTouch(false);
		});
	}

	void MaxAwakeLevelWarningDialog()
	{
		string title = GameString.GetString("CARD_MIX_DIALOG_TITLE");
		string text = GameString.GetString("CARD_MIX_DIALOG_WARNING_NOT_SET_AWAKE_CARD_BASE_AWAKE_LEVEL_MAX");
		Object obj = (GameObject)Resources.Load("Prefabs/System/Dialog");
		Object.Instantiate(obj);
		EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, title, text);
		EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
		BlockTouch(true);
		EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(delegate(int result)
		{
			BlockTouch(false);
		});
	}

	void LimitAwakeLevelWarningDialog()
	{
		string title = GameString.GetString("CARD_MIX_DIALOG_TITLE");
		string text = GameString.GetString("CARD_MIX_DIALOG_WARNING_NOT_SET_AWAKE_CARD_LIMIT_AWAKE_LEVEL");
		Object obj = (GameObject)Resources.Load("Prefabs/System/Dialog");
		Object.Instantiate(obj);
		EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, title, text);
		EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
		BlockTouch(true);
		EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(delegate(int result)
		{
			BlockTouch(false);
		});
	}

	public bool IsBaseCard(EditCardInfo cardInfo){
		// Matches by id, whereas the awakening rules compare cardID.
		return LeaderCell.CurrentInfo.id == cardInfo.id;
	}

	public bool IsMaterialCard(EditCardInfo cardInfo){
		// Starts at 1 so the base cell is never counted, and skips cells with no info.
		for(int i=1;i<m_cells.Count;i++){
			var cell = m_cells[i];
			if(cell.CurrentInfo != null && cell.CurrentInfo.id == cardInfo.id){
				return true;
			}
		}
		return false;
	}
}
