//using ExitGames.Client.Photon;
using System.Collections;
using System.Collections.Generic;
using System.Text;

using UnityEngine;
//using SoundManager;
//using MacroSpace;

public partial class CardManager : EL_Singleton<CardManager>
{
	/// <summary>
	/// Each value is cast to int and passed to CardManager_SEPlay; this file plays CARD_SET when a
	/// card is added to the sell list, CARD_REMOVE when one is taken out, and OK when a sale starts
	/// without a warning dialog.
	/// </summary>
	public enum CARDMANAGER_SOUND
	{
		NONE=0,
		OK,
		CANCEL,
		CARD_CATCH,
		CARD_SET,
		CARD_REMOVE,
		CARD_LIST_MOVE,
		CARD_SELL,
		CARD_SORT,
	}

	/// <summary>
	/// NONE is 0 and is the value compared against SellSet entries to decide whether a sell slot is
	/// empty; CARD_1 to CARD_10 are one higher than the matching zero-based SELL_POS values.
	/// </summary>
	public enum SELL_SET
	{
		NONE = 0,
		CARD_1,
		CARD_2,
		CARD_3,
		CARD_4,
		CARD_5,
		CARD_6,
		CARD_7,
		CARD_8,
		CARD_9,
		CARD_10,
	}


	/// <summary>
	/// EVOL_SET.NONE (0) is also the value written to CardInfo.sellParam whenever a card leaves the
	/// sell list.
	/// </summary>
	public enum EVOL_SET
	{
		NONE = 0,
		BASE,
		SOZAI_1,
		SOZAI_2,
		SOZAI_3,
		SOZAI_4,
		SOZAI_5,
		SOZAI_6,
		SOZAI_7,
		SOZAI_8,
		SOZAI_9,
		SOZAI_10,
	}



	/// <summary>
	/// Per-card record held in m_cardInfoList; the sell code indexes that list by the same number
	/// it stores in SellSet and uses as a drop-box object name.
	/// </summary>
	public class CardInfo
	{
		public int id;				// 	u// カードID
		public int cardID;			// 	u// ユニークID
		public int charaID;			// 	u// キャラID
		public int type;			// 	u// カードタイプ(友情カード, キャラカード, アイテムカード)
		public int rarity;			// 	u// レアリティ
		public string name;			// 	u// カード名
		public int nowLv;			// 	u// カードレベル
		public int maxLv;			//	u// カードの最大レベル
		public int nowHp;			// 	u// カードHP
		public int maxHp;			// 	u// カード最大HP
		public int attack;			// 	u// カード攻撃力
		public int cost;			// 	u// カードコスト
		public int price;			// 	u// カード売値
		public int favorite;		// 	u// お気に入りフラグ
		public int skillTypeSP;		// 	u// SP必殺スキルのタイプ
		public int skillTypeAS;		// 	u// AS必殺スキルのタイプ
		public string skillNameSP;		// 	u// SP必殺スキルの名前
		public string skillNameAS;		// 	u// AS必殺スキルの名前
		public string skillTextSP;		// 	u// SP必殺スキルの説明文
		public string skillTextAS;		// 	u// AS必殺スキルの説明文
		public string imageNameBig;		// 	u// 拡大画像名
		public string imageNameMiddle;	// 	u// 縮小画像名
		public int isNew;			// 	u// 取得可能なCNCOデータか
		public int totalExp;		// 	u// 保持tccnパラメータ
		public int nextExp;			// 	u// 次のレベルまでに必要なTCCNパラメータ
		public int nowExp;			// 	u// 現在のレベルに達したtccnパラメータ
		public float compoCostRatio;	// 	u// 合成の基準になる能力値
		public int finalCompoExp;	// 	u// 合成で得るTCCNパラメータ
		public int finalAttrCompoExp;	// 	u// 属性合成で得るTCCNパラメータ

