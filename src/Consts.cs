/*
 * Holds shared debug switches, game constants, lookup tables and enums. It is used only through
 * its const, static and nested members, and has no instance behaviour.
 */
using UnityEngine;

public class Consts : MonoBehaviour {
	//================================
	/*
	 * 便利なdefine
	 * 
	 * 
	 * */
	public const bool DEBUG = false;
	/// <summary>
	/// Every switch is a compile-time false, so code guarded by them is constant-folded away until
	/// one is set to true.
	/// </summary>
	public const bool DEBUG_NOTIFICATION = false;
	public const bool DEBUG_PRESENT = false;
	public const bool DEBUG_FRIEND_ID_DISP = false;

	public const bool DEBUG_AREA_CLEAR = false;
	public const bool DEBUG_NEW_AREA = false;
	public const bool DEBUG_STAGE_CLEAR = false;
	public const bool DEBUG_NEW_STAGE = false;
	
	public const bool DEBUG_SEND_MESSAGE = false;
    public const bool DEBUG_COMMENT = false;
    public const bool DEBUG_NO_NOTIFICATION = false;
    public const bool DEBUG_TALK_PART_SKIP = false;
	public const bool DEBUG_BG_COLOR = false;
	
	/// <summary>
	/// Can reference TUTORIAL_ID unqualified because that enum is nested in this same class.
	/// </summary>
	public const TUTORIAL_ID DEBUG_DEFAULT_TUTORIAL_ID = TUTORIAL_ID.NONE;
    
		//ステージの即クリア
	public const bool DEBUG_QUEST_IMMEDIATE_CLEAR = false;
		//出現までの時間を短縮
	public const bool DEBUG_QUEST_QUICK_ENCOUNT   = false;

    public const bool DEBUG_ALL_COLLECT = false;
    public const bool DEBUG_ALL_INCOLLECT = false;
	
	public const bool DEBUG_SUPER_POWER = false;

	public const bool DEBUG_ENEMY_SUPER_POWER = false;
	
	public const bool DEBUG_ALLWAYS_SPECIALSKILL = false;
	
	public const bool DEBUG_QUIZ_STOP_TIMER = false;
	
	public const bool DEBUG_SSKILL_DAMAGE_LOG = false;

	public const bool DEBUG_NO_DAMAGE			= false;
	
	public const bool DEBUG_ENEMY_NO_DAMAGE		= false;
	
	
	//================================
	// 定数
	
	// 属性
	public const int ATTR_F	 = 0;
	/// <summary>
	/// ATTR_F, W and T are 0 to 2, the combined attributes are 3 to 6, and ATTR_NONE and
	/// ATTR_INVALID are negative and lie outside that range.
	/// </summary>
	public const int ATTR_W	 = 1;
	public const int ATTR_T	 = 2;
	public const int ATTR_FW = 3;
	public const int ATTR_FT = 4;
	public const int ATTR_WT = 5;
	public const int ATTR_FWT = 6;
	public const int ATTR_NONE = -1;
	public const int ATTR_INVALID	= -99999;
	/// <summary>
	/// Seven entries, the same count as the attribute values ATTR_F through ATTR_FWT.
	/// </summary>
	public static readonly string[] GENRE_FILENAME = {"3","1","2","4","5","6","7"};

	// 相性
	public static float[,] AISHOU = new float[,]{
		{ 1f,	0.5f,	1.5f },
		{ 1.5f,	1f,		0.5f },
		{ 0.5f,	1.5f,	1f }
	};
	
	/// <summary>
	/// AISHOU contains only these three values, and each row and each column holds one of each. For
	/// example, [0,2] is AISHOU_GOOD and [0,1] is AISHOU_BAD.
	/// </summary>
	public const float AISHOU_GOOD   = 1.5f;
	public const float AISHOU_NORMAL = 1f;
	public const float AISHOU_BAD    = 0.5f;
	
	/**
	 * 連撃係数テーブル
	 */
	public static float[] RENGEKI = {
		1f, 1.1f, 1.2f, 1.3f, 1.5f,
	};
	
	/// <summary>
	/// STAGE_ID_EVENT_DEFENCE is static readonly rather than const, so it cannot be used as a
	/// switch case label or in other constant expressions.
	/// </summary>
	public const int STAGE_ID_EVENT    = 998;
    public static readonly int STAGE_ID_EVENT_DEFENCE = 997;
	public const int STAGE_ID_PVN = 999;
	
	// 弱体化属性
	public static readonly string[] WEAKEN_ATTRIBUTE_FILENAME = {"3", "1", "4", "2", "5", "6", "7"};
	
	// キャラ種別(0:なし,1:進化種,2:覚醒種)
	public enum CARD_RACE {
		/// <summary>
		/// Implicit numbering gives EVOL 1 and AWAKE 2.
		/// </summary>
		NONE = 0,
		EVOL,
		AWAKE,
	}
	
