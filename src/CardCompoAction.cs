/*
 * Sends a card composition request to /card/compo and unpacks the reply: the new money total, the
 * composed card, the UserCard list, level-up info and any awakening levels. These go to
 * NetworkRequestManager.recieveCardCompo. Errors take two routes. errorHandling catches the four
 * listed secondary codes and reports them through cardCompoErrorDelegate. Any other negative main
 * result also goes to the delegate. Both routes set requestCardCompoStatus to 2, and the delegate
 * is cleared after each call.
 */
using System.Collections;

public class CardCompoAction : AbstractNetworkAction
{
	// メインカード存在なし
	public const int RESULT2_ERROR_COMPO_NOT_EXIST_USERCARDID 		= -1;
	// 素材カードがデッキ登録されている
	public const int RESULT2_ERROR_COMPO_DECK_CONTAINED 			= -2;
	// オーナー異常
	public const int RESULT2_ERROR_COMPO_OWNER_DIFFERENT 			= -3;
	// 手数料足りない
	public const int RESULT2_ERROR_COMPO_LACK_MONEY 				= -4;

	// エラー返却にてUIを再有効化できるように
	public NetworkRequestManager.CardCompoErrorDelegate cardCompoErrorDelegate;

	public	CardCompoAction() {}
	
	public	void	request2Server()
	{
		url = HOST+"/card/compo";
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
				// The same status value is set on the secondary-error route in the else branch
				// below.
				NetworkRequestManager.requestCardCompoStatus = 2;

				// デリゲートの呼び出し元へ通知（ボタン制御のON
				if (cardCompoErrorDelegate != null) {
					cardCompoErrorDelegate(result);
					cardCompoErrorDelegate = null;
				}
				return;
			}

			int money = (int)obj.GetField("money").n;

			ArrayList compoDatas = obj.GetField("CardCompo").list;
			// Only the first CardCompo entry is used; an empty list throws here.
			JSONObject compoData = (JSONObject)compoDatas[0];
			ComposedCardData composedCardData = new ComposedCardData();
			composedCardData.json2UserDeck(compoData);
			
			ArrayList materialCards = JsonManager.parseJson("UserCard", obj);
			
			// Stays empty when the reply has no LvUp field.
			ArrayList levelUpInfoDataList = new ArrayList();
			if(obj.HasField("LvUp"))
			{
				ArrayList _list = obj.GetField("LvUp").list;
				for(int i = 0; i < _list.Count; i++)
				{
					LevelUpInfoData data = new LevelUpInfoData();
					data.json2Data((JSONObject)_list[i]);
					levelUpInfoDataList.Add(data);
				}
			}
			
			// 覚醒したかどうか
			bool isAwakened = false;
			int awakenLvOld = -1;
			int awakenLvNew = -1;
			// Awakening counts only when Awake has both lvOld and lvNew; otherwise isAwakened
			// stays false and both levels stay -1.
			if (obj.HasField("Awake"))
			{
				JSONObject jsonAwake = obj.GetField("Awake");
				if (jsonAwake.HasField("lvOld") && jsonAwake.HasField("lvNew"))
				{
					isAwakened = true;
					awakenLvOld = jsonAwake.GetInt("lvOld", 0);
					awakenLvNew = jsonAwake.GetInt("lvNew", 0);
				}
			}

			NetworkRequestManager.GetInstance().recieveCardCompo(money, composedCardData, materialCards, levelUpInfoDataList, isAwakened, awakenLvOld, awakenLvNew);
		}
		else
		{
			NetworkRequestManager.requestCardCompoStatus = 2;
		}
	}

	/// <summary>
	/// Returns true only for secondary codes -1 through -4, after notifying the delegate. Any other
	/// secondary value, or no secondary field, returns false, and doAction then checks the main
	/// result.
	/// </summary>
	protected bool errorHandling(JSONObject jsonObject)
	{
		if(jsonObject.HasField(SECONDARY_RESULTDATA))
		{
			int errorCode = (int)jsonObject.GetField(SECONDARY_RESULTDATA).n;
			switch(errorCode)
			{
				case RESULT2_ERROR_COMPO_NOT_EXIST_USERCARDID:
					if (cardCompoErrorDelegate != null) {
						cardCompoErrorDelegate(RESULT2_ERROR_COMPO_NOT_EXIST_USERCARDID);
						cardCompoErrorDelegate = null;
					}
					return true;
				case RESULT2_ERROR_COMPO_DECK_CONTAINED:
					if (cardCompoErrorDelegate != null) {
						cardCompoErrorDelegate(RESULT2_ERROR_COMPO_DECK_CONTAINED);
						cardCompoErrorDelegate = null;
					}
					return true;
				case RESULT2_ERROR_COMPO_OWNER_DIFFERENT:
					if (cardCompoErrorDelegate != null) {
						cardCompoErrorDelegate(RESULT2_ERROR_COMPO_OWNER_DIFFERENT);
						cardCompoErrorDelegate = null;
					}
					return true;
				case RESULT2_ERROR_COMPO_LACK_MONEY:
					if (cardCompoErrorDelegate != null) {
						cardCompoErrorDelegate(RESULT2_ERROR_COMPO_LACK_MONEY);
						cardCompoErrorDelegate = null;
					}
					return true;
				default:
					break;
			}
		}
		return false;
	}
}
