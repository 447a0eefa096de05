/// <summary>
/// Parses one reward-ad entry: its id, clear count, banner and store strings, and an optional set
/// of dialog images kept in the nested AdDialogData. The dialog object is created only when all
/// three dialog image fields are present. Otherwise subData keeps its previous value, which is null
/// on a new instance.
/// </summary>
public class RewardAdData : AbstractData
{
	public int ID;

	public int clearNum;

	public string bannerImgStr = "";

	public string marketStr = "";

	public bool isSendGA = false;

	public RewardAdData() :
		base()
	{

	}
	public virtual void parseJson(JSONObject jsonObject)
	{
		ID = getJsonIntField(jsonObject, "collaboId");
		clearNum = getJsonIntField(jsonObject, "clearCount");
		bannerImgStr = convertJSONUnicode2UTF8(getJsonStrField(jsonObject, "bannerImg"));
		marketStr = convertJSONUnicode2UTF8(getJsonStrField(jsonObject, "storeUrl"));

		// ダイアログデータパース
		if (jsonObject.HasField("popupImg") &&
			jsonObject.HasField("buttonImg") &&
			jsonObject.HasField("closeImg"))
		{
			this.subData = new AdDialogData();
			this.subData.dialogImgStr = convertJSONUnicode2UTF8(getJsonStrField(jsonObject, "popupImg"));
			this.subData.buttonImgStr = convertJSONUnicode2UTF8(getJsonStrField(jsonObject, "buttonImg"));
			this.subData.closeImgStr = convertJSONUnicode2UTF8(getJsonStrField(jsonObject, "closeImg"));
		}
	}

	public override bool validateData()
	{
		return true;
	}

	public AdDialogData subData;
	public class AdDialogData
	{
		public string dialogImgStr = "";
		public string buttonImgStr = "";
		public string closeImgStr = "";

		public AdDialogData ()
		{

		}
	}

	public virtual void printReward()
	{
		// Logs an empty line; the method is virtual, so a subclass can replace it.
		Debug.Log("");
	}
}
