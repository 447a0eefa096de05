/*
 * Keeps middle-size card textures in step between the user card list (userCardList) and the
 * per-slot card info array (m_cardInfoList), and drives the server round trips for mixing,
 * evolving and selling cards. The three load paths (deck, mix, evolve) first set m_middleLoadType,
 * clear textures that are no longer needed and queue the cards still missing one. When something
 * is queued they request it with imageDelegate_M2 as the callback and record the method to rerun
 * in m_retryLoadMiddleImage; otherwise setMiddleImageToCardDataList copies textures across and
 * m_loadImageDelegate is invoked. Mix, evolve and sell results replace userCardList, refresh the
 * user status, then rebuild m_cardInfoList with UserCardData_Set and re-initialise the icon page.
 * Each failure opens a yes/no dialog where answer 0 switches to the FATAL scene and any other
 * answer repeats the failed request.
 */
using System;
using System.Collections;
using System.Diagnostics;
using UnityEngine;

public partial class CardManager : EL_Singleton<CardManager>
{
	/// <summary>
	/// Works in two passes. It first walks m_cardInfoList, then userCardList, deciding per card
	/// whether to keep, drop or fetch its middle texture. Cards with deck order 0 lose their
	/// texture unless they are marked for mix or evolve. Deck cards without a texture are fetched
	/// once per cardID. Deck cards that already have one keep it only when their id matches the
	/// cardID of an m_deckSet entry.
	/// </summary>
	private void loadMiddleImageDeck()
	{
		// LOAD_DECK makes setMiddleImageToCardDataList skip both base-texture caches.
		this.m_middleLoadType = CardManager.MiddleImageLoadType.LOAD_DECK;
		// keepCardIdList holds cardIDs whose textures survive, missingCardIdList holds cardIDs of
		// deck entries lacking a texture, and requestCardList holds the UserCardData objects to
		// ask the server for.
		ArrayList keepCardIdList = new ArrayList();
		ArrayList missingCardIdList = new ArrayList();
		ArrayList requestCardList = new ArrayList();
		if (this.m_cardInfoList != null)
		{
			for (int i = 0; i < this.m_cardInfoList.Length; i++)
			{
				if (this.m_cardInfoList[i].getDeckOrder(0) == 0)
				{
					if (this.m_cardInfoList[i].mixParam != 0 || this.m_cardInfoList[i].evolParam != 0)
					{
						if (this.m_cardInfoList[i].middleTex != null)
						{
							// Recording the cardID lets the user-card pass below keep
							// middle2Texture on every user card of the same kind.
							keepCardIdList.Add(this.m_cardInfoList[i].cardID);
						}
					}
					else
					{
						// Dropping the reference lets the Resources.UnloadUnusedAssets call
						// further down reclaim the texture once nothing else points at it.
						this.m_cardInfoList[i].middleTex = null;
					}
				}
				else if (this.m_cardInfoList[i].middleTex == null)
				{
					bool alreadyListed = false;
					// Linear scan for duplicates; several owned copies of one card kind share a
					// cardID, so each kind is listed once.
					for (int j = 0; j < missingCardIdList.Count; j++)
					{
						if (this.m_cardInfoList[i].cardID == (int)missingCardIdList[j])
						{
							alreadyListed = true;
							break;
						}
					}
					if (alreadyListed)
					{
						continue;
					}
					missingCardIdList.Add(this.m_cardInfoList[i].cardID);
				}
				else
				{
					for (int k = 0; k < this.m_deckSet.Length; k++)
					{
						if (this.m_deckSet[k].cardID == this.m_cardInfoList[i].id)
						{
							keepCardIdList.Add(this.m_cardInfoList[i].cardID);
							break;
						}
					}
				}
			}
		}
		// Mirrors the first pass on the user cards. Non-deck cards drop middle2Texture unless
		// their cardId was kept, and deck cards without a texture are queued once per cardId.
		foreach (UserCardData userCardData in this.userCardList)
		{
			if (userCardData.deckOrder == 0)
			{
				if (userCardData.middle2Texture != null)
				{
					bool keepTexture = false;
					for (int l = 0; l < keepCardIdList.Count; l++)
					{
						if (userCardData.cardId == (int)keepCardIdList[l])
						{
							keepTexture = true;
							break;
						}
					}
					if (keepTexture)
					{
						continue;
					}
					userCardData.middle2Texture = null;
				}
			}
			else if (userCardData.middle2Texture == null)
			{
				bool alreadyQueued = false;
				for (int m = 0; m < requestCardList.Count; m++)
				{
					if (userCardData.cardId == ((UserCardData)requestCardList[m]).cardId)
					{
						alreadyQueued = true;
						break;
					}
				}
				if (alreadyQueued)
				{
					continue;
				}
				requestCardList.Add(userCardData);
			}
		}
		// Adds missing card-info IDs that the user-card pass did not already queue, taking the
		// first user card with that cardId. Example: missing [101, 205] with 101 already queued,
		// so only 205 is looked up and appended.
		for (int n = 0; n < missingCardIdList.Count; n++)
		{
			bool idAlreadyQueued = false;
			for (int requestIndex = 0; requestIndex < requestCardList.Count; requestIndex++)
			{
				if ((int)missingCardIdList[n] == ((UserCardData)requestCardList[requestIndex]).cardId)
				{
					idAlreadyQueued = true;
					break;
				}
			}
			if (idAlreadyQueued)
			{
				continue;
			}
			foreach (UserCardData userCardData2 in this.userCardList)
			{
				if (userCardData2.cardId == (int)missingCardIdList[n])
				{
					requestCardList.Add(userCardData2);
					break;
				}
			}
		}
		// Runs after all references were cleared so the dropped textures can actually be released.
		Resources.UnloadUnusedAssets();
		if (requestCardList.Count > 0)
		{
			// The retry target is recorded before the request goes out. 3 is the same size number
			// GetTexture2D uses to return middleTex.
			this.m_retryLoadMiddleImage = new Action(this.loadMiddleImageDeck);
			NetworkRequestManager.GetInstance().requestUserCardImage(requestCardList, 3, new NetworkRequestManager.ImageRequestDelegate(this.imageDelegate_M2));
		}
		else
		{
			// Nothing to fetch, so textures are copied and the caller notified synchronously.
			this.setMiddleImageToCardDataList();
			if (this.m_loadImageDelegate != null)
			{
				this.m_loadImageDelegate();
			}
		}
	}

