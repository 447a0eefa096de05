/*
 * Runs a one-correct-answer quiz with two, three or four answer panels, chosen from the current
 * quest's dungeon type. Awake sizes the arrays and finds each panel, and Start moves the panels
 * for the two- and three-panel layouts. Setup loads and shuffles the texts while tracking the
 * correct index. EnterAnswers slides the panels in, OnEntry fills their text and enables the
 * buttons, and OnAnswer or OnTimeUp play the result. A selection arrives through AddSelectID from
 * the base class button handler, and GetCorrectState compares it with _correctNumber.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Quiz
{
	public class Answers4 : Base
	{
		#region Constant members
		private const int	CHOICES_4 = 4;
		private const int	CHOICES_3 = 3;
		private const int	CHOICES_2 = 2;
		/// <summary>
		/// Height that OnAnswer and OnTimeUp restore on every panel and collider; the two- and
		/// three-panel layouts use taller panels until then.
		/// </summary>
		private const float	answerHeightDef	= 70f;
		#endregion

		#region Variables
		/// <summary>
		/// Parallel arrays indexed by panel, allocated by SetupLayout_us with kAnswerNum entries,
		/// so index i always means the child named "Answer{i+1}".
		/// </summary>
		private GameObject[] answers = null;
		private GameObject[] answersNum = null;
		private Vector3[] defaultPositions = null;
		private	EX2D_Button[]	_buttons;

		/// <summary>
		/// Panel count in use; SetupLayout_us overwrites it in Awake, and most loops here are
		/// bounded by it.
		/// </summary>
		private	int		kAnswerNum			= CHOICES_4;
		/// <summary>
		/// Used only by the two- and three-panel layouts, because Start relayouts only those two
		/// cases.
		/// </summary>
		private float	answerHeightChange	= 70f;
		#endregion

		#region Private members
		/// <summary>
		/// Index of the panel that shows the correct text; -1 until the first Setup, which resets
		/// it to 0 before shuffling.
		/// </summary>
		private int _correctNumber = -1;
		public int correctNumber { get { return _correctNumber; } }

		/// <summary>
		/// Always has four slots, even when fewer panels are used; only the first kAnswerNum are
		/// read.
		/// </summary>
		private string[] answerTexts = new string[CHOICES_4];
		
		/// <summary>
		/// -1 means nothing is selected yet, which GetCorrectState reports as Unsettled.
		/// </summary>
		private int						_selectID		= -1;
		#endregion

		#region MonoBehaviour methods
		private void Awake()
		{
			// Determine setup values depending on dungeon type
			SetupLayout_us();

			// SetupLayout_us must run before this loop, because it allocates the arrays the loop
			// fills.
			for (int i = 0 ; i < kAnswerNum ; i++) {
				this.answers[i] = transform.FindChild( "Answer" + (i + 1).ToString() ).gameObject;
				this.answersNum[i] = answers[i].transform.FindChild( "AnswerNumber" + (i + 1).ToString() ).gameObject;
				defaultPositions[i] = this.answers[i].transform.localPosition;
				Utils.DeactivateChildren( this.answers[i], false );
				_buttons[i] = this.answers[i].GetComponent<EX2D_Button>();
			}
		}

		private void	SetupLayout_us ()
		{
			// Dungeon type 4 gives two panels 126 tall, type 5 gives three panels 86 tall, and any
			// other type gives four panels. The quest data is read in Awake, so it must already be
			// set when this component wakes.
			if (GameManager.GetInstance().GetCurrentQuestData().dungeonType == 4) {
				kAnswerNum			= CHOICES_2;
				answerHeightChange	= 126f;
			}
			else if (GameManager.GetInstance().GetCurrentQuestData().dungeonType == 5) {
				kAnswerNum			= CHOICES_3;
				answerHeightChange	= 86f;
			}
			else {
				kAnswerNum			= CHOICES_4;
			}

			answers			= new GameObject[ kAnswerNum ];
			answersNum		= new GameObject[ kAnswerNum ];
			defaultPositions	= new Vector3[ kAnswerNum ];
			_buttons		= new EX2D_Button[ kAnswerNum ];
		}
		private void	SetUpSelect2_us ()
		{
			string	bgTex	= "answer_choices2";
			// The two panels sit at y = 65 and y = -65, so their centres are 130 apart.
			SetupAnswerPos_us( 0, answerHeightChange, 65f, bgTex, "choices_a" );
			SetupAnswerPos_us( 1, answerHeightChange, -65f, bgTex, "choices_b" );
		}
		private void	SetUpSelect3_us ()
		{
			string	bgTex	= "answer_choices3";
			SetupAnswerPos_us( 0, answerHeightChange, 85f, bgTex, "choices_a" );
			SetupAnswerPos_us( 1, answerHeightChange, 0f, bgTex, "choices_b" );
			SetupAnswerPos_us( 2, answerHeightChange, -85f, bgTex, "choices_c" );
		}
		/// <summary>
		/// Swaps the background and number sprites by atlas name, then sets the panel height and y.
		/// It resizes the BoxCollider to the same height so the tap area matches the sprite.
		/// </summary>
		private void	SetupAnswerPos_us (int answerIndex, float texHeight, float yPos, string bgTexName, string numTexName)
		{
			GameObject	obj		= answers[answerIndex];
			exSprite	ex		= obj.GetComponent<exSprite>();
			ex.SetSprite( ex.atlas, ex.atlas.GetIndexByName( bgTexName ) );
			ex.Commit();
			ex.height	= texHeight;
			obj.transform.localPosition		= new Vector3( obj.transform.localPosition.x, yPos, obj.transform.localPosition.z );
			BoxCollider	col		= obj.GetComponent<BoxCollider>();
			col.size	= new Vector3( col.size.x, texHeight, col.size.z );

			GameObject	objNum	= answersNum[answerIndex];
			exSprite	exNum	= objNum.GetComponent<exSprite>();
			exNum.SetSprite( exNum.atlas, exNum.atlas.GetIndexByName( numTexName ) );
			exNum.Commit();
			objNum.transform.localScale		= new Vector3( 1f, 1f, objNum.transform.localScale.y );
		}
		/// <summary>
		/// Puts the sprite and collider back to 70 tall, so the result animations move panels of
		/// equal size.
		/// </summary>
		private void	SetupDefaultAnswerSize_us (GameObject answerObj)
		{
			exSprite	ex		= answerObj.GetComponent<exSprite>();
			ex.height			= answerHeightDef;

			BoxCollider	col		= answerObj.GetComponent<BoxCollider>();
			col.size	= new Vector3( col.size.x, answerHeightDef, col.size.z );
		}

		private void Start()
		{
			// Runs after Awake, so the panel count is known and the panels are found; four panels
			// keep the prefab layout.
			if (kAnswerNum == CHOICES_2)
				SetUpSelect2_us();
			else if (kAnswerNum == CHOICES_3)
				SetUpSelect3_us();
		}

		private void Update()
		{

		}
		#endregion

		#region Public methods
		/// <summary>
		/// With null data, the texts from the previous question are shuffled again.
		/// </summary>
		public override void Setup( QuizData data )
		{
			if (data != null)
			{
				int i;
				for (i = 0; i < kAnswerNum; ++i)
					answerTexts[i] = data.answer[i];

				// Counts answers whose first three characters are identical. Only when exactly one
				// answer matches is m_quizCheatCount incremented and "{id,c}," appended, where c
				// is that character.
				int	max_cnt		= 0;
				int	max_index	= 0;
				for (i = 0; i < kAnswerNum; ++i) {
					if (answerTexts[i].Length >= 3 && answerTexts[i][0] == answerTexts[i][1] && answerTexts[i][1] == answerTexts[i][2]) {
						max_cnt++;
						max_index	= i;
					}
				}
				if (max_cnt == 1) {
					GameManager.GetInstance().m_quizCheatCount++;
					GameManager.GetInstance().m_quizCheatStr	+= "{"
																+ data.id.ToString()
																+ ","
																+ answerTexts[max_index][0]
																+ "},";
				}
			}

			// Before shuffling, the correct text is the first entry of data.answer.
			_correctNumber = 0;	//正解を初期化

			// Five passes of adjacent swaps, each 50% likely. Example with three panels: a swap at
			// n = 0 moves the correct index from 0 to 1, then a swap at n = 1 in the same pass
			// moves it to 2.
			for (int i = 0; i < 5; ++i)
			{
				for (int n = 0; n < kAnswerNum - 1; ++n)
				{
					if (UnityEngine.Random.Range(0, 100) < 50)
					{
						string answer_text = answerTexts[n];
						answerTexts[n] = answerTexts[n + 1];
						answerTexts[n + 1] = answer_text;
						// Only the two swapped slots matter: the correct index moves forward if it
						// was at n, back if it was at n + 1, and otherwise stays.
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
		/// Replaces any earlier selection and always accepts it, so the base handler plays the
		/// sound on every press.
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
			// Each panel starts 1000 right of its default x and slides back in 0.3 s, with panel i
			// delayed 0.1 × i s. Its button stays off until OnEntry.
			for ( int i = 0 ; i < answers.Length ; i++ ) {
				answers[i].GetComponent<exSprite>().color	= new Color( 1f, 1f, 1f, 1f );
				answers[i].transform.localPosition = new Vector3( defaultPositions[i].x+1000, defaultPositions[i].y, defaultPositions[i].z );
				Utils.DeactivateChildren( answers[i], true );
				iTween.MoveTo( answers[i].gameObject,
							   iTween.Hash( "x", defaultPositions[i].x,
							   				"time", 0.3f,
							   				"delay", i * 0.1f,
							   				"easetype", iTween.EaseType.easeInOutQuart ) );
				_buttons[i].ButtonEnable	= false;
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
			// Writes the shuffled texts in panel order and turns input on.
			for ( int i = 0 ; i < kAnswerNum ; ++i ) {
				SysFontText obj = answers[i].GetComponentInChildren<SysFontText>();
				if ( obj != null ) {
					obj.Text = answerTexts[i];
				}
				_buttons[i].ButtonEnable	= true;
			}
		}
		/// <summary>
		/// 回答演出(正誤判定の分岐時点で呼ばれる)
		/// </summary>
		public override void OnAnswer(bool is_collect)
		{
			for (int i = 0; i < kAnswerNum; ++i) {
				SetupDefaultAnswerSize_us( answers[i] );
			}

			// Clears the text of each other active panel, slides it to x = 1000 and disables it.
			// The selected panel and, on a wrong answer, the correct one stay.
			for (int i = 0; i < kAnswerNum; ++i) {
				if ( i == _selectID ) continue;
				if ( answers[i].activeInHierarchy == false ) continue;
				if ( !is_collect && i == correctNumber ) continue;
				answers[i].GetComponentInChildren<SysFontText>().Text = string.Empty;
				iTween.MoveTo( answers[i].gameObject, iTween.Hash( "x", 1000, "time", 2f ) );
				_buttons[i].ButtonEnable	= false;
			}

			float offsetY = 120f;	// Default for 4 quizzes
			// A wrong answer lifts the correct panel to 41.9 and shows its circle after 0.2 s,
			// then crosses and greys the pick. Both branches index with _selectID, so a selection
			// must exist.
			if (is_collect) {
				CreateMaruPanel( answers[_selectID].transform, 0 );

				// Create sweep animation
				GameObject	panelSweep	= (GameObject)Instantiate( Resources.Load("Prefabs/Battle/Effect/PanelSweep"));
				panelSweep.transform.parent	= answers[_selectID].transform;
				panelSweep.transform.localPosition	= new Vector3( -187.38f, 2.5f, -10 );
				panelSweep.transform.localScale		= new Vector3( 0.45f, 0.45f, 1f );
			} else {
				iTween.MoveTo( answers[correctNumber], iTween.Hash( "isLocal", true, "y", 41.9f, "time", 0.5f, "easetype", iTween.EaseType.easeInOutQuart ) );
				CreateMaruPanel( answers[correctNumber].transform, 0.2f );
				CreateBatuPanel( answers[_selectID].transform, 0 );
				answers[_selectID].GetComponent<exSprite>().color = new Color( 0.5f, 0.5f, 0.5f, 1f );
				offsetY	= 112.2f;

				answers[correctNumber].GetComponent<EX2D_Button>().ButtonEnable = false;
			}

			iTween.MoveTo( answers[_selectID], iTween.Hash( "isLocal", true, "y", offsetY, "time", 0.5f, "easetype", iTween.EaseType.easeInOutQuart ) );
			answers[_selectID].GetComponent<EX2D_Button>().ButtonEnable = false;
		}

		public override void OnTimeUp()
		{
			for (int i = 0; i < kAnswerNum; ++i) {
				SetupDefaultAnswerSize_us( answers[i] );
			}

			for ( int i = 0 ; i < kAnswerNum ; i++ ) {
				if ( answers[i].activeInHierarchy == false ) continue;
				if ( i == _correctNumber ) continue;
				answers[i].GetComponentInChildren<SysFontText>().Text = string.Empty;
				iTween.MoveTo( answers[i].gameObject, iTween.Hash( "isLocal", true, "y", -200, "time", 2f ) );
			}
			if (correctNumber != -1)
			{
				iTween.MoveTo(answers[correctNumber], iTween.Hash("isLocal", true, "y", 120f, "time", 0.5f, "easetype", iTween.EaseType.easeInOutQuart));
				CreateMaruPanel(answers[correctNumber].transform, 0);
				answers[correctNumber].GetComponent<EX2D_Button>().ButtonEnable = false;
			}
		}
		#endregion

		#region デバッグ
		/// <summary>
		/// Tries each index in turn until the state is Correct, leaving _selectID on the correct
		/// panel.
		/// </summary>
		public override void Correct()
		{
			for (int i = 0; i < kAnswerNum; i++) {
				AddSelectID(i);
				if ( GetCorrectState() == Answers.CorrectState.Correct ) return;
			}
		}

		/// <summary>
		/// Active panels other than the correct one; returns null rather than an empty list when
		/// there are none.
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

		/// <summary>
		/// Counts panels active in the hierarchy.
		/// </summary>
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
