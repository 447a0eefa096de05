/*
 * Runs the user age check. Info.CheckAge asks NetworkRequestManager for the age-limit state and
 * shows dialogs based on the result; Info.SetAge sends a birth year and month. CheckUserAgeAction
 * is the network action itself: its constructor sets the URL and opens the connection, and
 * doAction stores the result and the AgeLimit flags for reading through properties. CheckAge calls
 * itself again after a retry choice or a successful SetAge, so the flow repeats until the user
 * cancels or a final outcome is reached. onComplete then receives -1, RESULT_AGE_13_UNDER or
 * RESULT_YET.
 */
using System;
//using Game.UI;

namespace Game.User {
		public class Info
		{
				/// <summary>
				/// Upper bound, inclusive, for the under-13 outcome.
				/// </summary>
				private const int TOAGE_12 = 12;
				
				public Info() {
			}	
			/// <summary>
			/// isChildLock defaults to true, which makes a false community flag end the check with
			/// -1.
			/// </summary>
			public static void CheckAge(Action<int> onComplete, bool isChildLock = true)
			{
					NetworkRequestManager.GetInstance().CheckUserAge( delegate (int resultCode,bool community, bool charge, int toAge){
							// On a network error, choice 0 ends with -1; any other choice repeats
							// the whole check with the same arguments.
							if(resultCode <0){
									EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(2, resultCode, delegate (int selectIndex) {
											if (selectIndex == 0) {
													onComplete(-1);
											} else {
													CheckAge(onComplete,isChildLock);
											}
									});	
							} else if(resultCode == CheckUserAgeAction.RESULT_YET) {
									// No age is set yet. A notice is shown, and on close the Age
									// input opens under the GUI manager. A negative yearYesNo ends
									// with -1; otherwise SetAge runs, and on success the check
									// starts again.
									UnityEngine.Object.Instantiate( UnityEngine.Resources.Load("Prefabs/System/Dialog"));
									EL_Singleton<DialogManager>.GetInstance().SetDialogInfo( 1, null, GameString.GetString("SYS_AGE_SET_BEFORE"));
									EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate( delegate (int selectIndex) {
                                        UnityEngine.GameObject tmpAge = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Prefabs/Tutorial/Age"));
										tmpAge.transform.parent = EL_Singleton<GameManager>.GetInstance().GuiManager.transform; // 画面はずっと裏で用意されているので、それを取得
										tmpAge.GetComponent<Age>().Open (delegate(int yearYesNo, int year, int month) {
												if(yearYesNo < 0){
													// 生年月日を入力しない。
													onComplete(-1);
												}
												else{
														SetAge(year, month, delegate(int subResultCode) {
																if(subResultCode<0){
																		onComplete(-1);
																}
																else{
																		CheckAge(onComplete, isChildLock);
																		return ;
																}
														});
												}
										}	);
									} 
									);
							} else if(isChildLock && !community) {
								if(isChildLock){
									// With child lock on and community false, a child-lock notice
									// is shown and -1 is passed when it closes.
									UnityEngine.Object.Instantiate( UnityEngine.Resources.Load("Prefabs/System/Dialog"));
									EL_Singleton<DialogManager>.GetInstance().SetDialogInfo( 1, null, GameString.GetString("CHILD_LOCK"));
									EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
									EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate( delegate(int selectIndex) {
											onComplete(-1);
									});
								}else {
									onComplete(-1);
								}
							} else if(!isChildLock && (toAge > 0 && toAge <= TOAGE_12)) {
									onComplete( CheckUserAgeAction.RESULT_AGE_13_UNDER );
							} else {
									// Every other case passes RESULT_YET, for example child lock
									// on with community true.
									onComplete( CheckUserAgeAction.RESULT_YET );
									return ;
							}
						});
					
			}
			/// <summary>
			/// Sends the year and month. Codes -1, -2 and -3 show the age error notice and end with
			/// -1, with no retry. Other negative codes show the network error dialog, where choice
			/// 0 ends with -1 and any other choice resends. Success shows a confirmation before
			/// reporting.
			/// </summary>
			public static void SetAge(int year, int month, Action<int> onComplete) 
	{
			NetworkRequestManager.GetInstance().RequestSetUserAge(year, month, delegate(int resultCode){
					if (resultCode < 0){
							switch (resultCode)
							{
							case -3:
							case -2:
							case -1:
									UnityEngine.Object.Instantiate( UnityEngine.Resources.Load("Prefabs/System/Dialog"));
									EL_Singleton<DialogManager>.GetInstance().SetDialogInfo( 1, null, GameString.GetString("TUTORIAL_AGE_ERROR"));
									EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy( true );
									EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate( delegate(int selectIndex) {
											onComplete(-1);
									}
									);
									break;
							default:
									EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(2, resultCode, delegate (int selectIndex) {
                                        if (selectIndex == 0) {
												onComplete(-1);
                                        } else {
                                                SetAge(year, month,onComplete);
										}
									});
									break;
							}
							return;
					}
					else{
							UnityEngine.Object.Instantiate( UnityEngine.Resources.Load("Prefabs/System/Dialog"));
							EL_Singleton<DialogManager>.GetInstance().SetDialogInfo( 1, null, GameString.GetString("SYS_AGE_SET_AFTER"));
							EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate( delegate(int selectIndex) {
									// A successful set reports its result, so that CheckAge
									// checks the age again with the new limit flags.
									onComplete(resultCode);
							}
							);
					}
			});
	}
	}
		
		
}
/// <summary>
/// Creating an instance sends the request at once, because the constructor opens the connection.
/// </summary>
public class CheckUserAgeAction : AbstractNetworkAction
{
    /** 成年登録未だ結果 */
    public const int RESULT_YET = 1;

