/*
 * Holds one dungeon entry that json2Data reads from fixed keys, none of which the short-key
 * mapping touches. Text fields pass through convertJSONUnicode2UTF8WithoutEncoding, and the start
 * and end dates are read as longs.
 */
using UnityEngine;


public class DungeonData : AbstractData {
    public const string EVENTDUNGEONIMAGE_PATH = "eventdungeon";
    //basic
    public int id; //dungeonが1つだけの時は、1固定
    public string title;
    public string text;
    public int dayType;
    public long startDate;
    public long endDate;
    /// <summary>
    /// json2Data does not fill this field.
    /// </summary>
    public string bannerImg;

    public string limitTimeInfo; //期間限定

    //talk
    public string talkText;
    public string talkImg;


    public DungeonData() {
    }

    public override void json2Data(JSONObject jsonObject) {
        id = getJsonIntField(jsonObject, "id");
        title = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "title"));
        text = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "text"));
        limitTimeInfo = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "limitTimeInfo"));

        //初期キャラクターがそれぞれ違うので。
        if (jsonObject.HasField("talkText")){
            talkText = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "talkText"));

            if (jsonObject.HasField("talkImg")) {
                talkImg = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "talkImg"));
            }
        }
        // dayType and the two dates are read whether or not the talk fields exist.
        dayType = getJsonIntField(jsonObject, "dayType");
        startDate = getJsonLongField(jsonObject, "startDate");
        endDate = getJsonLongField(jsonObject, "endDate");
    }

    public void printData() {
        Debug.Log("id: " + id + ", title: " + title + ", startDate: " + startDate + ", endDate: " + endDate + ",limitTimeInfo:" + limitTimeInfo);
    }

    /// <summary>
    /// Only a positive id counts as valid.
    /// </summary>
    public override bool validateData() {
        if (id > 0) {
            return true;
        } else {
            return false;
        }
    }
}
