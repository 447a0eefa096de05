// Stand-in of the game's server: the routes the client calls and the replies its parsers read.
// Replies carry the result code under "result" (and a detail code under "result2"), and the keys each
// data class of the client reads. Cards, decks and enemies use the short key set when the client's
// version (ver, dots removed) is 109 or more, as CardData, UserDeckData and EnemyData read them.
// The data files keep the long names.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

class Routes
{
	const string R = "result";
	const string R2 = "result2";

	// Long card, deck and enemy keys → the short ones (CardData.changeVariableName,
	// UserDeckData.changeVariableNameForUserDeck, EnemyData.changeVariableNameForEnemyData).
	static readonly Dictionary<string, string> ShortKeys = new Dictionary<string, string> {
		{ "id", "a" }, { "cardId", "ag" }, { "name", "b" }, { "rarity", "c" }, { "attr", "d" }, { "genre", "e" },
		{ "race", "f" }, { "maxAttack", "g" }, { "attackLine", "h" }, { "maxHealth", "i" }, { "healthLine", "j" },
		{ "cost", "k" }, { "price", "l" }, { "compoExp", "m" }, { "nextEvoCardId", "p" }, { "nextEvoMoney", "q" },
		{ "text", "aa" }, { "smallImg", "ab" }, { "middleImg", "ac" }, { "middleImg2", "ad" }, { "bigImg", "ae" },
		{ "baseId", "af" }, { "compoCostRatio", "am" },
		{ "level", "ah" }, { "experience", "ai" }, { "attack", "aj" }, { "health", "ak" }, { "status", "al" },
		{ "deckOrder", "at" }, { "nextExp", "aq" }, { "maxLv", "ar" }, { "nowLvExp", "as" }, { "compoExpRatio", "an" },
		{ "final_compoExp", "ao" }, { "final_attributeExp", "ap" },
	};
	static readonly string[,] ShortPrefixes = {
		{ "requiredCardId", "ri" }, { "requiredCardImg", "rm" }, { "requiredCardAttr", "rt" }, { "requiredCardRarelity", "rr" },
	};

	readonly string key;
	readonly JObject cards, enemies, quizzes, player, world, gacha, friends, guild, bonus, shop, levels, notifications;
	readonly Dictionary<string, Func<Request, JObject>> table;
	bool shortKeys;
	int lastStepId;
	readonly Dictionary<int, JObject> questOfStep = new Dictionary<int, JObject>();
	int gachaDraws;
	readonly JObject players;
	string facebookAccount;
	readonly List<string> invited = new List<string>();

	public Routes(string dataDir, string key)
	{
		this.key = key;
		cards = Load(dataDir, "cards");
		enemies = Load(dataDir, "enemies");
		quizzes = Load(dataDir, "quizzes");
		player = Load(dataDir, "player");
		world = Load(dataDir, "world");
		gacha = Load(dataDir, "gacha");
		friends = Load(dataDir, "friends");
		guild = Load(dataDir, "guild");
		bonus = Load(dataDir, "bonus");
		shop = Load(dataDir, "shop");
		levels = Load(dataDir, "levels");
		notifications = Load(dataDir, "notifications");
		players = Load(dataDir, "players");
		table = new Dictionary<string, Func<Request, JObject>> {
			// registration and accounts
			{ "/register/checkregister", CheckRegister },
			{ "/register/create", CreateUser },
			{ "/register/creategoogleaccount", CreateGoogleAccount },
			{ "/register/authgoogle", AuthGoogleAccount },
			{ "/register/authgoogleforios", r => Login() },
			{ "/register/requestnewnhash", r => new JObject { { R, "1" }, { "nHash", key } } },
			{ "/register/createquizaccount", CreateQuizAccount },
			{ "/register/authquiz", AuthQuizAccount },
			{ "/advanced/changepassword", ChangeQuizPassword },
			{ "/advanced/changesecretquestion", ChangeQuizQuestion },
			{ "/advanced/setgooglepassword", SetGooglePassword },
			{ "/notification/register", r => Ok() },
			{ "/client/post", ClientPost },
			// the player
			{ "/dataresponse", DataResponse },
			{ "/user/checkuserage", CheckUserAge },
			{ "/user/setuserage", SetUserAge },
			{ "/user/updatecomment", r => { Status()["appealComment"] = r.Get("comment"); return Ok(); } },
			{ "/user/setoptionsettings", SetFlags },
			{ "/user/setstopperflag", SetFlags },
			{ "/parentalpassword/setflag", SetFlags },
			{ "/parentalpassword/setpassword", SetParentalPassword },
			{ "/parentalpassword/checkpassword", CheckParentalPassword },
			{ "/tutorial/step", r => { Status()["tutorialStep"] = r.Int("t"); return Ok(); } },
			{ "/tutorial/cardinfo", TutorialCards },
			{ "/tutorial/battle", TutorialBattle },
			// quests and battles
			{ "/dataresponse/dungeonlist", r => Ok("dungeon", world["dungeons"]) },
			{ "/dungeon/list", DungeonQuests },
			{ "/quest/list", QuestList },
			{ "/quest/step", QuestStep },
			{ "/dungeon/getstepdeck", QuestStep },
			{ "/battlelog", BattleLog },
			{ "/battlelog/dungeon", BattleLog },
			{ "/battlelog/pvnlose", PvnLog },
			{ "/battlelog/pvn", PvnLog },
			{ "/battlelog/additionalgoodgenrequiz", r => Ok("Quiz", quizzes["quizzes"]) },
			{ "/battlelog/additionalquiz", r => Ok("Quiz", quizzes["quizzes"]) },
			{ "/item/continue", Continue },
			{ "/item/usecrystal", UseCrystal },
			// guild and tournament
			{ "/guild/info", GuildInfo },
			{ "/pvn/matching", PvnMatching },
			{ "/pvn/step", QuestStep },
			{ "/pvneventranking/getranking", PvnRanking },
			{ "/pvneventranking/gethistory", PvnHistory },
			// cards
			{ "/card/list", r => Ok("UserCard", new JArray(OwnedCards().Select(OwnedCard))) },
			{ "/card/deckchange", DeckChange },
			{ "/card/compo", CardCompo },
			{ "/card/evolution", CardEvolve },
			{ "/card/sell", CardSell },
			{ "/card/newupdate", CardNewUpdate },
			{ "/cardcollect/usercardcollectlist", PictBook },
			{ "/cardcollect/usercompleterewardlist", PictBookRewards },
			// gacha, shop, presents, serial codes, daily bonuses
			{ "/gacha/list", GachaList },
			{ "/gacha/exe", GachaExe },
			{ "/gacha/gacharetrydone", GachaRetryDone },
			{ "/item/checkpurchaselimit", CheckPurchaseLimit },
			{ "/item/purchaseitemlist", r => Ok("ItemShp", shop["items"]) },
			{ "/present/list", PresentList },
			{ "/present/accept", PresentAccept },
			{ "/serial/list", SerialList },
			{ "/serial/input", SerialInput },
			{ "/stamp/get", StampGet },
			{ "/loginquiz/get", LoginQuiz },
			{ "/loginquiz/result", LoginQuizResult },
			{ "/loginquiz/rewardlist", LoginQuizRewards },
			// friends and messages
			{ "/friend/friendtop", r => Ok("FriendTopData", FriendTop()) },
			{ "/friend/friendlist", FriendList },
			{ "/friend/frienddetails", FriendDetail },
			{ "/friend/friendselectlist", r => Candidates(r, null) },
			{ "/friend/friendselectlistfromname", r => Candidates(r, r.Get("name")) },
			{ "/friend/setfollow", Follow },
			{ "/friend/deletefollow", Unfollow },
			{ "/friend/greeting", Greeting },
			{ "/Userboard/getusermessagelist", MessageTargets },
			{ "/Userboard/getusermessagefromfriend", Messages },
			{ "/Userboard/sendmessage", SendMessage },
			// social networks
			{ "/sns/twfbevent", r => Ok() },
			{ "/facebook/connect", FacebookConnect },
			{ "/facebook/disconnect", r => { facebookAccount = null; return Ok(); } },
			{ "/facebook/invite-check", FacebookInviteCheck },
			{ "/facebook/invite", FacebookInvite },
		};
	}

	/// <summary>A data file of data/ beside the program, with the same file of the data folder given laid over it: its
	/// keys replace those of data/ (an object's keys one by one, a list or null whole).</summary>
	static JObject Load(string dataDir, string name)
	{
		JObject data = JObject.Parse(File.ReadAllText(Path.Combine(Program.DefaultData, name + ".json")));
		string over = Path.Combine(dataDir, name + ".json");
		if (File.Exists(over))
		{
			data.Merge(JObject.Parse(File.ReadAllText(over)), new JsonMergeSettings { MergeArrayHandling = MergeArrayHandling.Replace, MergeNullValueHandling = MergeNullValueHandling.Merge });
		}
		return data;
	}

