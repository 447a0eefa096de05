/*
 * Runs the paging bar of the card list. It shows the card-count and page-count texts from
 * CardManager and shows the sort controls once the tutorial status passes 21. While touch is
 * unlocked, it forwards page, sort and top/last button messages to the manager. Update refreshes
 * the counts only when the manager's list-page flag is set, and the card count blinks red when the
 * player holds more cards than the maximum.
 */
using UnityEngine;

public class PagerButtonContainer : MonoBehaviour
{
	[SerializeField]
	private GameObject m_topButton 	= null;
	/// <summary>
	/// Components of m_topButton, fetched lazily by the getter methods below.
	/// </summary>
	private exSprite m_topButtonSprite;
	private EX2D_Button m_topButtonObj;
	
	[SerializeField]
	private GameObject m_lastButton	= null;
	/// <summary>
	/// Components of m_lastButton, fetched lazily the same way.
	/// </summary>
	private exSprite m_lastButtonSprite;
	private EX2D_Button m_lastButtonObj;

	public exSpriteFont cardCount;
	public exSpriteFont pagerCount;
	public exSprite sortText;
	public exSprite sortButton;

	/// <summary>
	/// Last sort mode drawn, so the sort label is redrawn only when the manager's mode changes.
	/// </summary>
	private int sortModeDump;
	private EX2D_Button sortButtonEx2dButton;



	/// <summary>
	/// Caches the component on the first call; an unassigned m_topButton makes the GetComponent
	/// call fail.
	/// </summary>
	private exSprite getTopButtonSprite()
	{
		if( m_topButtonSprite == null )
			m_topButtonSprite = (exSprite)m_topButton.GetComponent(typeof(exSprite));
		return m_topButtonSprite;
	}
	
	private EX2D_Button getTopButtonObj()
	{
		if( m_topButtonObj == null )
			m_topButtonObj = (EX2D_Button)m_topButton.GetComponent(typeof(EX2D_Button));
		return m_topButtonObj;
	}


	private exSprite getLastButtonSprite()
	{
		if( m_lastButtonSprite == null )
			m_lastButtonSprite = (exSprite)m_lastButton.GetComponent(typeof(exSprite));
		return m_lastButtonSprite;
	}
	
	private EX2D_Button getLastButtonObj()
	{
		if( m_lastButtonObj == null )
			m_lastButtonObj = (EX2D_Button)m_lastButton.GetComponent(typeof(EX2D_Button));
		return m_lastButtonObj;
	}


	void Start(){
		cardCount.text = EL_Singleton<CardManager>.GetInstance().SetPagerText_CardsCount();
		cardCount.Commit();
		pagerCount.text = EL_Singleton<CardManager>.GetInstance().SetPagerText_PagerCount();
		pagerCount.Commit();

		// Must run before SortButtonUpdate, which uses this cached button.
		sortButtonEx2dButton = this.sortButton.GetComponent<EX2D_Button>();

		sortModeDump = getSortMode();
		setSpriteSortText( sortText, getSortText() );
		SortButtonUpdate();
		SetAlphaAnimation();
	}


	/// <summary>
	/// Called from Start and every Update. At tutorial status 21 or below, the sort text and button
	/// are hidden; above it, both are shown in white, the button is enabled, and the label is
	/// redrawn if the sort mode differs from sortModeDump.
	/// </summary>
	void SortButtonUpdate(){

		if(EL_Singleton<CardTutorial>.GetInstance().getTutorialStatus() <= 21){
			this.sortText.enabled = false;
			this.sortText.Commit();
			this.sortButton.enabled = false;
			this.sortButton.Commit();
		}else{
			sortButtonEx2dButton.ButtonEnable = true;
			this.sortText.enabled = true;
			this.sortText.color = Color.white;
			this.sortText.Commit();
			this.sortButton.enabled = true;
			this.sortButton.color = Color.white;
			this.sortButton.Commit();

			if(sortModeDump != getSortMode()){
				setSpriteSortText( sortText, getSortText() );
				sortModeDump = getSortMode();
			}
		}
	}

	void Update()
	{
		SortButtonUpdate();

		// Clearing the flag first makes the texts refresh once per request instead of every frame.
		if(EL_Singleton<CardManager>.GetInstance().getListPageUpdate()){
			EL_Singleton<CardManager>.GetInstance().ListPageUpdate_false();
			cardCount.text = EL_Singleton<CardManager>.GetInstance().SetPagerText_CardsCount();
			cardCount.Commit();
			pagerCount.text = EL_Singleton<CardManager>.GetInstance().SetPagerText_PagerCount();
			pagerCount.Commit();
		}
	}

	private int getSortMode(){
		return EL_Singleton<CardManager>.GetInstance().getSortMode();
	}

	private string getSortText(){
		return EL_Singleton<CardManager>.GetInstance().getSortText();
	}

	private void setSpriteSortText(exSprite sprite, string filename){
		sprite.SetSprite(
			sprite.atlas,
			sprite.atlas.GetIndexByName(filename),
			false);
		sprite.Commit();
	}

	void OnButtonLeft(EX2D_Button button)
	{
		//ロック中なら実行しない
		if(EL_Singleton<CardManager>.GetInstance().isTouchLocked()){
			return;
		}
		Debug.Log("OnButtonLeft");
		EL_Singleton<CardManager>.GetInstance().CardList_BackPage();
	}

