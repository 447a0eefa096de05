/*
 * Holds one card's master data. json2CardData and json2CardDataWithId differ only in the key that
 * supplies cardId, and both then fill the rest through json2CardBody; CardDataToJson writes the
 * values back out. Every JSON key is a mutable static string. When isShortJsonVersion() is true,
 * each entry point first calls changeVariableName, which rewrites many keys to short forms for the
 * whole process, for every instance and for the EnemyData subclass. The card also keeps up to four
 * textures, one per image size type, which setTextureBySizeType replaces and ReleaseAllTexture
 * hands to Utils.DestroyTexture.
 */
using UnityEngine;
using System.Collections.Generic;
//using ex2D;
using System;

public class CardData : AbstractData {

    /// <summary>
    /// validateData accepts the card only when this is positive.
    /// </summary>
    public int cardId;
    public int deliveredId;
    /// <summary>
    /// This is the hash code of the whole base chara string, prefix included, not a parsed number,
    /// so equal strings give equal values within a run.
    /// </summary>
    public int charaId;
    /// <summary>
    /// Parsed from whatever follows the first five characters of the base chara string; it keeps
    /// its previous value when that string is five characters or shorter.
    /// </summary>
    public int baseCharaId;
    public string name;
    public int rarity;
    public int attr;
    public int genre;
    public int race;
    public int minAttack;
    public int maxAttack;
    public int attackLine;
    public int minHealth;
    public int maxHealth;
    public int healthLine;
    public int cost;
    public int price;
    public int compoExp;
    public int breedNum;
    public string breedName;
    public int awakeProb;
    /// <summary>
    /// Null unless the JSON carried the matching skill object; CardDataToJson writes it only when
    /// non-null.
    /// </summary>
    public SkillData answerSkillData;
    public SkillData spSkillData;
	/// <summary>
	/// Rebuilt in JSON order whenever "AwakeSkills" is present, otherwise left as it was.
	/// </summary>
	public SkillData[] AwakeSkills;
    public int evoNow;
    public int evoMax;
    public int nextEvoCardId;
    public int nextEvoMoney;
    /// <summary>
    /// Each of the four requiredCard arrays has eight slots; slot i holds the value under the key
    /// ending in i + 1, so "requiredCardId1" fills requiredCardIdArray[0].
    /// </summary>
    public int[] requiredCardIdArray = new int[8];
    public string[] requiredCardNameArray = new string[8];
    public int[] requiredCardAttrArray = new int[8];
    public int[] requiredCardRarelityArray = new int[8];
    public string illustrator;
    public string text;
    public string smallImg;
    public string middleImg;
	public string middleImg2;
    public string bigImg;
	private string deletedAt; //処理上は使いません。JSONの表記ミスに気づかないままリリースしてしまったため、ここに記載。
	public float compoCostRatio;
    /// <summary>
    /// Once set through setTextureBySizeType, the card owns these: setting the slot again or
    /// calling ReleaseAllTexture passes the held texture to Utils.DestroyTexture.
    /// </summary>
    public Texture2D smallTexture;
    public Texture2D middleTexture;
    public Texture2D middle2Texture;
    public Texture2D bigTexture;

