/// <summary>
/// Reads a retry flag and a gacha id from a response's numeric fields and logs both; validateData
/// accepts any result.
/// </summary>
public class RetryGachaData : AbstractData
{
	// レスポンスのリトライフラグのKEY
	private const string RETRY_FLAG = "retryFlg";

	// レスポンスの再抽選ガチャIDのKEY
	private const string RETRY_GACHA_ID = "gachaId";

	// リトライフラグ
	public int isRetry = 0;

	// ガチャID
	public int gachaId = 0;

	public RetryGachaData() : base()
	{
	}

	public override void json2Data(JSONObject jsonObject)
	{
		// The stored number is cast to int, which drops any fraction, so 1.9 becomes 1.
		isRetry = (int)jsonObject.GetField(RETRY_FLAG).n;
		gachaId = (int)jsonObject.GetField(RETRY_GACHA_ID).n;

		UnityEngine.Debug.Log("retryFlg: " + isRetry.ToString() + ", gachaId: " + gachaId.ToString());
	}

	public override bool validateData()
	{
		return true;
	}
}
