using Xunit;

// The Tournament tab (the guild screen): the tournament's opponents and members, the event's ranking, history and rules.
public class TournamentTests : HostTest
{
	// The guild with its event, the league's rewards and the members, then the match, played with the debug overlay's
	// Auto Play: the standings after each battle, the league's result and its reward, the event's points, place and
	// the time left counted down, and back at the guild the server's kept points, crystals and stamina.
	[Fact]
	public void TheMatchIsPlayedFromTheGuildBackToIt()
	{
		string[] screens = Screens(PlayFromTheWorldMap("tap DEBUG ON", "tap Auto Play", "tap Tournament", "wait 4", "screen",
			"tap Entry", "wait 4", "screen", "tap Start", "wait 1", "tap Yes", "wait 5", "screen", "tap Next", "wait 30", "screen",
			"tap Next", "wait 30", "screen", "tap Next", "wait 10", "tap OK", "wait 10", "screen", "tap OK", "wait 5", "screen",
			"wait 3", "screen", "tap OK", "wait 5", "screen", "quit"));

		Assert.Contains("Message \"Welcome to the guild. Ready for a match?\"", screens[0]);
		Assert.Contains("Point \"200\"", screens[0]);
		Assert.Contains("GuildEventNumber(Clone) <number_2>", screens[0]);
		Assert.Contains("Rank \"Beginner\"", screens[1]);
		Assert.Contains("NextRank \"Two more wins to the Silver League\"", screens[1]);
		Assert.Contains("Reward1 \"SYS_CRYSTAL_UNION 3\"", screens[1]);
		Assert.Contains("Cost \"PVN_COST 5\"", screens[1]);
		Assert.Contains("Name \"Alice\"", screens[2]);
		Assert.Contains("Name \"Bob\"", screens[2]);
		Assert.Contains("Next [tap]", screens[2]);
		Assert.Contains("Before \"-\"", screens[3]);
		Assert.Contains("Rank <tournament_ranking3>", screens[3]);
		Assert.Contains("<tournament_resultsFinal_title 1>", screens[4]);
		Assert.Contains("Before \"PVN_ORDER 1st\"", screens[4]);
		Assert.Contains("Title \"Beginner League\"", screens[5]);
		Assert.Contains("PointUp \"30\"", screens[5]);
		Assert.Contains("ToNext \"70\"", screens[5]);
		Assert.Contains("Reward \"SYS_CRYSTAL_UNION 3\"", screens[5]);
		Assert.Contains("Value \"50\"", screens[6]);
		Assert.Contains("Value \"250\"", screens[6]);
		Assert.Contains("Suffix \"nd\"", screens[6]);
		Assert.Contains("Rest \"26:29:", screens[6]);
		Assert.NotEqual(Rest(screens[6]), Rest(screens[7]));
		Assert.Contains("Point \"250\"", screens[8]);
		Assert.Contains("GuildEventNumber(Clone) <number_2>", screens[8]);
		Assert.Contains("Crystal \"13\"", screens[8]);
		Assert.Contains("Stamina \"25/30\"", screens[8]);
	}

	// The event result's time left, as shown.
	static string Rest(string screen)
	{
		int at = screen.IndexOf("Rest \"", System.StringComparison.Ordinal);
		return screen.Substring(at, screen.IndexOf('\n', at) - at);
	}

	// The day's ranking with the player's own place, the event's, the history (the event the player is not ranked in
	// left out) and back to the ranking; the rules' page.
	[Fact]
	public void RankingHistoryAndRules()
	{
		string output = PlayFromTheWorldMap("tap Tournament", "wait 4", "tap Ranking", "wait 4", "screen", "tap Total", "wait 3", "screen",
			"tap History", "wait 4", "screen", "tap Back", "wait 4", "screen", "tap Back", "wait 4", "tap Rules", "wait 1", "quit");
		string[] screens = Screens(output);

		Assert.Contains("Suffix <us_guild_ranking_nd>", screens[0]);
		Assert.Contains("Point \"300 SYS_RANK_POINT_UNIT\"", screens[0]);
		Assert.Contains("Point \"200 SYS_RANK_POINT_UNIT\"", screens[0]);
		Assert.DoesNotContain("Bob", screens[0]);
		Assert.Contains("Suffix <us_guild_ranking_rd>", screens[1]);
		Assert.Contains("Name \"Bob\"", screens[1]);
		Assert.Contains("Point \"900 SYS_RANK_POINT_UNIT\"", screens[1]);
		Assert.Contains("Date \"2015-04-01\"", screens[2]);
		Assert.Contains("Date \"2014-12-01\"", screens[2]);
		Assert.DoesNotContain("2014-10-01", screens[2]);
		Assert.Contains("GuildEventRanking(Clone)", screens[3]);
		Assert.Contains("WebView: http://127.0.0.1:", output);
		Assert.Contains("/help/list?", output);
	}
}