		// 進化関連パラメータ↓↓
		public int evolNextID;		// 	u// 進化後カードのID
		public int evolMax;			// 	u// 進化レベルの最大カードレベル
		public int evolNo;			// 	u// 進化レベル
		public int evolMoney;		// 	u// 進化用の所持金
		public int[] evolSozai;		// 	u// 進化用素材 	[素材数]
		public string[] evolSozaiName;	// 	u// 進化用素材 	[素材数]
		public int[] evolSozaiAttr;	// 	u// 進化用素材 	[素材数]
		public int[] evolSozaiRarity; // 	u// 進化用素材 	[素材数]		
		public Texture2D smallTex;
		public Texture2D middleTex;
		
		// 合成関連パラメータ↓↓
		
		// 合成用素材(TRUE=素材として選択されている、FALSE=素材として選択されていない)		
		public int mixParam; 	// 	u// 合成で素材に選択されているか
		/// <summary>
		/// 1-based slot of this card in the sell list (SetCount+1 when added, i+1 after a shift),
		/// or 0 when the card is not being sold.
		/// </summary>
		public int sellParam;
		/// <summary>
		/// Private, so it is read and written only through setDeckOrder and getDeckOrder.
		/// </summary>
		private int deckParam;
		public int evolParam;
		public int race;


		/// <summary>
		/// deckNo is not used, so one order value is kept per card whatever deck number is passed.
		/// </summary>
		public void setDeckOrder(int deckOrder, int deckNo=0)
		{
			deckParam = deckOrder;
		}

		public int getDeckOrder(int deckNo=0)
		{
			return deckParam;
		}


		/// <summary>
		/// Sets the numeric fields listed here to 0 and the strings, arrays and textures to null;
		/// the textures are only dereferenced here, not destroyed.
		/// </summary>
		public void clearParam()
		{
		id = 0;			// 	u// カードID
		cardID = 0;			// 	u// ユニークID
		type = 0;			// 	u// カードタイプ(友情カード, キャラカード, アイテムカード)
		rarity = 0;			// 	u// レアリティ
		name = null;			// 	u// カード名
		nowLv = 0;			// 	u// カードレベル
		maxLv = 0;			//	u// カードの最大レベル
		nowHp = 0;			// 	u// カードHP
		maxHp = 0;			// 	u// カード最大HP
		attack = 0;			// 	u// カード攻撃力
		cost = 0;			// 	u// カードコスト
		price = 0;			// 	u// カード売値
		favorite = 0;		// 	u// お気に入りフラグ
		skillTypeSP = 0;		// 	u// SP必殺スキルのタイプ
		skillTypeAS = 0;		// 	u// AS必殺スキルのタイプ
		skillNameSP = null;		// 	u// SP必殺スキルの名前
		skillNameAS = null;		// 	u// AS必殺スキルの名前
		skillTextSP = null;		// 	u// SP必殺スキルの説明文
		skillTextAS = null;		// 	u// AS必殺スキルの説明文
		imageNameBig = null;		// 	u// 拡大画像名
		imageNameMiddle = null;	// 	u// 縮小画像名
		isNew = 0;			// 	u// 取得可能なCNCOデータか
		totalExp = 0;		// 	u// 保持tccnパラメータ
		nextExp = 0;			// 	u// 次のレベルまでに必要なTCCNパラメータ
		nowExp = 0;			// 	u// 現在のレベルに達したtccnパラメータ
		compoCostRatio = 0f;	// 	u// 合成の基準になる能力値
		finalCompoExp = 0;	// 	u// 合成で得るTCCNパラメータ
		finalAttrCompoExp = 0;	// 	u// 属性合成で得るTCCNパラメータ

		// 進化関連パラメータ↓↓
		evolNextID = 0;		// 	u// 進化後カードのID
		evolMax = 0;			// 	u// 進化レベルの最大カードレベル
		evolNo = 0;			// 	u// 進化レベル
		evolMoney = 0;		// 	u// 進化用の所持金
		evolSozai = null;		// 	u// 進化用素材 	[素材数]
		evolSozaiName = null;	// 	u// 進化用素材 	[素材数]
		evolSozaiAttr = null;	// 	u// 進化用素材 	[素材数]
		evolSozaiRarity = null; // 	u// 進化用素材 	[素材数]
		smallTex = null;
		middleTex = null;
		// 合成関連パラメータ↓↓
		mixParam = 0; 	// 	u// 合成で素材に選択されているか
		deckParam = 0;
		evolParam = 0;
		sellParam = 0;
		race = 0;			// 	u// 種族		
		}

	}

#region UTIL_FUNCTION

