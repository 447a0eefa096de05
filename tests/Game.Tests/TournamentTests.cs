using Xunit;

// The Tournament tab (the guild screen): the tournament's opponents and members, the event's ranking, history and rules.
public class TournamentTests : HostTest
{
	// The guild screen with the event, the tournament's league and rewards, and its members once the match is entered.
	[Fact]
	public void TheTournamentIsEnteredWithItsOpponents()
	{
		string[] screens = MenuTests.Screens(PlayFromTheWorldMap("tap Tournament", "wait 4", "screen", "tap Entry", "wait 4", "screen",
			"tap Start", "wait 1", "tap Yes", "wait 5", "screen", "quit"));

		Assert.Contains("Message \"Welcome to the guild. Ready for a match?\"", screens[0]);
		Assert.Contains("Point \"200\"", screens[0]);
		Assert.Contains("GuildEventNumber(Clone) <number_2>", screens[0]);
		Assert.Contains("Reward <bonus_crystal>", screens[0]);
		Assert.Contains("Rank \"Beginner\"", screens[1]);
		Assert.Contains("NextRank \"Two more wins to the Silver League\"", screens[1]);
		Assert.Contains("Reward1 \"SYS_CRYSTAL_UNION 3\"", screens[1]);
		Assert.Contains("Reward3 \"SYS_FP_UNION_LONG 50\"", screens[1]);
		Assert.Contains("Cost \"PVN_COST 5\"", screens[1]);
		Assert.Contains("GuildPvNMember(Clone)", screens[2]);
		Assert.Contains("Name \"Player\"", screens[2]);
		Assert.Contains("Name \"Alice\"", screens[2]);
		Assert.Contains("Name \"Bob\"", screens[2]);
		Assert.Contains("Next [tap]", screens[2]);
	}

	// The day's ranking with the player's own place, the event's, the history (the event the player is not ranked in
	// left out) and back to the ranking; the rules' page.
	[Fact]
	public void RankingHistoryAndRules()
	{
		string output = PlayFromTheWorldMap("tap Tournament", "wait 4", "tap Ranking", "wait 4", "screen", "tap Total", "wait 3", "screen",
			"tap History", "wait 4", "screen", "tap Back", "wait 4", "screen", "tap Back", "wait 4", "tap Rules", "wait 1", "quit");
		string[] screens = MenuTests.Screens(output);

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

// The event's rewards waiting at the guild come one after another: for points reached, the day's place and the event's.
public class TournamentRewardTests : HostTest
{
	public TournamentRewardTests() : base("guildrewards")
	{
	}

	[Fact]
	public void TheEventsRewardsComeInTurn()
	{
		string[] screens = MenuTests.Screens(PlayFromTheWorldMap("tap Tournament", "wait 4", "screen", "tap OK", "wait 3", "tap OK",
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
