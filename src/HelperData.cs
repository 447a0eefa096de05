/// <summary>
/// Groups a helper's FriendData status, leader deck card and expiry time.
/// </summary>
public class HelperData
{
	public FriendData status;

	public UserDeckData leaderCard;

	public int expireTime;

	public HelperData()
	{
	}
}
