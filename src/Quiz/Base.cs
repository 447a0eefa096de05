/*
 * Holds what the quiz answer layouts share: the abstract lifecycle and query members, a press
 * handler that turns a panel name into a selection index, and the circle and cross mark
 * animations. Each subclass decides in AddSelectID whether a press counts, and the handler plays
 * the select sound only when it does.
 */
using System.Collections.Generic;
using UnityEngine;
namespace Quiz
{
	/// <summary>
	/// 回答等の共通部分
	/// </summary>
	public abstract class Base :MonoBehaviour
	{
		/// <summary>
		/// 問い合わせ
		/// </summary>
		private static Dictionary<string, int>	qa;

		#region abstract
		public abstract void	EnterAnswers();
		public abstract void	EscapeAnswers();
		public abstract void	OnEntry();
		public abstract void	OnAnswer( bool is_collect );
		public abstract void	OnTimeUp();
		public abstract void	Setup( QuizData data );
		public abstract bool	AddSelectID(int select_id);
		public abstract void	Correct();
		public abstract List<GameObject> GetSSAnswerTargetList();

		public abstract int GetActiveAnswersNum();
		public abstract int GetCorrectAnswersNum();
		#endregion

		/// <summary>
		/// Default for layouts that do not override it: the result is never settled.
		/// </summary>
		public virtual Answers.CorrectState	GetCorrectState()
		{
			return Answers.CorrectState.Unsettled;
		}

		/// <summary>
		/// Ignored unless QuizManager is in the Quiz state. The names "Answer1" to "Answer8" map to
		/// indices 0 to 7, and any other name falls back to 0.
		/// </summary>
		private	void	OnAnswerPressed (EX2D_Button button)
		{
			if (QuizManager.GetInstance().state != QuizManager.State.Quiz) return;

			int selectID = 0;
	
			switch (button.name)
			{
			case "Answer1":	selectID = 0; break;
			case "Answer2":	selectID = 1; break;
			case "Answer3":	selectID = 2; break;
			case "Answer4":	selectID = 3; break;
			case "Answer5":	selectID = 4; break;
			case "Answer6":	selectID = 5; break;
			case "Answer7":	selectID = 6; break;
			case "Answer8":	selectID = 7; break;
			default :	break;
			}

			// Plays the sound only if the subclass accepts the ID; MultiAnswers, for example,
			// rejects a repeated one.
			bool result = AddSelectID(selectID);
			if ( result == true )
			{
				SoundManager.GetInstance().Play(SoundManager.SE.Select);
			}
		}

		/// <summary>
		/// Spawns the cross under parent at a fixed local offset. It grows from zero scale over 0.5
		/// s after delay, then shrinks from 1 + delay, so with delay 0 it is fully shown from 0.5 s
		/// to 1 s.
		/// </summary>
		protected	void	CreateBatuPanel( Transform parent, float delay )
		{
			GameObject	panelBatuObj	= (GameObject)Instantiate( Resources.Load("Prefabs/Battle/sprBatu") );
			panelBatuObj.transform.parent				= parent;
			panelBatuObj.transform.localPosition		= new Vector3( -132f, 3.5f, -10 );
			panelBatuObj.transform.localScale			= new Vector3( 0 , 0 , 0 );
			iTween.ScaleTo( panelBatuObj,
							iTween.Hash(
										"x", 1f,
										"y", 1f,
										"z", 1f,
										"time", 0.5f,
										"delay", delay,
										"easetype", iTween.EaseType.easeOutBack )
			              );
			iTween.ScaleTo( panelBatuObj,
							iTween.Hash(
										"x", 0f,
										"y", 0f,
										"z", 0f,
										"time", 0.5f,
										"delay", 1f + delay,
										"easetype", iTween.EaseType.easeInBack )
			              );
		}
		/// <summary>
		/// Same placement and timing as CreateBatuPanel, using the circle prefab.
		/// </summary>
		protected	void	CreateMaruPanel( Transform parent, float delay )
		{
			GameObject	panelMaruObj	= (GameObject)Instantiate( Resources.Load("Prefabs/Battle/sprMaru") );
			panelMaruObj.transform.parent				= parent;
			panelMaruObj.transform.localPosition		= new Vector3( -132f, 3.5f, -10 );
			panelMaruObj.transform.localScale			= new Vector3( 0 , 0 , 0 );
			iTween.ScaleTo( panelMaruObj,
							iTween.Hash(
										"x", 1f,
										"y", 1f,
										"z", 1f,
										"time", 0.5f,
										"delay", delay,
										"easetype", iTween.EaseType.easeOutBack )
			              );
			iTween.ScaleTo( panelMaruObj,
							iTween.Hash(
										"x", 0f,
										"y", 0f,
										"z", 0f,
										"time", 0.5f,
										"delay", 1f + delay,
										"easetype", iTween.EaseType.easeInBack )
			              );
		}
	}
}
