/*
 * Declares the callback signatures NetworkRequestManager uses to hand a request's outcome back to
 * its caller. Each one takes an int result or status code first, followed by the data built from
 * the response. Older-style lists arrive as untyped ArrayList, so a receiver has to cast each
 * element itself. Newer ones use generic List or typed arrays.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class NetworkRequestManager
{
    /// <summary>
    /// Elements of these ArrayLists have no static type, so a wrong cast only fails at run time.
    /// ProfileManager, for example, casts friendFollowStatusDataList[0] to FriendFollowStatusData.
    /// </summary>
    public delegate void WorldDataDelegate(int result, ArrayList worldDataList);
    public delegate void StageDataListDelegate(int result, ArrayList stageDataList);
    public delegate void QuestDataListDelegate(int result, ArrayList questDataList);
    public delegate void UserStatusDelegate(int result, UserStatusData userStatusData);
    /// <summary>
    /// The first parameter is named resultu here and in PvnStepDelegate and TwFbEventDelegate, but
    /// it holds the same result code as result elsewhere.
    /// </summary>
    public delegate void QuestStepDataDelegate(int resultu, QuestStepData questStepData, UserCardData helperLeaderCard, ArrayList userDeckDataList, ArrayList quizDataList, UserStatusData userStatusData, UserStatusData helpUserStatusData, bool isHelperFollow, bool isHelperFollower);
    public delegate void PvnStepDelegate(int resultu, QuestStepData questStepData, ArrayList userDeckDataList, ArrayList quizDataList, UserStatusData userStatusData);
    /// <summary>
    /// The lose callback has the same shape as PvnLogSendDelegate below, minus the quest reward and
    /// the match user list.
    /// </summary>
    public delegate void PvnLoseSendDelegate(int result, UserStatusData userStatusData, PvnUserResultData pvnUserResultData, ArrayList levelDataList, PvnEvResultData evResultData);
    public delegate void PvnLogSendDelegate(int result, RewardData questReward, UserStatusData userStatusData, PvnUserResultData pvnUserResultData, ArrayList pvnMatchUserResultDataList, ArrayList levelDataList, PvnEvResultData evResultData);
    public delegate void PvnMatchUserDelegate(int result, string rankUpComment, ArrayList matchUserDataList, UserStatusData userStatusData);
    public delegate void TutorialStepDelegate(int result);
    public delegate void TutorialChoosingCardDelegate(int result, ArrayList userCardDataList);
    public delegate void TutorialBossEnemyDelegate(int result, ArrayList userCardDataList, BattleEnemyData battleEnemyData);
    public delegate void RegisterUserDelegate(int status);
    public delegate void UserCommentUpdateDelegate(int result);
    public delegate void UsingCrystalDelegate(int result, UserStatusData userStatusData);
    public delegate void RequestInputSerialDelegate(int result);
    public delegate void RequestSerialListDelegate(int status, List<SerialData> serialList);
    /// <summary>
    /// Decks come as a jagged array, one inner array per deck, with mainDeckNo passed alongside
    /// them.
    /// </summary>
    public delegate void UserMultiDeckDataListDelegate(int result, int mainDeckNo, UserDeckData[][] userDecks);
    public delegate void TwFbEventDelegate(int resultu);
    public delegate void SendGreetingDelegate(int result, int pointTotal);
    public delegate void StampGetDelegate(int result, int stampOrder, int stampDay, ArrayList stampPresentDataList, ArrayList stampItemListDataList, int stampGoAround);
    public delegate void UserCardListDelegate(int result, ArrayList userCardDataList);
    public delegate void UserDeckDataListDelegate(int result, ArrayList userDeckDataList);
    public delegate void PresentDataListDelegate(int result, int total, int pageMax, ArrayList presentDataList);
    public delegate void SendMessageDelegate(int result);
    public delegate void SetPasswordGoogleAccountDelegate(int result);
    public delegate void SetOptionSettingsDelegate(int result);
    /// <summary>
    /// Decks are given as int arrays rather than UserDeckData, together with the main deck number.
    /// </summary>
    public delegate void UserDeckChangeDelegate(int result, int[][] decks, int mainDeckNo);
    public delegate void UserDeckChangeErrorDelegate(int state);

    /// <summary>
    /// SetImage receives a RecieveImage among its arguments, whose own parameters are just the
    /// result and the image size type.
    /// </summary>
    public delegate void SetImage(int result, Texture2D texture, object imgData, int imageSizeType, RecieveImage recieveImage);
    public delegate void RecieveImage(int result, int imageSizeType);
    /// <summary>
    /// Unlike the other delegates this one has no result code, only the object the texture belongs
    /// to and the texture.
    /// </summary>
    public delegate void SetCommonImage(object imgContainingData, Texture2D texture);
    public delegate void RecievedAllTextures(int result, Texture2D[] textureArray);

    /// <summary>
    /// These two use generic lists, so their elements need no cast.
    /// </summary>
    public delegate void RequestPvnEventRankingDelegate(int status, PvnEventRankInfoData eventInfo, PvnEventRankData userRank, List<PvnEventRankData> rankList);
    public delegate void RequestPvnEventHistoryDelegate(int status, int totalRecords, List<PvnEventHistoryData> historyList);
}