	/// <summary>
	/// The card is stored in m_loadCardID so that loadImageMixExec takes no argument and can itself
	/// be stored as a retry Action.
	/// </summary>
	private void loadImageMix(int cardID)
	{
		this.m_middleLoadType = CardManager.MiddleImageLoadType.LOAD_MIX;
		this.m_loadCardID = cardID;
		this.loadImageMixExec();
	}

	/// <summary>
	/// On a cache miss (m_mixBaseTexture holds another cardID) it releases the old cached texture
	/// and requests the base card's middle image. On a hit it hands the cached texture to user
	/// cards of that kind that lack one. Either way, once nothing is pending, textures are copied
	/// into m_cardInfoList and m_loadImageDelegate fires.
	/// </summary>
	private void loadImageMixExec()
	{
		int base_id = this.m_loadCardID;
		if (this.m_mixBaseTexture.cardID != base_id)
		{
			if (this.m_mixBaseTexture.tex != null)
			{
				// unloadTexture only clears entries with deck order 0, so a deck card sharing the
				// old cardID keeps its texture.
				this.unloadTexture(this.m_mixBaseTexture.cardID);
			}
			ArrayList arrayList = new ArrayList();
			// Because entries are both deduplicated and required to match base_id, at most one
			// UserCardData, the first with that cardId, ends up in the list.
			foreach (UserCardData userCardData in this.userCardList)
			{
				bool flag = false;
				for (int i = 0; i < arrayList.Count; i++)
				{
					if (((UserCardData)arrayList[i]).cardId == userCardData.cardId)
					{
						flag = true;
						break;
					}
				}
				if (!flag)
				{
					if (userCardData.cardId == base_id)
					{
						arrayList.Add(userCardData);
					}
				}
			}
			Resources.UnloadUnusedAssets();
			// If no user card has base_id nothing is requested and control falls through to the
			// copy step below.
			if (arrayList.Count > 0)
			{
				this.m_retryLoadMiddleImage = new Action(this.loadImageMixExec);
				NetworkRequestManager.GetInstance().requestUserCardImage(arrayList, 3, new NetworkRequestManager.ImageRequestDelegate(this.imageDelegate_M2));
				return;
			}
		}
		else
		{
			// Cache hit: reuse the stored texture instead of downloading it again.
			foreach (UserCardData userCardData2 in this.userCardList)
			{
				if (userCardData2.cardId == this.m_mixBaseTexture.cardID && userCardData2.middle2Texture == null)
				{
					userCardData2.middle2Texture = this.m_mixBaseTexture.tex;
				}
			}
		}
		this.setMiddleImageToCardDataList();
		if (this.m_loadImageDelegate != null)
		{
			this.m_loadImageDelegate();
		}
	}

	private void loadImageEvol(int cardID)
	{
		this.m_middleLoadType = CardManager.MiddleImageLoadType.LOAD_EVOL;
		this.m_loadCardID = cardID;
		this.loadImageEvolExec();
	}

	/// <summary>
	/// Same miss path as loadImageMixExec. On a cache hit, however, it does not push the cached
	/// texture into user cards and goes straight to the copy step.
	/// </summary>
	private void loadImageEvolExec()
	{
		int base_id = this.m_loadCardID;
		if (this.m_evolBaseTexture.cardID != base_id)
		{
			if (this.m_evolBaseTexture.tex != null)
			{
				this.unloadTexture(this.m_evolBaseTexture.cardID);
			}
			ArrayList arrayList = new ArrayList();
			foreach (UserCardData userCardData in this.userCardList)
			{
				bool flag = false;
				for (int i = 0; i < arrayList.Count; i++)
				{
					if (((UserCardData)arrayList[i]).cardId == userCardData.cardId)
					{
						flag = true;
						break;
					}
				}
				if (!flag)
				{
					if (userCardData.cardId == base_id)
					{
						arrayList.Add(userCardData);
					}
				}
			}
			Resources.UnloadUnusedAssets();
			if (arrayList.Count > 0)
			{
				this.m_retryLoadMiddleImage = new Action(this.loadImageEvolExec);
				NetworkRequestManager.GetInstance().requestUserCardImage(arrayList, 3, new NetworkRequestManager.ImageRequestDelegate(this.imageDelegate_M2));
				return;
			}
		}
		this.setMiddleImageToCardDataList();
		if (this.m_loadImageDelegate != null)
		{
			this.m_loadImageDelegate();
		}
	}

