/*
 * Switches the tutorial guide between a multi-part cat figure and a human sprite, and fills one
 * text label with the guide's lines. Start picks the figure once from the tutorial id returned by
 * IsModeNeko. setNekoMessage is the single entry point for text: in cat mode it shows the caller's
 * message, otherwise it asks getTutorialText, which walks a per-quest stage counter and caches the
 * last line. Update calls ResumeNekoMessage every frame, which refills the label whenever its text
 * is empty.
 */
using UnityEngine;

/// <summary>
/// NekoManager.
/// </summary>
public class NekoManager : EL_Singleton<NekoManager>
{
	//Catオブジェ
	public GameObject Cat ;
	public GameObject Cat_Parts1 ;
	public GameObject Cat_Parts2 ;
	public GameObject Cat_Parts3 ;
	public GameObject Cat_Parts4 ;
	public GameObject Cat_Parts5 ;
	public GameObject Cat_Parts6 ;
	public GameObject Cat_Parts7 ;
	public GameObject Cat_Parts8 ;
	public GameObject Cat_Parts9 ;
	/// <summary>
	/// These three objects are shown and hidden together with the cat parts in every toggle method
	/// below.
	/// </summary>
	public GameObject ase1
				    , ase2
		            , ase3
		            ;
            
	public GameObject Tail;

    /// <summary>
    /// The human figure is shown only by NekoToWiz; each method that changes its enabled flag calls
    /// Commit afterwards.
    /// </summary>
    public exSprite WizHuman;
	public SysFontText CatsTalk;
	public exSprite NekoWindow;
	
	/// <summary>
	/// Holds the last tutorial line picked by getTutorialText, which returns it again on calls
	/// where no new stage fires.
	/// </summary>
	private string DumpStr = string.Empty ; 
	/// <summary>
	/// Remembers the step index drawn in the middle stage, so the late stage can draw from the
	/// other half of the step lines.
	/// </summary>
	private int rand_num_1;
	/// <summary>
	/// Quest stage counter from 0 to 3. It only moves forward one stage at a time and is reset to 0
	/// by a call with negative progress.
	/// </summary>
	private int MessageStep ;

	protected override void Initialize ()
	{
	}
	
	void Start()
	{
		// The figure is chosen only here, so a later tutorial id change keeps the old figure until
		// NekoToWiz or WizToNeko is called.
		WizModeCheck();
	}

	void Update()
	{
		if(IsModeNeko()){
		}

		// Runs every frame, so any code that empties CatsTalk.Text sees it refilled on the next
		// frame.
		ResumeNekoMessage();
	}

	private void Init()
	{
	}

	/////////////////////////////////////////////////////////////////////
	// Wiz Or 猫の振り分け
	/////////////////////////////////////////////////////////////////////
	private void WizModeCheck()
	{
		if(IsModeNeko()){
			WizToNeko();
		}else{
			NekoToWiz();
		}
	}
    public void NekoToWiz()
    {	
		Cat.renderer.enabled = false;
		Cat_Parts1.renderer.enabled = false;
		Cat_Parts2.renderer.enabled = false;
		Cat_Parts3.renderer.enabled = false;
		Cat_Parts4.renderer.enabled = false;
		Cat_Parts5.renderer.enabled = false;
		Cat_Parts6.renderer.enabled = false;
		Cat_Parts7.renderer.enabled = false;
		Cat_Parts8.renderer.enabled = false;
		Cat_Parts9.renderer.enabled = false;
		ase1.renderer.enabled = false;
		ase2.renderer.enabled = false;
		ase3.renderer.enabled = false;
		Tail.renderer.enabled = false;

		WizHuman.enabled = true;
		WizHuman.Commit();
	}
	public void WizToNeko(){

		Cat.renderer.enabled = true;
		Cat_Parts1.renderer.enabled = true;
		Cat_Parts2.renderer.enabled = true;
		Cat_Parts3.renderer.enabled = true;
		Cat_Parts4.renderer.enabled = true;
		Cat_Parts5.renderer.enabled = true;
		Cat_Parts6.renderer.enabled = true;
		Cat_Parts7.renderer.enabled = true;
		Cat_Parts8.renderer.enabled = true;
		Cat_Parts9.renderer.enabled = true;
		ase1.renderer.enabled = true;
		ase2.renderer.enabled = true;
		ase3.renderer.enabled = true;
		Tail.renderer.enabled = true;
		
		WizHuman.enabled = false;
		WizHuman.Commit();
	}