		/** 成年登録済み結果 */
		public const int RESULT_ALREADY = 3;
		public const int RESULT_AGE_13_UNDER = 4;
		/// <summary>
		/// Holds -50000 until a reply has been parsed.
		/// </summary>
		private int m_Result = -50000;
		private bool m_Community;
		private bool m_Charge;
		private int m_ToAge;

		public CheckUserAgeAction()
		{
        url = HOST + "/user/checkuserage";
        openConnection();
    }

    /**
	 * 問い合わせ結果取得
	 * @return 問い合わせ結果
	 */
    public int Result
    {
        get { return m_Result; }
    }

		/** 年齢制限フラグ（コミュニティー系）取得 */
		public bool Community
		{
				get{ return m_Community;}
		}
		/** 年齢制限フラグ（課金系）取得 */
		public bool Charge
		{
				get{ return m_Charge;}
		}
		/// <summary>
		/// The main result defaults to RESULT_DATAERROR and is then replaced by the secondary
		/// result when present, so the secondary code wins. The AgeLimit block is read only when
		/// the final result is RESULT_ALREADY; there it must exist. In all other cases the flags
		/// keep false, false and 0.
		/// </summary>
		protected override void doAction(string rawDecryptedData)
		{
        //	応答Json取得
        JSONObject obj = decrypt2JSON(rawDecryptedData);
        //	正常
        m_Result = obj.GetInt(RESULTDATA, RESULT_DATAERROR);
        //	メイン処理結果
        m_Result = obj.GetInt(SECONDARY_RESULTDATA, m_Result);

        // 結果が成年登録済みだったら
        if (m_Result == RESULT_ALREADY)
        {
            JSONObject json = obj.GetField("AgeLimit");
			m_Community = json.GetBool("community", false);
			m_Charge = json.GetBool("charge", false);
			m_ToAge = json.GetInt("toAge", 0);
        }
    }
	/// <summary>
	/// Stays 0 unless the reply had RESULT_ALREADY and carried toAge.
	/// </summary>
	public int ToAge
	{
		get{ return m_ToAge;}	
	}
}
