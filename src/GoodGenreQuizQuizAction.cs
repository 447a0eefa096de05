/*
 * Builds a quiz-log payload for a quest, sends it, and passes the returned quiz list to
 * NetworkRequestManager.recieveGoodGenreQuiz. preparePostData turns each QuizLogData into a JSON
 * object through createQuizLogDataJson, wraps them with the quest id and an optional step id, and
 * stores the encrypted text in encryptedPostData. request2Server only sets the url and opens the
 * connection. doAction parses the reply.
 */
using System.Collections;

public class GoodGenreQuizQuizAction : AbstractNetworkAction
{
    /// <summary>
    /// [クイズ結果(JSONオブジェクト)]のパラメーター名(リクエスト)
    /// </summary>
    public const string POSTDATA_QUIZRESULT = "QuizResult";
    /// <summary>
    /// [クイズID]のパラメーター名(リクエスト)
    /// </summary>
    public const string POSTDATA_QUIZID = "z";
    /// <summary>
    /// [クイズタイプ]のパラメーター名(リクエスト)
    /// </summary>
    public const string POSTDATA_QUIZTYPE = "zy";
    /// <summary>
    /// [クイズのジャンル]のパラメーター名(リクエスト)
    /// </summary>
    public const string POSTDATA_GENRE = "gn";

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public GoodGenreQuizQuizAction()
    {
        
    }

    /// <summary>
    /// サーバーに送る
    /// </summary>
    public virtual void request2Server() {
        url = HOST + "/battlelog/additionalgoodgenrequiz";
        openConnection();
    }

    public virtual void preparePostData(int questId, ArrayList quizLogDataList) {

        JSONObject quizResult = new JSONObject(JSONObject.Type.ARRAY);
        // Each entry is cast to QuizLogData, so a list holding any other type throws
        // InvalidCastException here.
        for(int i=0; i<quizLogDataList.Count; i++) {
            JSONObject json = createQuizLogDataJson((QuizLogData)quizLogDataList[i]);
            quizResult.Add(json);
        }

        JSONObject logSendJson = new JSONObject(JSONObject.Type.OBJECT);
        logSendJson.AddField("q", questId);
        // With an empty log the QuizResult field is left out entirely rather than sent as an empty
        // array, while the quest id under "q" is always present.
        if (quizLogDataList.Count > 0)
        {
            logSendJson.AddField(POSTDATA_QUIZRESULT, quizResult);
        }

        //stepidの追加
        setStepId(logSendJson);

        // The sKy field is reloaded from PlayerPrefs at NETWORKHASH, falling back to DEFAULTNHASH,
        // right before EncryptRJ256 uses it with sIV on the printed JSON.
        sKy = UnityEngine.PlayerPrefs.GetString(NETWORKHASH, DEFAULTNHASH);
        this.encryptedPostData = SimpleHash.EncryptRJ256(sKy, sIV, logSendJson.print());
    }

    /// <summary>
    /// Quiz Result Json作成
    /// </summary>
    /// <param name="quizLogData">Quiz log data.</param>
    protected JSONObject createQuizLogDataJson(QuizLogData quizLogData)
    {
        JSONObject quizResult = new JSONObject(JSONObject.Type.OBJECT);
        quizResult.AddField("i", quizLogData.userId);
        quizResult.AddField(POSTDATA_QUIZID, quizLogData.quizId);
        quizResult.AddField(POSTDATA_QUIZTYPE, quizLogData.quizType);
        quizResult.AddField(POSTDATA_GENRE, quizLogData.genre);
        quizResult.AddField("r", quizLogData.result);
        return quizResult;
    }

    #region AbstractNetworkActionのメソッド

    /// <summary>
    /// 戻りのJSONパース
    /// </summary>
    /// <param name="rawDecryptedData"></param>
    protected override void doAction(string rawDecryptedData)
    {
        JSONObject jsonObject = decrypt2JSON(rawDecryptedData);

        // レスポンスコードの取得
        int resultData = (int)jsonObject.GetField(RESULTDATA).n;

        // On a negative code the receiver gets an empty list, never null; otherwise it gets
        // whatever JsonManager.parseJson returns for "Quiz".
        if (resultData < 0)
        {
            NetworkRequestManager.GetInstance().recieveGoodGenreQuiz(resultData, new ArrayList());
        }
        else
        {
            ArrayList quizs = JsonManager.parseJson("Quiz", jsonObject);
            NetworkRequestManager.GetInstance().recieveGoodGenreQuiz(resultData, quizs);
        }
    }

    #endregion

    /// <summary>
    /// Reads the static QuestStepAction.stepId, so the value added is whatever step is current when
    /// preparePostData runs.
    /// </summary>
    protected void setStepId(JSONObject logSendJson)
    {
        //0以下ならば出力しない
        if (QuestStepAction.stepId > 0)
        {
            logSendJson.AddField("stid", QuestStepAction.stepId);
        }
    }


}