 	/// <summary>
 	/// Pairs a card's unique ID with an EVOL_CARD_PARAM reason (deck or favorite).
 	/// </summary>
 	struct EvolCardParam
	{	
		public EVOL_CARD_PARAM type;
		public int uniqueID;
	} 	
	
 	public enum EVOL_CARD_PARAM
	{	
		NONE = 0,
		DECK,
		FAVORITE,
	}

 	enum EVOL_SUBMIT_ERROR_STATUS
	{	
		OK = 0,
		NO_BASE,
		NO_EVOL,
		NO_SOZAI,
		NOCOMP_SOZAI,
		NO_MONEY,
		NO_MAXLV,
		BASE_ERROR,
		SOZAI_IN_DECK,
	} 
	
	/// <summary>
	/// Passed to CreateDropBoxHeader to pick the header; DboxHeaderDeck is 0 and is also used as
	/// the reset value for dropbox_remove_pos.
	/// </summary>
	enum InType
	{
		DboxHeaderDeck,
		DboxHeaderMix,
		DboxHeaderEvol,
		DboxHeaderSell,
	}	
	
	enum ListMoveParams
	{
		LIST_MOVE_PARAM_NONE,
		LIST_MOVE_PARAM_TUTO_POWER1_DISP,
	}	
 
#endregion	




#region COMPOUND_FUNCTION

	/// <summary>
	/// Rebuilds the sell drop box from nothing on every call: the old container is destroyed and
	/// remade, the submit button state is set, one placeholder is laid out per slot, then one sell
	/// card is laid out per occupied SellSet slot.
	/// </summary>
	void DropBoxSellInit()//カードが置いてあるかチェックします
	{
		//古いcddを削除
		DeleteCardsHitShadow();
		GameObject.Destroy(DropBoxContainerObj); //古い物を必ず削除
		//新しくcontenaを作成

		DropBoxContainerMake();
		
		// The submit button is enabled only when IsCardSellOK passes; otherwise it is reset.
		if(IsCardSellOK())//確定ボタンをkrシカにする処理
		{
			submitStatusOK();
		}
		else
		{
			submitStatusReset();
		}
		
		//ソートモードの場合のみ、枚数欄に番号の表示
		if(GetMode() == 4)
		{
			SortSellReSet();//売却リストだけソート解除する(カードが2回見切れてしまうから）
		}
		
		//DropBoxCards
		//仮配置場所確定
		int i = 0;
		int x = 0;
		int y = 0;


		DropBoxcards_back = new GameObject[SELL_CARD_LIMIT];

		for(i=0; i < SELL_CARD_LIMIT; i++)
		{
			DropBoxcards_back[i] = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Card/Cards_Card_N"));
			DropBoxcards_back[i].transform.parent = DropBoxContainerObj.transform;
			// Grid of 85-unit cells starting at (-170, 112). Example: i=6 is placed after the wrap
			// at i=4, so x=1, y=1 gives (-85, 27).
			DropBoxcards_back[i].transform.localPosition = new Vector3(-170.0f+(float)x*85.0f, +112.0f - (float)y*85.0f, LAYER_1);//置かれるカードの初期位置にカード
			DropBoxcards_back[i].transform.localScale = new Vector3(1.0f,1.0f,1.0f);
			DropBoxcards_back[i].gameObject.name = "Cards_Card_N";

			// There is only one wrap, after the fifth slot, so at most two rows are produced.
			x=x+1;//5枚超えの制御（強制努力)
			if (i == 4)
			{
				x = 0;
				y =1;
			}
		}

		x = 0;
		y = 0;


		DropBoxcards = new GameObject[SELL_CARD_LIMIT];
		
		for(i=0; i < SELL_CARD_LIMIT; i++)
		{
			int cardsNumber = 0;
	
			// x advances only for occupied slots, and the wrap check at i==4 also sits inside this
			// branch.
			if(SellSet[i] != (int)SELL_SET.NONE)
			{
				DropBoxcards[i] = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Card/Cards_Card_sell"));
				DropBoxcards[i].transform.parent = DropBoxContainerObj.transform;
				// LAYER_2 instead of LAYER_1 places the sell card at a different depth from the
				// placeholder behind it.
				DropBoxcards[i].transform.localPosition = new Vector3(-170.0f+(float)x*85.0f, +112.0f - (float)y*85.0f, LAYER_2);//置かれるカードの初期位置にカード
				DropBoxcards[i].transform.localScale = new Vector3(1.0f,1.0f,1.0f);

				cardsNumber = SellSet[i];


				//get card id=SellSet[i]
				string name = cardsNumber.ToString("D");
				// The object is named with the card's list index in decimal.
				// CardManager_RaycastHit returns this name, and CardSellCardRemove turns it back
				// into a number with int.Parse, so it must stay numeric.
				DropBoxcards[i].gameObject.name = name;
				x=x+1;//5枚超えの制御（強制努力)
				if (i == 4)
				{
					x = 0;
					y =1;
				}
			}
		}

		//パラメーターセット
		SellParamSet();
		//header(売却が終わったら）
		CreateDropBoxHeader(InType.DboxHeaderSell,DropBoxContainerObj);

		EL_Singleton<CardTutorial>.GetInstance().TutorialDialogInit();

	}

