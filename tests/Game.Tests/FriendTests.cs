using System;
using Xunit;

// The Friend tab: the lists, the search and following kept by the server for the run, cheers, messages, the invite
// by mail and apps, the Facebook link and invite.
public class FriendTests : HostTest
{
	[Fact]
	public void FollowingFromTheSearchIsKeptAndUndoneFromTheProfile()
	{
		string[] screens = Screens(PlayFromTheWorldMap(
			"tap Friend", "wait 3", "tap Search", "wait 2", "tap ByLevel", "wait 3",
			"tap Follow#2", "wait 1", "screen", "tap OK", "wait 1",
			"tap Back", "wait 2", "screen", "tap Following", "wait 3", "screen",
			"tap BG#2", "wait 2", "screen", "tap Unfollow", "wait 1", "screen", "tap OK", "wait 1", "tap Close", "wait 1",
			"tap Back", "wait 2", "screen", "tap Following", "wait 3", "screen"));

		Assert.Contains("Text \"FRIEND_FOLLOW_SUCCESS Carol\"", screens[0]);
		Assert.Contains("FollowingNum \"2/50\"", screens[1]);
		Assert.Contains("Name \"Alice\"", screens[2]);
		Assert.Contains("Name \"Carol\"", screens[2]);
		Assert.Contains("Profile(Clone)", screens[3]);
		Assert.Contains("Unfollow [tap]", screens[3]);
		Assert.Contains("Text \"FRIEND_FOLLOW_DELETE_SUCCESS Carol\"", screens[4]);
		Assert.Contains("FollowingNum \"1/50\"", screens[5]);
		Assert.Contains("Name \"Alice\"", screens[6]);
		Assert.DoesNotContain("Carol", screens[6]);
	}

	// Ten a page; a banned player is refused before the server is asked; a page past the last is refused; the name
	// typed finds its players.
	[Fact]
	public void SearchPagesRefusesTheBannedAndFindsByName()
	{
		string[] screens = Screens(PlayFromTheWorldMap(
			"tap Friend", "wait 3", "tap Search", "wait 2", "tap ByLevel", "wait 3", "screen",
			"tap ArrowR", "wait 3", "screen", "tap Follow", "wait 1", "screen", "tap OK", "wait 1",
			"tap Page", "wait 1", "drag Drum OK", "wait 2", "tap OK", "wait 1", "screen", "tap OK", "tap Close", "wait 1",
			"tap ByName", "tap TextField/Name", "type bo", "tap TextField/Search", "wait 3", "screen"));

		Assert.Contains("Number \"1/2\"", screens[0]);
		Assert.Contains("Name \"Bob\"", screens[0]);
		Assert.Contains("Name \"Oscar\"", screens[0]);
		Assert.DoesNotContain("Mallory", screens[0]);
		Assert.Contains("Number \"2/2\"", screens[1]);
		Assert.Contains("Name \"Mallory\"", screens[1]);
		Assert.Contains("Text \"FRIEND_BAN\"", screens[2]);
		// the page chooser rolled past the last page refuses it
		Assert.Contains("Text \"PRESENT_PAGE_OVER\"", screens[3]);
		Assert.Contains("Name \"Bob\"", screens[4]);
		Assert.DoesNotContain("Oscar", screens[4]);
	}

	// A banned player's cheer is refused; one friend cheered from the row, the rest all at once; with none left the
	// cheer is refused.
	[Fact]
	public void CheersOneThenTheRestThenNone()
	{
		string[] screens = Screens(PlayFromTheWorldMap(
			"tap Friend", "wait 3", "tap Search", "wait 2", "tap ByLevel", "wait 3", "tap ArrowR", "wait 3",
			"tap BG", "wait 2", "tap Cheer", "wait 1", "screen", "tap OK", "wait 1", "tap Close", "wait 1",
			"tap ArrowL", "wait 3", "tap Follow#1", "wait 1", "tap OK", "wait 1",
			"tap Back", "wait 2", "tap Following", "wait 3", "tap Cheer#2", "wait 2", "screen",
			"tap CheerAll", "wait 1", "tap Yes", "wait 2", "screen", "tap OK", "wait 1",
			"tap CheerAll", "wait 1", "tap Yes", "wait 2", "screen"));

		Assert.Contains("Name \"Mallory\"", screens[0]);
		Assert.Contains("Text \"FRIEND_BAN\"", screens[0]);
		Assert.Contains("Name \"Bob\"", screens[1]);
		Assert.Contains("Cheered [tap]", screens[1]);
		Assert.Contains("Cheer [tap]", screens[1]);
		Assert.Contains("Text \"FRIEND_ALL_CHEER_SUCCESS 10\"", screens[2]);
		Assert.Contains("Text \"FRIEND_CHEER_ERROR\"", screens[3]);
	}

