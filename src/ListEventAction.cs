/*
 * Fetches the event dungeon list and turns each entry under "dungeon" into a DungeonData. Only
 * entries whose validateData returns true are kept, and the list then goes to
 * NetworkRequestManager.recieveListEvent.
 */
using System.Collections;
using System.Collections.Generic;

public class ListEventAction : AbstractNetworkAction
{
    /// <summary>
    /// [イベント][クエスト]パラメータ名(レスポンス)
    /// </summary>
    public const string DUNGEON = "dungeon";

    public int evid;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public ListEventAction()
    {
    }

    #region AbstractNetworkActionのメソッド
    /// <summary>
    /// サーバーに送る
    /// </summary>
    public virtual void request2Server()
    {
        url = HOST + "/dataresponse/dungeonlist";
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

        //エラー時
        if (resultData < 0)
        {
            // Errors produce an empty list, never null, so the receiver can iterate without a null
            // check.
            NetworkRequestManager.GetInstance().recieveListEvent(resultData, new List<DungeonData>());
            return;
        }

        List<DungeonData> list = new List<DungeonData>();
        ArrayList jsonList = jsonObject.GetField(DUNGEON).list;

        for (int i = 0; i < jsonList.Count; i++) {
            DungeonData data = new DungeonData();
            data.json2Data((JSONObject)jsonList[i]);
            // Entries that fail validation are dropped silently, so the list can be shorter than
            // the reply array; printData runs only for kept entries.
            if (data.validateData()) {
                data.printData();
                list.Add(data);
            }
        }

        NetworkRequestManager.GetInstance().recieveListEvent(resultData, list);
    }

    #endregion

}
