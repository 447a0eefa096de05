/// <summary>
/// Sends the set-Google-password request and reports one result code to
/// NetworkRequestManager.receiveSetPasswordGoogleAccount. A negative primary code is replaced by
/// the secondary code when the reply carries one. Any non-negative primary code is forwarded
/// unchanged, and no other reply fields are read.
/// </summary>
public class GoogleAccountSetPasswordAction : AbstractNetworkAction
{

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public GoogleAccountSetPasswordAction()
    {

    }

    #region AbstractNetworkActionのメソッド
    /// <summary>
    /// サーバーに送る
    /// </summary>
    public void request2Server()
    {
        url = HOST + "/advanced/setgooglepassword";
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

        // The receiver is called exactly once on every path that does not throw.
        if(resultData < 0) {
            if(jsonObject.HasField(SECONDARY_RESULTDATA)) {
                int secondatyResultData = (int)jsonObject.GetField(SECONDARY_RESULTDATA).n;
                NetworkRequestManager.GetInstance().receiveSetPasswordGoogleAccount(secondatyResultData);
            }else {
                NetworkRequestManager.GetInstance().receiveSetPasswordGoogleAccount(resultData);
            }
            return;
        }

        NetworkRequestManager.GetInstance().receiveSetPasswordGoogleAccount(resultData);
    }

    #endregion
}
