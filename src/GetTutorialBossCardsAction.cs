/*
 * Requests the tutorial boss battle setup from the server and passes the parsed player cards and
 * enemy list to NetworkRequestManager.recieveTutorialBossEnemy. request2Server sets the url and
 * opens the connection, and doAction later receives the decrypted reply.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// チュートリアルボスデータ取得アクション
/// </summary>
public class GetTutorialBossCardsAction : AbstractNetworkAction
{
    /// <summary>
    /// コンストラクタ
    /// </summary>
    public GetTutorialBossCardsAction() {
    }
    
    #region AbstractNetworkActionのメソッド

    /// <summary>
    /// サーバーに送る
    /// </summary>
    public void request2Server()
    {
        url = HOST + "/tutorial/battle";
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
        // A negative result code stops parsing: the receiver gets an empty card list and a null
        // enemy object, so it has to check the code before using either.
        if(resultData < 0) {
            NetworkRequestManager.GetInstance().recieveTutorialBossEnemy(resultData, new ArrayList(), null); // エラー時
            return;
        }

        // カードデータのパース
        ArrayList userCardDatas = JsonManager.parseJson("UserCard", jsonObject);

        // 敵データのパース
        ArrayList enemyDataArray = JsonManager.parseJson("Enemies", jsonObject);
        BattleEnemyData battleEnemyData = new BattleEnemyData();
        battleEnemyData.enemyDataList = enemyDataArray;

        NetworkRequestManager.GetInstance().recieveTutorialBossEnemy(resultData, userCardDatas, battleEnemyData);
    }

    #endregion


}
