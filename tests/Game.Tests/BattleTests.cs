using System;
using System.IO;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The quiz battle, from the start: a quest's battle step, its quizzes, the cards' attacks and skills, the enemy's
// turns, the win back to the quest map and the loss.
public abstract class BattleTest : HostTest
{
	protected BattleTest(string serverData) : base(serverData)
	{
	}

	// A player who reads the quiz: "right" taps the answer that is right, "wrong" one that isn't.
	public class Player : Start
	{
		public override string Play(string server, string data, string token, string[] commands)
		{
			StringWriter output = new StringWriter();
			Console.SetOut(output);
			Host host = new Host(server, data, output);
			PlayerPrefs.SetString("token", token);
			PlayerPrefs.Save();
			host.Start();
			foreach (string command in commands)
			{
				output.WriteLine("> " + command);
				if (command == "right" || command == "wrong") host.Command("tap " + Answer(command == "right"));
				// the genres in turn, each answered right, until the battle is won
				for (int genre = 1, moves = 0; command == "win" && QuizManager.GetInstance() != null && QuizManager.GetInstance().state != QuizManager.State.Win && moves < 300; moves++)
				{
					if (QuizManager.GetInstance().state == QuizManager.State.GenreSelect) host.Command("tap Genre" + (genre++ % 4 + 1));
					if (QuizManager.GetInstance().state == QuizManager.State.Quiz) host.Command("tap " + Answer(true));
					host.Command("wait 0.5");
				}
				// the genres up (a network's answer may take a while), or a minute
				for (int moves = 0; command == "genres" && !Genres() && moves < 120; moves++) host.Command("wait 0.5");
				if (command != "right" && command != "wrong" && command != "win" && command != "genres") host.Command(command);
			}
			host.Quit();
			return output.ToString();
		}

		static bool Genres()
		{
			// a genre is taken once the panels are in place and the cards and the enemies are still, as
			// QuizManager.OnGenrePressed asks
			QuizManager quiz = QuizManager.GetInstance();
			if (quiz == null || quiz.state != QuizManager.State.GenreSelect || EnemyManager.GetInstance().IsAttacking()
				|| !EnemyManager.GetInstance().IsIdleOrDisableAll() || !DeckManager.GetInstance().IsAllIdle()) return false;
			foreach (GameObject panel in quiz.genrePanel) if (!panel.GetComponent<EX2D_Button>().ButtonEnable) return false;
			return true;
		}

		static string Answer(bool right)
		{
			string answer = QuizManager.GetInstance().currentQuiz.answer[0];
			foreach (Object found in Object.FindSceneObjectsOfType(typeof(SysFontText)))
			{
				SysFontText label = (SysFontText)found;
				Transform panel = label.transform.parent;
				if (panel.parent.name == "Quiz_Answers4(Clone)" && label.Text.Length > 0 && (label.Text == answer) == right) return panel.name;
			}
			return null;
		}
	}

	// The screens of a start from the world map to the first battle of a quest of the area's stage (1 the meadow, 2
	// the bridge), with Bob's help, then the battle's commands.
	protected string[] PlayBattle(int stage, string quest, params string[] commands)
	{
		string[] start = { "tap harbor_on", "wait 4", "tap Stage#" + stage, "wait 3", "tap " + quest, "wait 2", "tap Bob", "wait 2",
			"seed 1", "tap Yes", "genres" };
		return Screens(Play<Player>("player-token", QuestTests.Commands(ToTheWorldMap, start, commands)));
	}
}

public class WonBattleTests : BattleTest
{
	public WonBattleTests() : base("battle")
	{
	}

	// Right answers from the genres: the cards attack and the slime falls; the Quick skill, charged by two right
	// answers, asks before it fires; the battle won, the quest map goes on.
	[Fact]
	public void RightAnswersFromTheGenresDefeatTheEnemyAndTheQuestGoesOn()
	{
		string[] screens = PlayBattle(1, "Slime Hunt",
			"tap Genre1", "wait 4", "right", "wait 3.5", "screen", "genres",
			"tap Genre2", "wait 4", "right", "genres",
			"tap Card3/Card/Body", "wait 1", "screen", "tap Yes", "genres",
			"win", "wait 5", "screen");

		Assert.Contains("DamageFont(Clone)", screens[0]);
		Assert.Contains("Header \"Quick\"", screens[1]);
		Assert.DoesNotContain("BattleUI(Clone)", screens[2]);
		Assert.Contains("Quest(Clone)", screens[2]);
	}
}

