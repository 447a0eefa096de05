/*
 * Requests one page of the followed-friends list and turns the reply into FriendData objects, a
 * maximum page count and optional totals. The type sent and the reply field read come from the
 * public GET_FRIEND_TYPE and FRIEND_LIST fields. Delivery goes through the virtual
 * recieveFriendList and onErrorStatus, so a subclass can reuse the whole flow for another list.
 * Errors reach listFriendErrorDelegate, which is cleared after it fires.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// フレンドリストアクション
/// </summary>
public class ListFollowingAction : AbstractNetworkAction
{
    /// <summary>
    /// フレンドリスト
    /// </summary>
    public string FRIEND_LIST = "Following";
    /// <summary>
    /// 取得する最大ページ数
    /// </summary>
    public string MAXPAGE = "maxPage";
    /// <summary>
    /// リクエスト時、エラーの場合のDataの中身の値
    /// </summary>
    public const int RESULT2_ERROR_LIST_NO_FRIENDS = -1;
    /// <summary>
    /// 1ページ辺りのデータ表示数
    /// </summary>
    public const int DATA_PER_PAGE = 10; //1ページ辺りのデータ表示数

    /// <summary>
    /// Sent as the "type" query value; it stays 0 unless a subclass or caller changes it.
    /// </summary>
    public int GET_FRIEND_TYPE;

    /// <summary>
    /// 取得するページ番号
    /// </summary>
    public int pageNo;
    /// <summary>
    /// フレンドリスト取得失敗時のコールバック
    /// </summary>
    public NetworkRequestManager.ListFriendErrorDelegate listFriendErrorDelegate;
    /// <summary>
    /// コンストラクタ
    /// </summary>
    public ListFollowingAction()
    {
    }

    #region AbstractNetworkActionのメソッド
    public void request2Server()
    {
        // For example, pageNo 2 with type 0 gives
        // "/friend/friendlist?type=0&pageNo=2&numPerPage=10" after HOST.
        url = HOST + "/friend/friendlist?type=" + GET_FRIEND_TYPE + "&pageNo=" + pageNo + "&numPerPage=" + DATA_PER_PAGE;
        openConnection();
    }

    /// <summary>
    /// 戻りのJSONパース
    /// </summary>
    /// <param name="rawDecryptedData"></param>
    protected override void doAction(string rawDecryptedData)
    {
        JSONObject jsonObject = decrypt2JSON(rawDecryptedData);

        //ガードが作動した時のチェック
        if (jsonObject.HasField(RESULTDATA)) {
            int resultData = (int)jsonObject.GetField(RESULTDATA).n;
            // A result of -50000 is handled before errorHandling. The error status is set, the
            // delegate, if any, receives -50000 and is cleared, and nothing is parsed.
            if (resultData == -50000) {
                onErrorStatus();
                if (listFriendErrorDelegate != null) {
                    listFriendErrorDelegate(-50000);
                    listFriendErrorDelegate = null;
                }

                return;
            }

        }

        //エラーハンドリング
        bool resultError = errorHandling(jsonObject);

        // エラーが含まれていない場合
        if (!resultError) {
            //パース
            ArrayList friendList = new ArrayList();
            ArrayList friendDataList = jsonObject.GetField(FRIEND_LIST).list;
            for (int i = 0; i < friendDataList.Count; i++) {
                JSONObject itemJson = (JSONObject)friendDataList[i];
                FriendData item = new FriendData();
                item.json2Data(itemJson);
                friendList.Add(item);
            }
            //最大ページ数
            int maxPage = (int)jsonObject.GetField(MAXPAGE).n;
            // maxPage is read without a check, while FriendTopData is optional and leaves the
            // totals null when absent.
            FriendTotalNumData friendTotalnum = null;
            if (jsonObject.HasField("FriendTopData")) {
                friendTotalnum = new FriendTotalNumData();
                friendTotalnum.json2Data(jsonObject.GetField("FriendTopData"));
            }
            recieveFriendList(maxPage, friendList, friendTotalnum);
        } else {
            // Only the no-friends secondary code reaches this branch; it sets the error status
            // without calling the list receiver.
            onErrorStatus();
        }
    }

    #endregion

    public virtual void recieveFriendList(int maxPage, ArrayList friendDataList, FriendTotalNumData friendTotalNumData)
    {
        NetworkRequestManager.GetInstance().recieveListFollowing(maxPage, friendDataList, friendTotalNumData);
    }

    public virtual void onErrorStatus()
    {
        // Sets the static request status for the following list to 2 on either error path.
        NetworkRequestManager.requestListFollowingStatus = 2;
    }

    /// <summary>
    /// エラーハンドリング
    /// </summary>
    /// <param name="jsonObject">取得したjsonObject</param>
    /// <returns>true エラー検知 false エラーなし</returns>
    protected bool errorHandling(JSONObject jsonObject)
    {
        // Only the secondary code -1 counts as an error here. Any other secondary value, or its
        // absence, returns false and lets the caller parse the list whatever the primary code is.
        if (jsonObject.HasField(SECONDARY_RESULTDATA)) {
            int result2Data = (int)jsonObject.GetField(SECONDARY_RESULTDATA).n;

            switch (result2Data) {
                case RESULT2_ERROR_LIST_NO_FRIENDS:
                    if (listFriendErrorDelegate != null) {
                        listFriendErrorDelegate(RESULT2_ERROR_LIST_NO_FRIENDS);
                        listFriendErrorDelegate = null;
                    }
                    return true;
            }
        }

        return false;
    }
}
