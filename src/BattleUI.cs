/*
 * Drives the battle HUD's combo counter, a defender turn counter and the answer-skill logo. Start
 * picks the counter's resting position from the attribute-display setting and parks the counter
 * hidden 100 units above that spot. For defenders it also builds an orange number display. Update
 * polls QuestManager's combo count each frame: above 1 the counter slides in and SetupChainNumber
 * draws its digits, and at 1 or below the counter is reset and the tens digit destroyed.
 */
using UnityEngine;
using System.Collections;

public class BattleUI : MonoBehaviour {
	/// 属性アイコン
	public GameObject AttributeIcon;
	/// 属性アイコン座標左
	public static readonly Vector3 kEndPosL = new Vector3(138.7f,359.1f,-200f);
	/// 属性アイコン座標右
	public static readonly Vector3 kEndPosR = new Vector3(191.3f,359.1f,-200f);
	/// <summary>
	/// Holds kEndPosL or kEndPosR, chosen in Start. Update and SetupChainNumber both use it as the
	/// counter's resting spot.
	/// </summary>
	public Vector3 kEndPos = new Vector3();
	/// 連撃数
	public GameObject _continuityCollectNum;
	public GameObject continuityCollectNum{
		get{
			return this._continuityCollectNum;
		}
	}
	/// 連撃数1の位置
	public GameObject _continuityCollectNumber1;
	public GameObject continuityCollectNumber1{
		get{
			return this._continuityCollectNumber1;
		}
	}
	/// 連撃数10の位置
	public GameObject _continuityCollectNumber10;
	public GameObject continuityCollectNumber10{
		get{
			return this._continuityCollectNumber10;
		}
	}
	[SerializeField]
	GameObject m_defRestTurnBG;

	/// <summary>
	/// Last combo value seen, capped at 99 so two digit sprites are always enough.
	/// </summary>
	private int		currentCombo;
	/// <summary>
	/// True while the combo counter is shown. It decides whether a change slides the counter in,
	/// hides it or redraws it.
	/// </summary>
	private bool	_isActive;
	private GuildEventRankCtrl m_defRestTurn;
	
	/// ローカル処理
	public  void Start(){
		// 属性表示
		if(PlayersStatus.GetInstance().GetConfigStatus_ZOKUSEI() == 0){
			// A setting of 0 shows the attribute icon and puts the counter on the left. Any other
			// value hides the icon and uses the right position.
			AttributeIcon.SetActive(true);
			kEndPos = kEndPosL;
		}else{
			AttributeIcon.SetActive(false);
			kEndPos = kEndPosR;
		}
		
		//連撃数
		_continuityCollectNum = transform.FindChild("ContinuityCollectNum").gameObject;
		_continuityCollectNumber1 = _continuityCollectNum.transform.FindChild("ContinuityCollectNumber").gameObject;
		_continuityCollectNum.SetActive(false);
		
		// Parking the counter 100 units above its target is what lets the later MoveTo slide it
		// down into place.
		_continuityCollectNum.transform.localPosition = kEndPos + new Vector3(0,100f,0);
		_continuityCollectNumber1.SetActive(false);

		// m_defRestTurn is assigned only here, so SetRestNumber needs the defender branch to have
		// run.
		if(GameManager.GetInstance().IsDefender())
		{
			m_defRestTurnBG.SetActive(true);
			GameObject numObj = (GameObject)Instantiate(Resources.Load("Prefabs/Common/NumberOrange"));
			numObj.transform.parent = m_defRestTurnBG.transform;
			numObj.transform.localPosition = Vector3.zero;
			numObj.transform.localScale = Vector3.one;
			numObj.SetActive(true);
			m_defRestTurn = numObj.GetComponent<GuildEventRankCtrl>();
		}

	}
	
	public void Init(){
		
	}


	void Update () {
		if(currentCombo != QuestManager.GetInstance().comboNum){
			currentCombo = QuestManager.GetInstance().comboNum;
			if(currentCombo > 99)
				currentCombo = 99;
			
			if(!_isActive){
				// A combo of 1 is never shown. The counter first appears at 2.
				if(currentCombo > 1){
					_continuityCollectNum.SetActive(true);
					iTween.MoveTo(_continuityCollectNum, iTween.Hash("position", kEndPos, "islocal",true, "time", 0.5f));
					_isActive = true;
					SetupChainNumber(currentCombo);
				}
			}else if(currentCombo <= 1){
				// Returns the counter to its parked spot, so the next combo above 1 slides it in
				// again.
				_continuityCollectNum.transform.localPosition = kEndPos + new Vector3(0,100f,0);
				_continuityCollectNum.SetActive(false);
				_isActive = false;
				
				if(_continuityCollectNumber10 != null){
					Destroy(_continuityCollectNumber10);
					_continuityCollectNumber10 = null;
				}
			}else{
				SetupChainNumber(currentCombo);
			}
		}
	}
	
