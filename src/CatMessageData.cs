/*
 * Holds five messages read from keys msg1 to msg5 into msg[0] to msg[4], each passed through
 * convertJSONUnicode2UTF8; validateData accepts any content.
 */
using UnityEngine;

public class CatMessageData : AbstractData {


    public string[] msg = new string[5];

    public CatMessageData() {
    }

    public override void json2Data(JSONObject jsonObject) {

        msg[0] = convertJSONUnicode2UTF8(getJsonStrField(jsonObject, "msg1"));
        msg[1] = convertJSONUnicode2UTF8(getJsonStrField(jsonObject, "msg2"));
        msg[2] = convertJSONUnicode2UTF8(getJsonStrField(jsonObject, "msg3"));
        msg[3] = convertJSONUnicode2UTF8(getJsonStrField(jsonObject, "msg4"));
        msg[4] = convertJSONUnicode2UTF8(getJsonStrField(jsonObject, "msg5"));
    }

    public void printCatMessageData() {
        // Logs only the first three messages.
        Debug.Log("msg1: " + msg[0] + ", msg2: " + msg[1] + ", msg3: " + msg[2]);
    }

    public override bool validateData() {
        return true;
    }

}
