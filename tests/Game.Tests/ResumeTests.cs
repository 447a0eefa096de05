using System.Linq;
using Xunit;

// A quest, a battle or a tournament match quit in the middle is resumed at the next start with the same data folder,
// against the same server run.
public class ResumeTests : HostTest
{
	// A quest quit while its treasure's money is counted goes on past the treasure at the next start, with the money,
	// to its result, which the server pays for the quest it gave and the treasure found.
	[Fact]
	public void AQuestQuitAtItsTreasureGoesOnToItsResult()
	{
		PlayFromTheWorldMap(QuestTests.Commands(QuestTests.ToTheDeck,
			new[] { "tap Yes", "wait 7", "tap 1", "tap 2", "tap 3", "tap 4", "wait 3", "quit" }));
		string[] screens = Screens(Play("player-token", "seed 1", "wait 2", "screen", "tap DEBUG ON", "tap Auto Play",
			"wait 30", "tap Talk", "wait 60", "screen", "quit"));

		Assert.Contains("Quest \"Bridge Toll\"", screens[0]);
		Assert.Contains("Count \"x 150\"", screens[0]);
		Assert.DoesNotContain("SortQuiz", screens[0]);
		Assert.Contains("Money \"450\"", screens[1]);
		Assert.Contains("Exp \"600\"", screens[1]);
	}
}

// A battle quit in the middle of a quiz: the next start puts the battle back with its enemy's HP, and the quiz counts
// as a missed turn, on which the enemy's attack comes.
public class BattleResumeTests : BattleTest
{
	public BattleResumeTests() : base("battle")
	{
	}

	// A player who tells, after the commands, the HP of the battle's enemy and of the deck's cards together.
	public class TellsTheHp : Player
	{
		public override string Play(string server, string data, string token, string[] commands)
		{
			return base.Play(server, data, token, commands) + "HP " + EnemyManager.GetInstance().enemys[0].GetHP() + " "
				+ DeckManager.GetInstance().cards.Sum(card => card.GetHP());
		}
	}

	[Fact]
	public void ABattleQuitInAQuizComesBackWithItsEnemysHpAndAMissedTurn()
	{
		string quit = Play<TellsTheHp>("player-token", ToTheWorldMap.Concat(new[] { "tap harbor_on", "wait 4", "tap Stage#1", "wait 3",
			"tap Slime Hunt", "wait 2", "tap Bob", "wait 2", "seed 1", "tap Yes", "genres", "tap Genre1", "wait 4", "right", "genres",
			"tap Genre1", "wait 4", "screen" }).ToArray());
		string resumed = Play<TellsTheHp>("player-token", "wait 5", "screen");

		Assert.Contains("Question", LastScreen(quit));
		Assert.Contains("Turn \"1\"", LastScreen(quit));
		Assert.DoesNotContain("Question", LastScreen(resumed));
		Assert.Contains("Genre1 [tap]", LastScreen(resumed));
		Assert.Contains("Turn \"2\"", LastScreen(resumed));
		string[] before = Hp(quit).Split(' '), after = Hp(resumed).Split(' ');
		Assert.NotEqual("800", before[1]);
		Assert.Equal(before[1], after[1]);
		Assert.True(int.Parse(after[2]) < int.Parse(before[2]));
	}

	static string Hp(string output)
	{
		return output.Substring(output.LastIndexOf("HP ", System.StringComparison.Ordinal));
	}
}

// A tournament match quit at its members and again in its first battle: each next start puts it back there, and the
// match goes on to its standings with the rivals.
public class TournamentResumeTests : HostTest
{
	[Fact]
	public void AMatchQuitAtItsMembersAndInItsBattleGoesOnToItsStandings()
	{
		PlayFromTheWorldMap("tap Tournament", "wait 4", "tap Entry", "wait 4", "tap Start", "wait 1", "tap Yes", "wait 5", "quit");
		string members = Play("player-token", "wait 8", "screen", "tap Next", "wait 12", "screen", "quit");
		string[] screens = Screens(Play("player-token", "seed 1", "wait 8", "screen", "tap DEBUG ON", "tap Auto Play", "wait 30", "screen",
			"quit"));

		Assert.Contains("GuildPvNMember(Clone)", Screens(members)[0]);
		Assert.Contains("Name \"Alice\"", Screens(members)[0]);
		Assert.Contains("BattleUI(Clone)", Screens(members)[1]);
		Assert.Contains("BattleUI(Clone)", screens[0]);
		Assert.Contains("PvnResult(Clone)", screens[1]);
		Assert.Contains("Name \"Alice\"", screens[1]);
		Assert.Contains("Name \"Bob\"", screens[1]);
	}
}

// The save read at the start: one that says a battle was left but holds nothing of its quest fails to load, which is
// fatal, and OK goes to the title; one written by an app older than 1.2.7 is not read at all.
public class BrokenSaveTests : HostTest
{
	// A start whose data folder holds a save of a battle left, of the app version named, and nothing of its quest.
	public class BattleSavedWithoutItsQuest : Start
	{
		protected virtual string Version { get { return "1.5.5"; } }

		public override string Play(string server, string data, string token, string[] commands)
		{
			UnityEngine.EngineHost.DataPath = data;
			Game.SaveData.SetInt("HAS_SAVEDATA", 2);
			Game.SaveData.SetString("APP_VERSION_NAME", Version);
			Game.SaveData.Save();
			return base.Play(server, data, token, commands);
		}
	}

	public class BattleSavedByAnOlderApp : BattleSavedWithoutItsQuest
	{
		protected override string Version { get { return "1.2.6"; } }
	}

	[Fact]
	public void ASaveThatFailsToLoadIsFatalAndOneOfAnOlderAppIsNotRead()
	{
		string[] fatal = Screens(Play<BattleSavedWithoutItsQuest>("player-token", "wait 2", "screen", "tap OK", "wait 3", "screen", "quit"));
		string older = Play<BattleSavedByAnOlderApp>("player-token", "wait 3", "screen", "quit");

		Assert.Contains("FATAL_ERROR", fatal[0]);
		Assert.Contains("TitleMain(Clone)", fatal[1]);
		Assert.Contains("TitleMain(Clone)", LastScreen(older));
		Assert.DoesNotContain("FATAL_ERROR", older);
	}
}
