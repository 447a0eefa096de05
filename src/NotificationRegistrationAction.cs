/*
 * Registers the device for push notifications and passes one result code to
 * NetworkRequestManager.recieveNotificationRegistration.
 */
using UnityEngine;

/// <summary>
/// 登録プッシュ要請
/// </summary>
public class NotificationRegistrationAction : AbstractNetworkAction
{
    /// <summary>
    /// [main_token]のパラメータ名(リクエスト)
    /// </summary>
    public const string POSTDATA_MAINTOKEN = "mainToken";
    /// <summary>
    /// [registration_id] のパラメータ名(リクエスト)
    /// </summary>
    public const string POSTDATA_REGISTRATIONID = "registerId";
	/// <summary>
	/// [クライアントバージョン] のパラメータ名(リクエスト)
	/// </summary>
	public const string POSTDATA_CLIENTVER = "clientVer";

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public NotificationRegistrationAction()
    {

    }

    #region AbstractNetworkActionのメソッド
    /// <summary>
    /// サーバーに送る
    /// </summary>
    public void request2Server()
    {
        url = HOST + "/notification/register";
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
        // A negative primary code is passed on without looking at the secondary one.
        if (resultData < 0) {
            NetworkRequestManager.GetInstance().recieveNotificationRegistration(resultData);
            return;
        }

        // The secondary code is consulted only when the primary code is positive; a negative
        // secondary value replaces it, and anything else falls through. With primary 1 and
        // secondary -2 the receiver gets -2; with primary 0 the secondary is ignored and 0 is
        // sent.
        if (resultData > 0) {
            if (jsonObject.HasField(SECONDARY_RESULTDATA)) {
                //最低バージョンチェック
                int secondaryResultData = (int)jsonObject.GetField(SECONDARY_RESULTDATA).n;
                if (secondaryResultData < 0) {
                    NetworkRequestManager.GetInstance().recieveNotificationRegistration(secondaryResultData);
                    return;
                }
            }
        }

        // Every path ends in exactly one call to the receiver.
        NetworkRequestManager.GetInstance().recieveNotificationRegistration(resultData);
    }

    #endregion
}
