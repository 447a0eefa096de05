/*
 * Singleton that mirrors the player status into the top bar. Update calls RefreshParams every
 * frame and disables the menu button while a network request is in flight. The experience gauge is
 * redrawn only when Exp changes. The name, rank, money, crystal, level and present badge are
 * redrawn only after RefreshTopMenu or Initialize sets IsRefresh. The stamina gauge and texts are
 * recomputed every frame.
 */
using UnityEngine;

public class TopMenuManager : EL_Singleton<TopMenuManager>
{
	public SysFontText Name;
	public exSpriteFont Money;
	public exSpriteFont Stamina;
	public exSpriteFont Crystal;
	public exSpriteFont Level;
	public SysFontText GuildRank;
	public exSpriteFont RecoveryTime;
	public GameObject Menu;

	private GameObject obj_badge;
	
	public GameObject StaminaGauge;
	public GameObject ExpGauge;

	public string[] RankName;
	
		
	private int exp_bk;
	private bool IsRefresh;
	
	private EX2D_Button menuButton;
	
	public void RefreshTopMenu()
	{
		IsRefresh = true;
	}
	
	protected override void Initialize()
	{
		IsRefresh = true;	
		menuButton = Menu.GetComponent<EX2D_Button>();
	}
	
	public void Init()
	{
		RefreshParams();
	}
	
	// Use this for initialization
	void Start () 
	{

	}
	
	// Update is called once per frame
	void Update () 
	{
		RefreshParams();
		bool isConnecting = NetworkRequestManager.GetInstance().isConnecting();
		menuButton.ButtonEnable = ! isConnecting;
	}
	
	void RefreshParams()
	{
		PlayersStatus status = EL_Singleton<PlayersStatus>.GetInstance();
		
		// Expゲージ
		if( exp_bk != status.Exp )
		{
			Debug.Log( "-------------Exp:" + status.Exp );
			Debug.Log( "----------MaxExp:" + status.MaxExp );
			Debug.Log( "NowLevelStartExp:" + status.NowLevelStartExp );
			// The gauge rotation is 138 degrees times the progress through the current level. For
			// example, NowLevelStartExp 100, MaxExp 200 and Exp 150 give 138 * 50 / 100 = 69
			// degrees. exp_bk records the drawn value so the gauge is redrawn only when Exp
			// changes.
			ExpGauge.transform.localRotation = Quaternion.Euler( new Vector3(0f, 0f, 138f * (status.Exp - status.NowLevelStartExp) / (status.MaxExp - status.NowLevelStartExp)) );
			exp_bk = status.Exp;
		}
		
		if( IsRefresh )
		{
			IsRefresh = false;
			
			GuildRank.Text = status.UserRankName;
			Name.Text = status.UserName;
			// The "#,0" format inserts the culture's group separator, so 1234567 shows as
			// 1,234,567.
			Money.text = status.Money.ToString("#,0");
			Money.Commit();
			Crystal.text = status.Crystal.ToString("#,0");
			Crystal.Commit();
			Level.text = status.Level.ToString();
			Level.Commit();
			
			// プレゼント
			Destroy(obj_badge);
			// Any old badge has already been removed, and a new one is created under the menu
			// button only while presents remain.
			if( status.PresentNum > 0 )
			{
				obj_badge = (GameObject)Instantiate( Resources.Load("Prefabs/System/Badge") );
				obj_badge.transform.parent = Menu.transform;
				obj_badge.transform.localPosition = new Vector3( 0, -45, -1 );
				obj_badge.GetComponent<Badge>().SetNumber( status.PresentNum, 99 );
			}
		}
		
		// Staminaゲージ
		if( status.StaminaView <= status.MaxStamina )
		{
			// The stamina display updates only while StaminaView does not exceed MaxStamina; above
			// that, the gauge and texts keep their last values. The width is the fill ratio, so 30
			// of 60 gives 0.5, and it is 0 when MaxStamina is 0 or less, which avoids dividing by
			// zero.
			StaminaGauge.transform.localScale = new Vector3( ( (status.MaxStamina <= 0) ? 0 : (float)status.StaminaView / (float)status.MaxStamina ), 1f, 1f );
			Stamina.text = status.StaminaView + "/" + status.MaxStamina;
			Stamina.Commit();
			
			// At full stamina the countdown text is cleared; otherwise the localized template is
			// filled with FullHealingTimeStr.
			if(status.StaminaView == status.MaxStamina)
			{
				RecoveryTime.text = string.Empty;
			}
			else
			{
				RecoveryTime.text = string.Format(GameString.GetString("TOP_MENU_HEAL_WAIT_TIME"), status.FullHealingTimeStr);
			}
			
			RecoveryTime.Commit();
		}
	}
}
