/*
 * Sends a card evolution request to /card/evolution. On success it passes the money total, the
 * first CardEvolve entry as the evolved card, and the UserCard list to recieveCardEvolve. Failures
 * follow the same two routes as composition: known secondary codes are handled in errorHandling,
 * and other negative main results go to cardEvolveErrorDelegate. Both routes set
 * requestCardEvolveStatus to 2, and the delegate is cleared after use.
 */
using System.Collections;

public class CardEvolveAction : AbstractNetworkAction
{
	// メインカード存在なし
	public const int RESULT2_ERROR_EVO_NOT_EXIST_USERCARDID 		= -1;
	// 素材カードがデッキ登録されている
	public const int RESULT2_ERROR_EVO_DECK_CONTAINED 				= -2;
	// オーナー異常
	public const int RESULT2_ERROR_EVO_OWNER_DIFFERENT 				= -3;
	// 手数料足りない
	public const int RESULT2_ERROR_EVO_LACK_MONEY 					= -4;
	// ベースカードのLvがMAX未満
	public const int RESULT2_ERROR_EVO_BASECARD_LV_NOT_MAX 			= -5;
	// 素材カードが足りない
	public const int RESULT2_ERROR_EVO_SOZAICARD_NOT_ENOUGH 		= -6;

	// エラー返却にてUIを再有効化できるように
	public NetworkRequestManager.CardEvolveErrorDelegate cardEvolveErrorDelegate;

	public	CardEvolveAction() {}
	
	public	void	request2Server()
	{
		url = HOST+"/card/evolution";
		openConnection();
	}
	
	protected override	void	doAction( string rawDecryptedData)
	{
		JSONObject obj = decrypt2JSON(rawDecryptedData);

		bool isError = errorHandling(obj);
		if(isError != true)
		{
			int result = (int)obj.GetField(RESULTDATA).n;
			if(result < 0)
			{
				// The same status value is used when errorHandling reports an error.
				NetworkRequestManager.requestCardEvolveStatus = 2;
				
				// デリゲートの呼び出し元へ通知（ボタン制御のON
				if (cardEvolveErrorDelegate != null) {
					cardEvolveErrorDelegate(result);
					cardEvolveErrorDelegate = null;
				}
				return;
			}

			int money = (int)obj.GetField("money").n;

			ArrayList composedCardDatas = obj.GetField("CardEvolve").list;
			// Only the first CardEvolve entry is read; an empty list throws.
			JSONObject composedCardData = (JSONObject)composedCardDatas[0];
			ComposedCardData evolvedCard = new ComposedCardData();
			evolvedCard.json2UserDeck(composedCardData);
			
			ArrayList materialCards = JsonManager.parseJson("UserCard", obj);
			
			NetworkRequestManager.GetInstance().recieveCardEvolve(money, evolvedCard, materialCards);
		}
		else
		{
			NetworkRequestManager.requestCardEvolveStatus = 2;
		}
	}

	/// <summary>
	/// Matches only secondary codes -1 through -4. Codes -5 and -6 fall to default and return
	/// false, so for them the outcome depends on the main result in doAction.
	/// </summary>
	protected bool errorHandling(JSONObject jsonObject)
	{
		if(jsonObject.HasField(SECONDARY_RESULTDATA))
		{
			int errorCode = (int)jsonObject.GetField(SECONDARY_RESULTDATA).n;
			switch(errorCode)
			{
				case RESULT2_ERROR_EVO_NOT_EXIST_USERCARDID:
					if (cardEvolveErrorDelegate != null) {
						cardEvolveErrorDelegate(RESULT2_ERROR_EVO_NOT_EXIST_USERCARDID);
						cardEvolveErrorDelegate = null;
					}
					return true;
				case RESULT2_ERROR_EVO_DECK_CONTAINED:
					if (cardEvolveErrorDelegate != null) {
						cardEvolveErrorDelegate(RESULT2_ERROR_EVO_DECK_CONTAINED);
						cardEvolveErrorDelegate = null;
					}
					return true;
				case RESULT2_ERROR_EVO_OWNER_DIFFERENT:
					if (cardEvolveErrorDelegate != null) {
						cardEvolveErrorDelegate(RESULT2_ERROR_EVO_OWNER_DIFFERENT);
						cardEvolveErrorDelegate = null;
					}
					return true;
				case RESULT2_ERROR_EVO_LACK_MONEY:
					if (cardEvolveErrorDelegate != null) {
						cardEvolveErrorDelegate(RESULT2_ERROR_EVO_LACK_MONEY);
						cardEvolveErrorDelegate = null;
					}
					return true;
				default:
					break;
			}
		}
		return false;
	}
}
