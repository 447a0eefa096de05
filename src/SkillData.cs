/// <summary>
/// Describes one skill. json2Skill fills it from the server's dataset and reads the extra parameter
/// groups only when getVersionName2Int reaches 126, 145 or 150. ToJson writes every field back
/// under the same server key names, with the two texts re-encoded. The enums and constants name the
/// codes held by the int fields: skill type, target, awakening and trigger condition. A skill is
/// valid only when its id is positive.
/// </summary>
public class SkillData : AbstractData {
	/// <summary>
	/// A plain container of inputs that computes nothing; its defaults mean no skill type,
	/// attribute 0 and zero values.
	/// </summary>
	public class ContructParam {
		public SkillData.Type type = SkillData.Type.None;			// スキルタイプ
		public Card card;								// 説明文を作るためのカードのポインタ
		public int attr = 0;							// 説明文を作るための属性(必須ではない)
		public int damage = 0;							// ダメージ表記用
		public float percentageUp = 0;					// 回復量パーセンテージ上昇量
		public int valueUp = 0;							// 固定値回復量上昇量
		public int value1 = 0;
		public int value2 = 0;
	}

	/// <summary>
	/// The order gives Own 0, Party 1, One 2 and All 3, the same numbers as the public TARGET_
	/// constants used with the int target field.
	/// </summary>
	private enum Target {
		Own,			// 自分
		Party,			// 味方全体
		One,			// 敵1体
		All,			// 敵全体
		Max
	};

	public enum TargetDamping {		// 対象減衰算出用
		TargetCount,    // 敵の数で割る
		None
	};

	/// <summary>
	/// Values count up from 0, so the explicit 5 on ChangeAttribute matches its position, and
	/// PartyHPReduceAttack is 33. Sacrifice jumps to 100, which makes Max 101 and Invalid 102. The
	/// type field is a plain int, so comparing it with this enum needs a cast.
	/// </summary>
	public enum Type
	{
		Recover = 0,			// 自分
		Attack,					// 攻撃
		Guard,					// 防御
		None,
		Answer,					// アンサー
		ChangeAttribute = 5,    // 属性変化
		RushAttack,             // 突撃の構え
		GanbleAttack,           // 一か八か
		ShufflePanel,           // パネルシャッフル
		PercentageAttack,       // 割合攻撃
		Slowly,                 // スローリー
		Resurrection,           // リザレクション
		AttributeCritical,      // 属性クリティカル
		Absorption,             // アブソープション
		DyingPowerUp,           // デスデフ
		ComboPowerUp,           // コンボパワーアップ
		AttackBoost,            // 攻撃ブースト
		Kerplunk,               // なんかした
		// 挑発等
		Provocation,            // 挑発
		Anger,                  // 激怒
		DeckAttributePowerUp,   // 属性絶対主義
		Poison,                 // 毒
		GoodGenre,              // ならばこれ！
		HPReduceAttack,         // 死んでも離さない
		QuizAttributeCount,     // クイズ属性数スキル
		ComboRecover,           // コンボヒールキャンセル
		GoodHealthPowerUp,      // ならばこれ！ヘルス
		BreedCritical,         // 血統クリティカル
		Regeneration,			// リジェネレーション
		Meteor,				    // メテオスキル
		RecoverStatus,			// 状態異常回復スキル
		Haste,					// 先制速度ダメージ倍増スキル
		Quick,					// 先制速度ダメージスキル
		PartyHPReduceAttack,    // 巻き添え

		Sacrifice = 100,		//【犠牲】

		Max,

		Invalid = 102
	};

	public const string ANSWERSKILL_JSON = "AnswerSkill"; // Answerタイプのスキルjson
	public const string SPECIALSKILL_JSON = "SpecialSkill"; // SpecialSkillタイプのスキルjson
	public const string AWAKESKILLS_JSON = "AwakeSkills";
	public const int TARGET_OWN = 0;
	public const int TARGET_PARTY = 1;
	public const int TARGET_ONE = 2;
	public const int TARGET_ALL = 3;
	/// <summary>
	/// Values expected in paramType, telling whether param is a percentage (1) or a fixed value
	/// (2).
	/// </summary>
	public const int PARAM_PERCENT = 1;
	public const int PARAM_VALUE = 2;

