/// <summary>
/// Saves only the purchase stopper flag.
/// </summary>
public class SetStopperFlagAction : SetOptionSettingsAction
{
	public SetStopperFlagAction() : base()
	{
	}

	public override void request2Server()
	{
		this.url = HOST + "/user/setstopperflag";
		this.openConnection();
	}
}