	/////////////////////////////////////////////////////////////////////
	// メッセージ 4行
	/////////////////////////////////////////////////////////////////////
	public void setNekoMessage(string message, int _quest_progress = 0, int _id = 0)
	{
		// In cat mode the given text is used, with "@@" turned into line breaks. Otherwise the
		// message argument is ignored and the line comes from the quest progress and id.
		if(IsModeNeko()){
			CatsTalk.Text = message.Replace("@@", "\n");
		}else{

			CatsTalk.Text = getTutorialText(_quest_progress, _id);
		}

		// The text is still assigned first; progress of 99 or more then hides the window, the
		// label and both figures.
		if(_quest_progress >=99){HideNekoAll();}

	}
	private void ResumeNekoMessage()
	{
		if(string.IsNullOrEmpty(CatsTalk.Text) == true) {
			// This passes the default progress 0 and id 0. In non-cat mode the dumped text is
			// therefore ignored, and getTutorialText(0, 0) returns DumpStr unless MessageStep is
			// still 0.
			setNekoMessage(EL_Singleton<PlayersStatus>.GetInstance().GetWizMessageDump().Replace("@@","\n"));	
		}
	}

	public void NekoDestroy()
	{
		GameObject.Destroy(gameObject);
	}

    /// <summary>
    /// Unlike NekoToWiz, this also hides the human sprite, so neither figure stays visible.
    /// </summary>
    public void HideNekoAll()
    {
        HideNekoWindow();
        HideNekoTalk();

        //Catオブジェ
		Cat.renderer.enabled = false;
		Cat_Parts1.renderer.enabled = false;
		Cat_Parts2.renderer.enabled = false;
		Cat_Parts3.renderer.enabled = false;
		Cat_Parts4.renderer.enabled = false;
		Cat_Parts5.renderer.enabled = false;
		Cat_Parts6.renderer.enabled = false;
		Cat_Parts7.renderer.enabled = false;
		Cat_Parts8.renderer.enabled = false;
		Cat_Parts9.renderer.enabled = false;
		ase1.renderer.enabled = false;
		ase2.renderer.enabled = false;
		ase3.renderer.enabled = false;
		Tail.renderer.enabled = false;

		WizHuman.enabled = false;
		WizHuman.Commit();
	}

	public void HideNekoMessage()
	{
		HideNekoWindow();
		HideNekoTalk();
	}

	public void ShowNekoMessage()
	{
		ShowNekoWindow();
		ShowNekoTalk();
	}

	public void HideNekoWindow()
    {
        NekoWindow.enabled = false;
		NekoWindow.Commit();
	}

	public void ShowNekoWindow()
	{
		NekoWindow.enabled = true;
		NekoWindow.Commit();
	}

	public void HideNekoTalk()
	{
		// The text is cleared, so the next Update's ResumeNekoMessage refills it while the
		// renderer stays off until ShowNekoTalk.
		CatsTalk.Text = string.Empty;
		CatsTalk.enabled = false;
		CatsTalk.renderer.enabled = false;
	}
	
	public void ShowNekoTalk()
	{
		CatsTalk.enabled = true;
		CatsTalk.renderer.enabled = true;
	}
	
	
	public bool IsModeNeko()
	{
		// Cat mode begins once the tutorial id reaches 32. Ids 0 to 31 keep the human figure and
		// the tutorial text.
		if((int)EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId() >= 32){
			return true;
		}else{
			return false;
		}
	}
	