	// A friend's messages from the profile; the message menu checks the age first (the age view is not there yet).
	[Fact]
	public void MessagesGoToAFriendFromTheProfileAndTheMenuChecksTheAge()
	{
		string[] screens = Screens(PlayFromTheWorldMap(
			"tap Friend", "wait 3", "tap Following", "wait 3", "tap BG", "wait 2", "tap Message", "wait 3", "screen",
			"tap Text", "type Hello Alice", "tap Send", "wait 1", "tap Yes", "wait 2", "tap OK", "wait 2", "screen",
			"tap Back", "wait 2", "tap Back", "wait 2", "tap Message", "wait 2", "screen"));

		Assert.Contains("Message \"Welcome! Good luck with the quests.\"", screens[0]);
		Assert.Contains("FriendMyMessageList(Clone)", screens[1]);
		Assert.Contains("Message \"Hello Alice\"", screens[1]);
		Assert.Contains("Text \"SYS_AGE_SET_BEFORE\"", screens[2]);
	}

	[Fact]
	public void InviteGoesByMailAndTheAppsThePhoneHas()
	{
		Phone("{\"checkInstallPackage\": true}");
		string output = PlayFromTheWorldMap(
			"tap Friend", "wait 3", "tap Invite", "wait 1", "screen", "tap Mail", "tap WhatsApp", "tap Line", "tap Twitter");

		Assert.Contains("InviteCode \"INV1001\"", output);
		Assert.Contains("phone: jp.brarovik.enquizwiz.Native.showInvitationCodeView(INV1001)", output);
		Assert.Contains("phone: jp.brarovik.enquizwiz.Native.sendWhatsApp(SNS_MESSAGE_LONG INV1001 SNS_URL_ANDROID SNS_URL_IOS)", output);
		Assert.Contains("OpenURL: line://msg/text/SNS_MESSAGE_LONG%20INV1001", output);
		Assert.Contains("OpenURL: https://twitter.com/intent/tweet?text=SNS_MESSAGE+INV1001", output);
	}

	// Without an account on the phone the link is refused; with one, the friends not invited yet are invited once,
	// and the link is undone.
	[Fact]
	public void FacebookLinksInvitesOnceAndUnlinks()
	{
		string output = PlayFromTheWorldMap("tap Friend", "wait 3", "tap FbInvite", "wait 1", "tap Login", "wait 1", "screen");
		Assert.Contains("Text \"FB_LOGIN_NG\"", LastScreen(output));

		Phone("{\"getMe\": [{\"uid\": 100001, \"name\": \"Fay\"}], " +
			"\"getFriends\": [{\"uid\": 100002, \"name\": \"Gus\"}, {\"uid\": 100003, \"name\": \"Hal\"}]}");
		output = PlayFromTheWorldMap(
			"tap Friend", "wait 3", "tap FbInvite", "wait 1", "tap Login", "wait 1", "screen", "tap OK", "wait 1",
			"tap Invite", "wait 2", "screen", "tap OK", "wait 1", "tap Invite", "wait 2", "screen", "tap OK", "wait 1",
			"tap Logout", "wait 1", "screen");
		string[] screens = Screens(output);

		Assert.Contains("Text \"FB_LOGIN_OK\"", screens[0]);
		Assert.Matches(@"phone: jp\.brarovik\.enquizwiz\.FacebookNative\.inviteFriends\((100002,100003|100003,100002), SNS_MESSAGE INV1001", output);
		Assert.Contains("Text \"FB_INVITE_OK 2", screens[1]);
		Assert.Contains("Text \"FB_INVITE_NO_FRIEND\"", screens[2]);
		Assert.Contains("Text \"FB_LOGOUT_OK\"", screens[3]);
		Assert.Contains("Login [tap]", screens[3]);
	}

