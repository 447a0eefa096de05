/*
 * Drives card mixing. Enter loads card data and builds a MixCardWindow whose close calls Exit, and
 * the window asks this singleton for cost, experience and cover state. RequestMixData sends the
 * base (index 0 of m_infosBuff) with the remaining cards as materials. On success the inventory is
 * updated, small images reloaded, user status refreshed, middle images loaded and the mix
 * animation played, after which OnCompleteMixAnimation invokes the callback given to
 * RequestMixData. Network failures open a dialog where a close result of 0 goes to the FATAL scene
 * and anything else retries that step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MixCardScene : EL_Singleton<MixCardScene>
{
	/// <summary>
	/// Awakening skill levels before and after a mix, as reported with the mix result.
	/// </summary>
	public class AwakeLevelUpInfo
	{
		public bool isAwakeSkillUp;

		public int oldAwakeSkillLevel;

		public int newAwakeSkillLevel;

		public AwakeLevelUpInfo(bool isAwakeSkillUp, int oldAwakeSkillLevel, int newAwakeSkillLevel)
		{
			this.isAwakeSkillUp = isAwakeSkillUp;
			this.oldAwakeSkillLevel = oldAwakeSkillLevel;
			this.newAwakeSkillLevel = newAwakeSkillLevel;
		}
	}

	private Action m_onExit;

	private MixCardWindow m_window;

	private EditCardInfo m_leaderInfo;

	private Action<EditCardInfo> m_onCompleteLeaderMiddleImage;

	private ArrayList m_afterLevelData;

	private MixCardScene.AwakeLevelUpInfo m_awakeLevelUpInfo;

	private EditCardInfo m_mixedInfo;

	private Action m_onCompleteRequestMixData;

	private EditCardInfo[] m_infosBuff;

	private Action m_onCompleteRequestMixImage;

	private EditCardManager Manager
	{
		get
		{
			return EL_Singleton<EditCardManager>.GetInstance();
		}
	}

	protected override void Initialize()
	{
	}

	public void Refresh()
	{
		this.m_window.Refresh();
	}

	public void Enter(Action onExit)
	{
		this.m_onExit = onExit;
		// Only after card info arrives is the top menu removed, the window built and the fade-in
		// started.
		this.Manager.RequestCardInfo(delegate
		{
			EL_Singleton<GameManager>.GetInstance().DestroyTopMenu();
			this.SetupEditWindow();
			EL_Singleton<FaderManager>.GetInstance().FadeIn_Master(null);
			this.Manager.DestoryCategoryWindow();
		});
	}

	private void SetupEditWindow()
	{
		this.m_window = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/EditCard/Mix/MixCardWindow"))).GetComponent<MixCardWindow>();
		this.m_window.transform.parent = this.Manager.transform;
		this.m_window.transform.localPosition = new Vector3(0f, 0f, -100f);
		this.m_window.Initialize(new Action(this.Exit));
	}

	public void Exit()
	{
		UnityEngine.Object.Destroy(this.m_window.gameObject);
		this.m_window = null;
		if (this.m_onExit != null)
		{
			this.m_onExit.Invoke();
			this.m_onExit = null;
		}
	}

	public bool IsPayableCostMoney(int totalCost)
	{
		return totalCost <= EL_Singleton<PlayersStatus>.GetInstance().Money;
	}

	public int CalcTotalCost(EditCardInfo baseInfo, int materialCount)
	{
		// Per-material cost is ceil((30 + cost) × nowLv × 2 × compoCostRatio); cost 10, level 5
		// and ratio 1.0 give 40 × 10 = 400, so three materials cost 1200.
		int num = Mathf.CeilToInt((float)((30 + baseInfo.cost) * (baseInfo.nowLv * 2)) * baseInfo.compoCostRatio);
		return num * materialCount;
	}

	public int CalcExp(EditCardInfo baseInfo, EditCardInfo[] materials)
	{
		if (baseInfo == null)
		{
			return 0;
		}
		float num = 0f;
		// Materials of the base's type add finalAttrCompoExp, others finalCompoExp; the float sum
		// is rounded up, so 12.3 + 8.5 = 20.8 gives 21.
		foreach (EditCardInfo editCardInfo in materials)
		{
			if (editCardInfo.type == baseInfo.type)
			{
				num += editCardInfo.finalAttrCompoExp;
			}
			else
			{
				num += editCardInfo.finalCompoExp;
			}
		}
		return Mathf.CeilToInt(num);
	}

	public bool IsSelectBaseStep()
	{
		return this.m_window.IsSelectBaseStep();
	}

	public void RequestLeaderMiddleImage(EditCardInfo info, Action<EditCardInfo> onComplete)
	{
		this.m_leaderInfo = info;
		this.m_onCompleteLeaderMiddleImage = onComplete;
		EL_Singleton<EditCardManager>.GetInstance().RequestImageMiddle(new EditCardInfo[]
		{
			this.m_leaderInfo
		}, new Action(this.OnCompleteLeaderMiddleImage));
	}

	private void OnCompleteLeaderMiddleImage()
	{
		// Unused assets are unloaded before the leader info stored by RequestLeaderMiddleImage
		// goes to its callback.
		Resources.UnloadUnusedAssets();
		this.m_onCompleteLeaderMiddleImage.Invoke(this.m_leaderInfo);
	}

	public EditCardInfo GetInfoByIndex(int num)
	{
		// Indexes past the end give null; num must not be negative.
		if (num >= this.m_infosBuff.Length)
		{
			return null;
		}
		return this.m_infosBuff[num];
	}

	public int GetMixCount()
	{
		return this.m_infosBuff.Length;
	}

	public EditCardInfo GetBeforeMixBase()
	{
		return this.m_infosBuff[0];
	}

	public EditCardInfo GetAfterMixBase()
	{
		return this.m_mixedInfo;
	}

	public ArrayList GetAfterLevelData()
	{
		return this.m_afterLevelData;
	}

	public MixCardScene.AwakeLevelUpInfo GetAwakeLevelUpInfo()
	{
		return this.m_awakeLevelUpInfo;
	}

	public void RequestMixData(EditCardInfo[] infos, Action onComplete)
	{
		this.m_infosBuff = infos;
		this.m_onCompleteRequestMixData = onComplete;
		ArrayList arrayList = new ArrayList();
		// Every card after index 0 is a material; the base id goes as a separate argument.
		foreach (EditCardInfo editCardInfo in Enumerable.Skip<EditCardInfo>(this.m_infosBuff, 1))
		{
			arrayList.Add(editCardInfo.id);
		}
		NetworkRequestManager.GetInstance().requestCardCompo(this.m_infosBuff[0].id, arrayList, new NetworkRequestManager.CardCompoDelegate(this.OnMixDataComplete), new NetworkRequestManager.CardCompoErrorDelegate(this.OnMixDataError));
	}

	private void OnMixDataError(int result)
	{
		EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, result, delegate(int r)
		{
			if (r == 0)
			{
				EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
			}
			else
			{
				// A retry resends the same cards with the same completion callback.
				this.RequestMixData(this.m_infosBuff, this.m_onCompleteRequestMixData);
			}
		});
	}

	private void OnMixDataComplete(int result, ComposedCardData mixed, ArrayList userCardDataList, ArrayList levelUpInfoDataArray, bool isAwakeSkillUp, int oldAwakeSkillLevel, int newAwakeSkillLevel)
	{
		// A negative result or a missing card payload is handled the same as a network error.
		if (result < 0 || mixed == null || userCardDataList == null)
		{
			this.OnMixDataError(result);
			return;
		}
		// The base and all materials are listed by cardID and passed to the small-image reload
		// below as ids not to release.
		List<int> noReleaseCardIds = new List<int>();
		if (this.m_infosBuff != null && this.m_infosBuff.Length > 0)
		{
			foreach (EditCardInfo editCardInfo in this.m_infosBuff)
			{
				noReleaseCardIds.Add(editCardInfo.cardID);
			}
		}
		ArrayList _userCardDataList = userCardDataList;
		// The mixed result is applied only when TryRequestDoneMixTutorialStep calls back.
		EL_Singleton<EditCardTutorialManager>.GetInstance().TryRequestDoneMixTutorialStep(delegate
		{
			this.m_mixedInfo = new EditCardInfo(mixed);
			if (this.m_infosBuff != null && Enumerable.Count<EditCardInfo>(this.m_infosBuff) > 0)
			{
				List<int> list = new List<int>();
				foreach (EditCardInfo editCardInfo2 in Enumerable.Skip<EditCardInfo>(this.m_infosBuff, 1))
				{
					list.Add(editCardInfo2.id);
				}
				// Material ids (everything after the base) leave the inventory, the server's card
				// list is applied through ReplaceCardInfos, deck order is rebuilt and the current
				// sort reapplied.
				EL_Singleton<EditCardManager>.GetInstance().RemoveCardInfos(list);
				EL_Singleton<EditCardManager>.GetInstance().ReplaceCardInfos(_userCardDataList);
				EL_Singleton<EditCardManager>.GetInstance().RefreshDeckOrder();
				EL_Singleton<EditCardManager>.GetInstance().Sort(EL_Singleton<EditCardManager>.GetInstance().GetSortType());
			}
			this.m_afterLevelData = levelUpInfoDataArray;
			this.m_awakeLevelUpInfo = new MixCardScene.AwakeLevelUpInfo(isAwakeSkillUp, oldAwakeSkillLevel, newAwakeSkillLevel);
			EL_Singleton<EditCardManager>.GetInstance().RequestImageSmallNearCurrentInventoryPage(delegate
			{
				// The user status refresh runs after the image reload, and its result goes to
				// OnRequestMixImage.
				EL_Singleton<PlayersStatus>.GetInstance().NetworkRequest_UserStatusData(new PlayersStatus.OnUserStatusDataCompleteDelegate(this.OnRequestMixImage));
			}, true, noReleaseCardIds.ToArray());
		});
	}

	private void OnRequestMixImage(int result)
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
					EL_Singleton<PlayersStatus>.GetInstance().NetworkRequest_UserStatusData(new PlayersStatus.OnUserStatusDataCompleteDelegate(this.OnRequestMixImage));
				}
			});
			return;
		}
		// The completion given to RequestMixData is carried on here and stored as
		// m_onCompleteRequestMixImage.
		this.RequestMixImage(this.m_infosBuff, this.m_onCompleteRequestMixData);
	}

	private void RequestMixImage(EditCardInfo[] infos, Action onComplete)
	{
		this.m_onCompleteRequestMixImage = onComplete;
		this.m_infosBuff = infos;
		// With no cards there is nothing to load, so the callback is invoked at once.
		if (infos == null || infos.Length == 0)
		{
			Debug.LogWarning("no need to request");
			onComplete.Invoke();
			return;
		}
		EL_Singleton<EditCardManager>.GetInstance().RequestImageMiddleWithFrame(this.m_infosBuff, new Action(this.OnCompleteRequestMixImage));
	}

	private void OnCompleteRequestMixImage()
	{
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.BGM.Gacha);
		GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Card/_Hoshi/Gousei_mov"));
		gameObject.transform.parent = base.transform;
		gameObject.transform.localPosition = Vector3.zero;
		gameObject.transform.localScale = Vector3.one;
		// The UI camera is disabled while the animation prefab runs under this object.
		EL_Singleton<GameManager>.GetInstance().UICamera.enabled = false;
		EL_Singleton<FaderManager>.GetInstance().FadeIn_Master(null);
	}

	public void OnCompleteMixAnimation()
	{
		EL_Singleton<EditCardManager>.GetInstance().ReleaseMiddleCardTexture();
		Resources.UnloadUnusedAssets();
		// Runs the completion stored by RequestMixImage once middle textures are released.
		this.m_onCompleteRequestMixImage.Invoke();
	}

	public bool IsBaseCard(EditCardInfo cardInfo)
	{
		return this.m_window.IsBaseCard(cardInfo);
	}

	public bool IsMaterialCard(EditCardInfo cardInfo)
	{
		return this.m_window.IsMaterialCard(cardInfo);
	}
}