	/// <summary>
	/// Three conditions must all hold: SellCardList_CardID exists, at least one slot is filled, and
	/// the total price is above zero.
	/// </summary>
	bool IsCardSellOK()
	{
		if(SellCardList_CardID != null && GetSellSetCount() > 0 && totalCardsSellPrice > 0)
		{
			return true;
		}
		
		return false;
	}

	/// <summary>
	/// Returns true as soon as any slot's card has rarity 3 or more. Empty slots hold 0, so they
	/// read the entry at list index 0.
	/// </summary>
	bool getIsSellSozaiRareOver()
	{
		for(int i=0; i < SELL_CARD_LIMIT ; i++) 
		{
				if (m_cardInfoList[SellSet[i]].rarity >= 3) 
				{
                    return true;
				}
		}

		return false;
	}

	/// <summary>
	/// in_name is a list index in text form. Because filled slots are kept packed at the front, the
	/// first free slot is SellSet[SetCount]. Example: with 3 cards set, the new card goes to
	/// SellSet[3] and gets sellParam 4.
	/// </summary>
	public void DropBoxSellCardSet(Vector3 in_cardpos, string in_name)
	{
		Debug.Log("|----DropBoxSellCardSet-----|");
		Debug.Log("|--------------------------|");
		string cardInfoListNo = in_name;
		int in_id = int.Parse(cardInfoListNo);
		int SetCount = GetSellSetCount();
		
		// The card is added only when it is neither in a slot nor flagged by sellParam.
		if(SellSetCheck(in_id) == 0)
		{
			//create
			//space check
			if(SetCount < SELL_CARD_LIMIT )
			{
				// Whatever the target slot held before is remembered so that its sellParam can be
				// cleared once the new card takes the slot.
				int deleteID = SellSet[SetCount];
				m_cardInfoList[in_id].sellParam = SetCount+1;
				SellSet[SetCount] = in_id;
				SellSetCardID[SetCount] = m_cardInfoList[in_id].id;
				//minus1から[n]にディスプレイつける
				
				//前のをリセット
				m_cardInfoList[deleteID].sellParam = (int)EVOL_SET.NONE;
				
				//一番後ろの空きに売却リストを追加する。
				SellParamSet();
				// Both the drop box and the card list are rebuilt so that the new slot and the
				// card's state are shown.
				DropBoxSellInit();
				CardList_Init(false);
				CardManager_SEPlay((int)CARDMANAGER_SOUND.CARD_SET);
				
			}
		}
	}//最大投入枚数に制限があるので、エラーチェックが起こり得る。