	/// <summary>
	/// Clears the middle texture for one cardID on card infos and user cards whose deck order is 0;
	/// deck cards are left untouched.
	/// </summary>
	private void unloadTexture(int cardID)
	{
		if (this.m_cardInfoList != null)
		{
			for (int i = 0; i < this.m_cardInfoList.Length; i++)
			{
				if (this.m_cardInfoList[i].cardID == cardID && this.m_cardInfoList[i].getDeckOrder(0) == 0)
				{
					this.m_cardInfoList[i].middleTex = null;
				}
			}
		}
		foreach (UserCardData userCardData in this.userCardList)
		{
			if (userCardData.cardId == cardID && userCardData.deckOrder == 0)
			{
				userCardData.middle2Texture = null;
			}
		}
	}

	/// <summary>
	/// For each distinct cardId that has a middle2Texture in userCardList, the first such texture
	/// is assigned to every m_cardInfoList entry with that cardID. It also counts distinct kinds
	/// and remembers the last user-card index pushed. Example: user cards [A(tex), B(null),
	/// A(tex2), C(tex)] pushes A at 0, skips A at 2 and pushes C at 3. That gives textureCount 2
	/// and lastTextureIndex 3, so mix mode logs a warning and caches C.
	/// </summary>
	private void setMiddleImageToCardDataList()
	{
		int lastTextureIndex = 0;
		int textureCount = 0;
		ArrayList pushedCardIdList = new ArrayList();
		for (int i = 0; i < this.userCardList.Count; i++)
		{
			UserCardData userCardData = (UserCardData)this.userCardList[i];
			if (userCardData.middle2Texture != null)
			{
				bool alreadyPushed = false;
				for (int j = 0; j < pushedCardIdList.Count; j++)
				{
					if ((int)pushedCardIdList[j] == userCardData.cardId)
					{
						alreadyPushed = true;
						break;
					}
				}
				if (!alreadyPushed)
				{
					// m_cardInfoList must be non-null here; unlike loadMiddleImageDeck there is no
					// null guard.
					for (int k = 0; k < this.m_cardInfoList.Length; k++)
					{
						if (userCardData.cardId == this.m_cardInfoList[k].cardID)
						{
							this.m_cardInfoList[k].middleTex = userCardData.middle2Texture;
						}
					}
					lastTextureIndex = i;
					textureCount++;
					pushedCardIdList.Add(userCardData.cardId);
				}
			}
		}
		// Only one base texture is expected in mix or evolve mode, so more than one distinct
		// textured kind is logged as a warning.
		if (this.m_middleLoadType == CardManager.MiddleImageLoadType.LOAD_MIX)
		{
			if (textureCount > 1)
			{
				UnityEngine.Debug.LogWarning("Middle Texture Num : " + textureCount);
			}
			// When no user card has a texture, lastTextureIndex stays 0 and the first user card is cached. That
			// entry's texture can be null.
			this.m_mixBaseTexture.cardID = ((UserCardData)this.userCardList[lastTextureIndex]).cardId;
			this.m_mixBaseTexture.tex = ((UserCardData)this.userCardList[lastTextureIndex]).middle2Texture;
		}
		else if (this.m_middleLoadType == CardManager.MiddleImageLoadType.LOAD_EVOL)
		{
			if (textureCount > 1)
			{
				UnityEngine.Debug.LogWarning("Middle Texture Num : " + textureCount);
			}
			// Evolve mode caches the user card whose id equals EvolSetCardID[0] rather than the
			// last textured one. getUserCardIdx returns 0 when there is no match, which selects
			// the first user card.
			int userCardIdx = this.getUserCardIdx(this.EvolSetCardID[0]);
			this.m_evolBaseTexture.cardID = ((UserCardData)this.userCardList[userCardIdx]).cardId;
			this.m_evolBaseTexture.tex = ((UserCardData)this.userCardList[userCardIdx]).middle2Texture;
		}
	}

	/// <summary>
	/// Records the menu mode, then always rebuilds m_cardInfoList before moving to GoCardListInit.
	/// When isLoadCheck is set and any user card lacks a small texture, GoCardListInit is deferred
	/// until the small-image request finishes.
	/// </summary>
	private void NetWorkRequestDelegateToInit(int _mode, bool isLoadCheck = true)
	{
		this.MenuModeDump = _mode;
		bool flag = false;
		if (isLoadCheck)
		{
			foreach (UserCardData userCardData in this.userCardList)
			{
				// Unity's overloaded comparison also treats a destroyed texture as null, so such
				// cards trigger a reload too.
				if (!(userCardData.smallTexture != null))
				{
					flag = true;
					break;
				}
			}
		}
		if (flag)
		{
			this.UserCardData_Set();
			this.CardManagerNetworkRequest_UserCardImageData_S(new Action(this.GoCardListInit));
		}
		else
		{
			this.UserCardData_Set();
			this.GoCardListInit();
		}
	}