	public enum AwakeType
	{
		AttackUp,							//AttackUpAwake
		HealthUp,							//HealthUpAwake
		CostReduce,							//CostReducetAwake
		SkillBoost,							//SkillBoostAwake
		PanelColor,							//PanelColorAwake
		Guts,								//GutsAwake
		Guard,								//GuardAwake
		PartyAttackUp,						//PartyAttackUpAwake
		PartyHealthUp,						//PartyHealthUpAwake
		RecoverHpAfterBattle,				//RecoverHpAfterBattleAwake
		GoldUp,								//GoldUpAwake
		ExpUp,								//ExpUpAwake
		BreedAttackUp,		                //BreedAttackUPAwake
		BreedHealthUp		                //BreedHPUPAwake
	}
	/// <summary>
	/// Explicit codes 0 to 7 for the condition field; conditionParam holds the threshold or count
	/// that each code tests.
	/// </summary>
	public enum Condition
	{
		None = 0,
		HPUpper = 1,	// 対象のHPが指定した値以上の場合のみ（値は％）
		HPLower = 2,	// 対象のHPが指定した値以下の場合のみ（値は％）
		PanelColor = 3,	// 進行ルートが指定した値以上連なっている場合
		SameAttrUpper = 4,	// 同じ属性が指定した個数以上
		SameAttrLower = 5,	// 同じ属性が指定した個数以下
		IsLeader = 6,	// リーダーカードなら
		UsageCount = 7,	// スキルが指定した回数使われていた場合
	};

	/**
	 * dataset
	 */
	public int id;
	public string name;
	public int type;
	public int target;				// 対象
	public int fire;
	public int water;
	public int thunder;

	public int paramType;			// 比率かどうか
	public int param;				// %で指定されていたら、1. 固定値で指定されていたら2.
	public int param2;				// %で指定されていたら、1. 固定値で指定されていたら2. scale用
	public int param3;				// %で指定されていたら、1. 固定値で指定されていたら2.(不可視の攻撃力表現型) scale2用
	public int param4;				// ハスト燃焼フィーバータイム制御ペナルティ
	public int param5;				// bosskeisen用１ param2でHP減少ペナ
	public int param6;				// bosskeisen用２ param2でHP減少ペナ

	public int comboNum;							// コンボスキル用の必要コンボ数

	public XorInt timing;			// 発動時間

	// 条件スキル用
	public int condition;			// 発動する条件
	public int conditionParam;		// 条件で使用するパラメータ（比率か、属性か、列か）

	public string text;

	public SkillData () : base()
	{
	}

	// サーバから受け取ったjson(dataset)をこのクラスに代入
	public void json2Skill(JSONObject jsonObject) {
		id = getJsonIntField(jsonObject, "id");
		name = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "name"));
		type = getJsonIntField(jsonObject, "type");
		target = getJsonIntField(jsonObject, "target");
		fire = getJsonIntField(jsonObject, "attrFire");
		water = getJsonIntField(jsonObject, "attrWater");
		thunder = getJsonIntField(jsonObject, "attrThunder");
		paramType = getJsonIntField(jsonObject, "ratioType");
		param = getJsonIntField(jsonObject, "ratioValue");
		// timing is an XorInt and is assigned here from the int that was read.
		timing = getJsonIntField(jsonObject, "timing");
		text = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "info"));
		// jsonにサーバから受け取ったデータがなくで落ちてしまわないように以下のように文で括る
		if( this.getVersionName2Int() >= 126){
			param2 = getJsonIntField(jsonObject, "ratioValue2");
			param3 = getJsonIntField(jsonObject, "ratioValue3");
		}
		
		if( this.getVersionName2Int() >= 145){
			param4 = getJsonIntField(jsonObject, "ratioValue4");
			param5 = getJsonIntField(jsonObject, "ratioValue5");
			param6 = getJsonIntField(jsonObject, "ratioValue6");
			comboNum = getJsonIntField(jsonObject, "correctCount");
		}

		if( this.getVersionName2Int() >= 150){
			condition = getJsonIntField(jsonObject, "condition");
			conditionParam = getJsonIntField(jsonObject, "conditionValue");
		}
	}

	public JSONObject ToJson()
	{
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT);

		json.AddField("id", id);
		// The name and info texts are encoded back with EncodeUTF8ToUnicode, mirroring the
		// conversion applied when json2Skill reads them.
		json.AddField("name", EncodeUTF8ToUnicode(name));
		json.AddField("type", type);
		json.AddField("target", target);
		json.AddField("attrFire", fire);
		json.AddField("attrWater", water);			
		json.AddField("attrThunder", thunder);
		json.AddField("ratioType", paramType);
		json.AddField("ratioValue", param);
		json.AddField("timing", timing);			
		json.AddField("info", EncodeUTF8ToUnicode(text));
		// Unlike json2Skill, this writes every versioned field whatever the version, so the output
		// always holds all keys.
		json.AddField("ratioValue2", param2);
		json.AddField("ratioValue3", param3);
		json.AddField("ratioValue4", param4);
		json.AddField("ratioValue5", param5);
		json.AddField("ratioValue6", param6);
		json.AddField("correctCount", comboNum);
		json.AddField("condition", condition);
		json.AddField("conditionValue", conditionParam);

		return json;
	}

	public void printSkillData() {
		Debug.Log ("id: " + id + ", SkillName: " + name);
	}

	public override bool validateData()
	{
		if (id > 0)
		{
			return true;
		}
		return false;
	}

}
