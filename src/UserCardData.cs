// あるユーザのデッキ別の個別カード情報が入るクラス
public class UserCardData : UserDeckData
{
	public UserCardData() : base()
	{
	}

	/// <summary>
	/// Hands everything to json2UserDeck, including its key switching and the stored last JSON.
	/// </summary>
	public void json2UserCard(JSONObject jsonObject)
	{
		json2UserDeck(jsonObject);
	}
}