	/// <summary>
	/// Carries loaded textures from the old list into the new one before replacing it. Matching is
	/// by cardId, so any old copy of a card kind fills the small and middle textures of every new
	/// copy of that kind that lacks them. CardsCount is then resynced with the new list.
	/// </summary>
	private void NetWorkRequestDelegateToUserCardListSet(ArrayList userCardDataList)
	{
		for (int i = 0; this.userCardList != null && i < this.userCardList.Count; i++)
		{
			UserCardData userCardData = (UserCardData)this.userCardList[i];
			for (int j = 0; userCardDataList != null && j < userCardDataList.Count; j++)
			{
				UserCardData userCardData2 = (UserCardData)userCardDataList[j];
				if (userCardData2.cardId == userCardData.cardId)
				{
					if (userCardData2.smallTexture == null && userCardData.smallTexture != null)
					{
						userCardData2.smallTexture = userCardData.smallTexture;
					}
					if (userCardData2.middle2Texture == null && userCardData.middle2Texture != null)
					{
						userCardData2.middle2Texture = userCardData.middle2Texture;
					}
				}
			}
		}
		this.userCardList = userCardDataList;
		this.CardsCount = this.userCardList.Count;
	}

	/// <summary>
	/// Returns the position of the first user card with this id that has a small texture. When none
	/// matches it returns 0, which callers cannot tell apart from a real match at index 0.
	/// </summary>
	private int getUserCardIdxFilterSmallTex(int id)
	{
		int num = 0;
		foreach (UserCardData userCardData in this.userCardList)
		{
			if (userCardData.smallTexture != null && userCardData.id == id)
			{
				return num;
			}
			num++;
		}
		return 0;
	}

	/// <summary>
	/// Returns 0 when no user card has this id, the same as a match at the first position.
	/// </summary>
	private int getUserCardIdx(int id)
	{
		int num = 0;
		foreach (UserCardData userCardData in this.userCardList)
		{
			if (userCardData.id == id)
			{
				return num;
			}
			num++;
		}
		return 0;
	}

	/// <summary>
	/// A miss returns 0, which in m_cardInfoList is the empty placeholder slot that
	/// UserCardData_Set creates.
	/// </summary>
	private int getCardInfoIdx(int id)
	{
		for (int i = 0; i < this.m_cardInfoList.Length; i++)
		{
			if (this.m_cardInfoList[i].id == id)
			{
				return i;
			}
		}
		return 0;
	}

	public ArrayList getAfterlevelData()
	{
		return this.afterlevelData;
	}

	/// <summary>
	/// Sends the base card and the material list. DelegateMix receives the success result and
	/// DelegateMixError the failure state.
	/// </summary>
	public void CardManagerNetworkRequest_Mix()
	{
		NetworkRequestManager.GetInstance().requestCardCompo(this.MixBase_CardID, this.MixSozaiList_CardID, new NetworkRequestManager.CardCompoDelegate(this.DelegateMix), new NetworkRequestManager.CardCompoErrorDelegate(this.DelegateMixError));
	}

