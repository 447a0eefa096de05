/*
 * Requests one page of friend candidates, either by level type or through the name endpoint as
 * chosen by requestType, and turns the "FriendSelectData" entries into FriendData. Every outcome
 * goes to the receiver that matches requestType, with a result code, a maximum page and a list.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// フレンド候補リストアクション
/// </summary>
public class ListFollowingCandidateAction : AbstractNetworkAction
{
    /// <summary>
    /// 1ページ辺りのデータ表示数
    /// </summary>
    public const int DATA_PER_PAGE = 10; //1ページ辺りのデータ表示数
    /// <summary>
    /// リクエスト取得タイプ
    /// </summary>
    public const int REQUESTTYPE_LEVEL = 0;
    /// <summary>
    /// リクエスト取得タイプ オーナー名のあいまい検索
    /// </summary>
    public const int REQUESTTYPE_NAME = 1;

    /// <summary>
    /// 取得するページ番号
    /// </summary>
    public int pageNo;

    /// <summary>
    /// 取得するレベルタイプ
    /// </summary>
    public int lvType;

    /// <summary>
    /// 名前検索用のオーナー名
    /// </summary>
    public string name;

    /// <summary>
    /// リクエスト取得タイプ
    /// REQUESTTYPE_NAME 名前指定 REQUESTTYPE_LEVEL レベル指定
    /// </summary>
    public int requestType;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public ListFollowingCandidateAction()
    {
    }

    #region AbstractNetworkActionのメソッド
    /// <summary>
    /// サーバーに送る
    /// </summary>
    public void request2Server()
    {
        // Any requestType other than REQUESTTYPE_LEVEL, not only REQUESTTYPE_NAME, takes the name
        // endpoint, and only the level URL carries lvType.
        if (requestType == REQUESTTYPE_LEVEL) {
            url = HOST + "/friend/friendselectlist?pageNo=" + pageNo + "&numPerPage=" + DATA_PER_PAGE + "&lvType=" + lvType;
        }else {
            url = HOST + "/friend/friendselectlistfromname?pageNo=" + pageNo + "&numPerPage=" + DATA_PER_PAGE;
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

        // The error path goes to the receiver that matches the request type.
        if(resultData < 0) {
            // エラー時
            if(requestType == REQUESTTYPE_LEVEL) {
                // Errors report a maximum page of 0 and an empty list.
                NetworkRequestManager.GetInstance().recieveFriendCandidateByLevelList(resultData, 0, new ArrayList());
            }else {
                NetworkRequestManager.GetInstance().recieveFriendCandidateByNameList(resultData, 0, new ArrayList());
            }
            return;
        }

        // A success reply without FriendSelectData is reported with code 1 instead of the server's
        // code, plus page 0 and an empty list, so the receiver sees success with nothing to show.
        if(!jsonObject.HasField("FriendSelectData")) {
            // データが無い場合
            if(requestType == REQUESTTYPE_LEVEL) {
                NetworkRequestManager.GetInstance().recieveFriendCandidateByLevelList(1, 0, new ArrayList());
            }else {
                NetworkRequestManager.GetInstance().recieveFriendCandidateByNameList(1, 0, new ArrayList());
            }
            return;
        }

        // ページ最大数取得
        int maxPage = (int)jsonObject.GetField("pageMax").n;

        // データが返ってきた場合
        ArrayList listArray = jsonObject.GetField("FriendSelectData").list;
        ArrayList resultList = new ArrayList();

        // A null list in the field yields an empty result while the server's pageMax is still
        // reported.
        if(listArray != null) {
            for(int i=0; i<listArray.Count; i++) {
                FriendData data = new FriendData();
                data.json2Data((JSONObject)listArray[i]);
                resultList.Add(data);
            }
        }

        // The server's own code is forwarded here, unlike the fixed 1 used when the data field is
        // missing.
        if(requestType == REQUESTTYPE_LEVEL) {
            NetworkRequestManager.GetInstance().recieveFriendCandidateByLevelList(resultData, maxPage, resultList);    
        }else {
            NetworkRequestManager.GetInstance().recieveFriendCandidateByNameList(resultData, maxPage, resultList);    
        }
    }

    #endregion
}