public class LostBattleTests : BattleTest
{
	public LostBattleTests() : base("battle")
	{
	}

	// Wrong answers give the dragon its turns; its breath burns the team and the game is over. A continue spends
	// the player's one crystal and revives the team; at the next game over, with no crystal left, the continue is
	// refused (the shop is offered), and giving up leaves for the area.
	[Fact]
	public void GameOverContinuesForACrystalThenWithoutOneGivesUpToTheArea()
	{
		string[] screens = PlayBattle(2, "The Bridge",
			"tap Genre1", "wait 4", "wrong", "genres", "tap Genre1", "wait 4", "wrong", "wait 3", "screen", "wait 1", "screen", "wait 6", "screen",
			"tap Yes", "genres", "screen",
			"tap Genre1", "wait 4", "wrong", "genres", "tap Genre1", "wait 4", "wrong", "wait 10", "screen",
			"tap Yes", "wait 1", "screen", "tap No", "wait 1", "screen", "tap No", "wait 1", "tap Yes", "wait 1", "screen", "tap OK", "wait 5", "screen");

		Assert.Contains("Name \"ENEMY_SKILL_MultipleAttack\"", screens[0]);
		Assert.Contains("DamageFont(Clone)", screens[1]);
		Assert.Contains("Text \"CONTINUE_BODY 1\"", screens[2]);
		Assert.Contains("Genre1 [tap]", screens[3]);
		Assert.DoesNotContain("Dialog(Clone)", screens[3]);
		Assert.Contains("Text \"CONTINUE_BODY 0\"", screens[4]);
		Assert.Contains("Text \"STAGE_NO_CRYSTAL\"", screens[5]);
		Assert.Contains("Text \"CONTINUE_BODY 0\"", screens[6]);
		Assert.Contains("Text \"TIPS_00\"", screens[7]);
		Assert.Contains("Area(Clone)", screens[8]);
		Assert.DoesNotContain("BattleUI(Clone)", screens[8]);
	}
}

public class TutorialBattleTests : BattleTest
{
	public TutorialBattleTests() : base("battletutorial")
	{
	}

	// In the tutorial's battles the game is never over: the fallen team hears a talk, then is revived.
	[Fact]
	public void TutorialBattleRevivesTheFallenTeamAfterATalk()
	{
		string[] screens = PlayBattle(2, "The Bridge",
			"tap Genre1", "wait 4", "wrong", "genres", "tap Genre1", "wait 4", "wrong", "wait 10", "screen", "tap Talk", "wait 3", "screen");

		Assert.Contains("Message \"quest\"", screens[0]);
		Assert.DoesNotContain("CONTINUE_HEAD", screens[0]);
		Assert.Contains("Genre1 [tap]", screens[1]);
		Assert.DoesNotContain("Dialog(Clone)", screens[1]);
	}
}

public class GuardSkillBattleTests : BattleTest
{
	public GuardSkillBattleTests() : base("guardskill")
	{
	}

	// A right answer invokes the cards' Guard answer skill, which has no label to show: the battle goes on to the
	// genres with no exception on the screen.
	[Fact]
	public void AGuardAnswerSkillShowsNoLabelAndTheBattleGoesOn()
	{
		string[] screens = PlayBattle(1, "Slime Hunt", "tap Genre1", "wait 4", "right", "genres", "screen");

		Assert.Contains("Genre1 [tap]", screens[0]);
		Assert.DoesNotContain("Exception", screens[0]);
	}

	// The cards' awakened Guard takes 10% off the slime's hit; their Guts, whose survival chance is in the same
	// field as the Guard's attributes, takes nothing off.
	[Fact]
	public void AnAwakenedGuardTakesOnlyItsOwnRatioOffTheEnemysHit()
	{
		string[] screens = PlayBattle(1, "Slime Hunt", "tap Genre1", "wait 4", "wrong", "genres", "tap Genre1", "wait 4", "wrong",
			"wait 3.5", "screen");

		Assert.Contains("DamageFont(Clone) \"22\"", screens[0]);
	}
}
