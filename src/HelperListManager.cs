/*
 * Builds a scrolling list of helper rows and gates what their presses do. A row press goes to the
 * caller's delegate. A card press loads two card images and opens a card status view on the
 * overlay camera. Both are ignored while an image load is running (loadingTexture) or a status
 * view is open (currentHelper is set). CloseList, HiddenItem and Reposition animate rows chosen by
 * user id; CloseList stores the chosen row's y so Reposition can return it there. While a status
 * view is open, the class listens to DialogManager events and counts nested dialogs to decide
 * which GUI camera is active.
 */
using UnityEngine;

public class HelperListManager : ScrollList {

	public delegate void OnHelperPressedDelegate(HelperData helperData);

	[SerializeField] private GameObject listItemPrefab;
	[SerializeField] private Camera overlayCamera;

	private OnHelperPressedDelegate _pressedDelegate;
	private Texture2D _midTexture;
	private Texture2D _bigTexture;
	private bool loadingTexture = false;
	private HelperData currentHelper = null;
	private float currentHelperY = 0f;

	private int dialogCount = 0;
	
	public void SetHelperListData(HelperData[] helperData, OnHelperPressedDelegate pressedDelegate)
	{
		for (int n=0; n<helperData.Length; n++)
		{
			// Each row is created from a Resources prefab, placed by its index, filled and added
			// to the list; the swipe range is set only after all rows exist.
			ScrollListItem script = ((GameObject)Instantiate(Resources.Load("Prefabs/Stage/HelperListItem"))).GetComponent<ScrollListItem>();
			FixScrollItemPosition(script.gameObject, n);
			SetListItem(script, helperData[n]);
			m_scrollObjList.Add(script);
		}
		SetupSwipeRange();

		// The row callbacks read _pressedDelegate when pressed, not when created, so storing it
		// after the loop still reaches every row.
		_pressedDelegate = pressedDelegate;
	}
	
	private void SetListItem(ScrollListItem item, HelperData data)
	{
		HelperListItem script = item as HelperListItem;
		if(script != null)
		{
			script.SetData(data,
			               delegate(HelperData helperData) 
			{
				// Presses are dropped while a texture load is running or a status view is open, so
				// only one view can be open at a time.
				if(!loadingTexture && currentHelper == null)
				{
					_pressedDelegate(helperData);
				}
			},
			               delegate(HelperData helperData) 
			{
				if(!loadingTexture && currentHelper == null)
				{
					RequestOpenHelperCardStatus(helperData);
				}
			});
		}
	}
	
	public void CloseScaleAnimation()
	{
		// Shrinks the list root to zero height over 0.15 s and hides the scroll bar.
		iTween.ScaleTo(m_scrollListRoot, iTween.Hash("y", 0, "time", 0.15f, "easetype", iTween.EaseType.easeInOutQuad));
		m_scrollBarRoot.gameObject.SetActive(false);
	}

	public void CloseList(float time, int targetUserId, float targetY)
	{
		// The scrolled length is subtracted before targetY is used as a local y; for example
		// targetY 100 with 40 scrolled moves the row to 60.
		targetY -= GetScrolledLength();

		for (int i=0; i<m_scrollObjList.Count; i++)
		{
			HelperListItem item = (HelperListItem)m_scrollObjList[i];
			if(item.GetHelperData().status.userId == targetUserId)
			{
				// The row's starting y is kept for Reposition. If several rows share the id, the
				// last one's y wins; if none match, the old value stays.
				currentHelperY = ((ScrollListItem)m_scrollObjList[i]).transform.localPosition.y;
				iTween.MoveTo(((ScrollListItem)m_scrollObjList[i]).gameObject, iTween.Hash("y", targetY, "islocal", true, "time", time, "easetype", iTween.EaseType.easeInOutQuad));
			}
			else
			{
				// Every other row slides to local x 600.
				iTween.MoveTo(((ScrollListItem)m_scrollObjList[i]).gameObject, iTween.Hash("x", 600f, "islocal", true, "time", time, "easetype", iTween.EaseType.easeInOutQuad));
			}
		}
		m_scrollBarRoot.gameObject.SetActive(false);
	}

