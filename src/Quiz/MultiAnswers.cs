/*
 * Runs an eight-panel answer set in which four panels are correct and the player must pick all of
 * them. Setup loads up to eight texts, marks the first four as correct, and shuffles the texts
 * while moving those four IDs with them. EnterAnswers slides the panels in, and OnEntry shows the
 * texts. Each press adds a distinct ID to _selectNumberList through AddSelectID, and
 * GetCorrectState judges the whole list against _correctNumberList.
 */
using System;
using UnityEngine;

using System.Collections.Generic;
using System.Linq;


namespace Quiz
{
	public class MultiAnswers : Base
	{
		#region Constant members
		private static readonly int kAnswerNum = 8;
		#endregion

		#region Variables
		private GameObject[] answers = new GameObject[kAnswerNum];
		private Vector3[]	 defaultPositions =  new Vector3[kAnswerNum];
		#endregion

		#region Private members
		/// <summary>
		/// Panel indices that now show a correct text; rebuilt by each Setup.
		/// </summary>
		private List<int> _correctNumberList = new List<int>();

		private string[] answerTexts = new string[kAnswerNum];

		/// <summary>
		/// Distinct panel indices picked so far; AddSelectID keeps repeats out.
		/// </summary>
		private List<int> _selectNumberList = new List<int>();
		#endregion

		#region MonoBehaviour methods
		private void Awake()
		{
			for (int i = 0 ; i < kAnswerNum ; ++i) {
				this.answers[i] = this.transform.FindChild( "Answer" + (i + 1).ToString() ).gameObject;
				this.defaultPositions[i] = this.answers[i].transform.localPosition;
				Utils.DeactivateChildren( answers[i], false );
				// Starts blank, so panels without data show nothing.
				answerTexts[i] = string.Empty;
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
				// Blanks the slots past the supplied answers, so texts from a previous question do
				// not remain.
				for ( int i = data.answer.Length ; i < kAnswerNum ; ++i ) {
					answerTexts[i] = string.Empty;
				}
				for ( int i = 0 ; i < data.answer.Length ; ++i ) {
					answerTexts[i] = data.answer[i];
				}
			}

            _correctNumberList.Clear();
			_selectNumberList.Clear();
			// Indices 0 to 3 are correct, so the first four entries of data.answer must be the
			// correct texts.
			for (int i = 0; i < 4; ++i)
			{
				_correctNumberList.Add(i);
			}

			// Texts are shuffled, and _correctNumberList follows each swap, so the IDs name the
			// panels that now show the correct texts.
			for (int i = 0; i < 5; ++i)
			{
				for (int n = 0; n < kAnswerNum - 1; ++n)
				{
					if (UnityEngine.Random.Range(0, 100) < 50)
					{
						string answer_text = answerTexts[n];
						answerTexts[n] = answerTexts[n + 1];
						answerTexts[n + 1] = answer_text;
						// IDs equal to n or n + 1 move with their texts. If both swapped slots are
						// correct, the two IDs trade values and the set stays the same.
						for (int c = 0; c < _correctNumberList.Count; ++c)
						{
							if (_correctNumberList[c] == n) _correctNumberList[c] = n + 1;
							else if (_correctNumberList[c] == n + 1) _correctNumberList[c] = n;
						}
					}
				}
			}

			// Panel text stays blank until OnEntry writes it.
			for (int n = 0; n < answers.Length; ++n)
			{
                var sysFont = answers[n].transform.FindChild("Text").GetComponent<SysFontText>();
                if (sysFont != null)
				{
                    sysFont.Text = string.Empty;
				}

			}

		}

