/*
 * Implements the battle special skills as classes nested in Card, each deriving from
 * SpecialSkill_Base and overriding stage hooks such as SetupAction, Action and OnAction.
 * SetupAction starts a skill's effects. Action is then called repeatedly and returns false while
 * its timers or Ball flights are still running, and true once the skill is done. Every skill reads
 * its numbers from pa.param.spSkillData and acts through DeckManager, EnemyManager, QuizManager,
 * SoundManager and GameManager, each obtained from EL_Singleton. The SpecialSkill_Recover family
 * first draws a line to each target, waits until all lines have ended, destroys them, and only
 * then applies its effect in OnAction.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class Card
{
	// ここからSpecialSkillクラスの実装

	class SpecialSkill_Kerplunk : SpecialSkill_Recover
	{
		public SpecialSkill_Kerplunk( Card card ) : base( card ) {}

		protected override void SetupHealLine()
		{
			int color_attr;
			// Packs the three element flags into a mask: fire sets bit 0, water bit 1 and thunder
			// bit 2, so fire=1 with thunder=1 gives 1|4 = 5. A card qualifies when bit (1 << attr)
			// is set in this mask.
			color_attr = pa.param.spSkillData.fire	<< 0;
			color_attr |= pa.param.spSkillData.water << 1;
			color_attr |= pa.param.spSkillData.thunder << 2;
			
			// Unlike the base SetupHealLine, downed cards (currentHp <= 0) still get a line here,
			// which matches OnAction reviving them.
			foreach( Card card in EL_Singleton<DeckManager>.GetInstance().cards )
			{
				if( card == pa ) continue;
				if( card.param == null ) continue;
				if( (( 1 << card.param.attr ) & color_attr) == 0 ) continue;
				
				_heals.Add( CreateHealLine( card, color_attr ));
			}
		}
		
		/// <summary>
		/// Treats every other card that has param, whatever its attribute. Downed cards are revived
		/// directly, and living ones are healed through DeckManager.Recover.
		/// </summary>
		protected override void OnAction()
		{
			//　回復（一部全快）させる
			int sfx_count = 0;	// アニメーションエフェクトの期間対策。アニメーターの持ち時間を過ぎると共通変数を次の値で上書きしてしまいアニメが止まる。SE引数も同じ
			foreach( Card card in EL_Singleton<DeckManager>.GetInstance().cards )
			{
				if( card == pa ) continue;
				if( card.param == null ) continue;
				
				if( card.param.currentHp <= 0 )
				{
					// The amount is flat by default. With paramType 1 it is a percentage of the
					// target's health value: health 1200 with param 25 gives 1200 * 0.25 = 300 HP.
					int param = (int)pa.param.spSkillData.param;
					if( pa.param.spSkillData.paramType == 1 ){ param = (int)((int)card.param.health * (pa.param.spSkillData.param/100f)); }
					
					// The raise effect is parented to the card, placed one unit toward -z in the
					// card's local space, and copies the card's rotation.
					GameObject deadbindig_eff = (GameObject)GameObject.Instantiate( Resources.Load("Prefabs/Battle/Effect/SS_raise") );
					deadbindig_eff.transform.parent = card.transform;	// Cardと同じところ
					deadbindig_eff.transform.localPosition = new Vector3(0,0,-1f);
					deadbindig_eff.transform.localScale = Vector3.one;
					deadbindig_eff.transform.rotation = card.transform.rotation;
					
					card.PlayHealFlash();					
					card.AddRecoverFont( param );
					card.SetResurrection( param, false );
				}
				else
				{
					EL_Singleton<DeckManager>.GetInstance().Recover( card, pa.param.spSkillData.paramType, (int)pa.param.spSkillData.param, 7, true );
				}
				// Counts cards from both branches, revived and healed alike.
				sfx_count++;
			}

			// One sound covers the whole batch, and it plays only if at least one card was
			// treated.
			if( sfx_count > 0 ){
				EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Recovery);// どれか1つで可
			}
		}

		// 発動したカード自身は倒れる
		protected override void OnReturn()
		{
			// pa takes damage of its own attribute equal to its whole health value.
			pa.AddDamage( pa.GetAttr(), (int)pa.param.health, true, true );
		}
	}

	// 回復・まとめて生き返らせ共通処理のクラス
	class SpecialSkill_Recover : SpecialSkill_Base
	{
		/// <summary>
		/// Line end colours are indexed by the 3-bit element mask, so there is one entry for each
		/// value from 0 to 7. For example, mask 5 (fire plus thunder) picks (1, 0.5, 0).
		/// </summary>
		protected static readonly Color[] kColorList = new Color[]
		{
			new Color ( 0, 1, 0, 1 ),
			new Color ( 1, 0, 0, 1 ),
			new Color ( 0, 0, 1, 1 ),
			new Color ( 1, 0, 1, 1 ),
			new Color ( 1, 1, 0, 1 ),
			new Color ( 1, 0.5f, 0, 1 ),
			new Color ( 0.5f, 1, 1.5f, 1 ),
			new Color ( 0, 1, 0, 1 ),
		};

		/// <summary>
		/// Holds the lines still in flight. Action nulls the list after destroying them, and a null
		/// list counts as nothing left to wait for.
		/// </summary>
		protected List<Ball> _heals = new List<Ball>(); 

		public SpecialSkill_Recover( Card card ) : base( card ) {}

		/// <summary>
		/// Gives a line to each other card that exists, has param, is alive and has its attribute
		/// bit in the mask. Subclasses override this to choose other targets.
		/// </summary>
		protected virtual void SetupHealLine()
		{
			int color_attr;
			color_attr = pa.param.spSkillData.fire	<< 0;
			color_attr |= pa.param.spSkillData.water << 1;
			color_attr |= pa.param.spSkillData.thunder << 2;
			
			foreach( Card card in EL_Singleton<DeckManager>.GetInstance().cards )
			{
				if( card == null ) continue;	// nowloading時に飛んでくる
				if( card == pa ) continue;
				if( card.param == null ) continue;
				if( (card.param.currentHp <= 0) ) continue;
				if( (( 1 << card.param.attr ) & color_attr) == 0 ) continue;
				
				_heals.Add( CreateHealLine( card, color_attr ));
			}
		}

		/// <summary>
		/// Clones pa.ball and flies it along a two-point path from 200 units above pa.cardObject to
		/// the target card. The ball is scaled to zero so only its line shows. color_attr must lie
		/// between 0 and 7 to index kColorList.
		/// </summary>
		protected Ball CreateHealLine( Card target, int color_attr )
		{
			Ball ball = (Ball)Object.Instantiate( pa.ball );

			Vector3[] posList = new Vector3[]
			{
				pa.cardObject.transform.position + new Vector3(0, 200, 0),
				target.transform.position,
			};
			ball.Setup( 4, posList, 0.3f, string.Empty, null, null );
			ball.ball.transform.localScale = Vector3.zero;	//_SEとかがついてる場合、これでサイズを0にしてもライン自体は動きをするはず。
			ball.line.transform.parent = pa.transform;
			ball.line.gameObject.SetActive(true);
			ball.line.SetColors( new Color(1, 1, 1, 1), kColorList[color_attr] );
			ball.line.SetWidth( 100, 50 );	// 当たり判定円を前後超える際の調整用につけているので、この距離を変える場合は変更必要
			
			return ball;
		}

		/// <summary>
		/// Lines are created as soon as the action stage starts, and the effect itself waits for
		/// them in Action.
		/// </summary>
		protected override void SetupAction()
		{
 			SetupHealLine();
		}
		
		/// <summary>
		/// Keeps returning false until every line reports IsEnd. It then cleans up and destroys all
		/// lines, calls OnAction once and returns true.
		/// </summary>
		protected override bool Action()
		{
			//　ライン全部だしおわったかチェック
			bool isAnimFinished = true;
			if( _heals != null ){
			foreach (Ball b in _heals)
			{
				if( !b.IsEnd )
				{
					isAnimFinished = false;
					break;
				}
			}}
			
			if( isAnimFinished )
			{
				if( _heals != null ){
				foreach (Ball b in _heals)
				{
					b.Cleanup();
					GameObject.Destroy(b.gameObject);
				}
				_heals.Clear();
				_heals = null;
				} // deck切り替え時にnullになっていることがあった対策
				
				// OnAction is virtual, so the resurrection, guard and boost subclasses apply their
				// own effect at this point.
				OnAction();
				
				return true;
			}

			return false;
		}
		
		/// <summary>
		/// The default effect heals the party through RecoverParty, limited to the element mask,
		/// and then shows pa's heal flash under CardCharaBig.
		/// </summary>
		protected virtual void OnAction()
		{
			int color_attr;
			color_attr = pa.param.spSkillData.fire	<< 0;
			color_attr |= pa.param.spSkillData.water << 1;
			color_attr |= pa.param.spSkillData.thunder << 2;

			EL_Singleton<DeckManager>.GetInstance().RecoverParty( pa.param.spSkillData.paramType, (int)pa.param.spSkillData.param, color_attr, true );

			// 発動モーションの時に
			//  PlayHealFlash() を、
			//  AddRecoverFont() を、
			// DamageDirector の中で呼び出している
			// ここで呼び出すと順序が逆になってスキル発動モーションの上に文字がかぶり発動モーションが非表示になる事があった

			if( pa.healFlash != null )
			{
				pa.healFlash.transform.parent = pa.CardCharaBig.gameObject.transform;	// Cardと同じところ
				pa.healFlash.SetActive( true );
			}
		}
	}

	// クイズ選択タイプ
	class SpecialSkill_Answer : Card.SpecialSkill_Base
	{
		/// <summary>
		/// Holds one ball per attacked answer window. It stays null when there is no target, and
		/// Action then treats the skill as finished at once.
		/// </summary>
		Ball[] _ball;

		public SpecialSkill_Answer( Card card ) : base( card ) {}

		/// <summary>
		/// Fires up to spSkillData.param balls at answer windows chosen in random order, each along
		/// a three-point arc that starts from the card's on-screen position.
		/// </summary>
		protected override void SetupAction()
		{
			int listCount = 0;

			// 攻撃対象となる解答窓リスト取得
			System.Collections.Generic.List<GameObject> targetList = EL_Singleton<QuizManager>.GetInstance().GetSSAnswerTargetList();

			if( targetList == null ) {	// 未解答(DUMMY_QUIZ?)などでリストなし
				return;
			}

			if( targetList.Count <= 0 ) {	// 解答可能な窓がない、
				return;
			}


			// シャッフル
			int[] seq = new int[targetList.Count];
			for( listCount=0;listCount<targetList.Count;listCount++ ) 
			{
				seq[listCount] = listCount;
			}
			// Fisher–Yates shuffle of the index list: each step swaps slot n with a random slot
			// from 0 to n, which yields a random order of the windows.
			if( seq.Length > 1 ){// 通らなそうだけどおまもり
			{
				System.Random r = new System.Random();
				int n = seq.Length;
				while( n > 1 )
				{
					n--;
					int k = r.Next(n + 1);
					int temp = seq[k];
					seq[k] = seq[n];
					seq[n] = temp;
				}
			}}
			
			// カードから　解答窓の3Dを、UI座標に変換
			Vector3 stPos = EL_Singleton<GameManager>.GetInstance().BattleCamera.WorldToScreenPoint( pa.CardCharaBig.transform.position );
			// Turns the card's position into UI-camera world coordinates. It is projected through
			// the battle camera, its depth is dropped, and it is unprojected through the UI
			// camera.
			stPos = new Vector3( stPos.x, stPos.y, 0 );
			stPos = EL_Singleton<GameManager>.GetInstance().UICamera.ScreenToWorldPoint( stPos );

			// 攻撃回数
			int ball_max = Mathf.Min( targetList.Count, pa.param.spSkillData.param );

			// ボールとラインを山なりにする値
			float rot = (Random.Range( 0, 2 ) == 0) ? 90 : -90;


			// ボール生成
			_ball = new Ball[ball_max];
			// The ball count is the smaller of the window count and param. For example, 5 windows
			// with param 3 send 3 balls at the first three shuffled windows, so no window is hit
			// twice. rot is drawn once, so every arc bows to the same side.
			for( listCount=0;listCount<_ball.Length;listCount++ )
			{
				_ball[listCount] = (Ball)Object.Instantiate( pa.ball );
				GameObject endTarget = targetList[seq[listCount]];// シャッフル

				Vector3 endPos = endTarget.transform.position + new Vector3(-191f, 0f, -10f);	// -191,0でちょうど良位置
				// midPos is half the start-to-end vector and is added back to stPos to reach the
				// midpoint. Vector3.forward is turned by ±90 degrees around it to get the sideways
				// direction, and the middle point is pushed that way by a random 0 to 150.
				Vector3 midPos = (endPos - stPos) / 2;
				Vector3 rotMid = Quaternion.AngleAxis( rot , midPos) * Vector3.forward;	// 垂直になる軸をM(2次元ベクトルのため）を軸に

				Vector3[] posList = new Vector3[]
				{
					stPos,
					stPos + midPos + rotMid * Random.Range( 0.0f, 150 ),
					endPos,
				};

				// The hit callback is passed by name, together with the target window and pa's
				// object.
				_ball[listCount].Setup( 4, posList, 0.3f, "OnSSkilBallHit", endTarget, pa.gameObject );
			}
			
			// One sound is played for the whole volley.
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.QuizDelete);
		}

		/// <summary>
		/// Finished when every ball has ended or when there are none; Cleanup then destroys them
		/// before true is returned.
		/// </summary>
		protected override bool Action()
		{
			bool IsBallFinish = true;
			if( _ball != null ){
				foreach( Ball b in _ball )
				{
					if( b.IsEnd ) continue;
					IsBallFinish = false;
				}
			}
			
			if( IsBallFinish ){
				Cleanup(); // 削除処理
			}
			return IsBallFinish;
		}

		/// <summary>
		/// Destroys every ball object and drops the array. A second call finds the array null and
		/// does nothing.
		/// </summary>
		protected override void Cleanup()
		{
			if( _ball != null ) {
				for (int listCount=0; listCount<_ball.Length; listCount++) {
					Object.Destroy( _ball[listCount].gameObject );
					_ball[listCount] = null;
				}
				_ball = null;
			}
		}
	}

	// クイズジャンル変更
	class SpecialSkill_ChangeAttr : SpecialSkill_Base
	{
		Ball _ball;
		/// <summary>
		/// Name of the hit callback handed to Ball.Setup. Subclass constructors run after this
		/// constructor and overwrite the genre-change default, which is how SpecialSkill_Shuffle
		/// reuses the same flight.
		/// </summary>
		protected string ballHitCallBack = string.Empty;
		
		public SpecialSkill_ChangeAttr( Card card ) : base( card ) {
			ballHitCallBack = "OnSSkilBallHitGenre";
		}

		/// <summary>
		/// Sends a single ball from the card's UI-space position to the answer window, one unit
		/// toward -z, with pa's object passed as both of the last two arguments.
		/// </summary>
		protected override void SetupAction()
		{
			GameObject obj = EL_Singleton<QuizManager>.GetInstance().AnswerWindow;
			
			_ball = (Ball)Object.Instantiate( pa.ball );
			Vector3 stPos = EL_Singleton<GameManager>.GetInstance().BattleCamera.WorldToScreenPoint( pa.CardCharaBig.transform.position );	// カードから　解答窓の3Dを、UI座標に変換
			stPos = new Vector3( stPos.x, stPos.y, 0 );
			stPos = EL_Singleton<GameManager>.GetInstance().UICamera.ScreenToWorldPoint( stPos );
			Vector3[] posList = new Vector3[]
			{
				stPos,
				obj.transform.position + new Vector3(0f, 0f, -1f),
			};
			_ball.Setup( 4, posList, 0.3f, ballHitCallBack, pa.gameObject, pa.gameObject );
		}
		
		/// <summary>
		/// Returns true on the first call that sees the ball ended, after destroying its object.
		/// </summary>
		protected override bool Action()
		{
			if( _ball.IsEnd ){
				GameObject.Destroy( _ball.gameObject );	// あんまり並列はしないのでとりあえず
				_ball = null;
				return true;
			}
			return false;
		}
	}

	// クイズジャンルシャッフルタイプ
	class SpecialSkill_Shuffle : SpecialSkill_ChangeAttr
	{
		/// <summary>
		/// Runs after the base constructor, so this callback name replaces the genre-change one.
		/// </summary>
		public SpecialSkill_Shuffle( Card card ) : base( card ) {
			ballHitCallBack = "OnSpecialSkilBallHitShuffle";
		}
	}

	// いい事が起こる予兆アニメ
	class SpecialSkill_GoodGenre : SpecialSkill_Base
	{
		/// <summary>
		/// Tracks the quiz-data request. The completion callback moves the state from FetchQuizData
		/// to FetchFinish, and Action then moves it on to WaitBall.
		/// </summary>
		enum State
		{
			FetchQuizData = 0,
			FetchFinish,
			WaitBall,
			Finish
		}

		Ball _ball;
		State state;
		protected string ballHitCallBack = string.Empty;
		
		public SpecialSkill_GoodGenre( Card card ) : base( card ) {
			ballHitCallBack = "OnGoodGenreBallHit";
		}

		protected override void SetupAction()
		{
			// The state is reset before the request is made, so a callback that completes
			// immediately is not overwritten.
			state = State.FetchQuizData;

			System.Action onComplete = delegate() 
			{
				state = State.FetchFinish;
			};

			EL_Singleton<QuizManager>.GetInstance().RequestGoodGenreQuizData( onComplete );
		}
		
		/// <summary>
		/// While the request is pending neither branch applies, and false is returned. On
		/// FetchFinish the ball is launched once, because the state moves on to WaitBall. Later
		/// calls only wait for the ball to end and then destroy it.
		/// </summary>
		protected override bool Action()
		{
			if (state == State.FetchFinish)
			{
				GameObject obj = EL_Singleton<QuizManager>.GetInstance().AnswerWindow;
				
				_ball = (Ball)Object.Instantiate( pa.ball );
				Vector3 stPos = EL_Singleton<GameManager>.GetInstance().BattleCamera.WorldToScreenPoint( pa.CardCharaBig.transform.position );	// カードから　解答窓の3Dを、UI座標に変換
				stPos = new Vector3( stPos.x, stPos.y, 0 );
				stPos = EL_Singleton<GameManager>.GetInstance().UICamera.ScreenToWorldPoint( stPos );
				Vector3[] posList = new Vector3[]
				{
					stPos,
					obj.transform.position + new Vector3(0f, 0f, -1f),
				};
				_ball.Setup( 4, posList, 0.3f, ballHitCallBack, pa.gameObject, pa.gameObject );

				state = State.WaitBall;
				return false;
			}
			else if (_ball != null)
			{
				if (_ball.IsEnd){
					GameObject.Destroy( _ball.gameObject );	// あんまり並列はしないのでとりあえず
					_ball = null;
					return true;
				}
			}
			
			return false;
		}
	}

	// 攻撃タイプ
	partial class SpecialSkill_Attack : SpecialSkill_Base
	{
		enum CameraType
		{
			Right,
			Left,
			SSRare,
			Max
		}
		
		/// <summary>
		/// Works out the power and the extra attack multiplier and picks the element. It then hands
		/// the attack to EnemyManager, for all enemies or for one target, before the camera is set
		/// up.
		/// </summary>
		protected override void SetupAction()
		{
			int power = 0;
			float attackUp = 0;
			int debuf_type = 0;
			
			pa.GetAttackUpBuff(out attackUp, out debuf_type);
			// paramType 1 scales pa's attack, with param as a percentage where 100 adds nothing,
			// so param 150 adds (150-100)/100 = 0.5 to attackUp. paramType 2 uses param as a fixed
			// power, and any other type leaves power at 0.
			if( pa.param.spSkillData.paramType == 1 )
			{
				power = (int)pa.param.attack;
				attackUp += (pa.param.spSkillData.param-100)/100.0f;	// 100がdefaultなので、request値としてはおかしいが式あい。 計算は(攻撃力+(攻撃力*(1+倍率))/100)、としたい
			}
			else if( pa.param.spSkillData.paramType == 2 )
			{
				power = (int)pa.param.spSkillData.param;
			}
			
			// The first flag that is set wins, in fire, water, thunder order, giving 0, 1 or 2. If
			// no flag is set the value is -1.
			int attr = 0;
			if( pa.param.spSkillData.fire != 0 ){ attr = 0; }
			else if( pa.param.spSkillData.water != 0 ){ attr = 1; }
			else if( pa.param.spSkillData.thunder != 0 ){ attr = 2; }
			else{ attr = -1; }
			
			// target 3 strikes every enemy. Any other value strikes the single target from
			// GetFinalTarget, with targetCount set to 1.
			if( pa.param.spSkillData.target == 3 ){ 
				EL_Singleton<EnemyManager>.GetInstance().SetupSpecialSkillAttackAll( pa, attr, power, attackUp, debuf_type, pa.param.spSkillData.param, pa.param.spSkillData.param2, (SkillData.Type)pa.param.spSkillData.type );
			}else{
				pa.targetCount = 1;
				EL_Singleton<EnemyManager>.GetInstance().SetupSpecialSkillAttackSingle( pa, pa.GetFinalTarget(), attr, power, attackUp, debuf_type, pa.param.spSkillData.param, pa.param.spSkillData.param2, (SkillData.Type)pa.param.spSkillData.type );
			}

			SetupSSRareActionCamera();
		}
		
		/// <summary>
		/// For the SSRare camera, turns the battle camera toward the target over 1.5 s and sets
		/// _counter to the same length. Other camera types only get a 1 s counter.
		/// </summary>
		protected void SetupSSRareActionCamera()
		{
			if( _cameraType == CameraType.SSRare )
			{
				// ターゲットを探す
				
				Enemy enemy = null;
				if( pa.param.spSkillData.target == 3 ){
					// With target 3 the loop keeps overwriting enemy, so the last living enemy in
					// the list is the one the camera faces.
					foreach( Enemy e in EL_Singleton<EnemyManager>.GetInstance().enemys ){
						if( !e.IsDead() ){
							enemy = e;
						}
					}
				}else{
					enemy = pa.GetFinalTarget();
				}
				
				// 三人称視点も対応している場合を考慮して、改めてカメラの向きを変えています(SSレアのアニメ対応時の変更部さがしやすく)
				Vector3 look = Quaternion.LookRotation( enemy.transform.position - EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject.transform.position ).eulerAngles;
				// Keeps the look direction but sets a fixed roll of 10 degrees.
				look.z = 10f;
				iTween.RotateTo( EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject, iTween.Hash("rotation", look, "time", 1.5f, "easetype", iTween.EaseType.easeOutQuad) );
				
				// カメラアクションの長さに合わせる
				_counter = 1.5f;
			}
			else
			{
				_counter = 1.0f;
			}			
		}

		/// <summary>
		/// Completion is decided entirely by EnemyManager.IsSSkillfinished.
		/// </summary>
		protected override bool Action()
		{
			return EL_Singleton<EnemyManager>.GetInstance().IsSSkillfinished();
		}
		
		// 攻撃時　終了判定あり
		protected override void SetupReturn()
		{
			base.SetupReturn();	// cameraをコール　NoSkillで呼ぶのはちょっと異質だけど。
		}
		
		// カメラを戻すのは何時にしましょ・・とりあえずカードが上がった時に
		protected override void SetupReturnDeck()
		{
			SetupReturnDeck( true );	// SpecialSkillGuiHash()でいい事あるのかと思ったけどここは他のものと同じにして cardの方でやってる処理を一部変えるようにしよう
			
			// For SSRare, tweens from 48% of guiCameraDefaultSize back to the full size over 0.5
			// s, calling OnUpdateUICameraRemove by name on pa's object on each update.
			if( _cameraType == CameraType.SSRare )
			{
				iTween.ValueTo( pa.gameObject, iTween.Hash("from", guiCameraDefaultSize*0.48f, "to", guiCameraDefaultSize, "time", 0.5f, "easetype", iTween.EaseType.easeOutQuad, "onupdate", "OnUpdateUICameraRemove") );
			}
		}

		/// <summary>
		/// True only for the SSRare camera type.
		/// </summary>
		public override bool IsNeedFixCameraPosition()
		{
			return _cameraType == CameraType.SSRare;
		}
	}


	class SpecialSkill_PercentageAttack : SpecialSkill_Attack
	{
		public SpecialSkill_PercentageAttack( Card card ) : base( card ) {}

		/// <summary>
		/// target 2 aims at GetFinalTarget, and any other target passes null to EnemyManager.
		/// Unlike the base SetupAction, this one does no SSRare camera setup and simply sets
		/// _counter to 1.
		/// </summary>
		protected override void SetupAction()
		{
			pa.targetCount = 1;
			if( pa.param.spSkillData.target == 2 ){
				Enemy fianlTarget = pa.GetFinalTarget();
				EL_Singleton<EnemyManager>.GetInstance().SetupSpecialSkillPercentageAttack( pa, fianlTarget, (int)pa.param.attack, pa.param.spSkillData.param, pa.param.spSkillData.param2 );
			}else{
				EL_Singleton<EnemyManager>.GetInstance().SetupSpecialSkillPercentageAttack( pa, null, (int)pa.param.attack, pa.param.spSkillData.param, pa.param.spSkillData.param2 );
			}
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.SpecialSkill_PercentAttack);
			_counter = 1f;
		}
	}
	
	// 挑発タイプ
	class SpecialSkill_Provocation : SpecialSkill_Attack
	{
		float t;
		float t2;
		/// <summary>
		/// Number of sounds played so far, which stops at five.
		/// </summary>
		int fireworkCount;
		/// <summary>
		/// Makes the effect above the card appear only once.
		/// </summary>
		bool effectShown;
		
		/// <summary>
		/// Stays null until the lines are created at 0.75 s.
		/// </summary>
		List<Ball> lines;
		
		public SpecialSkill_Provocation( Card card ) : base( card ) {}
		
		/// <summary>
		/// Removes the Provoking buff from every deck card before giving it to pa, so afterwards pa
		/// is the only deck card holding it. The values are passed as param2, paramType, param3 and
		/// param, in that order.
		/// </summary>
		protected override void SetupAction()
		{
			foreach( Card crd in EL_Singleton<DeckManager>.GetInstance().cards )
			{
				crd.DestroyBuff( BuffType.Provoking );
			}
			
			pa.SetupBuff( BuffType.Provoking, pa.param.spSkillData.param2, pa.param.spSkillData.paramType, pa.param.spSkillData.param3, pa.param.spSkillData.param );


			// Each living enemy gets an attention effect on its card.
			foreach( Enemy enemy in EL_Singleton<EnemyManager>.GetInstance().enemys )
			{
				if( enemy.GetHP() <= 0 ) continue;
				
				GameObject attention_eff = (GameObject)GameObject.Instantiate( Resources.Load("Prefabs/Battle/Effect/eff_atntion") );
				attention_eff.transform.parent = enemy.EnemyCard.transform;
				attention_eff.transform.localPosition = new Vector3(0, 0, -0.5f); // 前からたとえば+1と、どん詰まりの現場マイナスぐらいで
				attention_eff.transform.localScale = Vector3.one;
				attention_eff.transform.localRotation = Quaternion.identity;
			}
		}
		protected override bool Action()
		{
			//t : アクション開始時点から経過時間
			//t2 : line終了後の待機時間
			if (t > 0.5f && !effectShown)
			{
				GameObject attackUpEffect = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/Effect/eff_dmg_atntion"));
				attackUpEffect.transform.parent = pa.CardCharaBig.transform;
				attackUpEffect.transform.localPosition = new Vector3(0, 0.5f, -0.1f);
				attackUpEffect.transform.localScale = new Vector3(0.02f, 0.02f, 0.02f);
				attackUpEffect.transform.localRotation = Quaternion.identity;
				effectShown = true;
			}
			// Sounds play as t passes 0, 0.2, 0.4, 0.6 and 0.8 s, at most one per call. The first
			// four are fireworks and the fifth is the shield sound. Because t is still 0 on the
			// first call, the first sound comes on the second call.
			float fireworkDelay = 0.2f * fireworkCount;
			if (t > fireworkDelay && fireworkCount < 5)
			{
				if (fireworkCount >= 4)
				{
					EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Shield);
				}
				else
				{
					EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Firework);
				}
				fireworkCount++;
			}
			// At 0.75 s, one line per living enemy is drawn from the enemy to the enlarged card,
			// white to red. This happens only once, because lines is non-null afterwards.
			if (t > 0.75f && lines == null)
			{
				lines = new List<Ball>();
				foreach( Enemy enemy in EL_Singleton<EnemyManager>.GetInstance().enemys )
				{
					if( enemy.GetHP() <= 0 ) continue;

					Ball ball = (Ball)Object.Instantiate( pa.ball );
					Vector3[] posList = new Vector3[]
					{
						enemy.EnemyCard.transform.position,
						pa.CardCharaBig.transform.position,
					};
					ball.Setup( 4, posList, 0.3f, string.Empty, null, null );
					ball.ball.transform.localScale = Vector3.zero;	//_SEとかがついてる場合、これでサイズを0にしてもライン自体は動きをするはず。
					ball.line.transform.parent = pa.CardCharaBig.transform;
					ball.line.gameObject.SetActive(true);
					ball.line.SetColors( Color.white, Color.red );
					ball.line.SetWidth( 0.2f, 0.2f );
					lines.Add( ball );
				}
			}
			// Ended lines are removed and destroyed. The index only advances when nothing was
			// removed, so no element is skipped.
			if ( lines != null )
			{
				//終了しているラインを削除
				for( int i = 0; i < lines.Count; ) {
					Ball ball = lines[i];
					if( ball.IsEnd ) {
						lines.Remove( ball );
						Object.Destroy( ball.gameObject );
					} else {
						i++;
					}
				}
			}
			t += Time.deltaTime;
			// Returns false before the lines exist and while any remain. Once all are gone, it
			// waits until t2 passes 0.5 s. With no living enemy, the list is created empty and
			// goes straight to that wait.
			if( lines == null || lines.Count > 0 )
			{
				return false;
			}
			else	// lineなしのタイプのスペシャルアタックが来た時は、下記メッセージを停止させない。
			{
				if (t2 > 0.5f)
				{
					return true;
				}
				t2 += Time.deltaTime; 
				return false;
			}
		}
	}
	
	// ゆるやか ---
	class SpecialSkill_Slowly : SpecialSkill_Base
	{
		List<Ball> _ballList = new List<Ball>();
		List<Enemy> _targetList = new List<Enemy>();

		bool _isBallValid = false;
		
		public SpecialSkill_Slowly( Card card ) : base( card ) {}
		
		protected override void MoveWindowStart()
		{
			MoveWindowStart( true );// 息継ぎなくならないように窓は動かしとく
		}
		protected override void MoveCardStart()
		{
			base.MoveCardStart( 0.5f , 0.5f , new Vector3(-90f, 1860.0f, -100f) );	// 横分のオフセットをかけてある
			_counter = 0.75f;	// オーラからカードが離れきるまでのディレイが入る前に、終了が入ったので入れておく
		}
		
		/// <summary>
		/// Moves and turns the battle camera to a fixed pose over 1.5 s, and turns the enemies over
		/// the same time with the same easing.
		/// </summary>
		protected override void MoveCameraStart()
		{
			float time = 1.5f;
			iTween.EaseType ease = iTween.EaseType.easeInOutExpo;

			iTween.MoveTo( EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject , iTween.Hash("position", new Vector3( 1.8f,  1.18f, -15.3f ), "time", time, "easetype", ease) );
			iTween.RotateTo( EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject , iTween.Hash("rotation", new Vector3( 13.0f , 352,0f ), "time", time, "easetype", ease) );
			
			EL_Singleton<EnemyManager>.GetInstance().RotateEnemy( 0 , 1.5f , ease );	// カメラと別のparentのidleOPを止める
		}
		protected override Vector3 GetMahoujinPos()
		{
			// SkillIn時にパーティーメンバーの効果に合わせて場所が統一化されるのであまり値は意味ない
			return new Vector3( 0.82f , -0.8f , -10.84f );
		}
		
		/// <summary>
		/// Places CardCharaBig at a fixed point, facing the same way as the battle camera, at 1.5
		/// times its scale.
		/// </summary>
		protected override void SetupCharaBigPos()
		{
			pa.CardCharaBig.transform.position = new Vector3(0.43080002f, -1.004f, -9.0793f);	// カメラ1個の座標で
			pa.CardCharaBig.transform.rotation = EL_Singleton<GameManager>.GetInstance().BattleCamera.transform.rotation;
			pa.CardCharaBig.transform.localScale = new Vector3( 1.5f , 1.5f , 1.5f); // ちょっと大きく・・・
		}
		
		
		// ボールセット&カメラのカード内寄せアニメ
		protected override void SetupAction()
		{
			// Chooses the targets, starts a 1.25 s camera move and sets _counter to 2 s, which
			// Action counts down.
			Enemy[] enem = EL_Singleton<EnemyManager>.GetInstance().GetAllEnemy();
			// ターゲットの生成
			if( pa.param.spSkillData.target == 2 )
			{
				// If the chosen target already has Slowly, the first living enemy without it is
				// used instead. If there is no such enemy, the original target stays.
				Enemy fianlTarget = pa.GetFinalTarget();
				if( fianlTarget.IsAbnormalStatus( Enemy.Status.Slowly ) )	// 仕様変更対策、対象から除外されていたらランダムで決める・・といいか仕様未定
				{
					foreach( Enemy e in enem ){
						if( e.param.currentHp > 0 && !e.IsAbnormalStatus( Enemy.Status.Slowly ) ){ fianlTarget = e; break; }
					}
				}
				_targetList.Add( fianlTarget );
			}
			else
			{
				// For any other target value, every living enemy becomes a target.
				foreach( Enemy e in enem ){
					if( e.param.currentHp > 0 ){ _targetList.Add( e ); }
				}
			}
			
			// デバッグを無反応モードでやったのでここに入れておきます
			float time = 1.25f;
			iTween.EaseType ease = iTween.EaseType.easeInOutExpo;
			iTween.MoveTo( EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject , iTween.Hash("position", new Vector3( 5.3f,  2f, -7.46f ), "time", time, "easetype", ease) );
			iTween.RotateTo( EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject , iTween.Hash("rotation", new Vector3( 359.5f , 327.9f,0f ), "time", time, "easetype", ease) );
			
			_counter = 2f;
		}
		
		protected override bool Action() 
		{
			// 向きがずれるのブレるので
			pa.CardCharaBig.transform.rotation = EL_Singleton<GameManager>.GetInstance().BattleCamera.transform.rotation;
			
			// Counts down from the 2 s set in SetupAction. The balls launch once, when 1.5 s
			// remain (0.5 s in), and everything ends when the counter reaches 0.
			_counter -= Time.deltaTime;
			
			// ボールの生成
			if( !_isBallValid &&  _counter <= 1.5f )	// 1秒間ぐらいの移動アニメがあるので、表示後、ちょっとおいてから移動に入る仕様にしたい
			{
				foreach( Enemy enemy in _targetList )
				{
					Ball ball = (Ball)Object.Instantiate( pa.ball );
					
					Vector3 stPos = pa.CardCharaBig.transform.position + new Vector3( 0 , 0 , 0.1f );
					// Each arc runs from just behind the card to just in front of its enemy, with
					// the middle point one unit above the midpoint. The enemy is passed along with
					// the OnAttackSlowly callback name.
					Vector3 endPos = enemy.gameObject.transform.position + new Vector3(0f, 0f, -0.05f);
					Vector3 midPos = (endPos + stPos) * 0.5f;

					Vector3[] posList = new Vector3[]
					{
						stPos,
							midPos + Vector3.up,
							endPos,
					};

					ball.Setup( 4, posList, 0.4f, "OnAttackSlowly", enemy, pa.gameObject );
					ball.ball.transform.localScale = Vector3.one*0.5f;
					ball.line.SetWidth( 0.5f, 0.5f );
					_ballList.Add( ball );
				}
				
				_isBallValid = true;
			}
			
			// When time runs out, all balls are cleaned up and destroyed whether or not they have
			// ended.
			if( _counter <= 0 )
			{
				foreach( Ball ball in _ballList )
				{
					ball.Cleanup();
					GameObject.Destroy(ball.gameObject);
				}
				
				return true;
			}
			
			return false;
		}
	}
	
	// 攻撃ブースト
	// 回復が混じっているのでderiveしてる
	// ゆるやかの前に作り始めたのですがこっちの方が処理量が少なくほとんどで利用できるのでこっち使います。
	class SpecialSkill_AttackBoost : SpecialSkill_Recover
	{
		/// <summary>
		/// Seconds elapsed in the self-target mode.
		/// </summary>
		float time;

		public SpecialSkill_AttackBoost( Card card ) : base( card ) {}

		/// <summary>
		/// target 0 boosts only pa: no lines are drawn, only the effect on its card. Other targets
		/// use the Recover lines to living cards in the mask.
		/// </summary>
		protected override void SetupHealLine()
		{
			if( pa.param.spSkillData.target == 0 )
			{
				pa.AttackUpEffectOnCardChara();
			}
			else{
				base.SetupHealLine();
			}
		}
		
		/// <summary>
		/// In self mode, waits 1 s and then applies the boost. Otherwise the Recover flow waits for
		/// the lines and reaches this class's OnAction through the override.
		/// </summary>
		protected override bool Action()
		{
			if( pa.param.spSkillData.target != 0 ){
				return base.Action();
			}
			
			time += Time.deltaTime;
			if( time >= 1f ){
				OnAction();
				return true;
			}
			
			return false;
		}

		/// <summary>
		/// target 0 passes pa to SetupSpecialAttackBoost, while other targets pass the element
		/// mask, so the overload used depends on the target mode.
		/// </summary>
		protected override void OnAction()
		{
			if( pa.param.spSkillData.target == 0 )
			{
				EL_Singleton<DeckManager>.GetInstance().SetupSpecialAttackBoost( pa, 
				                                                                pa.param.spSkillData.param,
				                                                                pa.param.spSkillData.paramType,
				                                                                pa.param.spSkillData.param2,
				                                                                pa.param.spSkillData.param3 );
			}
			else
			{
				int color_attr;
				color_attr = pa.param.spSkillData.fire	<< 0;
				color_attr |= pa.param.spSkillData.water << 1;
				color_attr |= pa.param.spSkillData.thunder << 2;
				
				EL_Singleton<DeckManager>.GetInstance().SetupSpecialAttackBoost( color_attr,
				                                                                pa.param.spSkillData.param,
				                                                                pa.param.spSkillData.paramType,
				                                                                pa.param.spSkillData.param2,
				                                                                pa.param.spSkillData.param3 );
			}
		}
	}

	// ガード
	// 回復が混じっているのでderiveしてる
	class SpecialSkill_Guard : SpecialSkill_Recover
	{
		public SpecialSkill_Guard( Card card ) : base( card ) {}	

		/// <summary>
		/// Lines come from the Recover base, drawn to living cards in the mask. Once they end, the
		/// guard is set up for the same mask with param, paramType, param2 and param3.
		/// </summary>
		protected override void OnAction()
		{
			// 属性でガードをかける
			int color_attr;
			color_attr = pa.param.spSkillData.fire	<< 0;
			color_attr |= pa.param.spSkillData.water << 1;
			color_attr |= pa.param.spSkillData.thunder << 2;
			
			EL_Singleton<DeckManager>.GetInstance().SetupSpecialGuard( color_attr , pa.param.spSkillData.param , pa.param.spSkillData.paramType , pa.param.spSkillData.param2 , pa.param.spSkillData.param3 );
		}
	}

	// 毒
	class SpecialSkill_Poison : SpecialSkill_Attack
	{
		/// <summary>
		/// The same card that is passed to the base constructor; its spSkillData supplies the
		/// poison values.
		/// </summary>
		Card _card;
		
		float t;	// line見るに初動早いみたいなので設定でラグは今回は無視してます
		
		public SpecialSkill_Poison( Card card ) : base( card ) { _card = card;}
		
		/// <summary>
		/// Left empty, so this skill does no SSRare camera setup and does not change _counter.
		/// </summary>
		protected override void SetupAction()
		{
		}
		
		/// <summary>
		/// The first call, with t still 0, shows the effect on each living enemy and plays the
		/// sound once. After more than 1.5 s the buff is applied and true is returned.
		/// </summary>
		protected override bool Action()
		{
			if( t == 0 )
			{
				foreach( Enemy enemy in EL_Singleton<EnemyManager>.GetInstance().enemys )
				{
					if( enemy.GetHP() <= 0 ) continue;
					
					SetupPoisonEffect( enemy );
				}
				EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Poison);
			}
			if( t > 1.5f )//finished
			{
				foreach( Enemy enemy in EL_Singleton<EnemyManager>.GetInstance().enemys )
				{
					if( enemy.GetHP() <= 0 ) continue;
					
					SkillData skillData = _card.param.spSkillData;
					// The poison buff takes param, paramType and param3 from the skill, with 7
					// passed between them. The enemy's skill counter check then runs for this
					// card.
					enemy.SetupBuff( Enemy.BuffType.Poison, skillData.param , skillData.paramType , 7 , skillData.param3 );

					// ポイズン
					enemy.CheckSkillCounter( _card, SkillData.Type.Poison );
				}
				return true;
			}
			t += Time.deltaTime;
			
			return false;
		}
		
		/// <summary>
		/// Parents the poison effect to the enemy's card, offset downward and toward -z.
		/// </summary>
		void SetupPoisonEffect( Enemy enemy )
		{
			// 毒　エフェクトを上に持ってくる
			GameObject obj = (GameObject)GameObject.Instantiate( Resources.Load("Prefabs/Battle/Effect/eff_poizon") );
			obj.transform.parent = enemy.EnemyCard.transform;
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = new Vector3(0f, -1.5f, -0.5f);//消える方が処理軽そうだけど前面に来るのを防ぐには出す方がちょっと前っぽい感じかな・・
		}
	}

	// まとめて生き返らせ
	class SpecialSkill_Resurrection : SpecialSkill_Recover
	{
		public SpecialSkill_Resurrection( Card card ) : base( card ) {}

		/// <summary>
		/// Lines go only to other downed cards whose attribute bit is in the mask.
		/// </summary>
		protected override void SetupHealLine()
		{
			int color_attr;
			color_attr = pa.param.spSkillData.fire	<< 0;
			color_attr |= pa.param.spSkillData.water << 1;
			color_attr |= pa.param.spSkillData.thunder << 2;

			foreach( Card card in EL_Singleton<DeckManager>.GetInstance().cards )
			{
				if( card == pa ) continue;
				if( card.param == null ) continue;
				if( card.param.currentHp > 0 ) continue;	// 倒れているカードだけ
				if( (( 1 << card.param.attr ) & color_attr) == 0 ) continue;

				_heals.Add( CreateHealLine( card, color_attr ));
			}
		}

		/// <summary>
		/// Repeats the filter used for the lines and revives each matching card, using the same
		/// flat or percentage HP rule as SpecialSkill_Kerplunk.
		/// </summary>
		protected override void OnAction()
		{
			int color_attr;
			color_attr = pa.param.spSkillData.fire	<< 0;
			color_attr |= pa.param.spSkillData.water << 1;
			color_attr |= pa.param.spSkillData.thunder << 2;

			// Counts revived cards so the sound plays once, and only if someone was raised.
			int raised_count = 0;
			foreach( Card card in EL_Singleton<DeckManager>.GetInstance().cards )
			{
				if( card == pa ) continue;
				if( card.param == null ) continue;
				if( card.param.currentHp > 0 ) continue;
				if( (( 1 << card.param.attr ) & color_attr) == 0 ) continue;

				int param = (int)pa.param.spSkillData.param;
				if( pa.param.spSkillData.paramType == 1 ){ param = (int)((int)card.param.health * (pa.param.spSkillData.param/100f)); }

				GameObject raise_eff = (GameObject)GameObject.Instantiate( Resources.Load("Prefabs/Battle/Effect/SS_raise") );
				raise_eff.transform.parent = card.transform;	// Cardと同じところ
				raise_eff.transform.localPosition = new Vector3(0,0,-1f);
				raise_eff.transform.localScale = Vector3.one;
				raise_eff.transform.rotation = card.transform.rotation;

				card.PlayHealFlash();
				card.AddRecoverFont( param );
				card.SetResurrection( param, false );
				raised_count++;
			}

			if( raised_count > 0 ){
				EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Recovery);// どれか1つで可
			}
		}
	}
}
