/*
 * Carries no data: Json2Data ignores its input, PrintData logs an empty string, and validateData
 * always returns true.
 */
using UnityEngine;

public class DefenceMemberData : AbstractData {

    public DefenceMemberData() {

    }

    public void Json2Data(JSONObject jsonObject) {
    }

    public void PrintData() {
        Debug.Log(string.Empty);
    }

    public override bool validateData() {
        return true;
    }
}