    /// <summary>
    /// These keys are plain static fields, not constants. changeVariableName overwrites most of
    /// them, and the new values stay in effect for every later read or write by any instance.
    /// </summary>
    public static string ID = "id";
    public static string CARDID = "cardId";
    public static string NAME = "name";
    public static string RARITY = "rarity";
    public static string ATTRIBUTE = "attr";
    public static string GENRE = "genre";
    public static string RACE = "race";
    public static string MINATTACK = "minAttack";
    public static string MAXATTACK = "maxAttack";
    public static string ATTACKLINE = "attackLine";
    public static string MINHEALTH = "minHealth";
    public static string MAXHEALTH = "maxHealth";
    public static string HEALTHLINE = "healthLine";
    public static string COST = "cost";
    public static string PRICE = "price";
    public static string COMPOEXP = "compoExp";
    public static string EVOL_NOW = "evoNow";
    public static string EVOL_MAX = "evoMax";
    public static string NEXTEVOCARDID = "nextEvoCardId";
    public static string NEXTEVOMONEY = "nextEvoMoney";
    public static string REQUIREDCARDID = "requiredCardId";
    public static string REQUIREDCARDIMG = "requiredCardImg";
    public static string REQUIREDCARDATTR = "requiredCardAttr";
    public static string REQUIREDCARDRARELITY = "requiredCardRarelity";
    public static string ILLUSTRATOR = "illustrator";
    public static string TEXT = "text";
    public static string SMALLIMG = "smallImg";
    public static string MIDDLEIMG = "middleImg";
	public static string MIDDLEIMG2 = "middleImg2";
    public static string BIGIMG = "bigImg";
    public static string BASE_CHARA_ID = "baseId";
    public static string COMPOCOSTRATIO = "compoCostRatio";
    public static string BREEDNUM = "breed";
    public static string BREEDNAME = "breedName";
    public static string AWAKEPROB = "awakeProb";

    public void json2CardData(JSONObject jsonObject) {
        if (isShortJsonVersion()) {
            // This must run before any key is read, because the cardId lookup below already uses
            // the switched CARDID.
            changeVariableName();
        }
        cardId = getJsonIntField(jsonObject, CARDID);
        json2CardBody(jsonObject);
    }
    /// <summary>
    /// DeckImageControllerのonSerchFinished()専用。
    /// cardId取得元が異なる特殊なJSON変換処理です。
    /// しかも本当ならcardIdに入れてはいけない情報も入っている。
    /// </summary>
    /// <param name="jsonObject">Json object.</param>
    public void json2CardDataWithId(JSONObject jsonObject) {
        if (isShortJsonVersion()) {
            changeVariableName();
        }
        // Reads the value under ID rather than CARDID; both keys are rewritten in short mode, so
        // this difference holds in either mode.
        cardId = getJsonIntField(jsonObject, ID);
        json2CardBody(jsonObject);
    }

