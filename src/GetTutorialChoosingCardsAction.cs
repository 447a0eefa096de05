using UnityEngine;
using System.Collections;

/// <summary>
/// Fetches the cards offered for choosing during the tutorial.
/// </summary>
public class GetTutorialChoosingCardsAction : AbstractNetworkAction {
    /// <summary>
    /// コンストラクタ
    /// </summary>
    public GetTutorialChoosingCardsAction()
    {
    }

    #region AbstractNetworkActionのメソッド

    /// <summary>
    /// サーバーに送る
    /// </summary>
    public void request2Server()
    {
        url = HOST + "/tutorial/cardinfo";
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

        // ユーザデータのパース
        ArrayList userCardDatas = new ArrayList();
        // Cards are parsed for zero and positive codes; negative codes hand on an empty
        // list, never null.
        if (resultData >= 0) {
            userCardDatas = JsonManager.parseJson("UserCard", jsonObject);
        }

        NetworkRequestManager.GetInstance().recieveTutorialChoosingCard(resultData, userCardDatas);
    }

    #endregion


}
