/*
 * Loads the gacha list from /gacha/list and sends it to recieveGachaListData in one call. A
 * negative result sends empty lists and nulls. Otherwise it reads the free flag, gacha entries,
 * banners, user status, info text, advertised cards and the optional event info.
 */
using System.Collections;

public class GachaListAction : AbstractNetworkAction
{
	private	const	string	GACHAINFO	=	"GachaInfo";
	private	const	string	GACHAADSCARD		=		"AdsCard";

	private	const	string	GACHA_EVENT_INFO			=		"EventGachaInfo";
	private	const	string	GACHA_EVENT_CARD_LIST		=		"AdsEventCard";

	public void request2Server()
	{
		this.url	= HOST + "/gacha/list";
		this.openConnection();
	}
	
	protected override void doAction(string rawDecryptedData)
	{
		
		JSONObject decryptedJsonObject = decrypt2JSON(rawDecryptedData);
		
		int resultu = (int)decryptedJsonObject.GetField(RESULTDATA).n;
		if (resultu < 0)
		{
			NetworkRequestManager.GetInstance().recieveGachaListData(resultu, false, new ArrayList(), null, null, new ArrayList(), null, new ArrayList());
			return;
		}
		
		bool free = decryptedJsonObject.GetField("free").b;
		
		ArrayList tempGachaDataList		=	JsonManager.parseJson("Gacha", decryptedJsonObject);
		
		// Banners and advertised cards start as empty lists, so the receiver never gets null for
		// them. Each Banner element becomes one GachaBannerData, kept in order.
		ArrayList gachaBannerList = new ArrayList();
		if(decryptedJsonObject.HasField("Banner"))
		{
			ArrayList bannerList = decryptedJsonObject.GetField("Banner").list;
			for(int i  = 0; i  < bannerList.Count; i++)
			{
				GachaBannerData gachaBanner = new GachaBannerData();
				gachaBanner.json2Data((JSONObject) bannerList[i]);
				gachaBannerList.Add(gachaBanner);
			}
		}
		
		UserStatusData tempUserStatusData;
		tempUserStatusData			=	new	UserStatusData();
		// UserStatus is read without a presence check, unlike the optional fields below.
		tempUserStatusData.json2User(decryptedJsonObject.GetField("UserStatus"));
		
		string gachaInfo = string.Empty;
		if (decryptedJsonObject.HasField(GACHAINFO))
		{
			// The info text goes through convertJSONUnicode2UTF8WithoutEncoding, and stays empty
			// when its key is absent.
			gachaInfo = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(decryptedJsonObject.GetField(GACHAINFO).str);
		}
		
		ArrayList	adsUserCardDataList1			=	new ArrayList();
		
		if (decryptedJsonObject.HasField(GACHAADSCARD))
		{
			ArrayList list = decryptedJsonObject.GetField(GACHAADSCARD).list;
			for(int i = 0; i < list.Count; i++) {
				JSONObject json = (JSONObject) list[i];
				CardData	cardData			=	new CardData();
				cardData.json2CardDataWithId(json);
				// Cards that fail validateData are left out of the list.
				if (cardData.validateData())
					adsUserCardDataList1.Add(cardData);
				
			}
		}
		
		// イベントガチャ情報
		GachaEventData gachaEventData = null;
		// The event info stays null when its key is absent.
		if (decryptedJsonObject.HasField(GACHA_EVENT_INFO))
		{
			gachaEventData			=	new GachaEventData();
			gachaEventData.json2Gacha(decryptedJsonObject.GetField(GACHA_EVENT_INFO));
			
		}
		
		NetworkRequestManager.GetInstance().recieveGachaListData(resultu, free, tempGachaDataList, tempUserStatusData, gachaInfo, adsUserCardDataList1, gachaEventData, gachaBannerList);
	}
}
