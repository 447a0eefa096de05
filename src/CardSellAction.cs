/*
 * Sends a card sale to /card/sell and passes the sale amount and new money total from the first
 * CardSell entry to recieveCardSell. As with the other card actions, three known secondary codes
 * go through cardSellErrorDelegate in errorHandling, and other negative main results also reach
 * the delegate. requestCardSellStatus is set to 2 in both cases.
 */
using System.Collections;

public class CardSellAction : AbstractNetworkAction
{
	// メインカード存在なし
	public const int RESULT2_ERROR_SELL_NOT_EXIST_USERCARDID 		= -1;
	// 素材カードがデッキ登録されている
	public const int RESULT2_ERROR_SELL_DECK_CONTAINED 				= -2;
	// オーナー異常
	public const int RESULT2_ERROR_SELL_OWNER_DIFFERENT 			= -3;
	
	// エラー返却にてUIを再有効化できるように
	public NetworkRequestManager.CardSellErrorDelegate cardSellErrorDelegate;

	public	CardSellAction() {}
	
	public	void	request2Server()
	{
		url = HOST+"/card/sell";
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
				// The same status value is set on the errorHandling route below.
				NetworkRequestManager.requestCardSellStatus = 2;
				
				// デリゲートの呼び出し元へ通知（ボタン制御のON
				if (cardSellErrorDelegate != null) {
					cardSellErrorDelegate(result);
					cardSellErrorDelegate = null;
				}
				return;
			}

			ArrayList sellCardDatas = obj.GetField("CardSell").list;
			// Only the first CardSell entry is read; sales and money both come from it, not from
			// the top level.
			JSONObject sellCardData = (JSONObject)sellCardDatas[0];
			int sales = (int)sellCardData.GetField("sales").n;
			int money = (int)sellCardData.GetField("money").n;
			
			ArrayList materialCards = JsonManager.parseJson("UserCard", obj);
			
			NetworkRequestManager.GetInstance().recieveCardSell(sales, money);
		}
		else
		{
			NetworkRequestManager.requestCardSellStatus = 2;
		}
	}

	/// <summary>
	/// Returns true only for secondary codes -1, -2 and -3, after notifying and clearing the
	/// delegate; any other value returns false.
	/// </summary>
	protected bool errorHandling(JSONObject jsonObject)
	{
		if(jsonObject.HasField(SECONDARY_RESULTDATA))
		{
			int errorCode = (int)jsonObject.GetField(SECONDARY_RESULTDATA).n;
			switch(errorCode)
			{
				case RESULT2_ERROR_SELL_NOT_EXIST_USERCARDID:
					if (cardSellErrorDelegate != null) {
						cardSellErrorDelegate(RESULT2_ERROR_SELL_NOT_EXIST_USERCARDID);
						cardSellErrorDelegate = null;
					}
					return true;
				case RESULT2_ERROR_SELL_DECK_CONTAINED:
					if (cardSellErrorDelegate != null) {
						cardSellErrorDelegate(RESULT2_ERROR_SELL_DECK_CONTAINED);
						cardSellErrorDelegate = null;
					}
					return true;
				case RESULT2_ERROR_SELL_OWNER_DIFFERENT:
					if (cardSellErrorDelegate != null) {
						cardSellErrorDelegate(RESULT2_ERROR_SELL_OWNER_DIFFERENT);
						cardSellErrorDelegate = null;
					}
					return true;
				default:
					break;
			}
		}
		return false;
	}
}
