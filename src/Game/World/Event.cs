/*
 * Runs a fixed sequence of interrupt dialogs one at a time. Manager.Initialize registers five
 * IInterruptDialog subclasses in order. Each execute call looks at the dialog at m_execCount: it
 * runs the dialog if its check passes, or skips it by advancing the counter and returning false. A
 * dialog that runs reports completion through the callback given to its constructor, which reaches
 * Manager.OnFinalize; that advances the counter and calls the caller's OnDialogExit so the caller
 * can call execute again. The login dialog's result is broadcast through OnEvent to every
 * registered dialog, which is how the notification and version-update dialogs learn whether they
 * are enabled.
 */
namespace Game.World
{
	using System;
	using System.Collections.Generic;
	using UnityEngine;

	///--------------------------------------------------------------------
	/// <summary>
	/// イベントを管理する 
	/// ゲームを落とさず的確にイベントを実行できるようにする
	/// </summary>
	///--------------------------------------------------------------------
	internal class Event {

        ///--------------------------------------------------------------------
        /// <summary>
        /// 割り込みによって実行される個別のイベント処理
        /// 例 : ログインダイアログ、ログインボーナスなど
        /// </summary>
        ///--------------------------------------------------------------------
        public abstract class IInterruptDialog
		{
            // イベントを登録する場合は abstract メソッドを実装する
			public abstract bool check();
			/// <summary>
			/// Called by the manager only after check returned true. The implementation has to call
			/// its finalize callback eventually, because the manager advances to the next dialog
			/// only when that callback runs.
			/// </summary>
			public abstract void exec(GameObject parent);

			// 通知を受け取る場合は virtual で実装する
			public virtual void OnEvent(string msg, int param){}
		}

		// イベントで使用するメッセージ
		public const string EVENT_LOGIN_BONUS = "isLoginBonusEnable";
		

		/// <summary>
		/// ログインダイアログ表示イベント
		/// </summary>
		private class LoginDialog : IInterruptDialog
		{
			/// <summary>
			/// Cleared after its first call, so the login-bonus result is delivered at most once
			/// even if the controller reports completion twice.
			/// </summary>
			protected System.Action<bool>	m_onFinalize;

			public LoginDialog( System.Action<bool> onFinalize )
			{
				m_onFinalize = onFinalize;
			}

			// イベントの発動条件
			public override bool check()
			{
				// パーティー編成チュートリアルを超えたら表示する
				return (int)EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId() >= 16;
			}

			// 処理の内容
			public override void exec(GameObject parent)
			{
				// The cast assumes the loaded resource is a GameObject prefab.
				GameObject goLgBonus = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/LoginBonus/LoginBonusCtrl"));
				// The prefab's own Y offset is kept; after reparenting, X is centred and Z is
				// pushed to -500 in front of the parent.
				var localPos = goLgBonus.transform.localPosition;

                // ログインボーナスを初期化
				goLgBonus.transform.parent = parent.transform;
				// Set after the parent change so the position is relative to the new parent rather
				// than the world.
				goLgBonus.transform.localPosition = new Vector3(0, localPos.y, -500);
                LoginBonusCtrl lgBonus = goLgBonus.GetComponent<LoginBonusCtrl>();
				// delegateLoginDialog becomes the completion callback; its bool is what the
				// manager broadcasts as EVENT_LOGIN_BONUS.
				lgBonus.initialize(delegateLoginDialog);
			}

			// 処理終了時に呼ばれる通知
			private void delegateLoginDialog(bool isBonus)
			{
				if (m_onFinalize != null) {
					m_onFinalize(isBonus);
					m_onFinalize = null;
				}
			}
		}


		/// <summary>
		/// イベントダイアログ表示イベント
		/// </summary>
		private class EventDialog : IInterruptDialog
		{
			// 描画キューの状態
			enum PresentType{
				PERSONAL,
				DAILY,
				TOTAL,
			}

			// 描画キューの管理データ
			private class PresentQueueData{
				public PresentType type;
				/// <summary>
				/// Used only for PERSONAL items, where it selects the matching entry in both
				/// personal lists; DAILY and TOTAL always use 0.
				/// </summary>
				public int index = 0;
			}


			// 描画キューを作るかのフラグ
			private bool	isCreateQueue = false;

			// デイリー
			private PvnEventPresent				m_pvnEvPresentData;
			private Texture2D					m_pvnEvPresentBanner;

			// 個人
			private List<PvnEventPresentPersonalData>	m_pvnEventPersonalData;
			/// <summary>
			/// Parallel to m_pvnEventPersonalData: the same index picks a data entry and its
			/// banner.
			/// </summary>
			private List<Texture2D>				m_pvnEventPersonalTexture;
			
