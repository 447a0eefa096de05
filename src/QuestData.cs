/*
 * Holds one quest or dungeon definition parsed from JSON. It covers boss and enemy group ids,
 * titles and messages, a quiz level range and six genres, event ratios, and background and dungeon
 * field settings with up to ten texture names each. It also holds up to four talk lines with
 * images and an optional colored event string. json2Data reads the id, then calls the virtual
 * setId so a subclass can choose which key fills id4StepGen, and fills everything else in one
 * pass. The Texture2D arrays are sized to match the name arrays but are not filled here.
 * validateData accepts only a positive id.
 */
using System;
using UnityEngine;

/// <summary>
///   クエスト情報
/// </summary>
[Serializable]
public class QuestData : AbstractData
{
  // ダンジョンの種類
  public enum DUNGEON_TYPE
  {
    /// <summary>
    /// These values are not contiguous. dungeonType is stored as a plain int, so it must be cast to
    /// this enum before comparing.
    /// </summary>
    NO_CONTINUE = 1,  // コンテニューできず、最下層まで踏破しないと報酬がもらえない
    CHOICES_2   = 4,  // 進む方向を選択(2択)する
    CHOICES_3   = 5,  // 進む方向を選択(3択)する
  }

  // 時間帯
  public enum TimeZone
  {
    /// <summary>
    /// None is 0 and the rest count up from 1, so Max is 6, one past the last time of day.
    /// </summary>
    None    = 0, // 指定無し
    Morning,    // 朝
    Daytime,    // 昼
    Evening,    // 夕（夕方）
    Night,      // 夜
    Other,      // その他
    Max
  }

  // 天候
  public enum Weather
  {
    None      = 0, // 指定無し
    Fine      = 1, // 晴れ
    Cloudy    = 2, // 曇り
    Rain      = 3, // 雨
    Thunder   = 4, // 雷雨（にわか雨）
    Snow      = 5, // 雪
    Dark      = 6, // 闇
    SandStorm = 7, // 砂嵐
    SnowSmall = 8,
    SnowStorm = 9,
    Sparks    = 10,
    ZeroWorld = 11,
    Wind      = 12,   // 風
    Fireworks = 13,
    Ghost     = 14,
    /// <summary>
    /// Max is one more than Ghost, the last named value at 14.
    /// </summary>
    Max       = 15,
  }

  // フィールドモデルタイプ
  public enum FIELD_MODEL
  {
     DUNGEON          = 0,     // ダンジョン
     GRASS            = 1,     // 草原
     FOREST           = 2,     // 森
     HIGHWAY          = 3,     // ハイウェイ
     DESERT           = 4,     // 砂漠
     NIGHT_DESERT     = 5,     // 砂漠・夜
     ICE              = 6,     // 氷原
     WATERSIDE        = 7,     // 水辺
     RAID_BATTLE      = 8,
     STAIR            = 9,     // 昇降機
     NIGHT_STAIR      = 10,     // 昇降機・夜
     RUINS            = 11,    // 遺跡
     CITY             = 12,    // 城下街
     FOREST_XMAS      = 13,    // 森・クリスマス
     SANGOKU          = 14,    // 三国志
     WORLD_ZERO       = 15,    // 02
     TOWER_THUNDER    = 16,    // 雷を帯びたの塔
     SHRINE           = 17,
     TOWER_THUNDER_ROOF = 18,
     BASEBALL_PASSAGE = 19,    // 野球場通路
     BASEBALL_DOME    = 20,    // 野球場
     BASEBALL_DOME_NIGHT = 21, // 野球場夜
     STREET = 22,              // 街
     STREET_FLAMES = 23,       // 戦場の街
     FOREST_RUINS = 24,        // ルサールカ
     CHURCH = 25,              // 教会
     CHURCH_FLAMES = 26,       // 炎に包まれた教会
     SOCCER = 27,              // サッカー場
     BEACH = 28,               // 海岸
     RYOKAN = 29,              // 旅館

     /// <summary>
     /// CIRCUS jumps to 1000, so these values cannot serve as a dense array index.
     /// </summary>
     CIRCUS           = 1000,  // サーカス
     // Tools用
     Max        = 1001,
  }

  //-------------------------------------------------------------
  // メンバー値
  //-------------------------------------------------------------
  
  public int id = 0;
  /// <summary>
  /// Filled by setId: from qsi here, and from qdi in the event dungeon subclass.
  /// </summary>
  public int id4StepGen = 0;
  public int enemyGroupRatioId = 0;
  public int bossGroupId = 0;
  public int bossType = 0;
  public string title = null;         // ダンジョン名
  public string stageTitle = null;    // ステージ名(イベントダンジョン)
  public string text;                 // 探索情報のメッセージ
  public int requiredAction = 0;      // 必要行動回数
  public int requiredRating = 0;      // 称号ID
  public int step = 0;                // ダンジョンの層数
  public int minQuizLvl;              // フィールドの標準クイズレベル下限
  public int maxQuizLvl;              // フィールドの標準クイズレベル上限