	//カードの売値を返す
	int getCardsSellPrice(int in_id)
	{
		int price=0;

		price = m_cardInfoList[in_id].price;

		return price;
	}//

	/// <summary>
	/// Converts the world position to a screen point on the UI camera and casts a ray back through
	/// it. It returns the name of the hit collider's parent object, or an empty string if nothing
	/// is hit within 1000 units.
	/// </summary>
	string CardManager_RaycastHit(Vector3 in_cardpos)
	{
		Ray ray = EL_Singleton<GameManager>.GetInstance().UICamera.ScreenPointToRay(EL_Singleton<GameManager>.GetInstance().UICamera.WorldToScreenPoint(in_cardpos));
		RaycastHit hit = new RaycastHit();

		string hitname = string.Empty;
		
		if (Physics.Raycast (ray, out hit, 1000)) 
		{
			hitname = hit.collider.gameObject.transform.parent.gameObject.name;
			Debug.Log("hitname:"+hitname);
		}

		return hitname;
	}
	


	/// <summary>
	/// Finds the dropped sell card by raycast, works out animation targets, shifts every later slot
	/// one place toward the front of SellSet and SellSetCardID, then animates the cards. The
	/// rebuild runs afterwards in CardSellCardRemove_CompleteHandler.
	/// </summary>
	public void CardSellCardRemove(Vector3 in_cardpos,string in_name)
	{
		Debug.Log("|----CardSellCardRemove----|");
		Debug.Log("|--------------------------|");
		string cardInfoListNo = string.Empty;

		cardInfoListNo = CardManager_RaycastHit(in_cardpos);

		if(cardInfoListNo != string.Empty)
		{

			bool err = true;

			int ListCount = GetSellSetCount();
			string i_Ln_No = cardInfoListNo;

			int cardDic_No=int.Parse(i_Ln_No);
			int i = 0;
			int target_p = 0;
			dropbox_remove_pos=0;


			// After this loop, dropbox_remove_pos is the slot of the removed card (it stays 0 if
			// no slot matches), and target_p is the last filled slot, ListCount-1.
			for(i=0; i < ListCount; i++)
			{
				if(SellSet[i] == cardDic_No)
				{
					dropbox_remove_pos = i;//対象の場所(キャラ判定用にSellSet->Position）
				}
				target_p = i;
			}

			//現在の場所を確認、移動後の場所を計算
			dropbox_pos_before = new Vector3[ListCount];
			dropbox_pos_after = new Vector3[ListCount];
			

			// Example with ListCount=4 and removal at slot 1: slot 0 keeps its place, slot 1 flies
			// to its card in the list, and slots 2 and 3 move to the old places of slots 1 and 2.
			for (i = 0; i < ListCount; i++) 
			{
				
				dropbox_pos_before[i] = DropBoxcards[i].transform.position;
				
				if (i > dropbox_remove_pos)//空いた穴より後ろのカードは移動借となる
				{
					dropbox_pos_after[i] = dropbox_pos_before[i -1];//変更後は1個前の場所に変わる
					
				}
				else if(i < dropbox_remove_pos)//空いた穴より前はそのまま
				{
					dropbox_pos_after[i] = dropbox_pos_before[i];
				}
				else if(i == dropbox_remove_pos)
				{
					int cardsIndex = getCardsIndexFromInfoListNo(SellSet[i]);


					// A negative index means the card has no list object to fly back to; err turns
					// false, so the tweens are replaced by a timed skip.
					if(cardsIndex < 0)
					{
						err = false;
						break;
					}

					DropBoxcards[i].transform.position = new Vector3(DropBoxcards[i].transform.position.x,DropBoxcards[i].transform.position.y,cards[cardsIndex].transform.position.z-LAYER_2);

					//今動いている奴は最後まで残すように後ろにソードしても変わらない配置
					Vector3 pos = new Vector3(cards[cardsIndex].transform.position.x, cards[cardsIndex].transform.position.y, cards[cardsIndex].transform.position.z-LAYER_2);
					dropbox_pos_after[i] = pos;
					//始めから消えていなかったかのように位置情報を作る
				
				}
			}
			
			//リストのオブジェクトより前だっ場合はパス
			ArrayList tmplist = new ArrayList();
			
			// All ten slots are walked. Slots at or past ListCount are cleared (branch G), the
			// removed slot and every later one take the next slot's entry (B, F), and the last
			// filled slot is emptied (A, C, E).
			for(i=0 ; i <= 9 ; i ++)
			{
				int cdicNo = SellSet[i];

				Debug.Log(""+ i +":" +m_cardInfoList[cdicNo].sellParam);
				
				if(i < ListCount) //現在の売却リスト数より小さいかどうか
				{
					if(i == dropbox_remove_pos) //i=カーソルを押しているもの
					{
						if(ListCount >1) //クリックより多く物が選ばれた時
						{
							if(i == target_p)
							{
								Debug.Log("A");
								
								m_cardInfoList[cdicNo].sellParam = (int)EVOL_SET.NONE;//
								SellSet[i] = (int)SELL_SET.NONE;//
								SellSetCardID[i] = 0;
							}
							else
							{
								Debug.Log("B");

								m_cardInfoList[cdicNo].sellParam = (int)EVOL_SET.NONE;//
								SellSet[i] = SellSet[i + 1];// 1つ後の物を持ってくる;
								SellSetCardID[i] = SellSetCardID[i+1];
								m_cardInfoList[SellSet[i]].sellParam = i+1;// この操作により1つだけずれる
								
								tmplist.Add(SellSetCardID[i]);
							}
						}
						else     //クリック操作により規定数が無効になった時
						{
							Debug.Log("C");
							
							m_cardInfoList[cdicNo].sellParam = (int)EVOL_SET.NONE;
							SellSet[i] = (int)SELL_SET.NONE;// 引数を使わないのは、1つしかない時はindexが最後になるから
							SellSetCardID[i] = 0;
						}
					}
					else if(i < dropbox_remove_pos)
					{
						// 場所が変わらないので、どちらかに増減があった場合のみ変数を更新する
						Debug.Log("D");
					}
					else if(i > dropbox_remove_pos)
					{
						if(i == target_p) //i=カーソルを押しているもの
						{
							
							Debug.Log("E");
							
							SellSet[i] = (int)SELL_SET.NONE;// 最後なので補充タマ行が無いよ
							SellSetCardID[i] = 0;
							
						}
						else
						{
							
							Debug.Log("F");

							SellSet[i] = SellSet[i + 1];// 1つ後の物を持ってくる;
							m_cardInfoList[SellSet[i]].sellParam = i+1;// この操作により1つだけずれる
							SellSetCardID[i] = SellSetCardID[i+1];
							tmplist.Add(SellSetCardID[i]);
						}

						
					}
					
				}
				else
				{
					Debug.Log("G");
					m_cardInfoList[SellSet[i]].sellParam = (int)EVOL_SET.NONE;
					SellSet[i] = (int)SELL_SET.NONE;
					SellSetCardID[i] = 0;
				}
			}

			// tmplist holds only the card IDs shifted in by branches B and F; slots before the
			// removed one add nothing to it.
			SellCardList_CardID = tmplist;//
			
			SellParamSet();
			

			
			if(err)
			{
				
				//カードを動かす
				for(i= 0;i< ListCount;i++)
				{
					//戻す
					if(i != target_p)
					{
						// Every card except the one in the last filled slot moves with no
						// completion callback, so only one rebuild is triggered.
						CardManager_iTweenDropBoxCardReMove_1(DropBoxcards[i],dropbox_pos_after[i].y,dropbox_pos_after[i].x,0.3f);
					}
					else
					{
						CardManager_iTweenDropBoxCardReMove_2(DropBoxcards[i],dropbox_pos_after[i].y,dropbox_pos_after[i].x,0.3f,"CardSellCardRemove_CompleteHandler",cardDic_No);
					}
				}
			}
			else
			{
				// The wait matches the 0.3 s tween time, so the handler still runs when no
				// animation is started.
				StartCoroutine("cardSellMoveSkip",0.3f);
			}
			
			Debug.Log("remove pos:" + dropbox_remove_pos);
			
			CardManager_SEPlay((int)CARDMANAGER_SOUND.CARD_REMOVE);
		}
		
		
	}