	/// <summary>
	/// Picks a line by quest progress: a negative value means an area line, and 0 or more walks the
	/// staged quest lines. The chosen text is kept in DumpStr and returned with "@@" as line
	/// breaks.
	/// </summary>
	private string getTutorialText(int _progress = 0, int _id = 0)
	{
		string str = string.Empty;
		
		if(_progress < 0){
			int rand_num = 99;
			if((int)EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId() >= 23){
				// The integer Random.Range excludes its maximum, so ids of 23 and up draw 0 to 6
				// and lower ids draw 0 to 4.
				rand_num = UnityEngine.Random.Range(0, 7);
			}else{
				rand_num = UnityEngine.Random.Range(0, 5);
			}
			
			if(rand_num == 0){
				str = GameString.GetString("TUTO_WIZTALK_AREA_00");
			}else if(rand_num == 1){
				str = GameString.GetString("TUTO_WIZTALK_AREA_01");
			}else if(rand_num == 2){
				str = GameString.GetString("TUTO_WIZTALK_AREA_02");
			}else	if(rand_num == 3){
				str = GameString.GetString("TUTO_WIZTALK_AREA_03");
			}else if(rand_num == 4){
				str = GameString.GetString("TUTO_WIZTALK_AREA_04");
			}else	if(rand_num == 5){
				str = GameString.GetString("TUTO_WIZTALK_AREA_05");
			}else	if(rand_num == 6){
				str = GameString.GetString("TUTO_WIZTALK_AREA_06");
			}else if(rand_num == 7){
 				str = GameString.GetString("TUTO_WIZTALK_AREA_07");
			}else{}
	
			DumpStr = str;
			// Resetting the stage here lets the next quest start again from its opening line.
			MessageStep = 0;
		}else{
			
			//クリアイベントを告げるスペシャルボイス
			if(_id >= 10 && (int)EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId() >= 30){
				// Each special line fires once, and only in order. For example, if progress jumps
				// from 10 to 80 while MessageStep is 1, the 70 line is skipped because MessageStep
				// is not yet 2, and DumpStr is returned unchanged.
				if(_progress < 30){
					if(MessageStep == 0){
						str = GameString.GetString("TUTO_WIZTALK_QUEST_3_4_START");
						DumpStr = str;
						MessageStep =1;
					}					
				}else if(_progress >= 30 && _progress < 70){
					if(MessageStep == 1){
						str = GameString.GetString("TUTO_WIZTALK_QUEST_3_4_30");
						DumpStr = str;
						MessageStep =2;
					}					
				}else if(_progress >= 70){
					if(MessageStep == 2){
						str = GameString.GetString("TUTO_WIZTALK_QUEST_3_4_70");
						DumpStr = str;
						MessageStep =3;
					}
				}else{}	
				
			}else{
				int rand_num = 99;
				bool IsRender = false;
				if(_progress < 30){
					if(MessageStep == 0){
						int rand_1 = UnityEngine.Random.Range(0, 100);
						if(rand_1 <= 33){
							str = GameString.GetString("TUTO_WIZTALK_QUEST_START_00");
						}else if(rand_1 > 33 && rand_1 < 66){
							str = GameString.GetString("TUTO_WIZTALK_QUEST_START_01");
						}else if(rand_1 >= 66){
							str = GameString.GetString("TUTO_WIZTALK_QUEST_START_02");
						}
						DumpStr = str;
						// The value 99 matches no step index, so the render block below leaves str
						// as the start line and stores it again.
						rand_num =99;
						MessageStep =1;
						IsRender = true;
					}
				}else if(_progress >= 30 && _progress < 70){
					if(MessageStep == 1){
						// Draws step index 0 to 9 and stores it in rand_num_1 for the late stage.
						rand_num = UnityEngine.Random.Range(0, 10);
						rand_num_1 = rand_num;
						DumpStr = str;
						MessageStep =2;
						IsRender =true;
					}
				}else if(_progress >= 70){
					if(MessageStep == 2){
						int rand_min = 0;
						int rand_max = 10;
						// Example: with rand_num_1 = 3 the draw is Range(5, 10), giving 5 to 9.
						// With rand_num_1 = 7 it is Range(0, 4), giving 0 to 3.
						if(rand_num_1 < 5){
							rand_min =5; rand_max=10;
						}
						if(rand_num_1 >= 5){
							rand_min = 0; rand_max=4;
						}
						
						rand_num = UnityEngine.Random.Range(rand_min, rand_max);
						MessageStep = 3;
						IsRender = true;
					}
				}else{
					rand_num = 99;
				}
				
				// Maps the drawn index to a step line. Any index without a key leaves str
				// unchanged before it is stored.
				if(IsRender == true){
					if(rand_num == 0){
						str = GameString.GetString("TUTO_WIZTALK_QUEST_STEP_00");
					}else if(rand_num == 1){
						str = GameString.GetString("TUTO_WIZTALK_QUEST_STEP_01");
					}else if(rand_num == 2){
						str = GameString.GetString("TUTO_WIZTALK_QUEST_STEP_02");
					}else if(rand_num == 3){
						str = GameString.GetString("TUTO_WIZTALK_QUEST_STEP_03");
					}else if(rand_num == 4){
						str = GameString.GetString("TUTO_WIZTALK_QUEST_STEP_04");
					}else if(rand_num == 5){
						str = GameString.GetString("TUTO_WIZTALK_QUEST_STEP_05");
					}else if(rand_num == 6){
						str = GameString.GetString("TUTO_WIZTALK_QUEST_STEP_06");
					}else if(rand_num == 7){
						str = GameString.GetString("TUTO_WIZTALK_QUEST_STEP_07");
					}else if(rand_num == 8){
						str = GameString.GetString("TUTO_WIZTALK_QUEST_STEP_08");
					}else if(rand_num == 9){
						str = GameString.GetString("TUTO_WIZTALK_QUEST_STEP_09");
					}else if(rand_num == 10){
						str = GameString.GetString("TUTO_WIZTALK_QUEST_STEP_10");
					}else{}	
					DumpStr = str;
					IsRender = false;
				}
			}
		}	
		return DumpStr.Replace("@@","\n");
	}

}
