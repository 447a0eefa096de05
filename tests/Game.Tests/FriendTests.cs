using System;
using System.IO;
using UnityEngine;
using Xunit;

// The Friend tab: the lists, the search and following kept by the server for the run, cheers, messages, the invite
// by mail and apps, the Facebook link and invite.
public class FriendTests : HostTest
{
	// The screens that the "screen" commands printed, in order.
	internal static string[] Screens(string output)
	{
		string[] parts = output.Split(new[] { "> screen" }, StringSplitOptions.None);
		string[] screens = new string[parts.Length - 1];
		Array.Copy(parts, 1, screens, 0, screens.Length);
		return screens;
	}

	// Writes the phone's answer file.
	void Phone(string json)
	{
		Directory.CreateDirectory(DataFolder);
		File.WriteAllText(Path.Combine(DataFolder, "Phone.json"), json);
	}

	[Fact]
	public void FollowingFromTheSearchIsKeptAndUndoneFromTheProfile()
	{
		string[] screens = Screens(PlayFromTheWorldMap(
			"tap Friend", "wait 3", "tap Search", "wait 2", "tap ByLevel", "wait 3",
			"tap Follow", "wait 1", "screen", "tap OK", "wait 1",
			"tap Back", "wait 2", "screen", "tap Following", "wait 3", "screen",
			"tap BG", "wait 2", "screen", "tap Unfollow", "wait 1", "screen", "tap OK", "wait 1", "tap Close", "wait 1",
			"tap Back", "wait 2", "screen", "tap Following", "wait 3", "screen"));

		Assert.Contains("Text \"FRIEND_FOLLOW_SUCCESS Oscar\"", screens[0]);
		Assert.Contains("FollowingNum \"2/50\"", screens[1]);
		Assert.Contains("Name \"Alice\"", screens[2]);
		Assert.Contains("Name \"Oscar\"", screens[2]);
		Assert.Contains("Profile(Clone)", screens[3]);
		Assert.Contains("Unfollow [tap]", screens[3]);
		Assert.Contains("Text \"FRIEND_FOLLOW_DELETE_SUCCESS Oscar\"", screens[4]);
		Assert.Contains("FollowingNum \"1/50\"", screens[5]);
		Assert.Contains("Name \"Alice\"", screens[6]);
		Assert.DoesNotContain("Oscar", screens[6]);
	}

	// Ten a page; a banned player is refused before the server is asked; the name typed finds its players.
	[Fact]
	public void SearchPagesRefusesTheBannedAndFindsByName()
	{
		string[] screens = Screens(PlayFromTheWorldMap(
			"tap Friend", "wait 3", "tap Search", "wait 2", "tap ByLevel", "wait 3", "screen",
			"tap ArrowR", "wait 3", "screen", "tap Follow", "wait 1", "screen", "tap OK", "wait 1",
			"tap ByName", "tap TextField/Name", "type bo", "tap TextField/Search", "wait 3", "screen"));

		Assert.Contains("Number \"1/2\"", screens[0]);
		Assert.Contains("Name \"Bob\"", screens[0]);
		Assert.Contains("Name \"Oscar\"", screens[0]);
		Assert.DoesNotContain("Mallory", screens[0]);
		Assert.Contains("Number \"2/2\"", screens[1]);
		Assert.Contains("Name \"Mallory\"", screens[1]);
		Assert.Contains("Text \"FRIEND_BAN\"", screens[2]);
		Assert.Contains("Name \"Bob\"", screens[3]);
		Assert.DoesNotContain("Oscar", screens[3]);
	}

