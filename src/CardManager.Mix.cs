/*
 * Manages the mix (power-up) selection. A base card sits in MixSet[0] and up to eight material
 * cards are packed into MixSet[1..8]. The same choice is mirrored by card ids in MixSetCardID and
 * by each card's mixParam, which is 1 for the base and slot+1 for a material. DropBoxMixCardSet
 * and CardMixCardRemoves change those arrays; MixParamSet then snapshots the base's stats and the
 * summed material exp, and DropBoxMixInit rebuilds the drop-box objects from the arrays.
 * CardMixStart checks cost, level and materials before GoCompo sends the request, and the file
 * also holds an evolution readiness check, sell selection helpers and an evolution image callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class CardManager : EL_Singleton<CardManager>
{
	/// <summary>
	/// Counts the filled evolution material slots 1..8; slot 0 holds the base and is not counted.
	/// </summary>
	public int GetEvolSubCount()
	{
		int result = 0;
		for (int i = 1; i < 9; i++)
		{
			if (EvolSet[i] != 0)
			{
				result++;
			}
		}
		return result;
	}

	/// <summary>
	/// Returns 0 when evolution can go ahead, otherwise the code of the first failing check in this
	/// order: 1 no base, 2 no next evolution ID, 3 no materials, 4 material count differs from
	/// GetEvolSubCount_Full, 5 total cost above UserMoney, 6 base below max level. Codes 7 and 8
	/// come from the slot scan below.
	/// </summary>
	private int IsGoEvol()
	{
		int result = 0;
		Debug.Log("IsGoEvol()================================>>");
		if (EvolSet[0] != 0)
		{
			if (getCardsEvolNextID(EvolSet[0]) > 0)
			{
				if (GetEvolSubCount() != 0)
				{
					if (GetEvolSubCount() == GetEvolSubCount_Full())
					{
						if (getTotalEvolCost() <= UserMoney)
						{
							if (m_cardInfoList[EvolSet[0]].nowLv >= m_cardInfoList[EvolSet[0]].maxLv)
							{
								// Scans every slot 1..8 without stopping, so a later slot's code
								// overwrites an earlier one. Within one slot, 8 (the material has
								// deck order 0 set) replaces 7 (the material is the base itself).
								for (int i = 1; i < 9; i++)
								{
									Debug.Log("EvolSet[" + i + "]" + EvolSet[i]);
									if (EvolSet[i] == EvolSet[0])
									{
										result = 7;
									}
									if (m_cardInfoList[EvolSet[i]].getDeckOrder(0) > 0)
									{
										result = 8;
									}
								}
							}
							else
							{
								result = 6;
							}
						}
						else
						{
							result = 5;
						}
					}
					else
					{
						result = 4;
					}
				}
				else
				{
					result = 3;
				}
			}
			else
			{
				result = 2;
			}
		}
		else
		{
			result = 1;
		}
		Debug.Log("IsGoEvol ret : " + result);
		return result;
	}

	public int getCountDump()
	{
		return subcount_dump;
	}

	/// <summary>
	/// The cost grows with the number of materials; for example, a mix_base_cost of 278 with 3
	/// materials gives 834.
	/// </summary>
	private int getTotalMixCost()
	{
		Debug.Log("---getTotalMixCost---");
		Debug.Log("base = " + mix_base_cost.ToString());
		Debug.Log("count = " + GetMixSubCount().ToString());
		Debug.Log("total = " + (mix_base_cost * GetMixSubCount()).ToString());
		Debug.Log("---------------------");
		return mix_base_cost * GetMixSubCount();
	}

	private int getTotalMixExp()
	{
		return mix_sozai_total_exp;
	}

	/// <summary>
	/// Call after any change to MixSet. It snapshots the base as it is before the mix and
	/// recomputes the material exp total and the material id list.
	/// </summary>
	private void MixParamSet()
	{
		int baseIndex = MixSet[0];
		MixBase_CardID = MixSetCardID[0];
		dump_mix_before_count = GetMixSubCount() + 1;
		beforeMixCardsMiddleName_dump[0] = m_cardInfoList[baseIndex].imageNameMiddle;
		for (int i = 0; i < 9; i++)
		{
			CardsRaceDump[i] = GetCardsRace(MixSet[i]);
			Debug.Log("i" + i + " |CardsRaceDump :" + CardsRaceDump[i]);
		}
		ArrayList beforeMixData = new ArrayList();
		// The order of these adds fixes the indices the getMixBefore* getters read: 0 HP, 1
		// attack, 2 level, 3 total exp, 4 exp in the current level, 5 exp to next level, 6 max
		// level.
		beforeMixData.Add(m_cardInfoList[baseIndex].nowHp);
		beforeMixData.Add(m_cardInfoList[baseIndex].attack);
		beforeMixData.Add(m_cardInfoList[baseIndex].nowLv);
		beforeMixData.Add(m_cardInfoList[baseIndex].totalExp);
		beforeMixData.Add(m_cardInfoList[baseIndex].nowExp);
		beforeMixData.Add(m_cardInfoList[baseIndex].nextExp);
		beforeMixData.Add(m_cardInfoList[baseIndex].maxLv);
		BeforeMixCardData = beforeMixData;
		float totalExp = 0f;
		mix_sozai_total_exp = 0;
		ArrayList cardIdList = new ArrayList();
		// Reads only slots 1..count, which relies on the materials being packed without gaps from
		// slot 1.
		for (int j = 1; j <= GetMixSubCount(); j++)
		{
			Debug.Log("mix-id:" + MixSetCardID[j]);
			beforeMixCardsMiddleName_dump[j] = m_cardInfoList[MixSet[j]].imageNameMiddle;
			cardIdList.Add(MixSetCardID[j]);
			// A material of the same type as the base adds its finalAttrCompoExp; any other
			// material adds its finalCompoExp.
			if (GetCardsTypes(MixSet[j]) == GetCardsTypes(MixSet[0]))
			{
				totalExp += m_cardInfoList[MixSet[j]].finalAttrCompoExp;
			}
            else
			{
				totalExp += m_cardInfoList[MixSet[j]].finalCompoExp;
			}
            Debug.Log("|");
            Debug.Log("|");
            Debug.Log("mixtotalExp : " + totalExp.ToString());
            Debug.Log("|");
			Debug.Log("|");
		}
		// The fractional sum is rounded up once, so 10.5 + 20.2 = 30.7 gives 31.
		mix_sozai_total_exp = Mathf.CeilToInt(totalExp);
		Debug.Log("CardsNextEXPs  : " + m_cardInfoList[MixSet[0]].nextExp.ToString());
		Debug.Log("CardsTotalEXPs : " + m_cardInfoList[MixSet[0]].totalExp.ToString());
		Debug.Log("CardsNowLvExp  : " + m_cardInfoList[MixSet[0]].nowExp.ToString());
		Debug.Log("NextLv." + (m_cardInfoList[MixSet[0]].nextExp - m_cardInfoList[MixSet[0]].nowExp - (m_cardInfoList[MixSet[0]].totalExp - m_cardInfoList[MixSet[0]].nowExp)).ToString());
		Debug.Log("Finish." + (mix_sozai_total_exp + m_cardInfoList[MixSet[0]].totalExp).ToString());
		Debug.Log("datacount:" + cardIdList.Count.ToString());
		MixSozaiList_CardID = cardIdList;
		subcount_dump = GetMixSubCount();
	}

	/// <summary>
	/// Clears the base slot and resets mixParam on every card marked as base (mixParam 1);
	/// materials keep their marks.
	/// </summary>
	public void MixBaseClear()
	{
		MixBase_CardID = 0;
		MixSet[0] = 0;
		MixSetCardID[0] = 0;
		for (int i = 1; i <= getCardsCount(); i++)
		{
			if (getCardsMixParam(i) == 1)
			{
				m_cardInfoList[i].mixParam = 0;
			}
		}
	}

	/// <summary>
	/// Resets mixParam on every card not marked as base, then empties slots 1..8, the material id
	/// list and the exp total. The base slot is left alone.
	/// </summary>
	public void MixSubClear()
	{
		for (int i = 1; i <= getCardsCount(); i++)
		{
			if (getCardsMixParam(i) != 1)
			{
				m_cardInfoList[i].mixParam = 0;
			}
		}
		for (int j = 1; j <= 8; j++)
		{
			MixSet[j] = 0;
			MixSetCardID[j] = 0;
		}
		if (MixSozaiList_CardID != null)
		{
			Debug.Log("MixSozaiList_CardID reset");
			MixSozaiList_CardID = null;
		}
		mix_sozai_total_exp = 0;
	}

	/// <summary>
	/// These two values match what DropBoxMixInit stores in MIX_MODE: 0 while no base is set, 1
	/// once a base is placed.
	/// </summary>
	public int MIX_MODE_STATUS_BASE()
	{
		return 0;
	}

	public int MIX_MODE_STATUS_SOZAI()
	{
		return 1;
	}

	public int getMIX_MODE()
	{
		return MIX_MODE;
	}

	/// <summary>
	/// Rebuilds the whole drop box from MixSet, so it must run after the arrays change. It destroys
	/// the previous container along with every card object in it.
	/// </summary>
	private void DropBoxMixInit()
	{
		UnityEngine.Object.Destroy(DropBoxContainerObj);
		DropBoxContainerMake();
		if (CardMixIsOK())
		{
			submitStatusOK();
		}
		else
		{
			submitStatusReset();
		}
		SortMixReSet();
		int nameNumber = 0;
		int nameOffset = 0;
		int column = 0;
		int row = 1;
		// Slot 0 gets a large frame at a fixed spot, and slots 1..8 sit on a 4-wide grid. column
		// starts at 0 and is bumped past the base, so slot 1 lands at column 1, row 1 (x -67, y
		// 110), and slot 5 wraps to column 1, row 2 (x -67, y 25).
		DropBoxcards_back = new GameObject[9];
		for (int i = 0; i < 9; i++)
		{
			if (i != 0)
			{
				DropBoxcards_back[i] = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Card/Cards_Card_N")) as GameObject;
				DropBoxcards_back[i].transform.parent = DropBoxContainerObj.transform;
				DropBoxcards_back[i].transform.localPosition = new Vector3(-152f + (float)column * 85f, 195f + (float)row * -85f, 200f);
				DropBoxcards_back[i].transform.localScale = new Vector3(1f, 1f, 1f);
				DropBoxcards_back[i].gameObject.name = "Cards_Card_N";
			}
            else
			{
				DropBoxcards_back[i] = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Card/Cards_Card_LN")) as GameObject;
				DropBoxcards_back[i].transform.parent = DropBoxContainerObj.transform;
				DropBoxcards_back[i].transform.localPosition = new Vector3(-176.5f, 90f, 200f);
				DropBoxcards_back[i].transform.localScale = new Vector3(1f, 1f, 1f);
				DropBoxcards_back[i].gameObject.name = "Cards_Card_LN";
				// Keeps the world position of the base frame in m_deckCardDropBoxPos.
				m_deckCardDropBoxPos = DropBoxcards_back[i].transform.position;
			}
			column++;
			// Wraps to column 1, not 0, because column 0 is taken by the large base frame.
			if (column == 5)
			{
				column = 1;
				row++;
			}
		}
		column = 0;
		row = 1;
		// Card objects are placed at z 100, against z 200 for the frames. Empty slots get no
		// object, so their DropBoxcards entries stay null.
		DropBoxcards = new GameObject[9];
		for (int j = 0; j < 9; j++)
		{
			nameNumber = 0;
			nameOffset = 0;
			if (j != 0)
			{
				if (MixSet[j] != 0)
				{
					DropBoxcards[j] = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Card/Cards_Card_sell")) as GameObject;
					DropBoxcards[j].transform.parent = DropBoxContainerObj.transform;
					// The object name encodes the slot kind: a material is named 20000 plus its
					// m_cardInfoList index, and the base is named 10000 plus its index.
					// MixParamPurge and CardMixCardRemoves decode these names.
					nameOffset = 20000;
					DropBoxcards[j].transform.localPosition = new Vector3(-152f + (float)column * 85f, 195f + (float)row * -85f, 100f);
					DropBoxcards[j].transform.localScale = new Vector3(1f, 1f, 1f);
					nameNumber = MixSet[j] + nameOffset;
					string name = nameNumber.ToString("D");
					DropBoxcards[j].gameObject.name = name;
				}
			}
            else if (MixSet[j] != 0)
			{
				// MIX_MODE is set here from whether a base is present, which decides whether the
				// next drop picks the base or adds a material.
				MIX_MODE = 1;
				DropBoxcards[j] = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Card/Cards_Card_L1")) as GameObject;
				DropBoxcards[j].transform.parent = DropBoxContainerObj.transform;
				nameOffset = 10000;
				DropBoxcards[j].transform.localPosition = new Vector3(-175.5f, 90f, 100f);
				DropBoxcards[j].transform.localScale = new Vector3(1f, 1f, 1f);
				nameNumber = MixSet[j] + nameOffset;
				string name2 = nameNumber.ToString("D");
				DropBoxcards[j].gameObject.name = name2;
			}
            else
			{
				// With no base set, a cover part is placed over the drop box.
				MIX_MODE = 0;
				dropbox_parts = new GameObject[1];
				dropbox_parts[0] = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Card/_Parts/Sozai_Cover")) as GameObject;
				dropbox_parts[0].transform.parent = DropBoxContainerObj.transform;
				dropbox_parts[0].transform.localPosition = new Vector3(0f, 80f, -100f);
			}
			column++;
			if (column == 5)
			{
				column = 1;
				row++;
			}
		}
		CreateDropBoxHeader(InType.DboxHeaderMix, DropBoxContainerObj);
		EL_Singleton<CardTutorial>.GetInstance().TutorialDialogInit();
	}

	/// <summary>
	/// The getMixBefore* getters read BeforeMixCardData in the index order set by MixParamSet.
	/// </summary>
	public int getMixBeforeHP()
	{
		return (int)BeforeMixCardData[0];
	}

	public int getMixBeforeATK()
	{
		return (int)BeforeMixCardData[1];
	}

	public int getMixBeforeLV()
	{
		return (int)BeforeMixCardData[2];
	}

	public int getMixBeforeEXP()
	{
		return (int)BeforeMixCardData[3];
	}

	public int getMixBeforeNowLvExp()
	{
		return (int)BeforeMixCardData[4];
	}

	public int getMixBeforeNextEXPs()
	{
		return (int)BeforeMixCardData[5];
	}

	/// <summary>
	/// The getMixAfter* getters read AfterMixCardData using the same index order; getMixMaxLVs
	/// reads index 6.
	/// </summary>
	public int getMixAfterHP()
	{
		return (int)AfterMixCardData[0];
	}

	public int getMixAfterATK()
	{
		return (int)AfterMixCardData[1];
	}

	public int getMixAfterLV()
	{
		return (int)AfterMixCardData[2];
	}

	public int getMixAfterEXP()
	{
		return (int)AfterMixCardData[3];
	}

	public int getMixAfterNowLvExp()
	{
		return (int)AfterMixCardData[4];
	}

	public int getMixAfterNextEXP()
	{
		return (int)AfterMixCardData[5];
	}

	public int getMixMaxLVs()
	{
		return (int)AfterMixCardData[6];
	}

	/// <summary>
	/// Logs each before/after pair, switches to the gacha BGM, places the mix movie under this
	/// object at its origin, disables the UI camera and starts the master fade-in.
	/// </summary>
	private void MixMovInit()
	{
		Debug.Log("MixParam HP : " + BeforeMixCardData[0] + " ===> " + AfterMixCardData[0] + "   ||||");
		Debug.Log("MixParam ATK: " + BeforeMixCardData[1] + " ===> " + AfterMixCardData[1] + "   ||||");
		Debug.Log("MixParam Lv : " + BeforeMixCardData[2] + " ===> " + AfterMixCardData[2] + "   ||||");
		Debug.Log("MixParam EXP: " + BeforeMixCardData[3] + " ===> " + AfterMixCardData[3] + "   ||||");
		Debug.Log("BeforeNowLvExp: " + BeforeMixCardData[4] + " | AfterNowLvExp:" + AfterMixCardData[4] + "   ||||");
		Debug.Log("BeforeNextEXPs: " + BeforeMixCardData[5] + " | AfterNextEXP:" + AfterMixCardData[5] + "   ||||");
		Debug.Log("MaxLvs: " + BeforeMixCardData[6] + " | MaxLvs:" + AfterMixCardData[6] + "   ||||");
		SoundManager instance = EL_Singleton<SoundManager>.GetInstance();
        instance.Play(global::SoundManager.BGM.Gacha);
		scene_obj = UnityEngine.Object.Instantiate( Resources.Load("Prefabs/Card/_Hoshi/Gousei_mov")) as GameObject;
		scene_obj.transform.parent = base.gameObject.transform;
		scene_obj.transform.localPosition = Vector3.zero;
		scene_obj.transform.localScale = Vector3.one;
		EL_Singleton<GameManager>.GetInstance().UICamera.enabled = false;
		FaderManager instance2 = EL_Singleton<FaderManager>.GetInstance();
        instance2.FadeIn_Master(null);
	}

	public bool CardMixIsOK()
	{
		// All of these must hold: the total cost is positive and affordable, money is positive, a
		// base is set in both id fields, and the base is below max level. The total cost is 0 when
		// there are no materials, so that case is rejected too.
		if (getTotalMixCost() <= UserMoney && getTotalMixCost() > 0 && UserMoney > 0 && MixBase_CardID != 0 && MixSetCardID[0] != 0 && m_cardInfoList[MixSet[0]].nowLv < m_cardInfoList[MixSet[0]].maxLv)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Returns the ratio of the card in MixSet[0], not of cnum. DropBoxMixCardSet stores the new
	/// base in MixSet[0] before calling this, so the two agree there.
	/// </summary>
	private float GetMixCostRarityRatio(int cnum)
	{
		return m_cardInfoList[MixSet[0]].compoCostRatio;
	}

	/// <summary>
	/// True when any material slot holds a card of rarity 3 or higher; CardMixStart then asks for
	/// confirmation.
	/// </summary>
	private bool getIsMixSozaiRareOver()
	{
		for (int i = 1; i < 9; i++)
		{
			if (m_cardInfoList[MixSet[i]].rarity >= 3)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Returns 0 only when in_id is in no material slot and its mixParam is 0. A card already
	/// marked as base or material adds 1 on each of the eight passes, so callers test only for
	/// zero.
	/// </summary>
	public int MixSubSetCheck(int in_id)
	{
		Debug.Log("|----MixSubSetCheck----|");
		Debug.Log("|--------------------|");
		int num = 0;
		for (int i = 1; i < 9; i++)
		{
			if (MixSet[i] == in_id)
			{
				num++;
			}
			if (getCardsMixParam(in_id) != 0)
			{
				num++;
			}
			Debug.Log("mset" + i + ":" + MixSet[i]);
		}
		return num;
	}

	/// <summary>
	/// in_name is the card's m_cardInfoList index as a decimal string. With a base present
	/// (MIX_MODE not 0), the card is appended as a material; otherwise it becomes the new base.
	/// </summary>
	public void DropBoxMixCardSet(Vector3 in_cardpos, string in_name)
	{
		Debug.Log("|----DropBoxMixCardSet-----|");
		Debug.Log("|--------------------------|");
		string s = in_name;
		int cardIndex = int.Parse(s);
		Debug.Log("c_num:" + cardIndex);
		int replacedIndex = 0;
		if (MIX_MODE != 0)
		{
			int mixSubCount = GetMixSubCount();
			// Materials are packed, so the next free slot is count + 1; when eight materials are
			// already set, nothing is added.
			int newSlot = mixSubCount + 1;
			if (mixSubCount < 8)
			{
				if (MixSubSetCheck(cardIndex) == 0)
				{
					replacedIndex = MixSet[newSlot];
					// A material's mixParam is its slot plus 1, so slot 1 gives 2 and the value 1
					// stays reserved for the base.
					m_cardInfoList[cardIndex].mixParam = newSlot + 1;
					MixSet[newSlot] = cardIndex;
					MixSetCardID[newSlot] = m_cardInfoList[cardIndex].id;
					m_cardInfoList[replacedIndex].mixParam = 0;
					MixParamSet();
					DropBoxMixInit();
					CardList_Init(false);
					CardManager_SEPlay(4);
					Debug.Log("CardTutorial.GetInstance().getCardTutorialMode()" + EL_Singleton<CardTutorial>.GetInstance().getCardTutorialMode());
					if (EL_Singleton<CardTutorial>.GetInstance().getCardTutorialMode() == 2003)
					{
						EL_Singleton<CardTutorial>.GetInstance().CardManagerTalkSubs(2003);
					}
				}
			}
		}
        else if (getCardsMixParam(cardIndex) < 2)
		{
			// A card at max level can't be a base; the warning dialog's close handler only
			// releases m_touchLock.
			if (getCardsLVs(cardIndex) >= getCardsMaxLVs(cardIndex))
			{
				string title = GameString.GetString("CARD_MIX_DIALOG_TITLE");
				string content = GameString.GetString("CARD_MIX_DIALOG_WARNING_MAXLV");
				UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/Dialog"));
				EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, title, content);
				EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
				EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(onCardWorningDelegate_OK);
			}
            else
			{
				// The previous base is unmarked before the new one is marked, so at most one card
				// carries mixParam 1.
				replacedIndex = MixSet[0];
				m_cardInfoList[replacedIndex].mixParam = 0;
				m_cardInfoList[cardIndex].mixParam = 1;
				MixSet[0] = cardIndex;
				MixSetCardID[0] = m_cardInfoList[cardIndex].id;
				// Per-material cost: for example, cost 12, level 3 and ratio 1.1 give ceil(42 * 6
				// * 1.1) = ceil(277.2) = 278. A level of 0 gives 0, which CardMixIsOK rejects.
				mix_base_cost = (int)Mathf.Ceil((30f + (float)m_cardInfoList[cardIndex].cost) * (float)(m_cardInfoList[cardIndex].nowLv * 2) * GetMixCostRarityRatio(cardIndex));
				// setMixBaseCard is stored as m_loadImageDelegate before the image load starts; it
				// holds the refresh steps that the material branch runs inline.
				m_loadImageDelegate = setMixBaseCard;
				loadImageMix(m_cardInfoList[cardIndex].cardID);
			}
		}
	}

	/// <summary>
	/// Runs the same refresh as adding a material, plus tutorial step 2001 and GoCardListInit.
	/// </summary>
	private void setMixBaseCard()
	{
		MixParamSet();
		DropBoxMixInit();
		CardList_Init(false);
		CardManager_SEPlay(4);
		Debug.Log("CardTutorial.GetInstance().getCardTutorialMode()" + EL_Singleton<CardTutorial>.GetInstance().getCardTutorialMode());
		if (EL_Singleton<CardTutorial>.GetInstance().getCardTutorialMode() == 2001)
		{
			EL_Singleton<CardTutorial>.GetInstance().CardManagerTalkSubs(2001);
		}
		GoCardListInit();
	}

	public int GetMixSubCount()
	{
		int result = 0;
		for (int i = 1; i < 9; i++)
		{
			if (MixSet[i] != 0)
			{
				result++;
			}
		}
		return result;
	}

	/// <summary>
	/// Logs each slot together with its card's mixParam.
	/// </summary>
	public void mixcheck()
	{
		for (int i = 0; i < 9; i++)
		{
			Debug.Log("mix" + i + ":" + MixSet[i]);
			Debug.Log("param" + i + ":" + getCardsMixParam(MixSet[i]));
		}
	}

	/// <summary>
	/// Strips the drop-box name offset: 20005 gives 5, 10003 gives 3, and values below 10000 come
	/// back unchanged.
	/// </summary>
	public int MixParamPurge(int c_num)
	{
		if (c_num >= 10000 && c_num < 20000)
		{
			c_num -= 10000;
		}
		else if (c_num >= 20000)
		{
			c_num -= 20000;
		}
		return c_num;
	}

	/// <summary>
	/// Takes the name of the touched object. Names above 20000 remove a material, and names from
	/// 10001 to 20000 remove the base.
	/// </summary>
	private void CardMixCardRemoves(string list_card_name = "")
	{
		if (!(list_card_name != string.Empty))
		{
			return;
		}
		string s = list_card_name;
		if (int.Parse(s) > 20000)
		{
			bool playTween = true;
			int removedIndex = MixParamPurge(int.Parse(s));
			int lastSlot = 0;
			int mixSubCount = GetMixSubCount();
			int slotCount = mixSubCount + 1;
			Debug.Log("mixsub_cards_count:" + slotCount);
			dropbox_remove_pos = 0;
			Debug.Log("remove_num:" + removedIndex);
			// Finds the slot holding the removed card. Materials always fill slots 1..count with
			// no gaps, so lastSlot ends up as the last filled slot.
			for (int i = 1; i < slotCount; i++)
			{
				if (MixSet[i] == removedIndex)
				{
					dropbox_remove_pos = i;
				}
				lastSlot = i;
			}
			// The position arrays cover slots 0..count, but entry 0 is not filled here. Cards
			// after the removed slot slide to their left neighbour's old position, while the
			// removed card flies back to its card in the list.
			dropbox_pos_before = new Vector3[slotCount];
			dropbox_pos_after = new Vector3[slotCount];
			for (int j = 1; j < slotCount; j++)
			{
				Debug.Log("i:" + j);
				dropbox_pos_before[j] = DropBoxcards[j].transform.position;
				if (j > dropbox_remove_pos)
				{
					// This works because the loop runs upward, so entry j-1 was filled on the
					// previous pass.
					dropbox_pos_after[j] = dropbox_pos_before[j - 1];
				}
                else if (j < dropbox_remove_pos)
				{
					dropbox_pos_after[j] = dropbox_pos_before[j];
				}
                else if (j == dropbox_remove_pos)
				{
					int cardsIndexFromInfoListNo = getCardsIndexFromInfoListNo(MixSet[j]);
					// If the card is not shown in the list, no tween is played, and
					// cardMixMoveSkip rebuilds the box after the same 0.3 seconds.
					if (cardsIndexFromInfoListNo < 0)
					{
						playTween = false;
						break;
					}
					DropBoxcards[j].transform.position = new Vector3(DropBoxcards[j].transform.position.x, DropBoxcards[j].transform.position.y, cards[cardsIndexFromInfoListNo].transform.position.z - 100f);
					Vector3 vector = new Vector3(cards[cardsIndexFromInfoListNo].transform.position.x, cards[cardsIndexFromInfoListNo].transform.position.y, cards[cardsIndexFromInfoListNo].transform.position.z - 100f);
					dropbox_pos_after[j] = vector;
				}
			}
			// Shifts the data left over the removed slot. For example, with materials A, B, C in
			// slots 1..3, removing B keeps A in slot 1, moves C into slot 2 with mixParam 3,
			// clears slot 3, and leaves the id list as A, C.
			ArrayList cardIdList = new ArrayList();
			for (int k = 1; k <= 8; k++)
			{
				int in_id = MixSet[k];
				if (k < slotCount)
				{
					if (k == dropbox_remove_pos)
					{
						if (slotCount > 1)
						{
							if (k == lastSlot)
							{
								Debug.Log("A");
								m_cardInfoList[in_id].mixParam = 0;
								MixSet[k] = 0;
								MixSetCardID[k] = 0;
							}
                            else
							{
								Debug.Log("B");
								m_cardInfoList[in_id].mixParam = 0;
								MixSet[k] = MixSet[k + 1];
								MixSetCardID[k] = MixSetCardID[k + 1];
								m_cardInfoList[MixSet[k]].mixParam = k + 1;
								cardIdList.Add(MixSetCardID[k]);
								Debug.Log("MixSetCardID " + k + " :" + MixSetCardID[k]);
							}
						}
                        else
						{
							Debug.Log("C");
							m_cardInfoList[in_id].mixParam = 0;
							MixSet[k] = 0;
							MixSetCardID[k] = 0;
						}
					}
                    else if (k < dropbox_remove_pos)
					{
                        cardIdList.Add(MixSetCardID[k]);
					}
                    else if (k > dropbox_remove_pos)
					{
                        if (k == lastSlot)
						{
							Debug.Log("E");
							MixSet[k] = 0;
							MixSetCardID[k] = 0;
						}
                        else
						{
							Debug.Log("F");
							MixSet[k] = MixSet[k + 1];
							MixSetCardID[k] = MixSetCardID[k + 1];
							m_cardInfoList[MixSet[k]].mixParam = k + 1;
							cardIdList.Add(MixSetCardID[k]);
							Debug.Log("MixSetCardID " + k + " :" + MixSetCardID[k]);
						}
					}
				}
                else
				{
					// Slots beyond the filled range are cleared.
					Debug.Log("G");
					m_cardInfoList[MixSet[k]].mixParam = 0;
					MixSet[k] = 0;
					MixSetCardID[k] = 0;
				}
			}
			MixSozaiList_CardID = cardIdList;
			for (int l = 1; l <= 8; l++)
			{
				Debug.Log("MixSet[" + l + "]:" + MixSet[l]);
			}
			// Only the last slot's tween carries the completion handler, which rebuilds the drop
			// box from the already shifted arrays.
			if (playTween)
			{
				for (int m = 1; m < slotCount; m++)
				{
					if (m != lastSlot)
					{
						CardManager_iTweenDropBoxCardReMove_1(DropBoxcards[m], dropbox_pos_after[m].y, dropbox_pos_after[m].x, 0.3f);
					}
                    else
					{
						CardManager_iTweenDropBoxCardReMove_2(DropBoxcards[m], dropbox_pos_after[m].y, dropbox_pos_after[m].x, 0.3f, "CardMixCardRemove_CompleteHandler", removedIndex);
					}
				}
			}
            else
			{
				StartCoroutine("cardMixMoveSkip", 0.3f);
			}
			CardManager_SEPlay(5);
			// Recomputes the snapshot, exp total and id list for the smaller set.
			MixParamSet();
		}
        else if (int.Parse(s) > 10000 && int.Parse(s) <= 20000)
		{
			// Removing the base leaves the materials in place; DropBoxMixInit then sets MIX_MODE
			// to 0 because slot 0 is empty.
			int baseIndex = 0;
			baseIndex = MixSet[0];
			MixSet[0] = 0;
			m_cardInfoList[baseIndex].mixParam = 0;
			MixSetCardID[0] = 0;
			MixParamSet();
			DropBoxMixInit();
			CardList_Init(false);
			mixcheck();
			CardManager_SEPlay(5);
		}
	}

	/// <summary>
	/// Used in place of the tween's completion callback when there is no list card to tween to.
	/// </summary>
	private IEnumerator cardMixMoveSkip(float time)
	{
		yield return new WaitForSeconds(time);

		CardMixCardRemove_CompleteHandler(0);
	}

	/// <summary>
	/// Finds the object under in_cardpos by raycast and removes it; an empty name means nothing was
	/// hit.
	/// </summary>
	public void CardMixCardRemove(Vector3 in_cardpos, string in_name)
	{
		Debug.Log("|----CardMixCardRemove----|");
		Debug.Log("|--------------------------|");
		string list_card_name = string.Empty;
		list_card_name = CardManager_RaycastHit(in_cardpos);
		if (list_card_name != string.Empty)
		{
			CardMixCardRemoves(list_card_name);
		}
	}

	/// <summary>
	/// Clears the remembered removal slot, then redraws the box and the card list.
	/// </summary>
	private void CardMixCardRemove_CompleteHandler(int in_id)
	{
		Debug.Log("|----CardMixCardRemove_CompleteHandler----|");
		Debug.Log("|-----------------------------------------|");
		dropbox_remove_pos = 0;
		DropBoxMixInit();
		CardList_Init(false);
		mixcheck();
	}

	/// <summary>
	/// Does nothing while IsMixAction is set, which GoCompo sets once the request is sent. Each
	/// failed check adds to num, and any failure releases m_touchLock instead of mixing.
	/// </summary>
	public void CardMixStart()
	{
		int num = 0;
		if (!IsMixAction)
		{
			if (m_cardInfoList[MixSet[0]].nowLv >= m_cardInfoList[MixSet[0]].maxLv)
			{
				Debug.Log("err 0");
				num++;
			}
			// mix_base_cost is 0 when no base has been chosen, and that is counted as its own
			// error.
			if (mix_base_cost > 0)
            {
				Debug.Log("total_money:" + UserMoney);
				if (getTotalMixCost() > UserMoney)
				{
					Debug.Log("err 2");
					num++;
					string title = GameString.GetString("CARD_MIX_DIALOG_TITLE");
					string content = GameString.GetString("CARD_MIX_DIALOG_NOMONEY_BODY");
					UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/Dialog"));
					EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, title, content);
					EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
					EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(onCardWorningDelegate_OK);
				}
			}
            else
			{
				Debug.Log("err 1");
				num++;
			}
			if (MixBase_CardID == 0 || MixSetCardID[0] == 0)
			{
				Debug.Log("err 3");
				num++;
			}
			if (MixSozaiList_CardID == null || GetMixSubCount() == 0)
			{
				Debug.Log("err 4");
				num++;
			}
			Debug.Log("check:" + num);
			// Rare materials need a yes/no confirmation first; onCardWorningMixRareOver goes on
			// only when the result is 1.
			if (getIsMixSozaiRareOver())
			{
				if (num == 0)
				{
					SetRendaSafe(1f);
					string title2 = GameString.GetString("CARD_MIX_DIALOG_TITLE");
					string content2 = GameString.GetString("CARD_MIX_DIALOG_WARNING_RARE");
					UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/Dialog"));
					EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_YESNO, title2, content2);
					EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
					EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(onCardWorningMixRareOver);
				}
                else
				{
					m_touchLock = false;
				}
			}
            else if (num == 0)
			{
				SetRendaSafe(1f);
				CardManager_SEPlay(1);
				GoCompo();
			}
            else
			{
				m_touchLock = false;
			}
		}
	}

	private void onCardWorningMixRareOver(int result)
	{
		if (result == 1)
		{
			GoCompo();
		}
        else
		{
			m_touchLock = false;
		}
	}

	/// <summary>
	/// IsMixAction is set before the network request, so CardMixStart refuses a second start.
	/// </summary>
	private void GoCompo()
	{
		CreateCardsHitShadow();
		IsMixAction = true;
		CardManagerNetworkRequest_Mix();
		// Moves the tutorial from CARD_POWERUP on to CARD_SALE.
		if (EL_Singleton<PlayersStatus>.GetInstance().TutorialId == Consts.TUTORIAL_ID.CARD_POWERUP)
		{
			EL_Singleton<PlayersStatus>.GetInstance().SetTutorialProgress(Consts.TUTORIAL_ID.CARD_SALE, 0, null, true);
		}
		submitStatusReset();
	}

	private void onCardWorningDelegate_OK(int result)
	{
		m_touchLock = false;
	}

	/// <summary>
	/// Clears sellParam on cards 1..count and all ten entries 0..9 of the sell arrays.
	/// </summary>
	public void SellParamInit()
	{
		for (int i = 1; i <= getCardsCount(); i++)
		{
			m_cardInfoList[i].sellParam = 0;
		}
		for (int j = 0; j <= 9; j++)
		{
			SellSet[j] = 0;
			SellSetCardID[j] = 0;
		}
	}

	/// <summary>
	/// Sell slots are counted from 0, unlike the mix slots; the id list and the total price cover
	/// the first GetSellSetCount entries.
	/// </summary>
	private void SellParamSet()
	{
		ArrayList arrayList = new ArrayList();
		totalCardsSellPrice = 0;
		for (int i = 0; i < GetSellSetCount(); i++)
		{
			arrayList.Add(SellSetCardID[i]);
			totalCardsSellPrice += getCardsSellPrice(SellSet[i]);
		}
		Debug.Log("datacount:" + arrayList.Count);
		SellCardList_CardID = arrayList;
	}

    /// <summary>
    /// A result below 1 ignores the callback. Otherwise the middle texture is taken from the first
    /// element, and the big image is requested once, guarded by Is_AFTER_EVOL_IMAGE_BIG_REQUEST.
    /// </summary>
    private void OnEvolMiddleImagesByPathComplete(int result, Texture2D[] textureArray)
    {
        if (result < 1)
        {
            return;
        }
        this.evolafter_middle_textureArray = textureArray;
        this.afterEvoltex_middle = this.evolafter_middle_textureArray[0];
        this.AFTER_EVOL_IMAGE_MIDDLE_COMPLETE = true;
        if (this.AFTER_EVOL_IMAGE_MIDDLE_COMPLETE)
        {
            if (!this.Is_AFTER_EVOL_IMAGE_BIG_REQUEST)
            {
                this.Is_AFTER_EVOL_IMAGE_BIG_REQUEST = true;
                string[] pathList = new string[]
                {
                    Cards.GetImagePath(this.evolbigImagename_dump)
                };
                NetworkRequestManager.GetInstance().requestImagesByPath(pathList, new NetworkRequestManager.RecievedAllTextures(this.OnEvolBigImagesByPathComplete), 0);
            }
        }
    }

    /// <summary>
    /// Counts the positive entries among the base's eight evolSozai requirements and caches the
    /// count in evol_subcount_full_dump. A cached 0 is recomputed on every call. A nonzero value is
    /// reused whatever EvolSet[0] holds, since no method here sets it back to 0.
    /// </summary>
    private int GetEvolSubCount_Full()
    {
        int num = 0;
        if (this.evol_subcount_full_dump == 0)
        {
            for (int i = 1; i < 9; i++)
            {
                if (this.m_cardInfoList[this.EvolSet[0]].evolSozai[i - 1] > 0)
                {
                    num++;
                }
            }
            this.evol_subcount_full_dump = num;
        }
        else
        {
            num = this.evol_subcount_full_dump;
        }
        return num;
    }
}