// A rival faster than the player (one answer a battle): the match's place is second, with the league's second reward;
// the event's points won pass the day's first, so the event's place and the day's ranking show the player first.
public class TournamentPlaceTests : HostTest
{
	public TournamentPlaceTests() : base("fastrival")
	{
	}

	[Fact]
	public void ThePlacesFollowTheStandingsAndThePoints()
	{
		string[] screens = Screens(PlayFromTheWorldMap("tap DEBUG ON", "tap Auto Play", "tap Tournament", "wait 4", "tap Entry",
			"wait 4", "tap Start", "wait 1", "tap Yes", "wait 5", "tap Next", "wait 30", "tap Next", "wait 30", "tap Next", "wait 10",
			"tap OK", "wait 10", "screen", "tap OK", "wait 5", "screen", "tap OK", "wait 5", "tap Ranking", "wait 4", "screen", "quit"));

		Assert.Contains("Order <logo_juni02>", screens[0]);
		Assert.Contains("PointUp \"20\"", screens[0]);
		Assert.Contains("Reward \"SYS_MONEY_UNION 500\"", screens[0]);
		Assert.Contains("Suffix \"st\"", screens[1]);
		Assert.Contains("Suffix <us_guild_ranking_st>", screens[2]);
		Assert.Contains("Point \"250 SYS_RANK_POINT_UNIT\"", screens[2]);
		Assert.Contains("Point \"220 SYS_RANK_POINT_UNIT\"", screens[2]);
	}
}

// The event's rewards waiting at the guild come one after another: for points reached, the day's place and the event's.
public class TournamentRewardTests : HostTest
{
	public TournamentRewardTests() : base("guildrewards")
	{
	}

	[Fact]
	public void TheEventsRewardsComeInTurn()
	{
		string[] screens = Screens(PlayFromTheWorldMap("tap Tournament", "wait 4", "screen", "tap OK", "wait 3", "tap OK",
			"wait 3", "screen", "tap OK", "wait 3", "screen", "tap Close", "wait 2", "screen", "quit"));

		Assert.Contains("Rank \"100SYS_RANK_POINT_UNIT\"", screens[0]);
		Assert.Contains("Text \"PVN_EV_PRESENT_SCORE\"", screens[0]);
		Assert.Contains("Date \"4/1\"", screens[1]);
		Assert.Contains("Rank \"RESULT_ORDER 2\"", screens[1]);
		Assert.Contains("Evaluation <moji_excellent>", screens[1]);
		Assert.Contains("Article <moji_kikan>", screens[2]);
		Assert.Contains("Rank \"RESULT_ORDER 3\"", screens[2]);
		Assert.DoesNotContain("GuildEventDialog", screens[3]);
	}
}

// A player with no stamina and no crystal is refused the match: the crystal refill offers the shop, and No goes back.
public class TournamentStaminaTests : HostTest
{
	public TournamentStaminaTests() : base("nostamina")
	{
	}

	[Fact]
	public void TheMatchIsRefusedWithoutStamina()
	{
		string[] screens = Screens(PlayFromTheWorldMap("tap Tournament", "wait 4", "tap Entry", "wait 4", "tap Start", "wait 1",
			"tap Yes", "wait 3", "screen", "tap Yes", "wait 3", "screen", "tap No", "wait 3", "screen", "quit"));

		Assert.Contains("Text \"STAGE_ERROR_MP 0\"", screens[0]);
		Assert.Contains("Text \"STAGE_NO_CRYSTAL\"", screens[1]);
		Assert.DoesNotContain("Dialog(Clone)", screens[2]);
		Assert.Contains("Start [tap]", screens[2]);
		Assert.DoesNotContain("GuildPvNMember", screens[2]);
	}
}