			// 累計
			private PvnEventPresentTotalData	m_pvnEventTotalData;
			private Texture2D					m_pvnEventTotalTexture;

			// 描画管理キュー
			private Queue<PresentQueueData>		m_presentQue = new Queue<PresentQueueData>();

			/// <summary>
			/// The reward dialog currently on screen; each Create method overwrites it and
			/// delegateEventDialog clears it.
			/// </summary>
			private GuildEventDialog		m_rankResult;
			protected Action				m_onFinalize;

			/// <summary>
			/// 初期化
			/// </summary>
			public EventDialog( Action onFinalize )
			{
				m_onFinalize = onFinalize;
			}

			/// <summary>
			/// チェック
			/// </summary>
			public override bool check()
			{
				// check caches all six values from GameManager, and CreatePresentQue and
				// nextPresentDialog read these cached fields, so check has to run before exec.
				m_pvnEvPresentData = EL_Singleton<GameManager>.GetInstance().GetPvnEvPresent();
				m_pvnEvPresentBanner = EL_Singleton<GameManager>.GetInstance().GetPvnEvPresentBanner();

				m_pvnEventPersonalData = EL_Singleton<GameManager>.GetInstance().GetPvnEvPresentPersonal();
				m_pvnEventPersonalTexture = EL_Singleton<GameManager>.GetInstance().GetPvnEvPersonalBanner();

				m_pvnEventTotalData = EL_Singleton<GameManager>.GetInstance().GetPvnEvPresentTotal();
				m_pvnEventTotalTexture = EL_Singleton<GameManager>.GetInstance().GetPvnEvTotalBanner();

				// True if any single category has both its data and a banner. For example, one
				// personal entry with one texture is enough even when the daily and total data are
				// null.
				if( (m_pvnEvPresentData   != null && m_pvnEvPresentBanner   != null) ||
					(m_pvnEventPersonalData.Count > 0 && m_pvnEventPersonalTexture.Count > 0) ||
					(m_pvnEventTotalData  != null && m_pvnEventTotalTexture  != null) )
				{
					return true;
				}

				return false;
			}


			/// <summary>
			/// 実行
			/// </summary>
			public override void exec(GameObject parent)
			{
				// キューを作成（初回のみ）
				if( !isCreateQueue ){
					// Built only on the first exec, so a later exec continues with what is left in
					// the queue instead of rebuilding it.
					CreatePresentQue();
					isCreateQueue = true;
				}

				nextPresentDialog(parent);
			}


			// デイリー
			private void CreatePvnEvPresent( GameObject parent, PvnEventPresent pvnEvPresentData, Texture2D pvnEvPresentBanner )
			{
				// The daily, personal and total paths all share this setup; they differ only in
				// the reward type and values passed to initialize.
				GameObject goRankResultDialog = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Guild/GuildEventDialog"));
				m_rankResult = goRankResultDialog.GetComponent<GuildEventDialog>();
				m_rankResult.transform.parent = parent.transform;
				// X and Y are zeroed relative to the parent, while Z keeps the instantiated
				// object's world Z.
				m_rankResult.transform.localPosition = new Vector3(0, 0, m_rankResult.transform.position.z);
				m_rankResult.transform.localScale = Vector3.one;

				// DAILY passes rank and date. Closing the dialog calls nextPresentDialog, which
				// chains to the next queued item.
				m_rankResult.initialize( GuildEventDialog.RewardType.DAILY, 
				                        pvnEvPresentData.present,
				                        pvnEvPresentData.rank,
				                        pvnEvPresentData.date,
				                        pvnEvPresentBanner, 
				                        delegate(){ nextPresentDialog( parent ); }
				                       );
			}


			// 個人
			private void CreatePvnEvPresentPersonal( GameObject parent, PvnEventPresentPersonalData presentData, Texture2D presentBanner )
			{
				GameObject goRankResultDialog = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Guild/GuildEventDialog"));
				m_rankResult = goRankResultDialog.GetComponent<GuildEventDialog>();
				m_rankResult.transform.parent = parent.transform;
				m_rankResult.transform.localPosition = new Vector3(0, 0, m_rankResult.transform.position.z);
				m_rankResult.transform.localScale = Vector3.one;
				
				// SCORE passes the score where DAILY passes the rank, and 0 in place of the date.
				m_rankResult.initialize( GuildEventDialog.RewardType.SCORE,
				                        presentData.present,
				                        presentData.score,
				                        0,
				                        presentBanner,
				                        delegate(){ nextPresentDialog( parent ); }
				                       );
			}