	// レアリティ
	public enum RARITY {
		/// <summary>
		/// Values rise with rarity, from C = 1 up to SS = 9, so rarities can be compared
		/// numerically.
		/// </summary>
		NONE = 0,
		C		,	// C
		C_PLUS	,	// C+
		B		,	// B
		B_PLUS	,	// B+
		A		,	// A
		A_PLUS	,	// A+
		S		,	// S
		S_PLUS	,	// S+
		SS		,	// SS
	}
	
	// OBJの再生クリックで進むべきページへ変更
	public enum PROGRESS {
		LOCKED = 0		,	// 未取得
		NEW				,	// 未ロック解除
		NORMAL			,	// 通常ページ（この後new_pageになる場合あり）
		JUST_CLEARD		,	// 見たばかりのページ
		CLEARD			,	// 各ページが終わった
	}

	// ステージインフォの難易度種別
	public enum STAGE_ICON_TYPE {
		NORMAL = 0		,	//通常アイコン
		TRIAL			,	//トライアルアイコン
		BOSS			,	//BOSSアイコン
		TUTORIAL_BOSS	,	//チュートリアルBOSSアイコン
	}

	//プレゼント種別
    public enum PRESENT_TYPE
    {
        NONE,		//なし
        MONEY,		//マネー
        CRYSTAL,	//クリスタル
        FP,			//フレンドポイント
        CARD,		//カード
    }

	/// <summary>
	/// With an explicit int base and implicit numbering, TUTORIAL is 0 and FRIEND_10 is 11.
	/// Reordering entries changes these numbers.
	/// </summary>
	public enum GACHA_ID : int
  {
		TUTORIAL = 0,
		FRIEND,
		CRYSTAL,
		CARD_10,
		TUTORIAL_LIST,
		CRYSTAL_RETRY,
		CARD_10_RETRY,
		EVENT,
		EVENT_RETRY,
		EVENT_10,
		EVENT_10_RETRY,
		FRIEND_10
  }

	public const int GACHA_EXEC_COST_MATE = 200;
	/// <summary>
	/// The ten-pull costs are exactly ten singles: 200 × 10 = 2000 and 5 × 10 = 50.
	/// </summary>
	public const int GACHA_EXEC_COST_MATE_10 = GACHA_EXEC_COST_MATE * 10;
	public const int GACHA_EXEC_COST_CRYSTAL = 5;
	public const int GACHA_EXEC_COST_CARD_10 = 50;
	public const int GACHA_EXEC_COST_EVENT = 5;
	public const int GACHA_EXEC_COST_EVENT_10LEN = GACHA_EXEC_COST_EVENT * 10;

    
    
	public const int USER_NAME_LENGTH_MAX = 10;
	public const int INVITE_COSE_LENGTH_MAX = 8;
	public const int PROFILE_COMMENT_LENGTH_MAX = 40;
	public const int FRIEND_MESSAGE_LENGTH_MAX = 512;
	
	/// <summary>
	/// Allowed lengths are inclusive ranges: email 5 to 50 characters and password 6 to 16.
	/// </summary>
	public const int ADVANCED_EMAIL_LENGTH_MAX = 50;
	public const int ADVANCED_EMAIL_LENGTH_MIN = 5;
	public const int ADVANCED_ANSWER_LENGTH_MAX = 50;
	public const int ADVANCED_PASSWORD_LENGTH_MAX = 16;
	public const int ADVANCED_PASSWORD_LENGTH_MIN = 6;

	// ステータス異常ビット
	public const int STATUS_BIT_WEAKENATTR	= 1 << 0;	// 属性弱体
	/// <summary>
	/// Each status is a distinct power of two, so statuses combine with | and are tested with
	/// &amp;. For example, stun plus poison is 2 | 8 = 10.
	/// </summary>
	public const int STATUS_BIT_STUN		= 1 << 1;	// 行動不能
	public const int STATUS_BIT_SKILLSTUN	= 1 << 2;	// スキル封印
	public const int STATUS_BIT_POISON		= 1 << 3;	// 毒
	
	// テキスト表示速度
	public const int TEXT_SPEED_NORMAL	= 45;	// 通常速度(秒間文字数、動的変更不可)
	/// <summary>
	/// At 45 characters per second a 90-character line takes 2 seconds, and at 70 it takes about
	/// 1.29 seconds.
	/// </summary>
	public const int TEXT_SPEED_HIGH	= 70;	// 高速化(同)

