/*
 * Plays a scripted conversation scene. Open takes a comma-separated script, either passed in as a
 * string or read from a text asset, and import turns each line into a Command subclass in
 * command_list. Next then steps command_index through that list and calls each command's Play.
 * Most commands act at once and call Next themselves; the others wait for counted window or
 * character tweens (action_count, drained by OnActionComplete), a text reveal followed by a press
 * routed through OnPressed, a fader callback, or the owner object reacting to an EVENT message.
 * The nested commands change the three character slots (L, C, R), the background and the message
 * window through the outer class's fields, which they reach via their owner reference. When the
 * list runs out, Next calls Exit, which closes the window and, if a FaderManager instance exists,
 * fires the close callback and destroys this object.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections.Generic;

/// <summary>
/// Holds all per-scene state for the nested Command classes. They read and write its private fields
/// directly through their owner reference, so renaming or retyping a field here affects those
/// command classes as well.
/// </summary>
public class TalkManager : EL_Singleton< TalkManager >
{

    public enum COMMAND
    {
        EXIT,

        IMG,
        NAME,

        OPEN,	// オープニングの再生
        CLOSE,	// オープニングの停止

        IN,		// フェードイン
        OUT,	// フェードアウト

        TALK,	// 会話

        EVENT,	// イベント処理

        FADE,	// フェード
    };

    /// <summary>
    /// Selects character slots. L, C and R are single slots; LR means both L and R; ALL means L, C
    /// and R. MAX is the member count and sizes Controller.name, so every value, NONE included, is
    /// a valid index into that array.
    /// </summary>
    public enum TARGET
    {
        L,
        C,
        R,

        LR,
        ALL,
        NONE,

        MAX		// 件数
    };


    /// <summary>
    /// Signature of the callback that Open stores and Exit invokes once the scene has closed.
    /// </summary>
    public delegate void OnCloseCompleteDelegte();

    /// <summary>
    /// Exit runs only while state is EXEC. EXEC is the first member, so a new instance starts in
    /// EXEC and the first Exit call goes through; any later call returns early.
    /// </summary>
    public enum STATE
    {
        EXEC,	// 実行中
        EXIT,	// 終了
    };


    /// <summary>
    /// Open overwrites this, and readFileCSV looks it up as the resource CSV/Event/&lt;name&gt;
    /// when no script text is passed.
    /// </summary>
    public string event_file_name = "sample";
    /// <summary>
    /// Holds the full text of the current TALK line, with &lt;C&gt; already turned into a comma.
    /// OnTextUpdate shows growing prefixes of it, and Skip compares the shown length against its
    /// length.
    /// </summary>
    string text_message_source = string.Empty;//メッセージ格納用の変数
    private Controller controller = new Controller();
    /// <summary>
    /// Speaker names indexed by (int)TARGET. Cmd_Name writes them and Cmd_Talk reads them later. An
    /// entry stays null until a NAME line sets it.
    /// </summary>
    public class Controller
    {
        public string[] name = new string[(int)TARGET.MAX];
    };


    /// <summary>
    /// Parent that Cmd_Quake shakes. Each shake frame moves it to a random offset, and it is put
    /// back at the origin when the quake ends.
    /// </summary>
    [SerializeField]
    private GameObject obj_adjust_all;

    [SerializeField]
    private GameObject obj_chara_l; //キャラクターlの移動とか用


    [SerializeField]
    private GameObject obj_chara_c; //キャラクターcの移動とか用

    [SerializeField]
    private GameObject obj_chara_r; //キャラクターrの移動とか用

    /// <summary>
    /// These adjust objects carry the "in"/"out" tweens that Cmd_In and Cmd_Out play, and
    /// FocusDepth sets their z.
    /// </summary>
    [SerializeField]
    private GameObject obj_adjust_l;//キャラの向きとか用
    [SerializeField]
    private GameObject obj_adjust_c;//キャラの向きとか用
    [SerializeField]
    private GameObject obj_adjust_r;//キャラの向きとか用

    [SerializeField]
    private GameObject obj_back;
    [SerializeField]
    private GameObject obj_window;
    [SerializeField]
    private SysFontText text_message;
    [SerializeField]
    private SysFontText text_chara_name;
    /// <summary>
    /// The alpha of these two sprites follows OnUpdateFadeColor while the window opens or closes.
    /// </summary>
    [SerializeField]
    private exSprite obj_fade_u;
    [SerializeField]
    private exSprite obj_fade_l;
    /// <summary>
    /// Sprite whose alpha the IN_BACK and OUT_BACK fade types tween, tinted with the command's
    /// color.
    /// </summary>
    [SerializeField]
    private exSprite obj_fade_back;

    /// <summary>
    /// Start records the message text's resting y here. Cmd_Talk uses it as is when a name is shown
    /// and adds text_3line_offset when none is shown; with a rest y of 0, a nameless line sits at y
    /// 22.
    /// </summary>
    private float text_default_localPosition;
    private float text_3line_offset = 22.0f;

    /// <summary>
    /// SetFastTextSpeed_us and SetNormalTextSpeed_us swap this button's sprite between its pressed
    /// and unpressed frames.
    /// </summary>
    [SerializeField]
    private exSprite obj_skip_button;
    /// <summary>
    /// Used as the iTween "speed" for the character reveal. It holds either normal_text_speed or
    /// fast_text_speed, depending on skip mode.
    /// </summary>
    private float text_speed;
    public float normal_text_speed;  //イベントの文字送りの速度は何でしょう？
    public float fast_text_speed;
    /// <summary>
    /// OnTextUpdate plays the text sound only on character counts that are multiples of this value;
    /// Mathf.Max keeps a zero or negative setting from dividing by zero. With 2, the sound plays
    /// when the fourth character appears but not the third.
    /// </summary>
    public int textSkipSERange = 2; //一文字目はせーなしで

    /// <summary>
    /// Number of started window or character tweens still pending. Each completion calls
    /// OnActionComplete, and the scene advances when the count falls to zero or below.
    /// </summary>
    int action_count = 0;
    /// <summary>
    /// Starts at -1 so the first Next moves to index 0. Code that indexes command_list checks that
    /// it is 0 or more, because the speed setters can run before any command has played.
    /// </summary>
    int command_index = -1;
    /// <summary>
    /// While true, Update calls the current command's Play every frame. Cmd_Quake switches it on
    /// for its duration and off when done.
    /// </summary>
    bool play_repeatedly = false;


    /// <summary>
    /// Per remote image index, per slot positions set by DLIMGPOS and removed by DLIMGPOS_RESET.
    /// Cmd_Img prefers these over target_pos_dic when showing that image. Open rebuilds it.
    /// </summary>
    Dictionary<int, Dictionary<TARGET, Vector3>> dl_image_pos_dic;
    Dictionary<int, Dictionary<TARGET, Vector3>> dl_image_scale_dic;
    /// <summary>
    /// Last position and scale that POS and SCALE gave each slot. Open seeds L, C and R with the
    /// origin and unit scale, and Cmd_Img falls back to these values.
    /// </summary>
    Dictionary<TARGET, Vector3> target_pos_dic;
    Dictionary<TARGET, Vector3> target_scale_dic;
    /// <summary>
    /// Number of DLIMG and DLBGIMG lines read by import, counted even when their index fails to
    /// parse. Cmd_Img applies the stored positions and scales only when it is above zero. Open
    /// resets it before import runs.
    /// </summary>
    int dl_image_count = 0;

    /// <summary>
    /// Exact, case-sensitive match; any other text, including lowercase "l" or an empty field,
    /// gives NONE.
    /// </summary>
    public TARGET ParseTarget(string str)
    {
        switch (str)
        {
            case "L": return TARGET.L;
            case "R": return TARGET.R;
            case "C": return TARGET.C;
            case "LR": return TARGET.LR;
            case "ALL": return TARGET.ALL;
            case "NONE":
            default: return TARGET.NONE;
        }
    }

    /// <summary>
    /// イベントコマンドのスキップ
    /// </summary>
    /// <value><c>true</c> if debug event command skip; otherwise, <c>false</c>.</value>
    public bool DebugEventCommandSkip { get { return false; } set { m_DebugEventCommandSkip = value; } }
    bool m_DebugEventCommandSkip = false;

    /// <summary>
    /// テキストの更新スキップ
    /// </summary>
    /// <value><c>true</c> if debug auto text skip; otherwise, <c>false</c>.</value>
    public bool DebugAutoTextSkip { get { return false; } set { m_DebugAutoTextSkip = value; } }
    bool m_DebugAutoTextSkip = false;

    /// <summary>
    /// Set by Open. Exit reads it to choose between a masking fade-in that runs the callback and
    /// destroy afterwards, and doing both immediately.
    /// </summary>
    bool m_needFadeOut;		// オープン時にフェードアウトさせるかどうかのフラグ

    /// <summary>
    /// Owner passed to Open. Cmd_Event sends its messages here, and the receiver must call Next on
    /// the TalkManager it is given before the script can continue.
    /// </summary>
    GameObject obj;
    /// <summary>
    /// Callback from Open, run by Exit after the close. On the faded path it is cleared after the
    /// call.
    /// </summary>
    OnCloseCompleteDelegte onCloseCompleteDelegte;
    /// <summary>
    /// Built fresh by each import call. If import never runs because the file load failed, it keeps
    /// its earlier value.
    /// </summary>
    List<Command> command_list;
    protected override void Initialize()
    {
    }

    /// <summary>
    /// Captures the message text's y before any TALK moves it, so every line is placed relative to
    /// the same base.
    /// </summary>
    void Start()
    {
        text_default_localPosition = text_message.gameObject.transform.localPosition.y;
    }
    STATE state;

    /// <param name="_event_file_name">イベントファイル名</param>
    /// <param name="_owner">このイベントを呼び出したオブジェクト</param>
    /// <param name="handle">Close完了後呼ばれる関数</param>
    public void Open(string _event_file_name, GameObject _owner, OnCloseCompleteDelegte handle = null, bool needFadeOut = true, string scriptText = null)
    {
        // Open never calls Next itself. The first command starts only when OnActionComplete drains
        // the action_count that OpenWindow raises below.
        obj = _owner;
        onCloseCompleteDelegte = handle;
        // Reset before import, because import counts DLIMG and DLBGIMG lines into this field.
        dl_image_count = 0;

        event_file_name = _event_file_name;
        if (scriptText != null)
        {
            // In inline script text, @N@ becomes a line break that separates commands, and @EN@
            // becomes a backslash-n pair that the TALK parser later turns into a line break inside
            // one message. So "TALK,L,Hi@EN@there@N@COMMENT" gives two lines, and the first
            // message reads "Hi", a new line, then "there".
            scriptText = scriptText.Replace("@N@", "\n").Replace("@EN@", "\\n");
            import(scriptText.Split('\n'));
        }
        else
        {
            // If the resource is missing, readFileCSV throws. The exception is logged here and
            // import is skipped for this call.
            try
            {
                string[] sceneData = readFileCSV(event_file_name);
                import(sceneData);
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }
        m_needFadeOut = needFadeOut;
        if (m_needFadeOut && FaderManager.GetInstance() != null)
        {
            FaderManager.GetInstance().FadeOut_MaskingMenu(null);

        }
        // All slots and the background start hidden. The OnActionStartIn handlers and the
        // background commands turn them on when the script asks for them.
        obj_chara_l.gameObject.SetActive(false);
        obj_chara_c.gameObject.SetActive(false);
        obj_chara_r.gameObject.SetActive(false);
        obj_back.gameObject.SetActive(false);
        // Fresh dictionaries for each Open, so per-image overrides and slot defaults from an
        // earlier scene do not carry over.
        dl_image_scale_dic = new Dictionary<int, Dictionary<TARGET, Vector3>>();
        dl_image_pos_dic = new Dictionary<int, Dictionary<TARGET, Vector3>>();

        target_scale_dic = new Dictionary<TARGET, Vector3>();

        target_pos_dic = new Dictionary<TARGET, Vector3>();

        // Defaults that Cmd_Img falls back to until POS or SCALE replace them: unit scale and the
        // origin for each slot.
        target_scale_dic[TARGET.L] = new Vector3(1, 1, 1);
        target_scale_dic[TARGET.C] = new Vector3(1, 1, 1);
        target_scale_dic[TARGET.R] = new Vector3(1, 1, 1);

        target_pos_dic[TARGET.L] = new Vector3(0, 0, 0);
        target_pos_dic[TARGET.C] = new Vector3(0, 0, 0);
        target_pos_dic[TARGET.R] = new Vector3(0, 0, 0);

        // Clears any fast-skip mode left over and restores the button sprite. With command_index
        // still at -1, no command's Update is called.
        SetNormalTextSpeed_us();

        OpenWindow();

        // Swipe input is disabled for the length of the scene; both of Exit's destroy paths enable
        // it again.
        EX2D_SwipeController.SetEnable(false, gameObject);
    }

    public void OpenWindow()
    {
        // Every SimpleITween on the window whose id is "in" is played, and each one adds one to
        // action_count. With two such tweens, the scene waits for two completions.
        SimpleITween[] tweens = obj_window.GetComponents<SimpleITween>();
        foreach (SimpleITween tween in tweens)
        {
            if (tween.id == "in")
            {
                tween.Play();
                ++action_count;
            }
        }
        obj_skip_button.gameObject.SetActive(true);
        // Tweens a value from 0 to 1 over 0.25 seconds and calls OnUpdateFadeColor on this object
        // each step, fading in the two fade sprites.
        iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "time", 0.25f, "onupdate", "OnUpdateFadeColor"));
        text_message.Text = string.Empty;
    }

    private void CloseWindow()
    {
        // Mirrors OpenWindow: it hides the skip button, plays and counts the "out" tweens, and
        // fades the two sprites from 1 to 0.
        obj_skip_button.gameObject.SetActive(false);
        SimpleITween[] tweens = obj_window.GetComponents<SimpleITween>();
        foreach (SimpleITween tween in tweens)
        {
            if (tween.id == "out")
            {
                tween.Play();
                ++action_count;
            }
        }
        iTween.ValueTo(gameObject, iTween.Hash("from", 1, "to", 0, "time", 0.25f, "onupdate", "OnUpdateFadeColor"));
        text_message.Text = string.Empty;
    }

    void OnUpdateFadeColor(float param)
    {
        // Both sprites keep a white tint and take param as alpha, so 0.5 leaves them half
        // transparent. Commit is called after each color change.
        obj_fade_u.color = new Color(1, 1, 1, param);
        obj_fade_u.Commit();
        obj_fade_l.color = new Color(1, 1, 1, param);
        obj_fade_l.Commit();
    }

    public void Exit()
    {
        // Setting EXIT first makes repeat calls, for example from a late tween completion, return
        // here.
        if ( state != STATE.EXEC ) return;
        state = STATE.EXIT;
        
        if ( FaderManager.GetInstance() != null )
		{
			if( m_needFadeOut )
			{
				// On the faded path, the callback and the destroy wait until the masking fade-in
				// reports completion.
				FaderManager.GetInstance().FadeIn_MaskingMenu(()=>{
					
					if( onCloseCompleteDelegte != null )
					{
						onCloseCompleteDelegte();
						onCloseCompleteDelegte = null;
					}
					
					GameObject.Destroy( gameObject );
                    EX2D_SwipeController.SetEnable(true, gameObject);
				} );
			}
			else
			{
				if( onCloseCompleteDelegte != null )
				{
					onCloseCompleteDelegte();
				}
				GameObject.Destroy( gameObject );
                EX2D_SwipeController.SetEnable(true, gameObject);
			}
		}
        // Runs whether or not a FaderManager exists, so the window's "out" tweens start while any
        // fade is in progress.
        CloseWindow();
        // Releases the prologue textures that DLIMG and DLBGIMG commands looked up by index.
        GameManager.GetInstance().DestoryCurrentPrologueTexture();
    }

    void Update()
    {
        // Each frame re-runs the current command while play_repeatedly is set. The count check
        // keeps it from indexing past the end after the last command.
        if (play_repeatedly && command_index < command_list.Count)
        {
            command_list[command_index].Play();
        }
    }

    public void Next()
    {
        // Pre-increment: with three commands and command_index at 2, the index becomes 3, fails
        // the check, and Exit runs instead.
        if (++command_index < command_list.Count)
        {
            command_list[command_index].Play();
        }
        else
        {
            Exit();
        }
    }

    void OnActionComplete()
    {
        // Example: Cmd_In with ALL and one "in" tween on each of the three adjust objects raises
        // the count by three; only the third completion reaches zero and calls Next.
        if (--action_count <= 0)
        {
            Next();
        }
    }

    void OnActionStartInL()
    {
        // Turns on the slot that Open hid, at the start of its entry animation.
        obj_chara_l.gameObject.SetActive(true);
    }

    void OnActionStartInC()
    {
        obj_chara_c.gameObject.SetActive(true);
    }

    void OnActionStartInR()
    {
        obj_chara_r.gameObject.SetActive(true);
    }

    void OnActionCompleteOutL()
    {
        // Hides the slot at the end of its exit animation and counts that completion toward
        // advancing.
        obj_chara_l.gameObject.SetActive(false);
        OnActionComplete();
    }

    void OnActionCompleteOutC()
    {
        obj_chara_c.gameObject.SetActive(false);
        OnActionComplete();
    }

    void OnActionCompleteOutR()
    {
        obj_chara_r.gameObject.SetActive(false);
        OnActionComplete();
    }

    void Focus(TARGET _target)
    {
        // LR lights both side slots. ALL, NONE and MAX match none of these tests, so they dim all
        // three slots.
        FocusDepth(TARGET.L, (_target == TARGET.L || _target == TARGET.LR));
        FocusColor(TARGET.L, (_target == TARGET.L || _target == TARGET.LR));
        FocusDepth(TARGET.C, (_target == TARGET.C));
        FocusColor(TARGET.C, (_target == TARGET.C));
        FocusDepth(TARGET.R, (_target == TARGET.R || _target == TARGET.LR));
        FocusColor(TARGET.R, (_target == TARGET.R || _target == TARGET.LR));
    }

    void FocusDepth(TARGET _target, bool isEnable)
    {
        switch (_target)
        {
            case TARGET.L:
                {
                    var v = obj_adjust_l.transform.localPosition;
                    // A focused slot gets z of -20 minus its offset and an unfocused one -10 minus
                    // its offset: L is -21 or -11, C is -22 or -12, R is -23 or -13. Any focused
                    // slot therefore has a more negative z than every unfocused one, and the
                    // offsets keep the three slots on different planes.
                    v.z = (-(isEnable ? 20 : 10)) - 1;
                    obj_adjust_l.transform.localPosition = v;
                }
                break;
            case TARGET.C:
                {
                    var v = obj_adjust_c.transform.localPosition;
                    v.z = (-(isEnable ? 20 : 10)) - 2;
                    obj_adjust_c.transform.localPosition = v;
                }
                break;
            case TARGET.R:
                {
                    var v = obj_adjust_r.transform.localPosition;
                    v.z = (-(isEnable ? 20 : 10)) - 3;
                    obj_adjust_r.transform.localPosition = v;
                }
                break;
        }

    }

    void FocusColor(TARGET _target, bool isEnable)
    {
        // Only L, C and R have cases, so LR, ALL and NONE leave every tint as it is. Focused slots
        // get a white tint and the rest gray.
        switch (_target)
        {
            case TARGET.L:
                obj_chara_l.renderer.material.color = isEnable ? Color.white : Color.gray;
                break;
            case TARGET.C:
                obj_chara_c.renderer.material.color = isEnable ? Color.white : Color.gray;
                break;
            case TARGET.R:
                obj_chara_r.renderer.material.color = isEnable ? Color.white : Color.gray;
                break;
        }
    }

    /// <summary>
    /// Base command. The default Play advances at once, Skip returns false so a press does not
    /// advance, and Update does nothing. A subclass that does not call Next from Play must have
    /// something else call it, or the script stops on that command.
    /// </summary>
    public class Command
    {
        protected TalkManager owner;
        public Command(TalkManager _owner)
        {
            owner = _owner;
        }

        public virtual void Play()
        {
            owner.Next();
        }

        /// <summary>
        /// OnPressed calls this. Returning true lets the press play the confirm sound and move to
        /// the next command.
        /// </summary>
        public virtual bool Skip()
        {
            return false;
        }

        public virtual bool isPaused()
        {
            return false;
        }

        public virtual void Update()
        {
        }
    }

    public class Cmd_ImgBack : Command
    {
        public int remote_image_index;
        public Cmd_ImgBack(TalkManager _owner)
            : base(_owner)
        {
        }

        public override void Play()
        {
			// If the prologue store has no texture at this index, the background is left as it
			// was, but the script still advances.
			if( GameManager.GetInstance().HasCurrentPrologueTexture( remote_image_index ) )
			{
				owner.obj_back.renderer.material.mainTexture = GameManager.GetInstance().GetCurrentPrologueTexture( remote_image_index );
            	owner.obj_back.gameObject.SetActive(true);
			}		
            owner.Next();
        }
    }

    public class Cmd_ImgBackOff : Command
    {
        public Cmd_ImgBackOff(TalkManager _owner)
            : base(_owner)
        {
        }

        public override void Play()
        {
            // Hides the background; its texture stays assigned, so a later BGIMGON shows the same
            // image.
            owner.obj_back.gameObject.SetActive(false);
            owner.Next();
        }
    }

    public class Cmd_ImgBackOn : Command
    {
        public Cmd_ImgBackOn(TalkManager _owner)
            : base(_owner)
        {
        }

        public override void Play()
        {
            owner.obj_back.gameObject.SetActive(true);
            owner.Next();
        }
    }


    //キャラクター画像
    public class Cmd_Img : Command
    {
        /// <summary>
        /// L is served by L, LR and ALL; C only by C and ALL; R by R, LR and ALL.
        /// </summary>
        public TARGET target;
        /// <summary>
        /// true for DLIMG lines, which take the texture from the prologue store by
        /// remote_image_index; false for IMG lines, which load Textures/NPC/&lt;file_name&gt; from
        /// Resources.
        /// </summary>
        public bool is_remote_image;
        public int remote_image_index;

        public string file_name = string.Empty;
        public Cmd_Img(TalkManager _owner)
            : base(_owner)
        {
        }

        public override void Play()
        {
            if (target == TARGET.L || target == TARGET.ALL || target == TARGET.LR)
            {
                if (is_remote_image == true)
                {
                    if (GameManager.GetInstance().HasCurrentPrologueTexture( remote_image_index ))
                    {
                        owner.obj_chara_l.renderer.material.mainTexture = GameManager.GetInstance().GetCurrentPrologueTexture( remote_image_index );
                    }
                }
                else
                {
                    // Resources.Load returns null when no such asset exists, and the slot is then
                    // left with no texture.
                    owner.obj_chara_l.renderer.material.mainTexture = (Texture)Resources.Load("Textures/NPC/" + file_name);
                }
                // Stored positions and scales are applied only when the script contains DLIMG or
                // DLBGIMG lines. A per-image override for this index and slot wins over the slot's
                // POS and SCALE default.
                if (owner.dl_image_count > 0)
                {
                    //位置変更もここで
                    if (is_remote_image == true
                        && owner.dl_image_scale_dic.ContainsKey(remote_image_index)
                        && owner.dl_image_scale_dic[remote_image_index].ContainsKey(TalkManager.TARGET.L))
                    {
                        owner.obj_chara_l.transform.localScale = owner.dl_image_scale_dic[remote_image_index][TalkManager.TARGET.L];
                    }
                    else if (owner.target_scale_dic.ContainsKey(TalkManager.TARGET.L))
                    {
                        owner.obj_chara_l.transform.localScale = owner.target_scale_dic[TalkManager.TARGET.L];
                    }

                    if (is_remote_image == true
                        && owner.dl_image_pos_dic.ContainsKey(remote_image_index)
                        && owner.dl_image_pos_dic[remote_image_index].ContainsKey(TalkManager.TARGET.L))
                    {
                        owner.obj_chara_l.transform.localPosition = owner.dl_image_pos_dic[remote_image_index][TalkManager.TARGET.L];
                    }
                    else if (owner.target_scale_dic.ContainsKey(TalkManager.TARGET.L))
                    {
                        owner.obj_chara_l.transform.localPosition = owner.target_pos_dic[TalkManager.TARGET.L];
                    }
                }
            }
            // Unlike the side slots, the center slot is not selected by LR.
            if (target == TARGET.C || target == TARGET.ALL)
            {
                if (is_remote_image == true)
                {
                    if (GameManager.GetInstance().HasCurrentPrologueTexture( remote_image_index ))
                    {
                        owner.obj_chara_c.renderer.material.mainTexture = GameManager.GetInstance().GetCurrentPrologueTexture( remote_image_index );
                    }
                }
                else
                {
                    owner.obj_chara_c.renderer.material.mainTexture = (Texture)Resources.Load("Textures/NPC/" + file_name);
                }
                if (owner.dl_image_count > 0)
                {
                    if (is_remote_image == true
                        && owner.dl_image_scale_dic.ContainsKey(remote_image_index)
                        && owner.dl_image_scale_dic[remote_image_index].ContainsKey(TalkManager.TARGET.C))
                    {
                        owner.obj_chara_c.transform.localScale = owner.dl_image_scale_dic[remote_image_index][TalkManager.TARGET.C];
                    }
                    else if (owner.target_scale_dic.ContainsKey(TalkManager.TARGET.C))
                    {
                        owner.obj_chara_c.transform.localScale = owner.target_scale_dic[TalkManager.TARGET.C];
                    }

                    if (is_remote_image == true
                        && owner.dl_image_pos_dic.ContainsKey(remote_image_index)
                        && owner.dl_image_pos_dic[remote_image_index].ContainsKey(TalkManager.TARGET.C))
                    {
                        owner.obj_chara_c.transform.localPosition = owner.dl_image_pos_dic[remote_image_index][TalkManager.TARGET.C];
                    }
                    else if (owner.target_scale_dic.ContainsKey(TalkManager.TARGET.C))
                    {
                        owner.obj_chara_c.transform.localPosition = owner.target_pos_dic[TalkManager.TARGET.C];
                    }
                }
            }
            if (target == TARGET.R || target == TARGET.ALL || target == TARGET.LR)
            {
                if (is_remote_image == true)
                {
                    if (GameManager.GetInstance().HasCurrentPrologueTexture( remote_image_index ))
                    {
                        owner.obj_chara_r.renderer.material.mainTexture = GameManager.GetInstance().GetCurrentPrologueTexture( remote_image_index );
                    }
                }
                else
                {
                    owner.obj_chara_r.renderer.material.mainTexture = (Texture)Resources.Load("Textures/NPC/" + file_name);
                }
                if (owner.dl_image_count > 0)
                {
                    if (is_remote_image == true
                        && owner.dl_image_scale_dic.ContainsKey(remote_image_index)
                        && owner.dl_image_scale_dic[remote_image_index].ContainsKey(TalkManager.TARGET.R))
                    {
                        owner.obj_chara_r.transform.localScale = owner.dl_image_scale_dic[remote_image_index][TalkManager.TARGET.R];
                    }
                    else if (owner.target_scale_dic.ContainsKey(TalkManager.TARGET.R))
                    {
                        owner.obj_chara_r.transform.localScale = owner.target_scale_dic[TalkManager.TARGET.R];
                    }

                    if (is_remote_image == true
                        && owner.dl_image_pos_dic.ContainsKey(remote_image_index)
                        && owner.dl_image_pos_dic[remote_image_index].ContainsKey(TalkManager.TARGET.R))
                    {
                        owner.obj_chara_r.transform.localPosition = owner.dl_image_pos_dic[remote_image_index][TalkManager.TARGET.R];
                    }
                    else if (owner.target_scale_dic.ContainsKey(TalkManager.TARGET.R))
                    {
                        owner.obj_chara_r.transform.localPosition = owner.target_pos_dic[TalkManager.TARGET.R];
                    }
                }
            }
            // Everything above is applied synchronously, so the next command starts in the same
            // frame.
            owner.Next();
        }
    }

    public class Cmd_Name : Command
    {
        public TARGET target;
        public string name = string.Empty;
        public Cmd_Name(TalkManager _owner)
            : base(_owner)
        {
        }

        public override void Play()
        {
            // The name is stored under any target value, NONE included, and is shown by the next
            // TALK for that target.
            owner.controller.name[(int)target] = name;
            owner.Next();
        }
    }


    /// <summary>
    /// Shakes obj_adjust_all for duration seconds, with offsets up to rangeX and rangeY on each
    /// axis.
    /// </summary>
    public class Cmd_Quake : Command
    {
        public TARGET target;

        private bool is_initialized = false;

        public string name = string.Empty;
        public float duration = 5.0f;
        private float restTime = 5.0f;
        public float rangeX = 5.0f;
        public float rangeY = 5.0f;

        public Cmd_Quake(TalkManager _owner) : base(_owner)
        {
        }

        public override void Play()
        {
            if (!is_initialized)
            {
                // The first call copies the duration and turns on play_repeatedly, so Update keeps
                // calling Play every frame. A duration of 0 or less ends the quake on this same
                // call.
                restTime = duration;
                owner.play_repeatedly = true;
                is_initialized = true;
            }
            if (restTime <= 0.0f)
            {
                // Ends the shake: stops the per-frame replay, puts the parent back at the origin,
                // and advances.
                owner.play_repeatedly = false;
                owner.obj_adjust_all.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
                owner.Next();
            }
            else
            {
                // Random.value lies in [0, 1], so the offset lies in [-rangeX, rangeX]; with
                // rangeX 5 and a value of 0.2 this gives 0.2*10-5 = -3.
                float x = UnityEngine.Random.value * rangeX * 2 - rangeX;
                float y = UnityEngine.Random.value * rangeY * 2 - rangeY;
                owner.obj_adjust_all.transform.localPosition = new Vector3(x, y, 0.0f);
                // Counts down by frame time; each frame up to that point shows a new random
                // offset.
                restTime -= Time.deltaTime;
            }
        }
    }

    public class Cmd_Open : Command
    {
        public Cmd_Open(TalkManager _owner)
            : base(_owner)
        {
        }

        public override void Play()
        {
            // OpenWindow adds its "in" tweens to action_count, and advancing is left to
            // OnActionComplete.
            owner.OpenWindow();
        }
    }

    public class Cmd_Close : Command
    {
        public Cmd_Close(TalkManager _owner)
            : base(_owner)
        {
        }

        public override void Play()
        {
            // CloseWindow adds its "out" tweens to action_count, and advancing is left to
            // OnActionComplete.
            owner.CloseWindow();
        }
    }

    public class Cmd_In : Command
    {
        public TARGET target;
        public Cmd_In(TalkManager _owner)
            : base(_owner)
        {
        }

        public override void Play()
        {
            // Clears the name and message while characters enter. The gray tint only applies to a
            // single-slot target, because FocusColor handles only L, C and R.
            owner.FocusColor(target, false);
            owner.text_chara_name.Text = string.Empty;
            owner.text_message.Text = string.Empty;

            // Plays each "in" tween on the selected slots' adjust objects and counts each one. The
            // script advances through OnActionComplete once all of them finish.
            if (target == TARGET.L || target == TARGET.ALL || target == TARGET.LR)
            {
                SimpleITween[] tweens = owner.obj_adjust_l.GetComponents<SimpleITween>();
                foreach (SimpleITween tween in tweens)
                {
                    if (tween.id == "in")
                    {
                        tween.Play();
                        owner.action_count += 1;
                    }
                }
            }
            if (target == TARGET.C || target == TARGET.ALL)
            {
                SimpleITween[] tweens = owner.obj_adjust_c.GetComponents<SimpleITween>();
                foreach (SimpleITween tween in tweens)
                {
                    if (tween.id == "in")
                    {
                        tween.Play();
                        owner.action_count += 1;
                    }
                }
            }
            if (target == TARGET.R || target == TARGET.ALL || target == TARGET.LR)
            {
                SimpleITween[] tweens = owner.obj_adjust_r.GetComponents<SimpleITween>();
                foreach (SimpleITween tween in tweens)
                {
                    if (tween.id == "in")
                    {
                        tween.Play();
                        owner.action_count += 1;
                    }
                }
            }
        }
    }

    public class Cmd_Out : Command
    {
        public TARGET target;
        public Cmd_Out(TalkManager _owner)
            : base(_owner)
        {
        }

        public override void Play()
        {
            owner.FocusColor(target, false);
            owner.text_chara_name.Text = string.Empty;
            owner.text_message.Text = string.Empty;

            // Plays each "out" tween on the selected slots' adjust objects and counts each one.
            // The completion handlers hide each slot and then advance.
            if (target == TARGET.L || target == TARGET.ALL || target == TARGET.LR)
            {
                SimpleITween[] tweens = owner.obj_adjust_l.GetComponents<SimpleITween>();
                foreach (SimpleITween tween in tweens)
                {
                    if (tween.id == "out")
                    {
                        tween.Play();
                        owner.action_count += 1;
                    }
                }
            }
            if (target == TARGET.C || target == TARGET.ALL)
            {
                SimpleITween[] tweens = owner.obj_adjust_c.GetComponents<SimpleITween>();
                foreach (SimpleITween tween in tweens)
                {
                    if (tween.id == "out")
                    {
                        tween.Play();
                        owner.action_count += 1;
                    }
                }
            }
            if (target == TARGET.R || target == TARGET.ALL || target == TARGET.LR)
            {
                SimpleITween[] tweens = owner.obj_adjust_r.GetComponents<SimpleITween>();
                foreach (SimpleITween tween in tweens)
                {
                    if (tween.id == "out")
                    {
                        tween.Play();
                        owner.action_count += 1;
                    }
                }
            }
        }
    }

    public class Cmd_Talk : Command
    {
        public TARGET target;
        public string message = string.Empty;
        public Cmd_Talk(TalkManager _owner)
            : base(_owner)
        {
        }

        public override void Play()
        {

            // Highlights the speaker; for ALL or NONE, all slots are dimmed.
            owner.Focus(target);
            // A slot without a NAME yet gives null, which becomes an empty name and selects the
            // offset layout below.
            owner.text_chara_name.Text = owner.controller.name[(int)target] ?? string.Empty;
            var pos = owner.text_message.gameObject.transform.localPosition;
            // A named line keeps the recorded rest y. A nameless line is raised by
            // text_3line_offset into the space the name would take.
            pos.y =
                (owner.text_chara_name.Text.Length > 0)
                ? owner.text_default_localPosition
                : (owner.text_default_localPosition + owner.text_3line_offset);

            owner.text_message.gameObject.transform.localPosition = pos;
            owner.text_message.Text = string.Empty;
            // <C> stands in for a comma, because import splits each line on commas and a literal
            // comma would cut the message short: "Yes<C> sir" shows as "Yes, sir".
            owner.text_message_source = message.Replace("<C>", ",");

            // The tween runs on the text object, but its start, update and complete callbacks go
            // to the named methods on the TalkManager. It counts from 0 to the message length at
            // text_speed.
            iTween.ValueTo(owner.text_message.gameObject, iTween.Hash("from", 0, "to", owner.text_message_source.Length, "speed", owner.text_speed, "onstart", "OnTextStart_us", "onstarttarget", owner.gameObject, "onupdate", "OnTextUpdate", "onupdatetarget", owner.gameObject, "oncomplete", "OnTextComplete", "oncompletetarget", owner.gameObject));
        }

        public override bool Skip()
        {
            // First press during a reveal: stop the tween, show the whole line, play the skip
            // sound and stay on this command. A press after the text is complete returns true,
            // which advances.
            if (owner.text_message.Text.Length < owner.text_message_source.Length)
            {
                iTween.Stop(owner.text_message.gameObject);
                owner.text_message.Text = owner.text_message_source;
                SoundManager.GetInstance().Play(SoundManager.SE.TextSkip);
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// 再描画。テキストスピードの更新用。
        /// </summary>
        public override void Update()
        {
            // Restarts the reveal from the characters already shown at the current text_speed, so
            // a change of speed takes effect mid-line without restarting it.
            iTween.Stop(owner.text_message.gameObject);
            int from = owner.text_message.Text.Length;
            iTween.ValueTo(owner.text_message.gameObject, iTween.Hash(
                  "from", from
                , "to", owner.text_message_source.Length
                , "speed", owner.text_speed
                , "onstart", "OnTextStart_us"
                , "onstarttarget", owner.gameObject
                , "onupdate", "OnTextUpdate"
                , "onupdatetarget", owner.gameObject
                , "oncomplete", "OnTextComplete"
                , "oncompletetarget", owner.gameObject));

        }
    }

    void OnTextStart_us()
    {
        // Marks a reveal in progress, so the speed setters restart the tween instead of advancing.
        isTextCompleted = false;
    }

    void OnTextUpdate(float param)
    {
        // The float from the tween is truncated. With textSkipSERange 2, three characters shown
        // and param 4.7, the index is 4, which is above 3 and even, so the sound plays and four
        // characters are shown.
        int index = (int)param;
        if (index > text_message.Text.Length && index % Mathf.Max(1, textSkipSERange) == 0)
        {
            SoundManager.GetInstance().Play(SoundManager.SE.TextSkip); //テキスト更新
        }
        // The tween ends at the source length, so index never runs past the end of the string.
        text_message.Text = text_message_source.Substring(0, index);
    }

    void OnTextComplete()
    {
        // Stays true after a line finishes until the next reveal starts, so speed changes in
        // between go through OnPressed.
        isTextCompleted = true;

        // In fast mode, a finished line advances by itself through the same path as a press.
        if (DebugAutoTextSkip || isAutoTextSkip)
        {
            OnPressed(null);
        }
    }

    //失敗したらイベント次に行ってた処理
    void OnPressed(EX2D_Button button)
    {
        // A real button press during fast mode only drops back to normal speed. A press in normal
        // mode, or a call from code with null, asks the current command whether it may be left.
        if (button != null && isAutoTextSkip)
        {
            SetNormalTextSpeed_us();
        }
        else
        {
            // The bounds check covers the time before the first command, when command_index is -1,
            // and after the last.
            if (command_index >= 0 && command_index < command_list.Count)
            {
                if (command_list[command_index].Skip())
                {
                    SoundManager.GetInstance().Play(SoundManager.SE.Set);
                    Next();
                }
            }
        }
    }


    //スキップボタン押されたとき　記入
    void OnSkipPressed_us(EX2D_Button button)
    {
        // In fast mode the skip button turns it off. Otherwise it asks with a yes/no dialog, and
        // only a YES result switches to fast mode.
        if (isAutoTextSkip)
        {
            SetNormalTextSpeed_us();
        }
        else
        {
            GameObject go = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/Dialog"));
            DialogManager.GetInstance().SetDialogInfo((int)DialogManager.TYPE_YESNO, null, GameString.GetString("SKIP_TALK"));
            DialogManager.GetInstance().SetAutoDestroy(true);
            DialogManager.GetInstance().SetOnCloseCompleteDelegate((int result) =>
            {
                if (result == (int)DialogManager.RESULT_YES)
                {
                    SetFastTextSpeed_us();
                }
            });
        }
    }

    // とばす
    void SetFastTextSpeed_us()
    {
        // Fast mode: the faster reveal speed, the pressed button sprite with a gray tint, and
        // automatic advance at the end of each line.
        isAutoTextSkip = true;
        text_speed = fast_text_speed;
        obj_skip_button.color = new Color(1, 1, 1, 1);
        obj_skip_button.SetSprite(obj_skip_button.atlas, obj_skip_button.atlas.GetIndexByName( "skip_btn_pressed" ));
        obj_skip_button.color = new Color(0.5f, 0.5f, 0.5f, 1);
        // If a line is already fully shown, advance at once; otherwise restart the current reveal
        // at the new speed through the command's Update.
        if (isTextCompleted)
        {
            OnPressed(null);
        }
        else
        {
            command_list[command_index].Update();
        }
    }

    void SetNormalTextSpeed_us()
    {
        // Normal mode: the normal reveal speed and the unpressed sprite with a white tint. Lines
        // then wait for a press again.
        isAutoTextSkip = false;
        text_speed = normal_text_speed;
        obj_skip_button.SetSprite(obj_skip_button.atlas, obj_skip_button.atlas.GetIndexByName( "skip_btn_unpressed" ));
        obj_skip_button.color = new Color(1, 1, 1, 1);
        if (isTextCompleted)
        {
            OnPressed(null);
        }
        else
        {
            // Open calls this while command_index is still -1, and this check keeps it from
            // indexing the list.
            if (0 <= command_index)
                command_list[command_index].Update();
        }
    }

    private bool isTextCompleted;
    /// <summary>
    /// true while fast skip is on. It changes what a button press does in OnPressed and
    /// OnSkipPressed_us.
    /// </summary>
    private bool isAutoTextSkip;

    public class Cmd_Event : Command
    {
        public string method_name = string.Empty;
        public Cmd_Event(TalkManager _owner)
            : base(_owner)
        {
        }

        public override void Play()
        {
            if (owner.DebugEventCommandSkip)
            {
                owner.Next();
            }
            else
            {
                // Play does not call Next. SendMessage calls the method named by the script on the
                // owner's components with this TalkManager as argument, and Unity logs an error if
                // none has it. The receiver advances the script by calling Next.
                owner.obj.SendMessage(method_name, owner);
            }
        }
    }

    public class Cmd_SE : Command
    {
        public int index;
        public Cmd_SE(TalkManager _owner)
            : base(_owner)
        {
        }

        public override void Play()
        {
            // import stores -1 when the field does not parse, so such a line plays nothing and
            // just advances.
            if (index >= 0)
            {
                SoundManager.GetInstance().Play((SoundManager.SE)index);
            }
            owner.Next();
        }
    }

    public class Cmd_Jingle : Command
    {
        public int index;
        public Cmd_Jingle(TalkManager _owner)
            : base(_owner)
        {
        }

        public override void Play()
        {
            // A field that does not parse is stored as -1, so no jingle plays.
            if (index >= 0)
            {
                SoundManager.GetInstance().Play((SoundManager.JINGLE)index);
            }
            owner.Next();
        }
    }

    public class Cmd_BGMResume : Command
    {
        public Cmd_BGMResume(TalkManager _owner)
            : base(_owner)
        {
        }

        public override void Play()
        {
            SoundManager.GetInstance().ResumeBGM();
            owner.Next();
        }
    }

    public class Cmd_BGM : Command
    {
        public int index;
        public Cmd_BGM(TalkManager _owner)
            : base(_owner)
        {
        }

        public override void Play()
        {
            // A negative or unparsable index stops the current BGM instead of playing one.
            if (index >= 0)
            {
                SoundManager.GetInstance().Play((SoundManager.BGM)index);
            }
            else
            {
                SoundManager.GetInstance().StopBGM();
            }
            owner.Next();
        }
    }

    public class Cmd_Position : Command
    {
        public TARGET target;
        public Vector3 position;
        public Cmd_Position(TalkManager _owner)
            : base(_owner)
        {
        }

        public override void Play()
        {
            // Three separate switches let ALL and LR each reach more than one slot: LR sets L and
            // R, ALL sets all three. Each value set is also stored as that slot's default for
            // later Cmd_Img calls.
            switch (target)
            {
                case TARGET.ALL:
                case TARGET.L:
                case TARGET.LR:
                    owner.obj_chara_l.transform.localPosition = position;
                    owner.target_pos_dic[TARGET.L] = position;
                    break;
            }

            switch (target)
            {
                case TARGET.ALL:
                case TARGET.C:
                    owner.obj_chara_c.transform.localPosition = position;
                    owner.target_pos_dic[TARGET.C] = position;
                    break;
            }

            switch (target)
            {
                case TARGET.ALL:
                case TARGET.R:
                case TARGET.LR:
                    owner.obj_chara_r.transform.localPosition = position;
                    owner.target_pos_dic[TARGET.R] = position;
                    break;
            }
            owner.Next();
        }
    }

    public class Cmd_Scale : Command
    {
        public TARGET target;
        public Vector3 scale;
        public Cmd_Scale(TalkManager _owner)
            : base(_owner)
        {
        }

        public override void Play()
        {
            // Same slot selection as Cmd_Position. The scale is applied now and stored as the
            // slot's default for Cmd_Img.
            switch (target)
            {
                case TARGET.ALL:
                case TARGET.L:
                case TARGET.LR:
                    owner.obj_chara_l.transform.localScale = scale;
                    owner.target_scale_dic[TARGET.L] = scale;
                    break;
            }
            switch (target)
            {
                case TARGET.ALL:
                case TARGET.C:
                    owner.obj_chara_c.transform.localScale = scale;
                    owner.target_scale_dic[TARGET.C] = scale;
                    break;
            }
            switch (target)
            {
                case TARGET.ALL:
                case TARGET.R:
                case TARGET.LR:
                    owner.obj_chara_r.transform.localScale = scale;
                    owner.target_scale_dic[TARGET.R] = scale;
                    break;
            }
            owner.Next();
        }
    }

    public class Cmd_BgPosition : Command
    {
        public Vector3 position;
        public Cmd_BgPosition(TalkManager _owner)
            : base(_owner)
        {
        }

        public override void Play()
        {
            // Moves only the background; no default is stored, so later commands do not reapply
            // it.
            owner.obj_back.transform.localPosition = position;
            owner.Next();
        }
    }

    public class Cmd_BgScale : Command
    {
        public Vector3 scale;
        public Cmd_BgScale(TalkManager _owner)
            : base(_owner)
        {
        }

        public override void Play()
        {
            owner.obj_back.transform.localScale = scale;
            owner.Next();
        }
    }

    public class Cmd_DlImgPosition : Command
    {
        public TARGET target;
        public int targetImgIndex;
        public Vector3 position;
        public Cmd_DlImgPosition(TalkManager _owner)
            : base(_owner)
        {
        }

        /// <summary>
        /// Gets the slot dictionary for this remote image index, creating it on first use, and sets
        /// the selected slots. Nothing moves now; Cmd_Img applies the value the next time it shows
        /// this image.
        /// </summary>
        public override void Play()
        {
            Dictionary<TARGET, Vector3> targetDic = null;
            if (owner.dl_image_pos_dic.ContainsKey(targetImgIndex))
            {
                targetDic = owner.dl_image_pos_dic[targetImgIndex];
            }
            else
            {
                //無かったら作る
                targetDic = new Dictionary<TARGET, Vector3>();
            }
            switch (target)
            {
                case TARGET.ALL:
                case TARGET.L:
                case TARGET.LR:
                    targetDic[TARGET.L] = position;
                    break;
            }
            switch (target)
            {
                case TARGET.ALL:
                case TARGET.C:
                    targetDic[TARGET.C] = position;
                    break;
            }
            switch (target)
            {
                case TARGET.ALL:
                case TARGET.R:
                case TARGET.LR:
                    targetDic[TARGET.R] = position;
                    break;
            }
            // The write-back is needed when the dictionary was just created; for an existing one
            // it stores the same reference again.
            owner.dl_image_pos_dic[targetImgIndex] = targetDic;
            owner.Next();
        }
    }

    public class Cmd_DlImgScale : Command
    {
        public TARGET target;
        public int targetImgIndex;
        public Vector3 scale;
        public Cmd_DlImgScale(TalkManager _owner)
            : base(_owner)
        {
        }

        public override void Play()
        {
            Dictionary<TARGET, Vector3> targetDic = null;
            // Same get-or-create pattern as Cmd_DlImgPosition, for scales.
            if (owner.dl_image_scale_dic.ContainsKey(targetImgIndex))
            {
                targetDic = owner.dl_image_scale_dic[targetImgIndex];
            }
            else
            {
                //無かったら作る
                targetDic = new Dictionary<TARGET, Vector3>();
            }
            switch (target)
            {
                case TARGET.ALL:
                case TARGET.L:
                case TARGET.LR:
                    targetDic[TARGET.L] = scale;
                    break;
            }
            switch (target)
            {
                case TARGET.ALL:
                case TARGET.C:
                    targetDic[TARGET.C] = scale;
                    break;
            }
            switch (target)
            {
                case TARGET.ALL:
                case TARGET.R:
                case TARGET.LR:
                    targetDic[TARGET.R] = scale;
                    break;
            }
            owner.dl_image_scale_dic[targetImgIndex] = targetDic;
            owner.Next();
        }
    }

    public class Cmd_ResetDlImgPosition : Command
    {
        public int targetImgIndex;
        public Cmd_ResetDlImgPosition(TalkManager _owner)
            : base(_owner)
        {
        }

        public override void Play()
        {
            // Removes the overrides for every slot of this image, so Cmd_Img falls back to the
            // slot defaults from POS.
            if (owner.dl_image_pos_dic.ContainsKey(targetImgIndex))
            {
                owner.dl_image_pos_dic.Remove(targetImgIndex);
            }
            owner.Next();
        }
    }

    public class Cmd_ResetDlImgScale : Command
    {
        public int targetImgIndex;
        public Cmd_ResetDlImgScale(TalkManager _owner)
            : base(_owner)
        {
        }

        public override void Play()
        {
            // Removes every slot's scale override for this image, so Cmd_Img falls back to the
            // SCALE defaults.
            if (owner.dl_image_scale_dic.ContainsKey(targetImgIndex))
            {
                owner.dl_image_scale_dic.Remove(targetImgIndex);
            }
            owner.Next();
        }
    }


    /// <summary>
    /// フェード処理
    /// </summary>
    public class Cmd_Fade : Command
    {
        /// <summary>
        /// One of IN, IN_FRONT, OUT, OUT_FRONT, IN_BACK or OUT_BACK; any other text only logs an
        /// error and advances.
        /// </summary>
        public string mType;
        public float mTime;
        public Color mColor;

        public Cmd_Fade(TalkManager _owner)
            : base(_owner)
        {
        }

        public override void Play()
        {
            switch (mType)
            {
                case "IN":
                case "IN_FRONT": //orz 引き継ぎタイプ名
                    // The front types go to the FaderManager MASTER fader with this time and color
                    // and advance from its completion callback.
                    FaderManager.GetInstance().FadeIn(FaderManager.TYPE.MASTER, mTime, mColor, () =>
                    {
                        owner.Next();
                    });
                    break;
                case "OUT":
                case "OUT_FRONT"://orz 引き継ぎタイプ名
                    FaderManager.GetInstance().FadeOut(FaderManager.TYPE.MASTER, mTime, mColor, () =>
                    {
                        owner.Next();
                    });
                    break;
                case "IN_BACK":
                    // The back types tween obj_fade_back's alpha with the command's RGB: IN_BACK
                    // from 1 to 0, OUT_BACK from 0 to 1. The script advances in the tween's
                    // oncomplete.
                    iTween.ValueTo(owner.obj_fade_back.gameObject, iTween.Hash("from", 1, "to", 0, "time", mTime, "onupdate", (System.Action<float>)((float param) =>
                    {
                        owner.obj_fade_back.color = new Color(mColor.r, mColor.g, mColor.b, param);
                    }), "oncomplete", (System.Action)(() =>
                    {
                        owner.Next();
                    })));
                    break;
                case "OUT_BACK":
                    iTween.ValueTo(owner.obj_fade_back.gameObject, iTween.Hash("from", 0, "to", 1, "time", mTime, "onupdate", (System.Action<float>)((float param) =>
                    {
                        owner.obj_fade_back.color = new Color(mColor.r, mColor.g, mColor.b, param);
                    }), "oncomplete", (System.Action)(() =>
                    {
                        owner.Next();
                    })));
                    break;
                default:
                    Debug.LogError("Invalid fade command type.");
                    owner.Next();
                    break;
            }
        }
    }

    void import(string[] lines)
    {
        // Starts a new list. Lines whose first field matches no case, blank lines among them, add
        // nothing.
        command_list = new List<Command>();

        int i = 0;
        int index = 0;
        // A line with too few fields throws on the read past its end. The single catch ends
        // parsing at that line, keeps the commands from earlier lines, and logs the zero-based
        // line number and the field counter.
        try
        {
            for (i = 0; i < lines.Length; i++)
            {
                string line = lines[i];

                // Plain comma split with no quoting, which is why messages spell commas as <C>.
                string[] split = line.Split(new Char[] { ',' });

                index = 0;

                // The first field is the keyword, matched exactly and case-sensitively; index then
                // walks through the remaining fields in order.
                switch (split[index++])
                {
                    case "IMG":
                        {
                            Cmd_Img cmd = new Cmd_Img(this);
                            cmd.target = ParseTarget(split[index++]);
                            cmd.file_name = split[index++];
                            command_list.Add(cmd);
                        }
                        break;
                    case "DLBGIMG":
                        {
                            // Counted before the index is checked, so even a line that fails to
                            // parse turns on Cmd_Img's use of stored positions.
                            dl_image_count++;
                            Cmd_ImgBack cmd = new Cmd_ImgBack(this);
                            bool success = int.TryParse(split[index++], out cmd.remote_image_index);
                            // This break leaves the switch, so a line whose index does not parse
                            // adds no command.
                            if (!success)
                            {
                                //なんか変
                                break;
                            }
                            command_list.Add(cmd);
                        }
                        break;
                    case "BGIMGOFF":
                        {
                            Cmd_ImgBackOff cmd = new Cmd_ImgBackOff(this);
                            command_list.Add(cmd);
                        }
                        break;
                    case "DLIMG":
                        {
                            dl_image_count++;
                            Cmd_Img cmd = new Cmd_Img(this);
                            cmd.target = ParseTarget(split[index++]);
                            bool success = int.TryParse(split[index++], out cmd.remote_image_index);
                            if (!success)
                            {
                                //なんか変
                                break;
                            }
                            cmd.is_remote_image = true;
                            command_list.Add(cmd);
                        }
                        break;
                    case "NAME":
                        {
                            Cmd_Name cmd = new Cmd_Name(this);
                            cmd.target = ParseTarget(split[index++]);
                            cmd.name = split[index++];
                            command_list.Add(cmd);
                        }
                        break;
                    case "QUAKE":
                        {
                            Cmd_Quake cmd = new Cmd_Quake(this);
                            float d = 0.0f;
                            float x = 0.0f;
                            float y = 0.0f;
                            // Values that do not parse become 0. A duration of 0 ends the quake on
                            // its first Play, and ranges of 0 leave the parent still.
                            float.TryParse(split[index++], out d);
                            float.TryParse(split[index++], out x);
                            float.TryParse(split[index++], out y);
                            cmd.duration = d;
                            cmd.rangeX = x;
                            cmd.rangeY = y;
                            command_list.Add(cmd);
                        }
                        break;
                    case "OPEN":
                        {
                            Cmd_Open cmd = new Cmd_Open(this);
                            command_list.Add(cmd);
                        }
                        break;
                    case "CLOSE":
                        {
                            Cmd_Close cmd = new Cmd_Close(this);
                            command_list.Add(cmd);
                        }
                        break;
                    case "IN":
                        {
                            Cmd_In cmd = new Cmd_In(this);
                            cmd.target = ParseTarget(split[index++]);
                            command_list.Add(cmd);
                        }
                        break;
                    case "OUT":
                        {
                            Cmd_Out cmd = new Cmd_Out(this);
                            cmd.target = ParseTarget(split[index++]);
                            command_list.Add(cmd);
                        }
                        break;
                    case "TALK":
                        {
                            Cmd_Talk cmd = new Cmd_Talk(this);
                            cmd.target = ParseTarget(split[index++]);
                            // The two characters backslash and n become a line break. Trim removes
                            // surrounding spaces, including a carriage return left at the end of a
                            // line when the file is split on '\n' alone.
                            cmd.message = split[index++].Replace("\\n", "\n").Trim();
                            command_list.Add(cmd);
                        }
                        break;
                    case "EVENT":
                        {
                            Cmd_Event cmd = new Cmd_Event(this);
                            cmd.method_name = split[index++];
                            command_list.Add(cmd);
                        }
                        break;
                    case "SE":
                        {
                            Cmd_SE cmd = new Cmd_SE(this);
                            // A value that does not parse gives -1, which Cmd_SE treats as silence
                            // and Cmd_BGM as stop.
                            var ret = int.TryParse(split[index++], out cmd.index);
                            if (!ret)
                            {
                                cmd.index = -1;
                            }
                            command_list.Add(cmd);
                        }
                        break;
                    case "JINGLE":
                        {
                            Cmd_Jingle cmd = new Cmd_Jingle(this);
                            var ret = int.TryParse(split[index++], out cmd.index);
                            if (!ret)
                            {
                                cmd.index = -1;
                            }
                            command_list.Add(cmd);
                        }
                        break;
                    case "BGM":
                        {
                            Cmd_BGM cmd = new Cmd_BGM(this);
                            var ret = int.TryParse(split[index++], out cmd.index);
                            if (!ret)
                            {
                                cmd.index = -1;
                            }
                            command_list.Add(cmd);
                        }
                        break;
                    case "BGMRESUME":
                        {
                            Cmd_BGMResume cmd = new Cmd_BGMResume(this);
                            command_list.Add(cmd);
                        }
                        break;
                    case "POS":
                        {
                            Cmd_Position cmd = new Cmd_Position(this);
                            cmd.target = ParseTarget(split[index++]);
                            // POS and SCALE read integers, so "1.5" fails and becomes 0. A SCALE
                            // part that does not parse therefore gives a zero scale on that axis.
                            int tx = 0, ty = 0, tz = 0;
                            int.TryParse(split[index++], out tx);
                            int.TryParse(split[index++], out ty);
                            int.TryParse(split[index++], out tz);
                            cmd.position = new Vector3(tx, ty, tz);
                            command_list.Add(cmd);
                        }
                        break;
                    case "SCALE":
                        {
                            Cmd_Scale cmd = new Cmd_Scale(this);
                            cmd.target = ParseTarget(split[index++]);
                            int tx = 0, ty = 0, tz = 0;
                            int.TryParse(split[index++], out tx);
                            int.TryParse(split[index++], out ty);
                            int.TryParse(split[index++], out tz);
                            cmd.scale = new Vector3(tx, ty, tz);
                            command_list.Add(cmd);
                        }
                        break;
                    case "BGPOS":
                        {
                            Cmd_BgPosition cmd = new Cmd_BgPosition(this);
                            // BGPOS and BGSCALE read floats, unlike POS and SCALE.
                            float tx = 0, ty = 0, tz = 0;
                            float.TryParse(split[index++], out tx);
                            float.TryParse(split[index++], out ty);
                            float.TryParse(split[index++], out tz);
                            cmd.position = new Vector3(tx, ty, tz);
                            command_list.Add(cmd);
                        }
                        break;
                    case "BGSCALE":
                        {
                            Cmd_BgScale cmd = new Cmd_BgScale(this);
                            float tx = 0, ty = 0, tz = 0;
                            float.TryParse(split[index++], out tx);
                            float.TryParse(split[index++], out ty);
                            float.TryParse(split[index++], out tz);
                            cmd.scale = new Vector3(tx, ty, tz);
                            command_list.Add(cmd);
                        }
                        break;
                    case "DLIMGPOS":
                        {
                            Cmd_DlImgPosition cmd = new Cmd_DlImgPosition(this);
                            cmd.target = ParseTarget(split[index++]);
                            // An index that does not parse becomes 0, so the override is stored
                            // under image 0.
                            int.TryParse(split[index++], out cmd.targetImgIndex);
                            float tx = 0, ty = 0, tz = 0;
                            float.TryParse(split[index++], out tx);
                            float.TryParse(split[index++], out ty);
                            float.TryParse(split[index++], out tz);
                            cmd.position = new Vector3(tx, ty, tz);
                            command_list.Add(cmd);
                        }
                        break;
                    case "DLIMGSCALE":
                        {
                            Cmd_DlImgScale cmd = new Cmd_DlImgScale(this);
                            cmd.target = ParseTarget(split[index++]);
                            int.TryParse(split[index++], out cmd.targetImgIndex);
                            float tx = 0, ty = 0, tz = 0;
                            float.TryParse(split[index++], out tx);
                            float.TryParse(split[index++], out ty);
                            float.TryParse(split[index++], out tz);
                            cmd.scale = new Vector3(tx, ty, tz);
                            command_list.Add(cmd);
                        }
                        break;
                    case "DLIMGPOS_RESET":
                        {
                            Cmd_ResetDlImgPosition cmd = new Cmd_ResetDlImgPosition(this);
                            int.TryParse(split[index++], out cmd.targetImgIndex);
                            command_list.Add(cmd);
                        }
                        break;
                    case "DLIMGSCALE_RESET":
                        {
                            Cmd_ResetDlImgScale cmd = new Cmd_ResetDlImgScale(this);
                            int.TryParse(split[index++], out cmd.targetImgIndex);
                            command_list.Add(cmd);
                        }
                        break;
                    case "FADE":
                        {
                            // command type
                            Cmd_Fade cmd = new Cmd_Fade(this);
                            // Fields in order: fade type, time in seconds, then a color given as
                            // BLACK, WHITE or three floats.
                            cmd.mType = split[index++];
                            // time
                            float.TryParse(split[index++], out cmd.mTime);
                            // color
                            string tc = split[index++];
                            switch (tc)
                            {
                                case "BLACK":
                                    cmd.mColor = Color.black;
                                    break;
                                case "WHITE":
                                    cmd.mColor = Color.white;
                                    break;
                                // Three numeric components use two more fields:
                                // "FADE,OUT,0.5,1,0,0" fades to red. Parts that do not parse
                                // become 0, and alpha is always 1.
                                default:
                                    float.TryParse(tc, out cmd.mColor.r);
                                    float.TryParse(split[index++], out cmd.mColor.g);
                                    float.TryParse(split[index++], out cmd.mColor.b);
                                    cmd.mColor.a = 1.0f;
                                    break;
                            }

                            command_list.Add(cmd);
                        }
                        break;
                    // Ignored on purpose, which has the same result as an unknown keyword.
                    case "COMMENT":
                        break;
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogError(e);
            Debug.LogError(string.Format("import error.{0}:{1}", i, index));
        }
    }

    public static string[] readFileCSV(string file_name)
    {
        // Loads CSV/Event/<file_name> from Resources. A missing asset leaves csv_file null, and
        // reading its text throws.
        TextAsset csv_file = Resources.Load("CSV/Event/" + file_name, typeof(TextAsset)) as TextAsset;

        string str_csv_file = csv_file.text.Clone() as string;
        // The text is held in a local first, so it can still be returned after the asset is
        // unloaded.
        Resources.UnloadAsset(csv_file);
        // Splits on '\n' only, so a file with CRLF line endings keeps a carriage return at the end
        // of each line.
        return str_csv_file.Split(new Char[] { '\n' });
    }
}