			// 累計
			private void CreatePvnEvPresentTotal( GameObject parent, PvnEventPresentTotalData presentData, Texture2D presentBanner )
			{
				GameObject goRankResultDialog = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Guild/GuildEventDialog"));
				m_rankResult = goRankResultDialog.GetComponent<GuildEventDialog>();
				m_rankResult.transform.parent = parent.transform;
				m_rankResult.transform.localPosition = new Vector3(0, 0, m_rankResult.transform.position.z);
				m_rankResult.transform.localScale = Vector3.one;
				
				// TOTAL passes the rank and 0 in place of the date.
				m_rankResult.initialize( GuildEventDialog.RewardType.TOTAL,
				                        presentData.present,
				                        presentData.rank,
				                        0,
				                        presentBanner,
				                        delegate(){ nextPresentDialog( parent ); }
				);
			}


			// 描画キュー生成
			private void CreatePresentQue()
			{
				m_presentQue.Clear();
				
				// Personal items are queued first. For example, three personal entries plus daily
				// and total data give the order PERSONAL 0, 1, 2, then DAILY, then TOTAL.
				if( m_pvnEventPersonalData.Count > 0 && 
				    m_pvnEventPersonalTexture.Count > 0 )
				{
					// The loop bound comes from a fresh GameManager call, while the indices are
					// later used on the cached data and texture lists.
					for( int i=0; i<EL_Singleton<GameManager>.GetInstance().GetPvnEvPresentPersonal().Count; ++i )
					{
						PresentQueueData data = new PresentQueueData();
						data.type = PresentType.PERSONAL;
						data.index= i;

						m_presentQue.Enqueue( data );
					}
				}

				if( m_pvnEvPresentData   != null && 
				    m_pvnEvPresentBanner != null )
				{
					PresentQueueData data = new PresentQueueData();
					data.type = PresentType.DAILY;
					data.index = 0;
					
					m_presentQue.Enqueue( data );
				}
				
				// The banner condition reads GameManager again rather than the cached
				// m_pvnEventTotalTexture that is later shown.
				if( m_pvnEventTotalData  != null && 
				    EL_Singleton<GameManager>.GetInstance().GetPvnEvTotalBanner() != null )
				{
					PresentQueueData data = new PresentQueueData();
					data.type = PresentType.TOTAL;
					data.index = 0;

					m_presentQue.Enqueue( data );
				}
			}


			// キューから描画
			private void nextPresentDialog( GameObject parent )
			{
				// Each reward dialog's close callback comes back here, so the dialogs appear one
				// after another until the queue is empty.
				if( 0 < m_presentQue.Count )
				{
					PresentQueueData data = m_presentQue.Dequeue();
					
					if( data.type == PresentType.DAILY ){
						CreatePvnEvPresent( parent, m_pvnEvPresentData, m_pvnEvPresentBanner );
					}
					else if( data.type == PresentType.PERSONAL ){
						CreatePvnEvPresentPersonal( parent, m_pvnEventPersonalData[data.index], m_pvnEventPersonalTexture[data.index] );
					}
					else if( data.type == PresentType.TOTAL ){
						CreatePvnEvPresentTotal( parent, m_pvnEventTotalData, m_pvnEventTotalTexture );
					}
					else{
						// An unexpected type ends the whole event at once instead of moving on to
						// the next queued item.
						Debug.LogError("Unknown Pvn Event Present Data.");
						delegateEventDialog();
					}
				}
				else{
					// Reached after the last dialog closes, or straight away if the queue was
					// empty.
					delegateEventDialog();
				}
			}
			
			// ダイアログ処理終了時に呼ばれる通知
			private void delegateEventDialog()
			{
				m_rankResult = null;
				
				// Null after the first call, so the manager's counter advances only once per event
				// run.
				if (m_onFinalize != null) {
					m_onFinalize();
					m_onFinalize = null;
				}
			}
		}


		/// <summary>
		/// お知らせダイアログ表示イベント
		/// </summary>
		private class NotificationDialog : IInterruptDialog
		{
			/// <summary>
			/// Available notification
			/// </summary>
			private bool	m_IsEnable;

			/// <summary>
			/// Finalized Event
			/// </summary>
			protected Action	m_onFinalize;


			/// <summary>
			/// Initializes a new instance of the IInterruptDialog.
			/// </summary>
			/// <param name="onFinalize">On finalize.</param>
			public NotificationDialog( Action onFinalize )
			{
				m_onFinalize = onFinalize;
			}


			/// <summary>
			/// Check Event
			/// </summary>
			public override bool check()
			{
				// m_IsEnable stays false until OnEvent receives EVENT_LOGIN_BONUS; in the manager,
				// that broadcast comes from the login dialog finishing.
				return m_IsEnable;
			}


