/*
 * Fetches the purchasable item list and turns each "ItemShp" entry into a PurchaseItemData for
 * NetworkRequestManager.recieveListPurchaseItem.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class ListPurhcaseItemAction : AbstractNetworkAction {
    public ListPurhcaseItemAction()
    {
    }

    #region AbstractNetworkActionのメソッド

    /// <summary>
    /// サーバーに送る
    /// </summary>
    public void request2Server()
    {
        url = HOST + "/item/purchaseitemlist";
        openConnection();
    }

    /// <summary>
    /// 戻りのJSONパース
    /// </summary>
    /// <param name="rawDecryptedData"></param>
    protected override void doAction(string rawDecryptedData)
    {
        JSONObject jsonObject = decrypt2JSON(rawDecryptedData);

        //エラー時用に最初にJson解析を行う
        if (jsonObject == null)
        {
            // A null parse result and a missing result field are both reported as
            // RESULT_SERVERERROR with a null list, instead of throwing.
            NetworkRequestManager.GetInstance().recieveListPurchaseItem(RESULT_SERVERERROR, null);
            return;
        }
        if (!jsonObject.HasField(RESULTDATA))
        {
            NetworkRequestManager.GetInstance().recieveListPurchaseItem(RESULT_SERVERERROR, null);
            return;
        }
        // レスポンスコードの取得
        int resultData = (int)jsonObject.GetField(RESULTDATA).n;
        if (resultData < 0)
        {
            // Server-side errors also pass null, so the receiver gets a list only on success.
            NetworkRequestManager.GetInstance().recieveListPurchaseItem(resultData, null);
            return;
        }

        //パース
        ArrayList itemShpDatas = jsonObject.GetField("ItemShp").list;
        List<PurchaseItemData> purchaseItemDatas = new List<PurchaseItemData>();

        // Entries keep the order of the reply array.
        for (int i = 0; i < itemShpDatas.Count; ++i)
        {
            PurchaseItemData itemData = new PurchaseItemData();
            //リストの各データをパースする
            itemData.json2Data((JSONObject)itemShpDatas[i]);
            purchaseItemDatas.Add(itemData);
        }
        // A success reply with an empty array yields an empty, non-null list.
        NetworkRequestManager.GetInstance().recieveListPurchaseItem(resultData, purchaseItemDatas);
    }
    #endregion
}
