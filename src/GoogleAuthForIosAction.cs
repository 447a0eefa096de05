/*
 * Processes the reply to the iOS Google sign-in request with the same steps as
 * GoogleAccountAuthAction, differing only in endpoint and receiver. On success it stores the token
 * and network hash in PlayerPrefs and updates userId and sKy on this action. It then passes an
 * optional Google-type AdvancedUserData to NetworkRequestManager.receiveGoogleAuthForIosDelegate.
 */
using UnityEngine;

public class GoogleAuthForIosAction : AbstractNetworkAction
{

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public GoogleAuthForIosAction()
    {
    }

    #region AbstractNetworkActionのメソッド

    /// <summary>
    /// サーバーに送る
    /// </summary>
    public void request2Server()
    {
        url = HOST + "/register/authgoogleforios";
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

        // Failure skips every PlayerPrefs write, so stored credentials stay as they were. The
        // secondary code takes precedence over the primary one when present, and the user is null.
        if (resultData < 0)
        {
            if (jsonObject.HasField(SECONDARY_RESULTDATA))
            {
                int secondaryResultData = (int)jsonObject.GetField(SECONDARY_RESULTDATA).n;
                NetworkRequestManager.GetInstance().receiveGoogleAuthForIosDelegate(secondaryResultData, null);
            }
            else
            {
                NetworkRequestManager.GetInstance().receiveGoogleAuthForIosDelegate(resultData, null);
            }
            return;
        }

        // 取得したTOKENをプリファレンスに記録する
        JSONObject tokenField = jsonObject.GetField(GUESTUSERTOKEN);
        if (tokenField != null)
        {
            Debug.Log("tokenField: received");
            PlayerPrefs.SetString(GUESTUSERTOKEN, tokenField.str);
        }

        // ユーザIDもプリファレンスに記録する
        JSONObject userIdField = jsonObject.GetField(USERID);
        if (userIdField != null)
        {
            Debug.Log("userIdField: " + ((int)userIdField.n));
            userId = (int)userIdField.n;   // ユーザ登録後は普段はプリフェレンスから取得するが、現状は初回の通信で受けた数値を使うようになっていたので、威力を殺されないように代入しておく
        }

        // 取得したNetworkHashをプリファレンスに記録する
        JSONObject nHashField = jsonObject.GetField(NETWORKHASH);
        // The new hash is both persisted and copied into sKy, so this instance uses it at once
        // without reloading from PlayerPrefs.
        if (nHashField != null)
        {
            Debug.Log("nHashField: received");
            PlayerPrefs.SetString(NETWORKHASH, nHashField.str);

            // NHash差し替えた後であわてて他の処理してる場合とかを考えて
            // ここで明示的にNHash更新しておく
            sKy = nHashField.str;
        }

        PlayerPrefs.Save();

        // ユーザ認証情報データをパースする。
        AdvancedUserData googleUser = null;
        // googleUser stays null when the reply lacks "GoogleUser", so a success code can arrive
        // with no user object.
        if (jsonObject.HasField("GoogleUser"))
        {
            googleUser = new AdvancedUserData();
            googleUser.type = AdvancedUserData.ADVANCEDUSER_GOOGLE;
            googleUser.json2Data(jsonObject.GetField("GoogleUser"));
        }

        NetworkRequestManager.GetInstance().receiveGoogleAuthForIosDelegate(resultData, googleUser);
    }

    #endregion
}