	IEnumerator cardSellMoveSkip(float time)
	{
		yield return new WaitForSeconds(time);
		
		CardSellCardRemove_CompleteHandler(0);
	}

	/// <summary>
	/// in_id is not used. The remove position is set back to 0, and the drop box and card list are
	/// redrawn from the compacted SellSet.
	/// </summary>
	void CardSellCardRemove_CompleteHandler(int in_id)
	{
		Debug.Log("|----CardSellCardRemove_CompleteHandler----|");
		Debug.Log("|------------------------------------------|");
		dropbox_remove_pos = (int)InType.DboxHeaderDeck;	//もらってる位置をクリアして誤爆を防ぐ。
		DropBoxSellInit();
		CardList_Init(false);

	}




	/// <summary>
	/// Callers in this file test only whether the result is zero. The sellParam test runs once per
	/// slot, so a card in slot 2 with sellParam 3 and a limit of 10 returns 1 + 10 = 11.
	/// </summary>
	public int SellSetCheck(int in_id) //指定カードが売却リストにあるか数える
	{
		Debug.Log("|----SellSetCheck----|");
		Debug.Log("|--------------------|");
		int setCount = 0;
		
		for(int i = 0; i < SELL_CARD_LIMIT; i++)
		{
			if(SellSet[i] == in_id) //同一のやつを探す
			{
				setCount+=1;
			}
			
			if(m_cardInfoList[in_id].sellParam != (int)EVOL_SET.NONE)
			{
				setCount+=1;
			}
		}
		
		return setCount;
	}

