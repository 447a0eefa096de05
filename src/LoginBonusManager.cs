/*
 * Drives the login bonus animation as a phase machine polled every frame: Update calls
 * LoginPhaseController, which acts at most once per phase through a guard flag. Initialize stores
 * the stamp data and completion callback and passes the day to each LoginAnimationController.
 * Start resets to PHASE_INIT, which advances to PHASE_FLASH_ON on the first frame. Nothing in the
 * class leaves PHASE_FLASH_ON; later phases are set through PhaseChange. Entering PHASE_STAMP_IN
 * places the item prefabs and starts a one-second wait that switches to PHASE_END, where the
 * callback fires once.
 */
using UnityEngine;
using System.Collections;

//=========================================================
//
// LoginBonusManager
//
//=========================================================

public class LoginBonusManager : EL_Singleton<LoginBonusManager>
{
	public const int PHASE_INIT = 0;
	public const int PHASE_FLASH_ON = 1;
	public const int PHASE_ITA_IN = 2;
	public const int PHASE_STAMP_IN = 3;
	public const int PHASE_END_WAIT = 98;
	public const int PHASE_END = 99;
	/// <summary>
	/// Holds one of the PHASE_ constants and is read every frame by LoginPhaseController.
	/// </summary>
	private int LOGIN_ANIM_PHASE;

	[SerializeField]
	private System.Collections.Generic.List<GameObject> item_point;

	private Camera camera;

	/**
	 * ログインボーナス終了時コールバック
	 */
	public delegate void OnLoginBonusComplete();
	private OnLoginBonusComplete m_onLoginBonusComplete;

	//アニメーション制御クラス
	[SerializeField]
	private System.Collections.Generic.List<LoginAnimationController> m_loginAnimationCtrl;

	/// <summary>
	/// One-shot guards that are never reset, so entering a phase a second time through PhaseChange
	/// does nothing.
	/// </summary>
	private bool IsInit = false;
	private bool IsFlashOn = false;
	private bool IsItaIn = false;
	private bool IsStampIn = false;
	private bool IsEndWait = false;
	private bool IsEnd = false;

	//スタンプ受信データ
	private System.Collections.ArrayList m_presentDataList ;
	//アイテムリスト
	private System.Collections.ArrayList m_itemListDataList ;
	private int m_stampDay;		//獲得何日目か
	System.Collections.ArrayList stampList;
	GameObject[] LoginItems;

    protected override void Initialize() { }

	/// <summary>
	/// Initialize
	/// </summary>
	/// <param name="stampOrder">獲得何日目</param>
	/// <param name="presentList">プレゼントリスト</param>
	/// <param name="itemListData">アイテムリスト</param>
	/// <param name="_handle">コールバック設定</param>
	public void Initialize(int stampOrder,System.Collections.ArrayList presentList,System.Collections.ArrayList itemListData,OnLoginBonusComplete _handle){
		//各データ格納後初期化
		m_stampDay = stampOrder;
		m_presentDataList = presentList;
		m_itemListDataList = itemListData;

		m_onLoginBonusComplete = _handle;

		//各アニメーションの初期化
		for (int i = 0; i < m_loginAnimationCtrl.Count; i++){
			// Every LoginAnimationController in the inspector list receives the same stampOrder.
			m_loginAnimationCtrl[i].Initialize(stampOrder);
		}

	}

	// Use this for initialization
	void Start ()
    {
		Debug.Log("LoginBonusManager");
		LoginStart();
	}

	public void Setup( Camera _camera )
	{
		camera = _camera;
	}

	private void LoginStart()
	{
		LOGIN_ANIM_PHASE = PHASE_INIT;
	}

	// Update function
	void Update ()
	{
		LoginPhaseController();
	}

	public void PhaseChange(int in_phase)
	{
		// There is no range check; a value matching none of the PHASE_ constants makes
		// LoginPhaseController do nothing each frame.
		LOGIN_ANIM_PHASE = in_phase;
	}

