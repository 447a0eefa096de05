/*
 * Fetches the login quiz reward list and the total number of correct answers, and passes both to
 * NetworkRequestManager.receiveLoginQuizReward.
 */
using System.Collections.Generic;

/// <summary>
/// ログインクイズ報酬取得
/// </summary>
public class LoginQuizRewardAction : AbstractNetworkAction
{
    /// <summary>
    /// These reply field names are readonly instance fields rather than constants and are used only
    /// inside doAction.
    /// </summary>
    private readonly string REWARD_LIST = "loginQuizRewards";
    private readonly string CORRECT_TOTAL = "correctAnswerTotal";

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public LoginQuizRewardAction() {
    }

    #region AbstractNetworkActionのメソッド
    /// <summary>
    /// サーバーに送る
    /// </summary>
    public void request2Server()
    {
        url = HOST + "/loginquiz/rewardlist";
        openConnection();
    }

    /// <summary>
    /// 戻りのJSONパース
    /// </summary>
    /// <param name="rawDecryptedData"></param>
    protected override void doAction(string rawDecryptedData)
    {
        JSONObject jsonObject = decrypt2JSON(rawDecryptedData);

        int result = (int)jsonObject.GetField(RESULTDATA).n;

        if (result < 0)
        {
            // Errors report a total of 0 and an empty list.
            NetworkRequestManager.GetInstance().receiveLoginQuizReward(result, 0,
                    new List<LoginQuizRewardData>());
            return;
        }

        // データを格納する。
        List<LoginQuizRewardData> dataList = new List<LoginQuizRewardData>();
        // loginQuizRewards is read without a presence check on success.
        JSONObject loginQuizRewards = jsonObject.GetField(REWARD_LIST);
        foreach (JSONObject json in loginQuizRewards.list) {
            LoginQuizRewardData data = new LoginQuizRewardData();
            data.json2Data(json);

            dataList.Add(data);
        }

        // The -1 default given to GetInt marks a missing total and is distinct from the 0 sent on
        // errors.
        int correctAnswerTotal = jsonObject.GetInt(CORRECT_TOTAL, -1);

        NetworkRequestManager.GetInstance().receiveLoginQuizReward(result, correctAnswerTotal, dataList);
    }
    #endregion
}
