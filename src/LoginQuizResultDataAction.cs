/*
 * Reports an answer to the login quiz, sending correctness and quiz id as query values. It passes
 * the parsed LoginQuizResultData to NetworkRequestManager.recieveLoginQuizResultData.
 */
using UnityEngine;

/// <summary>
/// ログインクイズ解答
/// </summary>
public class LoginQuizResultDataAction : AbstractNetworkAction
{

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public LoginQuizResultDataAction()
    {
    }

    #region AbstractNetworkActionのメソッド
    /// <summary>
    /// サーバーに送る
    /// </summary>
    public void request2Server(LoginQuizData.ResultRequestParam requestParam) {
        url = HOST + string.Format("/loginquiz/result?correct={0}&quizid={1}",  requestParam.IsCorrect, requestParam.QuizId);
        openConnection();
    }

    /// <summary>
    /// 戻りのJSONパース
    /// </summary>
    /// <param name="rawDecryptedData"></param>
    protected override void doAction(string rawDecryptedData)
    {
        JSONObject jsonObject = decrypt2JSON(rawDecryptedData);

        LoginQuizResultData resultQuizData = null;

        // レスポンスコードの取得
        int result = 0;
        // A secondary code, if present, decides failure on its own; otherwise the primary code
        // does. Either failure sends a new empty LoginQuizResultData rather than null.
        if(jsonObject.HasField(SECONDARY_RESULTDATA)) {
            int secondaryResultData = (int)jsonObject.GetField(SECONDARY_RESULTDATA).n;

            if(secondaryResultData < 0) {
                NetworkRequestManager.GetInstance().recieveLoginQuizResultData(secondaryResultData, new LoginQuizResultData());
                return;
            }
        }else {
            result = (int)jsonObject.GetField(RESULTDATA).n;

            if(result < 0) {
                NetworkRequestManager.GetInstance().recieveLoginQuizResultData(result, new LoginQuizResultData());
                return;
            }
        }

        // The code is read again because the secondary branch leaves result at 0; on success the
        // result is always built from the whole reply object.
        result = (int)jsonObject.GetField(RESULTDATA).n;

        resultQuizData = new LoginQuizResultData(jsonObject);

        NetworkRequestManager.GetInstance().recieveLoginQuizResultData(result, resultQuizData);
    }
    #endregion
}