	public int GetSellSetCount()
	{
		int setCount = 0;
		
		for(int i = 0; i < SELL_CARD_LIMIT; i++)
		{
			if(SellSet[i] != (int)SELL_SET.NONE)
			{
				setCount+=1;
			}
		}
		
		return setCount;
	}


	
	/// <summary>
	/// Runs only while IsSellAction is false. Error counts failed checks: the first slot has no
	/// card ID, or the list is missing or empty. A clean check with any card of rarity 3 or more
	/// opens a Yes/No dialog; a clean check without one sells at once; any error only releases
	/// m_touchLock.
	/// </summary>
	public void CardSellStart()
	{
		int Error = 0;//postエラー回避
		
		if(IsSellAction == false)
		{
			

			if(SellSetCardID[0] != 0)
			{
				
			}
			else
			{
				Debug.Log("err 1");
				Error+=1;
			}
			
			if( SellCardList_CardID!=null && GetSellSetCount() > 0 )
			{
			}
			else
			{
				Debug.Log("err 2");
				Error+=1;

			}
			

			
			Debug.Log("check:"+Error);

			if(getIsSellSozaiRareOver())
			{
				//エラーがなくて売却するカードにレアリティ３以上があったらダイアログを出す
				if (Error == 0)
				{
					SetRendaSafe(1);
					string msgTitle = GameString.GetString("CARD_SELL_DIALOG_TITLE");
					string message = GameString.GetString("CARD_SELL_DIALOG_WARNING_RARE");
						
					GameObject.Instantiate(UnityEngine.Resources.Load("Prefabs/System/Dialog"));
					EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_YESNO, msgTitle, message);
					EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
					// The dialog result is delivered to onCardWorningSellRareOver when the dialog
					// finishes closing.
					EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(onCardWorningSellRareOver);

				}
				else
				{
					m_touchLock = false;
				}
			}
			else
			{
				//レアリティ３以上のカードがないのでスルー
				if (Error == 0)
				{
					SetRendaSafe(1);//確定1
					CardManager_SEPlay((int)CARDMANAGER_SOUND.OK);
					GoSell();
				}
				else
				{
					//エラーがあります
					m_touchLock = false;

				}
				
			}
		}
	}	

	
	void onCardWorningSellRareOver(int result)
	{
		// Only 1 (yes) continues to GoSell; any other result unlocks touch input so the player can
		// edit the list again.
		if(result == 1)
		{
			//OKがおされた時だけ売却処理をする
			GoSell();
		}
		
		else
		{
			
			m_touchLock = false;
		}
	}

	void GoSell()
	{
		CreateCardsHitShadow();
		// Setting IsSellAction makes later CardSellStart calls do nothing, so the sell request
		// cannot be sent twice.
		IsSellAction = true;
		CardManagerNetworkRequest_Sell();
		submitStatusReset();
	}


