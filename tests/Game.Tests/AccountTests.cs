using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

// The transfer account: registered (by quiz from the options, by Google from the title's offer), its password and
// secret question changed, and used on a new phone (a data folder of its own) in the same server run. The player's
// birthday is set, so that the account's age check lets the adult through.
public class AccountTests : HostTest
{
	const string Accounts = "{\"getGoogleAccounts\": [{\"name\": \"alice@gmail.com\", \"key\": \"k1\"}, {\"name\": \"bob@gmail.com\", \"key\": \"k2\"}]}";

	public AccountTests() : base("ageset")
	{
	}

	// The dialogs' messages that the screen prints showed, in order.
	static string[] Dialogs(string output)
	{
		return Regex.Matches(output, "WindowNoHeader\n +Text \"([^\"]*)\"").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
	}

	// A new phone: no saved settings, the phone's answer file with its two Google accounts only.
	void NewPhone()
	{
		if (Directory.Exists(DataFolder)) Directory.Delete(DataFolder, true);
		Phone(Accounts);
	}

	[Fact]
	public void QuizAccountIsCheckedRegisteredChangedAndTakesThePlayerToANewPhone()
	{
		string output = PlayFromTheWorldMap(
			"tap Menu", "wait 1", "tap Option", "wait 1", "tap Account", "wait 1", "tap OK", "wait 2", "tap Quiz", "wait 1",
			"tap Send", "wait 1", "screen", "tap OK", "wait 1",
			"tap Mail", "type a@b", "tap Send", "wait 1", "screen", "tap OK", "wait 1",
			"tap Mail", "type alice@example.com", "tap Password", "type pass", "tap Send", "wait 1", "screen", "tap OK", "wait 1",
			"tap Password", "type secret1", "tap Password2", "type secret2", "tap Send", "wait 1", "screen", "tap OK", "wait 1",
			"tap Password2", "type secret1", "tap Send", "wait 1", "screen", "tap OK", "wait 1",
			"tap Caption", "tap SelectItem_2", "tap Send", "wait 1", "screen", "tap OK", "wait 1",
			"tap Answer", "type blue", "tap Send", "wait 1", "screen", "tap OK", "wait 1",
			"tap Account", "wait 1", "screen",
			"tap PasswordChange", "wait 1", "tap PasswordNow", "type wrong12", "tap PasswordNew", "type newpass",
			"tap PasswordNew2", "type newpass", "tap Send", "wait 1", "screen", "tap OK", "wait 1",
			"tap PasswordNow", "type secret1", "tap Send", "wait 1", "screen", "tap OK", "wait 1",
			"tap Account", "wait 1", "tap SecretChange", "wait 1", "tap Caption", "tap SelectItem_3",
			"tap Answer", "type green", "tap Send", "wait 1", "screen", "quit");

		Assert.Equal(new[] { "ADVANCED_ERROR_MAIL_EMPTY EMAIL", "ADVANCED_ERROR_MAIL_MIN EMAIL", "ADVANCED_ERROR_PASSWORD",
			"ADVANCED_ERROR_PASSWORD_COMPARE", "ADVANCED_ERROR_SECRET_Q", "ADVANCED_ERROR_SECRET_A", "ADVANCED_OK",
			"ADVANCED_PASSWORD_CHANGE_FAILED", "ADVANCED_PASSWORD_CHANGE_SUCCESS", "ADVANCED_SECRET_Q_CHANGE_SUCCESS" }, Dialogs(output));
		Assert.Contains("AdvancedConfirmQuiz(Clone)\n          Account \"alice@example.com\"", output);

		// The old password is refused on the new phone, the new one logs the player in.
		NewPhone();
		output = Play(null, "wait 3", "tap PhoneChange", "wait 1", "tap Quiz", "wait 1",
			"tap Mail", "type alice@example.com", "tap Password", "type secret1", "tap Send", "wait 1", "screen", "tap OK", "wait 1",
			"tap Password", "type newpass", "tap Send", "wait 1", "screen", "tap OK", "wait 4",
			"tap Next", "wait 4", "tap Screen", "wait 1", "tap OK", "wait 1", "tap Close", "wait 4", "screen", "quit");

		Assert.Equal(new[] { "ADVANCED_LOGIN_ERROR", "ADVANCED_LOGIN_OK" }, Dialogs(output));
		Assert.Contains("Name \"Player\"", LastScreen(output));
		Assert.DoesNotContain("PrologueMain", output);
	}

