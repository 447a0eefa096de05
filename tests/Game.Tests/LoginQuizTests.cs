using Xunit;

// The login quiz of the world map and the list of its rewards, from the start.
public class LoginQuizTests : HostTest
{
	// The right answer counts and gives its reward; once answered, the quiz is not offered again (the server keeps it).
	[Fact]
	public void RightAnswerCountsAndTheQuizIsNotOfferedAgain()
	{
		string[] screens = Screens(PlayFromTheWorldMap("tap LoginQuiz", "wait 2", "screen", "tap Jupiter", "wait 1", "screen",
			"wait 3", "tap Quest", "wait 4", "screen", "quit"));

		Assert.Contains("QuizText \"Which is the largest planet?\"", screens[0]);
		Assert.Contains("[tap] \"Saturn\"", screens[0]);
		Assert.Contains("CorrectTotal \"1\"", screens[1]);
		Assert.Contains("Reward \"SYS_CRYSTAL_UNION 1\"", screens[1]);
		Assert.Contains("WorldMenu(Clone)", screens[2]);
		Assert.DoesNotContain("LoginQuizUI", screens[2]);
		Assert.DoesNotContain("LoginQuiz [tap]", screens[2]);
	}

	[Fact]
	public void WrongAnswerGetsTheConsolationReward()
	{
		string screen = LastScreen(PlayFromTheWorldMap("tap LoginQuiz", "wait 2", "tap Saturn", "wait 1", "screen", "quit"));

		Assert.Contains("CorrectTotal \"0\"", screen);
		Assert.Contains("Reward \"SYS_MONEY_UNION 100\"", screen);
	}

	// The rewards list: the two rewards not yet won (money, crystals and friend points by their icon, a card by its
	// frame), none won yet.
	[Fact]
	public void RewardListShowsTheServersRewards()
	{
		string[] screens = Screens(PlayFromTheWorldMap("tap Menu", "wait 1", "tap LoginQuizReward", "wait 2", "screen",
			"tap Complete", "wait 1", "screen", "quit"));

		Assert.Contains("GetCount \"0\"", screens[0]);
		Assert.Contains("RewardMain \"Answer 3 login quizzes right\"", screens[0]);
		Assert.Contains("Item <present_crystal>", screens[0]);
		Assert.Contains("RewardMain \"Answer 10 login quizzes right\"", screens[0]);
		Assert.Contains("Frame <own_frame1>", screens[0]);
		Assert.Contains("Page \"1/1\"", screens[0]);
		Assert.Contains("NotFound \"COLLECT_REWARD_COMPLETE_NONE\"", screens[1]);
	}
}

// Two right answers so far: the third reaches the first reward's count, so the list shows it won, and the player
// gets its crystal with the quiz's own.
public class LoginQuizCountRewardTests : HostTest
{
	public LoginQuizCountRewardTests() : base("quizrewards")
	{
	}

	[Fact]
	public void TheRewardWhoseCountIsReachedIsWonAndGiven()
	{
		string[] screens = Screens(PlayFromTheWorldMap("tap LoginQuiz", "wait 2", "tap Jupiter", "wait 4", "tap Quest", "wait 4",
			"tap Menu", "wait 1", "tap LoginQuizReward", "wait 2", "screen", "tap Complete", "wait 1", "screen", "quit"));

		Assert.Contains("Crystal \"12\"", screens[0]);
		Assert.Contains("GetCount \"3\"", screens[0]);
		Assert.DoesNotContain("Answer 3 login quizzes right", screens[0]);
		Assert.Contains("RewardMain \"Answer 3 login quizzes right\"", screens[1]);
		Assert.DoesNotContain("Answer 10 login quizzes right", screens[1]);
	}
}

// With no quiz today the server answers -3, which is no error: the quiz and its rewards are not offered.
public class NoLoginQuizTests : HostTest
{
	public NoLoginQuizTests() : base("noquiz")
	{
	}

	[Fact]
	public void NoQuizIsNoError()
	{
		string[] screens = Screens(PlayFromTheWorldMap("screen", "tap Menu", "wait 1", "screen", "quit"));

		Assert.Contains("WorldMenu(Clone)", screens[0]);
		Assert.DoesNotContain("LoginQuiz [tap]", screens[0]);
		Assert.DoesNotContain("NETWORK_ERROR", screens[0]);
		Assert.DoesNotContain("LoginQuizReward [tap]", screens[1]);
	}
}
