/*
 * Each test builds a data object from literal JSON text and checks the fields it read. The quiz
 * test also writes the quiz out with QuizDataToJson, prints that as text, and reads it back with
 * JsonToQuizData.
 */
using System.Collections.Generic;
using Xunit;

// JSON text read into the game's data classes through JSONObject.
[Collection("Engine")]
public class JsonDataTests
{
	[Fact]
	public void StoryInfoReadsTheFieldsOfItsKind()
	{
		// Kind 0 reads as AREA, the StageID array becomes a list, and the numbers for TutorialID
		// and StageState are taken as their enums.
		Game.Story.Info area = new Game.Story.Info("{\"Kind\":0,\"TutorialID\":46,\"FileName\":\"ex_3_02_clear\",\"StageID\":[0, 1],\"StageState\":3}");
		Assert.Equal(Game.Story.Info.Kind.AREA, area.m_Kind);
		Assert.Equal((Consts.TUTORIAL_ID)46, area.m_TutorialID);
		Assert.Equal("ex_3_02_clear", area.m_FileName);
		Assert.Equal(new List<int> { 0, 1 }, area.m_StageID);
		Assert.Equal((Consts.PROGRESS)3, area.m_StageState);

		// Spaces around keys and colons read the same; this kind reads QuestID, and with no
		// StageID key m_StageID stays null.
		Game.Story.Info boss = new Game.Story.Info("{ \"Kind\" : 2, \"TutorialID\" : 43, \"FileName\" : \"ex_2_10_boss_after\", \"QuestID\" : 78 }");
		Assert.Equal(Game.Story.Info.Kind.BOSS_AFTER, boss.m_Kind);
		Assert.Equal(78, boss.m_QuestID);
		Assert.Null(boss.m_StageID);
	}

	[Fact]
	public void StoryInfoWithoutItsStageListIsInvalid()
	{
		// Kind 4 without its StageID list is read as INVALID, while the BOSS_AFTER info above is
		// kept without one.
		Game.Story.Info info = new Game.Story.Info("{\"Kind\":4,\"TutorialID\":33,\"FileName\":\"ex_1_07_open\",\"StageState\":1}");
		Assert.Equal(Game.Story.Info.Kind.INVALID, info.m_Kind);
	}
}

// A quiz as the server sends it, then through the local form the battle save keeps it in.
public class QuizDataJsonTests
{
	[Fact]
	public void QuizFromTheServerComesBackFromItsSavedForm()
	{
		QuizData quiz = new QuizData();
		// The server sends id as the string "12", and genreId 3 reads as Rikei.
		quiz.json2Quiz(new JSONObject("{\"id\":\"12\",\"quizText\":\"Q\\u3042\",\"genreId\":3,\"difficulty\":2,\"answer1\":\"A\",\"answer2\":\"B\",\"answer3\":\"C\",\"answer4\":\"D\",\"type\":1,\"answerRatio\":40}"));
		Assert.Equal("Q\u3042", quiz.text);
		Assert.Equal(QuizData.Genre.Rikei, quiz.genre);
		// A newline in the text and a time limit are set after reading, so the saved form is
		// checked on values the server text did not hold.
		quiz.text += "\nline";
		quiz.timelimit = 9;

		QuizData saved = new QuizData();
		saved.JsonToQuizData(new JSONObject(quiz.QuizDataToJson().print()));
		// The id comes back as the number 12.
		Assert.Equal(12, saved.id);
		Assert.Equal("Q\u3042\nline", saved.text);
		Assert.Equal(QuizData.Genre.Rikei, saved.genre);
		Assert.Equal(2, saved.difficulty);
		Assert.Equal(40, saved.answerRatio);
		Assert.Equal(9, saved.timelimit);
		Assert.Equal(new[] { "A", "B", "C", "D" }, saved.answer);
	}
}