	public void HiddenItem(float time, int targetUserId)
	{
		foreach(ScrollListItem item in m_scrollObjList)
		{
			HelperListItem script = (HelperListItem)item;
			if(script.GetHelperData().status.userId == targetUserId)
			{
				iTween.MoveTo(script.gameObject, iTween.Hash("x", 600f, "islocal", true, "time", time, "easetype", iTween.EaseType.easeInOutQuad));
				// Only the first row with the id is moved.
				break;
			}
		}
	}

	public void Reposition(float time, int selectedUserId)
	{
		for (int i=0; i<m_scrollObjList.Count; i++)
		{
			HelperListItem item = (HelperListItem)m_scrollObjList[i];
			if(item.GetHelperData().status.userId == selectedUserId)
			{
				// Undoes CloseList: the selected row goes back to the stored y and the others
				// return to x 0.
				iTween.MoveTo(((ScrollListItem)m_scrollObjList[i]).gameObject, iTween.Hash("y", currentHelperY, "islocal", true, "time", time, "easetype", iTween.EaseType.easeInOutQuad));
			}
			else
			{
				iTween.MoveTo(((ScrollListItem)m_scrollObjList[i]).gameObject, iTween.Hash("x", 0f, "islocal", true, "time", time, "easetype", iTween.EaseType.easeInOutQuad));
			}
		}
		m_scrollBarRoot.gameObject.SetActive(true);
	}

	private void RequestOpenHelperCardStatus(HelperData helperData)
	{
		// Index 0 holds the middle image and index 1 the big image; rarity 9 and above takes the
		// middle image from the extra image path.
		string[] paths = new string[]{Cards.GetImagePath(helperData.leaderCard.middleImg), Cards.GetImagePath(helperData.leaderCard.bigImg)};

		if(helperData.leaderCard.rarity >= 9)
		{
			paths[0] = Cards.GetExtraImagePath(helperData.leaderCard.middleImg);
		}

		// Set before the request and cleared in its callback after the view opens, so presses stay
		// blocked for the whole load.
		loadingTexture = true;
		NetworkRequestManager.GetInstance().requestImagesByPath(paths, (int result, Texture2D[] textureArray)=> {
			// With fewer than two textures returned, 1×1 blank textures are used so the view still
			// opens.
			if(textureArray.Length >= 2)
			{
				OpenHelperCardStatus(helperData, textureArray[0], textureArray[1]);
			}
			else
			{
				OpenHelperCardStatus(helperData, new Texture2D(1, 1), new Texture2D(1, 1));
			}
			
			loadingTexture = false;
		}, 0);
	}

