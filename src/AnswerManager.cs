using UnityEngine;

/// <summary>
/// A singleton with no behaviour of its own yet.
/// </summary>
public class AnswerManager : EL_Singleton<AnswerManager> {
		
		// Use this for initialization
		protected override void Initialize ()
		{
		}

		// Update is called once per frame
		void Update () {
		
		}
		
}
