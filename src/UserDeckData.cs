/*
 * Extends CardData with one owned card's progression and battle state, parsed by json2UserDeck and
 * written back by UserDeckDataToJson. Both methods first ask isShortJsonVersion, and when it
 * returns true they swap the static key strings to short names, so reads and writes in one mode
 * share one key set. The keys are static, and CardData.ID is one of them, so the swap affects
 * every instance and every later call; nothing in this class swaps them back. The last parsed JSON
 * object is kept in LastUserDeckJSONObject.
 */
using System;

//userCardを流用していた部分はUserDeckクラスへ流用に変更。
//userCardからはUserDeckクラスで扱っている個別カード情報を返すだけに

// カードの情報が入るクラス
public class UserDeckData : CardData
{
	// Id
	public int id;
	
	// ユーザーID
	public int userId;
	
	// レベル
	public int level;
	
	// 経験値
	public int experience;
	
	// 攻撃
	public XorInt attack;
	
	//ヘルスの初期値
	public XorInt health;
	
	//攻撃力と体力の育成補正値
	public int attackAddition;
	public int healthAddition;
	
	//所持コスト　（compo_cost補正と、何かしらで使用する可能性を考えて残しておいてます。）
	public int costBonus;
	
	//ステータス
	public int status;
	
	//獲得時刻
	public string acquiredAt;
	
	//アップデート時刻
	public string updatedAt;
	
	//デッキ順序
	public int deckOrder;
	
	//次のレベルまでに必要な量
	public int nextExp;
	public int maxLv;
	
	//現在のレベルで得た経験値
	public int nowLvExp;
	
	//覚醒スキル所持レベル
	public int awakeSkillLevel;
	
	//現在のＨＰ
	public XorInt currentHp;
	
	//SP行動までのターン数
	public XorInt currentSPTurn;
	
	//特技発動回数
	public XorInt specialSkillUsageCount;
	
	//合成経験値補正値
	public float compoExpRatio;
	
	//計算済みの経験値
	public int final_compoExp;
	
	//計算済みの属性ポイント
	public int final_attributeExp;
	
	//計算済みの売却金額
	public int final_sellMoney;
	
	//早送り修正のon/off
	public bool isEnableHaste;
	
	//最後に受信したUserDeckのJSONと同一か確認するためのもの
	public JSONObject LastUserDeckJSONObject;
	
	
	// 処理速度優先のため、カードメンバーを用いた専用定数
	public static string USERID = "userId";
	/// <summary>
	/// These keys are static and mutable rather than const, so changeVariableNameForUserDeck can
	/// rewrite them at run time.
	/// </summary>
	public static string LEVEL = "level";
	public static string EXPERIENCE = "experience";
	public static string ATTACK = "attack";
	public static string HEALTH = "health";
	public static string STATUS = "status";
	public static string DECKORDER = "deckOrder";
	public static string NEXTEXP = "nextExp";
	public static string MAXLEVEL = "maxLv";
	public static string NOWLEVELEXP = "nowLvExp";
	public static string CONPOEXPRATIO = "compoExpRatio";
	public static string FINALCOMPOEXP = "final_compoExp";
	public static string FINALATTREXP = "final_attributeExp";
	public static string AWAKESKILLLEVEL = "awakeSkillLevel";
	public static string ATTACKADDITION = "attackAddition";
	public static string HEALTHADDITION = "healthAddition";
	public static string COSTBONUS = "costBonus";
	
	public void json2UserDeck(JSONObject jsonObject){
		// The key switch must come first, because every lookup below reads the current static
		// values.
		if(isShortJsonVersion()){
      		changeVariableNameForUserDeck(); // 処理速度優先のため、カードメンバーを用いた専用定数クラスに切り替える
        }

		if(LastUserDeckJSONObject != null){
			LastUserDeckJSONObject = null;
		}    
		LastUserDeckJSONObject = jsonObject;
		
		// The id arrives as a string and is parsed, which matches UserDeckDataToJson writing
		// id.ToString().
		id = Convert.ToInt32(getJsonStrField(jsonObject, ID));
		userId = getJsonIntField(jsonObject, USERID);
		
		level = getJsonIntField(jsonObject, LEVEL);
		if(jsonObject.HasField(EXPERIENCE)){
			// Experience may come as a string or a number, and the field's JSON type picks the
			// parser; a missing key leaves the earlier value.
			if( jsonObject.GetField(EXPERIENCE).type == JSONObject.Type.STRING){ 
				experience = Convert.ToInt32(getJsonStrField(jsonObject, EXPERIENCE));	
			}else{
				experience = getJsonIntField(jsonObject, EXPERIENCE);
			}
		}
		attack = getJsonIntField(jsonObject, ATTACK);
		
		health = getJsonIntField(jsonObject, HEALTH);
		
		status = getJsonIntField(jsonObject, STATUS);
		deckOrder = getJsonIntField(jsonObject, DECKORDER);
		nextExp = getJsonIntField(jsonObject, NEXTEXP);
		maxLv = getJsonIntField(jsonObject, MAXLEVEL);
		nowLvExp = getJsonIntField(jsonObject, NOWLEVELEXP);
		awakeSkillLevel = getJsonIntField(jsonObject, AWAKESKILLLEVEL);
		
		if (jsonObject.HasField( CardData.COMPOCOSTRATIO )) {
			// InvariantCulture makes "0.5" parse the same on devices whose locale uses a comma as
			// decimal separator. Both ratios keep their earlier values when their keys are absent.
			compoCostRatio = (float) Convert.ToDouble(getJsonStrField(jsonObject, CardData.COMPOCOSTRATIO), System.Globalization.CultureInfo.InvariantCulture);
		}
		if (jsonObject.HasField(CONPOEXPRATIO)) {
			compoExpRatio = (float) Convert.ToDouble(getJsonStrField(jsonObject, CONPOEXPRATIO), System.Globalization.CultureInfo.InvariantCulture);
		}
		
		
		// The card fields inherited from CardData are read after the deck fields, from the same
		// object.
		json2CardData(jsonObject);
		
		if (jsonObject.HasField("currentHp")) {
			currentHp = (int) getJsonIntField(jsonObject, "currentHp");
		} else {
			// Without a stored current HP the card starts full: for example, health 1200 and no
			// currentHp gives 1200.
			currentHp = health;
		}

		if (jsonObject.HasField("currentSPTurn")) {
			currentSPTurn = (int) getJsonIntField(jsonObject, "currentSPTurn");
		} else {
			currentSPTurn = 0;
		}
		if (jsonObject.HasField("specialSkillUsageCount")) {
			specialSkillUsageCount = (int) getJsonIntField(jsonObject, "specialSkillUsageCount");
		} else {
			specialSkillUsageCount = 0;
		}
		attackAddition = getJsonIntField(jsonObject, ATTACKADDITION);		
		healthAddition = getJsonIntField(jsonObject, HEALTHADDITION);
		costBonus = getJsonIntField(jsonObject, COSTBONUS);
		final_compoExp = getJsonIntField(jsonObject, FINALCOMPOEXP);		
		final_attributeExp = getJsonIntField(jsonObject, FINALATTREXP);		
		final_sellMoney = getJsonIntField(jsonObject, "final_sellMoney");
		// Reset to off on every parse; it is neither read from nor written to JSON.
		isEnableHaste = false;
	}
		
