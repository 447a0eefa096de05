/*
 * Runs a two-panel right-or-wrong answer set with one correct panel. Awake finds both panels and
 * records their starting positions. Setup loads the two texts and randomly swaps them, tracking
 * which index holds the correct one. EnterAnswers slides the panels in, and OnAnswer or OnTimeUp
 * move them to show the result. The selection comes in through AddSelectID, and GetCorrectState
 * judges it against _correctNumber.
 */
using System;
using UnityEngine;

using System.Collections.Generic;
using System.Linq;


namespace Quiz
{
	/// <summary>
	/// 正解か不正解の2答択
	/// </summary>
	public class MaruBatu : Base
	{
		#region Constant members
		/// <summary>
		/// Fixed at two; the arrays below are sized from it when the object is built, before Awake
		/// runs.
		/// </summary>
		private static readonly int kAnswerNum = 2;
		#endregion

		#region Variables
		private GameObject[] answers = new GameObject[kAnswerNum];
		private Vector3[]	 defaultPositions= new Vector3[kAnswerNum];
	 	#endregion

		#region Private members
		public int correctNumber { get { return _correctNumber; } }
		/// <summary>
		/// -1 until Setup runs; afterwards it is 0 or 1.
		/// </summary>
		private int _correctNumber = -1;

		private string[] answerTexts = new string[kAnswerNum];

		/// <summary>
		/// -1 means no selection yet.
		/// </summary>
		private int							_selectID = -1;
		#endregion

		#region MonoBehaviour methods
		private void Awake()
		{
			for (int i = 0 ; i < kAnswerNum ; ++i) {
				this.answers[i] = this.transform.FindChild( "Answer" + (i + 1).ToString() ).gameObject;
				this.defaultPositions[i] = this.answers[i].transform.localPosition;
				Utils.DeactivateChildren( answers[i], false );
			}
		}

		private void Start()
		{

		}

		private void Update()
		{

		}
		#endregion

		#region Public methods
		public override void Setup( QuizData data )
		{
			if (data != null)
			{
				for (int i = 0; i < kAnswerNum; ++i)
				{
					answerTexts[i] = data.answer[i];
				}
			}

			// The first data text is correct before any swap.
			_correctNumber = 0;	//正解を初期化

			// With two panels only n = 0 exists, so this is five coin-flip swaps. The correct text
			// ends at 1 after an odd count: swaps in passes 1 and 3 only leave it at 0.
			for (int i = 0; i < 5; ++i)
			{
				for (int n = 0; n < kAnswerNum - 1; ++n)
				{
					if (UnityEngine.Random.Range(0, 100) < 50)
					{
						string answer_text = answerTexts[n];
						answerTexts[n] = answerTexts[n + 1];
						answerTexts[n + 1] = answer_text;

						if (n == correctNumber)
						{
							_correctNumber = n + 1;
						}
						else
						{
							if (correctNumber == n + 1)
							{
								_correctNumber = n;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Overwrites any earlier choice and always accepts it.
		/// </summary>
		public override bool AddSelectID(int select_id)
		{
			_selectID = select_id;
			return true;
		}

		public override Answers.CorrectState GetCorrectState()
		{
			if ( _selectID != -1 ) {
				return ( _selectID == _correctNumber )
					? Answers.CorrectState.Correct
					: Answers.CorrectState.Incorrect;
			}

			return Answers.CorrectState.Unsettled;
		}
		#endregion

		#region View methods
		public override void EnterAnswers()
		{
			// Slides each panel in from 1000 right of its default x; the second starts 0.1 s after
			// the first.
			for ( int i = 0 ; i < this.answers.Length ; i++ ) {
				answers[i].GetComponent<exSprite>().color	= new Color( 1f, 1f, 1f, 1f );
				answers[i].transform.localPosition = new Vector3( defaultPositions[i].x+1000, defaultPositions[i].y, defaultPositions[i].z );
				Utils.DeactivateChildren( answers[i], true );
				iTween.MoveTo ( answers[i].gameObject,
							    iTween.Hash ("x", defaultPositions[i].x,
											 "time", 0.3f,
											 "delay", i * 0.1f,
											 "easetype", iTween.EaseType.easeInOutQuart ) );
			}
		}

		public override void EscapeAnswers()
		{
			for ( int i = 0 ; i < kAnswerNum ; i++ ) {
				Utils.DeactivateChildren( answers[i], true );
				answers[i].GetComponentInChildren<SysFontText>().Text = string.Empty;
				answers[i].transform.localPosition += Vector3.up * 2000;
			}
		}

		/// <summary>
		/// 入場演出終了時処理 
		/// </summary>
		public override void OnEntry()
		{
			
		}

		/// <summary>
		/// 回答演出(正誤判定の分岐時点で呼ばれる)
		/// </summary>
		public override void OnAnswer(bool is_collect)
		{
			// A right pick only rises to 120, while a wrong one is greyed to half brightness and
			// rises to 112.2. _selectID must be 0 or 1 here.
			float offsetY = 120f;
			if (is_collect) {
			} else {
				answers[_selectID].GetComponent<exSprite>().color = new Color( 0.5f, 0.5f, 0.5f, 1f );
				offsetY	= 112.2f;
			}

			iTween.MoveTo( answers[_selectID], iTween.Hash( "isLocal", true, "y", offsetY, "time", 0.5f, "easetype", iTween.EaseType.easeInOutQuart ) );
		}

		public override void OnTimeUp()
		{
			// The active wrong panel drops to y = -200 over 2 s, and the correct one rises to 120
			// under a circle mark.
			for (int i = 0; i < kAnswerNum; ++i)
			{
				if ( answers[i].activeInHierarchy == false ) continue;
				if ( i == _correctNumber ) continue;
				iTween.MoveTo(answers[i].gameObject, iTween.Hash("isLocal", true, "y", -200,  "time", 2f ) );
			}
			if (correctNumber != -1)
			{
				iTween.MoveTo(answers[correctNumber], iTween.Hash("isLocal", true, "y", 120f, "time", 0.5f, "easetype", iTween.EaseType.easeInOutQuart));
				CreateMaruPanel(answers[correctNumber].transform, 0);
			}
		}
		#endregion

		#region デバッグ
		/// <summary>
		/// Tries 0 and then 1, stopping once the selection counts as correct.
		/// </summary>
		public override void Correct()
		{
			for (int i = 0; i < kAnswerNum; i++) {
				AddSelectID(i);
				if ( GetCorrectState() == Answers.CorrectState.Correct ) return;
			}
		}

		/// <summary>
		/// Lists the active panel that is not correct, and returns null when there is none.
		/// </summary>
		public override List<GameObject> GetSSAnswerTargetList()
		{
			int i = 0;

			List<GameObject> result = new List<GameObject>();
			for ( i = 0 ; i < answers.Length ; i++ ) {
				if ( answers[i].activeInHierarchy == true && i != _correctNumber )result.Add( answers[i] );
			}
			if ( result.Count < 1 ) return null;

			return result;
		}

		public override int GetActiveAnswersNum()
		{
			int count = 0;
			foreach ( var answerPanel in answers ) {
				if ( answerPanel.activeInHierarchy ) count++;
			}
			return count;
		}

		public override int GetCorrectAnswersNum()
		{
			return 1;
		}
		#endregion
	}
}
