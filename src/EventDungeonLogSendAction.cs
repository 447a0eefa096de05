/*
 * Reuses BattleLogSendAction as it is, except that the log is posted to /battlelog/dungeon.
 */
using UnityEngine;

public class EventDungeonLogSendAction : BattleLogSendAction
{
	public EventDungeonLogSendAction() : base()
	{
	}

	public override void request2Server()
	{
		this.url = HOST + "/battlelog/dungeon";
		this.openConnection();
	}
}
