/*
 * Fetches the login quiz and passes a LoginQuizData to NetworkRequestManager.recieveLoginQuizData
 * on every path.
 */
using UnityEngine;

public class LoginQuizDataAction : AbstractNetworkAction
{
    /// <summary>
    /// コンストラクタ
    /// </summary>
    public LoginQuizDataAction() {
    }

    #region AbstractNetworkActionのメソッド
    /// <summary>
    /// サーバーに送る
    /// </summary>
    public void request2Server ()
    {
        url = HOST + "/loginquiz/get";
        openConnection();
    }

    /// <summary>
    /// 戻りのJSONパース
    /// </summary>
    /// <param name="rawDecryptedData"></param>
    protected override void doAction(string rawDecryptedData)
    {
        JSONObject jsonObject = decrypt2JSON(rawDecryptedData);

        LoginQuizData resultData = new LoginQuizData();
        // レスポンスコードの取得
        int result = 0;
        // When a secondary code exists it alone decides failure, and the primary code is not
        // checked for sign; otherwise a negative primary code fails. Failures send a
        // default-constructed LoginQuizData, never null.
        if(jsonObject.HasField(SECONDARY_RESULTDATA)) {
            int secondaryResultData = (int)jsonObject.GetField(SECONDARY_RESULTDATA).n;

            if(secondaryResultData < 0) {
                NetworkRequestManager.GetInstance().recieveLoginQuizData(secondaryResultData, resultData);
                return;
            }
        }else {
            result = (int)jsonObject.GetField(RESULTDATA).n;

            if(result < 0) {
                NetworkRequestManager.GetInstance().recieveLoginQuizData(result, resultData);
                return;
            }
        }

        // The primary code is read again here because the secondary branch left result at 0.
        result = (int)jsonObject.GetField(RESULTDATA).n;

        // Without a loginQuiz field the default object is sent with the success code.
        if(jsonObject.HasField("loginQuiz")) {
            resultData = new LoginQuizData(jsonObject.GetField("loginQuiz"));
        }

        NetworkRequestManager.GetInstance().recieveLoginQuizData(result, resultData);
    }
    #endregion
}
