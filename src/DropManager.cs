/*
 * Tracks the money and cards dropped during a quest, shows both counts on two sprite-font labels,
 * and copies every change into the player status through SetQuestDrops. Init resets the tallies.
 * SetDropItem adds one drop, either appending a card id or counting the money label upward over
 * two seconds. GetDropInfoByPlayersStatus restores the tallies from the player status.
 */
using UnityEngine;
using System.Collections.Generic ;

public class DropManager : EL_Singleton<DropManager> {
	// カウントに掛かる秒数
	private const float COUNT_SPEED = 2.0f ;
	
	// ドロップ表示用オブジェクト
	public GameObject card ;
	public GameObject money ;
	public exSpriteFont strCard ;
	public exSpriteFont strMoney ;
	public exSprite dropItem ;

	private int currentType ;
	private int currentVal ;

	public int moneyNum ;
	public int cardNum ;
	public List<int> cardList ;

	protected override void Initialize() {
	}
	public void Init () {
		moneyNum = 0 ;
		cardNum = 0 ;

		cardList = new List<int>();
		cardList.Clear() ;
		
		Reflesh() ;
		SetData() ;
	}

	private void Reflesh () {
		strCard.text = "x "+cardNum ;
		strCard.Commit() ;

		strMoney.text = "x "+moneyNum ;
		strMoney.Commit() ;
	}

	/// <summary>
	/// A type of 2 counts as one card whose id is _val; any other type adds _val to the money
	/// total.
	/// </summary>
	public void SetDropItem ( int _type , int _val ) {
		currentType = _type ;
		currentVal = _val ;

		// ドロップアイテム表示を初期化
		Utils.DeactivateChildren( dropItem.gameObject ,true ) ;

		if( currentType == 2 ) {
			cardNum ++ ;
			cardList.Add( currentVal ) ;
		}else{
			iTween.ValueTo(gameObject, iTween.Hash(
			    "from",moneyNum,
			    "to",moneyNum+currentVal,
			    "time", COUNT_SPEED,
			    "easetype", iTween.EaseType.linear,
			    "onupdate", "OnMoneyCount",
			    "oncomplete", "OnMoneyCountComp"
			)) ;

			// The total is raised at once, not at the end of the tween, so SetData below stores
			// the final amount and OnMoneyCountComp shows it; only the label lags. E.g. 100 plus
			// 50 counts the label from 100 to 150 while moneyNum is already 150.
			moneyNum += currentVal ;
		}

		SetData() ;
	}

	private void OnMoved () {
	}

	private void OnMoneyCount ( float _val ) {
		strMoney.text = "x "+(int)_val ;
		strMoney.Commit() ;
	}

	private void OnMoneyCountComp () {
		strMoney.text = "x "+moneyNum ;
		strMoney.Commit() ;
	}

	/// <summary>
	/// Copies the card list into an array and hands it, with the money total, to the player status
	/// on every call.
	/// </summary>
	private void SetData () {
		int[] _card = new int[cardList.Count] ;
		for( int i = 0 ; i < _card.Length ; i ++ ) {
			_card[i] = cardList[i] ;
		}

		EL_Singleton<PlayersStatus>.GetInstance().SetQuestDrops( moneyNum , _card ) ;
	}

	public void GetDropInfoByPlayersStatus () {
		cardNum = EL_Singleton<PlayersStatus>.GetInstance().dropCardNum ;
		// This takes the player status's list object itself, so cards later added to cardList also
		// appear in that list.
		cardList = EL_Singleton<PlayersStatus>.GetInstance().dropCardList ;
		moneyNum = EL_Singleton<PlayersStatus>.GetInstance().dropMoneyNum ;

		Reflesh() ;
	}

	public void CommitCardCount () {
		if(strCard!=null) {
			strCard.text = "x "+cardNum ;
			strCard.Commit() ;
		}
	}

	void Update () {
	}
}