			/// <summary>
			/// Invoke Event
			/// </summary>
			/// <param name="parent">Parent.</param>
			public override void exec(GameObject parent)
			{
				UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/Notification"));
				// The close delegate is registered before Open so that closing the notification
				// reaches OnCloseComplete.
				EL_Singleton<NotificationManager>.GetInstance().SetCloseCompleteDelegate( OnCloseComplete );
				// Opens the news page under AbstractNetworkAction.HOST, titled with the
				// NOTIFY_NEWS string.
				EL_Singleton<NotificationManager>.GetInstance().Open( AbstractNetworkAction.HOST + "/news/show/", GameString.GetString("NOTIFY_NEWS"));
			}

			/// <summary>
			/// 処理終了時に呼ばれる通知
			/// </summary>
			/// <param name="msg">Message.</param>
			/// <param name="isChangeScene">If set to <c>true</c> is change scene.</param>
			private void OnCloseComplete(string msg, bool isChangeScene)
			{
				// Both arguments are ignored; closing only finalizes this event once.
				if (m_onFinalize != null) {
					m_onFinalize();
					m_onFinalize = null;
				}
			}

			// 通知を受け取る場合は virtual で実装する
			public override void OnEvent(string msg, int param){
				switch(msg)
				{
				case EVENT_LOGIN_BONUS:	// ログインボーナスの
					// Any nonzero param enables the dialog; the manager sends 1 when the login
					// result was true and 0 otherwise.
					m_IsEnable = !(param == 0);
					break;
				}
			}
		}


		/// <summary>
		/// バージョン更新ダイアログ表示イベント
		/// </summary>
		private class VersionUpdateDialog : IInterruptDialog
		{
			/// <summary>
			/// Available notification
			/// </summary>
			private bool	m_IsEnable;

			/// <summary>
			/// Finalized Event
			/// </summary>
			protected Action	m_onFinalize;

			/// <summary>
			/// Initializes a new instance of the IInterruptDialog.
			/// </summary>
			/// <param name="onFinalize">On finalize.</param>
			public VersionUpdateDialog( Action onFinalize )
			{
				m_onFinalize = onFinalize;
			}
			
			/// <summary>
			/// Check Event
			/// </summary>
			public override bool check()
			{
				// Needs both the login-bonus flag from OnEvent and a newer app version reported by
				// NetworkNative.
				return m_IsEnable && NetworkNative.IsNewVersionAppExists();
			}
			
			/// <summary>
			/// Invoke Event
			/// </summary>
			/// <param name="parent">Parent.</param>
			public override void exec(GameObject parent)
			{
				UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/Dialog") );
				// Yes/no dialog with no title, showing the SYS_NEW_VERSION text.
				EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_YESNO, null, GameString.GetString("SYS_NEW_VERSION") );
				EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
				EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate( result =>
				                                                                     {
					// 実行
					if (result == 1) 	{
						// Only result 1 calls Native.launchMyselfMarket; any other answer just
						// closes.
						Native.launchMyselfMarket();
					}

					// 破棄
					if (m_onFinalize != null) {
						// Finalizes whatever the answer was, so the sequence continues in both
						// cases.
						m_onFinalize();
						m_onFinalize = null;
					}
				});
			}
			
			// 通知を受け取る場合は virtual で実装する
			public override void OnEvent(string msg, int param){
				switch(msg)
				{
				case EVENT_LOGIN_BONUS:		// ログインボーナスの通知
					m_IsEnable = !(param == 0);
					break;
				}
			}
		}

		/// <summary>
		/// ログインクイズダイアログ表示イベント
		/// </summary>
		public class LoginQuizDialog : IInterruptDialog
		{
			/// <summary>
			/// 処理終了時に通知するイベント
			/// </summary>
			protected Action	m_onFinalize;

			/// <summary>
			/// コンストラクタ
			/// </summary>
			/// <param name="onFinalize"></param>
			public LoginQuizDialog( Action onFinalize )
			{
				m_onFinalize = onFinalize;
			}

			/// <summary>
			/// 実行条件
			/// </summary>
			public override bool check()
			{
				return EL_Singleton<PlayersStatus>.GetInstance().IsActiveLoginQuiz;
			}

