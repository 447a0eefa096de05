/*
 * Submits a serial code and forwards one result code to NetworkRequestManager.recieveInputSerial.
 */
using UnityEngine;

public class InputSerialAction : AbstractNetworkAction{
    /// <summary>
    /// [id]のパラメーター名(リクエスト)
    /// </summary>
    public const string POSTDATA_ID = "id";
    /// <summary>
    /// [シリアルコード]のパラメータの名(リクエスト)
    /// </summary>
    public const string POSTDATA_CODE = "code";

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public InputSerialAction()
    {
    }
    
    #region AbstractNetworkActionのメソッド

    /// <summary>
    /// サーバーに送る
    /// </summary>
    public void request2Server() {
        url = HOST + "/serial/input";
        openConnection();
    }

    /// <summary>
    /// 戻りのJSONパース
    /// </summary>
    /// <param name="rawDecryptedData"></param>
    protected override void doAction(string rawDecryptedData)
    {
        JSONObject jsonObject = decrypt2JSON(rawDecryptedData);

        // レスポンスコードの取得
        if(jsonObject.HasField(SECONDARY_RESULTDATA)) {
            // When the secondary code is present it is forwarded whatever its sign, and the
            // primary code is never read. Only when it is absent does the primary code go through.
            // Neither branch parses any other reply data.
            int secondaryResultData = (int)jsonObject.GetField(SECONDARY_RESULTDATA).n;
            NetworkRequestManager.GetInstance().recieveInputSerial(secondaryResultData);    
        }else {
            int resultData = (int)jsonObject.GetField(RESULTDATA).n;
            NetworkRequestManager.GetInstance().recieveInputSerial(resultData);    
        }
    }

    #endregion


}