    private void json2CardBody(JSONObject jsonObject) {
        //カード情報
        name = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, NAME));
        // The string is treated as a five-character prefix followed by digits. Remove strips the
        // first five characters whatever they are, so "card_1042" gives "1042" and baseCharaId
        // 1042. TryParse sets baseCharaId to 0 when the rest is not a whole number.
        string baseCharaIDStr = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, BASE_CHARA_ID));

        if (!string.IsNullOrEmpty(baseCharaIDStr) && baseCharaIDStr.Length > "card_".Length) {
            //基礎charaIDはどの派生カードでも必ずついてます。
            baseCharaIDStr = baseCharaIDStr.Remove(0, "card_".Length);
            int.TryParse(baseCharaIDStr, out baseCharaId);
        }
        //キャラ情報
        charaId = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, BASE_CHARA_ID)).GetHashCode();
        rarity = getJsonIntField(jsonObject, RARITY);
        attr = getJsonIntField(jsonObject, ATTRIBUTE);
        genre = getJsonIntField(jsonObject, GENRE);
        race = getJsonIntField(jsonObject, RACE);
        minAttack = getJsonIntField(jsonObject, MINATTACK);
        maxAttack = getJsonIntField(jsonObject, MAXATTACK);
        attackLine = getJsonIntField(jsonObject, ATTACKLINE);
        minHealth = getJsonIntField(jsonObject, MINHEALTH);
        maxHealth = getJsonIntField(jsonObject, MAXHEALTH);
        healthLine = getJsonIntField(jsonObject, HEALTHLINE);
        cost = getJsonIntField(jsonObject, COST);
        price = getJsonIntField(jsonObject, PRICE);
        compoExp = getJsonIntField(jsonObject, COMPOEXP);
		// The skill keys are literal strings that never change in short mode. When a key is
		// absent, the existing skill object is kept rather than cleared.
		if(jsonObject.HasField("AnswerSkill")) {
			answerSkillData = new SkillData();
			answerSkillData.json2Skill(jsonObject.GetField("AnswerSkill"));
		}
		if(jsonObject.HasField("SpecialSkill")) {
			spSkillData = new SkillData();
			spSkillData.json2Skill(jsonObject.GetField("SpecialSkill"));
		}

        if(jsonObject.HasField("AwakeSkills")) {

            JSONObject awakeSkillsJson = jsonObject.GetField("AwakeSkills");
            List<SkillData> skillsList = new List<SkillData>();
            // Elements are parsed in order, so AwakeSkills[n] matches the n-th JSON entry.
            foreach(JSONObject skillJson in awakeSkillsJson.list) {
                SkillData skill = new SkillData();
                skill.json2Skill(skillJson);
                skillsList.Add(skill);
            }
            AwakeSkills = skillsList.ToArray();
        }

		//進化情報
        evoNow = getJsonIntField(jsonObject, EVOL_NOW);
        evoMax = getJsonIntField(jsonObject, EVOL_MAX);
        nextEvoCardId = getJsonIntField(jsonObject, NEXTEVOCARDID);
        nextEvoMoney = getJsonIntField(jsonObject, NEXTEVOMONEY);
        //変換素材情報
        requiredCardIdArray[0] = getJsonIntField(jsonObject, REQUIREDCARDID + "1");
        requiredCardIdArray[1] = getJsonIntField(jsonObject, REQUIREDCARDID + "2");
        requiredCardIdArray[2] = getJsonIntField(jsonObject, REQUIREDCARDID + "3");
        requiredCardIdArray[3] = getJsonIntField(jsonObject, REQUIREDCARDID + "4");
        requiredCardIdArray[4] = getJsonIntField(jsonObject, REQUIREDCARDID + "5");
        requiredCardIdArray[5] = getJsonIntField(jsonObject, REQUIREDCARDID + "6");
        requiredCardIdArray[6] = getJsonIntField(jsonObject, REQUIREDCARDID + "7");
        requiredCardIdArray[7] = getJsonIntField(jsonObject, REQUIREDCARDID + "8");

        // Unlike the display strings below, these names are stored without Unicode conversion.
        requiredCardNameArray[0] = getJsonStrField(jsonObject, REQUIREDCARDIMG + "1");
        requiredCardNameArray[1] = getJsonStrField(jsonObject, REQUIREDCARDIMG + "2");
        requiredCardNameArray[2] = getJsonStrField(jsonObject, REQUIREDCARDIMG + "3");
        requiredCardNameArray[3] = getJsonStrField(jsonObject, REQUIREDCARDIMG + "4");
        requiredCardNameArray[4] = getJsonStrField(jsonObject, REQUIREDCARDIMG + "5");
        requiredCardNameArray[5] = getJsonStrField(jsonObject, REQUIREDCARDIMG + "6");
        requiredCardNameArray[6] = getJsonStrField(jsonObject, REQUIREDCARDIMG + "7");
        requiredCardNameArray[7] = getJsonStrField(jsonObject, REQUIREDCARDIMG + "8");

        requiredCardAttrArray[0] = getJsonIntField(jsonObject, REQUIREDCARDATTR + "1");
        requiredCardAttrArray[1] = getJsonIntField(jsonObject, REQUIREDCARDATTR + "2");
        requiredCardAttrArray[2] = getJsonIntField(jsonObject, REQUIREDCARDATTR + "3");
        requiredCardAttrArray[3] = getJsonIntField(jsonObject, REQUIREDCARDATTR + "4");
        requiredCardAttrArray[4] = getJsonIntField(jsonObject, REQUIREDCARDATTR + "5");
        requiredCardAttrArray[5] = getJsonIntField(jsonObject, REQUIREDCARDATTR + "6");
        requiredCardAttrArray[6] = getJsonIntField(jsonObject, REQUIREDCARDATTR + "7");
        requiredCardAttrArray[7] = getJsonIntField(jsonObject, REQUIREDCARDATTR + "8");

        requiredCardRarelityArray[0] = getJsonIntField(jsonObject, REQUIREDCARDRARELITY + "1");
        requiredCardRarelityArray[1] = getJsonIntField(jsonObject, REQUIREDCARDRARELITY + "2");
        requiredCardRarelityArray[2] = getJsonIntField(jsonObject, REQUIREDCARDRARELITY + "3");
        requiredCardRarelityArray[3] = getJsonIntField(jsonObject, REQUIREDCARDRARELITY + "4");
        requiredCardRarelityArray[4] = getJsonIntField(jsonObject, REQUIREDCARDRARELITY + "5");
        requiredCardRarelityArray[5] = getJsonIntField(jsonObject, REQUIREDCARDRARELITY + "6");
        requiredCardRarelityArray[6] = getJsonIntField(jsonObject, REQUIREDCARDRARELITY + "7");
        requiredCardRarelityArray[7] = getJsonIntField(jsonObject, REQUIREDCARDRARELITY + "8");

        //紹介文
        illustrator = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, ILLUSTRATOR));
        text = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, TEXT));
        smallImg = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, SMALLIMG));
        middleImg = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, MIDDLEIMG));
		middleImg2 = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, MIDDLEIMG2));
        bigImg = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, BIGIMG));
        breedNum = getJsonIntField(jsonObject, BREEDNUM);
        breedName = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, BREEDNAME));
        
        awakeProb = getJsonIntField(jsonObject, AWAKEPROB);
        // compoCostRatio is the only value read as a float.
        compoCostRatio = getJsonFloatField(jsonObject, COMPOCOSTRATIO);
    }

    /// <summary>
    /// Calls changeVariableName first so the output keys match what json2CardData reads in the same
    /// mode. The output has no cardId, id or baseId field, so cardId, baseCharaId and charaId are
    /// not carried in it.
    /// </summary>
    public JSONObject CardDataToJson() {
        if (isShortJsonVersion()) {
            changeVariableName();
        }

        JSONObject obj = new JSONObject(JSONObject.Type.OBJECT);
        //カード情報
        obj.AddField(NAME, EncodeUTF8ToUnicode(name));
        obj.AddField(RARITY, rarity);
        obj.AddField(ATTRIBUTE, attr);
        obj.AddField(GENRE, genre);
        obj.AddField(RACE, race);
        obj.AddField(MINATTACK, minAttack);
        obj.AddField(MAXATTACK, maxAttack);
        obj.AddField(ATTACKLINE, attackLine);
        obj.AddField(MINHEALTH, minHealth);
        obj.AddField(MAXHEALTH, maxHealth);
        obj.AddField(HEALTHLINE, healthLine);
        obj.AddField(COST, cost);
        obj.AddField(PRICE, price);
        obj.AddField(COMPOEXP, compoExp);

        // Skills go under the same fixed keys json2CardBody reads, and only when present.
        if (answerSkillData != null) {
            obj.AddField("AnswerSkill", answerSkillData.ToJson());
        }

        if (spSkillData != null) {
            obj.AddField("SpecialSkill", spSkillData.ToJson());
        }

        if (AwakeSkills != null) {
            JSONObject awakeSkilJson = new JSONObject(JSONObject.Type.ARRAY);
            foreach(SkillData skill in AwakeSkills) {
                awakeSkilJson.Add(skill.ToJson());
            }
            obj.AddField("AwakeSkills", awakeSkilJson);
        }

        //進化情報
        obj.AddField(EVOL_NOW, evoNow);
        obj.AddField(EVOL_MAX, evoMax);

        obj.AddField(NEXTEVOCARDID, nextEvoCardId);
        obj.AddField(NEXTEVOMONEY, nextEvoMoney);
        //変換素材情報
        for (int i = 0; i < 8; i++)
        {
            int index = i + 1;
            obj.AddField(REQUIREDCARDID + index.ToString(), requiredCardIdArray[i]);
            obj.AddField(REQUIREDCARDIMG + index.ToString(), requiredCardNameArray[i]);
            obj.AddField(REQUIREDCARDATTR + index.ToString(), requiredCardAttrArray[i]);
            obj.AddField(REQUIREDCARDRARELITY + index.ToString(), requiredCardRarelityArray[i]);
        }
        
        //紹介文
        obj.AddField(ILLUSTRATOR, EncodeUTF8ToUnicode(illustrator));
        obj.AddField(TEXT, EncodeUTF8ToUnicode(text));
        obj.AddField(SMALLIMG, EncodeUTF8ToUnicode(smallImg));
        obj.AddField(MIDDLEIMG, EncodeUTF8ToUnicode(middleImg));
		obj.AddField(MIDDLEIMG2, EncodeUTF8ToUnicode(middleImg2));
        obj.AddField(BIGIMG, EncodeUTF8ToUnicode(bigImg));

        obj.AddField(COMPOCOSTRATIO, compoCostRatio);
        obj.AddField(BREEDNUM, breedNum);
        obj.AddField(BREEDNAME, breedName);
        
        obj.AddField(AWAKEPROB, awakeProb);

        return obj;
    }

    /// <summary>
    /// Returns the number between the first and second underscore: "card_1042_s" gives 1042 and
    /// "card_7" gives 7. A name with no underscore throws IndexOutOfRangeException, and a
    /// non-numeric piece throws FormatException.
    /// </summary>
    public static int getIdFromImageName(string imgName) {
        string[] PathElements = imgName.Split(new string[] { "_" }, StringSplitOptions.None);
        return Convert.ToInt32(PathElements[1]);
    }

    /// <summary>
    /// cardのimagesizeTypeは色々なのでそれで返す
    /// </summary>
    /// <returns>The accordingtoimagesize type.</returns>
    /// <param name="imgSizeType">Img size type.</param>
    public string getImageAccordingtoSizeType(int imgSizeType) {
        // Size types are 0 for small, 1 for middle and 3 for the second middle image; any other
        // value, including 2, falls through to the big image, matching the slot numbers in
        // setTextureBySizeType.
        if (imgSizeType == 0) {
            return getSmallImageName();
        } else if (imgSizeType == 1) {
            return getMiddleImageName();
        } else if (imgSizeType == 3) {
            return getMiddleImage2Name();
        }
        return getBigImageName();
    }

 
    public string getSmallImageName() {
        return smallImg;
    }

    public string getMiddleImageName() {
        return middleImg;
    }

    public string getBigImageName() {
        return bigImg;
    }

	public string getMiddleImage2Name() {
		return middleImg2;
	}

    /// <summary>
    /// Stores texture in the slot chosen by imageSizeType (0 small, 1 middle, 2 big, 3 second
    /// middle), after passing the texture previously held there to Utils.DestroyTexture; any other
    /// type stores nothing. Apply(false) uploads pending pixel changes without regenerating
    /// mipmaps. A failure there is only logged, so the texture is still stored, and a null texture
    /// clears the slot after its NullReferenceException is logged.
    /// </summary>
    public void setTextureBySizeType(Texture2D texture, int imageSizeType) {
        try {
            texture.Apply(false);
        } catch (Exception e) {
            Debug.Log(e.Message + ", " + e.StackTrace);
        }
        switch (imageSizeType) {
            case 0:
                Utils.DestroyTexture(ref smallTexture);
                smallTexture = texture;
                break;
            case 1:
                Utils.DestroyTexture(ref middleTexture);
                middleTexture = texture;
                break;
            case 2:
                Utils.DestroyTexture(ref bigTexture);
                bigTexture = texture;
                break;
			case 3:
				Utils.DestroyTexture(ref middle2Texture);
				middle2Texture = texture;
				break;
        }
    }

    /// <summary>
    /// Releases all four slots, including the second middle texture.
    /// </summary>
    public void ReleaseAllTexture() {
        Utils.DestroyTexture(ref smallTexture);
		Utils.DestroyTexture(ref middle2Texture);
        Utils.DestroyTexture(ref middleTexture);
        Utils.DestroyTexture(ref bigTexture);
    }

    /// <summary>
    /// Logs selected fields for debugging.
    /// </summary>
    public void printCardData() {
        Debug.Log("cardId: " + cardId + ", charaID: " + charaId + ", name: " + name + ", smallImg: " + smallImg + ", nextEvoMoney: " + nextEvoMoney + ", compoExp: " + compoExp);
        Debug.Log("rarity " + rarity + " attr " + attr + " genre " + genre + " race " + race + " minAttack\t" + minAttack + " maxAttack\t" + maxAttack
            + " attackLine " + attackLine + " minHealth\t" + minHealth + " maxHealth\t" + maxHealth + " healthLine " + healthLine + " cost " + cost
            + " price " + price + " compoExp " + compoExp);
        Debug.Log("requiredCardNameArray: " + requiredCardNameArray[0] + ", " + requiredCardNameArray[1] + ", " + requiredCardNameArray[3] + ", " + requiredCardNameArray[4]);
        Debug.Log("requiredCardAttrArray: " + requiredCardAttrArray[0] + ", " + requiredCardAttrArray[1] + ", " + requiredCardAttrArray[3] + ", " + requiredCardAttrArray[4]);
        Debug.Log("requiredCardRarelityArray: " + requiredCardRarelityArray[0] + ", " + requiredCardRarelityArray[1] + ", " + requiredCardRarelityArray[3] + ", " + requiredCardRarelityArray[4]);
    }

    /// <summary>
    /// Only a positive cardId counts as valid; zero or negative fails.
    /// </summary>
    public override bool validateData() {
        if (cardId > 0) {
            return true;
        } else {
            return false;
        }
    }

    /// <summary>
    /// race also marks the card kind: 1 is an evolution card, 2 an awake card, and any other value
    /// is neither.
    /// </summary>
    public bool isEvolutionCard() {
        return race == 1;
    }

    public bool isAwakeCard() {
        return race == 2;
    }

    /// <summary>
    /// jsonの送信量を削減するために、変数名を短くしています。本来なら長い変数名にすべきものです。
    /// </summary>
    private void changeVariableName() {
        // Reassigns the shared static keys, and nothing in this class sets the long names back.
        // Keys not listed here, such as the evolution, breed and awake-probability keys, keep
        // their long names, and MINATTACK, MINHEALTH and ILLUSTRATOR are set to the values they
        // already had.
        ID = "a";
        CARDID = "ag";
        NAME = "b";
        RARITY = "c";
        ATTRIBUTE = "d";
        GENRE = "e";
        RACE = "f";
        MINATTACK = "minAttack";
        MAXATTACK = "g";
        ATTACKLINE = "h";
        MINHEALTH = "minHealth";
        MAXHEALTH = "i";
        HEALTHLINE = "j";
        COST = "k";
        PRICE = "l";
        COMPOEXP = "m";
        NEXTEVOCARDID = "p";
        NEXTEVOMONEY = "q";
        REQUIREDCARDID = "ri";
        REQUIREDCARDIMG = "rm";
        REQUIREDCARDATTR = "rt";
        REQUIREDCARDRARELITY = "rr";
        ILLUSTRATOR = "illustrator";
        TEXT = "aa";
        SMALLIMG = "ab";
        MIDDLEIMG = "ac";
		MIDDLEIMG2 = "ad";
        BIGIMG = "ae";
        BASE_CHARA_ID = "af";
        COMPOCOSTRATIO = "am";
    }
}