	// One friend cheered from the row, the rest all at once; with none left the cheer is refused, and a banned
	// player's cheer too.
	[Fact]
	public void CheersOneThenTheRestThenNone()
	{
		string[] screens = Screens(PlayFromTheWorldMap(
			"tap Friend", "wait 3", "tap Search", "wait 2", "tap ByLevel", "wait 3", "tap Follow", "wait 1", "tap OK", "wait 1",
			"tap Back", "wait 2", "tap Following", "wait 3", "tap Cheer", "wait 2", "screen",
			"tap CheerAll", "wait 1", "tap Yes", "wait 2", "screen", "tap OK", "wait 1",
			"tap CheerAll", "wait 1", "tap Yes", "wait 2", "screen", "tap OK", "wait 1",
			"tap Back", "wait 2", "tap Search", "wait 2", "tap ByLevel", "wait 3", "tap ArrowR", "wait 3",
			"tap BG", "wait 2", "tap Cheer", "wait 1", "screen"));

		Assert.Contains("Cheered [tap]", screens[0]);
		Assert.Contains("Cheer [tap]", screens[0]);
		Assert.Contains("Text \"FRIEND_ALL_CHEER_SUCCESS 10\"", screens[1]);
		Assert.Contains("Text \"FRIEND_CHEER_ERROR\"", screens[2]);
		Assert.Contains("Name \"Mallory\"", screens[3]);
		Assert.Contains("Text \"FRIEND_BAN\"", screens[3]);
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

	// The server answers every follow with -1, the follow limit: the follow is refused and the count stays.
	public class FollowLimit : HostTest
	{
		public FollowLimit() : base("errors.json", "{\"/friend/setfollow\": -1}")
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

	// A player whose age is set: the message menu lists the friends followed, and one message goes to all of them.
	public class AgeSet : HostTest
	{
		public AgeSet() : base("player.json", File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data/player.json"))
			.Replace("\"birthday\": null", "\"birthday\": {\"date\": \"1990-01-01 00:00:00\"}"))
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

	// The share button as the result, the gacha's result and a card's detail show it (Prefabs/Friend/PostSns): Twitter
	// tells the server of the post, then opens the post's URL with the player's invite code.
	[Collection("Engine")]
	public class Share : HostTest
	{
		class Runner : MonoBehaviour { }

		[Fact]
		public void TwitterTellsTheServerThenOpensThePost()
		{
			TextWriter console = Console.Out;
			StringWriter output = new StringWriter();
			string oldHost = AbstractNetworkAction.HOST, oldData = EngineHost.DataPath;
			GameObject scene = new GameObject("Scene");
			try
			{
				Console.SetOut(output);
				EngineHost.DataPath = DataFolder;
				AbstractNetworkAction.HOST = ServerUrl;
				NetworkRequestManager.GetInstance();
				NetworkRequestManager.gameObject = scene.AddComponent<Runner>();
				scene.AddComponent<PlayersStatus>().InviteCode = "INV1001";
				GameObject start = (GameObject)Resources.Load(Host.StartView);
				UnityEngine.Object.Instantiate(start.transform.Find("GameString").gameObject).transform.parent = scene.transform;
				GameObject view = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Friend/PostSns"));
				view.GetComponent<PostSns>().Open(true, "POST_FEED_QUEST Forest");
				EX2D_Button twitter = view.transform.Find("Twitter").GetComponent<EX2D_Button>();
				twitter.CallBackClass.SendMessage(twitter.MethodToInvoke, twitter);
				for (int i = 0; i < 30 && !output.ToString().Contains("OpenURL"); i++) EngineLoop.Step();
			}
			finally
			{
				Console.SetOut(console);
				AbstractNetworkAction.HOST = oldHost;
				EngineHost.DataPath = oldData;
				UnityEngine.Object.Destroy(scene);
				foreach (UnityEngine.Object view in UnityEngine.Object.FindSceneObjectsOfType(typeof(PostSns))) UnityEngine.Object.Destroy(((PostSns)view).gameObject);
				EngineLoop.Step();
			}

			Assert.Contains("OpenURL: https://twitter.com/intent/tweet?text=POST_FEED_QUEST+Forest%0Ainvite+code%3A+INV1001%0ADOWNLOAD_LINK%0AQUIZ_HASH_TAG", output.ToString());
		}
	}
}