			/// <summary>
			/// 実行
			/// </summary>
			/// <param name="parent"></param>
			public override void exec(GameObject parent)
			{
				GameObject prefab = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/LoginQuiz/LoginQuizManager"));
				var localPos = prefab.transform.localPosition;
				
				prefab.transform.parent = parent.transform;
				// Keeps the prefab's Y, centres X and sets Z to -400 relative to the parent.
				prefab.transform.localPosition = new Vector3(0, localPos.y, -400);
				
                LoginQuizManager quiz = prefab.GetComponent<LoginQuizManager>();
				// OnExit is the completion callback; the manager advances only once Verify's flow
				// calls it.
				quiz.Verify (OnExit);
			}

			/// <summary>
			/// 終了時のイベント
			/// </summary>
			public void OnExit()
			{
				if (m_onFinalize != null) {
					m_onFinalize();
					m_onFinalize = null;
				}
			}
		}

		/// <summary>
		/// イベント発行制御部
		/// </summary>
		public class Manager
		{
			/// <summary>
			/// イベント終了時のコールバック
			/// </summary>
			public delegate void OnDialogExit();

			/// <summary>
			/// イベントクラスリスト
			/// </summary>
			public List<IInterruptDialog> dialogList {
				// Returns the live list, so changes made by a caller change what execute walks
				// through.
				get{ return m_dialogList; }
			}

			/// <summary>
			/// プロパティ
			/// </summary>
			private OnDialogExit			m_onDialogExit;
			/// <summary>
			/// Index of the dialog being checked or shown; it advances either on a skip in execute
			/// or on completion in OnFinalize.
			/// </summary>
			private int						m_execCount;
			private List<IInterruptDialog>    m_dialogList = new List<IInterruptDialog>();

			/// <summary>
			/// 初期化
			/// </summary>
			public void Initialize()
			{
				// Clearing first keeps a repeated Initialize from duplicating entries. The
				// registration order is the run order, and the login dialog comes first so its
				// broadcast reaches the later dialogs before they are checked.
				m_dialogList.Clear();

				// 登録処理
				// ---------------------------
				m_dialogList.Add( new LoginDialog(		 OnLoginDialogFinalize) );
				m_dialogList.Add( new LoginQuizDialog(   OnFinalizeLoginQuiz   ) );
				m_dialogList.Add( new EventDialog(		 OnFinalize) );
				m_dialogList.Add( new NotificationDialog(OnFinalize) );
				m_dialogList.Add( new VersionUpdateDialog(OnFinalize) );
				// ---------------------------
			}

			/// <summary>
			/// 実行されていない分が残されているかどうか
			/// </summary>
			public bool checkRest()
			{
				// With five dialogs registered, m_execCount 5 returns false and 4 returns true.
				return (m_dialogList.Count <= m_execCount) ? false : true;
			}

			/// <summary>
			/// "まだ実行してないやつを" チェックして実行する
			/// </summary>
			/// <param name="parent"></param>
			/// <param name="_handle"></param>
			public bool execute( GameObject parent, OnDialogExit _handle)
			{
				// Replaced on every call; OnFinalize calls whichever handle was passed most
				// recently.
				m_onDialogExit = _handle;
				// There is no bounds check here, so checkRest has to return true before execute is
				// called.
				var	dialog = m_dialogList[m_execCount];
				// When check passes, the counter is not advanced here; it advances only when the
				// dialog's finalize callback runs OnFinalize.
				if (dialog.check()) {
					dialog.exec(parent);
					return true;
				}

				// イベントを実行してないならスキップ
				m_execCount++;

				// A skip raises no OnDialogExit, so the caller must call execute again itself to
				// reach the next dialog.
				return false;
			}

			/// <summary>
			/// ダイアログ終了のコールバック
			/// </summary>
			private void OnLoginDialogFinalize(bool isLoginBonusEnable)
			{
				// ログインボーナスイベントの通知
				foreach (var v in m_dialogList) 
				{
					// Sent to every dialog, including the login dialog itself; dialogs that do not
					// override OnEvent ignore it.
					v.OnEvent( EVENT_LOGIN_BONUS, isLoginBonusEnable ? 1 : 0 );
				}

				OnFinalize();
			}

			/// <summary>
			/// ダイアログ終了のコールバック
			/// </summary>
			public void OnFinalizeLoginQuiz()
			{
				OnFinalize();
			}

			/// <summary>
			/// ダイアログ終了のコールバック
			/// </summary>
			public void OnFinalizeLoginQuizResult()
			{
				OnFinalize();
			}
			
			/// <summary>
			/// ダイアログ終了のコールバック
			/// </summary>
			private void OnFinalize()
			{
				// Moves to the next dialog before notifying the caller, so a call to execute from
				// inside the handle sees the next entry.
				m_execCount++;

				// 親オブジェクトにコールバック
				if (m_onDialogExit != null) {
					m_onDialogExit();
				}
			}
		}
	}
}
