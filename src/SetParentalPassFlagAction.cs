/// <summary>
/// Saves only the parental password flag.
/// </summary>
public class SetParentalPassFlagAction : SetOptionSettingsAction
{
	public SetParentalPassFlagAction() : base()
	{
	}

	public override void request2Server()
	{
		this.url = HOST + "/parentalpassword/setflag";
		this.openConnection();
	}
}
