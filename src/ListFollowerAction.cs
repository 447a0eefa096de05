/*
 * Reuses ListFollowingAction for the follower list by switching the request type to 1 and the
 * reply field to "Follower". It sends the result and error status to the follower counterparts in
 * NetworkRequestManager.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// フレンドリストアクション
/// </summary>
public class ListFollowerAction : ListFollowingAction
{
    /// <summary>
    /// コンストラクタ
    /// </summary>
    public ListFollowerAction()
    {
        GET_FRIEND_TYPE = 1;
        FRIEND_LIST = "Follower";
    }

    public override void recieveFriendList(int maxPage, ArrayList friendDataList, FriendTotalNumData friendTotalNumData)
    {
        NetworkRequestManager.GetInstance().recieveListFollower(maxPage, friendDataList, friendTotalNumData);
    }

    public override void onErrorStatus()
    {
        NetworkRequestManager.requestListFollowerStatus = 2;
    }
}