	public JSONObject UserDeckDataToJson(){
		if(isShortJsonVersion()){
      		changeVariableNameForUserDeck(); // 処理速度優先のため、カードメンバーを用いた専用定数クラスに切り替える
        }
		// Starts from the CardData output and adds the deck fields to that same object.
		JSONObject json = CardDataToJson();
		
		// Written under CardData.ID, which the short-key swap also rewrites.
		json.AddField(CardData.ID, id.ToString());
		json.AddField(USERID, userId);
		json.AddField(LEVEL, level);
		json.AddField(EXPERIENCE, experience);
		json.AddField(ATTACK, attack);
		json.AddField(HEALTH, health);
		json.AddField(ATTACKADDITION, attackAddition);
		json.AddField(HEALTHADDITION, healthAddition);
		json.AddField(COSTBONUS, costBonus);
		json.AddField(STATUS, status);
		json.AddField(DECKORDER, deckOrder);

		json.AddField(NEXTEXP, nextExp);
		json.AddField(MAXLEVEL, maxLv);
		json.AddField(NOWLEVELEXP, nowLvExp);
		json.AddField(AWAKESKILLLEVEL, awakeSkillLevel);
		json.AddField(CardData.COMPOCOSTRATIO, compoCostRatio);
		json.AddField(CONPOEXPRATIO, compoExpRatio);
		// Writes the remaining health under currentHp, so a reloaded card keeps its current health.
		json.AddField("currentHp", currentHp);
		// These keys and final_sellMoney are fixed literals, so they are the same in both key
		// modes.
		json.AddField("currentSPTurn", currentSPTurn);
		json.AddField("specialSkillUsageCount", specialSkillUsageCount);
		json.AddField(FINALCOMPOEXP, final_compoExp);
		json.AddField(FINALATTREXP, final_attributeExp);
		json.AddField("final_sellMoney", final_sellMoney);
		
		return json;
	}
	
	public void printData()
	{
		Debug.Log("id " + id + " userId " + userId + " level " + level + " experience " + experience + " attack " + attack + " health " + health + " status " + status + " deckOrder " + deckOrder);
		Debug.Log("nextExp " + nextExp + " maxLv " + maxLv + " nowLvExp " + nowLvExp + " compoExpRatio: " + compoExpRatio + " currentHp " + currentHp + " currentSPTurn " + currentSPTurn);
		Debug.Log("final_compoExp " + final_compoExp + " final_attributeExp " + final_attributeExp + " final_sellMoney " + final_sellMoney);
		this.printCardData();
	}
	
	/// <summary>
	/// Valid only when the parsed id is positive.
	/// </summary>
	public override bool validateData()
	{
		if (id > 0)
		{
			return true;
		}
		return false;
	}
	
	// 処理速度優先のため、カードメンバーを用いた専用定数クラスに切り替える
	private void changeVariableNameForUserDeck() {
		// Rewrites the shared static keys, CardData's among them. USERID is set to the value it
		// already has, and the addition, cost-bonus and awake-level keys keep their long names.
		CardData.ID = "a";
		USERID = "userId";
		LEVEL = "ah";
		EXPERIENCE = "ai";
		ATTACK = "aj";
		HEALTH = "ak";
		STATUS = "al";
		DECKORDER = "at";
		NEXTEXP = "aq";
		MAXLEVEL = "ar";
		NOWLEVELEXP = "as";
		CONPOEXPRATIO = "an";
		FINALCOMPOEXP = "ao";
		FINALATTREXP = "ap";
	}
}