	// The share buttons of a card's detail (Prefabs/Friend/PostSns, as the result and the gacha's result show them too):
	// Twitter tells the server of the post, then opens it with the invite code; Facebook posts it through the phone.
	[Fact]
	public void ACardIsSharedOnTwitterAndFacebook()
	{
		Phone("{\"getMe\": [{\"uid\": 100001, \"name\": \"Fay\"}]}");
		string output = PlayFromTheWorldMap(
			"tap Card", "wait 3", "tap deck", "wait 3", "tap Card1", "wait 2", "tap Twitter", "wait 2", "tap FB", "wait 2", "screen");

		Assert.Contains("OpenURL: https://twitter.com/intent/tweet?text=POST_FEED_CARD+B+Flame+Knight%0Ainvite+code%3A+INV1001", output);
		Assert.Contains("phone: jp.brarovik.enquizwiz.FacebookNative.postFeed(POST_FEED_CARD B Flame Knight", output);
		Assert.Contains("Text \"FB_POST_FEED_OK\"", LastScreen(output));
	}

	// The server answers every follow with -1, the follow limit (data/followlimit): the follow is refused and the count
	// stays.
	public class FollowLimit : HostTest
	{
		public FollowLimit() : base("followlimit")
		{
		}

		[Fact]
		public void FollowPastTheLimitIsRefused()
		{
			string output = PlayFromTheWorldMap(
				"tap Friend", "wait 3", "tap Search", "wait 2", "tap ByLevel", "wait 3", "tap Follow", "wait 1", "screen",
				"tap OK", "wait 1", "tap Back", "wait 2", "screen");

			Assert.Contains("Text \"FRIEND_FOLLOW_ERROR_NUM\"", output);
			Assert.Contains("FollowingNum \"1/50\"", LastScreen(output));
		}
	}

	// A player whose age is set (data/ageset): the message menu lists the friends followed, and one message goes to all
	// of them.
	public class AgeSet : HostTest
	{
		public AgeSet() : base("ageset")
		{
		}

		[Fact]
		public void MessageGoesToAllTheFriendsFollowed()
		{
			string[] screens = Screens(PlayFromTheWorldMap(
				"tap Friend", "wait 3", "tap Message", "wait 3", "screen",
				"tap MessageAll", "tap TextField/Text", "type Hi all", "tap TextField/Send", "wait 1", "tap Yes", "wait 2", "screen",
				"tap OK", "wait 1", "tap BG", "wait 3", "screen"));

			Assert.Contains("FriendMessage(Clone)", screens[0]);
			Assert.Contains("Name \"Alice\"", screens[0]);
			Assert.Contains("Text \"FRIEND_MESSAGE_SUCCESS\"", screens[1]);
			Assert.Contains("Message \"Hi all\"", screens[2]);
			Assert.Contains("Message \"Welcome! Good luck with the quests.\"", screens[2]);
		}
	}

	// The server fails the list of a friend's messages (data/messagesrefused): the error is shown, and the message menu
	// goes on.
	public class MessagesRefused : HostTest
	{
		public MessagesRefused() : base("messagesrefused")
		{
		}

		[Fact]
		public void AFailedMessageListLeavesTheMessageMenuUsable()
		{
			string[] screens = Screens(PlayFromTheWorldMap(
				"tap Friend", "wait 3", "tap Message", "wait 3", "tap BG", "wait 3", "screen", "tap OK", "wait 1",
				"tap MessageAll", "wait 1", "screen"));

			Assert.Contains("Header \"NETWORK_ERROR_H\"", screens[0]);
			Assert.Contains("FriendMessage(Clone)", screens[1]);
			Assert.Contains("Send [tap]", screens[1]);
		}
	}

	// The server fails the search by name (data/namesearchrefused): the menus go on.
	public class NameSearchRefused : HostTest
	{
		public NameSearchRefused() : base("namesearchrefused")
		{
		}

		[Fact]
		public void AFailedSearchByNameLeavesTheMenusUsable()
		{
			string output = PlayFromTheWorldMap(
				"tap Friend", "wait 3", "tap Search", "wait 2", "tap ByName", "tap TextField/Name", "type bo", "tap TextField/Search",
				"wait 3", "tap Menu", "wait 1", "screen");

			Assert.DoesNotContain("Mask", LastScreen(output));
			Assert.Contains("Option [tap]", LastScreen(output));
		}
	}
}