	[Fact]
	public void GoogleAccountIsRegisteredAtTheTitleGivenAPasswordAndTakesThePlayerToANewPhone()
	{
		NewPhone();
		string output = Play("player-token", "wait 4", "tap OK", "wait 2", "tap Google", "wait 1",
			"tap Send", "wait 1", "screen", "tap OK", "wait 1",
			"tap Caption", "tap SelectItem_2", "tap Send", "wait 1", "screen", "tap Yes", "wait 1", "screen", "tap OK", "wait 1",
			"tap Next", "wait 4", "tap Screen", "wait 1", "tap OK", "wait 1", "tap Close", "wait 4",
			"tap Menu", "wait 1", "tap Option", "wait 1", "tap Account", "wait 1", "screen",
			"tap PasswordChange", "wait 1", "tap Password", "type gpass12", "tap Password2", "type gpass12", "tap Send", "wait 1",
			"screen", "tap OK", "wait 1", "tap Account", "wait 1", "screen",
			"tap PasswordChange", "wait 1", "tap PasswordNow", "type wrong12", "tap PasswordNew", "type gpass34",
			"tap PasswordNew2", "type gpass34", "tap Send", "wait 1", "screen", "quit");

		Assert.Equal(new[] { "ADVANCED_ERROR_MAIL_EMPTY EMAIL", "ADVANCED_GOOGLE_RG_CONFIRM bob@gmail.com", "ADVANCED_GOOGLE_RG_SUCCESS", "ADVANCED_PASSWORD_GOOGLE_SUCCESS",
			"ADVANCED_PASSWORD_CHANGE_FAILED" }, Dialogs(output));
		Assert.Contains("Account \"bob@gmail.com\"\n          PasswordChange [tap] \"ADVANCED_PASSWORD_GOOGLE\"", output);
		Assert.Contains("PasswordChange [tap] \"ADVANCED_PASSWORD_CHANGE\"", output);

		// An account of the phone that was not registered is refused; the registered one logs the player in.
		NewPhone();
		output = Play(null, "wait 3", "tap PhoneChange", "wait 1", "tap Google", "wait 1",
			"tap Caption", "tap SelectItem_1", "tap Send", "wait 1", "screen", "tap OK", "wait 1",
			"tap Caption", "tap SelectItem_2", "tap Send", "wait 1", "screen", "tap OK", "wait 4", "screen", "quit");

		Assert.Equal(new[] { "ADVANCED_LOGIN_ERROR", "ADVANCED_LOGIN_OK" }, Dialogs(output));
		string title = LastScreen(output);
		Assert.Contains("Next [tap]", title);
		Assert.DoesNotContain("PhoneChange", title);
	}
}

// A player whose age isn't set: the account asks it first, and a child (under 13) goes straight to the quiz account,
// which asks the child's id instead of a mail.
public class ChildAccountTests : HostTest
{
	[Fact]
	public void ChildSetsTheAgeAndIsAskedTheChildsId()
	{
		string output = PlayFromTheWorldMap("tap Menu", "wait 1", "tap Option", "wait 1", "tap Account", "wait 1", "tap OK", "wait 2",
			"tap OK", "wait 1", "tap Year", "type 2016", "wait 1", "tap Month", "type 4", "wait 1", "tap Decide", "wait 2",
			"tap OK", "wait 2", "screen", "quit");

		string input = LastScreen(output);
		Assert.Contains("AdvancedInputQuiz(Clone)\n            MailHeader \"ADVANCED_INPUT_MIN_5 CHILD_ID\"", input);
		Assert.DoesNotContain("AdvancedMenu", output);
		Assert.DoesNotContain("CHILD_LOCK", output);
	}
}
