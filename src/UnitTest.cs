/*
 * Drives individual server requests one at a time, each through the NetworkRequestManager
 * singleton with fixed arguments, and logs whatever comes back. Every request takes one of the
 * many delegateFunc, delegateFunc2 or delegateFunc3 overloads as its callback, and the compiler
 * picks the overload whose parameter list matches the delegate type that request expects. Two
 * static fields are shared state: userId is sent as the user argument by many requests, and
 * dataList is replaced by the ArrayList-receiving callbacks. The polling methods then read
 * dataList. Those methods check status fields on NetworkRequestManager for the value 2 and reset
 * them to 0, so they only act when called again after the first request's callback has run.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

/// <summary>
/// Has only static members, so every method shares the two fields below for the lifetime of the app
/// domain.
/// </summary>
public class UnitTest{
    /// <summary>
    /// Sent as the user argument by the deck, card list, quest, world, stage, present and status
    /// requests, and stored in each QuizLogData built here. Changing it retargets all of them at
    /// once.
    /// </summary>
    public static int userId = 61;
    /// <summary>
    /// Assigned the callback's list object itself (a reference, not a copy) by
    /// delegateFunc(ArrayList) and delegateFunc(int, ArrayList, ArrayList). The polling methods
    /// cast dataList[0] to CardData, QuestData or UserCardData. If the list is empty they throw
    /// ArgumentOutOfRangeException, and if it holds another type they throw InvalidCastException.
    /// </summary>
    public static ArrayList dataList = new ArrayList();

    /// <summary>
    /// Clears local preferences and then submits a registration with fixed profile values and fixed
    /// from-attribution strings.
    /// </summary>
    public static void registerUser (MonoBehaviour gameobject) {
        // DeleteAll removes every PlayerPrefs key the app has stored, not just keys this method
        // uses. Any locally saved login state is gone before registration starts.
        PlayerPrefs.DeleteAll();
        UserFromAttributeData userFromAttributeData = new UserFromAttributeData();
        userFromAttributeData.fromCode = "aaa";
        userFromAttributeData.fromParam = "fff";
        userFromAttributeData.fromAffiliate = "dddd";
        // The literals are positional, so their meaning comes only from the order of
        // registerUser's parameters. Reordering them silently changes what is sent.
        NetworkRequestManager.GetInstance ().registerUser ("testplayer", true, true, 2000, 12, string.Empty, true, 234, userFromAttributeData, delegateFunc);
    }

    public static void requestGoogleAccount(MonoBehaviour gameobject) {
        Debug.Log("***requestGoogleAccount");
        // Reads element 0 without a length check. An empty result throws IndexOutOfRangeException,
        // and a null result throws NullReferenceException.
        NetworkNative.GoogleAccount[] accounts = NetworkNative.getGoogleAccounts();
        NetworkRequestManager.GetInstance()
            .createGoogleAccount(accounts[0].name, accounts[0].key, delegateFunc);
    }

    public static void requestAuthGoogleAccount(MonoBehaviour gameobject) {
        Debug.Log("***requestAuthGoogleAccount");
        NetworkNative.GoogleAccount[] accounts = NetworkNative.getGoogleAccounts();
        // The device identifier is sent along with the first account's name and key, so the auth
        // request ties that account to this device.
        string uniqueDeviceId = NetworkNative.getUniqueDeviceId();
        NetworkRequestManager.GetInstance()
            .authGoogleAccount(accounts[0].name, accounts[0].key, uniqueDeviceId, delegateFunc);
    }

	//Androidログイン済みアカウントでパスワード設定
	//アカウントの引数をスペースにして、Androidのキャッシュデータから取得させます
	public static void requestGoogleAccountSetPasswordAction(){
		// The password and its confirmation are identical, so any mismatch check on the receiving
		// side passes.
		NetworkRequestManager.GetInstance()
			.setPasswordGoogleAccount(string.Empty, "test123", "test123", delegateFunc);
	}
	
	//IOSログイン済みアカウントでiosAuth通信(複合アカウントを作る)
	public static void requestGoogleAuthForIosAction(){
		// Sends a fixed account, password and device label through the iOS-specific auth call,
		// with the same shared callback set.
		NetworkRequestManager.GetInstance().googleAuthForIos("test_0@test.example", "test123", "testdevice", delegateFunc);
	}

    public static void requestCreateQuizAccount(MonoBehaviour gameobject) {
        string email = "hoge3@test.example";
        string password = "hoge11";
        string passwordConfirm = "hoge11";
        int securityQuestionId = 1;
        // After C# escaping, the answer holds a literal double quote, dollar sign and single
        // backslash. Whatever encoding the request uses has to carry these characters through.
        string securityAnswer = "hoge!#\"$\\";

        NetworkRequestManager.GetInstance().createQuizAccount(
            email,
            password,
            passwordConfirm,
            securityQuestionId,
            securityAnswer,
            delegateFunc);
    }
	
    public static void requestAuthQuizAccount(MonoBehaviour gameobject) {
        // Wiping preferences before authenticating means the login starts without any previously
        // cached credentials or session keys.
        PlayerPrefs.DeleteAll();
        string email = "hoge@test.example";
        string password = "hoge11";

        NetworkRequestManager.GetInstance().authQuizAccount(
                email,
                password,
                delegateFunc);
    }
    public static void requestchangeQuizAccountPassword(MonoBehaviour gameobject) {
        string oldPassword = "test123";
        string newPassword = "123456";
        string newPasswordConfirm = "123456";

        // The old password must match the one the account currently holds for the change to be
        // meaningful. The new value and its confirmation match each other.
        NetworkRequestManager.GetInstance().changeQuizAccountPassword(
                oldPassword,
                newPassword,
                newPasswordConfirm,
                delegateFunc);
    }

    public static void requestChangeQuizAccountQuestion(MonoBehaviour gameobject) {
        int securityQuestionId = 1;
        // The escapes produce the characters backslash, double quote, percent, dollar, percent and
        // hash, all characters that need care when placed into request bodies.
        string securityAnswer = "\\\"%$%#";

        NetworkRequestManager.GetInstance().changeQuizAccountQuestion(
                securityQuestionId,
                securityAnswer,
                delegateFunc);
    }

    public static void requestCheckRegister(MonoBehaviour gameobject) {
        Debug.Log("***requestCheckRegister");
        // Takes only a callback. Whichever delegateFunc overload fits checkRegister's delegate
        // type receives the result.
        NetworkRequestManager.GetInstance().checkRegister(delegateFunc);
    }

    public static void requestUserDeckData(MonoBehaviour gameobject) {
        Debug.Log("***requestUserDeckData");
        // The response reaches whichever delegateFunc overload this request's delegate type
        // selects. Only the ArrayList-only and (int, ArrayList, ArrayList) overloads store into
        // dataList, which requestUserDeckImage later reads.
        NetworkRequestManager.GetInstance().requestUserDeckData(userId, delegateFunc);
    }

    /// <summary>
    /// Acts as a two-stage poll that handles at most one stage per call, because the checks are
    /// joined by else-if. Example: a call made while requestUserDeckDataListStatus is 2 requests
    /// small images for dataList and resets that status. A later call made while
    /// requestUserDeckImageSmallStatus is 2 logs the textures of the first CardData.
    /// </summary>
    public static void requestUserDeckImage() {
        if (NetworkRequestManager.requestUserDeckDataListStatus == 2) {
            Debug.Log("***requestUserDeckImageSmall"); 
            NetworkRequestManager.GetInstance().requestUserDeckImageSmall(dataList, delegateFunc);
            // Resetting to 0 stops the next poll from issuing the small-image request again for
            // the same deck list.
            NetworkRequestManager.requestUserDeckDataListStatus = 0;
        } else if (NetworkRequestManager.requestUserDeckImageSmallStatus == 2) {
            // Assumes the list fetched earlier is still in dataList and that element 0 is a
            // CardData, whose texture fields the image request filled in.
            Debug.Log ("************* dataList: " + ((CardData)dataList[0]).smallTexture);
            Debug.Log ("************* dataList: " + ((CardData)dataList[0]).middleTexture);
            Debug.Log ("************* dataList: " + ((CardData)dataList[0]).bigTexture);
            // Reset so that later polls do not log the same textures again.
            NetworkRequestManager.requestUserDeckImageSmallStatus = 0;
        }
    }

    /// <summary>
    /// Polls the enemy-image status. When it reaches 2, logs the enemy count and the middle
    /// textures of the first two enemies, then clears the status.
    /// </summary>
    public static void reciveEnemyImage() {
        if (NetworkRequestManager.requestEnemyImageStatus == 2) {
            Debug.Log ("***reciveEnemyImage");
            
            // Reads the enemy list from the BattleDataManager singleton instead of dataList, so
            // this method does not depend on any callback in this class.
            Debug.Log(EL_Singleton<BattleDataManager>.GetInstance().battleEnemyData.enemyDataList.Count);
            // Indices 0 and 1 are read unconditionally, so the list must hold at least two
            // EnemyData entries or the indexer throws.
            Debug.Log(((EnemyData) EL_Singleton<BattleDataManager>.GetInstance().battleEnemyData.enemyDataList[0]).middleTexture);
            Debug.Log (((EnemyData)EL_Singleton<BattleDataManager>.GetInstance().battleEnemyData.enemyDataList[1]).middleTexture);
            // Clearing the status makes this a one-shot log for each time the status is set to 2.
            NetworkRequestManager.requestEnemyImageStatus = 0;
        }
    }

    public static void requestUserCardList(MonoBehaviour gameobject) {
        // The second argument is the hash of the current time, so it usually differs between
        // calls.
        NetworkRequestManager.GetInstance().requestUserCardList(userId, DateTime.Now.GetHashCode(), delegateFunc);
    }

    public static void requestQuestStep(MonoBehaviour gameobject) {
        // Only id and id4StepGen are set. Every other QuestData field keeps its default value when
        // passed to the step request.
        QuestData questData = new QuestData();
        questData.id = 3;
        questData.id4StepGen = 3;
        // Besides the quest and userId, the arguments are zeros, an empty string and a trailing
        // false. Each is matched to requestQuestStepData's parameters by position only.
        NetworkRequestManager.GetInstance().requestQuestStepData(questData, userId, 0 ,string.Empty , 0 ,delegateFunc , false );
    }

    public static void requestQuestData(MonoBehaviour gameobject) {
        Debug.Log ("requestQuestData");
        // The callback here is expected to store the quest list in dataList, which
        // requestDungeonImages reads as QuestData.
        NetworkRequestManager.GetInstance().requestQuestDataList(1, userId, delegateFunc);
    }

    /// <summary>
    /// Uses two independent ifs, not else-if, so one call can both start the texture request and
    /// log a texture result. Both happen when both statuses are 2 at once.
    /// </summary>
    public static void requestDungeonImages(MonoBehaviour gameobject) {
        if (NetworkRequestManager.requestQuestDataListStatus == 2) {
            // Casts dataList[0] to QuestData. The preceding requestQuestData callback must have
            // filled dataList with a non-empty quest list.
            Debug.Log ("****requestDungeonImages: " + (QuestData)dataList[0]);
            // Wrapping delegateFunc in an explicit ImageRequestDelegate picks the overload that
            // matches that delegate type. The texture request is made for the first quest only.
            NetworkRequestManager.GetInstance().requestDungeonTextureList((QuestData)dataList[0] ,new NetworkRequestManager.ImageRequestDelegate(delegateFunc) , 0);
            NetworkRequestManager.requestQuestDataListStatus = 0;
        }

        if (NetworkRequestManager.requestDungeonTextureListStatus == 2) {
            // Reads the first entry of the quest's bTexture2dList, which the texture request
            // fills. An empty list makes the indexer throw.
            Debug.Log ("************* dataList: " + ((QuestData)dataList[0]).bTexture2dList[0]);
            NetworkRequestManager.requestDungeonTextureListStatus = 0;
        }
    }

    public static void requestUserCardData(MonoBehaviour gameobject) {
        Debug.Log ("***requestUserCardData");
        // Same request as requestUserCardList, with the same time-hash argument. Only the log line
        // differs.
        NetworkRequestManager.GetInstance().requestUserCardList(userId, DateTime.Now.GetHashCode(), delegateFunc);
    }

    /// <summary>
    /// Two-step poll: once the card list status reaches 2, it requests images for every card in
    /// dataList. Once the middle-image-2 status reaches 2, it logs the four textures of the first
    /// card.
    /// </summary>
    public static void requestUserCardImages(MonoBehaviour gameobject) {
        if (NetworkRequestManager.requestUserCardDataListStatus == 2) {		// user-card-list
            Debug.Log ("***requestUserCardImages");
            // The 3 is passed positionally to requestUserCardImage. requestUserCard passes 0 in
            // the same position.
            NetworkRequestManager.GetInstance().requestUserCardImage(dataList, 3, delegateFunc);
            // Reset so the image request is issued only once per card-list arrival.
            NetworkRequestManager.requestUserCardDataListStatus = 0;
        }
        
        // Checks a different status field from the one above, so the log waits on the
        // middle-image-2 stage rather than on the list request.
        if (NetworkRequestManager.requestUserCardMiddleImage2Status == 2) {
            Debug.Log ("************* dataList: " + ((UserCardData)dataList[0]).smallTexture);
            Debug.Log ("************* dataList: " + ((UserCardData)dataList[0]).middleTexture);
            Debug.Log ("************* dataList: " + ((UserCardData)dataList[0]).bigTexture);
            Debug.Log ("************* dataList: " + ((UserCardData)dataList[0]).middle2Texture);
            // Cleared after logging so later polls stay silent until the status is set to 2 again.
            NetworkRequestManager.requestUserCardMiddleImage2Status = 0;
        }
    }

    public static void requestAdditionalQuiz(MonoBehaviour gameobject) {
        Debug.Log("***requestAdditionalQuiz");
        ArrayList quizDataList = new ArrayList();
        // The three log entries differ only in their second argument (1, 2, 3). All other values
        // are 1 and the user is the shared userId.
        quizDataList.Add(new QuizLogData(userId, 1, 1, 1, 1));
        quizDataList.Add(new QuizLogData(userId, 2, 1, 1, 1));
        quizDataList.Add(new QuizLogData(userId, 3, 1, 1, 1));
        NetworkRequestManager.GetInstance().requestAdditionalQuiz(1, quizDataList, delegateFunc);
    }

    public static void requestUserDeckChange(MonoBehaviour gameobject) {
        // Both callbacks are empty anonymous methods. The deck change is sent with five fixed card
        // ids and 0 as the second argument, and nothing is done with the reply.
        NetworkRequestManager.GetInstance().requestUserDeckChange(new int[] {71, 72, 73, 74, 75}, 0, delegate(int result, int[][] decks, int mainDeckNo){

        }, delegate(int state){

        });
    }

    public static void requestCardSell(MonoBehaviour gameobject) {
        ArrayList cardDataList = new ArrayList();
        // The id is stored boxed as an int in the ArrayList, which is what the sell request
        // receives.
        cardDataList.Add(347);
        // The same method-group name is passed twice, and each argument binds to the overload
        // matching its own parameter's delegate type.
        NetworkRequestManager.GetInstance().requestCardSell(cardDataList, delegateFunc, delegateFunc);
    }

    public static void requestCardCompo(MonoBehaviour gameobject) {
        ArrayList cardDataList = new ArrayList();
        cardDataList.Add(130);
        cardDataList.Add(131);
    }

    public static void requestCardEvo(MonoBehaviour gameobject) {
        ArrayList cardDataList = new ArrayList();
        cardDataList.Add(189);
        cardDataList.Add(190);
        cardDataList.Add(191);
        cardDataList.Add(192);
        // 186 goes in its own argument position and the four ids in the list, so the list does not
        // include 186.
        NetworkRequestManager.GetInstance().requestCardEvolve(186, cardDataList, delegateFunc, delegateFunc);
    }

    public static void requestCardNewTagUpdate(MonoBehaviour gameObject) {
        // Both lists hold two entries each. They are sent as two separate lists in the order built
        // here.
        List<int> newList = new List<int>();
        newList.Add(21);
        newList.Add(22);

        List<int> newCompList = new List<int>();
        newCompList.Add(0);
        newCompList.Add(3);
        NetworkRequestManager.GetInstance().requestCardNewTagUpdate(newList, newCompList, delegateFunc);
    }
    
    public static void requestUserCard(MonoBehaviour gameobject) {
        // This local dataList hides the static field, so this method neither reads nor replaces
        // the shared list used by the polling methods.
        ArrayList dataList = new ArrayList();

        UserCardData data1 = new UserCardData();
        // Only smallImg is set on each card. The image request therefore gets the image name and
        // no other card data.
        data1.smallImg = "card_00005_0";
        dataList.Add(data1);

        UserCardData data2 = new UserCardData();
        data2.smallImg = "card_00286_0";
        dataList.Add(data2);

        // Passes 0 in the position where requestUserCardImages passes 3.
        NetworkRequestManager.GetInstance().requestUserCardImage(dataList, 0, delegateFunc);
    }

    public static void requestAddFollow(MonoBehaviour gameobject) {
        ArrayList implList = new ArrayList();
        // The list holds boxed ints, one per user id to follow.
        implList.Add(3);
        NetworkRequestManager.GetInstance().requestAddFollowUser(implList, delegateFunc, delegateFunc);
    }

    public static void requestDeleteFollow(MonoBehaviour gameobject) {
        ArrayList implList = new ArrayList();
        implList.Add(1);
        NetworkRequestManager.GetInstance().requestDeleteFollowUser(implList, delegateFunc, delegateFunc);
    }

    public static void requestListFollowing(MonoBehaviour gameobject) {
        // The paging argument is 1. Success and failure-style results go to two separately
        // resolved overloads.
        NetworkRequestManager.GetInstance().requestListFollowing(1, delegateFunc, delegateFunc);
    }

    public static void requestListFollower(MonoBehaviour gameobject) {
        NetworkRequestManager.GetInstance().requestListFollower(1, delegateFunc, delegateFunc);
    }

    public static void requestFriendDetail(MonoBehaviour gameobject) {
    }

    public static void requestFriendCandidateByLevelDetail(MonoBehaviour gameobject) {
        // Both numeric arguments are 1 and are passed positionally.
        NetworkRequestManager.GetInstance().requestFriendCandidatesByLevel(1, 1, delegateFunc);
    }

    public static void requestFriendCandidateByNameDetail(MonoBehaviour gameobject) {
        NetworkRequestManager.GetInstance().requestFriendCandidatesByName(1, "tester", delegateFunc);
    }

    public static void requestSendGreeting(MonoBehaviour gameobject) {
        // Sends to two users, ids 1 and 2, in one request.
        NetworkRequestManager.GetInstance().requestSendGreeting(new int[]{1, 2}, delegateFunc);
    }

    public static void requestListMessageSendFriend(MonoBehaviour gameobject) {
        NetworkRequestManager.GetInstance().requestListMessageSendFriend(1, delegateFunc);
    }

    public static void requestSendMessage(MonoBehaviour gameobject) {
        // Sends the fixed text to one user, id 3.
        NetworkRequestManager.GetInstance().requestSendMessage(new int[]{3}, "hello6", delegateFunc);
    }

    public static void requestListMessage(MonoBehaviour gameobject) {
        // Arguments 3 and 1 are passed positionally to the list-message request.
        NetworkRequestManager.GetInstance().requestListMessage(3, 1, delegateFunc);
    }

    public static void requestListGacha(MonoBehaviour gameobject) {
        NetworkRequestManager.GetInstance().requestGachaListData(delegateFunc);
    }

    public static void requestLExeGacha(MonoBehaviour gameobject) {
        // Uses delegateFunc2, not delegateFunc, so the six-argument gacha-result overload of
        // delegateFunc2 receives the reply.
        NetworkRequestManager.GetInstance().requestGachaExe(1 , string.Empty , 0 , 0 , delegateFunc2);
    }
    public static void requestWorldData(MonoBehaviour gameobject) {
        Debug.Log ("***requestWorldData");
        // The world id 1 is paired with the shared userId.
        NetworkRequestManager.GetInstance().requestWorldData(1, userId, delegateFunc);
    }

    public static void requestAreaData(MonoBehaviour gameobject) {
        Debug.Log ("***requestAreaData");
    }

    public static void requestAreaTexture(MonoBehaviour gameobject) {
        Debug.Log ("***requestAreaTexture");
        // Builds the AreaData locally instead of taking it from a prior response. Only worldId,
        // imgName and cardId are set before the texture request.
        AreaData data = new AreaData();
        data.worldId = 1;
        data.imgName = "area_00001.png";
        data.cardId = 139;
        NetworkRequestManager.GetInstance().requestAreaTexture(data,delegateFunc);
    }

    public static void requestStageData(MonoBehaviour gameobject) {
        Debug.Log ("***requestStageData");
        // Three callback slots all named delegateFunc, each resolved separately to the overload
        // its delegate type requires.
        NetworkRequestManager.GetInstance().requestStageDataList(1, 1, userId, delegateFunc, delegateFunc ,delegateFunc);
    }

    public static void requestGuildInfo(MonoBehaviour gameobject) {
        Debug.Log ("***requestGuildInfo");
        // Requests guild info for id 1. The GuildInfoData overload below dereferences all three of
        // its members.
        NetworkRequestManager.GetInstance().requestGuildInfo(1, delegateFunc);
    }

    public static void requestPvnMatchUser(MonoBehaviour gameobject) {
        Debug.Log ("***requestPvnMatchUser");
        NetworkRequestManager.GetInstance().requestPvnMatchUser(delegateFunc);
    }

    public static void requestPvnStep(MonoBehaviour gameobject) {
        Debug.Log ("***requestPvnStep");
        // The step index is 0 and the trailing flag is false.
        NetworkRequestManager.GetInstance().requestPvnStep(0, delegateFunc, false);
    }

    public static void requestPvnLogSend(MonoBehaviour gameobject) {
        Debug.Log ("***requestPvnLogSend");
        // Three quiz log entries built the same way as in requestAdditionalQuiz.
        ArrayList quizDataList = new ArrayList();
        quizDataList.Add(new QuizLogData(userId, 1, 1, 1, 1));
        quizDataList.Add(new QuizLogData(userId, 2, 1, 1, 1));
        quizDataList.Add(new QuizLogData(userId, 3, 1, 1, 1));
        // Sent empty, so the result request carries no battle-result entries.
        ArrayList pvnBattleResultList = new ArrayList();

        // Each string has three pipe-separated groups of three comma-separated numbers. There are
        // three groups, just as there are three quiz log entries above.
        NetworkRequestManager.GetInstance().requestPvnLogSendResult(true, quizDataList, "1,1,0|1,0,1|1,0,1" ,"10,10,5|10,5,10|10,5,10", pvnBattleResultList, delegateFunc);
    }

	public static void requestPvnHistory() {
		Debug.Log ("***requestPvnHistory");
		// The callback is an inline anonymous method. It logs status and totalRecords, then writes
		// one line per history entry.
		NetworkRequestManager.GetInstance().requestPvnEventHistory(1, 10, delegate(int status, int totalRecords, List<PvnEventHistoryData> historyList) {
			Debug.Log("***status=" + status);
			Debug.Log("***totalRecords=" + totalRecords);
			// ForEach runs on historyList without a null check, so a null list throws inside the
			// callback.
			historyList.ForEach (delegate(PvnEventHistoryData his) {
				Debug.Log("***his=" + his);
			});
		});
	}

    public static void requestListEventDungeon(MonoBehaviour gameobject) {
        Debug.Log("***requestListEventDungeon");
        // 4 is the only argument besides the callback.
        NetworkRequestManager.GetInstance().requestListEventDungeon(4, delegateFunc);
    }

    public static void requestListEvent(MonoBehaviour gameobject) {
        Debug.Log("***requestListEvent");
        // The explicit type argument binds the generic delegateFunc<T> with T set to DungeonData.
        // That overload prints elements only when the first one is a SerialData, so here only the
        // count is logged.
        NetworkRequestManager.GetInstance().requestListEvent(delegateFunc<DungeonData>);
    }

    public static void requestEventDungeonStep(MonoBehaviour gameobject) {
        Debug.Log("***requestEventDungeonStep");
        // Uses the event-dungeon subtype of quest data. As with requestQuestStep, only id and
        // id4StepGen are set.
        QuestDataForEventDungeon questDataForEventDungeon = new QuestDataForEventDungeon();
        questDataForEventDungeon.id = 100030;
        questDataForEventDungeon.id4StepGen = 4;
        // Argument layout mirrors requestQuestStep minus the user id: 0, empty string, 0,
        // callback, false.
        NetworkRequestManager.GetInstance().requestEventDungeonStep(questDataForEventDungeon, 0 , string.Empty ,0 ,
                                                                    delegateFunc ,false);
    }

    public static void requestPresentList(MonoBehaviour gameobject) {
        Debug.Log("***requestPresentList");
        // Page argument 1 with the shared userId.
        NetworkRequestManager.GetInstance().requestPresentList(userId, 1, delegateFunc);
    }

    public static void requestPresentAccept(MonoBehaviour gameobject) {
        Debug.Log("***requestPresentAccept");
        // Accepts one present, id 4, for the shared user.
        NetworkRequestManager.GetInstance().requestPresentAccept(userId, new int[]{4}, delegateFunc);
    }

    public static void requestDungeonImage2(MonoBehaviour gameobject) {
        Debug.Log("***requestDungeonImage");

        // Builds a JSON object by hand with twenty keys, b_texture1 to 10 and d_texture1 to 10.
        // Only b_texture1 and d_texture1 are non-empty.
        JSONObject jsonObject1 = new JSONObject();
        jsonObject1.AddField("b_texture1", "btlmap01tex");
        jsonObject1.AddField("b_texture2", string.Empty);
        jsonObject1.AddField("b_texture3", string.Empty);
        jsonObject1.AddField("b_texture4", string.Empty);
        jsonObject1.AddField("b_texture5", string.Empty);
        jsonObject1.AddField("b_texture6", string.Empty);
        jsonObject1.AddField("b_texture7", string.Empty);
        jsonObject1.AddField("b_texture8", string.Empty);
        jsonObject1.AddField("b_texture9", string.Empty);
        jsonObject1.AddField("b_texture10", string.Empty);
        jsonObject1.AddField("d_texture1", "jimencolbake");
        jsonObject1.AddField("d_texture2", string.Empty);
        jsonObject1.AddField("d_texture3", string.Empty);
        jsonObject1.AddField("d_texture4", string.Empty);
        jsonObject1.AddField("d_texture5", string.Empty);
        jsonObject1.AddField("d_texture6", string.Empty);
        jsonObject1.AddField("d_texture7", string.Empty);
        jsonObject1.AddField("d_texture8", string.Empty);
        jsonObject1.AddField("d_texture9", string.Empty);
        jsonObject1.AddField("d_texture10", string.Empty);

        QuestData questData = new QuestData();
        // json2Data fills the QuestData from these keys, so the texture names reach the image
        // request without any server round trip.
        questData.json2Data(jsonObject1);
        // delegateFunc3 is passed as the first callback. It is a factory that builds and starts
        // one RequestImageAction per image index, and delegateFunc receives the final result.
        NetworkRequestManager.GetInstance().requestDungeonImageData(questData, delegateFunc3, delegateFunc, 0);
    }

    public static void requestImageTexture(MonoBehaviour gameobject) {
        Debug.Log("***requestImageTexture");
        // The array holds a single empty string, so exactly one path is requested.
        string[] imgNameArray = new string[] { string.Empty };
        NetworkRequestManager.GetInstance().requestImagesByPath(imgNameArray, delegateFunc ,0);
    }

    public static void requestUserStatus(MonoBehaviour gameobject) {
        Debug.Log ("***requestUserStatus");
        // The reply reaches whichever delegateFunc overload matches the status request's delegate
        // type.
        NetworkRequestManager.GetInstance().requestUserStatus(userId, delegateFunc);
    }

    public static void requestUserCommentUpdate(MonoBehaviour gameobject) {
        Debug.Log("***requestUserCommentUpdate");
        NetworkRequestManager.GetInstance().requestUserCommentUpdate("testestest", delegateFunc);
    }

    public static void requestStampGet(MonoBehaviour gameobject) {
        Debug.Log ("***requestStampGet");
        // delegateFunc2 resolves here to the stamp overload with six parameters ending in
        // stampGoAround.
        NetworkRequestManager.GetInstance().requestStampGet(delegateFunc2);
    }

    public static void requestNotification(MonoBehaviour gameobject) {
        Debug.Log ("***requestNotification");
        // Sends a fixed token string, a label and the string "1", all positionally.
        NetworkRequestManager.GetInstance().requestNotificationRegistration(
            "YOUR_DEVICE_TOKEN", "test2", "1",
            delegateFunc);
    }

    public static void requestFollowerFollowingNum(MonoBehaviour gameobject) {
        Debug.Log("***requestFollowerFollowingNum");
        NetworkRequestManager.GetInstance().requestFollowerFollowingNum(delegateFunc);
    }
    
    //クリスタル利用
    public static void requestCrystal(MonoBehaviour gameobject){
        Debug.Log("***requestCrystal");
        // 2 is the only value argument.
        NetworkRequestManager.GetInstance().requestUsingCrystal(2, delegateFunc);
    }

    //アプリ内課金時の課金可否確認
    public static void requestCheckPurchase(MonoBehaviour gameobject){
        Debug.Log("***requestCheckPurchase");
        // Passes a fixed product identifier string followed by two 1s.
        NetworkRequestManager.GetInstance().requestCheckPurchase("jp.brarovik.quizwiz.crystal1",1,1,delegateFunc);
    }

    //エピローグスキップ時の課金可否確認
    public static void requestCheckContinue(MonoBehaviour gameobject){
        Debug.Log("***requestCheckContinue");
        NetworkRequestManager.GetInstance().requestCheckContinue(delegateFunc);
    }

    //課金解禁用パスワードの設定
    public static void requestSetParentPassword(MonoBehaviour gameobject){
        Debug.Log("***SetParentPassword");
        // The third argument is null and the fourth 0, passed positionally after the password
        // pair.
        NetworkRequestManager.GetInstance().requestSetParentPassword("test","test", null , 0 ,delegateFunc);
    }

    //親パスワードの確認
    public static void requestCheckParentPassword(MonoBehaviour gameobject){
        Debug.Log("***CheckParentPassword");
        NetworkRequestManager.GetInstance().requestCheckParentPassword("test",delegateFunc);
    }
    
    public static void requestSetOptionSettings(MonoBehaviour gameobject){
        Debug.Log("***requestSetOptionSettings");
        // Both setting values are 1.
        NetworkRequestManager.GetInstance().requestSetOptionSettings(1,1,delegateFunc);
    }
    
    public static void requestSetParentalPassFlag(){
        Debug.Log("***requestSetParentalPassFlag");
        // Sends 0 as the flag value.
        NetworkRequestManager.GetInstance().requestSetParentalPassFlag(0,delegateFunc);
    }
    
    public static void requestSetStopperFlag(){
        Debug.Log("***requestSetStopperFlag");
        // Sends 0 as the flag value, the same shape as requestSetParentalPassFlag.
        NetworkRequestManager.GetInstance().requestSetStopperFlag(0,delegateFunc);
    }
	

    public static void requestStoreTutorial(MonoBehaviour gameobject){
        Debug.Log("***requestStoreTutorial");

        // Records tutorial step 4 as finished.
        NetworkRequestManager.GetInstance().storeFinishedTutorialStep(4, delegateFunc);
    }

    public static void requestTutorialChoosingCard(MonoBehaviour gameobject) {
        Debug.Log("***requestTutorialChoosingCard");
        // Wipes local preferences before asking for the tutorial card choices, so the request
        // starts from an empty local state.
        PlayerPrefs.DeleteAll();

        NetworkRequestManager.GetInstance().requestTutorialChoosingCardList(delegateFunc);
    }

    public static void requestTutorialBossEnemy(MonoBehaviour gameobject) {
        Debug.Log("***requestTutorialBossEnemy");
        NetworkRequestManager.GetInstance().requestTutorialBossEnemy(delegateFunc);
    }

    public static void nativeGetDefaultUserAgent(){
        Debug.Log("***nativeGetDefaultUserAgent");
        // Calls into the native layer synchronously and logs the returned user-agent string.
        string DefaultUserAgent = NetworkNative.getDefaultUserAgent();
        Debug.Log(DefaultUserAgent);
    }

    public static void requestSerialList(){
        Debug.Log("***requestSeriaList");
        // The explicit SerialData type argument binds the generic overload. Since its element-type
        // test checks for SerialData, each element's runtime type is logged.
        NetworkRequestManager.GetInstance().requestSendSerialList(delegateFunc<SerialData>);

    }
    public static void requestInputSerial(int id,string code){
        Debug.Log("***requestInputSeria");
        // Forwards the caller's id and code unchanged.
        NetworkRequestManager.GetInstance().requestInputSerial(id, code, delegateFunc);

    }


    /// <summary>
    /// Replaces the shared dataList with the received list, then prints each item whose exact
    /// runtime type is AreaData or QuestData. The GetType comparison skips subclasses and any other
    /// type without a log line. A null list throws at Count.
    /// </summary>
    public static void delegateFunc(ArrayList arrayList) {
        Debug.Log("delegateFunc: " + arrayList.Count);
        dataList = arrayList;
        for (int i = 0; i < arrayList.Count; i++) {
            if (arrayList[i].GetType() == typeof(AreaData)) {
                ((AreaData)arrayList[i]).printAreaData();
            } else if (arrayList[i].GetType() == typeof(QuestData)) {
                ((QuestData)arrayList[i]).printQuest();
            } 
        }
    }

    /// <summary>
    /// The type of element 0 of each list is logged before the loops, but only when that list is
    /// non-empty.
    /// </summary>
    public static void delegateFunc(int result , ArrayList arrayList , ArrayList dungeonList) {
        // Assigns dataList before the loop, so polling methods see this list even if printing
        // later throws.
        Debug.Log("delegateFunc: " + arrayList.Count);
        dataList = arrayList;
        if (arrayList.Count > 0) Debug.Log("****** " + arrayList[0].GetType() +"****** ====>");
        for (int i = 0; i < arrayList.Count; i++) {
            // Exact-type checks: only AreaData and UserCardData items in the first list are
            // printed.
            if (arrayList[i].GetType() == typeof(AreaData)) {
                ((AreaData)arrayList[i]).printAreaData();
            } else if (arrayList[i].GetType() == typeof(UserCardData)) {
                ((UserCardData)arrayList[i]).printData();
            } 
        }
        Debug.Log("************ <====");
        // A null dungeonList throws here, after dataList has already been replaced.
        if (dungeonList.Count > 0) Debug.Log("****** " + dungeonList[0].GetType() +"****** ====>");
        for (int i = 0; i < dungeonList.Count; i++) {
            // The second list is printed only for exact DungeonData or UserDeckData items.
            if (dungeonList[i].GetType() == typeof(DungeonData)) {
                ((DungeonData)dungeonList[i]).printData();
            } else if (dungeonList[i].GetType() == typeof(UserDeckData)) {
                ((UserDeckData)dungeonList[i]).printData();
            } 
        }
        Debug.Log("************ <====");
    }

    public static void delegateFunc(int status) {
        Debug.Log("delegateFunc: " + status);
    }

    public static void delegateFunc(int status ,AgeLimitData ageLimitData) {
        Debug.Log("delegateFunc: " + status);
        // ageLimitData is dereferenced without a null check.
        ageLimitData.printData();
    }

    /// <summary>
    /// Both data objects are dereferenced, so the caller must pass non-null values for both.
    /// </summary>
    public static void delegateFunc(int status ,UserStatusData userStatusData ,FriendTotalNumData friendTotalNumData) {
        Debug.Log("delegateFunc: " + status);
        userStatusData.printUser();
        friendTotalNumData.printData();
    }

    /// <summary>
    /// Gacha list overload with a result code. It logs scalar values and the three list counts, but
    /// prints only the user status object.
    /// </summary>
    public static void delegateFunc(int result, bool free, ArrayList gachaDataList ,UserStatusData userStatusData ,string gachaInfo ,ArrayList cardDataArrayList ,GachaEventData evData ,ArrayList gachaBannerDataList) {
        Debug.Log("delegateFunc: " + result + ", free: " + free + ", gachaInfo: " + gachaInfo);
        Debug.Log("gachaDataList: " + gachaDataList.Count + ", cardDataArrayList: " + cardDataArrayList.Count + ", gachaBannerDataList: " + gachaBannerDataList.Count);
        userStatusData.printUser();
    }

    /// <summary>
    /// Each item of the follow-status list is cast to FriendFollowStatusData, so any other type
    /// throws InvalidCastException.
    /// </summary>
    public static void delegateFunc(int status, UserStatusData userStatusData, FriendTotalNumData friendTotalNumData, ArrayList friendFollowStatusDataList) {
        Debug.Log("delegateFunc: " + status);
        userStatusData.printUser();
        friendTotalNumData.printData();
        for (int i = 0; i < friendFollowStatusDataList.Count; i++) {
            ((FriendFollowStatusData)friendFollowStatusDataList[i]).printData();
        }
    }

    public static void delegateFunc(int status ,UserStatusData userStatusData) {
        Debug.Log("delegateFunc: " + status);
        // A null status object is allowed here and is simply skipped.
        if (userStatusData != null) {
            userStatusData.printUser();
        }
    }

    /// <summary>
    /// Chooses how to print the whole list from the type of element 0 only. With a UserCardData
    /// first element, every later element is cast to UserCardData, and a different type there
    /// throws. This overload does not assign dataList.
    /// </summary>
    public static void delegateFunc(int status ,ArrayList arrayList) {
        Debug.Log("delegateFunc: " + arrayList.Count);
        if (arrayList.Count > 0) {
            if (arrayList[0].GetType () == typeof (UserCardData)) {
                for (int i = 0; i < arrayList.Count; i++) {
                    ((UserCardData)arrayList[i]).printData();
                }                                                      
            }
			// Checked separately from the UserCardData case. Since the two types differ, at most
			// one of the loops runs for a given list.
			if (arrayList[0].GetType() == typeof(UserDeckData)) {
				for(int i=0; i<arrayList.Count; i++) {
					((UserDeckData)arrayList[i]).printData();
				}
			}
        }
    }

    public static void delegateFunc(int status ,ArrayList arrayList ,BattleEnemyData battleEnemyData){
        Debug.Log("delegateFunc: " + arrayList.Count);
        // Every element is cast to UserCardData, and battleEnemyData must be non-null for the
        // final print.
        for (int i = 0; i < arrayList.Count; i++) {
            ((UserCardData)arrayList[i]).printData();
        }
        battleEnemyData.printData();
    }

    public static void delegateFunc(int status ,ArrayList arrayList ,FriendTotalNumData friendTotalNumData){
        Debug.Log("delegateFunc: " + arrayList.Count);
        // Every element is cast to FriendData. friendTotalNumData is printed without a null check.
        for (int i = 0; i < arrayList.Count; i++) {
            ((FriendData)arrayList[i]).printData();
        }
        friendTotalNumData.printData();
    }

    public static void delegateFunc(int sales, int totalMoney) {
        Debug.Log("delegateFunc: " + sales + ", " + totalMoney);
    }

    public static void delegateFunc(int totalMoney, ComposedCardData composedCardData, ArrayList userCardDataList) {
        // composedCardData is dereferenced for four fields, so a null value throws while building
        // the log string.
        Debug.Log("delegateFunc: " + totalMoney + ", " + composedCardData.id + ", " + composedCardData.cardId + ", " + composedCardData.level + ", " + composedCardData.nextExp + ", " + userCardDataList.Count);
    }

    public static void delegateFunc(int totalMoney, ComposedCardData composedCardData, ArrayList userCardDataList, ArrayList levelUpInfoDataArray) {
        Debug.Log("delegateFunc: " + totalMoney + ", " + composedCardData.id + ", " + composedCardData.cardId + ", " + composedCardData.level + ", " + composedCardData.nextExp + ", " + userCardDataList.Count);
        // Same log line as the three-argument overload, followed by one print per LevelUpInfoData
        // entry.
        for (int i = 0; i < levelUpInfoDataArray.Count; i ++) {
            ((LevelUpInfoData)levelUpInfoDataArray[i]).printData();
        }
    }

    public static void delegateFunc(int resultu, QuestStepData questStepData) {
        Debug.Log("resultu: " + resultu);
        // Logs the object through its ToString before calling its own print method.
        Debug.Log("delegateFunc: " + questStepData);
        questStepData.printQuestStepData();
    }

    public static void delegateFunc(int result, RewardData questData, RewardData stageData, RewardData areaData, RewardData treasureData, UserStatusData userStatusData, ArrayList levelDataList) {
        Debug.Log("delegateFunc: ");
        // The four reward objects may each be null and are skipped if so. userStatusData and
        // levelDataList are not checked.
        if( questData!=null ) questData.printReward();
        if( stageData!=null ) stageData.printReward();
        if( areaData!=null ) areaData.printReward();
        if( treasureData!=null ) treasureData.printReward();
        userStatusData.printUser();
        Debug.Log("***************** leveldata ->");
        // Every element is cast to LevelData.
        for ( int i=0 ; i < levelDataList.Count ; ++i ){
            ((LevelData)levelDataList[i]).printData();
        }
        Debug.Log("***************** leveldata <-");
    }

    public static void delegateFunc(ArrayList arrayList ,UserStatusData userStatusData) {
        Debug.Log("delegateFunc: " + arrayList.Count);
        // Logs only the count of the list. The list contents are not printed.
        userStatusData.printUser();
    }

    /// <summary>
    /// Gacha overload without a result code. It prints every CardData and GachaBannerData entry by
    /// direct cast.
    /// </summary>
    public static void delegateFunc(bool free, ArrayList gachaDataList ,UserStatusData userStatusData ,string gachaInfo ,ArrayList cardDataArrayList, ArrayList gachaBannerDataArrayList) {
        Debug.Log("free: " + free + ", delegateFunc: " + gachaDataList.Count + ", gachaInfo: " + gachaInfo);
        userStatusData.printUser();
        for (int i = 0; i < cardDataArrayList.Count; i++) {
            ((CardData)cardDataArrayList[i]).printCardData();
        }
        for (int i = 0; i < gachaBannerDataArrayList.Count; i++) {
            ((GachaBannerData)gachaBannerDataArrayList[i]).printData();
        }
    }

    public static void delegateFunc(int result, UserData userData ,UserStatusData userStatusData , ArrayList userQuizRecordDataList ,UserBattleRecordData userBattleRecordData , int friendFollowingNum , bool isFollowing , bool isFollower , ArrayList pvnRecordDataList ,bool messagePossibility , bool greetingFlag) {
        Debug.Log("delegateFunc");
        // userData and userStatusData are required non-null. The battle record below is the only
        // object parameter checked for null.
        userData.printData();
        userStatusData.printUser();
        Debug.Log("QuizRec: " + userQuizRecordDataList.Count);
        if (userBattleRecordData != null) {
            userBattleRecordData.printData();
        }
        Debug.Log("friendFollowingNum: " + friendFollowingNum + ", isFollowing: " + isFollowing + ", isFollower: " + isFollower + ", messagePossibility: " + messagePossibility);
        // Every element is cast to PvnRecordData.
        for (int i = 0; i < pvnRecordDataList.Count; i++) {
            ((PvnRecordData)pvnRecordDataList[i]).printData();
        }
    }

    public static void delegateFunc(int result, int pageMax, ArrayList friendCandidateList) {
        // Logs the candidate count only. The candidates themselves are not printed.
        Debug.Log("result: " + result + ", pageMax: " + pageMax + ", data num: " + friendCandidateList.Count);
    }

    public static void delegateFunc(int result, int total, int pageMax, ArrayList presentList) {
        // Logs result, pageMax and the number of presents.
        Debug.Log("result: " + result + ", pageMax: " + pageMax + ", presentNum: " + presentList.Count);
    }

    /// <summary>
    /// Shares its parameter types with the next overload but places helperLeaderCard after the two
    /// user-status objects. Position alone tells them apart. This version does not print
    /// helperLeaderCard.
    /// </summary>
    public static void delegateFunc(int resultu , QuestStepData questStepData,ArrayList userDeckDataList, ArrayList quizDataList , UserStatusData userStatusData , UserStatusData helperUserStatusData ,UserCardData helperLeaderCard ,bool isHelperFollow , bool isHelperFollower) {
        Debug.Log("resultu: " + resultu);
        questStepData.printQuestStepData();
        for ( int i = 0 ;i < userDeckDataList.Count ; i++){
            ((UserDeckData)userDeckDataList[i]).printData();
        }
        Debug.Log("********************* UserStatusData ->");
        userStatusData.printUser();
        Debug.Log("********************* UserStatusData <-");
        Debug.Log("********************* HelperUserStatusData ->");
        // helperUserStatusData is dereferenced without a null check.
        helperUserStatusData.printUser();
        Debug.Log("isHelperFollow: "+isHelperFollow);
        Debug.Log("********************* HelperUserStatusData <-");
    }

    public static void delegateFunc(int resultu , QuestStepData questStepData,UserCardData helperLeaderCard, ArrayList userDeckDataList, ArrayList quizDataList , UserStatusData userStatusData , UserStatusData helperUserStatusData ,bool isHelperFollow , bool isHelperFollower) {
        Debug.Log("resultu: " + resultu);
        questStepData.printQuestStepData();
        // Here the helper leader card may be null and is skipped if so.
        if(helperLeaderCard!=null)helperLeaderCard.printCardData();
        for ( int i = 0 ;i < userDeckDataList.Count ; i++){
            ((UserDeckData)userDeckDataList[i]).printData();
        }
        Debug.Log("********************* UserStatusData ->");
        userStatusData.printUser();
        Debug.Log("********************* UserStatusData <-");
        Debug.Log("********************* HelperUserStatusData ->");
        helperUserStatusData.printUser();
        Debug.Log("isHelperFollow: "+isHelperFollow);
        Debug.Log("********************* HelperUserStatusData <-");
    }

    /// <summary>
    /// Quest-step overload without helper data. It prints the step, each deck entry and the user
    /// status.
    /// </summary>
    public static void delegateFunc(int resultu , QuestStepData questStepData, ArrayList userDeckDataList, ArrayList quizDataList , UserStatusData userStatusData) {
        Debug.Log("resultu: " + resultu);
        questStepData.printQuestStepData();
        for ( int i = 0 ;i < userDeckDataList.Count ; i++){
            ((UserDeckData)userDeckDataList[i]).printData();
        }
        Debug.Log("********************* UserStatusData ->");
        userStatusData.printUser();
        Debug.Log("********************* UserStatusData <-");
    }

    /// <summary>
    /// All three members of info are dereferenced directly. A null info or member throws.
    /// </summary>
    public static void delegateFunc(int result, NetworkRequestManager.GuildInfoData info) {
        info.guildMasterData.printData();
        info.pvnData.printData();
        info.userStatusData.printUser();
    }

    public static void delegateFunc(int result, Texture2D[] textureArray) {
        // Logs the array length and then each texture object in order. A null array throws at
        // Length.
        Debug.Log("textureArray: " + textureArray.Length + ", result: " + result);
        for (int i = 0; i < textureArray.Length; i++) {
            Debug.Log(textureArray[i]);
        }
    }

    public static void delegateFunc(int result, string rankUpComment, ArrayList matchUserDataList, UserStatusData userStatusData) {
        Debug.Log("rankUpComment: " + rankUpComment);
        Debug.Log("matchUserDataList: " + matchUserDataList.Count);
        // userStatusData is printed without a null check.
        userStatusData.printUser();
    }

    /// <summary>
    /// Single-parameter status overload. A null argument throws.
    /// </summary>
    public static void delegateFunc(UserStatusData userStatusData) {
        userStatusData.printUser();
    }

    /// <summary>
    /// The quest reward and per-user result are optional here. The match-result and level lists are
    /// iterated with direct casts.
    /// </summary>
    public static void delegateFunc(int result, RewardData questReward, UserStatusData userStatusData, PvnUserResultData pvnUserResultData, ArrayList pvnMatchUserResultDataList, ArrayList levelDataList ,PvnEvResultData evResultData) {
        if (questReward != null) questReward.printReward();
        userStatusData.printUser();
        if (pvnUserResultData != null) {
            pvnUserResultData.printData();
        }
        for (int i = 0; i < pvnMatchUserResultDataList.Count; i++) {
            // Each entry must be a PvnMatchUserResultData.
            PvnMatchUserResultData pvnMatchUserResultData = (PvnMatchUserResultData)pvnMatchUserResultDataList[i];
            pvnMatchUserResultData.printData();
        }
        Debug.Log("***************** leveldata ->");
        for ( int i=0 ; i < levelDataList.Count ; ++i ){
            ((LevelData)levelDataList[i]).printData();
        }
        Debug.Log("***************** leveldata <-");
    }

    public static void delegateFunc(ArrayList friendMessageDataList, int pageMax) {
        Debug.Log("pageMax: " + pageMax);
        for (int i = 0; i < friendMessageDataList.Count; i++) {
            // Exact-type dispatch: FriendMessageData and FriendData items are printed, and any
            // other type is skipped.
            if (friendMessageDataList [i].GetType () == typeof (FriendMessageData)) {
                FriendMessageData friendMessageData = (FriendMessageData)friendMessageDataList [i];
                friendMessageData.printData ();
            } else if (friendMessageDataList [i].GetType () == typeof (FriendData)) {
                FriendData friendData = (FriendData)friendMessageDataList [i];
                friendData.printData ();
            }
        }
    }

    public static void delegateFunc(int result, FriendTotalNumData friendTotalNumData) {
        friendTotalNumData.printData();
    }

    /// <summary>
    /// Logs each element's runtime type before the exact-type checks, so unprinted types still show
    /// up in the log.
    /// </summary>
    public static void delegateFunc(int status ,ArrayList arrayList ,int pageMax) {
        Debug.Log("delegateFunc: " + arrayList.Count);
        Debug.Log("result: " + status + ", pageMax: " + pageMax);
        for (int i = 0; i < arrayList.Count; i++) {
            Debug.Log("type: " + arrayList[i].GetType());
            if (arrayList[i].GetType() == typeof(MessagedUserData)) {
                ((MessagedUserData)arrayList[i]).printData();
            } else if (arrayList[i].GetType() == typeof(FriendMessageData)) {
                ((FriendMessageData)arrayList[i]).printData();
            }
        }
    }

    /// <summary>
    /// The userId parameter hides the static field inside this method. advancedUserData may be
    /// null.
    /// </summary>
    public static void delegateFunc(int status, int userId, AdvancedUserData advancedUserData) {
        Debug.Log("status: " + status);
        if (advancedUserData != null) {
            advancedUserData.printData();
        }
    }

    /// <summary>
    /// Stamp overload of delegateFunc2. It logs the three integers, then prints each present entry
    /// and each StampItemListData by direct cast.
    /// </summary>
    public static void delegateFunc2(int result , int stampOrder , int stampDay , ArrayList stampPresentDataList , ArrayList stampAllList , int stampGoAround) {
        Debug.Log("stampOrder: " + stampOrder);
        Debug.Log("stampDay: " + stampDay);
        Debug.Log("stampGoAround: " + stampGoAround);
        for (int i = 0; i < stampPresentDataList.Count; i++) {
            StampPresentData stampPresentData = (StampPresentData)stampPresentDataList[i];
            stampPresentData.printData();
        }
        for (int i = 0; i < stampAllList.Count; i++) {
            ((StampItemListData)stampAllList[i]).printData();
        }
    }

    /// <summary>
    /// Gacha-execution overload of delegateFunc2. It prints each result as GachaUserCardData and
    /// then the user status. retryId, nextGachaCost and shouldReloadMenu are accepted and not
    /// logged.
    /// </summary>
    public static void delegateFunc2(int resultu ,ArrayList gachaResultList ,UserStatusData userStatusData, int retryId, int nextGachaCost, bool shouldReloadMenu) {
        Debug.Log("resultu: " + resultu);

        for ( int i = 0 ;i < gachaResultList.Count ; i++){
            GachaUserCardData gachaUserCardData = (GachaUserCardData)gachaResultList[i];
            gachaUserCardData.printCardData();
        }
       
        userStatusData.printUser();
    }

    /// <summary>
    /// Builds one image request for imgNameArray[index] under path, starts it with request2Server,
    /// and returns the started action. index must lie within the array.
    /// </summary>
    public static RequestImageAction delegateFunc3(int index , string path , string[] imgNameArray){
        RequestImageAction request = new RequestImageAction();
        request.setImagePath(path, imgNameArray[index]);
        request.request2Server();
        return request;
    }

    /// <summary>
    /// Generic list overload used with explicit type arguments. It logs the count, and logs each
    /// element's type only when element 0 is exactly a SerialData.
    /// </summary>
    public static void delegateFunc<T>(int result, List<T> genericList) {
        Debug.Log("delegateFunc: " + result + ", serialList: " + genericList.Count);
        if(genericList.Count > 0){
            if (genericList[0].GetType() == typeof(SerialData)) {
                foreach (var data in genericList) {
                    Debug.Log("genericList[0].GetType(): " + data.GetType());
                    data.ToString();
                }
            }
        }
    }
    /// <summary>
    /// Same shape as the three-argument AdvancedUserData overload without the user id. A null value
    /// is allowed and is skipped.
    /// </summary>
    public static void delegateFunc(int result , AdvancedUserData advancedUserData) {
        Debug.Log("delegateFunc: " + result);
        if (advancedUserData != null) {
            advancedUserData.printData();
        }
    }
    
    /// <summary>
    /// A null dictionary is allowed and is skipped.
    /// </summary>
    public static void delegateFunc(int result , Dictionary<string,string> userCardStatusList){
        Debug.Log("delegateFunc: " + result);
        if (userCardStatusList != null) {
           Debug.Log(userCardStatusList.ToString());
        }
    }
}
