/// <summary>
/// Holds three strings describing where a user came from; nothing here fills them, and validateData
/// accepts any values.
/// </summary>
public class UserFromAttributeData : AbstractData
{
	public string fromCode;			// コード
	public string fromParam;			// 祭り名など
	public string fromAffiliate;		// アフィリエイトURL

	public UserFromAttributeData() : base()
	{
	}

	public void printData()
	{
		Debug.Log("fromCode: " + fromCode + ", fromParam: " + fromParam + ", fromAffiliate: " + fromAffiliate);
	}
	
	public override bool validateData()
	{
		return true;
	}
}