	private void OpenHelperCardStatus(HelperData helperData, Texture2D midTexture, Texture2D bigTexture)
	{
		try
		{
			// The list may be destroyed before the load finishes. A destroyed Unity object
			// compares equal to null and may throw MissingReferenceException when touched; either
			// way nothing is opened.
			if(this.gameObject == null || overlayCamera == null)
			{
				return;
			}
		}
		catch (MissingReferenceException)
		{
			return;
		}

		_midTexture = midTexture;
		_bigTexture = bigTexture;
		
		GameObject cardStatusViewPrefab = (GameObject)Instantiate(Resources.Load("Prefabs/Card/cardstatusview"));
		cardStatusViewPrefab.transform.parent = this.gameObject.transform;
		// Subtracting (0, 0, -500) places the view 500 units further along +z than the overlay
		// camera.
		cardStatusViewPrefab.transform.position = overlayCamera.transform.position - new Vector3(0f, 0f, -500f);
		cardStatusViewPrefab.transform.localScale = Vector3.one;
		
		
		cardStatusView.SetupInfo setupInfo = new cardStatusView.SetupInfo();
		UserDeckData data = helperData.leaderCard;
		setupInfo.lv_now = data.level;
		setupInfo.lv_max = data.maxLv;
		// No experience values or card number are passed for a helper card: both exp fields get -1
		// and cardNo gets 0.
		setupInfo.exp_now = -1;
		setupInfo.exp_next = -1;
		setupInfo.hp = (int)data.health;
		setupInfo.atk = (int)data.attack;
		setupInfo.cost = data.cost;
		setupInfo.cardNo = 0;
		setupInfo.elem = data.attr;
		setupInfo.evolNum = data.evoNow;
		setupInfo.evolMax = data.evoMax;
		setupInfo.name = data.name;
		setupInfo.card = midTexture;
		setupInfo.bigImage = bigTexture;
		setupInfo.breedName = data.breedName;
		setupInfo.awakeSkillLevel = data.awakeSkillLevel;
		setupInfo.awakeSkills = data.AwakeSkills;
		setupInfo.hpAddition = data.healthAddition;
		setupInfo.atkAddition = data.attackAddition;
		setupInfo.costBoost = data.costBonus;
		setupInfo.rarity = data.rarity;
		// Uses the same rarity test as the image path choice, so the extra flag matches the middle
		// image loaded.
		setupInfo.isExtra = (helperData.leaderCard.rarity>=9);
		
		if(data.answerSkillData != null)
		{
			setupInfo.skill_1 = data.answerSkillData.name;
			setupInfo.skill_1_detail = data.answerSkillData.text;
		}
		else
		{
			setupInfo.skill_1 = GameString.GetString("GACHA_SKILL_NONE");
			setupInfo.skill_1_detail = string.Empty;
		}
		
		if(data.spSkillData != null)
		{
			setupInfo.skill_2 = data.spSkillData.name;
			setupInfo.skill_2_detail = data.spSkillData.text;
			setupInfo.skill_2_timing = (int)data.spSkillData.timing;
		}
		else
		{
			setupInfo.skill_2 = GameString.GetString("GACHA_SKILL_NONE");
			setupInfo.skill_2_detail = string.Empty;
			setupInfo.skill_2_timing = 0;
		}
		setupInfo.race = data.race;
		
		cardStatusViewPrefab.GetComponent<cardStatusView>().Setup(setupInfo,
		                                                          new cardStatusView.OnCloseCompleteDelegate(OnCardStatusViewCloseComplete),
		                                                          cardStatusView.TYPE.HELPER_SELECT,
		                                                          null);
		// The GUI controller uses the overlay camera while the view is open;
		// OnCardStatusViewCloseComplete resets it.
		EL_Singleton<EX2D_GUIController>.GetInstance().SetGUICamera(overlayCamera);
		EL_Singleton<DialogManager>.GetInstance().OnOpenDialogEvent += OnOpenDialog;
		EL_Singleton<DialogManager>.GetInstance().OnCloseDialogEvent += OnCloseDialog;
		// The awake-info dialog opened from the view goes through the same counter as
		// DialogManager dialogs.
		cardStatusViewPrefab.GetComponent<cardStatusView>().SetAwakeInfoDialogDelegate(()=>{
			OnOpenDialog();
		}, () => {
			OnCloseDialog();
		});
		
		// Set last, so presses stay blocked from here until the view reports it has closed.
		currentHelper = helperData;
	}
	
	private void OnCardStatusViewCloseComplete(int result)
	{
		// Undoes the setup from OnCardStatusViewCloseComplete's opening: camera reset, both
		// textures destroyed, and the dialog listeners removed.
		EL_Singleton<EX2D_GUIController>.GetInstance().ResetGUICamera();
		Utils.DestroyTexture(ref _midTexture);
		Utils.DestroyTexture(ref _bigTexture);
		EL_Singleton<DialogManager>.GetInstance().OnOpenDialogEvent -= OnOpenDialog;
		EL_Singleton<DialogManager>.GetInstance().OnCloseDialogEvent -= OnCloseDialog;
		
		// The helper is passed on only when result is 0x01 and no other load is running;
		// currentHelper is cleared in every case, which lets presses through again.
		if(result == 0x01 && currentHelper != null && !loadingTexture)
		{
			_pressedDelegate(currentHelper);
		}
		currentHelper = null;
	}
	
	private void OnOpenDialog()
	{
		EL_Singleton<EX2D_GUIController>.GetInstance().ResetGUICamera();
		// Any open dialog takes the GUI camera away from the overlay and adds one to the count.
		dialogCount++;
	}
	
	private void OnCloseDialog()
	{
		dialogCount--;
		// The overlay camera returns only when every counted dialog has closed, and the count
		// never stays negative: with two open, the first close leaves 1 and the second reaches 0
		// and restores it.
		if(dialogCount <= 0)
		{
			dialogCount = 0;
			EL_Singleton<EX2D_GUIController>.GetInstance().SetGUICamera(overlayCamera);
		}
	}
}
