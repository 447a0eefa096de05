/*
 * Requests a new network hash. When the reply contains one, it stores the hash in PlayerPrefs and
 * reports the result code to NetworkRequestManager.recieveNewNHash.
 */
using UnityEngine;

public class NewNHashAction : AbstractNetworkAction {
    /// <summary>
    /// コンストラクタ
    /// </summary>
    public NewNHashAction () {
    }

    #region AbstractNetworkActionのメソッド

    /// <summary>
    /// サーバーに送る
    /// </summary>
    public void request2Server () {
        url = HOST + "/register/requestnewnhash";
        openConnection ();
    }

    /// <summary>
    /// 戻りのJSONパース
    /// </summary>
    /// <param name="rawDecryptedData"></param>
    protected override void doAction (string rawDecryptedData) {
        // デコード
        JSONObject jsonObject = decrypt2JSON (rawDecryptedData);

        // 取得したNetworkHashをプリファレンスに記録する
        JSONObject nHashField = jsonObject.GetField (NETWORKHASH);
        // Without a hash field no callback is made at all.
        if (nHashField != null) {
            Debug.Log ("New HashField: received");
            PlayerPrefs.SetString (NETWORKHASH, nHashField.str);
            PlayerPrefs.Save ();

            // 戻りデータもついでにパース
            string str = jsonObject.GetField (RESULTDATA).str;

            // The result code is read as a string and converted here, instead of being taken from
            // the numeric value as in the other actions.
            NetworkRequestManager.GetInstance ().recieveNewNHash (System.Convert.ToInt32 (str));
        }
    }

    #endregion
}
