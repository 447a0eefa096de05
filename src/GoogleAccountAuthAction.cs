/*
 * Handles the reply to a Google account sign-in request. On success it stores the returned token
 * and network hash in PlayerPrefs, updates userId and sKy on this action, and builds a Google-type
 * AdvancedUserData from the "GoogleUser" field if present. Success and failure both end in
 * NetworkRequestManager.recieveAuthQuizAccount.
 */
using UnityEngine;

public class GoogleAccountAuthAction : AbstractNetworkAction
{

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public GoogleAccountAuthAction()
    {
    }

    #region AbstractNetworkActionのメソッド

    /// <summary>
    /// サーバーに送る
    /// </summary>
    public void request2Server()
    {
        url = HOST + "/register/authgoogle";
        openConnection();
    }

    /// <summary>
    /// 戻りのJSONパース
    /// </summary>
    /// <param name="rawDecryptedData"></param>
    protected override void doAction(string rawDecryptedData)
    {
        // デコード
        JSONObject jsonObject = decrypt2JSON(rawDecryptedData);

        // レスポンスコードの取得
        int resultData = (int)jsonObject.GetField(RESULTDATA).n;

        // On failure the secondary code, when present, replaces the primary one in the callback,
        // and the user object is null.
        if(resultData < 0) {
            if(jsonObject.HasField(SECONDARY_RESULTDATA)) {
                int secondaryResultData = (int)jsonObject.GetField(SECONDARY_RESULTDATA).n;
                NetworkRequestManager.GetInstance().recieveAuthQuizAccount(secondaryResultData, null);
            }else {
                NetworkRequestManager.GetInstance().recieveAuthQuizAccount(resultData, null);
            }
            return;
        }

        // 取得したTOKENをプリファレンスに記録する
        JSONObject tokenField = jsonObject.GetField(GUESTUSERTOKEN);
        // Each field is optional and null-checked on its own, so a reply with only some of them
        // updates only those entries.
        if (tokenField != null) {
            Debug.Log("tokenField: received");
            PlayerPrefs.SetString(GUESTUSERTOKEN, tokenField.str);
        }

        // ユーザIDもプリファレンスに記録する
        JSONObject userIdField = jsonObject.GetField(USERID);
        if (userIdField != null) {
            Debug.Log("userIdField: " + ((int)userIdField.n));
            userId = (int)userIdField.n;   // ユーザ登録後は普段はプリフェレンスから取得するが、現状は初回の通信で受けた数値を使うようになっていたので、威力を殺されないように代入しておく
        }

        // 取得したNetworkHashをプリファレンスに記録する
        JSONObject nHashField = jsonObject.GetField(NETWORKHASH);
        if (nHashField != null) {
            Debug.Log("nHashField: received");
            PlayerPrefs.SetString(NETWORKHASH, nHashField.str);

            // NHash差し替えた後であわてて他の処理してる場合とかを考えて
            // ここで明示的にNHash更新しておく
            sKy = nHashField.str;   
        }

        // A single Save after all writes flushes the token and hash together; it runs even when
        // neither field was present.
        PlayerPrefs.Save();

        // ユーザ認証情報データをパースする。
        AdvancedUserData googleUser = null;
        if(jsonObject.HasField("GoogleUser")) {
            googleUser = new AdvancedUserData();
            googleUser.type = AdvancedUserData.ADVANCEDUSER_GOOGLE;
            googleUser.json2Data(jsonObject.GetField("GoogleUser"));
        }

        NetworkRequestManager.GetInstance().recieveAuthQuizAccount(resultData, googleUser);
    }

    #endregion
}
