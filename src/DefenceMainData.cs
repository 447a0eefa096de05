/*
 * Carries no data: Json2Data ignores its input, PrintData logs an empty string, and validateData
 * always returns true.
 */
using UnityEngine;

public class DefenceMainData : AbstractData {

    public DefenceMainData() {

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
