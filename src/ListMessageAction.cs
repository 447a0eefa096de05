/*
 * Fetches the messages friends have sent to the user and passes FriendMessageData objects, with
 * the page maximum, to NetworkRequestManager.recieveListMessage. The request URL has no query
 * string.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// メッセージリストアクション
/// </summary>
public class ListMessageAction : AbstractNetworkAction
{
    /// <summary>
    /// [ページ番号]のパラメータ名(リクエスト)
    /// </summary>
    public const string POSTDATA_PAGENO = "pageNo";

    /// <summary>
    /// [表示件数]のパラメータ名(リクエスト)
    /// </summary>
    public const string POSTDATA_NUMPERPAGE = "numPerPage";
    /// <summary>
    /// 1ページ辺りのデータ表示数
    /// </summary>
    public const int DATA_PER_PAGE = 10; //1ページ辺りのデータ表示数

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public ListMessageAction()
    {
    }

    #region AbstractNetworkActionのメソッド
    public void request2Server()
    {
        url = HOST + "/Userboard/getusermessagefromfriend";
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
        // Two checks run in order: a negative primary code, then a negative secondary code. Either
        // one ends with an empty list and page 0, and the code that failed is passed on.
        if(resultData < 0) {
            NetworkRequestManager.GetInstance().recieveListMessage(resultData, new ArrayList(), 0);
            return;
        }

        // A non-negative secondary code does not replace the primary one; the success call still
        // reports resultData.
        if(jsonObject.HasField(SECONDARY_RESULTDATA)) {
            // レスポンスコードの取得
            int resultData2 = (int)jsonObject.GetField(SECONDARY_RESULTDATA).n;
            if(resultData2 < 0) {
                NetworkRequestManager.GetInstance().recieveListMessage(resultData2, new ArrayList(), 0);
                return;
            }
        }

        ArrayList listArray = new ArrayList();
        // UserMessage and pageMax are read without presence checks once both codes pass.
        ArrayList listJson = jsonObject.GetField("UserMessage").list;
        for (int i = 0; i < listJson.Count; i++) {
            FriendMessageData item = new FriendMessageData();
            item.json2Data((JSONObject)listJson[i]);
            listArray.Add(item);
        }

        //ページ
        int maxPage = (int)jsonObject.GetField("pageMax").n;
        NetworkRequestManager.GetInstance().recieveListMessage(resultData, listArray, maxPage);
    }

    #endregion
}
