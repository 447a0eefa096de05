/*
 * Lets the player pick a starting card. Open scales the panel in and builds one list row per entry
 * in GameManager's tutorial card list and texture array. Tapping a row opens a card status view,
 * and confirming there closes the panel and hands the chosen card's id to the caller. The state
 * field gates input, so rows are ignored while the panel is animating or a detail view is open.
 * Every index passed between the rows, the detail view and the close tween is a position in that
 * same tutorial list.
 */
using UnityEngine;
using System.Collections;

public class ChooseFirstCard : MonoBehaviour
{
	public delegate void OnCloseCompleteDelegate( int card_id );
    private OnCloseCompleteDelegate onCloseCompleteDelegate;
	
	public enum STATE
	{
		NONE,
		OPEN,
		MAIN,
		DETAIL,
		CLOSE
	};
	
	ChooseFirstCard.STATE state = ChooseFirstCard.STATE.NONE;

	int card_index;
    
    // Use this for initialization
	void Start ()
	{
	}
    
    // Update is called once per frame
	void Update ()
	{
	    
	}
	
	public void Open( OnCloseCompleteDelegate handle )
	{
		onCloseCompleteDelegate = handle;
		
		state = ChooseFirstCard.STATE.OPEN;
		// Vector3.forward is (0,0,1), so the panel starts with zero width and height. The tween
		// grows x and y to 1 over 0.25 seconds, and then OnOpenComplete sets MAIN.
		transform.localScale = Vector3.forward;
		iTween.ScaleTo( gameObject, iTween.Hash(
			"x", 1,
			"y", 1,
			"islocal", true,
			"time", 0.25f,
			"oncomplete", "OnOpenComplete"
		) );

		ArrayList list = EL_Singleton<GameManager>.GetInstance().GetTutorialChoosingCardList();
		// The texture array is indexed in parallel with the list and must hold at least list.Count
		// entries, or texs[i] throws.
		Texture2D[] texs = EL_Singleton<GameManager>.GetInstance().GetTutorialChoosingCardTexture();
		GameObject[] obj = new GameObject[ list.Count ];
		for( int i = 0; i < obj.Length; i ++ )
		{
			obj[i] = (GameObject)Instantiate( Resources.Load("Prefabs/Tutorial/ChooseFirstCardList") );
			obj[i].transform.parent = transform;
			// Rows are stacked 180 units apart from y 110, so indices 0, 1 and 2 land at 110, -70
			// and -250, each one unit in front of the panel.
			obj[i].transform.localPosition = new Vector3( 0, 110 - 180 * i, -1 );
			obj[i].transform.localScale = Vector3.one;
			string text = GameString.GetString("TUTORIAL_CHOOSE_FIRST_CARD_" + i);
			obj[i].GetComponent<ChooseFirstCardList>().Open( i, (UserCardData)list[i], texs[i], text, OpenCardDetail );
		}
	}
	
	void OnOpenComplete()
	{
		state = ChooseFirstCard.STATE.MAIN;
	}
	
	void OpenCardDetail( int _card_index )
	{
		// Taps that arrive during the open tween, while a detail view is showing, or during the
		// close tween are dropped.
		if( state != ChooseFirstCard.STATE.MAIN ) return;
		card_index = _card_index;
		state = ChooseFirstCard.STATE.DETAIL;
		
		UserCardData dat = (UserCardData)EL_Singleton<GameManager>.GetInstance().GetTutorialChoosingCardList()[card_index];
		Texture2D tex = EL_Singleton<GameManager>.GetInstance().GetTutorialChoosingCardTexture()[card_index];
		
		GameObject obj = (GameObject)Instantiate( Resources.Load("Prefabs/Card/cardstatusview") );
		obj.transform.parent = gameObject.transform.parent;
		// The detail view is parented beside this panel rather than under it, and placed 30 units
		// nearer on z so it draws in front.
		obj.transform.localPosition = new Vector3( 0, 0, transform.localPosition.z - 30 );
		obj.transform.localScale = Vector3.one;
		cardStatusView.SetupInfo info = new cardStatusView.SetupInfo();
		info.name = dat.name;
		info.skill_1 = dat.answerSkillData.name;
		info.skill_2 = dat.spSkillData.name;
		info.skill_1_detail = dat.answerSkillData.text;
		info.skill_2_detail = dat.spSkillData.text;
		info.skill_2_timing = (int)dat.spSkillData.timing;
		info.lv_now = dat.level;
		info.lv_max = dat.maxLv;
		info.exp_now = dat.nowLvExp;
		// This is the difference between the two exp values; for example, nextExp 150 and nowLvExp
		// 100 give 50.
		info.exp_next = dat.nextExp - dat.nowLvExp;
		info.hp = (int)dat.health;
		info.atk = (int)dat.attack;
		info.cost = dat.cost;
		info.card = tex;
		info.bigImage = null;
		info.evolNum = dat.evoNow;
		info.evolMax = dat.evoMax;
		info.elem = dat.attr;
		info.breedName = dat.breedName;
		info.awakeSkillLevel = dat.awakeSkillLevel;
		info.awakeSkills = dat.AwakeSkills;
        info.hpAddition = dat.healthAddition;
        info.atkAddition = dat.attackAddition;
        info.costBoost = dat.costBonus;
        info.rarity = dat.rarity;
		obj.GetComponent<cardStatusView>().Setup( info, OnCardDetailCloseComplete, cardStatusView.TYPE.TUTORIAL, GameString.GetString("TUTORIAL_CHOOSE_FIRST_CARD_CONF") );
	}	
	
	void OnCardDetailCloseComplete( int result )
	{
		// Result 1 means the player confirmed this card. Any other result returns to MAIN so
		// another row can be tapped.
		if( result == 1 ) Close( card_index );
		else state = ChooseFirstCard.STATE.MAIN;
	}	
	
	public void Close( int card_index )
	{
		state = ChooseFirstCard.STATE.CLOSE;
		transform.localScale = Vector3.one;
		// Shrinks x and y to zero over 0.25 seconds, then iTween calls OnCloseComplete with
		// card_index as its parameter.
		iTween.ScaleTo( gameObject, iTween.Hash(
			"x", 0,
			"y", 0,
			"islocal", true,
			"time", 0.25f,
			"oncomplete", "OnCloseComplete",
			"oncompleteparams", card_index
		) );
	}
	
	void OnCloseComplete( int card_index )
	{
		if( onCloseCompleteDelegate != null )
        {
			ArrayList list = EL_Singleton<GameManager>.GetInstance().GetTutorialChoosingCardList();
			// The list position is mapped back to the card's id through the same list that built
			// the rows.
			UserCardData dat = (UserCardData)list[card_index];
            onCloseCompleteDelegate( dat.cardId );
        }
	}
}