	/// <summary>The route for a path, or null. The client's version picks the key set of its reply.</summary>
	public Func<Request, JObject> Find(string path)
	{
		Func<Request, JObject> route;
		if (!table.TryGetValue(path, out route))
		{
			return null;
		}
		return request => {
			int version;
			shortKeys = int.TryParse(request.Version.Replace(".", string.Empty), out version) && version >= 109;
			return route(request);
		};
	}

	static JObject Ok(params object[] pairs)
	{
		JObject reply = new JObject { { R, 1 } };
		for (int i = 0; i < pairs.Length; i += 2)
		{
			reply[(string)pairs[i]] = pairs[i + 1] as JToken ?? (pairs[i + 1] == null ? JValue.CreateNull() : JToken.FromObject(pairs[i + 1]));
		}
		return reply;
	}

	static JObject Error(int result, int result2)
	{
		return new JObject { { R, result }, { R2, result2 } };
	}

	static JToken FindBy(JToken list, string field, int value)
	{
		return list.FirstOrDefault(item => (int?)item[field] == value);
	}

	// ---- the player ----

	JObject Status()
	{
		return (JObject)player["status"];
	}

	int UserId()
	{
		return (int)Status()["userId"];
	}

	/// <summary>UserStatus as sent: the stored one with the clock and the counts of this moment.</summary>
	JObject StatusReply()
	{
		JObject status = (JObject)Status().DeepClone();
		JObject now = new JObject { { "date", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") } };
		status["nowTime"] = now;
		status["refreshedActionAt"] = now.DeepClone();
		status["nowCard"] = OwnedCards().Count();
		status["presentNum"] = player["presents"].Count();
		status["followerNum"] = Users().Count(u => (bool)u["isFollower"]);
		return status;
	}

	/// <summary>An image error or cheat report (AsyncManager.PostSubData): told on standard error.</summary>
	JObject ClientPost(Request r)
	{
		Console.Error.WriteLine("GameServer: client post " + r.Data.ToString(Newtonsoft.Json.Formatting.None));
		return Ok();
	}

	JObject Login()
	{
		return Ok("token", (string)player["token"], "userId", UserId(), "nHash", key);
	}

	/// <summary>Without a token the client is not registered (-2); with any token it is the player.</summary>
	JObject CheckRegister(Request r)
	{
		if (r.Token.Length == 0)
		{
			return Error(-1, -2);
		}
		JObject reply = Ok("userId", UserId(), "facebookInvite", friends["facebookInvite"]);
		if (pendingDraw != null)
		{
			reply["GachaRetry"] = new JObject { { "retryFlg", 1 }, { "gachaId", pendingDraw["gachaId"] } };
		}
		if (player["quizAccount"] != null)
		{
			reply["QuizUser"] = QuizUser();
		}
		else if (player["googleAccount"] != null)
		{
			reply["GoogleUser"] = GoogleUser();
		}
		return reply;
	}

	JObject CreateUser(Request r)
	{
		Status()["name"] = r.Get("name");
		Status()["tutorialStep"] = player["registeredTutorialStep"];
		if (r.Get("birthday") != null)
		{
			Status()["birthday"] = new JObject { { "date", r.Get("birthday") + "-01 00:00:00" } };
		}
		int chosen = r.Int("chosenCardId");
		if (chosen > 0)
		{
			((JArray)player["decks"][0]).Insert(0, AddCard(chosen));
		}
		return Login();
	}

	JObject QuizUser()
	{
		JObject account = (JObject)player["quizAccount"];
		return new JObject {
			{ "email", account["email"] }, { "secretQuestionType", account["secretQuestionType"] },
			{ "secretQuestionAnswer", account["secretQuestionAnswer"] }, { "userId", UserId() }, { "guestId", UserId() },
		};
	}

	JObject CreateQuizAccount(Request r)
	{
		player["quizAccount"] = new JObject {
			{ "email", r.Get("email") }, { "password", r.Get("password") },
			{ "secretQuestionType", r.Int("secretQuestionType") }, { "secretQuestionAnswer", r.Get("secretQuestionAnswer") },
		};
		return Ok();
	}

	JObject AuthQuizAccount(Request r)
	{
		JToken account = player["quizAccount"];
		if (account == null || (string)account["email"] != r.Get("email") || (string)account["password"] != r.Get("password"))
		{
			return Error(-1, -1);
		}
		JObject reply = Login();
		reply["QuizUser"] = QuizUser();
		return reply;
	}

	/// <summary>The password changes only when the current one posted is the kept one.</summary>
	JObject ChangeQuizPassword(Request r)
	{
		JToken account = player["quizAccount"];
		if (account == null || (string)account["password"] != Uri.UnescapeDataString(r.Get("currentPassword") ?? string.Empty))
		{
			return Error(-1, -1);
		}
		account["password"] = Uri.UnescapeDataString(r.Get("newPassword") ?? string.Empty);
		return Ok();
	}

	JObject GoogleUser()
	{
		return new JObject {
			{ "googleAccount", player["googleAccount"]["account"] }, { "ps", player["googleAccount"]["password"] != null },
			{ "userId", UserId() }, { "guestId", UserId() },
		};
	}

	JObject CreateGoogleAccount(Request r)
	{
		player["googleAccount"] = new JObject { { "account", r.Get("account") }, { "accountKey", r.Get("accountKey") } };
		return Ok();
	}

	/// <summary>Signs in only with the kept account and its key.</summary>
	JObject AuthGoogleAccount(Request r)
	{
		JToken account = player["googleAccount"];
		if (account == null || (string)account["account"] != r.Get("account") || (string)account["accountKey"] != r.Get("accountKey"))
		{
			return Error(-1, -1);
		}
		JObject reply = Login();
		reply["GoogleUser"] = GoogleUser();
		return reply;
	}

	/// <summary>The first password is set as posted; a later one only with the current one.</summary>
	JObject SetGooglePassword(Request r)
	{
		JToken account = player["googleAccount"];
		if (account == null || (account["password"] != null && (string)account["password"] != Uri.UnescapeDataString(r.Get("currentPassword") ?? string.Empty)))
		{
			return Error(-1, -1);
		}
		account["password"] = Uri.UnescapeDataString(r.Get("newPassword") ?? string.Empty);
		return Ok();
	}

	JObject ChangeQuizQuestion(Request r)
	{
		if (player["quizAccount"] != null)
		{
			player["quizAccount"]["secretQuestionType"] = r.Int("secretQuestionType");
			player["quizAccount"]["secretQuestionAnswer"] = r.Get("secretQuestionAnswer");
		}
		return Ok();
	}

	/// <summary>Not set (1) until the player's birth month is known; then set (3), with the limits of the age that
	/// it gives (shop.json "ageLimits": the ages from which the community and purchases are open).</summary>
	JObject CheckUserAge(Request r)
	{
		if (Status()["birthday"].Type == JTokenType.Null)
		{
			return Ok();
		}
		JToken limits = shop["ageLimits"];
		return new JObject { { R, 3 }, { "AgeLimit", new JObject {
			{ "community", Age() >= (int)limits["community"] }, { "charge", Age() >= (int)limits["charge"] }, { "toAge", Age() } } } };
	}

	/// <summary>Keeps the birth month posted, and with it whether the player is of the age that purchases have
	/// no limit for (above18).</summary>
	JObject SetUserAge(Request r)
	{
		Status()["birthday"] = new JObject { { "date", string.Format("{0:D4}-{1:D2}-01 00:00:00", r.Int("year"), r.Int("month")) } };
		Status()["above18"] = Age() >= (int)shop["ageLimits"]["charge"] ? 1 : 0;
		return Ok();
	}

	int Age()
	{
		DateTime born = DateTime.Parse((string)Status()["birthday"]["date"]), now = DateTime.Now;
		return now.Year - born.Year - (now.Month < born.Month ? 1 : 0);
	}

	JObject SetFlags(Request r)
	{
		if (r.Get("parentPassFlag") != null)
		{
			Status()["isParentPassSet"] = Flag(r.Get("parentPassFlag"));
		}
		if (r.Get("stopperFlag") != null)
		{
			Status()["isStopperSet"] = Flag(r.Get("stopperFlag"));
		}
		return Ok();
	}

	static int Flag(string posted)
	{
		return posted == "1" || posted.ToLowerInvariant() == "true" ? 1 : 0;
	}

	/// <summary>Sets the parental password, or changes it (a new one posted): then the password and its
	/// confirmation posted must be the one kept, else -1.</summary>
	JObject SetParentalPassword(Request r)
	{
		if (!string.IsNullOrEmpty(r.Get("newPassword")) && ((string)player["parentalPassword"] != r.Get("password") || r.Get("password") != r.Get("confirmPassword")))
		{
			return Error(-1, -1);
		}
		player["parentalPassword"] = string.IsNullOrEmpty(r.Get("newPassword")) ? r.Get("password") : r.Get("newPassword");
		Status()["hasPPss"] = 1;
		SetFlags(r);
		return Ok("UserStatus", StatusReply());
	}

	JObject CheckParentalPassword(Request r)
	{
		if ((string)player["parentalPassword"] != r.Get("password"))
		{
			return Error(-1, -1);
		}
		return Ok("UserStatus", StatusReply());
	}

	/// <summary>Spends crystals (shop.json "crystalCost"; -1 when too few) on a continue (actionId 1), kept until
	/// /item/continue takes it; on more card storage (2: up by "cardLimitUp" to "cardLimitMax"; -2 at its most); or
	/// on a full stamina (3; -3 when it is full already).</summary>
	JObject UseCrystal(Request r)
	{
		JObject status = Status();
		int action = r.Int("actionId");
		int cost = (int)shop["crystalCost"];
		if ((int)status["crystal"] < cost)
		{
			return Error(-1, -1);
		}
		if (action == 2 && (int)status["maxCard"] >= (int)shop["cardLimitMax"])
		{
			return Error(-2, -2);
		}
		if (action == 3 && (int)status["action"] >= (int)status["actionMax"])
		{
			return Error(-3, -3);
		}
		status["crystal"] = (int)status["crystal"] - cost;
		if (action == 1)
		{
			status["continueValue"] = 1;
		}
		if (action == 2)
		{
			status["maxCard"] = status["cardLimitNum"] = (int)status["maxCard"] + (int)shop["cardLimitUp"];
		}
		if (action == 3)
		{
			status["action"] = status["actionMax"];
		}
		return Ok("UserStatus", StatusReply());
	}

	/// <summary>What the item posted may cost this month (shop.json "purchaseLimits"): a player under 18
	/// (above18 0), or one whose stopper is on, up to that limit; others without one (remaining -1). No
	/// purchase is ever completed here, so the whole limit remains.</summary>
	JObject CheckPurchaseLimit(Request r)
	{
		JToken item = shop["items"].FirstOrDefault(i => ((string)i["productId"]).EndsWith("." + r.Get("productId")));
		int remaining = (int)Status()["above18"] == 0 ? (int)shop["purchaseLimits"]["under18"]
			: r.Get("stopperFlag") == "1" ? (int)shop["purchaseLimits"]["stopper"] : -1;
		bool canPurchase = item != null && (remaining < 0 || (int)item["priceIncludeTax"] <= remaining);
		return Ok("PurchaseStatus", new JObject { { "canPurchase", canPurchase }, { "remaining", remaining } });
	}

	/// <summary>/dataresponse?rt=…: one table per digit of rt (see DataRequestAction).</summary>
	JObject DataResponse(Request r)
	{
		string rt = r.Get("rt") ?? string.Empty;
		JObject reply = Ok();
		if (rt.Contains("1"))
		{
			reply["BattleEnemies"] = new JArray { new JArray(enemies["enemies"].Select(e => Enemy((JObject)e))) };
		}
		if (rt.Contains("2"))
		{
			reply["Quiz"] = quizzes["quizzes"];
		}
		if (rt.Contains("3"))
		{
			reply["UserDeck"] = Deck((int)player["mainDeckNo"]);
		}
		if (rt.Contains("4"))
		{
			reply["World"] = world["worlds"];
		}
		if (rt.Contains("5"))
		{
			int worldId = r.Int("w");
			reply["Area"] = new JArray(world["areas"].Where(a => worldId == 0 || (int)a["worldId"] == worldId).Select(AreaOf));
			reply["dungeon"] = world["dungeons"];
			reply["banner"] = world["banners"];
			// An area just opened is shown so once.
			foreach (JObject shown in world["areas"].Where(a => (int)a["state"] == 1 && (worldId == 0 || (int)a["worldId"] == worldId)))
			{
				shown["state"] = 2;
			}
		}
		if (rt.Contains("6"))
		{
			int areaId = r.Int("a");
			reply["Stage"] = new JArray(world["stages"].Where(s => areaId == 0 || (int)s["areaId"] == areaId));
			reply["CatMsgs"] = world["catMessages"];
			// A stage just cleared is shown so once.
			foreach (JObject shown in world["stages"].Where(s => (int)s["state"] == 3 && (areaId == 0 || (int)s["areaId"] == areaId)))
			{
				shown["state"] = 4;
			}
		}
		if (rt.Contains("7"))
		{
			reply["CatMsgs"] = world["catMessages"];
		}
		if (rt.Contains("8"))
		{
			reply["UserStatus"] = StatusReply();
			AddNotifications(r, (JObject)reply["UserStatus"]);
		}
		if (rt.Contains("9"))
		{
			reply["UserDecks"] = new JArray(Enumerable.Range(1, player["decks"].Count()).Select(Deck));
			reply["mainDeckNo"] = player["mainDeckNo"];
		}
		return reply;
	}

	/// <summary>The local notifications that the posted flags (notifRecover, notifGrimore) ask for.</summary>
	void AddNotifications(Request r, JObject status)
	{
		JObject all = (JObject)notifications["LNotif"];
		JObject sent = new JObject { { "maxId", all["maxId"] } };
		if (r.Get("notifRecover") == "1")
		{
			sent["actFullSub"] = all["actFullSub"];
			sent["actFullBody"] = all["actFullBody"];
		}
		if (r.Get("notifGrimore") == "1")
		{
			sent["list"] = all["list"];
		}
		if (sent.Count > 1)
		{
			status["LNotif"] = sent;
		}
	}

	/// <summary>An area with the card that clearing it gives, as AreaData reads it.</summary>
	JObject AreaOf(JToken area)
	{
		JObject sent = (JObject)area.DeepClone();
		if ((int)area["cardId"] > 0)
		{
			sent["rewardCard"] = MasterCard((int)area["cardId"]);
		}
		return sent;
	}

	JObject TutorialCards(Request r)
	{
		int id = 0;
		return Ok("UserCard", new JArray(world["tutorialCards"].Select(c => Keys(CardOf(NewCard(++id, (int)c))))));
	}

	JObject TutorialBattle(Request r)
	{
		return Ok("UserCard", Deck((int)player["mainDeckNo"]), "Enemies", new JArray(world["tutorialEnemies"].Select(id => Enemy(EnemyData((int)id)))));
	}

	// ---- cards ----

	IEnumerable<JObject> OwnedCards()
	{
		return player["cards"].Cast<JObject>();
	}

	JObject Owned(int id)
	{
		return (JObject)FindBy(player["cards"], "id", id);
	}

	/// <summary>Adds a card of the given master card to the player and returns its id.</summary>
	int AddCard(int cardId)
	{
		int id = OwnedCards().Max(c => (int)c["id"]) + 1;
		player["cards"].Last.AddAfterSelf(NewCard(id, cardId));
		return id;
	}

	/// <summary>A new card of the given master card at level 1.</summary>
	JObject NewCard(int id, int cardId)
	{
		JObject master = Master(cardId);
		return new JObject {
			{ "id", id }, { "cardId", cardId }, { "level", 1 }, { "experience", 0 }, { "status", 0 },
			{ "attack", master["minAttack"] }, { "health", master["minHealth"] }, { "maxLv", master["maxLv"] },
		};
	}

	void RemoveCards(IEnumerable<int> ids)
	{
		foreach (int id in ids)
		{
			JToken card = Owned(id);
			if (card != null)
			{
				card.Remove();
			}
			foreach (JArray deck in player["decks"])
			{
				deck.Where(c => (int)c == id).ToList().ForEach(c => c.Remove());
			}
		}
	}

	JObject Master(int cardId)
	{
		return (JObject)FindBy(cards["cards"], "cardId", cardId).DeepClone();
	}

	/// <summary>A master card as CardData.json2CardDataWithId reads it: the id is the card id.</summary>
	JObject MasterCard(int cardId)
	{
		JObject card = Master(cardId);
		card["id"] = cardId;
		return Keys(card);
	}

	/// <summary>An owned card (the player's or a friend's) as UserDeckData reads it: the master card and its own values, the id as text.</summary>
	JObject CardOf(JObject owned)
	{
		JObject card = Master((int)owned["cardId"]);
		card.Merge(owned);
		card["id"] = ((int)owned["id"]).ToString();
		return card;
	}

	/// <summary>One of the player's cards, with its place in the main deck (0 when not in it).</summary>
	JObject OwnedCard(JObject owned)
	{
		JObject card = CardOf(owned);
		JArray main = (JArray)player["decks"][(int)player["mainDeckNo"] - 1];
		card["deckOrder"] = main.Select(c => (int)c).ToList().IndexOf((int)owned["id"]) + 1;
		return Keys(card);
	}

	JArray Deck(int deckNo)
	{
		return new JArray(player["decks"][deckNo - 1].Select(id => OwnedCard(Owned((int)id))));
	}

	JObject EnemyData(int id)
	{
		return (JObject)FindBy(enemies["enemies"], "id", id);
	}

	/// <summary>An enemy as EnemyData reads it: the master card of its look, and its own values.</summary>
	JObject Enemy(JObject enemy)
	{
		JObject card = Master((int)enemy["cardId"]);
		card.Merge(enemy);
		return Keys(card);
	}

	/// <summary>The short key set for card, deck and enemy objects, when the client reads it.</summary>
	JObject Keys(JObject card)
	{
		if (!shortKeys)
		{
			return card;
		}
		JObject renamed = new JObject();
		foreach (JProperty property in card.Properties())
		{
			string name;
			if (!ShortKeys.TryGetValue(property.Name, out name))
			{
				name = property.Name;
				for (int i = 0; i < ShortPrefixes.GetLength(0); i++)
				{
					if (name.StartsWith(ShortPrefixes[i, 0]))
					{
						name = ShortPrefixes[i, 1] + name.Substring(ShortPrefixes[i, 0].Length);
					}
				}
			}
			renamed[name] = property.Value;
		}
		return renamed;
	}

	JObject DeckChange(Request r)
	{
		int deckNo = r.Int("deck");
		player["decks"][deckNo - 1] = new JArray(r.Ids("udc"));
		return Ok("decks", player["decks"], "mainDeckNo", player["mainDeckNo"]);
	}

	/// <summary>Mixes the posted materials into the base: the fee that the mix screen shows is paid, the base gains the
	/// experience the screen shows (a material of the base's attribute gives its final_attributeExp, others their
	/// final_compoExp), and rises a level, with that level's attack and HP, each time its experience reaches nextExp
	/// (the span of its level again on the next one), up to its maxLv.</summary>
	JObject CardCompo(Request r)
	{
		List<int> materials = r.Ids("usercardid");
		JObject owned = Owned(r.Int("baseusercardid"));
		JObject card = CardOf(owned);
		int gain = 0;
		foreach (int id in materials)
		{
			JObject material = CardOf(Owned(id));
			gain += (int?)material[(int)material["attr"] == (int)card["attr"] ? "final_attributeExp" : "final_compoExp"] ?? 0;
		}
		int fee = (int)Math.Ceiling((30 + (int)card["cost"]) * ((int)card["level"] * 2) * ((double?)card["compoCostRatio"] ?? 0)) * materials.Count;
		Status()["money"] = (int)Status()["money"] - fee;
		int level = (int)card["level"], exp = (int)card["experience"] + gain;
		int next = (int?)card["nextExp"] ?? 0, span = next - ((int?)card["nowLvExp"] ?? 0);
		JArray levelUps = new JArray();
		while (level < (int)card["maxLv"] && exp >= next && span > 0)
		{
			level++;
			owned["attack"] = Grown(card, "Attack", level);
			owned["health"] = Grown(card, "Health", level);
			levelUps.Add(new JObject { { "lv", level }, { "exp", next }, { "hp", owned["health"] }, { "attack", owned["attack"] } });
			owned["nowLvExp"] = next;
			next += span;
		}
		owned["level"] = level;
		owned["experience"] = exp;
		owned["nextExp"] = next;
		RemoveCards(materials);
		card = OwnedCard(owned);
		return Ok("money", Status()["money"], "CardCompo", new JArray(card), "UserCard", new JArray(card.DeepClone()), "LvUp", levelUps);
	}

	/// <summary>A card's attack or HP ("Attack", "Health") at a level: from its minimum at level 1 to its maximum at its
	/// maxLv, in a straight line.</summary>
	static int Grown(JObject card, string value, int level)
	{
		int min = (int)card["min" + value];
		return min + ((int)card["max" + value] - min) * (level - 1) / ((int)card["maxLv"] - 1);
	}

	/// <summary>Evolves the base with the posted materials: its evolution fee is paid, and it becomes its next card at level 1.</summary>
	JObject CardEvolve(Request r)
	{
		RemoveCards(r.Ids("usercardid"));
		JObject owned = Owned(r.Int("baseusercardid"));
		JObject master = Master((int)owned["cardId"]);
		int next = (int)master["nextEvoCardId"];
		if (next > 0)
		{
			Status()["money"] = (int)Status()["money"] - (int)master["nextEvoMoney"];
			owned.Replace(NewCard((int)owned["id"], next));
			owned = Owned((int)owned["id"]);
		}
		JObject card = OwnedCard(owned);
		return Ok("money", Status()["money"], "CardEvolve", new JArray(card), "UserCard", new JArray(card.DeepClone()));
	}

	JObject CardSell(Request r)
	{
		List<int> ids = r.Ids("usercardid");
		int sales = ids.Where(id => Owned(id) != null).Sum(id => (int)Master((int)Owned(id)["cardId"])["price"]);
		RemoveCards(ids);
		Status()["money"] = (int)Status()["money"] + sales;
		return Ok("CardSell", new JArray(new JObject { { "sales", sales }, { "money", Status()["money"] } }));
	}

	/// <summary>Stores each card's posted status (protinfo); without it, flips the card's favourite mark.</summary>
	JObject CardNewUpdate(Request r)
	{
		List<int> ids = r.Ids("usercardid");
		List<int> statuses = r.Ids("protinfo");
		JObject changed = new JObject();
		for (int i = 0; i < ids.Count; i++)
		{
			JObject owned = Owned(ids[i]);
			if (owned == null)
			{
				continue;
			}
			owned["status"] = i < statuses.Count ? statuses[i] : (int)owned["status"] ^ 2;
			changed[ids[i].ToString()] = ((int)owned["status"]).ToString();
		}
		return Ok("UserCardStatus", changed);
	}

	/// <summary>The picture book: numbers 1 to collectionSize, the cards of cards.json under their card ids (collected when
	/// the player owns one), the other numbers cards the stand-in doesn't know.</summary>
	JObject PictBook(Request r)
	{
		HashSet<int> owned = new HashSet<int>(OwnedCards().Select(c => (int)c["cardId"]));
		JArray list = new JArray();
		for (int cardId = 1; cardId <= (int)cards["collectionSize"]; cardId++)
		{
			JToken master = FindBy(cards["cards"], "cardId", cardId);
			JObject card = master != null ? MasterCard(cardId) : Keys(new JObject { { "id", cardId } });
			card["maxLv"] = master != null ? master["maxLv"] : 0;
			card["cardCollectionId"] = cardId;
			card["collectStatus"] = owned.Contains(cardId) ? 1 : 0;
			list.Add(card);
		}
		return Ok("collectedCnt", owned.Count, "cardCollection", list, "recievedReward", new JArray());
	}

	/// <summary>The picture book's rewards, a reward card (its card id in the data) as the client reads a card.</summary>
	JObject PictBookRewards(Request r)
	{
		JArray rewards = (JArray)cards["collectionRewards"].DeepClone();
		foreach (JObject reward in rewards.Where(w => w["rewardCard"].Type == JTokenType.Integer))
		{
			reward["rewardCard"] = Keys(Master((int)reward["rewardCard"]));
		}
		return Ok("CollectionRewards", rewards);
	}

	// ---- quests and battles ----

	JObject DungeonQuests(Request r)
	{
		int dungeonId = r.Int("evid");
		return Ok("Quest", new JArray(world["dungeonQuests"].Where(q => (int)q["dungeonId"] == dungeonId)), "helpinfo", Helpers());
	}

	JObject QuestList(Request r)
	{
		int stageId = r.Int("Stage");
		// The stage's quests are no longer new once listed.
		JToken stage = FindBy(world["stages"], "id", stageId);
		if (stage != null)
		{
			stage["questNew"] = false;
		}
		return Ok("Quest", new JArray(world["quests"].Where(q => (int)q["stageId"] == stageId)), "helpinfo", Helpers());
	}

	/// <summary>The friends who may help in a quest, as JsonManager reads "helpinfo".</summary>
	JObject Helpers()
	{
		return new JObject { { "ver", "1" }, { "list", new JArray(Users().Select(u => new JObject { { "status", FriendData(u) }, { "card", FriendLeader(u) } })) } };
	}

	/// <summary>
	/// The steps of a quest (story quest, event dungeon or tournament), as QuestStepData reads them: each step
	/// with its quiz (a treasure's quiz, or an empty one for a battle) and a battle's enemies.
	/// </summary>
	JObject QuestStep(Request r)
	{
		JToken quest = r.Get("qdi") != null ? FindBy(world["dungeonQuests"], "qdi", r.Int("qdi"))
			: r.Get("qsi") != null ? FindBy(world["quests"], "qsi", r.Int("qsi")) : guild["quest"];
		// A quest costs its stamina (-1 when short).
		int required = (int?)quest["requiredAction"] ?? 0;
		if ((int)Status()["action"] < required)
		{
			return Error(-1, -1);
		}
		// The deck it is played with (the posted one, else the main deck) may cost up to the player's cost (-2 past it).
		int deckNo = r.Int("deck") > 0 ? r.Int("deck") : (int)player["mainDeckNo"];
		if (player["decks"][deckNo - 1].Sum(id => (int)CardOf(Owned((int)id))["cost"]) > (int)Status()["costMax"])
		{
			return Error(-2, -2);
		}
		JArray steps = new JArray();
		foreach (JObject step in quest["steps"])
		{
			JObject sent = new JObject { { "type", step["type"] }, { "value", (int?)step["value"] ?? 0 }, { "dropenemyid", 0 } };
			if (step["quiz"] != null)
			{
				sent["Quiz"] = new JArray(FindBy(quizzes["treasureQuizzes"], "id", (int)step["quiz"]));
			}
			else
			{
				sent["Quiz"] = new JArray(new JObject { { "id", 0 } });
				sent["BattleEnemies"] = new JArray { new JArray(step["enemies"].Select(id => Enemy(EnemyData((int)id)))) };
			}
			steps.Add(sent);
		}
		// The deck the quest is played with becomes the main deck, as the client takes it.
		player["mainDeckNo"] = deckNo;
		Status()["action"] = (int)Status()["action"] - required;
		questOfStep[++lastStepId] = (JObject)quest;
		JObject reply = Ok("stid", lastStepId, "QuestStep", steps, "UserDeck", Deck(deckNo), "Quiz", quizzes["quizzes"],
			"UserStatus", StatusReply());
		JToken helper = FindBy(friends["users"], "userId", r.Int("huid"));
		if (helper != null)
		{
			// The helper's card carries its owner, whom the result offers to follow.
			reply["Helper"] = FriendLeader(helper);
			reply["Helper"]["userId"] = helper["userId"];
			reply["HelperStatus"] = UserStatusOf(helper);
			reply["isHelperFollow"] = Following(r.Int("huid"));
			reply["isHelperFollower"] = helper["isFollower"];
		}
		return reply;
	}

	/// <summary>
	/// The log of a quest. A finished one earns the quest's reward and the treasures of the steps whose quiz was
	/// answered right (TreasureResult, r 1), which the player keeps, and clears the quest. A cheat report that the
	/// client adds (cheat) is told on standard error.
	/// </summary>
	JObject BattleLog(Request r)
	{
		if (r.Get("cheat") != null)
		{
			Console.Error.WriteLine("GameServer: cheat report " + r.Get("cheat"));
		}
		JObject quest;
		questOfStep.TryGetValue(r.Int("stid"), out quest);
		JObject result = new JObject { { "QuestReward", new JObject { { "exp", 0 }, { "money", 0 } } }, { "LvUp", new JArray() } };
		if (quest != null && r.Get("questfinished") == "true")
		{
			// A treasure step's type: 2 and 5 a card (its value the card), 3 and 6 crystals, 4 and 7 money.
			JObject treasure = new JObject { { "money", 0 }, { "crystal", 0 }, { "card", new JArray() } };
			foreach (JToken found in (r.Data["TreasureResult"] as JArray ?? new JArray()).Where(t => (int)t["r"] == 1))
			{
				JToken step = quest["steps"][(int)found["stpnum"]];
				int type = (int)step["type"];
				if (type == 2 || type == 5)
				{
					((JArray)treasure["card"]).Add(step["value"]);
				}
				else
				{
					string kind = type == 3 || type == 6 ? "crystal" : "money";
					treasure[kind] = (int)treasure[kind] + (int)step["value"];
				}
			}
			result["QuestReward"] = Earn(quest["reward"]);
			result["TreasureReward"] = Earn(treasure);
			result["LvUp"] = LevelUps();
			Clear(quest);
		}
		result["UserStatus"] = StatusReply();
		return Ok("BattleResult", result);
	}

	/// <summary>The player keeps a reward's money, crystals, friend points, experience and cards; the reward as the client
	/// reads it.</summary>
	JObject Earn(JToken reward)
	{
		JObject earned = (JObject)reward.DeepClone();
		foreach (string kind in new[] { "money", "crystal", "friendPoint", "exp" })
		{
			string field = kind == "exp" ? "experience" : kind;
			Status()[field] = (int)Status()[field] + ((int?)reward[kind] ?? 0);
		}
		earned["card"] = new JArray((reward["card"] ?? new JArray()).Select(id => MasterCard((int)id)));
		foreach (JToken id in reward["card"] ?? new JArray())
		{
			AddCard((int)id);
		}
		return earned;
	}

	/// <summary>The levels the player's experience has passed (levels.json): each raises the stamina and fills it.</summary>
	JArray LevelUps()
	{
		JArray passed = new JArray();
		JToken next;
		while ((int)Status()["experience"] >= (int)Status()["nextExp"]
			&& (next = FindBy(levels["levels"], "lv", (int)Status()["level"] + 1)) != null)
		{
			Status()["level"] = next["lv"];
			Status()["nowLvExp"] = Status()["nextExp"];
			Status()["nextExp"] = next["exp"];
			Status()["actionMax"] = (int)Status()["actionMax"] + (int)next["addBaseAction"];
			Status()["action"] = Status()["actionMax"];
			passed.Add(next);
		}
		return passed;
	}

	/// <summary>
	/// A story quest won: it is cleared, its stage is just cleared (state 3, until the area has shown it) and the
	/// stages after it open; clearing the boss stage clears the area and opens the areas after it.
	/// </summary>
	void Clear(JObject quest)
	{
		quest["state"] = 4;
		JObject stage = quest["stageId"] == null ? null : (JObject)FindBy(world["stages"], "id", (int)quest["stageId"]);
		if (stage == null || (int)stage["state"] >= 3)
		{
			return;
		}
		stage["state"] = 3;
		foreach (JObject next in world["stages"].Where(s => (int)s["prevStageId"] == (int)stage["id"] && (int)s["state"] == 0))
		{
			next["state"] = 1;
			next["questNew"] = true;
			foreach (JObject opened in world["quests"].Where(q => (int)q["stageId"] == (int)next["id"] && (int)q["state"] == 0))
			{
				opened["state"] = 1;
			}
		}
		if ((int)stage["boss"] == 1)
		{
			JToken area = FindBy(world["areas"], "id", (int)stage["areaId"]);
			area["state"] = 3;
			foreach (JObject next in world["areas"].Where(a => (int)a["prevArea"] == (int)area["id"] && (int)a["state"] == 0))
			{
				next["state"] = 1;
			}
		}
	}

	/// <summary>A continue: the one the crystal paid for is taken.</summary>
	JObject Continue(Request r)
	{
		Status()["continueValue"] = 0;
		return Ok("UserStatus", StatusReply());
	}

	/// <summary>
	/// A tournament match's log (/battlelog/pvn, or /battlelog/pvnlose for a match lost): the league of the data's result
	/// of a match finished, else of its lose, whose reward the player keeps with its battle points. A match finished
	/// places the player among the opponents by the answers and times posted, as the client's standings do (fewer turns,
	/// then less time, the player first of equals), and gives that place's reward of the league; a match lost keeps the
	/// lose's place and reward. A match won while the tournament's event is on adds the event's points of its evResult
	/// to the event's, and its new place is the player's in the day's ranking.
	/// </summary>
	JObject PvnLog(Request r)
	{
		bool won = r.Get("questfinished") == "true";
		JObject user = (JObject)guild[won ? "result" : "lose"].DeepClone();
		user["pvninfo"] = guild["pvn"];
		JObject own = new JObject { { "quizResult", r.Get("qr") }, { "quizTime", r.Get("qt") } };
		List<JToken> standings = (won ? new JToken[] { own } : new JToken[0]).Concat(guild["opponents"])
			.OrderBy(u => ((string)u["quizResult"]).Split(',', '|').Length)
			.ThenBy(u => ((string)u["quizTime"]).Split(',', '|').Sum(t => double.Parse(t, System.Globalization.CultureInfo.InvariantCulture))).ToList();
		if (won)
		{
			int place = standings.IndexOf(own);
			user["rank"] = place + 1;
			user["reward"] = guild["pvn"]["PvnReward"][place];
		}
		user["reward"] = Earn(user["reward"]);
		Status()["battlePoint"] = (int)Status()["battlePoint"] + (int)user["reward"]["battlePoint"];
		JObject pvn = new JObject { { "user", user }, { "matchUsers", new JArray(guild["opponents"].Select(o => PvnOpponentResult(o, standings.IndexOf(o) + 1))) } };
		if (won && guild["evInfo"].Type != JTokenType.Null)
		{
			JObject ev = (JObject)guild["evResult"].DeepClone();
			ev["totalPt"] = guild["evInfo"]["pt"] = (int)guild["evInfo"]["pt"] + (int)ev["getPt"];
			guild["evInfo"]["pvnEvntPsnlInfo"]["total"] = (int)guild["evInfo"]["pvnEvntPsnlInfo"]["total"] + (int)ev["getPt"];
			ev["order"] = FindBy(PvnEventRanking(0), "userId", (int)Status()["userId"])["rankOrder"];
			ev["upOrder"] = (int)guild["evInfo"]["order"] - (int)ev["order"];
			guild["evInfo"]["order"] = ev["order"];
			pvn["evResult"] = ev;
		}
		return Ok("BattleResult", new JObject {
			{ "QuestReward", new JObject { { "exp", 0 }, { "money", 0 } } }, { "UserStatus", StatusReply() }, { "Pvn", pvn },
			{ "LvUp", new JArray() },
		});
	}

	/// <summary>An opponent's result: its place in the match's standings.</summary>
	JObject PvnOpponentResult(JToken opponent, int place)
	{
		return new JObject {
			{ "id", opponent["id"] }, { "pvnRank", opponent["pvnRank"] }, { "userId", opponent["userId"] },
			{ "quizResult", string.Empty }, { "quizTime", string.Empty }, { "qScore", 0 }, { "tScore", 0 }, { "rank", place },
		};
	}

	JObject GuildInfo(Request r)
	{
		JObject reply = Ok("Pvn", guild["pvn"], "UserStatus", StatusReply());
		reply.Merge(guild["guildMaster"]);
		// The tournament's event and the event's rewards come only while the data have them.
		foreach (string key in new[] { "evInfo", "pvnEveReward", "pvnEvntPsnlRwd", "pvnEvntTotalRwd" })
		{
			if (guild[key] != null && guild[key].Type != JTokenType.Null)
			{
				reply[key] = guild[key];
			}
		}
		return reply;
	}

	JObject PvnMatching(Request r)
	{
		JArray users = new JArray();
		foreach (JObject opponent in guild["opponents"])
		{
			JObject user = (JObject)opponent.DeepClone();
			JToken friend = FindBy(friends["users"], "userId", (int)opponent["userId"]);
			user["leaderCard"] = FriendLeader(friend);
			users.Add(user);
		}
		return Ok("rankUpComment", guild["rankUpComment"], "matchUsers", users, "UserStatus", StatusReply());
	}

	/// <summary>The day's ranking (rankType 0) or the event's (1): the places asked for, and the player's own.</summary>
	JObject PvnRanking(Request r)
	{
		JArray ranking = PvnEventRanking(r.Int("rankType"));
		return Ok("eventInfo", guild["eventInfo"], "userRank", FindBy(ranking, "userId", (int)Status()["userId"]),
			"rankings", new JArray(ranking.Skip(r.Int("startOrder") - 1).Take(r.Int("numPerPage"))));
	}

	/// <summary>
	/// The day's ranking (rankType 0) or the event's (1) with the player's row (or userRank) at the event's points the
	/// server keeps, evInfo's pt of the day or its pvnEvntPsnlInfo's total, and the places counted by points.
	/// </summary>
	JArray PvnEventRanking(int rankType)
	{
		JToken ranking = guild[rankType == 1 ? "totalRanking" : "ranking"];
		int userId = (int)Status()["userId"];
		JToken own = (FindBy(ranking, "userId", userId) ?? guild["userRank"]).DeepClone();
		own["pvnEventPoint"] = rankType == 1 ? guild["evInfo"]["pvnEvntPsnlInfo"]["total"] : guild["evInfo"]["pt"];
		JArray places = new JArray(ranking.Where(u => (int)u["userId"] != userId).Concat(new[] { own }).OrderByDescending(u => (int)u["pvnEventPoint"]));
		for (int i = 0; i < places.Count; i++)
		{
			places[i]["rankOrder"] = i + 1;
		}
		return places;
	}

	JObject PvnHistory(Request r)
	{
		int perPage = r.Int("numPerPage");
		return Ok("totalRecords", guild["history"].Count(), "history", new JArray(guild["history"].Skip((r.Int("pageNo") - 1) * perPage).Take(perPage)));
	}

	// ---- gacha, presents, serial codes, daily bonuses ----

	// The draw of a gacha that must be taken or drawn again (CRYSTAL_RETRY, CARD_10_RETRY, EVENT_RETRY,
	// EVENT_10_RETRY) until /gacha/gacharetrydone: its gacha, its retryId and the cards given.
	static readonly int[] RetryGachas = { 5, 6, 8, 10 };
	JObject pendingDraw;
	int retryIds;
	const int PresentsPerPage = 10;
	// What a present of type 1, 2 or 3 adds to (4 is a card).
	static readonly string[] PresentCounters = { null, "money", "crystal", "friendPoint" };

	JObject GachaList(Request r)
	{
		JArray list = new JArray(gacha["gachas"].Select(g => {
			JObject sent = (JObject)g.DeepClone();
			sent.Remove("cards");
			return sent;
		}));
		return Ok("free", false, "Gacha", list, "Banner", gacha["banners"], "UserStatus", StatusReply(),
			"GachaInfo", gacha["info"], "AdsCard", new JArray(gacha["adsCards"].Select(id => MasterCard((int)id))));
	}

	/// <summary>Gives the gacha's num cards, taken in turn from its list of cards, for its cost in crystals or
	/// friend points (-1 when the player has too few; -3 for a gacha that isn't held).
	/// A card with no room in the card box goes to the present box (present 1). A retry gacha's draw stays
	/// pending: asked again with retryId 0 it is given again, with its retryId it is drawn anew.</summary>
	JObject GachaExe(Request r)
	{
		int gachaId = r.Int("gachaid");
		JToken chosen = FindBy(gacha["gachas"], "id", gachaId);
		if (chosen == null)
		{
			return new JObject { { R, -3 } };
		}
		bool retry = RetryGachas.Contains(gachaId);
		if (retry && pendingDraw != null && (int)pendingDraw["gachaId"] == gachaId)
		{
			if (r.Int("retryId") != (int)pendingDraw["retryId"])
			{
				return Ok("GachaUserCard", new JArray(pendingDraw["cards"].Select(c => c.DeepClone())), "UserStatus", StatusReply(),
					"retryId", pendingDraw["retryId"]);
			}
			RemoveCards(pendingDraw["owned"].Select(id => (int)id));
		}
		else
		{
			int crystal = (int)Status()["crystal"], friendPoint = (int)Status()["friendPoint"];
			if (crystal < (int)chosen["costCrystal"] || friendPoint < (int)chosen["costFriendPoint"])
			{
				return new JObject { { R, -1 } };
			}
			Status()["crystal"] = crystal - (int)chosen["costCrystal"];
			Status()["friendPoint"] = friendPoint - (int)chosen["costFriendPoint"];
		}
		JArray pool = (JArray)chosen["cards"];
		JArray given = new JArray(), owned = new JArray();
		for (int i = 0; i < Math.Max(1, (int)chosen["num"]); i++)
		{
			int cardId = (int)pool[gachaDraws++ % pool.Count];
			JObject card;
			if (OwnedCards().Count() < (int)Status()["maxCard"])
			{
				owned.Add(AddCard(cardId));
				card = OwnedCard(Owned((int)owned.Last));
				card["present"] = 0;
			}
			else
			{
				AddPresent(new JObject { { "text", (string)chosen["name"] }, { "type", 4 }, { "typeValue", "1" }, { "card", cardId } });
				card = Keys(CardOf(NewCard(0, cardId)));
				card["present"] = 1;
			}
			given.Add(card);
		}
		// The tutorial's draw (GACHA_ID.TUTORIAL) moves the player on to the event boss's tutorial (EVENT_BOSS).
		if (gachaId == 0)
		{
			Status()["tutorialStep"] = 30;
		}
		if (retry)
		{
			pendingDraw = new JObject { { "gachaId", gachaId }, { "retryId", ++retryIds }, { "cards", given }, { "owned", owned } };
		}
		return Ok("GachaUserCard", given, "UserStatus", StatusReply(), "retryId", retry ? retryIds : 0);
	}

	/// <summary>The pending draw is taken: its cards stay the player's.</summary>
	JObject GachaRetryDone(Request r)
	{
		pendingDraw = null;
		return Ok();
	}

	/// <summary>The box's page pg, ten presents a page, newest last as they came.</summary>
	JObject PresentList(Request r)
	{
		int count = player["presents"].Count();
		int page = Math.Max(1, r.Int("pg"));
		JArray list = new JArray(player["presents"].Skip((page - 1) * PresentsPerPage).Take(PresentsPerPage).Select(p => {
			JObject sent = (JObject)p.DeepClone();
			sent["userId"] = UserId();
			if (p["card"] != null)
			{
				sent["card"] = MasterCard((int)p["card"]);
			}
			return sent;
		}));
		return Ok("Present", list, "pagemax", Math.Max(1, (count + PresentsPerPage - 1) / PresentsPerPage), "total", count);
	}

	/// <summary>Takes the presents: each one leaves the box and its card, money, crystals or points go to the player.
	/// A card finds no room in a full card box (status 2), crystals none past crystalMax (status 3): those stay.</summary>
	JObject PresentAccept(Request r)
	{
		JArray states = new JArray();
		foreach (int id in r.Ids("presentid"))
		{
			JToken present = FindBy(player["presents"], "id", id);
			if (present == null)
			{
				continue;
			}
			int type = (int)present["type"];
			int value = int.Parse((string)present["typeValue"]);
			int status = 1;
			if (type == 4 && OwnedCards().Count() >= (int)Status()["maxCard"])
			{
				status = 2;
			}
			else if (type == 2 && (int)Status()["crystal"] + value > (int)player["crystalMax"])
			{
				status = 3;
			}
			else if (type == 4)
			{
				AddCard((int)present["card"]);
			}
			else if (type > 0 && type < PresentCounters.Length)
			{
				Status()[PresentCounters[type]] = (int)Status()[PresentCounters[type]] + value;
			}
			if (status == 1)
			{
				present.Remove();
			}
			states.Add(new JObject { { "status", status }, { "presentid", id } });
		}
		return Ok("State", states);
	}

	JObject SerialList(Request r)
	{
		return Ok("Serial", new JArray(bonus["serials"].Select(s => {
			JObject sent = (JObject)s.DeepClone();
			sent.Remove("code");
			sent.Remove("present");
			return sent;
		})));
	}

	/// <summary>A right code puts its present in the box once; a used one answers -3, a wrong one -6.</summary>
	JObject SerialInput(Request r)
	{
		JToken serial = FindBy(bonus["serials"], "id", r.Int("id"));
		string code = Uri.UnescapeDataString(r.Get("code") ?? string.Empty);
		if (serial == null || !string.Equals((string)serial["code"], code, StringComparison.OrdinalIgnoreCase))
		{
			return new JObject { { R, -6 } };
		}
		if (serial["used"] != null)
		{
			return new JObject { { R, -3 } };
		}
		serial["used"] = true;
		AddPresent((JObject)serial["present"].DeepClone());
		return Ok();
	}

	/// <summary>Puts a present in the box, under the next id.</summary>
	void AddPresent(JObject present)
	{
		present["id"] = player["presents"].Select(p => (int)p["id"]).DefaultIfEmpty(0).Max() + 1;
		((JArray)player["presents"]).Add(present);
	}

	/// <summary>The login stamp is given on the run's first ask, today's presents put in the present box (type 1 money,
	/// 2 crystals, 3 friend points, 4 the card); later asks answer stamp 0 (nothing today).</summary>
	JObject StampGet(Request r)
	{
		JObject stamp = (JObject)bonus["stamp"];
		if (bonus["stampGiven"] != null)
		{
			return Ok("stampOrder", 0);
		}
		bonus["stampGiven"] = true;
		foreach (JToken p in stamp["presents"])
		{
			for (int type = 1; type < PresentCounters.Length; type++)
			{
				if ((int?)p[PresentCounters[type]] > 0)
				{
					AddPresent(new JObject { { "text", stamp["presentText"] }, { "type", type }, { "typeValue", (string)p[PresentCounters[type]] } });
				}
			}
			if ((int?)p["cardMaster"] > 0)
			{
				AddPresent(new JObject { { "text", stamp["presentText"] }, { "type", 4 }, { "typeValue", "1" }, { "card", p["cardMaster"] } });
			}
		}
		return Ok("stampOrder", stamp["stampOrder"], "stampDay", stamp["stampDay"], "stampGoAround", stamp["goAround"],
			"stampPresent", new JArray(stamp["presents"].Select(p => {
				JObject sent = (JObject)p.DeepClone();
				if (p["cardMaster"] != null)
				{
					sent["cardMaster"] = MasterCard((int)p["cardMaster"]);
				}
				return sent;
			})), "stampItemList", stamp["items"]);
	}

	/// <summary>Today's quiz, answered or not; -3 when the data hold none.</summary>
	JObject LoginQuiz(Request r)
	{
		if (bonus["loginQuiz"].Type == JTokenType.Null)
		{
			return new JObject { { R, -3 } };
		}
		JObject quiz = (JObject)bonus["loginQuiz"].DeepClone();
		quiz["state"] = bonus["loginQuizAnswered"] != null ? 2 : 1;
		return Ok("loginQuiz", quiz);
	}

	/// <summary>Keeps the answer: the quiz counts as answered, and gives its correctReward or its missReward. A right
	/// answer adds to the total, and gives the rewards of the list whose correctCnt the total reaches.</summary>
	JObject LoginQuizResult(Request r)
	{
		bonus["loginQuizAnswered"] = true;
		bool correct = (r.Get("correct") ?? string.Empty).ToLowerInvariant() == "true";
		Earn(bonus["loginQuiz"][correct ? "correctReward" : "missReward"]);
		if (correct)
		{
			bonus["correctAnswerTotal"] = (int)bonus["correctAnswerTotal"] + 1;
			foreach (JToken won in bonus["loginQuizRewards"].Where(w => (int)w["correctCnt"] == (int)bonus["correctAnswerTotal"]))
			{
				Earn(new JObject { { "crystal", won["rewardCrystalCnt"] }, { "friendPoint", won["rewardFriendPt"] }, { "money", won["rewardGoldPt"] },
					{ "card", (int)won["cardId"] > 0 ? new JArray((int)won["cardId"]) : new JArray() } });
			}
		}
		JObject reply = Ok("state", 2);
		reply["loginQuizResult"] = new JObject { { "correctAnswerTotal", bonus["correctAnswerTotal"] } };
		return reply;
	}

	/// <summary>The rewards for counts of right answers, each with its card (cardId), or null for none, and won
	/// (rewardStatus 1) once the total of right answers reaches its correctCnt.</summary>
	JObject LoginQuizRewards(Request r)
	{
		JArray rewards = new JArray();
		foreach (JToken reward in bonus["loginQuizRewards"])
		{
			JObject sent = (JObject)reward.DeepClone();
			int cardId = (int?)reward["cardId"] ?? 0;
			sent["rewardCard"] = cardId > 0 ? (JToken)Keys(Master(cardId)) : JValue.CreateNull();
			sent["rewardStatus"] = (int)bonus["correctAnswerTotal"] >= (int)reward["correctCnt"] ? 1 : 0;
			rewards.Add(sent);
		}
		return Ok("loginQuizRewards", rewards, "correctAnswerTotal", bonus["correctAnswerTotal"]);
	}

	// ---- friends ----

	IEnumerable<JToken> Users()
	{
		return friends["users"];
	}

	/// <summary>Everyone the friend screens show: the friends and helpers, then the players met only by search.</summary>
	IEnumerable<JToken> People()
	{
		return Users().Concat(players["players"]);
	}

	JToken Person(int userId)
	{
		return People().FirstOrDefault(u => (int)u["userId"] == userId);
	}

	bool Following(int userId)
	{
		return player["following"].Any(id => (int)id == userId);
	}

	/// <summary>One page of a list, as pageNo and numPerPage ask (ten a page by default), and the number of pages.</summary>
	static JArray Page(IEnumerable<JToken> list, Request r, out int pageMax)
	{
		int perPage = r.Int("numPerPage") > 0 ? r.Int("numPerPage") : 10;
		List<JToken> all = list.ToList();
		pageMax = Math.Max(1, (all.Count + perPage - 1) / perPage);
		return new JArray(all.Skip((Math.Max(1, r.Int("pageNo")) - 1) * perPage).Take(perPage));
	}

	/// <summary>A friend's leader card, as UserDeckData reads it.</summary>
	JObject FriendLeader(JToken user)
	{
		return Keys(CardOf((JObject)user["leader"]));
	}

	/// <summary>The messages that a friend wrote to the player and the player has not read.</summary>
	IEnumerable<JToken> Unread(int fromUserId)
	{
		return friends["messages"].Where(m => m["toUserId"] == null && (int)m["fromUserId"] == fromUserId && m["read"] == null);
	}

	/// <summary>A user as FriendData reads it.</summary>
	JObject FriendData(JToken user)
	{
		JObject leader = Master((int)user["leader"]["cardId"]);
		int userId = (int)user["userId"];
		return new JObject {
			{ "userId", userId }, { "level", user["level"] }, { "name", user["name"] }, { "appealComment", user["appealComment"] },
			{ "greetingFlag", user["greetingFlag"] }, { "leaderCardImg", leader["smallImg"] }, { "leaderCardAttr", leader["attr"] },
			{ "leaderCardRarity", leader["rarity"] }, { "isFollowing", Following(userId) }, { "isFollower", user["isFollower"] },
			{ "noReadNum", Unread(userId).Count() }, { "status", user["status"] },
		};
	}

	/// <summary>A user as UserStatusData reads it (another player's profile).</summary>
	JObject UserStatusOf(JToken user)
	{
		return new JObject {
			{ "userId", user["userId"] }, { "level", user["level"] }, { "experience", 0 }, { "name", user["name"] },
			{ "appealComment", user["appealComment"] }, { "status", user["status"] }, { "birthday", null },
		};
	}

	JObject FriendTop()
	{
		return new JObject {
			{ "followNum", player["following"].Count() }, { "followMaxNum", friends["followMax"] },
			{ "followerNum", Users().Count(u => (bool)u["isFollower"]) }, { "followerMaxNum", friends["followMax"] },
			{ "messagePossibility", true },
		};
	}

	/// <summary>?type=0 the users the player follows, ?type=1 the users who follow the player; a page of them.</summary>
	JObject FriendList(Request r)
	{
		bool followers = r.Int("type") == 1;
		int pageMax;
		JArray list = Page(People().Where(u => followers ? (bool)u["isFollower"] : Following((int)u["userId"])).Select(FriendData), r, out pageMax);
		if (list.Count == 0)
		{
			return Error(1, -1);
		}
		return Ok(followers ? "Follower" : "Following", list, "maxPage", pageMax, "FriendTopData", FriendTop());
	}

	JObject FriendDetail(Request r)
	{
		int userId = r.Int("friendId");
		JToken user = Person(userId);
		JObject userData;
		JObject status;
		if (user == null)
		{
			JObject leader = Master((int)Owned((int)player["decks"][(int)player["mainDeckNo"] - 1][0])["cardId"]);
			status = StatusReply();
			userData = new JObject {
				{ "id", UserId() }, { "status", status["status"] }, { "name", status["name"] }, { "appealComment", status["appealComment"] },
				{ "leaderCardImg", leader["smallImg"] }, { "leaderCardAttr", leader["attr"] }, { "leaderCardRarity", leader["rarity"] },
			};
		}
		else
		{
			JObject friend = FriendData(user);
			status = UserStatusOf(user);
			userData = new JObject {
				{ "id", userId }, { "status", user["status"] }, { "name", user["name"] }, { "appealComment", user["appealComment"] },
				{ "leaderCardImg", friend["leaderCardImg"] }, { "leaderCardAttr", friend["leaderCardAttr"] },
				{ "leaderCardRarity", friend["leaderCardRarity"] }, { "greetingFlag", user["greetingFlag"] },
			};
		}
		return Ok("User", userData, "UserStatus", status, "QuizRecord", new JArray(),
			"BattleRecord", new JObject { { "userId", userId }, { "battleCount", 0 }, { "winCount", 0 } },
			"PvnRecord", new JArray(), "userFollowingNum", player["following"].Count(), "following", Following(userId),
			"followering", user != null && (bool)user["isFollower"], "messagePossibility", true,
			"greetingFlag", user != null && (bool)user["greetingFlag"]);
	}

	/// <summary>Users to follow: those not followed yet, with the posted name in theirs when one is given; a page of them.</summary>
	JObject Candidates(Request r, string name)
	{
		int pageMax;
		JArray list = Page(People().Where(u => !Following((int)u["userId"])
			&& (name == null || ((string)u["name"]).IndexOf(name, StringComparison.OrdinalIgnoreCase) >= 0))
			.Select(FriendData), r, out pageMax);
		return Ok("FriendSelectData", list, "pageMax", pageMax);
	}

	JObject Follow(Request r)
	{
		JArray options = new JArray();
		foreach (int id in r.Ids("friendId"))
		{
			JToken user = Person(id);
			if (user == null)
			{
				return Error(-1, -5);
			}
			if (!Following(id))
			{
				((JArray)player["following"]).Add(id);
			}
			options.Add(new JObject { { "friendId", id.ToString() }, { "isFollowing", true }, { "isFollower", user["isFollower"] }, { "isGreeting", user["greetingFlag"] } });
		}
		return Ok("UserStatus", StatusReply(), "FriendTopData", FriendTop(), "FriendOptionData", options);
	}

	JObject Unfollow(Request r)
	{
		foreach (int id in r.Ids("friendId"))
		{
			player["following"].Where(f => (int)f == id).ToList().ForEach(f => f.Remove());
		}
		return Ok("UserStatus", StatusReply(), "FriendTopData", FriendTop());
	}

	/// <summary>Cheers the listed friends: each is marked as cheered, and the points of the cheer are given and told.</summary>
	JObject Greeting(Request r)
	{
		int cheered = 0;
		foreach (int id in r.Ids("friendIdList"))
		{
			JToken user = Person(id);
			if (user != null)
			{
				user["greetingFlag"] = true;
				cheered++;
			}
		}
		int points = cheered * (int)friends["cheerPoint"];
		Earn(new JObject { { "friendPoint", points } });
		return Ok("pointTotal", points);
	}

	/// <summary>Who the player may write to: the users the player follows, a page of them.</summary>
	JObject MessageTargets(Request r)
	{
		int pageMax;
		return Ok("UserMessageTargetList", Page(People().Where(u => Following((int)u["userId"])).Select(FriendData), r, out pageMax), "pageMax", pageMax);
	}

	/// <summary>The messages between the player and a friend, newest first, a page of them; the friend's are read from now
	/// on, and leave the player's unread count.</summary>
	JObject Messages(Request r)
	{
		int userId = r.Int("friendId");
		JToken user = Person(userId);
		JObject friend = FriendData(user);
		JObject self = StatusReply();
		JObject leader = Master((int)Owned((int)player["decks"][(int)player["mainDeckNo"] - 1][0])["cardId"]);
		List<JObject> list = new List<JObject>();
		foreach (JObject message in friends["messages"].Where(m => (int)m["fromUserId"] == userId || (int?)m["toUserId"] == userId))
		{
			bool mine = message["toUserId"] != null;
			JObject sent = (JObject)message.DeepClone();
			sent["fromName"] = mine ? self["name"] : user["name"];
			sent["fromLevel"] = mine ? self["level"] : user["level"];
			sent["leaderCardImg"] = mine ? leader["smallImg"] : friend["leaderCardImg"];
			sent["leaderCardAttr"] = mine ? leader["attr"] : friend["leaderCardAttr"];
			sent["leaderCardRarity"] = mine ? leader["rarity"] : friend["leaderCardRarity"];
			list.Add(sent);
		}
		List<JToken> read = Unread(userId).ToList();
		read.ForEach(m => m["read"] = true);
		Status()["messageTotalNum"] = Math.Max(0, (int)Status()["messageTotalNum"] - read.Count);
		int pageMax;
		JArray page = Page(list.OrderByDescending(m => (string)m["fromTime"]), r, out pageMax);
		return Ok("UserMessage", page, "pageMax", pageMax);
	}

	/// <summary>Keeps the posted message, to each posted friend.</summary>
	JObject SendMessage(Request r)
	{
		string text = Uri.UnescapeDataString(r.Get("message") ?? string.Empty);
		foreach (int id in r.Ids("friendId"))
		{
			((JArray)friends["messages"]).Add(new JObject {
				{ "fromUserId", UserId() }, { "toUserId", id }, { "fromMessage", text }, { "fromTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") } });
		}
		return Ok();
	}

	// ---- Facebook ----

	/// <summary>Links the posted Facebook account to the player.</summary>
	JObject FacebookConnect(Request r)
	{
		facebookAccount = r.Get("facebookAccount");
		return Ok("facebookAccount", facebookAccount);
	}

	/// <summary>The Facebook accounts the player has invited, "a,b".</summary>
	JObject FacebookInviteCheck(Request r)
	{
		return Ok("facebookAccounts", string.Join(",", invited));
	}

	/// <summary>Keeps the posted accounts as invited, and tells them back.</summary>
	JObject FacebookInvite(Request r)
	{
		string accounts = r.Get("facebookAccounts") ?? string.Empty;
		invited.AddRange(accounts.Split(',').Where(a => a.Length > 0 && !invited.Contains(a)));
		return Ok("facebookAccounts", accounts);
	}
}
