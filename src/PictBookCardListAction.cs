/*
 * Requests the user's card collection list and turns the decrypted reply into a collect count, a
 * card list and a received-reward list for NetworkRequestManager.receivePictBookCardList.
 * request2Server only sets the URL and opens the connection; doAction parses the reply.
 */
using UnityEngine;
using System.Collections.Generic;

public class PictBookCardListAction : AbstractNetworkAction {
    private readonly string CARD_LIST = "cardCollection";
    private readonly string REWARD_LIST = "recievedReward";

    public PictBookCardListAction () {
    }

    public void request2Server () {
        url = HOST + "/cardcollect/usercardcollectlist";
        openConnection();
    }

    protected override void doAction (string rawDecryptedData) {
        JSONObject jsonResult = decrypt2JSON(rawDecryptedData);

        int resultData = (int)jsonResult.GetField(RESULTDATA).n;

        if (resultData < 0) {
            // On failure the receiver still gets a count of 0 and empty lists, not nulls, so it
            // can iterate without null checks.
            NetworkRequestManager.GetInstance().receivePictBookCardList(resultData, 0, new List<PictBookCardData>(),
                                                                     new List<PictBookRewardData>());
        }
        else {
            PictBookInfo bookInfo = new PictBookInfo();
            List<PictBookCardData> cardDataList = new List<PictBookCardData>();
            List<PictBookRewardData> rewardDataList = new List<PictBookRewardData>();

            // The collect count is read from the top-level reply object itself, not from a nested
            // field.
            bookInfo.json2PictBookInfo(jsonResult);

            // A missing cardCollection field leaves the card list empty rather than failing; each
            // array element becomes one PictBookCardData in the order received.
            if (jsonResult.HasField(CARD_LIST)) {
                JSONObject cardList = jsonResult.GetField(CARD_LIST);

                foreach (JSONObject cardJson in cardList.list) {
                    PictBookCardData cardData = new PictBookCardData();

                    cardData.json2PictBookCardData(cardJson);
                    cardDataList.Add(cardData);
                }
            }

            // The recievedReward field is handled the same way, so a reply without it gives an
            // empty reward list.
            if (jsonResult.HasField(REWARD_LIST)) {
                JSONObject rewardList = jsonResult.GetField(REWARD_LIST);

                foreach (JSONObject rewardJson in rewardList.list) {
                    PictBookRewardData rewardData = new PictBookRewardData();

                    rewardData.json2Data(rewardJson);
                    rewardDataList.Add(rewardData);
                }
            }

            NetworkRequestManager.GetInstance().receivePictBookCardList(resultData, bookInfo.collectCount,
                                                                              cardDataList, rewardDataList);
        }
    }
}
