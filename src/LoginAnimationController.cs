/*
 * Drives steps of the login bonus stamp animation: it starts the Animation component once, stops
 * it on request, and forwards phase changes to LoginBonusManager. Initialize stores the day count
 * that setAnimation maps to a stamp clip.
 */
using UnityEngine;

public class LoginAnimationController : MonoBehaviour {

	private int m_retDay;
	private bool IsFirstStop;
	private bool IsAnimationPlay;

	public void Initialize(int _retDay)
	{
		m_retDay = _retDay;
	}

	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
	}

	// １フレーム目で指定するメソッド
	void animationFirstFrameStop(){

		// Only records that the first stop happened; the else branch does nothing.
		if( !IsFirstStop ){
			IsFirstStop = true;
		} else {
		}
	}

	// アニメーションの停止
	void AnimationStop(){
		animation.Stop();
	}
	
	// アニメーション開始
	void AnimationPlay(){
		// The guard means repeated calls start the default animation only once. AnimationStop does
		// not clear the flag.
		if( !IsAnimationPlay ){
			IsAnimationPlay = true;
			animation.Play();
		} 
	}
	
	// アニメーション開始
	void phaseChange_StampAnimationSet(){
		AnimationPlay();
	}

	// フェーズの切り替え
	void phaseChange_ItaIn(){
		// Each phaseChange method forwards one fixed phase constant to LoginBonusManager.
		EL_Singleton<LoginBonusManager>.GetInstance().PhaseChange(LoginBonusManager.PHASE_ITA_IN);
	}

	// フェーズの切り替え
	void phaseChange_StampIn(){
		EL_Singleton<LoginBonusManager>.GetInstance().PhaseChange(LoginBonusManager.PHASE_STAMP_IN);
	}

	// ログイン終了前ポーズへ移行
	void phaseChange_LoginEndWait(){
		EL_Singleton<LoginBonusManager>.GetInstance().PhaseChange(LoginBonusManager.PHASE_END_WAIT);
	}

	// ログイン終了
	void phaseChange_LoginEnd(){
		EL_Singleton<LoginBonusManager>.GetInstance().PhaseChange(LoginBonusManager.PHASE_END);
	}
	
	// 日数の取得
	private int getDay(){
		int num = m_retDay;
		return num;
	}

	// アニメーション設定
	private void setAnimation(){
		// Days 1 to 9 play stamp01day_2 to stamp09day_2. Any other value, such as 0 or 10, falls
		// back to the day 1 clip.
		if( getDay() == 1 ){
			animation.Play ("stamp01day_2");
		} else if ( getDay() == 2 ) {
			animation.Play ("stamp02day_2");
		} else if ( getDay() == 3 ) {
			animation.Play ("stamp03day_2");
		} else if ( getDay() == 4 ) {
			animation.Play ("stamp04day_2");
		} else if ( getDay() == 5 ) {
			animation.Play ("stamp05day_2");
		} else if ( getDay() == 6 ) {
			animation.Play ("stamp06day_2");
		} else if ( getDay() == 7 ) {
			animation.Play ("stamp07day_2");
		} else if ( getDay() == 8 ) {
			animation.Play ("stamp08day_2");
		} else if ( getDay() == 9 ) {
			animation.Play ("stamp09day_2");
		} else {
			animation.Play ("stamp01day_2");
		}
	}

}