	void OnButtonRight(EX2D_Button button)
	{
		//ロック中なら実行しない
		if(EL_Singleton<CardManager>.GetInstance().isTouchLocked()){
			return;
		}
		Debug.Log("OnButtonRight");
		EL_Singleton<CardManager>.GetInstance().CardList_NextPage();
	}

	/// <summary>
	/// Opens the sort dialog only past tutorial status 21, outside the card status view, without
	/// the submit-back flag, while touch is unlocked, and when getIsRendaSafe is false.
	/// </summary>
	void OnSortButton(EX2D_Button button){
		
		if(EL_Singleton<CardTutorial>.GetInstance().getTutorialStatus() <= 21){
			return;
		}
		
		if(EL_Singleton<CardManager>.GetInstance().getIsCardStatusView()){
			return;
		}
		
		if(EL_Singleton<CardManager>.GetInstance().GetIsSubmitBack()){
			return;
		}

		//ロック中なら実行しない
		if(EL_Singleton<CardManager>.GetInstance().isTouchLocked()){
			return;
		}
		Debug.Log("getSortMode  ------  :" + getSortMode());
		Debug.Log("OnSortButton");
		if(!(EL_Singleton<CardManager>.GetInstance().getIsRendaSafe())){
			Debug.Log("Hit!!!!!!!!!!!!!!!!!");	
			EL_Singleton<CardManager>.GetInstance().openSortDialog();
		}
	}
	
	void OnTopButton(EX2D_Button btn)
	{
		//ロック中なら実行しない
		if(EL_Singleton<CardManager>.GetInstance().isTouchLocked()){
			return;
		}
		EL_Singleton<CardManager>.GetInstance().setIconPage(0);
	}

	void OnLastButton(EX2D_Button btn)
	{
		//ロック中なら実行しない
		if(EL_Singleton<CardManager>.GetInstance().isTouchLocked()){
			return;
		}
		// Jumps to the page returned by GetPagerLimit; the top button uses page 0.
		EL_Singleton<CardManager>.GetInstance().setIconPage(EL_Singleton<CardManager>.GetInstance().GetPagerLimit());
	}
	

	/// <summary>
	/// Sets visibility and input together, so a hidden button also stops responding.
	/// </summary>
	public void setTopButton(bool isEnable){
		getTopButtonSprite().enabled = isEnable;
		getTopButtonSprite().Commit();
		getTopButtonObj().ButtonEnable = isEnable;
	}

	public void setLastButton(bool isEnable){
		getLastButtonSprite().enabled = isEnable;
		getLastButtonSprite().Commit();
		getLastButtonObj().ButtonEnable = isEnable;
	}

	void OnButtonPressed( Vector3 dest )
	{
		Debug.Log("xx--OnButtonPressed--xx");
	}


	/// <summary>
	/// Decided once in Start. Over the limit, alpha ping-pongs from 0.9 to 0 over 0.5 s through
	/// UpdateFontColor, which also makes the text red; otherwise the text is set to opaque white.
	/// </summary>
	private void SetAlphaAnimation()
	{
		if(IsCardLimitOver()){
			iTween.ValueTo(this.gameObject, iTween.Hash(
				"from", 0.9f,
				"to", 0f,
				"time", 0.5f,
				"onupdate", "UpdateFontColor",
				"looptype", iTween.LoopType.pingPong
			));
		}else{
			ResetFontColor(1f);
		}
	}
	
	private void UpdateFontColor(float param)
	{
		cardCount.topColor = new Color(1f,0,0,param);
		cardCount.botColor = new Color(1f,0,0,param);
		cardCount.Commit();
	}
	
	private void ResetFontColor(float param)
	{
		cardCount.topColor = new Color(1f,1f,1f,param);
		cardCount.botColor = new Color(1f,1f,1f,param);
		cardCount.Commit();
	}
	
	private int GetCardCountLimitter()
	{
		PlayersStatus mm = EL_Singleton<PlayersStatus>.GetInstance();
		return mm.UserCardLimitNum;
	}
	
	private int GetNowCardCount()
	{
		PlayersStatus mm = EL_Singleton<PlayersStatus>.GetInstance();
		return mm.UserNowCard;
	}

	private int GetMaxCardCount()
	{
		PlayersStatus mm = EL_Singleton<PlayersStatus>.GetInstance();
		return mm.UserMaxCard;
	}

	/// <summary>
	/// Strictly greater: 105 cards against a maximum of 100 is over the limit, but exactly 100 is
	/// not.
	/// </summary>
	private bool IsCardLimitOver()
	{
		if(GetNowCardCount() > GetMaxCardCount()){
			return true;
		}
		return false;
	}


	/// <summary>
	/// Sends 2 to cardListMove; OnLHit sends 1.
	/// </summary>
	void OnRHit(EX2D_Button button)
	{
		//ロック中なら実行しない
		if(EL_Singleton<CardManager>.GetInstance().isTouchLocked()){
			return;
		}
		Debug.Log("OnRHit");
		EL_Singleton<CardManager>.GetInstance().cardListMove(2);
	}

	void OnLHit(EX2D_Button button)
	{

		//ロック中なら実行しない
		if(EL_Singleton<CardManager>.GetInstance().isTouchLocked()){
			return;
		}
		Debug.Log("OnLHit");
		EL_Singleton<CardManager>.GetInstance().cardListMove(1);
	}


}
