/*
 * Fetches one page of the friends the user has sent messages to, using pageNo and a fixed page
 * size of 10. It passes FriendData objects and the page maximum to
 * NetworkRequestManager.recieveListMessageSendFriend.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 送ったメッセージリストアクション
/// </summary>
public class ListMessageSendFriendAction : AbstractNetworkAction
{

    /// <summary>
    /// 1ページ辺りのデータ表示数
    /// </summary>
    public const int DATA_PER_PAGE = 10; //1ページ辺りのデータ表示数

    /// <summary>
    /// 取得するページ番号
    /// </summary>
    public int pageNo;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public ListMessageSendFriendAction()
    {
    }

    #region AbstractNetworkActionのメソッド
    /// <summary>
    /// サーバーに送る
    /// </summary>
    public void request2Server()
    {
        // For pageNo 3 the path after HOST is
        // "/Userboard/getusermessagelist?pageNo=3&numPerPage=10".
        url = HOST + "/Userboard/getusermessagelist?pageNo=" + pageNo + "&numPerPage=" + DATA_PER_PAGE;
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

        // A negative primary code, and then a negative secondary code, each end the call with an
        // empty list and maximum page 0, reporting the code that failed.
        if (resultData < 0) {
            NetworkRequestManager.GetInstance().recieveListMessageSendFriend(resultData, new ArrayList(), 0);
            return;
        }

        if (jsonObject.HasField(SECONDARY_RESULTDATA)) {
            // レスポンスコードの取得
            int resultData2 = (int)jsonObject.GetField(SECONDARY_RESULTDATA).n;
            if (resultData2 < 0) {
                NetworkRequestManager.GetInstance().recieveListMessageSendFriend(resultData2, new ArrayList(), 0);
                return;
            }
        }

        ArrayList listArray = new ArrayList();
        // Entries come from UserMessageTargetList and are parsed as FriendData, not message data.
        // The success callback carries the primary code even when a non-negative secondary code
        // was present.
        ArrayList listJson = jsonObject.GetField("UserMessageTargetList").list;
        for (int i = 0; i < listJson.Count; i++) {
            FriendData item = new FriendData();
            item.json2Data((JSONObject)listJson[i]);
            listArray.Add(item);
        }

        //ページ
        int maxPage = (int)jsonObject.GetField("pageMax").n;
        NetworkRequestManager.GetInstance().recieveListMessageSendFriend(resultData, listArray, maxPage);
    }

    #endregion
}