  public int genre1;
  public int genre2;
  public int genre3;
  public int genre4;
  public int genre5;
  public int genre6;

  // 各抽選の発生割合
  public int encountRatio = 0;  // 戦闘発生割合
  public int crystalRatio = 0;  // クリスタル発生割合
  public int moneyRatio = 0;    // お金発生割合
  public int nothingRatio = 0;  // 探索ハズレの割合

  public string msg1 = null;    // 探索情報1
  public int progressMsg1 = 0;  // 探索情報1を表示する開始行動回数
  public string msg2 = null;    // 探索情報2
  public int progressMsg2 = 0;  // 探索情報2を表示する開始行動回数

  public int bgmId;             // BGMのID(使うのはWebAPIで指定があるときのみ)

  /// <summary>
  /// Has ten slots filled by index from b_texture1 to b_texture10; a skipped key leaves its slot
  /// null.
  /// </summary>
  public string[] b_texture = new string[10];
  public int bTexNum = 0;       // 背景フィールドのモデルに張り付ける画像データの数
  /// <summary>
  /// Has the same length as b_texture, but json2Data loads no textures into it.
  /// </summary>
  public Texture2D[] bTexture2dList = new Texture2D[10];   // bTexture に対応する Texture2D

  public string[] d_texture = new string[10];
  public int dTexNum = 0;       // ダンジョンフィールドのモデルに張り付ける画像データの数
  public Texture2D[] dTexture2dList = new Texture2D[10];   // dTexture に対応する Texture2D

  public string talkText1;
  public string talkImg1 = null;
  public string talkText2;
  public string talkImg2 = null;
  public string talkText3;
  public string talkImg3 = null;
  public string talkText4;
  public string talkImg4 = null;

  public int b_modelType;       // 背景フィールドのタイプ
  public TimeZone b_TimeZone;   // 背景フィールドの時間帯
  public Weather b_Weather;     // 背景フィールドの天候

  public int d_modelType;       // ダンジョンフィールドのタイプ
  public TimeZone d_TimeZone;   // ダンジョンフィールドの時間帯
  public Weather d_Weather;     // ダンジョンフィールドの天候

  public int dungeonType; // ダンジョンの種類

  public int state;   // 状態 0:目的地未決定 1:目的地決定済み 2:ダンジョン中 3:ダンジョン踏破後 300:戻り探索中

  public string pvnRatingInfo = null;    // PVN向け: 称号情報
  public string eventStr = null;
  public int eventCol_r;
  public int eventCol_g;
  public int eventCol_b;
    
