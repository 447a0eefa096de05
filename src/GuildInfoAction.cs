/*
 * Fetches guild information for the area in areaId, sent as the "a" query parameter. It assembles
 * a NetworkRequestManager.GuildInfoData from several reply sections: guild master data, PvN data,
 * event info, event rewards, personal and total rewards, and the user status. The filled object
 * goes to NetworkRequestManager.recieveGuildInfo.
 */
using System.Collections;
using System.Collections.Generic;

public class GuildInfoAction : AbstractNetworkAction {
    public int areaId;

    public GuildInfoAction()
    {

    }
    public void request2Server () {
        url = HOST + "/guild/info?a=" + areaId;
        openConnection();
    }

    /// <summary>
    /// 戻りのJSONパース
    /// </summary>
    /// <param name="rawDecryptedData"></param>
    protected override void doAction(string rawDecryptedData) {
        JSONObject jsonObject = decrypt2JSON(rawDecryptedData);

        // The data object is created before the code check, so the error path still hands over a
        // non-null but unfilled GuildInfoData.
        NetworkRequestManager.GuildInfoData data = new NetworkRequestManager.GuildInfoData();

        // レスポンスコードの取得
        int resultData = (int)jsonObject.GetField(RESULTDATA).n;
        if (resultData < 0) {
            NetworkRequestManager.GetInstance().recieveGuildInfo(resultData, data);
            return;
        }

        // 初期メッセージの取得
        data.guildMasterData = new GuildMasterData();
        // GuildMasterData reads from the whole reply object rather than a nested field, while the
        // other sections read their own sub-objects.
        data.guildMasterData.json2Data(jsonObject);

        // PVNデータの取得
        data.pvnData = new PvnData();
        data.pvnData.json2Data(jsonObject.GetField("Pvn"));
        // イベントデータの取得
        data.pvnEvData = null;
        if(jsonObject.HasField("evInfo")) {
            data.pvnEvData = new PvnEvData();
            data.pvnEvData.json2Data(jsonObject.GetField("evInfo"));
        }
        // イベント報酬データの取得
        data.pvnEvPresent = null;
        if(jsonObject.HasField("pvnEveReward")) {
            data.pvnEvPresent = new PvnEventPresent();
            data.pvnEvPresent.json2Data(jsonObject.GetField("pvnEveReward"));
        }
        // パーソナル報酬データの取得
        data.pvnEvPersonal = new List<PvnEventPresentPersonalData>();
        // pvnEvPersonal is always a list, empty when the field is absent, whereas the event,
        // reward and total sections are null when absent.
        if (jsonObject.HasField("pvnEvntPsnlRwd") )
        {
            JSONObject jsonPersonal = jsonObject.GetField("pvnEvntPsnlRwd");
            foreach(JSONObject json in jsonPersonal.list) {
                PvnEventPresentPersonalData obj = new PvnEventPresentPersonalData();
                obj.json2Data(json);
                data.pvnEvPersonal.Add(obj);
            }
        }
        // トータルランク報酬データの取得
        data.pvnEvTotal = null;
        if (jsonObject.HasField("pvnEvntTotalRwd"))
        {
            data.pvnEvTotal = new PvnEventPresentTotalData();
            data.pvnEvTotal.json2Data(jsonObject.GetField("pvnEvntTotalRwd"));
        }

        // ユーザーステータスのパース
        ArrayList statusDataList = JsonManager.parseJson("UserStatus", jsonObject);
        // Only the first parsed UserStatus entry is kept.
        data.userStatusData = (UserStatusData)statusDataList[0];

        NetworkRequestManager.GetInstance().recieveGuildInfo(resultData, data);
    }
}