	/// <summary>
	/// Answer 0 abandons to the FATAL scene; any other answer resends the whole mix request with
	/// the current selections.
	/// </summary>
	private void DelegateMixError(int state)
	{
		UnityEngine.Debug.LogError("error:" + state);
		EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, state, delegate(int _result)
		{
			if (_result == 0)
			{
				EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
			}
			else
			{
				this.CardManagerNetworkRequest_Mix();
			}
		});
	}

	/// <summary>
	/// A negative result or missing composed or list data is routed to the error dialog. Otherwise
	/// result is the new money total. The composed stats are stored in AfterMixCardData in a fixed
	/// order (health, attack, level, experience, nowLvExp, nextExp, maxLv) that readers index by
	/// position. The user status refresh then continues the chain.
	/// </summary>
	private void DelegateMix(int result, ComposedCardData composed, ArrayList userCardDataList, ArrayList levelUpInfoDataArray)
	{
		UnityEngine.Debug.Log("RESULT:" + result);
		// Set before the validity check, so the icon refresh flag is raised even on the error
		// path.
		this.m_refreshIcon = true;
		if (result < 0 || composed == null || userCardDataList == null)
		{
			this.DelegateMixError(result);
			return;
		}
		this.UserMoney = result;
		this.NetWorkRequestDelegateToUserCardListSet(userCardDataList);
		ArrayList arrayList = new ArrayList();
		arrayList.Add(composed.health);
		arrayList.Add(composed.attack);
		arrayList.Add(composed.level);
		arrayList.Add(composed.experience);
		arrayList.Add(composed.nowLvExp);
		arrayList.Add(composed.nextExp);
		arrayList.Add(composed.maxLv);
		this.AfterMixCardData = arrayList;
		this.afterlevelData = levelUpInfoDataArray;
		EL_Singleton<PlayersStatus>.GetInstance().NetworkRequest_UserStatusData(new PlayersStatus.OnUserStatusDataCompleteDelegate(this.getUserStatus_MixDelegate));
	}

	private void getUserStatus_MixDelegate(int result)
	{
		UnityEngine.Debug.Log(result);
		if (result < 0)
		{
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, result, delegate(int _result)
			{
				if (_result == 0)
				{
					EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
				}
				else
				{
					EL_Singleton<PlayersStatus>.GetInstance().NetworkRequest_UserStatusData(new PlayersStatus.OnUserStatusDataCompleteDelegate(this.getUserStatus_MixDelegate));
				}
			});
		}
		else
		{
			// Builds image paths from the first dump_mix_before_count names in
			// beforeMixCardsMiddleName_dump and downloads them all in one request.
			string[] array = new string[this.dump_mix_before_count];
			for (int i = 0; i < this.dump_mix_before_count; i++)
			{
				array[i] = Cards.GetImagePath(this.beforeMixCardsMiddleName_dump[i]);
			}
			NetworkRequestManager.GetInstance().requestImagesByPath(array, new NetworkRequestManager.RecievedAllTextures(this.OnMixMiddleImagesByPathComplete), 0);
		}
	}

	/// <summary>
	/// On success the textures are kept in CardsMiddleTex_Dump and the screen fades out.
	/// OnMixFadeOutComplete finishes the mix. On failure the retry rebuilds the same path list.
	/// </summary>
	private void OnMixMiddleImagesByPathComplete(int result, Texture2D[] textureArray)
	{
		if (result < 0)
		{
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, result, delegate(int _result)
			{
				if (_result == 0)
				{
					EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
				}
				else
				{
					string[] array = new string[this.dump_mix_before_count];
					for (int i = 0; i < this.dump_mix_before_count; i++)
					{
						array[i] = Cards.GetImagePath(this.beforeMixCardsMiddleName_dump[i]);
					}
					NetworkRequestManager.GetInstance().requestImagesByPath(array, new NetworkRequestManager.RecievedAllTextures(this.OnMixMiddleImagesByPathComplete), 0);
				}
			});
		}
		else
		{
			this.CardsMiddleTex_Dump = textureArray;
			EL_Singleton<FaderManager>.GetInstance().FadeOut_Master(new FaderManager.OnFaderCompleteDelegate(this.OnMixFadeOutComplete));
		}
	}

	/// <summary>
	/// Clears both mix selections and switches to menu mode 2. UserCardData_Set must run before
	/// InitCardIconPage so the icons read the rebuilt card info.
	/// </summary>
	private void OnMixFadeOutComplete()
	{
		this.MixBaseClear();
		this.MixSubClear();
		this.IsMixAction = false;
		this.MenuModeDump = 2;
		this.MixMovInit();
		this.UserCardData_Set();
		this.InitCardIconPage(true);
	}

	public Texture2D get_afterEvoltex_middle()
	{
		return this.afterEvoltex_middle;
	}

	public Texture2D get_afterEvoltex_big()
	{
		return this.afterEvoltex_big;
	}

	public string get_after_evol_cardname()
	{
		return this.after_evol_cardname;
	}

	/// <summary>
	/// Stores the new money total and the evolved card's name and image names, then replaces
	/// userCardList. An evolved card that sits in a deck triggers a rebuild of the deck list and a
	/// small-image check before the status refresh. Otherwise the status refresh follows directly.
	/// </summary>
	private void DelegateEvol(int result, ComposedCardData composed, ArrayList userCardDataList)
	{
		UnityEngine.Debug.Log("----------===DelegateEvol===-------------");
		this.m_refreshIcon = true;
		this.UserMoney = result;
		UnityEngine.Debug.Log(composed.middleImg);
		UnityEngine.Debug.Log(composed.middleTexture);
		UnityEngine.Debug.Log(composed.bigImg);
		UnityEngine.Debug.Log(composed.bigTexture);
		// This reads m_cardInfoList through EvolSet[0] before the list is replaced and rebuilt, so
		// the favorite flag is cleared on the old base card.
		if (this.m_cardInfoList[this.EvolSet[0]].favorite > 0)
		{
			this.SetFavorite(this.EvolSet[0], false);
		}
		this.after_evol_cardname = composed.name;
		this.evolbigImagename_dump = composed.bigImg;
		this.evolMiddleImagename_dump = composed.middleImg;
		this.NetWorkRequestDelegateToUserCardListSet(userCardDataList);
		if (composed.deckOrder != 0)
		{
			ArrayList arrayList = new ArrayList();
			// Collects the first user card for each deck order 1 to 5, skipping absent orders.
			// Example: orders 1, 2 and 4 present gives three entries in that order.
			for (int i = 1; i <= 5; i++)
			{
				for (int j = 0; j < userCardDataList.Count; j++)
				{
					UserCardData userCardData = (UserCardData)userCardDataList[j];
					if (userCardData.deckOrder == i)
					{
						arrayList.Add(userCardData);
						break;
					}
				}
			}
			this.m_evolCardID = composed.cardId;
			EL_Singleton<GameManager>.GetInstance().SetUserDeckDataList(arrayList);
			this.loadEvolSmallImage();
		}
		else
		{
			EL_Singleton<PlayersStatus>.GetInstance().NetworkRequest_UserStatusData(new PlayersStatus.OnUserStatusDataCompleteDelegate(this.getUserStatus_EvolDelegate));
		}
	}

	/// <summary>
	/// Scans user cards of the evolved cardId. The first with a small texture ends the scan, and
	/// those before it are queued. If a texture was found the queue is ignored, the texture is
	/// given to card infos lacking one, and the status refresh starts. Otherwise the queued cards'
	/// small images (size 0) are requested.
	/// </summary>
	private void loadEvolSmallImage()
	{
		Texture2D texture2D = null;
		ArrayList arrayList = new ArrayList();
		foreach (UserCardData userCardData in this.userCardList)
		{
			if (userCardData.cardId == this.m_evolCardID)
			{
				if (userCardData.smallTexture != null)
				{
					texture2D = userCardData.smallTexture;
					break;
				}
				arrayList.Add(userCardData);
			}
		}
		if (texture2D == null)
		{
			NetworkRequestManager.GetInstance().requestUserCardImage(arrayList, 0, new NetworkRequestManager.ImageRequestDelegate(this.delegateLoadEvolSamllImage));
		}
		else
		{
			for (int i = 0; i < this.m_cardInfoList.Length; i++)
			{
				CardManager.CardInfo cardInfo = this.m_cardInfoList[i];
				if (cardInfo.cardID == this.m_evolCardID && cardInfo.smallTex == null)
				{
					cardInfo.smallTex = texture2D;
				}
			}
			EL_Singleton<PlayersStatus>.GetInstance().NetworkRequest_UserStatusData(new PlayersStatus.OnUserStatusDataCompleteDelegate(this.getUserStatus_EvolDelegate));
		}
	}

	/// <summary>
	/// Success goes straight to the status refresh; UserCardData_Set later copies the loaded small
	/// textures from the user cards into m_cardInfoList.
	/// </summary>
	private void delegateLoadEvolSamllImage(int result)
	{
		if (result < 0)
		{
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, result, delegate(int _result)
			{
				if (_result == 0)
				{
					EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
				}
				else
				{
					this.loadEvolSmallImage();
				}
			});
		}
		else
		{
			EL_Singleton<PlayersStatus>.GetInstance().NetworkRequest_UserStatusData(new PlayersStatus.OnUserStatusDataCompleteDelegate(this.getUserStatus_EvolDelegate));
		}
	}

	/// <summary>
	/// Success flags the evolve effect, clears both evolve selections and sets menu mode 3. It then
	/// rebuilds card info before the icon page.
	/// </summary>
	private void getUserStatus_EvolDelegate(int result)
	{
		if (result < 0)
		{
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, result, delegate(int _result)
			{
				if (_result == 0)
				{
					EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
				}
				else
				{
					EL_Singleton<PlayersStatus>.GetInstance().NetworkRequest_UserStatusData(new PlayersStatus.OnUserStatusDataCompleteDelegate(this.getUserStatus_EvolDelegate));
				}
			});
		}
		else
		{
			this.IsCardEvolEffect = true;
			this.EvolBaseClear();
			this.EvolSubClear();
			this.MenuModeDump = 3;
			this.UserCardData_Set();
			this.InitCardIconPage(true);
			UnityEngine.Debug.Log("RESULT:" + result);
		}
	}

	private void DelegateEvolError(int state)
	{
		UnityEngine.Debug.LogError("Fatal error:" + state);
		EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, state, delegate(int _result)
		{
			if (_result == 0)
			{
				EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
			}
			else
			{
				this.CardManagerNetworkRequest_Evol();
			}
		});
	}

	/// <summary>
	/// Logs the base and material IDs, then sends them. DelegateEvol handles success and
	/// DelegateEvolError handles failure.
	/// </summary>
	public void CardManagerNetworkRequest_Evol()
	{
		UnityEngine.Debug.Log("EvolBase_CardID ---- :" + this.EvolBase_CardID);
		for (int i = 0; i < this.EvolSozaiList_CardID.Count; i++)
		{
			UnityEngine.Debug.Log(i + "EvolSozaiList_CardID ---- :" + this.EvolSozaiList_CardID[i]);
		}
		NetworkRequestManager.GetInstance().requestCardEvolve(this.EvolBase_CardID, this.EvolSozaiList_CardID, new NetworkRequestManager.CardEvolveDelegate(this.DelegateEvol), new NetworkRequestManager.CardEvolveErrorDelegate(this.DelegateEvolError));
	}

	/// <summary>
	/// result becomes the new money total and userCardList is replaced before the user status
	/// refresh continues in getUserStatus_SellDelegate.
	/// </summary>
	private void DelegateSell(int count, int result, ArrayList userCardDataList)
	{
		UnityEngine.Debug.Log("RESULT:" + result);
		this.m_refreshIcon = true;
		this.UserMoney = result;
		this.NetWorkRequestDelegateToUserCardListSet(userCardDataList);
		EL_Singleton<PlayersStatus>.GetInstance().NetworkRequest_UserStatusData(new PlayersStatus.OnUserStatusDataCompleteDelegate(this.getUserStatus_SellDelegate));
	}

	private void getUserStatus_SellDelegate(int result)
	{
		UnityEngine.Debug.Log("RESULT:" + result);
		if (result < 0)
		{
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, result, delegate(int _result)
			{
				if (_result == 0)
				{
					EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
				}
				else
				{
					EL_Singleton<PlayersStatus>.GetInstance().NetworkRequest_UserStatusData(new PlayersStatus.OnUserStatusDataCompleteDelegate(this.getUserStatus_SellDelegate));
				}
			});
		}
		else
		{
			// Menu mode 4; IsSellAction is only cleared after the icon page has been rebuilt from
			// the new card info.
			this.SELL_SOUND = true;
			this.SellParamInit();
			this.MenuModeDump = 4;
			this.UserCardData_Set();
			this.InitCardIconPage(true);
			this.IsSellAction = false;
		}
	}

	private void DelegateSellError(int state)
	{
		UnityEngine.Debug.LogError("Fatal error:" + state);
		EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, state, delegate(int _result)
		{
			if (_result == 0)
			{
				EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
			}
			else
			{
				this.CardManagerNetworkRequest_Sell();
			}
		});
	}

	public void CardManagerNetworkRequest_Sell()
	{
		NetworkRequestManager.GetInstance().requestCardSell(this.SellCardList_CardID, new NetworkRequestManager.CardSellDelegate(this.DelegateSell), new NetworkRequestManager.CardSellErrorDelegate(this.DelegateSellError));
	}

	/// <summary>
	/// in_id indexes m_cardInfoList, where 0 is the placeholder slot. Only size 3 returns the
	/// middle texture; 0, 1, 2 and any other value return the small one.
	/// </summary>
	public Texture2D GetTexture2D(int in_id, int in_size)
	{
		if (in_id >= this.m_cardInfoList.Length)
		{
			return null;
		}
		switch (in_size)
		{
		case 0:
			return this.m_cardInfoList[in_id].smallTex;
		case 1:
		case 2:
		default:
			return this.m_cardInfoList[in_id].smallTex;
		case 3:
			return this.m_cardInfoList[in_id].middleTex;
		}
	}

	/// <summary>
	/// Returns the small texture whatever in_size is.
	/// </summary>
	public Texture2D GetTextureEvolSozai(int in_id, int in_size)
	{
		if (in_id >= this.m_cardInfoList.Length)
		{
			return null;
		}
		if (in_size == 0)
		{
			return this.m_cardInfoList[in_id].smallTex;
		}
		return this.m_cardInfoList[in_id].smallTex;
	}

	/// <summary>
	/// Rebuilds m_cardInfoList with one slot more than the card count. Slot 0 stays a blank
	/// CardInfo and user card i-1 fills slot i. Mix, evolve and sell markers are reset to 0 on
	/// every rebuild, and favorites come from PlayersStatus. Textures are copied as references, and
	/// a missing skill gets SKILL_TYPE_INVALID.
	/// </summary>
	private void UserCardData_Set()
	{
		UnityEngine.Debug.Log("UserCardData_Set");
		float realtimeSinceStartup = Time.realtimeSinceStartup;
		// getCardsCount must not exceed userCardList's length, since the loop reads userCardList[i
		// - 1] up to that count.
		this.m_cardInfoList = new CardManager.CardInfo[this.getCardsCount() + 1];
		this.m_cardInfoList[0] = new CardManager.CardInfo();
		for (int i = 1; i <= this.getCardsCount(); i++)
		{
			UserCardData userCardData = (UserCardData)this.userCardList[i - 1];
			this.m_cardInfoList[i] = new CardManager.CardInfo();
			this.m_cardInfoList[i].name = userCardData.name;
			this.m_cardInfoList[i].id = userCardData.id;
			this.m_cardInfoList[i].cardID = userCardData.cardId;
			this.m_cardInfoList[i].charaID = userCardData.charaId;
			this.m_cardInfoList[i].rarity = userCardData.rarity;
			this.m_cardInfoList[i].type = userCardData.attr;
			this.m_cardInfoList[i].cost = userCardData.cost;
			this.m_cardInfoList[i].race = userCardData.race;
			this.m_cardInfoList[i].isNew = userCardData.status;
			this.m_cardInfoList[i].nowLv = userCardData.level;
			this.m_cardInfoList[i].maxLv = userCardData.maxLv;
			this.m_cardInfoList[i].nowHp = userCardData.health;
			this.m_cardInfoList[i].maxHp = userCardData.maxHealth;
			this.m_cardInfoList[i].attack = userCardData.attack;
			this.m_cardInfoList[i].totalExp = userCardData.experience;
			this.m_cardInfoList[i].nextExp = userCardData.nextExp;
			this.m_cardInfoList[i].nowExp = userCardData.nowLvExp;
			this.m_cardInfoList[i].price = userCardData.price;
			this.m_cardInfoList[i].favorite = ((!EL_Singleton<PlayersStatus>.GetInstance().chkFavoriteCard(userCardData.id)) ? 0 : 1);
			this.m_cardInfoList[i].setDeckOrder(userCardData.deckOrder, 0);
			this.m_cardInfoList[i].mixParam = 0;
			this.m_cardInfoList[i].evolParam = 0;
			this.m_cardInfoList[i].sellParam = 0;
			this.m_cardInfoList[i].compoCostRatio = userCardData.compoCostRatio;
			this.m_cardInfoList[i].finalCompoExp = userCardData.final_compoExp;
			this.m_cardInfoList[i].finalAttrCompoExp = userCardData.final_attributeExp;
			this.m_cardInfoList[i].imageNameBig = userCardData.getBigImageName();
			this.m_cardInfoList[i].imageNameMiddle = userCardData.getMiddleImageName();
			this.m_cardInfoList[i].smallTex = userCardData.smallTexture;
			this.m_cardInfoList[i].middleTex = userCardData.middle2Texture;
			if (userCardData.answerSkillData != null)
			{
				this.m_cardInfoList[i].skillTypeAS = userCardData.answerSkillData.type;
				this.m_cardInfoList[i].skillNameAS = userCardData.answerSkillData.name;
				this.m_cardInfoList[i].skillTextAS = userCardData.answerSkillData.text;
			}
			else
			{
				this.m_cardInfoList[i].skillTypeAS = this.SKILL_TYPE_INVALID;
			}
			if (userCardData.spSkillData != null)
			{
				this.m_cardInfoList[i].skillTypeSP = userCardData.spSkillData.type;
				this.m_cardInfoList[i].skillNameSP = userCardData.spSkillData.name;
				this.m_cardInfoList[i].skillTextSP = userCardData.spSkillData.text;
			}
			else
			{
				this.m_cardInfoList[i].skillTypeSP = this.SKILL_TYPE_INVALID;
			}
			this.m_cardInfoList[i].evolNextID = userCardData.nextEvoCardId;
			this.m_cardInfoList[i].evolMax = userCardData.evoMax;
			this.m_cardInfoList[i].evolNo = userCardData.evoNow;
			this.m_cardInfoList[i].evolMoney = userCardData.nextEvoMoney;
			this.m_cardInfoList[i].evolSozai = userCardData.requiredCardIdArray;
			this.m_cardInfoList[i].evolSozaiName = userCardData.requiredCardNameArray;
			this.m_cardInfoList[i].evolSozaiAttr = userCardData.requiredCardAttrArray;
			this.m_cardInfoList[i].evolSozaiRarity = userCardData.requiredCardRarelityArray;
		}
		float realtimeSinceStartup2 = Time.realtimeSinceStartup;
		// Elapsed real time in milliseconds; a 0.0125 s gap logs 12.5ms.
		UnityEngine.Debug.Log("card info copy time : " + (realtimeSinceStartup2 - realtimeSinceStartup) * 1000f + "ms");
	}

	/// <summary>
	/// Returns early while the tutorial status is 21 or below, during a submit-back, or while touch
	/// is locked. Back navigation is disabled until closeSortDialog. An existing dialog is
	/// destroyed first so only one instance exists, and the new one is parented under this object
	/// at unit scale.
	/// </summary>
	public void openSortDialog()
	{
		if (EL_Singleton<CardTutorial>.GetInstance().getTutorialStatus() <= 21)
		{
			return;
		}
		if (EL_Singleton<CardManager>.GetInstance().GetIsSubmitBack())
		{
			return;
		}
		if (EL_Singleton<CardManager>.GetInstance().isTouchLocked())
		{
			return;
		}
		this.m_isBackEnable = false;
		if (this.m_sortDialog != null)
		{
			UnityEngine.Object.Destroy(this.m_sortDialog);
		}
		this.m_sortDialog = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Card/SortDialog"));
		this.m_sortDialog.gameObject.transform.parent = base.gameObject.transform;
		this.m_sortDialog.transform.localPosition = new UnityEngine.Vector3(0f, 0f, -361f);
		this.m_sortDialog.gameObject.transform.localScale = UnityEngine.Vector3.one;
		((CardSortCtrl)this.m_sortDialog.GetComponent(typeof(CardSortCtrl))).initialize();
	}

	/// <summary>
	/// Destroys the dialog and re-enables back navigation that openSortDialog disabled.
	/// </summary>
	public void closeSortDialog()
	{
		UnityEngine.Object.Destroy(this.m_sortDialog);
		this.m_sortDialog = null;
		this.m_isBackEnable = true;
	}

	public bool getSortAscending()
	{
		return this.m_ascending;
	}

	/// <summary>
	/// Returns true only when the value changed; PlayersStatus is updated only in that case.
	/// </summary>
	public bool setSortAscending(bool isAscending)
	{
		if (this.m_ascending == isAscending)
		{
			return false;
		}
		this.m_ascending = isAscending;
		EL_Singleton<PlayersStatus>.GetInstance().SetCardAscendingMode(isAscending);
		return true;
	}

	/// <summary>
	/// When isCardSortInit is set, sortObject is skipped once and the flag cleared; otherwise the
	/// cards are sorted. Both paths then clear IsSortStart, re-initialise the card list and icon
	/// page, and release the touch lock last.
	/// </summary>
	public void SortInit()
	{
		if (!this.isCardSortInit)
		{
			this.sortObject();
		}
		else
		{
			this.isCardSortInit = false;
		}
		this.IsSortStart = false;
		this.CardList_Init(true);
		this.InitCardIconPage(false);
		this.m_touchLock = false;
	}
}