//-----------------------------------------------------------
//-	売却処理ここまで
//-----------------------------------------------------------


#endregion
	



	public enum SORT_STYLE
	{
		NONE 		 	= 0,	// ソートしない
		ATK				= 1,	// 攻撃力
		HP				= 2,	// 体力
		COST				= 3,	// コスト
		LV				= 4,	// レベル
		ATTR				= 5,	// 属性
		FAVORITE			= 6,	// お気に入り
		RACE				= 7,	// 種族
		RARITY			= 8,	// レアリティ
		/// <summary>
		/// MAX marks the upper bound of the sort styles and is not itself a sort key.
		/// </summary>
		MAX				= 9,	// 上限
	} 
	
#region ENUM

	/// <summary>
	/// Zero-based, unlike MIX_SET, whose values are one higher because 0 is kept for NONE.
	/// </summary>
	enum MIX_POS
	{
		BASE,
		SOZAI_1,
		SOZAI_2,
		SOZAI_3,
		SOZAI_4,
		SOZAI_5,
		SOZAI_6,
		SOZAI_7,
		SOZAI_8,
		SOZAI_9,
		SOZAI_10,
	}
	enum EVOL_POS
	{
		BASE,
		SOZAI_1,
		SOZAI_2,
		SOZAI_3,
		SOZAI_4,
		SOZAI_5,
		SOZAI_6,
		SOZAI_7,
		SOZAI_8,
		SOZAI_9,
		SOZAI_10,
	}

	/// <summary>
	/// Zero-based slot positions; SELL_SET.CARD_n is the same slot plus one.
	/// </summary>
	enum SELL_POS
	{
		CARD_1,
		CARD_2,
		CARD_3,
		CARD_4,
		CARD_5,
		CARD_6,
		CARD_7,
		CARD_8,
		CARD_9,
		CARD_10,
	}



	enum MIX_MODE_STATUS
	{
		BASE=0,
		SOZAI,
	}
	
	enum EVOL_MODE_STATUS
	{
		BASE=0,
		SOZAI,
	}
	
	
	public enum MIX_SET
	{
	 	NONE=0,
	 	BASE,
	 	SOZAI_1,
	 	SOZAI_2,
	 	SOZAI_3,
	 	SOZAI_4,
	 	SOZAI_5,
	 	SOZAI_6,
	 	SOZAI_7,
	 	SOZAI_8,
	 	SOZAI_9,
	 	SOZAI_10
	} 

	/// <summary>
	/// INVALID is 0, so a zero value means no deck position; MAIN comes first, followed by four SUB
	/// positions.
	/// </summary>
	private enum DECK_POS
	{
	 	INVALID=0,
	 	MAIN,
	 	SUB_1,
	 	SUB_2,
	 	SUB_3,
	 	SUB_4
	} 	
	
	private enum MiddleImageLoadType
	{
 		LOAD_DECK=0,
 		LOAD_MIX,
		LOAD_EVOL,
	} 


#endregion
	
#region Texture
	/// <summary>
	/// Pairs a locally kept texture with the card ID it was loaded for.
	/// </summary>
	private class TextureLocalCache
	{
		public Texture2D	tex;			//<-- ローカルに保持する画像
		public int			cardID;			//<-- 指定のカードID
	}

	private class LocalTexture
	{
		public int id;
		public Texture2D	smallTex;
	}
#endregion


	private class LocalDeckSet
	{
		public int listNo;
		public int cardID;
	}

	/// <summary>
	/// Generic comparison delegate that takes two values of the same type and returns a bool.
	/// </summary>
	private delegate bool shellCompare<T>(T src, T dst);
}
