/*
 * Fetches the serial list and turns each "Serial" entry into SerialData for
 * NetworkRequestManager.recieveSendSerialList.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ListSerialAction : AbstractNetworkAction
{
    /// <summary>
    /// コンストラクタ
    /// </summary>
    public ListSerialAction() {
    }

    #region AbstractNetworkActionのメソッド

    /// <summary>
    /// サーバーに送る
    /// </summary>
    public void request2Server() {
        url = HOST + "/serial/list";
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
        int resultData = (int)jsonObject.GetField(RESULTDATA).n;
        if(resultData < 0) {
            // Errors pass a null list, while success always passes a list.
            NetworkRequestManager.GetInstance().recieveSendSerialList(resultData, null);
            return;
        }

        List<SerialData> datas = new List<SerialData>();

        // A success reply without a Serial field gives an empty list rather than null, so a
        // non-negative code with zero items is a normal outcome.
        if(jsonObject.HasField("Serial") ) {
            JSONObject serialJson = jsonObject.GetField("Serial");
            ArrayList serialDatas = serialJson.list;

            for(int i=0; i<serialDatas.Count; i++) {
                JSONObject itemJson = (JSONObject)serialDatas[i];

                SerialData serialData = new SerialData();
                serialData.json2Data(itemJson);

                datas.Add(serialData);
            }
        }

        // The server's code is forwarded unchanged.
        NetworkRequestManager.GetInstance().recieveSendSerialList(resultData, datas);
    }

    #endregion
}
