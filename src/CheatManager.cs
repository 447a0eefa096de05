using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Singleton that holds debug log lines in memory. Callers add to the list directly through
/// logList.
/// </summary>
public class CheatManager : EL_Singleton<CheatManager>
{
	List<string>	_logList = new List<string>();
	
	public List<string> logList{ get { return _logList; } }
	
	protected override void Initialize()
	{
	}
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// Clears the shared list in place, so anyone holding a reference to it sees it empty.
	/// </summary>
	public void SendLogListClear( ){
		logList.Clear();
	}
}