	//チュートリアル種別
	public enum TUTORIAL_ID {
		/// <summary>
		/// Values are positional from NONE = 0, so inserting or removing an entry shifts every
		/// later number.
		/// </summary>
		NONE,
		DUMMY_01,
		DUMMY_02,
		DUMMY_03,
		DUMMY_04,
		DUMMY_05,
		DUMMY_06,
		DUMMY_07,
		CHOOSE_FIRST_CARD,
		AREA_OPEN,
		AREA,
		HELPER_SELECT,
		BATTLE_1,
		DUMMY_13,
		DUMMY_14,
		DUMMY_15,
		CARD_OPEN,
		CARD_1,
		CARD_2,
		CARD_DECK,
		CARD_POWERUP,
		CARD_SALE,
		FRIEND_OPEN,
		FRIEND,
		CARD_EVOL_OPEN,
		CARD_EVOL_1,
		CARD_EVOL_2,
		TOURNAMENT_OPEN,
		TOURNAMENT,
		TOURNAMENT_CLEAR,
		EVENT_BOSS,
		EVENT_BOSS_BATTLE,
		EVENT_WIZ_CAT,
		EX_1_07_OPEN,
		EX_1_07_CLEAR,
		EX_1_10_OPEN,
		EX_1_10_CLEAR,
		EX_2_OPEN,
		EX_2_04_OPEN,
		EX_2_04_CLEAR,
		EX_2_07_OPEN,
		EX_2_07_CLEAR,
		EX_2_10_OPEN,
		EX_2_10_BOSS,
		EX_2_10_CLEAR,
		EX_3_OPEN,
		EX_3_02_CLEAR,
		EX_3_03_CLEAR,
		EX_3_05_CLEAR,
		EX_3_06_BOSS,
		EX_3_06_CLEAR,
		EX_3_09_CLEAR,
		EX_3_10_BOSS,
		EX_3_13_CLEAR,
		EX_3_14_BOSS,
		EX_3_14_CLEAR,
		EX_3_15_BOSS,
		EX_3_15_CLEAR,
		EX_4_OPEN,
		EX_4_03_CLEAR,
		EX_4_04_CLEAR,
		EX_4_07_CLEAR,
		EX_4_08_BOSS_BEFORE,
		EX_4_08_BOSS_AFTER,
		EX_4_08_CLEAR,
		EX_4_10_CLEAR,
		EX_4_11_BOSS_BEFORE,
		EX_4_11_BOSS_AFTER,
		EX_4_11_CLEAR,
		EX_4_13_CLEAR,
		EX_4_14_BOSS_BEFORE,
		EX_4_14_BOSS_AFTER,
		EX_4_14_CLEAR,
		EX_4_15_BOSS_BEFORE,
		EX_4_15_BOSS_AFTER,
		EX_4_15_CLEAR,
		EX_5_OPEN,
		EX_5_01_BOSS_BEFORE,
		EX_5_01_BOSS_AFTER,
		EX_5_01_CLEAR,
		EX_5_03_CLEAR,
		EX_5_05_CLEAR,
		EX_5_06_BOSS_AFTER,
		EX_5_07_03_BOSS_AFTER,
		EX_5_07_04_BOSS_AFTER,
		EX_5_07_CLEAR,
		EX_5_08_BOSS_AFTER,
		EX_5_08_CLEAR,
		EX_5_09_BOSS_BEFORE,
		EX_5_09_BOSS_AFTER,
		EX_5_09_CLEAR,
		EX_5_10_BOSS_BEFORE,
		EX_5_10_BOSS_AFTER,
		EX_5_10_CLEAR,
		EX_5_12_CLEAR,
		EX_5_13_CLEAR,
		EX_5_14_BOSS_BEFORE,
		EX_5_14_BOSS_AFTER,
		EX_5_15_START,
		EX_5_15_BOSS_BEFORE,
		EX_5_15_BOSS_AFTER,
		EX_5_15_CLEAR,
		EX_6_00_OPEN,
		EX_6_01_START,
		EX_6_02_START,
		EX_6_03_CLEAR,
		EX_6_06_START,
		EX_6_06_CLEAR,
		EX_6_07_START,
		EX_6_07_01_START,
		EX_6_07_04_START,
		EX_6_07_BOSS_BEFORE,
		EX_6_07_BOSS_AFTER,
		EX_6_08_START,
		EX_6_09_CLEAR,
		EX_6_10_START,
		EX_6_11_CLEAR,
		EX_6_12_START,
		EX_6_12_CLEAR,
		EX_6_13_START,
		EX_6_13_01_START,
		EX_6_13_CLEAR,
		EX_6_14_START,
		EX_6_14_04_START,
		EX_6_14_BOSS_BEFORE,
		EX_6_14_BOSS_AFTER,
		EX_6_15_START,
		EX_6_15_01_START,
		EX_6_15_BOSS_BEFORE,
		EX_6_15_BOSS_AFTER,
		EX_6_15_CLEAR,	// 最終チュートリアル

		/// <summary>
		/// MAX equals the number of entries before it.
		/// </summary>
		MAX,
		/// <summary>
		/// COMPLETE shares its integer value with EX_1_07_OPEN, so the two compare equal.
		/// </summary>
		COMPLETE = EX_1_07_OPEN,
	}
};