	private void LoginPhaseController()
	{
		if(LOGIN_ANIM_PHASE == PHASE_INIT)
		{
			if(IsInit == false)
			{
				IsInit = true;
				// Besides this step, only stampWait and OnButtonPressEndHit change the phase
				// inside the class; FLASH_ON, ITA_IN and END_WAIT just set their flags.
				LOGIN_ANIM_PHASE = PHASE_FLASH_ON;
			}
		}
		else if(LOGIN_ANIM_PHASE == PHASE_FLASH_ON)
		{
			if(IsFlashOn == false)
			{
				IsFlashOn = true;
			}
		}else if(LOGIN_ANIM_PHASE == PHASE_ITA_IN)
		{
			if(IsItaIn == false)
			{
				IsItaIn = true;
			}
		}
		else if(LOGIN_ANIM_PHASE == PHASE_STAMP_IN)
		{
			if(IsStampIn == false)
			{
				IsStampIn = true;
				SetItem();
				// SetItem runs before the wait starts, so the items exist during the second before
				// PHASE_END; stampWait goes straight to PHASE_END and bypasses PHASE_END_WAIT.
				StartCoroutine("stampWait", 1f);
			}
		}
		else if(LOGIN_ANIM_PHASE == PHASE_END_WAIT)
		{
			if(IsEndWait == false)
			{
				IsEndWait = true;
			}
		}else if(LOGIN_ANIM_PHASE == PHASE_END)
		{
			if(IsEnd == false)
			{
				IsEnd = true;
				// IsEnd makes the completion callback fire once, even though PHASE_END stays set
				// on later frames.
				if(m_onLoginBonusComplete!=null){
					m_onLoginBonusComplete();
				}
			}
		}
	}

	void OnButtonPressEndHit(EX2D_Button button)
	{
		Debug.Log("OnButtonPressEndHit");
		// Ignored until PHASE_END_WAIT has been entered at least once, since only that phase sets
		// IsEndWait.
		if(IsEndWait == true)
		{
			LOGIN_ANIM_PHASE = PHASE_END;
		}
	}

	private IEnumerator stampWait(float time)
	{
		yield return new WaitForSeconds(time);
		PhaseChange(PHASE_END);
	}

	private void SetItem()
	{
		// One slot per day in the item list data; the loop indexes
		// item_point with the same i, and days past the last item point get no item.
		LoginItems = new GameObject[m_itemListDataList.Count];
		// This first loop over the present data only writes to the log.
		System.Collections.ArrayList sd = m_presentDataList;
		Debug.Log("=================================");
		for(int i = 0 ; i < sd.Count ; i++){
			StampPresentData pd = (StampPresentData)sd[i];
			Debug.Log("i:"+i);
			Debug.Log("friendPoint:" + pd.friendPoint);
			Debug.Log("money:" + pd.money);
			Debug.Log("crystal:" + pd.crystal);

		}
		Debug.Log("=================================");
		System.Collections.ArrayList il = m_itemListDataList;
		for(int i = 0; i < il.Count && i < item_point.Count ; i++){
			Debug.Log("j:"+i);
			StampItemListData sl = (StampItemListData)il[i];
			stampList = sl.getStampPresentDataArrayList();

			for(int j = 0 ; j < 1; j++){
				Debug.Log("i:"+j);
				// Only the first present of each item list is read, because j stays 0; each list
				// needs at least one entry or the ArrayList index throws.
				StampPresentData pd = (StampPresentData)stampList[j];
				int stype = 0;
				// Later checks overwrite earlier ones, so crystal beats money, which beats friend
				// points; e.g. money 500 with friendPoint 10 gives stype 2. With none positive,
				// stype stays 0 and loads LoginItem_3, as 3 does.
				if(pd.friendPoint > 0){
					stype = 3;
				}
				if(pd.money > 0){
					stype = 2;
				}
				if(pd.crystal > 0)
				{
					stype = 1;
				}
				Debug.Log("friendPoint:" + pd.friendPoint);
				Debug.Log("money:" + pd.money);
				Debug.Log("crystal:" + pd.crystal);
				Debug.Log("----------------------------------");




				// Days before m_stampDay get no item: with m_stampDay 3, indices 0 and 1 are
				// skipped and placing starts at index 2, which leaves those LoginItems slots null.
				if(i >= m_stampDay - 1){
				string itemDir = stype == 1 ? "Prefabs/LoginBonus/LoginItem_1" : stype == 2 ? "Prefabs/LoginBonus/LoginItem_2" : "Prefabs/LoginBonus/LoginItem_3";
				LoginItems[i] = (GameObject)Instantiate(Resources.Load(itemDir));
				LoginItems[i].transform.parent = item_point[i].transform;
				// Parented to its item point, so it moves with that point and is destroyed with
				// it.
				LoginItems[i].transform.position = item_point[i].transform.position;
				}
			}
		}
		Debug.Log("=================================");
	}
}
