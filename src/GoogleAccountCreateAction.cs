/// <summary>
/// Sends the create-Google-account request and reports a single result code to
/// NetworkRequestManager.recieveCreateQuizAccount. The three ERROR_ constants name negative codes,
/// but doAction never compares against them. On a negative primary code the secondary code is
/// forwarded instead whenever the reply has one, so callers may receive either kind of code; a
/// non-negative primary code is forwarded as it is.
/// </summary>
public class GoogleAccountCreateAction : AbstractNetworkAction {

    /// <summary>
    /// 既に上位会員となっている場合。
    /// </summary>
    public const int ERROR_ALREADYADVANCEDUSER = -1;
    /// <summary>
    /// GoogleのAuthに失敗した場合
    /// </summary>
    public const int ERROR_NOTVALIDGOOGLEACCOUNT = -2;
    /// <summary>
    /// 既にGoogleアカウントが登録させている場合。
    /// </summary>
    public const int ERROR_GOOGLEACCOUNTALREADYREGISTERED = -3;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public GoogleAccountCreateAction()
    {

    }

    #region AbstractNetworkActionのメソッド
    /// <summary>
    /// サーバーに送る
    /// </summary>
    public void request2Server()
    {
        url = HOST + "/register/creategoogleaccount";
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

        // Both branches and the final call go to the same receiver; only the number passed
        // differs.
        if(resultData < 0) {
            if(jsonObject.HasField(SECONDARY_RESULTDATA)) {
                int secondaryResultData = (int)jsonObject.GetField(SECONDARY_RESULTDATA).n;
                NetworkRequestManager.GetInstance().recieveCreateQuizAccount(secondaryResultData);
            }else {
                NetworkRequestManager.GetInstance().recieveCreateQuizAccount(resultData);
            }
            return;
        }

        NetworkRequestManager.GetInstance().recieveCreateQuizAccount(resultData);
    }

    #endregion
}