		/// <summary>
		/// 回答IDを追加する
		/// </summary>
		/// <returns><c>true</c> if the ID was added.</returns>
		/// <param name="select_id">Select identifier.</param>
		public override bool AddSelectID(int select_id)
		{
			// Returns false for an ID already chosen, so no sound plays and the count cannot grow
			// from repeated presses.
			bool	isAdded	= false;
			foreach ( var id in _selectNumberList ) {
				if ( select_id == id ) {
					isAdded	= true;
					break;
				}
			}

			if ( isAdded == false ) {
				//	追加する
				_selectNumberList.Add( select_id );
			}

			return !isAdded;
		}

		public override Answers.CorrectState GetCorrectState()
		{
			// One pick outside the correct set makes the answer Incorrect at once. Example: two
			// correct picks give Unsettled, four give Correct, and a wrong third gives Incorrect.
			foreach ( var selectNum in _selectNumberList ) {
				bool	isCorrect	= false;
				foreach ( var correctNum in _correctNumberList ) {
					if ( selectNum == correctNum ) {
						isCorrect	= true;
						break;
					}
				}

				// 1つでも違ったら、罰則
				if ( !isCorrect ) {
					return Answers.CorrectState.Incorrect;
				}
			}

			// 数も一致していないと、しょうがないな
			return ( _selectNumberList.Count == _correctNumberList.Count )
					? Answers.CorrectState.Correct
					: Answers.CorrectState.Unsettled;
		}
		#endregion

		#region View methods
		public override void EnterAnswers()
		{
			// Uses the same staggered slide-in as the other layouts; with eight panels the last
			// one starts 0.7 s after the first.
			for ( int i = 0 ; i < answers.Length ; i++ ) {
				answers[i].GetComponent<exSprite>().color	= new Color( 1f, 1f, 1f, 1f );
				answers[i].transform.localPosition = new Vector3(defaultPositions[i].x + 1000, defaultPositions[i].y, defaultPositions[i].z);
				Utils.DeactivateChildren( answers[i], true );
				iTween.MoveTo( answers[i].gameObject,
							   iTween.Hash( "x", defaultPositions[i].x,
										    "time", 0.3f,
										    "delay", i * 0.1f,
										    "easetype", iTween.EaseType.easeInOutQuart ) 
				             );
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
			// Writes each shuffled text into its panel; slots without data show empty text.
			for ( int i = 0 ; i < kAnswerNum ; ++i ) {
				SysFontText obj = answers[i].GetComponentInChildren<SysFontText>();
				if ( obj != null ) {
					obj.Text = answerTexts[i];
				}
			}
		}
		/// <summary>
		/// 回答演出(正誤判定の分岐時点で呼ばれる)
		/// </summary>
		public override void OnAnswer(bool is_collect)
		{
		
		}

		public override void OnTimeUp()
		{
		
		}
		#endregion

		#region デバッグ
		/// <summary>
		/// Adds the correct IDs in order, so it stops after the fourth, once the count reaches
		/// four.
		/// </summary>
		public override void Correct()
		{
			for (int i = 0; i < _correctNumberList.Count; i++) {
				AddSelectID(_correctNumberList[i]);
				if ( GetCorrectState() == Answers.CorrectState.Correct ) return;
			}
		}

		/// <summary>
		/// Lists the active panels whose index is not in the correct list, and returns null when
		/// there are none.
		/// </summary>
		public override List<GameObject> GetSSAnswerTargetList()
		{
			int i = 0;

			List<GameObject> result = new List<GameObject>();
			for ( i = 0 ; i < answers.Length ; i++ ) {
				bool	isTarget	= true;
				if ( answers[i].activeInHierarchy == false ) {
					isTarget	= false;
				}
				else {
					foreach ( var corrId in _correctNumberList ) {
						if ( i == corrId ) {
							isTarget	= false;
							break;
						}
					}
					if ( isTarget == true ) result.Add( answers[i] );
				}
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

		/// <summary>
		/// Four after Setup, since Setup always lists indices 0 to 3.
		/// </summary>
		public override int GetCorrectAnswersNum()
		{
			return _correctNumberList.Count;
		}
		#endregion
	}
}
