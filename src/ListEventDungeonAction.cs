/*
 * Requests the quest list of one event, selected by evid, and refreshes the helper list cached in
 * GameManager when the reply carries one. Quests under "Quest" become QuestDataForEventDungeon
 * objects, filtered by validateData, and go to NetworkRequestManager.recieveListEventDungeon.
 */
using System.Collections;

public class ListEventDungeonAction : AbstractNetworkAction
{
    /// <summary>
    /// [クエスト]パラメータ名(レスポンス)
    /// </summary>
    public const string QUEST = "Quest";

    public int evid;
    /// <summary>
    /// コンストラクタ
    /// </summary>
    public ListEventDungeonAction()
    {
    }

    #region AbstractNetworkActionのメソッド
    /// <summary>
    /// サーバーに送る
    /// </summary>
    public virtual void request2Server()
    {
        url = HOST + "/dungeon/list?evid=" + evid;
        // reqhelplist=1 is added only while GameManager holds no helper version, so helpers are
        // asked for until one is stored.
        if(string.IsNullOrEmpty(GameManager.GetInstance().GetHelperVersion())) {
            url += "&reqhelplist=1";
        }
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
            // Unlike the success path, errors pass a null list.
            NetworkRequestManager.GetInstance().recieveListEventDungeon(resultData, null);
            return;
        }

        /********** ヘルパー **********/
        ArrayList nextheplist = JsonManager.parseJson ("helpinfo", jsonObject);
        // The casts require index 0 to be the version string and index 1 a HelperData array. With
        // fewer than two items the cached helpers stay as they are, and the old helpers are
        // deleted before the new ones are set.
        if (nextheplist != null && nextheplist.Count >= 2) {
            //ヘルパーバージョンだけ取得
            string nextHv = (string)nextheplist[0];
            HelperData[] nextHelp = (HelperData[])nextheplist[1];
            GameManager.GetInstance().DeleteHelpers ();
            GameManager.GetInstance().SetHelperVersion (nextHv);
            GameManager.GetInstance().SetHelpers (nextHelp);
        }

        /********** ヘルパー **********/

        ArrayList list = new ArrayList();
        ArrayList questList = jsonObject.GetField(QUEST).list;

        for (int j = 0; j < questList.Count; j++) {
            QuestDataForEventDungeon q = new QuestDataForEventDungeon();
            q.json2Data((JSONObject)questList[j]);
            if (q.validateData()) {
                q.printQuest();
                list.Add(q);
            }
        }

        NetworkRequestManager.GetInstance().recieveListEventDungeon(resultData, list);
    }

    #endregion
}