  public override void json2Data(JSONObject jsonObject)
  {
    id = getJsonIntField(jsonObject, "id");
    // This must follow the id read. The virtual call lets QuestDataForEventDungeon read qdi
    // instead of qsi.
    setId(jsonObject);
    enemyGroupRatioId = getJsonIntField(jsonObject, "enemyGroupRatioId");
    bossGroupId = getJsonIntField(jsonObject, "bossGroupId");
    bossType = getJsonIntField(jsonObject, "bossType");
    title = convertJSONUnicode2UTF8WithoutEncoding (getJsonStrField(jsonObject, "title"));
    text = convertJSONUnicode2UTF8WithoutEncoding (getJsonStrField(jsonObject, "text"));
    requiredAction = getJsonIntField(jsonObject, "requiredAction");
    step = getJsonIntField(jsonObject, "step");

    minQuizLvl = getJsonIntField(jsonObject, "minQuizLvl");
    maxQuizLvl = getJsonIntField(jsonObject, "maxQuizLvl");

    genre1 = getJsonIntField(jsonObject, "genre1");
    genre2 = getJsonIntField(jsonObject, "genre2");
    genre3 = getJsonIntField(jsonObject, "genre3");
    genre4 = getJsonIntField(jsonObject, "genre4");
    genre5 = getJsonIntField(jsonObject, "genre5");
    genre6 = getJsonIntField(jsonObject, "genre6");

    encountRatio = getJsonIntField(jsonObject, "encountRatio");
    crystalRatio = getJsonIntField(jsonObject, "crystalRatio");
    moneyRatio = getJsonIntField(jsonObject, "moneyRatio");
    nothingRatio = getJsonIntField(jsonObject, "nothingRatio");

    msg1 = convertJSONUnicode2UTF8WithoutEncoding (getJsonStrField(jsonObject, "msg1"));
    progressMsg1 = getJsonIntField(jsonObject, "progressMsg1");
    msg2 = convertJSONUnicode2UTF8WithoutEncoding (getJsonStrField(jsonObject, "msg2"));
    progressMsg2 = getJsonIntField(jsonObject, "progressMsg2");

    state = getJsonIntField(jsonObject, "state");
    pvnRatingInfo = convertJSONUnicode2UTF8WithoutEncoding (getJsonStrField(jsonObject, "pvnRatingInfo"));
    eventStr    = convertJSONUnicode2UTF8WithoutEncoding (getJsonStrField(jsonObject, "cpStr"));
    // The colour channels are overwritten only when cpStrColor exists; otherwise each stays at 0
    // on a new instance.
    JSONObject colObj = jsonObject.GetField("cpStrColor");
    if(colObj != null)
    {
        eventCol_r = getJsonIntField (colObj,"r");
        eventCol_g = getJsonIntField( colObj, "g");
        eventCol_b = getJsonIntField( colObj, "b");
    }

    requiredRating  = getJsonIntField(jsonObject, "requiredRating");
    bgmId           = getJsonIntField    (jsonObject, "bgmId");

    b_modelType = getJsonIntField(jsonObject, "b_modelType");
    // Reads keys b_texture1 to b_texture10, mapping each to index i so that slot positions match
    // key numbers.
    for (int i = 0; i < 10; ++i)
    {
      string strT = getJsonStrField(jsonObject, "b_texture" + (i + 1));
      string str = convertJSONUnicode2UTF8WithoutEncoding (strT);
      // A null, empty or lone-comma value counts as no texture. For example, b_texture1 "a",
      // b_texture2 "" and b_texture3 "c" give the slots a.png, null, c.png and a bTexNum of 2. So
      // bTexNum is a count of filled slots, not the length of a packed prefix.
      if (str != null && str != string.Empty && str != ",") {
        // The .png suffix is added here, so the JSON supplies names without an extension.
        b_texture [i] = str + ".png";
        ++bTexNum;
      }
    }
    // The casts do no range check, so an out-of-range number is kept as an unnamed enum value.
    b_TimeZone = (TimeZone)getJsonIntField(jsonObject, "b_timeZone");
    b_Weather = (Weather)getJsonIntField(jsonObject, "b_weather");

    d_modelType = getJsonIntField(jsonObject, "d_modelType");
    // Follows the same rules as the background loop, for d_texture1 to d_texture10.
    for (int i = 0; i < 10; ++i)
    {
      string str = convertJSONUnicode2UTF8WithoutEncoding (getJsonStrField(jsonObject, "d_texture" + (i + 1)));
      if (str != null && str != string.Empty && str != ",") {
        d_texture [i] = str + ".png";
        ++dTexNum;
      }
    }
    d_TimeZone = (TimeZone)getJsonIntField(jsonObject, "d_timeZone");
    d_Weather = (Weather)getJsonIntField(jsonObject, "d_weather");

    // An image is read only when its talk text exists; otherwise talkImg keeps its null
    // initializer.
    if(jsonObject.HasField("talkText1") == true)
    {
        talkText1 = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "talkText1"));
        if (jsonObject.HasField ("talkImg1") == true) 
        {
            talkImg1 = convertJSONUnicode2UTF8WithoutEncoding (getJsonStrField (jsonObject, "talkImg1"));
        }
    }
    
    if(jsonObject.HasField("talkText2") == true)
    {
      talkText2 = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "talkText2"));
      if(jsonObject.HasField("talkImg2") == true)
      {
        talkImg2 = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "talkImg2"));
      }
    }
    
    if(jsonObject.HasField("talkText3") == true)
    {
      talkText3 = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "talkText3"));
      if(jsonObject.HasField("talkImg3") == true)
      {
        talkImg3 = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "talkImg3"));
      }
    }
    
    if(jsonObject.HasField("talkText4") == true)
    {
      talkText4 = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject , "talkText4"));
      if(jsonObject.HasField("talkImg4") == true)
      {
        talkImg4 = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "talkImg4"));
      }
    }
      
    // Stored as an int; the named values for it are in DUNGEON_TYPE.
    dungeonType = getJsonIntField(jsonObject, "dungeonType");
  }


  /// <summary>
  /// mockAPIでレスポンスを判定するために使用する
  /// </summary>
  /// <returns></returns>
  public override bool validateData()
    {
      if (id > 0) {
        return true;
      }
      return false;
    }
    

  /// <summary>
  /// Override this to read id4StepGen from a different key. json2Data calls it right after reading
  /// id.
  /// </summary>
  public virtual void setId(JSONObject jsonObject)
  {
    id4StepGen = getJsonIntField(jsonObject, "qsi");
  }
    
  public virtual void printQuest()
  {
    Debug.Log("id: " + id + ", ittle: " + title + ", text: " + text + ", id4StepGen: " + id4StepGen
              + ", requiredRating: " + requiredRating + ", bgmId: " + bgmId
              + ", pvnRatingInfo: " + pvnRatingInfo + ", dungeonType: " + dungeonType);
  }
}