	/// <summary>
	/// Draws the digits for num and plays a sweep effect. For 37, the ones sprite shows "q7" at x
	/// 9.6, and a tens sprite shows "q3" at 9.6 - 25.5 = -15.9. Below 10, only the ones digit
	/// shows, at x -1.
	/// </summary>
	void SetupChainNumber(int num){
		_continuityCollectNumber1.SetActive(true);
		
		_continuityCollectNumber1.GetComponent<exSprite>().SetSprite(_continuityCollectNumber1.GetComponent<exSprite>().atlas,
		                                                             _continuityCollectNumber1.GetComponent<exSprite>().atlas.GetIndexByName("q" + (num % 10).ToString()));
		_continuityCollectNumber1.GetComponent<exSprite>().Commit();
		
		if(num >= 10){
			_continuityCollectNumber1.transform.localPosition = new Vector3(9.6f,11.5f,-5f);
			// The tens digit is cloned from the ones digit once and then reused until Update
			// destroys it.
			if(_continuityCollectNumber10 == null){
				_continuityCollectNumber10 = (GameObject)Instantiate(_continuityCollectNumber1);
				_continuityCollectNumber10.transform.parent = _continuityCollectNumber1.transform.parent;
				_continuityCollectNumber10.transform.localPosition = new Vector3(9.6f-25.5f,11.5f,-5f);
			}
			_continuityCollectNumber10.GetComponent<exSprite>().SetSprite(_continuityCollectNumber10.GetComponent<exSprite>().atlas, _continuityCollectNumber10.GetComponent<exSprite>().atlas.GetIndexByName("q" + (num / 10 % 10).ToString()));
			_continuityCollectNumber10.GetComponent<exSprite>().Commit();
		}else{
			_continuityCollectNumber1.transform.localPosition = new Vector3(-1,10,-5f);			
		}
		
		// A new PanelSweep effect is created on every call, under the counter of the battle UI
		// held by GameManager.
		GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/PanelSweep"));
		obj.transform.parent = GameManager.GetInstance().battleUI.GetComponent<BattleUI>().continuityCollectNum.transform;
		obj.transform.localPosition = new Vector3(-1.86f,2.26f,-10);
		obj.transform.localScale = new Vector3(.55f,.55f,1);
	}

	public void SetRestNumber(int number)
	{
		// Shows the value centred at scale 0.4 and realigns it with the same settings.
		m_defRestTurn.gameObject.SetActive(true);
		m_defRestTurn.setValue(number, GuildEventRankCtrl.Align.ALIGN_CENTER, 0.4f);
		m_defRestTurn.ReplacePos(GuildEventRankCtrl.Align.ALIGN_CENTER, 0.4f);
	}

	// 解答スキル発動ロゴのアニメーション
	public void PlayAnswerSkill(bool is_in){
		GameObject obj = transform.FindChild("logo_answerskill_US").gameObject;
		// true shows the logo and plays IN. false plays OUT only if the logo is active, then hides
		// it after ANIMATION_OUT seconds.
		if(is_in){
			obj.SetActive(true);
			obj.GetComponent<Animation>().Play("IN");
		}else{
			if(obj.activeInHierarchy){
				transform.FindChild("logo_answerskill_US").GetComponent<Animation>().Play("OUT");
				StartCoroutine("OnAnswerSkillEnd",ANIMATION_OUT);
			}
		}
	}
	
	/// <summary>
	/// Time to wait for the OUT animation, in seconds, before the logo is deactivated.
	/// </summary>
	const float ANIMATION_OUT = 2f;
	// 解答スキル発動ロゴのアニメーション終了後の処理
	IEnumerator OnAnswerSkillEnd(float time){
		yield return new WaitForSeconds(time);
		transform.FindChild("logo_answerskill_US").gameObject.SetActive(false);
	}
}
