/*
 * Runs one battle enemy as a per-frame state machine: it queues incoming hits, plays their
 * effects, applies HP, counts down its attack turn, keeps timed buffs and counters, and launches
 * attacks and skills at the player's cards. Damage enters through AddDamage, AddSSDamage or
 * PoisonDamage into _damageList. Update takes one entry per frame into SetupDamage, which applies
 * HP through UpdateHP and switches to Damaged; UpdateDamage then returns to Idle or calls OnDie,
 * and Dead and Disable count _counter down before hiding the body. Attacks start from
 * SetupAction/DoAction or SetupAttack, and skills start from SetupSkill; iTween callbacks and
 * coroutines deliver the hits and end with OnAttackFinished or SkillFinish, which reset the turn
 * and return to Idle. SetEnemyData must assign param before Update reaches Idle, because that
 * branch reads param.currentHp.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Enemy : Character {
	//*********************************************************************************
	//! @name 定数
	//*********************************************************************************

	// 特殊技エフェクトサイズ判別用ダメージ値
	private const int kSpecialSkillEffect_S_to_M_BorderValue = 50;
	/// <summary>
	/// GetDamageEffectID compares a skill power against these two borders: values below 50 give S,
	/// 50 to 99 give M, and 100 or more give L.
	/// </summary>
	private const int kSpecialSkillEffect_M_to_L_BorderValue = 100;

	//! 睨みつけ時のゆらゆらの間隔
	private const float FLOAT_TIME = 2f;
	/// <summary>
	/// FLOAT_TIME only sets the random bob phase in Init so enemies do not sway in step.
	/// FLOAT_RANGE is reused as the bob step scale, the x amplitude of the hit shake, the
	/// camera-shake time and the spread of damage numbers.
	/// </summary>
	private const float FLOAT_RANGE = 0.2f;

	//*********************************************************************************
	//! @name 内部クラス
	//*********************************************************************************

	//! ダメージ
	public class Damage  {
		/// <summary>
		/// SetupDamageEffect picks the hit prefab from this. S, M and L only change the size suffix
		/// and camera shake on isSS hits, while Poison, Claw, AttrNone and Meteor each load a fixed
		/// prefab whatever the attribute.
		/// </summary>
		public enum EffectType {
			S,
			M,
			L,
			Poison,
			Claw,
			AttrNone,
			Meteor,
			Max,
		}

		/// <summary>
		/// Null for poison ticks built by PoisonDamage, so code that reads card must check it
		/// first, as the absorption check in SetupDamage does.
		/// </summary>
		public Card card;
		public int		val;
		/// <summary>
		/// Attribute index 0 to 2, used as a row in ss_mage, kNomalAttackSEArray and Consts.AISHOU;
		/// -1 means no attribute and skips the affinity lookups and colours.
		/// </summary>
		public int		attr;
		public bool      isSpecialSkill;
		/// <summary>
		/// Stays -1 unless AddSSDamage gets a skill type other than None; SetupDamage compares it
		/// with SkillData.Type.Attack to place the number on the left.
		/// </summary>
		public int      specialSkillType = -1;
		/// <summary>
		/// Entries from AddDamage keep M unless a caller changes the returned Damage before Update
		/// takes it from the queue.
		/// </summary>
		public EffectType effectType   = EffectType.M;
	}

	/// <summary>
	/// Bit flags held in param.status; Slowly is set by SetSlowly and cleared by OnAttackFinished
	/// and SkillFinish.
	/// </summary>
	public enum Status {
		None    = 0,
		Slowly  = 1 << 0,
	}

	/// <summary>
	/// One pending strike back at a card. AddDamage and CheckSkillCounter add these to
	/// counterTarges, and DoCounter launches them after the mirror effect.
	/// </summary>
	private class CounterAttackParams {
		public Card target;
		public int damage;
		public CounterType type;
	}

	private class OnCounterAttackHitParams {
		public CounterAttackParams param;
		public GameObject attackEffect;
	}

	/// <summary>
	/// Carried through iTween's oncompleteparams so that a single callback can destroy the
	/// projectile and then pass the target and the caller's argument to onFinished.
	/// </summary>
	private class OnCompleteSkillAttackEffectParams {
		public Card target;
		public object callbackArg;
		public GameObject attackEffect;
		public Action<Card, object> onFinished;
	}

	private class OnCompleteHPRatioAttackEffectParams {
		public Card target;
		public object callbackArg;
		public GameObject effect;
		public Action<Card, object> onFinished;
	}

	/// <summary>
	/// Shared by SkillBallEffect and CounterBallEffect, which both finish in
	/// OnCompleteSkillBallEffect.
	/// </summary>
	private class OnCompleteSkillBallEffectParams {
		public Card target;
		public object callbackArg;
		public GameObject effect;
		public Action<Card, object> onFinished;
	}

	//! スキル引数
	private class SkillArgs {
		/// <summary>
		/// SetupSkill fills this from the caller's list or from all cards and enemies, depending on
		/// option.
		/// </summary>
		public Character[] characters;
		public SkillTargetOption option;
	}

	//! バフ
	public class Buff {
		public BuffType     type;
		/// <summary>
		/// FirstUpdateByTurn takes one off per turn, and Update destroys the buff and its icon once
		/// this reaches zero or below.
		/// </summary>
		public int          turn;
		/// <summary>
		/// For Guard this is a bit mask tested with 1 &lt;&lt; damage attribute, so 1 guards
		/// attribute 0, 2 guards attribute 1 and 7 guards all three; SetupBuff turns anything above
		/// 7 into 0.
		/// </summary>
		public int          attr;
		public int          value;
		public GameObject   icon;
		/// <summary>
		/// Guard, counter, charge-up and poison maths all branch on this: 1 treats value as a
		/// percentage, 2 as a flat number.
		/// </summary>
		public int			valueType = 1; //値タイプ(1=％, 2=実数値)
	}

	//*********************************************************************************
	//! @name ステート
	//*********************************************************************************

	//! 攻撃タイプ
	private enum AttackType {
		/// <summary>
		/// Magic fires a projectile prefab from the enemy to the target; Tackle moves the enemy
		/// body itself along a path through OnTackleHit.
		/// </summary>
		Magic = 0,
		Tackle,
		Max,
	}

	/// <summary>
	/// SetupBuff keeps at most one buff per type, because it destroys any existing buff of the same
	/// type first.
	/// </summary>
	public enum BuffType {
		Guard       = 0,
		AttackCounter,
		SkillCounter,
		ChargeUp,
		Poison,
	}

	//! カウンター攻撃種別
	private enum CounterType {
		/// <summary>
		/// Attack and Skill counters deal damage back to the card, while Poison puts a poison buff
		/// on it through _CounterPoisonEffect.
		/// </summary>
		Attack      = 0,
		Skill,
		Poison,
	}

	//! 状態
	public enum State {
		/// <summary>
		/// Entry is set by SetupEntry; Update does nothing in it and the boss-appear callbacks move
		/// the enemy to Idle.
		/// </summary>
		Entry       = 0,
		Idle,
		Attack,
		AttackAll,
		/// <summary>
		/// Damaged holds until UpdateDamage sees the queue empty and _counter spent; Dead waits 0.5
		/// s, then Disable waits 1 s before the children are hidden.
		/// </summary>
		Damaged,
		Dead,
		Disable,
		Skill,
		Guard,
		Max,
	}

	//*********************************************************************************
	//! @name メンバ
	//*********************************************************************************

	public GameObject	EnemyCard;
	/// <summary>
	/// Init sets the bar's scale to zero so it stays hidden until SetupEntry or the boss-appear
	/// callbacks grow it to 0.0135.
	/// </summary>
	public GameObject	HpBG;
	public GameObject	HpGauge;
	/// <summary>
	/// Only used in defender mode, where UpdateHpGauge shows the next lower gauge colour underneath
	/// the current one.
	/// </summary>
	public GameObject   SubHpGauge;			//! 複数HPゲージ時に表示する下層のゲージ

	//! 魔法陣
	private GameObject mahoujinEffect = null;
	
	/// <summary>
	/// At most one hit effect is kept here; SetupDamageEffect destroys the previous one before it
	/// loads the next.
	/// </summary>
	private GameObject cardAttackEffect		= null;
	private GameObject damageFont			= null;

	private GameObject angryEffect			= null;
	public exSpriteFont fontTurn;

	/// <summary>
	/// The head entry is the running action: Update drives it in the Attack state and starts the
	/// next one when it ends.
	/// </summary>
	private List<EnemyAction> _actionList = new List<EnemyAction>();

	public EnemyAI ai			= null;
	public EnemyData param      = null;

	/// <summary>
	/// Shared timer counted down in Damaged, Dead and Disable; OnDie sets 0.5 and the Dead branch
	/// sets 1.0 before switching to Disable.
	/// </summary>
	private float _counter      = 0f;

	public string textureName;

	/// <summary>
	/// Public so outside code can read or force it; Update's switch on this value decides what runs
	/// each frame.
	/// </summary>
	public State state			= State.Idle;
	
	// Floating
    private float floatTime;

	// 特殊か
	private bool isSS = false;

	// エントリーパーティクル
	private GameObject	entryParticle	= null;

	// 契約モード時点の与えるダメージ
	public int contractDamage = 0;

	// 攻撃方法
	private AttackType _attackType = AttackType.Magic;

	//! バフています
	public List<Buff>   buffs	   = new List<Buff>();

	/// <summary>
	/// RecoverHP only creates the cure effect while this is null, so a second heal while it exists
	/// spawns no new one.
	/// </summary>
	private GameObject recover = null;

	/// <summary>
	/// In defender mode PercentageAttack skills compute from at most this much current HP, so 10%
	/// of any larger HP is 10000.
	/// </summary>
	private readonly int DEFENDER_PERCENT_SKILL_MAX_HP = 100000;	//! [硬・豊]割合技の体力値の最大値 適用時はこの値で算出する

	/// <summary>
	/// UpdateHpGauge uses the multi-gauge display only in defender mode and only when max HP is at
	/// least this value.
	/// </summary>
	private readonly int DEFENDER_MULTI_HP_THRESHOLD = 1000000;		//! [硬・豊]複数HPゲージ開始の体力値の閾値(この値以上で多重化開始)
	private readonly int DEFENDER_MULTI_HP_GAUGE = 4;				//! [硬・豊]複数HPゲージ本数

	//! ステート
	private List<Damage>			_damageList		= new List<Damage>();
	/// <summary>
	/// Goes up as each counter projectile is launched and down as it lands or its poison is
	/// applied, so IsCountering stays true while any are in flight.
	/// </summary>
	public	int			counterCount	= 0;				//! 現在のカウンターダメージカウント
	/// <summary>
	/// Cards that already triggered an attack counter this turn; it blocks a second counter from
	/// the same card and is cleared in FirstUpdateByTurn.
	/// </summary>
	private List<Card>	counteredCard	= new List<Card>();
	/// <summary>
	/// Pending counters; they leave the list only when their projectile resolves or CleanCounter
	/// runs.
	/// </summary>
	private List<CounterAttackParams> counterTarges = new List<CounterAttackParams>();

	// カウンター中のミラー待機状態か
	private bool waitingCounterMirror = false;

	/// <summary>
	/// Recorded in Init; attacks and tackles move the enemy back to this point when they finish.
	/// </summary>
	private Vector3 defaultPos = Vector3.zero;
	public bool isSameAttackOk = true;
	private int _leastDamageAttr = -1;

	private List<GameObject> recoverFonts = new List<GameObject>();

	/// <summary>
	/// When above zero it replaces param.attack in CalculateFinalDamage; SetupAttack sets it only
	/// for AI overrides and otherwise resets it to 0.
	/// </summary>
	private int aiAttackValue;
	
	//ターゲットカード
	private float[] targetCardX = new float[]{-0.8f,-0.4f,0.0f,0.4f,0.8f};		//X座標
	/// <summary>
	/// Up to five attached target cards, placed at the matching targetCardX positions above the
	/// enemy.
	/// </summary>
	private GameObject[] targetCard = new GameObject[5];			//カード実体
	/// <summary>
	/// -1 marks an empty slot; DeleteTarget looks cards up by the index stored here.
	/// </summary>
	private int[] targetCardIndex = new int[]{-1,-1,-1,-1,-1};			//カードのインデックス

	// バフアイコン表示関連
	private int iconIndex = - 1;
	/// <summary>
	/// Seconds the current buff icon has been shown; Update cycles to the next icon after 1.5 s and
	/// resets the timer whenever the buff list changes.
	/// </summary>
	private float iconTimer = 0f;

	//! [コンボ追加仕様] ダメージ数値の左右発生チェック変数
	bool isDamageFontRight = false;
	
	// 攻撃対象エフェクト
	private GameObject targetEffect = null;

	// 内部属性の 攻撃エフェクトサウンド
	private static SoundManager.SE[ , ] kNomalAttackSEArray = new SoundManager.SE[ , ] {
		{ SoundManager.SE.Atk_F_Small, SoundManager.SE.Atk_F, SoundManager.SE.Atk_F_Big },
		{ SoundManager.SE.Atk_W_Small, SoundManager.SE.Atk_W, SoundManager.SE.Atk_W_Big },
		{ SoundManager.SE.Atk_T_Small, SoundManager.SE.Atk_T, SoundManager.SE.Atk_T_Big }
	};

	/// <summary>
	/// Example: value 49 returns S, 50 returns M, and 100 returns L.
	/// </summary>
	public static Enemy.Damage.EffectType GetDamageEffectID( int value ) {
		if( value < kSpecialSkillEffect_S_to_M_BorderValue )	{ return Enemy.Damage.EffectType.S; }
		if( value < kSpecialSkillEffect_M_to_L_BorderValue )	{ return Enemy.Damage.EffectType.M; }
																return Enemy.Damage.EffectType.L;
	}

	public State GetState() {
		return state;
	}

	public void SetState( State _state ) {
		state = _state;
	}

	/// <summary>
	/// Returns false when param is not set yet, so it can be called before SetEnemyData.
	/// </summary>
	public bool IsAbnormalStatus(Status check) {
		if (param == null) {
			return false;
		}

		return (param.status & check) != 0;
	}

	/// <summary>
	/// Needs param set. The extra turns are added to the current countdown, and the flag changes
	/// the turn number colours in RefreshAttackTurnSpr until an attack or skill clears it.
	/// </summary>
	public void SetSlowly(int additional_turn) {
		param.currentTurn += additional_turn;
		param.status |= Status.Slowly;
	}

	private void Awake() {
	}

	/// <summary>
	/// Must run before SetupEntry: it resets the timer and state, hides the HP bar and records
	/// defaultPos, which later attacks return to.
	/// </summary>
	public void Init() {
		_counter = 0;
		state = State.Idle;
        // A random phase in [0, FLOAT_TIME) offsets the sine in Update so enemies bob out of step.
        floatTime = UnityEngine.Random.Range(0f, FLOAT_TIME);
		
		((exPlane)HpBG.GetComponent<exSprite>()).renderCamera = EL_Singleton<GameManager>.GetInstance().BattleCamera;
		
		//位置調整
		HpBG.transform.localPosition = new Vector3(-0.06f,-1.4f,-0.12f);
		// A zero scale hides the bar; SetupEntry or OnBossApperFinished2 later set it to 0.0135.
		HpBG.transform.localScale = new Vector3(0,0,1);
		HpBG.transform.rotation = transform.rotation;

		// In defender mode the whole enemy is drawn 1.6 times larger.
		if (EL_Singleton<GameManager>.GetInstance().IsDefender()) {
			gameObject.transform.localScale = new Vector3(1.6f, 1.6f, 1f);
		}

		EnemyManager instance = EL_Singleton<EnemyManager>.GetInstance();
		HpGauge.gameObject.renderer.material.shader = instance.m_ShaderBg;
		fontTurn.gameObject.renderer.material.shader = instance.m_ShaderTurn;

		// 初期位置記録
		this.defaultPos = this.transform.position;

		// [硬・豊]複数HPゲージが不要ならば下層ゲージは非表示
		if( !EL_Singleton<GameManager>.GetInstance().IsDefender() ) {
			// Outside defender mode the lower gauge is never needed, so it is switched off once
			// here.
			SubHpGauge.SetActive(false);
		} else {
			SubHpGauge.gameObject.renderer.material.shader = instance.m_ShaderBg;
		}
	}

	public void SetupEntry( float delay ) {
		// Entry keeps Update from acting while the appear motion plays.
		state = State.Entry;

		// The boss appears by dropping below its spot and tweening back up; other enemies only
		// grow their HP bar.
		if (EL_Singleton<QuestManager>.GetInstance().state == QuestManager.STATE_BOSS) {

			// [硬・豊]ディフェンダーならば出現モーションを調整
			float add_pos_y = 0f;
			if( EL_Singleton<GameManager>.GetInstance().IsDefender() ) {
				// The net move is zero: defender drops 9 and rises 4+3 here plus 2 in
				// OnBossApperFinished, and a normal boss drops 6 and rises 4 plus 2.
				this.gameObject.transform.localPosition += new Vector3( 0, -9, 0 );
				add_pos_y = 3f;
			} else {
				this.gameObject.transform.localPosition += new Vector3( 0, -6, 0 );
			}

			// ValueTo passes the interpolated position to OnBossApperUpdate each frame, and the
			// chain continues in OnBossApperFinished after 4 s plus the delay.
			iTween.ValueTo( gameObject, iTween.Hash( "from", this.gameObject.transform.localPosition, "to", this.gameObject.transform.localPosition + Vector3.up * (4 + add_pos_y), "time", 4.0f, "delay", delay, "easetype", iTween.EaseType.easeOutQuad, "onupdate", "OnBossApperUpdate", "oncomplete", "OnBossApperFinished" ) );

			// Only one entry particle is created; StopEntryParticle destroys it.
			if (entryParticle == null) {
				entryParticle = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/Effect/btl_boss"));
				entryParticle.transform.position = new Vector3(
					this.transform.position.x, -1.3f, this.transform.position.z);
			}

			//HPバーをすぐ出す
			HpBG.transform.localScale = new Vector3(0.0135f,0.0135f,1);

		} else if (state != State.Attack && state != State.AttackAll) {
			// A normal enemy goes straight to Idle and its HP bar scales in over 1 s after a 1 s
			// delay.
			state = State.Idle;
			
			//HPバーをゆっくり出す
			iTween.ScaleTo(HpBG,iTween.Hash("scale",new Vector3(0.0135f,0.0135f,1),"islocal",true,"delay",1f,"time",1f,"easetype",iTween.EaseType.easeInOutQuad));
        } else {
            //HPバーをすぐ出す
            HpBG.transform.localScale = new Vector3(0.0135f, 0.0135f, 1);
		}
	}

	/// <summary>
	/// Completing the HpBG tween snaps the bar to its final scale before the particle is removed.
	/// </summary>
	public void StopEntryParticle() {
		iTween.Complete(HpBG);
		if (entryParticle != null) {
			GameObject.Destroy(entryParticle);
			entryParticle = null;
		}
	}

	private void OnBossApperUpdate(Vector3 value_) {
		this.gameObject.transform.localPosition = value_;
	}
	
	/// <summary>
	/// Second stage: rise two more units and spin a full 360 degrees on y in 0.5 s, then
	/// OnBossApperFinished2.
	/// </summary>
	private void OnBossApperFinished() {
		iTween.ValueTo( gameObject, iTween.Hash( "from", this.gameObject.transform.localPosition, "to", this.gameObject.transform.localPosition + Vector3.up * 2, "time", 0.500f, "easetype", iTween.EaseType.easeOutQuint, "onupdate", "OnBossApperUpdate", "oncomplete", "OnBossApperFinished2" ) );
		iTween.RotateAdd (gameObject, iTween.Hash(
			"y", 360.0f,
			"time", 0.500f,
			"easetype", iTween.EaseType.easeOutQuint
			));
	}

	/// <summary>
	/// Returns to Idle unless an attack was started during the appear motion, then shows the HP bar
	/// at full size.
	/// </summary>
	private void OnBossApperFinished2() {
		if( state != State.Attack && state != State.AttackAll ) {
			state = State.Idle;
		}
		HpBG.transform.localScale = new Vector3( 0.0135f, 0.0135f, 1 );
	}
	
	/// <summary>
	/// param is assigned first because RefreshAttackTurnSpr, UpdateHpGauge and SetupAI all read it.
	/// </summary>
	public void SetEnemyData( EnemyData _data ) {
		param = _data;
		EnemyCard.renderer.materials[0].mainTexture = (Texture)param.middleTexture;
		RefreshAttackTurnSpr();
		UpdateHpGauge();

		this.SetupAI();
	}

	/// <summary>
	/// When the data has no AI, ai stays null and SetupAction falls back to a plain
	/// EnemyAction_Attack.
	/// </summary>
	public void SetupAI() {
		if (param.ai != null) {
			ai = new EnemyAI(this);
			ai.Setup(param.ai);
		}
	}

	private void Update () {
		// Each frame it takes one queued hit, adds a small sine bob (FLOAT_RANGE*0.01 times the
		// sine of Time.time plus floatTime, at frequency 3), updates the buff icons, then runs the
		// branch for the current state.
		int i;
		//溜まっているダメージがあれば先頭から処理
		if (_damageList.Count != 0) {
			// Only one queued hit is handled per frame, so several hits added in one frame play
			// out over the next frames, each restarting the shake.
			Damage data = _damageList[0];
			SetupDamage(data);		//ダメージ値をセットアップ
			_damageList.Remove(data);	//リストから削除
		}

        //ふわふわふわふわ
        transform.localPosition += Vector3.up * (FLOAT_RANGE*0.01f) * Mathf.Sin((Time.time + floatTime) * 3f);

		//バフのアイコンの表示を変えたい
		if (buffs.Count > 0) {
			bool button = false;

			//倒したバフがあったら消す
			for (i = 0; i < buffs.Count; ) {
				// The index only moves forward when nothing is removed, so the list can shrink
				// while it is walked.
				Buff b = buffs[i];

				if (b.turn <= 0) {
					Destroy (b.icon);
					b.icon = null;

					buffs.Remove(b);
					button = true;

					iconIndex = -1;
					iconTimer = 0f;

					continue;
				}
				i++;
			}

			//バフ一つだけのやつは最初の0.5秒をちょっと出さないようにするため
			if (buffs.Count == 1) {
				// With a single buff the icon blinks: once it has been hidden for more than 0.5 s,
				// button forces it back on.
				bool active = buffs[0].icon.activeSelf;
				if (active == false && iconTimer > 0.5f) {
					button = true;
				}
			}
			
			//よく見るとバフアイコンの表示ルーチンは一つなので
			//前の処理で未消化のところがあったらそれを次出すというやつです
			//なかったら全くこの処理は通らない
			if (buffs.Count > 0) {
				// The icon advances every 1.5 s, or at once when a buff was removed or a lone
				// hidden icon is due.
				if (button || iconTimer > 1.5f) {
					iconIndex++;
					// Wraps around the list, e.g. with three buffs iconIndex goes -1, 0, 1, 2, 0.
					iconIndex %= buffs.Count;
					iconTimer = 0;
					
					//見せるアイコン以外を非表示に設定している
					if (buffs.Count == 1) {
						// A lone buff toggles its own icon instead of selecting by index.
						bool active = buffs[0].icon.activeSelf;
						buffs[0].icon.SetActive(!active);
					} else {
						for (i = 0; i < buffs.Count; i++) {
							if (buffs[i].icon != null) {
								if (i == iconIndex) {
									buffs[i].icon.SetActive(true);
								} else {
									buffs[i].icon.SetActive(false);
								}
							}
						}
					}
				}
			}


			//フェードイン処理
			foreach (Buff b in buffs) {
				if (b.icon.activeSelf == true) {
					// Alpha is sin(t/1.5*pi)*1.5 capped at 1: 0 at t=0, 0.75 at t=0.25, full from
					// about 0.35 s, and back to 0 at t=1.5, where the next icon takes over.
					float a = Mathf.Min(Mathf.Sin((iconTimer / 1.5f) * Mathf.PI) * 1.5f, 1.0f);
					b.icon.renderer.material.color = new Color(1f, 1f, 1f, a);
				}
			}
			
			//タイマー進行
			iconTimer += Time.deltaTime;
		}

		switch( state ) {
		case State.Entry:
			//処理なし、モーション制御しています
			break;
		case State.Idle:
			// [硬・豊]ディフェンダーならば時々死亡発生するの対応入れる
			if (param.currentHp <= 0) {
				// Catches HP that reached zero outside the damage path, e.g. in defender mode, and
				// clamps it before OnDie.
				param.currentHp = 0;
				OnDie();
			}
			break;

		case State.Attack:
			//アクション動いていない
			if (_actionList.Count == 0) {
				// With no actions queued the attack ends at once.
				state = State.Idle;
			}
			else {
				// Updates only the head action; when it ends it is removed and the next one is
				// started, and the state goes back to Idle once the list is empty.
				_actionList[0].Update();
				
				if (_actionList[0].IsEnd()) {
					_actionList.RemoveAt(0);
					
					if (_actionList.Count == 0) {
						state = State.Idle;
					}
					else {
						_actionList[0].Start();
					}
				}
			}
			break;

		case State.AttackAll:
			// Each projectile from SetAttackEffect is a child named AttackEffect and is destroyed
			// on impact, so no such child left means every hit landed; the enemy then tweens home
			// and OnAttackFinished sets Idle.
			if (_attackType == AttackType.Magic) {
				if (this.transform.FindChild("AttackEffect") == null) {
					iTween.Complete(gameObject);
					iTween.MoveTo(gameObject,
						iTween.Hash("position", defaultPos, "time", 0.5f, "oncomplete", "OnAttackFinished"));
					iTween.RotateTo(gameObject,
						iTween.Hash("x", 0f, "time", 0.5f));
				}
			}
			break;

		case State.Damaged:
			UpdateDamage();
			break;

		case State.Dead:
			// OnDie set 0.5 s; when it runs out, the enemy stops counters, plays the kill sound,
			// clears buffs and shows the death effect.
			_counter -= Time.deltaTime;
			if (_counter <= 0) {

				//この敵がカウンターしているのか、カウンターしようとしているのなら
				if (this.HasCounter() == true || this.IsCountering() == true) {
					//カウンター中断させる
					this.CleanCounter();
				}

				//削除したからSE
				EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Kill, -1);

				//バフアイコンも消す
				DestroyBuffs();

				// Only shows the death effect while the card body is active, so a hidden body does
				// not get a second one.
				if( EnemyCard.activeInHierarchy ) {
					//本体非表示して、こわれエフェクトを出す。
					Utils.DeactivateChildren(EnemyCard, false);
					HpBG.SetActive(false);
					GameObject ef = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/Effect/Death"));
					ef.transform.parent = transform;
					ef.transform.localPosition = Vector3.zero;
				}
				// Disable waits another 1 s before the children are deactivated.
				state = State.Disable;
				_counter = 1.0f;
				//宝の登場回数を1増やす
				EL_Singleton<EnemyManager>.GetInstance().AttachTreasure(this);
			}
			break;

		case State.Disable:
			_counter -= Time.deltaTime;
			// Once the Disable timer passes zero, the children are hidden and the hit effect and
			// rotation are reset.
			if (_counter < 0 && this.gameObject.activeInHierarchy) {
				Utils.DeactivateChildren(this.gameObject, false);

				this.DestroySSEffect_us();
			}
			break;

		case State.Skill:
			//何もしない
			break;
		}
	}

	/// <summary>
	/// Also returns local rotation to identity, undoing rotations left by attack motions.
	/// </summary>
	private void DestroySSEffect_us() {
		if (cardAttackEffect != null) {
			Destroy(cardAttackEffect);
			cardAttackEffect = null;
		}
		transform.localRotation = Quaternion.identity;
	}

	/// <summary>
	/// True while any counter is queued; IsCounterFinish returns the opposite test on the same
	/// list.
	/// </summary>
	public bool HasCounter() {
		return (counterTarges.Count > 0);
	}

	/// <summary>
	/// Also true during the mirror animation, before any projectile has raised counterCount.
	/// </summary>
	public bool IsCountering() {
		return (counterCount > 0 || waitingCounterMirror == true);
	}

	public bool IsCounterFinish() {
		return (counterTarges.Count <= 0);
	}

	/// <summary>
	/// Drops every pending counter and resets both counters; used when the enemy dies mid-counter.
	/// </summary>
	private void CleanCounter() {
		this.counterCount = 0;
		this.counterTarges.Clear();
		waitingCounterMirror = false;
	}

	/// <summary>
	/// Only the first queued entry picks the banner text, but after the mirror effect all queued
	/// counters launch together.
	/// </summary>
	public void DoCounter() {
		if (counterTarges.Count > 0) {
			CounterAttackParams param = counterTarges[0];

			if (param.type == CounterType.Attack) {
				string name = GameString.GetString("ENEMY_SKILL_AttackCountering");
				StartCoroutine(SkillInvokeEffect(name));
			} else if (param.type == CounterType.Skill || param.type == CounterType.Poison) {
				string name = GameString.GetString("ENEMY_SKILL_SkillCountering");
				StartCoroutine(SkillInvokeEffect(name));
			}

			// Bridges the roughly 1 s mirror animation so IsCountering reports true before
			// counterCount goes up.
			waitingCounterMirror = true;
			// The callback runs after _CounterMirrorEffect's two 0.5 s waits; each entry launches
			// one projectile and raises counterCount.
			CounterMirrorEffect(() => {
				foreach (CounterAttackParams _param in counterTarges) {
					SetCounterAttackEffect(_param);
				}

				waitingCounterMirror = false;
			});
		}
	}

	//===========================================================
	//! ダメージ反映
	//===========================================================
	private void SetupDamage(Damage damage) {
		// Applies one queued hit: effect, shake, number, HP, then Damaged. The number goes on the
		// left only for Attack-type special skills from cards of SS rarity or higher.
		SetupDamageEffect (damage);

		// Completing running tweens on the card first makes the new shake start from its rest
		// position.
		iTween.Complete(EnemyCard.gameObject);

		// ダメージ振動
		iTween.ShakePosition(EnemyCard.gameObject,
			iTween.Hash("x",FLOAT_RANGE, "y",0.05f, "time",0.5f,
				"oncomplete", "OnCompleteDamageShake", "oncompletetarget", gameObject));

		// [コンボ増加] 特殊スキルのダメージ表示は左寄りに変更（流れるエフェクトに重ならないように）
		if (    damage.isSpecialSkill == true
			&&  damage.specialSkillType == (int)( SkillData.Type.Attack )
			&&  damage.card.param.rarity >= (int)( Consts.RARITY.SS )
		) {
			// [コンボ追加] ダメージ数値
			SetupDamageFont( damage.val, damage.attr, true );
		} else {
			// [コンボ追加] ダメージ数値
			SetupDamageFont( damage.val, damage.attr, false );
		}
		// Records the attribute of the latest hit.
		_leastDamageAttr = damage.attr;

		// HP before this hit, so absorption heals at most what was actually removed.
		int current = this.param.currentHp;
		UpdateHP(damage.val);

		// An attacker with an Absorption answer skill heals param percent of the damage dealt.
		// Example: damage 500 against 300 HP with param 20 heals min(500,300)*0.2 = 60.
		if (damage.card != null
			&& damage.card.IsValidAnswerSkill == true
			&& damage.card.param.answerSkillData.type == (int)(SkillData.Type.Absorption)) {
			float value = Mathf.Min(damage.val, current);
			value *= damage.card.param.answerSkillData.param / 100f;
			if (value > 0) {
				damage.card.RecoverHp( (int)value, 7, false );
			}
		}
		
		// UpdateDamage decides on the next frames whether the enemy dies or returns to Idle.
		state = State.Damaged;
	}

	/// <summary>
	/// Shake callback: returns the card to its local origin so repeated shakes do not drift.
	/// </summary>
	private void OnCompleteDamageShake() {
		this.EnemyCard.transform.localPosition = Vector3.zero;
	}

	private void SetupDamageEffect(Damage damage) {
		//==========================================
		// 攻撃エフェクト
		//==========================================

		string path = "Prefabs/Battle/Effect/";
		// file starts as the folder prefix, and one branch below appends the prefab name and
		// suffix.
		string file = path;
		
		// Rows are attributes 0 to 2; column 0 is the normal hit prefab and column 1 the isSS
		// prefab.
		string[,] ss_mage = {
			{"AttackFire","superfire"},
			{"AttackWater","superwater"},
			{"AttackThunder","superthunder"},
		};
		// Fixed effect types win over attribute-based ones; only the final else uses the affinity
		// table.
		if (damage.effectType == Damage.EffectType.Poison) {
			file += "eff_poizon_small";
		} else if (damage.effectType == Damage.EffectType.Claw) {
			file += "eff_atk_claw";
		} else if (damage.effectType == Damage.EffectType.AttrNone) {
			file += "eff_atk_noelement";
		} else if (damage.effectType == Damage.EffectType.Meteor) {
			file += "eff_meteor_dummy";
		} else if (isSS == true) {
			
			// For isSS hits with an attribute, S adds _small, M keeps the base prefab with a light
			// camera shake, and L adds _big with a stronger shake on both axes.
			if (damage.attr != -1) {
				file += ss_mage[damage.attr,1];

				switch(damage.effectType) {
				case Damage.EffectType.S:
					file += "_small";
					break;
				case Damage.EffectType.M:
					//ぶるんぶるん
					iTween.ShakePosition(EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject, iTween.Hash("y",0.1f,"islocal",true,"time",FLOAT_RANGE));
					break;
				case Damage.EffectType.L:
					file += "_big";
					//ぶるんぶるんぶるんぶるん
					iTween.ShakePosition(EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject, iTween.Hash("x",0.3f,"y",0.3f,"islocal",true,"time",FLOAT_RANGE));
					break;
				}

			} else {
				// isSS hits with no attribute (-1) use one shared prefab.
				file += "SS_gravide";
			}

		} else {

			// Normal hits need attr 0 to 2 here, since it indexes ss_mage and the sound table.
			file += ss_mage[damage.attr,0];

            int soundLv = 1;

			// A 1.5 affinity (advantage) picks the _big prefab and the strongest sound, 0.5 picks
			// _small and the weakest, and anything else keeps the base prefab and middle sound
			// (soundLv 1).
			if (Consts.AISHOU[damage.attr, param.attr] == 1.5f) {
				file += "_big";
                soundLv = 2;
			} else if (Consts.AISHOU[damage.attr, param.attr] == 0.5f) {
				file += "_small";
                soundLv = 0;
			}
            
            EL_Singleton<SoundManager>.GetInstance().Play( kNomalAttackSEArray[damage.attr,soundLv], -1 );
		}

		// Only one hit effect exists at a time, so a fast second hit replaces the first.
		if (cardAttackEffect != null) {
			Destroy(cardAttackEffect);
			cardAttackEffect = null;
		}
		
		// Placed just in front of the enemy; the branches below move or re-parent it for some
		// types.
		cardAttackEffect = (GameObject)GameObject.Instantiate (Resources.Load(file));
		cardAttackEffect.transform.parent = transform;
		cardAttackEffect.transform.localPosition = new Vector3(0, 0, -0.1f);
		cardAttackEffect.transform.localRotation = Quaternion.Euler(0, 0, 0);

		// isSS effects are repositioned: without an attribute only the rotation changes, with one
		// the effect drops to y -2.5.
		if (isSS == true) {
			// [硬・豊]SSエフェクト座標を下オリ
			if (damage.attr == -1) {
				cardAttackEffect.transform.localRotation = Quaternion.Euler(0,358,0 );
			}
			else {
				cardAttackEffect.transform.localPosition = new Vector3( 0f, -2.5f, -0.1f );
				
				//なんかアトラスのせいで数値が座標1.0点を指しているが値が歪んでいるように見える問題の回避
				if (damage.effectType == Damage.EffectType.M && damage.attr == 2) {
					cardAttackEffect.transform.localRotation = Quaternion.Euler(0,.05f,0 );
				}
			}
		}
		
		// Poison sits further toward the camera; Claw and AttrNone are re-parented to the card
		// body.
		if (damage.effectType == Damage.EffectType.Poison) {
			cardAttackEffect.transform.localPosition = new Vector3(0, 0, -1.0f);
		} else if (damage.effectType == Damage.EffectType.Claw) {
			cardAttackEffect.transform.parent = EnemyCard.transform;
			// The claw slash tilts +30 or -30 degrees depending on which side of x = 0 the main
			// camera is.
			if (Camera.main.transform.position.x >= 0) {
				cardAttackEffect.transform.localRotation = Quaternion.Euler(0, 0, 30f);
			} else {
				cardAttackEffect.transform.localRotation = Quaternion.Euler(0, 0, -30f);
			}
			cardAttackEffect.transform.localScale = new Vector3(0.03f, 0.03f, 1f);
			cardAttackEffect.transform.localPosition = new Vector3(0, 0, -0.1f);
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.HPReduceAttackDamage, -1);
		} else if (damage.effectType == Damage.EffectType.AttrNone) {
			cardAttackEffect.transform.parent = EnemyCard.transform;
			ParticleSystem particle = cardAttackEffect.particleSystem;

			if (particle != null) {
				if (Camera.main.transform.position.x >= 0) {
					// startRotation is in radians: 30 degrees is about 0.524, and the sign and x
					// offset mirror with the camera side.
					particle.startRotation = -30.0f * (Mathf.PI / 180.0f);
					cardAttackEffect.transform.localPosition = new Vector3(-0.5f, 1f, -0.1f);
				} else {
					particle.startRotation = 30.0f * (Mathf.PI / 180.0f);
					cardAttackEffect.transform.localPosition = new Vector3(0.5f, 1f, -0.1f);
				}
			}
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.SpecialSkill_AttrNone, -1);
		}
	}

    //===========================================================
    //! [コンボ追加] 数値表示共通処理
    //===========================================================
    private void SetupDamageFont(int num, int attr, bool toLeftPosition)
    {
		// Colours are indexed by attribute 0 to 2; attribute -1 falls through to white at the end.
		Color[] col = new Color[] { Color.red, Color.blue, Color.yellow };

		float scale;
		// Advantage hits show at 1.5 scale and disadvantage hits at 0.75; attributeless hits stay
		// at 1.
		if (attr != -1) {
			if (Consts.AISHOU[attr, param.attr] == 1.5f) {
				scale = 1.5f;
			} else if (Consts.AISHOU[attr, param.attr] == 0.5f) {
				scale = 0.75f;
			} else {
				scale = 1f;
			}
		} else {
			scale = 1f;
		}
		
		// フェードアウト再生
		GameObject obj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/Effect/DamageFont") );
		DamageFont df = obj.GetComponent<DamageFont>();
		
		// Parented to the card body so the offsets below are local to the card.
		obj.transform.parent = EnemyCard.transform;


        // [コンボ追加] ダメージフォントの発生を左右交互に調整した
        if( toLeftPosition == true ) {
            // Left placement keeps the number clear of the long SS attack effect; y is random
            // within ±FLOAT_RANGE.
            obj.transform.localPosition = new Vector3( 
				-0.8f, 
				UnityEngine.Random.Range( -1f*FLOAT_RANGE, FLOAT_RANGE ), 
				-0.2f);
        } else {
            // Normal numbers alternate sides, e.g. the first at x +0.2 and the next at x -0.2.
            obj.transform.localPosition = new Vector3(
				( isDamageFontRight ) ? -1f*FLOAT_RANGE : FLOAT_RANGE, 
				UnityEngine.Random.Range( -1f*FLOAT_RANGE, FLOAT_RANGE ), 
				-0.2f );
        }
        // The side flips after every number, including left-placed ones.
        isDamageFontRight = !isDamageFontRight;

        // 色などを変える
        df.scale = new Vector3( scale, scale, scale );
        // The number starts at zero scale; the target scale goes to DamageFont through df.scale.
        obj.transform.localScale = Vector3.zero;
        obj.transform.rotation = Quaternion.identity;
        exSpriteFont font = obj.GetComponent<exSpriteFont>();

        // Projects the battle-camera position to the screen and back through the UI camera, so the
        // number sits in UI space over the enemy.
        Vector3 pos = EL_Singleton<GameManager>.GetInstance().BattleCamera.WorldToScreenPoint(obj.transform.position);
        obj.transform.position = EL_Singleton<GameManager>.GetInstance().UICamera.ScreenToWorldPoint( pos );

		// Defender mode pushes the number 40 units along z.
		if (EL_Singleton<GameManager>.GetInstance().IsDefender()) {
			obj.transform.position = obj.transform.position + new Vector3( 0f, 0f, 40f );
		}
		
		// 属性の文字色
        if (attr != -1) {
            df.SetupColor(col[attr]);
        } else {
            df.SetupColor(Color.white);
        }
        // Called after the colour is set, which fixes both the digits and their tint.
        df.SetNumber(num);
    }
	
	//===========================================================
	//! HPバー関連/各方面への通達
	//===========================================================
	private void UpdateHP(int damage) {

		// [硬・豊]ディフェンダーの場合は与ダメージをカウント
		if( EL_Singleton<GameManager>.GetInstance().IsDefender() ) {
			// Defender totals count only damage the enemy could still take: 500 damage against 300
			// HP adds 300, and negative values add 0.
			EL_Singleton<GameManager>.GetInstance().defenderTotalDamageNum += Mathf.Clamp( damage, 0, this.param.currentHp );
		}

		// Damage is subtracted before clamping, so overkill leaves a negative value until the
		// check below sets it to 0.
		this.param.currentHp -= damage;
		// The reserved death-preview damage shrinks as real damage lands and never goes below 0.
		this.contractDamage -= damage;
		if( this.contractDamage < 0 ) this.contractDamage = 0;

		if (this.param.currentHp <= 0) {
			this.param.currentHp = 0;
			// On this floor the boss is held at 1 HP, which other methods use to trigger its
			// all-out attack.
			if (EL_Singleton<QuestManager>.GetInstance().state == QuestManager.STATE_TOWER_MINUS_1F) {
				//マイナス１階のラスボスは死亡しません
				this.param.currentHp = 1;
			}
		}
		
		UpdateHpGauge();
	}

	// 攻撃で消滅したときに発生する効果
	private void CreateResidualEffect(int attr) {
		// -1 and -99999 mean no attribute effect; other values must be 0 to 2 to index attrName.
		if (attr == -99999 || attr == -1) {
			return;
		}

		string[] attrName = new string[]{"Fire", "Water", "Thunder"};

		// Spawned in world space at the enemy's position, not parented to it.
		GameObject ac = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/Effect/SkillOk" + attrName[attr]));
		ac.transform.localPosition = this.transform.position;
		ac.transform.localScale = new Vector3(0.05f, 0.05f, 0.05f);
		// Switched to an additive font shader and turned black, then faded out and grown over 0.3
		// s.
		ac.GetComponent<MeshRenderer>().materials[0].shader = Shader.Find("ex2D/Alpha Blended Font Add");
		ac.GetComponent<MeshRenderer>().materials[0].color = Color.black;
		iTween.ColorTo (ac, iTween.Hash(
			"color", new Color(0,0,0,0),
			"time", 0.300f));
		iTween.ScaleTo (ac, iTween.Hash(
			"scale", new Vector3(0.08f,0.08f,0.08f),
			"time", 0.300f));
	}

	//===========================================================
	//! ダメージ状態Update
	//===========================================================
	private void UpdateDamage() {
		// Leaves Damaged only when the timer is spent and no hits are waiting, so rapid hits keep
		// the enemy in Damaged.
		_counter -= Time.deltaTime;
		
		// HP at zero or below here calls OnDie; otherwise the enemy becomes Idle again.
		if (_counter <= 0 && _damageList.Count == 0) {
			if (param.currentHp <= 0) {
				OnDie();
			} else {
				state = State.Idle;
			}
		}
	}

	//===========================================================
	//! 死亡
	//===========================================================
	public void OnDie() {
		// Dead starts a 0.5 s delay in Update before the death effect; treasure contract is
		// recorded at once.
		state = State.Dead;
		EL_Singleton<EnemyManager>.GetInstance().SetTreasureContract(this);
		_counter = 0.5f;
	}

	//===========================================================
	//! 攻撃防御バフを考慮したダメージ数を算出する
	//===========================================================
	public int FixDamageWithBuff( int damageBase, int damageAttr ) {
		// Same guard maths as AddDamage but without the floor at zero or queuing. Example: 1000
		// against a 30% guard gives 1000-300 = 700; a flat guard of 30 gives 970.
		int value = damageBase;
		
		Buff guardBuff = GetBuff(Enemy.BuffType.Guard);
		// C# masks shift counts to five bits, so attribute -1 gives 1<<31, which shares no bit
		// with a guard mask up to 7 as SetupBuff keeps it; attributeless damage is not guarded.
		if( (guardBuff != null) && ( ( 1 << damageAttr ) & guardBuff.attr ) != 0 ) {
			if( guardBuff.valueType == 2 ) {
				value -= guardBuff.value; //数値
			} else {
				value -= (int)( (float)value * (float)guardBuff.value / 100f); //率
			}
		}
		
		return value;
	}

	//===========================================================
	//! 敵へダメージを追加する
	//===========================================================
	public Damage AddDamage(Card card, int damageVal, int damageAttr, Card.AttackType attackType, bool isSkill, bool fixedDamage) {
		// 作成
		Damage	data		= new Damage();
		// The hit is only queued; Update applies it later, so callers can still change the
		// returned Damage, as AddSSDamage does with attr and effectType.
		data.card = card;
		data.attr = damageAttr;
		data.val = damageVal;

		// ガードチェック
		Buff guardBuff = GetBuff(BuffType.Guard);
		// A percentage guard truncates its reduction: 99 damage with a 50% guard removes 49,
		// leaving 50.
		if (guardBuff != null && (((1 << data.attr) & guardBuff.attr) != 0)) {
			if (guardBuff.valueType == 2) {
				data.val -= guardBuff.value; //数値
			} else {
				data.val -= (int)((float)data.val * (float)guardBuff.value / 100f); //率
			}
		}

		// 攻撃によるダメージ計算時には 0 以下を丸める必要がある
		data.val = Mathf.Max( 0, data.val );

		// ダメージ登録
		_damageList.Add (data);
		
		// A normal attack is countered once per card per turn, and only while the enemy's HP
		// exceeds the raw hit; the check uses HP before queued hits apply and damage before the
		// guard.
		Buff counterBuff = GetBuff(Enemy.BuffType.AttackCounter);
		if (// 通常攻撃は反射可能
			isSkill == false
			// 反射バフが発動しているか
			&& counterBuff != null 
			// HP を削り切っていない
			&& this.param.currentHp > damageVal 
			// カウンター許可済みフラグ
			&& counteredCard.Contains(card) == false
		) {
			// Example: a 200 hit with a 50% counter returns 300; with valueType 2 and value 500 it
			// returns 500 regardless of the hit.
			int totalDamage = damageVal;
			if (counterBuff.valueType == 1) {
				totalDamage += (int)((float)totalDamage * (counterBuff.value / 100f));
			} else if (counterBuff.valueType == 2) {
				totalDamage = counterBuff.value;
			}
			CounterAttackParams param = new CounterAttackParams();
			param.target = card;
			param.damage = totalDamage;
			param.type = CounterType.Attack;
			this.counterTarges.Add(param);

			//このカードからはもうカウンター受けないから
			counteredCard.Add(card);
		}

		// Skill counters have no once-per-card limit, so every qualifying skill hit queues its own
		// counter.
		Buff Skillbuff = GetBuff(BuffType.SkillCounter);
		if (// スキルは反射可能
			isSkill == true
			// スキル反射バフが発動しているか
			&& Skillbuff != null 
			// HP を削り切っていない
			&& this.param.currentHp > damageVal 
		) {
			// Same scaling as the attack counter: valueType 1 adds a percentage of the hit,
			// valueType 2 replaces it with the flat value.
			int totalDamage = damageVal;
			if (Skillbuff.valueType == 1) {
				totalDamage += (int)((float)totalDamage * (Skillbuff.value / 100f));
			} else if (Skillbuff.valueType == 2) {
				totalDamage = Skillbuff.value;
			}

			//敵側で何番目の敵かをチェックする
			for (int i = 0; i < EL_Singleton<EnemyManager>.GetInstance().enemys.Length; i++) {
				if (EL_Singleton<EnemyManager>.GetInstance().enemys[i] == this) {
					//ループを抜ける
					break;
				}
			}

			CounterAttackParams param = new CounterAttackParams();
			param.target = card;
			param.damage = totalDamage;
			param.type = CounterType.Skill;

			this.counterTarges.Add(param);
		}

		// Cleared here and set again by AddSSDamage after its AddDamage call; SetupDamageEffect
		// reads isSS when the entry is taken from the queue, not when it was added.
		this.isSS = false;
		return data;
	}
	/// <summary>
	/// Only the Slowly and Poison skills provoke a skill counter here. Slowly strikes back from the
	/// enemy's own attack: 400 with a 50% buff gives 600, and with a flat 50 it gives 450.
	/// </summary>
	public void CheckSkillCounter(Card card, SkillData.Type skillType) {
		Buff Skillbuff = GetBuff(BuffType.SkillCounter);
		if (Skillbuff != null) {
			if (skillType == SkillData.Type.Slowly) {
				int totalDamage = this.param.attack;
				if (Skillbuff.valueType == 1) {
					totalDamage += (int)((float)totalDamage * (Skillbuff.value / 100f));
				} else {
					totalDamage += Skillbuff.value;
				}

				//敵側で何番目の敵かをチェックする
				for (int i = 0; i < EL_Singleton<EnemyManager>.GetInstance().enemys.Length; i++) {
					if (EL_Singleton<EnemyManager>.GetInstance().enemys[i] == this) {
						//ループを抜ける
						break;
					}
				}

				CounterAttackParams param = new CounterAttackParams();
				param.target = card;
				param.damage = totalDamage;
				param.type = CounterType.Skill;
				this.counterTarges.Add(param);
			} else if (skillType == SkillData.Type.Poison) {
				// A poison counter carries no damage; _CounterPoisonEffect later applies a poison
				// buff built from the card's own skill data.
				CounterAttackParams param = new CounterAttackParams();
				param.target = card;
				param.damage = 0;
				param.type = CounterType.Poison;
				this.counterTarges.Add(param);
			}
		}
	}

	//===========================================================
	//! 敵へS.S.ダメージを追加する
	//===========================================================
	public void AddSSDamage(SkillData.ContructParam skill) {
		// Percentage attacks take a share of current HP and are marked attributeless after
		// queuing, so no affinity scaling or coloured number applies.
		if (skill.type == SkillData.Type.PercentageAttack) {
			float maxHp;

			if( EL_Singleton<GameManager>.GetInstance().IsDefender() ) {
					// Example: 2,000,000 HP with value1 10 uses min(100000, 2,000,000)*0.1 = 10000
					// damage.
					maxHp = Mathf.Min( DEFENDER_PERCENT_SKILL_MAX_HP, this.param.currentHp ) * (skill.value1 / 100f);
			}
			else {
				maxHp = this.param.currentHp * (skill.value1 / 100f); //体力
			}

			// The percentage is truncated to int before queuing: 10% of 1234 HP gives 123.
			Damage data = AddDamage(skill.card, (int)maxHp, skill.attr, Card.AttackType.Single, true, true);
			data.attr = -1;
		} else {
			// A random 0.9 to 1.1 factor spreads the damage by ±10%.
			float rand = UnityEngine.Random.Range(0.9f, 1.1f);
			int calcDamage = Utils.CaluculateSSDamage(skill.damage, skill.percentageUp, skill.valueUp, skill.attr, param.attr, EL_Singleton<QuestManager>.GetInstance().comboNum, rand, skill.type);
			Damage data = AddDamage(skill.card, calcDamage, skill.attr, Card.AttackType.Single, true, false);

			// [硬・豊]スキルの威力値によってエフェクトを切り替え
			data.effectType = GetDamageEffectID( skill.value1 );

			// Set for all non-percentage special damage; specialSkillType is filled in only when
			// the type is not None.
			data.isSpecialSkill = true;

			if (skill.type != SkillData.Type.None) {
				data.isSpecialSkill = true;
				data.specialSkillType = (int)skill.type;
			}

			// Later checks override the size effect picked from value1 for HP-reduce, sacrifice,
			// attributeless attack and meteor skills.
			if (skill.type == SkillData.Type.HPReduceAttack || skill.type == SkillData.Type.Sacrifice) {
				data.effectType = Damage.EffectType.Claw;
			} else if (skill.type == SkillData.Type.PartyHPReduceAttack) {
				data.effectType = Damage.EffectType.Claw;
			} else if (skill.type == SkillData.Type.Attack && skill.attr == -1) {
				data.effectType = Damage.EffectType.AttrNone;
			} else if (skill.type == SkillData.Type.Meteor) {
				data.effectType = Damage.EffectType.Meteor;
			}
		}
		
		// Set after AddDamage, which clears it, so SetupDamageEffect uses the isSS prefabs for
		// this hit.
		isSS = true;
	}

	//===========================================================
	//! 全体攻撃開始
	//===========================================================
	public void SetAttackAll(bool is_resume) {
		//前に出る
		if (is_resume == false) {
			// On a resumed attack the step forward is skipped; otherwise running tweens are
			// finished and the enemy moves to z -1.
			iTween.Complete(gameObject);
			iTween.MoveTo(gameObject, iTween.Hash("z", -1f, "time", 0.5f));
		}

		//状態が死亡していないカードを全部納める
		List<Card> cards = EL_Singleton<DeckManager>.GetInstance().GetAliveCards();

		// One projectile per living card, all launched at once with no delay; Update's AttackAll
		// branch waits until all have landed.
		for (int i = 0; i < cards.Count; i++) {
			SetAttackEffect(cards[i], 0);
		}

		state = State.AttackAll;
	}

	public bool IsValidAttack() {
		// All-target enemies can always attack; single-target enemies need DeckManager to supply a
		// target.
		if (param.target == EnemyData.TARGET_ALL) {
			//全体攻撃の場合は別処理
			return true;
		}
		return (EL_Singleton<DeckManager>.GetInstance().GetTarget() != null);
	}

	//===========================================================
	//! AI用攻撃準備
	//===========================================================
	public void SetupAction(bool is_resume) {
		// The list is rebuilt every time, and DoAction then starts its first entry.
		_actionList.Clear();

		//チャージアップチェック
		Buff chargeBuff = GetBuff(BuffType.ChargeUp);

		// While ChargeUp is active the AI is bypassed and a plain attack is queued, which uses the
		// charged damage and removes the buff in OnAttackFinished.
		if (chargeBuff != null) {
			//チャージアップ中の攻撃はチャージアップ解除
			EnemyAction_Attack atk = new EnemyAction_Attack(this);
			atk.isResume = is_resume;
			_actionList.Add(atk);
		} else if (ai != null) {
			// The AI returns its own list, which replaces the cleared one.
			_actionList = ai.CreateActionList();
		} else {
			//AIがない＝普通に殴る
			EnemyAction_Attack atk = new EnemyAction_Attack(this);
			atk.isResume = is_resume;
			_actionList.Add(atk);
		}
	}

	//===========================================================
	//! 攻撃パラメータセット
	//===========================================================
	public void DoAction() {
		// An empty action list means nothing to do, so the enemy returns to Idle at once.
		if (_actionList.Count > 0) {
			_actionList[0].Start();
		} else {
			state = State.Idle;
		}
	}

	//===========================================================
	//! 攻撃パラメータセット
	//===========================================================
	public void SetupAttack(bool is_resume, Character target, int targetTypeValue = -1, int attackValue = 0) {
		// State is set first so that even an early return leaves the enemy marked as attacking.
		state = State.Attack;

		int target_type = param.target;
		// A positive targetTypeValue comes from the AI and overrides the target type and attack
		// power; otherwise the AI attack override is reset to 0.
		if(targetTypeValue > 0) {
			target_type = targetTypeValue;
			this.aiAttackValue = attackValue;
		} else {
			this.aiAttackValue = 0;
		}

		// The last boss held at 1 HP on this floor always attacks everyone.
		if (EL_Singleton<QuestManager>.GetInstance().state == QuestManager.STATE_TOWER_MINUS_1F && param.currentHp == 1) {
			//「死闘」全体攻撃
			SetAttackAll(false);
		} else {
			//全体
			if (target_type == EnemyData.TARGET_ALL) {
				// An all-target attack is handled by SetAttackAll and ends the setup here.
				SetAttackAll(is_resume);
				return;
			}
			
			// With no target given, DeckManager picks one; without a target nothing is launched.
			if (target == null) {
				//シングルの場合はここでターゲット確定
				target = EL_Singleton<DeckManager>.GetInstance().GetTarget();

				if (target == null) {
					return;
				}
			}


			//今から攻撃するカードに Z 前に動かせます
			if (_attackType == AttackType.Magic) {
				//プレイヤーの前に出てきます

				if (is_resume == false) {
					// A resumed attack skips the step forward so the enemy does not move twice.
					iTween.MoveTo(gameObject,iTween.Hash("z",-1f,"time",0.5f));
				}
				
				SetAttackEffect(target, 0);
			} else {
				// Tackle path: the card's screen position is turned into a battle-world point at z
				// -5.
				Vector3 pos = EL_Singleton<GameManager>.GetInstance().UICamera.WorldToScreenPoint(target.transform.position);
				// Sets the depth from the battle camera to the plane z = -5; with the camera at z
				// -10 this is -5-(-10) = 5.
				pos.z = -5.0f - EL_Singleton<GameManager>.GetInstance().BattleCamera.transform.position.z;
				pos = EL_Singleton<GameManager>.GetInstance().BattleCamera.ScreenToWorldPoint(pos);
				iTween.MoveTo(gameObject, iTween.Hash("position", new Vector3(pos.x, 0, -5), "time", 0.5f,
				                                      "easetype", iTween.EaseType.easeInBack, "oncomplete", "OnTackleHit",
				                                      "oncompleteparams", target, "oncompletetarget", gameObject));
				// Tilting to -90 on x pairs with the 450-degree add in OnTackleHit, which ends at
				// 360, i.e. upright again.
				iTween.RotateTo(gameObject, iTween.Hash("x", -90f, "time", 0.5f, "easetype", iTween.EaseType.easeOutQuad));
			}	
		}
	}

	/// <summary>
	/// param_list[0] is the target card and [1] the projectile, as packed by SetAttackEffect.
	/// </summary>
	private void OnHitAttackEffect(GameObject[] param_list) {
		Card target = param_list[0].GetComponent<Card>();
	

		//「死闘」専用
		if (EL_Singleton<QuestManager>.GetInstance().state == QuestManager.STATE_TOWER_MINUS_1F && param.currentHp == 1) {
			//ダメージ計算
			float rand = UnityEngine.Random.Range(0.9f, 1.1f);
			// Against the held 1 HP last boss every hit uses a fixed base of 99999 instead of the
			// enemy's attack.
			int damage = Utils.CaluculatePlayerDamage(99999, 1, 0, 0, param.attr, target.GetAttr(), rand);
			//ダメージ
			target.AddDamage(param.attr, damage, false, true);
		} else {
			//ダメージ計算
			int damage = CalculateFinalDamage(target);
			//ダメージ
			target.AddDamage(param.attr, damage, false, true);
		}

		// Single attacks return home here; an all-target attack waits in Update until every
		// projectile is gone.
		if (state != State.AttackAll) {
			iTween.Complete(gameObject);
			iTween.MoveTo(
				gameObject, iTween.Hash("position", defaultPos, "time", 0.5f, "oncomplete", "OnAttackFinished"));
			iTween.RotateTo(gameObject, iTween.Hash("x", 0f, "time", 0.5f));
		}
		// Destroying the projectile lets Update's AttackAll check see when all hits have landed.
		Destroy(param_list[1]);
	}

	/// <summary>
	/// Deals the tackle damage on contact, then flies back to defaultPos along a curve.
	/// </summary>
	private void OnTackleHit(Card target) {
		//ダメージ計算
		int damage = CalculateFinalDamage(target);
		//ダメージ
		target.AddDamage(param.attr, damage, false, true);
		
		// The path passes a point 75% of the way back and 2 up, then 25% of the way back and 4 up,
		// before defaultPos, so the enemy arcs upward on the way home.
		Vector3 start = transform.position;
		Vector3 ctrl = defaultPos + (start - defaultPos) * 0.75f + Vector3.up * 2;
		Vector3 end = defaultPos + (start - defaultPos) * 0.25f + Vector3.up * 4;
		Vector3[] path = new Vector3[] { start, ctrl, end, defaultPos };
		iTween.MoveTo(
			gameObject, iTween.Hash("path", path, "movetopath", true, "time", 0.8f,
			                        "easetype", iTween.EaseType.easeOutQuad, "oncomplete", "OnAttackFinished"));
		// Adding 450 degrees to the -90 tilt ends at 360, a full somersault back to upright.
		iTween.RotateAdd(
			gameObject, iTween.Hash("x", 450f, "time", 0.8f, "easetype", iTween.EaseType.easeOutQuad));
	}

	private void CounterMirrorEffect(Action callback) {
		StartCoroutine(_CounterMirrorEffect(callback));
	}

	/// <summary>
	/// Waits 0.5 s, shows the mirror on the card, waits another 0.5 s, then runs the callback that
	/// launches the counters.
	/// </summary>
	private IEnumerator _CounterMirrorEffect(Action callback) {
		yield return new WaitForSeconds(0.5f);
		
		GameObject ef = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/Effect/enemy/eff_enemy_mirror"));
		ef.transform.parent = EnemyCard.transform;
		ef.transform.localPosition = new Vector3(0, 0, -0.1f);
		// The negative y scale flips the mirror prefab vertically.
		ef.transform.localScale = new Vector3(23f * 0.001f, -32f * 0.001f, 1f);
		ef.transform.localRotation = Quaternion.identity;
		
		yield return new WaitForSeconds(0.5f);
		
		callback();
	}

	/// <summary>
	/// counterCount goes up right away; it comes back down when this projectile's damage lands or
	/// its poison is applied.
	/// </summary>
	private void SetCounterAttackEffect(CounterAttackParams counterParam) {
		Card target = counterParam.target;

		CounterBallEffect(target, counterParam, (_target, _counterParam) => {
			CounterAttackParams param = (CounterAttackParams)_counterParam;

			if (param.type == CounterType.Attack || param.type == CounterType.Skill) {
				// Counter damage is attributeless (-1), and the entry leaves counterTarges only
				// after it lands.
				param.target.AddDamage(-1, param.damage, true, true);

				//カウンターのカウンターカウントマイナス
				counterCount --;
				counterTarges.Remove(param);
			} else if (param.type == CounterType.Poison) {
				CounterPoisonEffect(param);
			}
		});
		
		counterCount ++;
	}

	/// <summary>
	/// Poison counters end in the coroutine, which also lowers counterCount and removes the entry.
	/// </summary>
	private void CounterPoisonEffect(CounterAttackParams counterParam) {
		StartCoroutine(_CounterPoisonEffect(counterParam));
	}

	//[カウンター演出] ポイズンをかける
	private IEnumerator _CounterPoisonEffect(CounterAttackParams counterParam) {
		//ポイゾンかけましょうエフェクト
		
		GameObject ef = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/Effect/enemy/eff_enemy_poison"));
		// The poison effect is parented to the target card and takes the enemy's rotation.
		ef.transform.parent = counterParam.target.transform;
		ef.transform.localPosition = new Vector3(0, 0, -0.1f);
		ef.transform.localScale = Vector3.one;
		ef.transform.rotation = transform.rotation;

		// Skips the sound if it is already playing, so several poison counters do not stack it.
		if (EL_Singleton<SoundManager>.GetInstance().IsPlayingSE(SoundManager.SE.Poison) == false) {
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Poison, -1);
		}

		// The buff is applied 1 s after the effect appears.
		yield return new WaitForSeconds(1.0f);
		
		// Poison values come from the countered card's own special skill; a card without a Poison
		// skill gets no buff, but the counter still finishes below.
		if (counterParam.target.param.spSkillData != null && counterParam.target.param.spSkillData.type == (int)SkillData.Type.Poison) {
			//スキルデータからポイズンかける
			Card card = counterParam.target;
			int valueType = card.param.spSkillData.paramType;
			int value = card.param.spSkillData.param;
			int turn = card.param.spSkillData.param3;
			// The buff is set up with value, value type and turn count in that order, taken from
			// param, paramType and param3.
			card.SetupBuff(Card.BuffType.Poison, value, valueType, (int)Card.PoisonAttribute.Trap, turn);//TrapHole
		} else {
			Debug.LogWarning("Counter target has not Poison skill");
		}

		
		//ダメージ処理が無いのでこっちで
		counterCount --;
		// Removing the entry completes the counter even when no buff was applied.
		counterTarges.Remove(counterParam);
	}

	//===========================================================
	//! 攻撃エフェクトセット
	//===========================================================
	public void SetAttackEffect (Character target, float delay) {
		// Target position: card screen point mapped into the battle camera's space at z -5, where
		// the projectile travels.
		Vector3 pos = EL_Singleton<GameManager>.GetInstance().UICamera.WorldToScreenPoint(target.transform.position);
		pos.z = -5.0f - EL_Singleton<GameManager>.GetInstance().BattleCamera.transform.position.z;
		pos = EL_Singleton<GameManager>.GetInstance().BattleCamera.ScreenToWorldPoint(pos);
		Vector3 pos1 = new Vector3(pos.x, 0, -5);
		
		string file = "Prefabs/Battle/Effect/";

		// The enemy's attribute picks the projectile and sound; IsPlayingSE keeps an all-target
		// attack from stacking the same sound per card.
		switch (param.attr) {
		case 0:
			file += "EnemyAttackFire";
			if( EL_Singleton<SoundManager>.GetInstance().IsPlayingSE(SoundManager.SE.Em_Atk_F) == false ) {
				EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Em_Atk_F, -1);
			}
			break;
		case 1:
			file += "EnemyAttackWater";
			if( EL_Singleton<SoundManager>.GetInstance().IsPlayingSE(SoundManager.SE.Em_Atk_W) == false ) {
				EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Em_Atk_W, -1);
			}
			break;
		case 2:
			file += "EnemyAttackThunder";
			if( EL_Singleton<SoundManager>.GetInstance().IsPlayingSE(SoundManager.SE.Em_Atk_T) == false ) {
				EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Em_Atk_T, -1);
			}
			break;
		}

		// Boss fights use the _boss variant of the projectile.
		if (EL_Singleton<QuestManager>.GetInstance().state == QuestManager.STATE_BOSS) {
			file += "_boss";
		}

		GameObject ac = (GameObject)GameObject.Instantiate(Resources.Load(file));
		ac.transform.parent = transform;
		// Update's AttackAll branch looks for children with this exact name.
		ac.name = "AttackEffect";
		// [硬・豊]モーション調整
		ac.transform.localPosition = new Vector3( 0, 0, -2 );
		// Target and projectile travel together as oncompleteparams so OnHitAttackEffect can
		// damage the card and destroy the effect.
		GameObject[] paramList = new GameObject[]{ target.gameObject, ac.gameObject };
		// After the delay the projectile eases in over 0.8 s, then OnHitAttackEffect runs on this
		// enemy.
		iTween.MoveTo(ac.gameObject, iTween.Hash("position", pos1, "delay", delay,
		                                         "time", 0.8f, "easetype", iTween.EaseType.easeInQuad,
		                                         "oncomplete", "OnHitAttackEffect", 
		                                         "oncompleteparams", paramList, "oncompletetarget", gameObject));
	}

	//===========================================================
	//! 攻撃終わったよ
	// 状態もどしてリターン
	//===========================================================
	public void OnAttackFinished() {
		// Ends an attack: clears Slowly, restarts the turn countdown from param.turn, refreshes
		// the number and removes ChargeUp, which only lasts for one attack.
		this.param.status &= ~Status.Slowly;
		param.currentTurn = param.turn;
		this.RefreshAttackTurnSpr();
		state = State.Idle;

		this.DestroyBuff(BuffType.ChargeUp);
	}
	

	/// <summary>
	/// Called by outside turn logic; it queues a poison tick like any other hit, so Update shows
	/// and applies it.
	/// </summary>
	public void PoisonDamage() {
		Buff poisonBuff = this.GetBuff(BuffType.Poison);
		if (poisonBuff != null) {
			// valueType 2 is a flat tick; valueType 1 below is a percentage of max HP.
			if (poisonBuff.valueType == 2) {
				Damage data = new Damage();
				data.card = null;
				data.attr = -1;
				data.val = Mathf.Max(0, poisonBuff.value);
				data.effectType = Damage.EffectType.Poison;
				this._damageList.Add(data);
			} else if (poisonBuff.valueType == 1) {
				Damage data = new Damage();
				data.card = null;
				data.attr = -1;
				float cent = (poisonBuff.value / 100f);
				// Rounded up: 5% of 1000 HP is 50, and 5% of 999 HP (49.95) is also 50.
				int poisonValue = Mathf.CeilToInt(this.param.hp * cent);
				data.val = Mathf.Max(0, poisonValue);
				data.effectType = Damage.EffectType.Poison;
				this._damageList.Add(data);
			}
		}
	}

	//===========================================================
	//! ターンチェック
	//===========================================================
	public void progressAttackTurn() {
		// Counts down one turn but stops at 0, so extra calls while ready have no effect.
		param.currentTurn = Mathf.Max(0, param.currentTurn - 1);
	}

	//===========================================================
	//! 更新処理
	//===========================================================
	public void FirstUpdateByTurn() {
		// Each buff loses one turn, and Update removes those at zero; ChargeUp starts at
		// int.MaxValue and so lasts until an attack removes it.
		foreach (Buff buff in buffs) {
			buff.turn --;
		}
		// Each card may trigger the attack counter again this turn.
		counteredCard.Clear();
	}

	/// <summary>
	/// Replaces any buff of the same type, destroying its icon first.
	/// </summary>
	public void SetupBuff(BuffType type, int value, int valueType, int attr, int turn) {
		DestroyBuff (type);

		//デバッグ
		Debug.Log ("Enemy SetupBuff: " + type);

		// Guard masks use three bits, so values above 7 reset to 0.
		if( attr > 7 ) {
			attr = 0;
		}

		Buff buff = new Buff();
		buff.type = type;
		buff.value = value;
		buff.valueType = valueType;
		buff.attr = attr;
		buff.turn = turn;

		switch (type) {
		case BuffType.Guard:
			buff.icon = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/Effect/ShieldIcon"));
			// The icon is placed at the card's world position before parenting, then offset and
			// resized in local space.
			buff.icon.transform.localPosition = EnemyCard.transform.position;
			buff.icon.transform.localRotation = EnemyCard.transform.rotation;
			buff.icon.transform.localScale = EnemyCard.transform.localScale;
			buff.icon.transform.parent = EnemyCard.transform;
			// Offset to the card's upper right, the same spot as the other buff icons.
			buff.icon.transform.localPosition += new Vector3(0.75f, 1.1f, -0.1f);
			buff.icon.transform.localScale = new Vector3(0.015f, 0.015f, 1);
			buff.icon.GetComponent<ShieldIcon>().SetAttribute(buff.attr);
			break;

		case BuffType.AttackCounter:
			buff.icon = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/Effect/CounterIcon"));
			// These icons take the card position plus the offset before parenting to the card.
			buff.icon.transform.localPosition = EnemyCard.transform.position + new Vector3(0.75f, 1.1f, -0.1f);
			buff.icon.transform.localRotation = EnemyCard.transform.rotation;
			buff.icon.transform.localScale = new Vector3(0.015f, 0.015f, 1);
			buff.icon.transform.parent = EnemyCard.transform;
			break;

		case BuffType.SkillCounter:
			buff.icon = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/Effect/CounterSkillIcon"));
			buff.icon.transform.localPosition = EnemyCard.transform.position + new Vector3(0.75f, 1.1f, -0.1f);
			buff.icon.transform.localRotation = EnemyCard.transform.rotation;
			buff.icon.transform.localScale = new Vector3(0.015f, 0.015f, 1);
			buff.icon.transform.parent = EnemyCard.transform;
			break;
		
		case BuffType.ChargeUp:
			buff.icon = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/Effect/ChargeUpIcon"));
			buff.icon.transform.localPosition = EnemyCard.transform.position + new Vector3(0.75f, 1.1f, -0.1f);
			buff.icon.transform.localRotation = EnemyCard.transform.rotation;
			buff.icon.transform.localScale = new Vector3(0.015f, 0.015f, 1);
			buff.icon.transform.parent = EnemyCard.transform;
			break;

		case BuffType.Poison:
			buff.icon = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/Effect/PoisonIcon"));
			// Poison parents first and uses a local offset slightly further out than the other
			// icons.
			buff.icon.transform.parent = EnemyCard.transform;
			buff.icon.transform.localPosition = new Vector3(0.85f, 1.2f, -0.1f);
			buff.icon.transform.localRotation = Quaternion.identity;
			buff.icon.transform.localScale = new Vector3(0.015f, 0.015f, 1);
			break;
		}
		
		//バフを複数張ったとき2つ目以降のバフアイコンが
		//タイマーのアイコンと同時に表示されるため、いったん非表示にする。
		foreach(Buff b in buffs) {
			// All existing icons are hidden and the timer reset so the icon cycle starts fresh and
			// a new icon does not appear alongside the others.
			b.icon.SetActive(false);
		}
		iconTimer = 0f;
		
		// List order decides the order the icons take turns in Update.
		buffs.Add(buff);
	}

	//指定のバフを取得
	public Buff GetBuff(BuffType type) {
		// Returns the first match; SetupBuff keeps one buff per type, so this is the only match.
		foreach (Buff buff in buffs) {
			if (buff.type == type) {
				return buff;
			}
		}
		return null;
	}

	public void DestroyBuffs() {
		// Destroys every icon before clearing, so no icon is left on the card after death.
		foreach (Buff buff in buffs) {
			Destroy(buff.icon);
			buff.icon = null;
		}
		this.buffs.Clear();
	}

	//指定のバフを除去
	public void DestroyBuff(BuffType type) {
		// Removing inside the loop works because the method returns right after the removal.
		for (int i = 0; i < buffs.Count; i++) {
			Buff buff = buffs[i];
			if (buff.type == type) {
				Destroy(buff.icon);
				buff.icon = null;
				buffs.Remove(buff);
				return;
			}
		}
	}

	public int GetAttackTurn() {
		// Remaining turns before this enemy acts.
		return param.currentTurn;
	}

	public void RefreshAttackTurnSpr() {
		// Clamps negatives to 0, and the held 1 HP last boss always shows 0 so it acts every turn.
		param.currentTurn = Mathf.Max(param.currentTurn, 0);
		
		if (EL_Singleton<QuestManager>.GetInstance().state == QuestManager.STATE_TOWER_MINUS_1F && param.currentHp == 1) {
			param.currentTurn = 0;
		}

		int turn = GetAttackTurn();
		fontTurn.text = turn.ToString();
		// At 0 or 1 turns the number has a red bottom (cyan top if slowed); otherwise it is white,
		// with a cyan bottom when slowed.
		if (turn == 1 || turn == 0) {
			if (IsAbnormalStatus(Status.Slowly)) {
				fontTurn.topColor = Color.cyan;
				fontTurn.botColor = Color.red;
			} else {
				fontTurn.topColor = Color.white;
				fontTurn.botColor = Color.red;
			}
		} else {
			if (IsAbnormalStatus(Status.Slowly)) {
				fontTurn.topColor = Color.white;
				fontTurn.botColor = Color.cyan;
			} else {
				fontTurn.topColor = Color.white;
				fontTurn.botColor = Color.white;
			}
		}
		// Commit pushes the new text and colours to the sprite font.
		fontTurn.Commit();
	}
	
	#region -------------------------- ターゲット管理 --------------------------

	//===========================================================
	//! ターゲットカードをアタッチ
	//===========================================================
	public void AttachTarget(int _index,GameObject _card) {
		//カードを子にする
		_card.transform.parent = this.transform;

		// Takes the first free slot of five; if all are full the card is re-parented but not
		// stored or positioned.
		for(int i=0; i<targetCard.Length; i++) {
			if(targetCard[i] == null) {
				//スロット取得(最大5つまで持てる)
				targetCard[i] = _card;
				targetCardIndex[i] = _index;

				AddTargetEffect();
				
				//対象エフェクト縮小
				iTween.ScaleTo(targetEffect.gameObject,iTween.Hash("scale",Vector3.zero,"time",0.5f,"easetype",iTween.EaseType.linear,"oncomplete","OnTargetEffectComplete","oncompletetarget",gameObject));
				
				break;
			}
		}

		// Every slot is repositioned so attached cards line up at their slot's x, 1.8 above the
		// enemy.
		for(int i=0; i<targetCard.Length; i++) {
			if(targetCard[i] != null) {
				//位置を設定
				targetCard[i].transform.localPosition = new Vector3(targetCardX[i],1.8f,0f);
			}
		}
	}

	//===========================================================
	//! ターゲットカードからデタッチ
	//===========================================================
	public void DeleteTarget(int _index) {
		//スロットを左に詰める
		int target = 0;
		// Finds the slot holding this index, destroys its card and remembers the slot.
		for(int i=0; i<targetCardIndex.Length; i++) {
			if(targetCardIndex[i] == _index) {
				Destroy(targetCard[i]);
				targetCard[i] = null;
				targetCardIndex[i] = -1;
				target = i;
				break;
			}
		}

		// Shifts later slots left to close the gap, e.g. A,B,C with B removed becomes A,C.
		for(int i=target; i<targetCardIndex.Length-1; i++) {
			targetCard[i] = targetCard[i+1];
			targetCardIndex[i] = targetCardIndex[i+1];
		}

		// The last index slot is marked empty after the shift.
		targetCardIndex[targetCardIndex.Length-1] = -1;

		for(int i=0; i<targetCard.Length; i++) {
			if(targetCard[i] != null) {
				//位置を設定
				targetCard[i].transform.localPosition = new Vector3(targetCardX[i],1.8f,0f);
			}
		}
	}

	//===========================================================
	//! ターゲットエフェクトを発生させる関数。他のターゲットエフェクトを打ち消す。
	//===========================================================
	public void AddTargetEffect() {
		//他のターゲットエフェクトを打ち消す為貰う
		Enemy[] enemys = EL_Singleton<EnemyManager>.GetInstance().GetAllEnemy();
		// Only one enemy shows the target effect at a time, so the others drop theirs first.
		foreach(Enemy enemy in enemys) {
			if(enemy != null && enemy != this) {
				enemy.DeleteTargetEffect();
			}
		}

		//今自分がエフェクト持ってなかったらエフェクトを発生させる
		if(targetEffect == null) {
			// Created only if this enemy has none, so repeated calls keep a single effect.
			targetEffect = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/Effect/Target"));
			targetEffect.transform.parent = this.transform;
			// Converted from battle to UI camera space and placed at z -200, in front of the UI.
			Vector3 pos = EL_Singleton<GameManager>.GetInstance().BattleCamera.WorldToScreenPoint(this.transform.position);
			Vector3 pos3 = EL_Singleton<GameManager>.GetInstance().UICamera.ScreenToWorldPoint(pos);
			targetEffect.transform.position = new Vector3(pos3.x,pos3.y,-200f);
		}
	}

	//===========================================================
	//! ターゲットエフェクト削除する
	//===========================================================
	public void DeleteTargetEffect() {
		// Safe to call when nothing is shown.
		if(targetEffect != null) {
			Destroy(targetEffect);
			targetEffect = null;
		}
	}

	//===========================================================
	//! ターゲットエフェクト拡大縮小終わったら
	//===========================================================
	private void OnTargetEffectComplete() {
		// Runs when AttachTarget's shrink finishes and removes the effect.
		if(targetEffect != null) {
			Destroy(targetEffect);
			targetEffect = null;
		}
	}

	//===========================================================
	//! 攻撃対象エフェクトを拡大縮小する
	//===========================================================
	public void StartTargetEffectAnim() {
		// Ensures the effect exists, then plays its pulse animation.
		AddTargetEffect();

		if(targetEffect != null) {
			targetEffect.animation.Play("Take 0010");
		}
	}

	#endregion

	//===========================================================
	//! HP回復
	//===========================================================
	public void RecoverHP(int value, bool isRessulection = false) {
		// Heals up to max HP: 9500 of 10000 healed by 1000 ends at 10000, though the number still
		// shows 1000.
		this.param.currentHp += value;

		if (this.param.currentHp > this.param.hp) {
			this.param.currentHp = this.param.hp;
		}

		UpdateHpGauge();

		// Created once; a resurrection heal draws it at 3 times the scale.
		if (this.recover == null) {
			this.recover = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/Effect/enemy/eff_enemy_cure"));
			this.recover.transform.parent = this.transform;
			this.recover.transform.localPosition = new Vector3(0f, 0f, -1f);
			this.recover.transform.localRotation = Quaternion.identity;

			if (isRessulection == true) {
				this.recover.transform.localScale = new Vector3(3f, 3f, 3f);
			}
		}

		// The number shows the requested amount, not the amount after the cap.
		this.AddRecoverFont(value);

		if (EL_Singleton<SoundManager>.GetInstance().IsPlayingSE(SoundManager.SE.Recovery) == false) {
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Recovery, -1);
		}
	}

	//===========================================================
	//! HP 回復演出
	//===========================================================
	private void AddRecoverFont(int value) {
		// Only prunes entries whose objects were already destroyed; the existing fonts stay on
		// screen.
		CleanRecoverFont();

		GameObject font = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/Effect/EnemyRecoverFont"));
		font.transform.parent = this.transform;
		font.GetComponent<exSpriteFont>().text = value.ToString();
		font.transform.localPosition = new Vector3(0f, -1f, -1.1f);
		font.transform.localRotation = Quaternion.identity;
		this.recoverFonts.Add(font);
	}

	//===========================================================
	//! 不要になったフォントオブジェクトの掃除
	//===========================================================
	private void CleanRecoverFont() {
		// The index only moves forward when nothing was removed, so the list can shrink while it
		// is walked.
		for (int i = 0; i < this.recoverFonts.Count; ) {
			if (this.recoverFonts[i] == null) {
				this.recoverFonts.RemoveAt(i);
				continue;
			}
			i++;
		}
	}

	//===========================================================
	//! 位置間エフェクトセット
	//===========================================================
	private void SkillAttackEffect(Card target, object callbackArg, Action<Card, object> onFinished) {
		// Same projectile as SetAttackEffect, but on impact it calls onFinished instead of dealing
		// damage itself.
		Vector3 pos = EL_Singleton<GameManager>.GetInstance().UICamera.WorldToScreenPoint(target.transform.position);
		pos.z = -5.0f - EL_Singleton<GameManager>.GetInstance().BattleCamera.transform.position.z;
		pos = EL_Singleton<GameManager>.GetInstance().BattleCamera.ScreenToWorldPoint(pos);
		Vector3 pos1 = new Vector3(pos.x, 0, -5);
		
		string file = "Prefabs/Battle/Effect/";

		// The enemy's attribute picks the prefab and sound, with the _boss variant in boss fights.
		switch (this.param.attr) {
		case 0:
			file += "EnemyAttackFire";
			if( EL_Singleton<SoundManager>.GetInstance().IsPlayingSE(SoundManager.SE.Em_Atk_F) == false ) {
				EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Em_Atk_F, -1);
			}
			break;
		case 1:
			file += "EnemyAttackWater";
			if( EL_Singleton<SoundManager>.GetInstance().IsPlayingSE(SoundManager.SE.Em_Atk_W) == false ) {
				EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Em_Atk_W, -1);
			}
			break;
		case 2:
			file += "EnemyAttackThunder";
			if( EL_Singleton<SoundManager>.GetInstance().IsPlayingSE(SoundManager.SE.Em_Atk_T) == false ) {
				EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Em_Atk_T, -1);
			}
			break;
		}
		
		if (EL_Singleton<QuestManager>.GetInstance().state == QuestManager.STATE_BOSS) {
			file += "_boss";
		}
		
		GameObject ac = (GameObject)GameObject.Instantiate(Resources.Load(file));
		ac.transform.parent = this.transform;
		ac.name = "AttackEffect";
		ac.transform.localPosition = new Vector3(0, 0, -2);
		// The params object lets OnCompleteSkillAttackEffect destroy this projectile and pass the
		// target and callbackArg on.
		OnCompleteSkillAttackEffectParams param = new OnCompleteSkillAttackEffectParams();
		param.target = target;
		param.callbackArg = callbackArg;
		param.attackEffect = ac;
		param.onFinished = onFinished;
		iTween.MoveTo(
			ac.gameObject,
			iTween.Hash(
				"position", pos1,
				"time", 0.8f, "easetype", iTween.EaseType.easeInQuad,
				"oncomplete", "OnCompleteSkillAttackEffect",
				"oncompleteparams", param, "oncompletetarget", gameObject));
	}

	/// <summary>
	/// Destroys the projectile first, then runs the caller's callback with the target and argument.
	/// </summary>
	private void OnCompleteSkillAttackEffect(OnCompleteSkillAttackEffectParams param) {
		Destroy(param.attackEffect);
		param.onFinished(param.target, param.callbackArg);
	}

	//===========================================================
	//! HP割合攻撃エフェクトセット
	//===========================================================
	private void HPRatioAttackEffect(Card target, object callbackArg, Action<Card, object> onFinished) {
		// Same flight as SkillAttackEffect but with the HP-ratio prefab at half size.
		Vector3 pos = EL_Singleton<GameManager>.GetInstance().UICamera.WorldToScreenPoint(target.transform.position);
		pos.z = -5.0f - EL_Singleton<GameManager>.GetInstance().BattleCamera.transform.position.z;
		pos = EL_Singleton<GameManager>.GetInstance().BattleCamera.ScreenToWorldPoint(pos);
		Vector3 pos1 = new Vector3(pos.x, 0, -5);

		// Named HPRatioAttackEffect, so Update's AttackEffect search does not see it.
		GameObject effect = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/Effect/enemy/eff_enemy_hpratio"));
		effect.transform.parent = this.transform;
		effect.name = "HPRatioAttackEffect";
		effect.transform.localPosition = new Vector3(0, 0, -2);
		effect.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
		OnCompleteHPRatioAttackEffectParams param = new OnCompleteHPRatioAttackEffectParams();
		param.target = target;
		param.callbackArg = callbackArg;
		param.effect = effect;
		param.onFinished = onFinished;
		iTween.MoveTo(
			effect.gameObject,
			iTween.Hash(
				"position", pos1,
				"time", 0.8f, "easetype", iTween.EaseType.easeInQuad,
				"oncomplete", "OnCompleteHPRatioAttackEffect",
				"oncompleteparams", param, "oncompletetarget", gameObject));
	}

	private void OnCompleteHPRatioAttackEffect(OnCompleteHPRatioAttackEffectParams param) {
		Destroy(param.effect);
		param.onFinished(param.target, param.callbackArg);
	}

	//===========================================================
	//! 位置間エフェクトセット（玉型）
	//===========================================================
	private void SkillBallEffect(Card target, object callbackArg, Action<Card, object> onFinished) {
		Vector3 pos = EL_Singleton<GameManager>.GetInstance().UICamera.WorldToScreenPoint(target.transform.position);
		pos.z = -5.0f - EL_Singleton<GameManager>.GetInstance().BattleCamera.transform.position.z;
		pos = EL_Singleton<GameManager>.GetInstance().BattleCamera.ScreenToWorldPoint(pos);
		Vector3 pos1 = new Vector3(pos.x, 0, -5);

		// The ball prefab for debuff and poison skills, finished by OnCompleteSkillBallEffect.
		GameObject effect = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/Effect/enemy/eff_enemy_magic"));
		effect.transform.parent = this.transform;
		effect.name = "SkillEffect";
		effect.transform.localPosition = new Vector3(0, 0, -2);
		OnCompleteSkillBallEffectParams param = new OnCompleteSkillBallEffectParams();
		param.target = target;
		param.callbackArg = callbackArg;
		param.effect = effect;
		param.onFinished = onFinished;
		iTween.MoveTo(
			effect.gameObject,
			iTween.Hash(
				"position", pos1,
				"time", 0.8f, "easetype", iTween.EaseType.easeInQuad,
				"oncomplete", "OnCompleteSkillBallEffect",
				"oncompleteparams", param, "oncompletetarget", gameObject));
	}

	/// <summary>
	/// Counter projectile: starts at the enemy's position mapped into UI space and flies straight
	/// to the card's own position after a 0.5 s delay.
	/// </summary>
	private void CounterBallEffect(Card target, object callbackArg, Action<Card, object> onFinished) {
		Vector3 pos = EL_Singleton<GameManager>.GetInstance().UICamera.WorldToScreenPoint(target.transform.position);
		pos.z = -5.0f - EL_Singleton<GameManager>.GetInstance().BattleCamera.transform.position.z;
		pos = EL_Singleton<GameManager>.GetInstance().BattleCamera.ScreenToWorldPoint(pos);

		Vector3 pos2 = EL_Singleton<GameManager>.GetInstance().BattleCamera.WorldToScreenPoint(transform.position);
		pos2 = EL_Singleton<GameManager>.GetInstance().UICamera.ScreenToWorldPoint(pos2);
		// The card's position is used as it stands, with no camera conversion.
		Vector3 pos3 = target.transform.position;

		GameObject effect = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/Effect/enemy/EnemyRefrection"));
		effect.transform.position = pos2;
		effect.transform.localScale = Vector3.one;

		OnCompleteSkillBallEffectParams param = new OnCompleteSkillBallEffectParams();
		param.target = target;
		param.callbackArg = callbackArg;
		param.effect = effect;
		param.onFinished = onFinished;
		iTween.MoveTo(
			effect.gameObject,
			iTween.Hash(
				"position", pos3,
				"time", 0.8f, "easetype", iTween.EaseType.easeInQuad, "delay", 0.5f,
				"oncomplete", "OnCompleteSkillBallEffect",
				"oncompleteparams", param, "oncompletetarget", gameObject));
	}

	/// <summary>
	/// Shared callback for skill balls and counters: destroys the ball, then runs the stored
	/// callback.
	/// </summary>
	private void OnCompleteSkillBallEffect(OnCompleteSkillBallEffectParams param) {
		Destroy(param.effect);
		param.onFinished(param.target, param.callbackArg);
	}

	//===========================================================
	//! HP ゲージ
	//===========================================================
	private void UpdateHpGauge() {
		// [硬・豊]ディフェンダーならば体力値をもとに複数HPゲージ表現をとる
		if(     EL_Singleton<GameManager>.GetInstance().IsDefender() && this.param.hp >= this.DEFENDER_MULTI_HP_THRESHOLD ) {
			// Multi-gauge mode splits max HP into 4 gauges; near-empty gauges show as full so the
			// colour change is not a sliver.
			float resetLine = 0.01f; // 本数切替用の閾値 0%付近はゲージ枚数調整できないと見栄え悪い

			float gaugeChangelinevalue = (float)this.param.hp / (float)DEFENDER_MULTI_HP_GAUGE; // ゲージ切替閾値
			// Example: 2,000,000 max HP gives 500,000 per gauge, so 1,250,000 current HP is gauge
			// 2 at 0.5 fill.
			int gaugeNo = (int)( this.param.currentHp / gaugeChangelinevalue ); // 現在閾値分岐点

			float gaugeRate = ( ( float )this.param.currentHp ) / gaugeChangelinevalue; // 現在体力をゲージ切替本数で分割
			gaugeRate -= Mathf.Floor( gaugeRate ); // 小数点以下のみ取り出す

			// A fill of 1% or less above a gauge boundary shows full: 1,000,000 HP gives gauge 2
			// with 0 fill, shown as 1.
			if( gaugeRate <= resetLine && gaugeNo > 0 ) {
				gaugeRate = 1f;
			}

			// Full HP gives gauge 4, which is clamped to the top gauge 3 at full fill.
			if( gaugeNo >= DEFENDER_MULTI_HP_GAUGE ) {
				gaugeNo = DEFENDER_MULTI_HP_GAUGE - 1;
				gaugeRate = 1f;
			}

			exSprite _sprite = HpGauge.GetComponent<exSprite>();
			this.SetGaugeSprite( _sprite, gaugeNo );

			HpGauge.transform.localScale = new Vector3( gaugeRate, 1, 1 );
			HpGauge.transform.localRotation = Quaternion.identity;

			// Above gauge 0, the lower bar shows the next colour down under the current fill.
			if( gaugeNo > 0 ) {
				this.SubHpGauge.SetActive(true);

				exSprite _subSprite = SubHpGauge.GetComponent<exSprite>();
				this.SetGaugeSprite( _subSprite , gaugeNo - 1 );
			} else {
				this.SubHpGauge.SetActive(false);
			}
		} else {
			this.SubHpGauge.SetActive(false);

			// Single gauge: fill is current over max, e.g. 300 of 1200 HP scales x to 0.25.
			HpGauge.transform.localScale = new Vector3((float)this.param.currentHp / (float)this.param.hp, 1, 1);
		}

	}

	/// <summary>
	/// Gauges 0, 1 and 2 each have their own atlas sprite, and 3 or more use the plain
	/// enemy_hpgauge sprite.
	/// </summary>
	private void SetGaugeSprite( exSprite sprite, int gaugeNo ) {
		int _SpriteIndex;

		if( gaugeNo == 0 ) {
			_SpriteIndex = sprite.atlas.GetIndexByName( "enemy_hpgauge_r" );
		}
		else if( gaugeNo == 1 ) {
			_SpriteIndex = sprite.atlas.GetIndexByName( "enemy_hpgauge_or" );
		}
		else if( gaugeNo == 2 ) {
			_SpriteIndex = sprite.atlas.GetIndexByName( "enemy_hpgauge_y" );
		}
		else {
			_SpriteIndex = sprite.atlas.GetIndexByName( "enemy_hpgauge" );
		}

		sprite.SetSprite( sprite.atlas, _SpriteIndex, false );
	}

	//===========================================================
	//! ダメージ有効チェック
	//===========================================================
	public bool IsValidDamage() {
		// Hits only count while the enemy object is active in the scene.
		return gameObject.activeInHierarchy;
	}

	//===========================================================
	//! 死亡構えチェック
	//===========================================================
	public bool IsDeathContruct() {
		// True when reserved damage will finish the enemy, e.g. 500 HP with 600 reserved.
		return (this.param.currentHp - this.contractDamage) <= 0;
	}

	//===========================================================
	//! 死亡構え用ダメージのリセット
	//===========================================================
	public void ResetContractDamage() {
		this.contractDamage = 0;
	}

	//===========================================================
	//! 単体攻撃を想定して与ダメージをシミュレーション
	//===========================================================
	public Damage SimulateSingleAttackDamage(Card attacker_card) {
		Damage estimated_damage = new Damage();

		return estimated_damage;
	}

	//===========================================================
	//! 行動セットアップ
	//===========================================================
	public bool IsIdleOrDisable() {
		// True in Idle or Disable, the states where the enemy is not busy.
		return (state == State.Idle || state == State.Disable);
	}

	//===========================================================
	//! 行動が発動したかどうか
	//===========================================================
	public bool IsActionSetup() {
		// True once SetupAction has queued actions that have not all finished.
		if (this._actionList.Count > 0) {
			return true;
		} 

		return false;
	}

	//===========================================================
	//! 行動がスキルかどうか
	//===========================================================
	public bool IsSkillAction() {
		if (this._actionList.Count > 0) {
			// Compares the exact runtime type of the head action, so subclasses of
			// EnemyAction_Skill do not count.
			if (this._actionList[0].GetType() == typeof(EnemyAction_Skill)) {
				return true;
			} 
	
			return false;
		}

		return false;
	}

	//===========================================================
	//! 死んでいるか
	//===========================================================
	public override bool IsDead() {
		// Dead and Disable count as dead even if HP was restored; a missing param also counts as
		// dead.
		if (state == State.Dead || state == State.Disable) {
			return true;
		}
		if (this.param == null) {
			return true;
		}
		return (this.param.currentHp <= 0);
	}

	//===========================================================
	//! タイプ取得
	//===========================================================
	public override int GetAttr() {
		// -1 without data, the same value used for attributeless hits.
		if (param == null) {
			return -1;
		} 

		return param.attr;
	}

	//===========================================================
	//! HP取得
	//===========================================================
	public override int GetHP () {
		if (param == null) {
			return 0;
		}

		return param.currentHp;
	}

	//===========================================================
	//! MaxHP取得
	//===========================================================
	public override int GetMaxHP () {
		if (param == null) {
			return 0;
		}
		
		return param.hp;
	}




	//===========================================================
	//! 指定した数だけターゲットを選出
	//===========================================================
	private Card[] GetTargets(Card[] source, int num) {
		// Picks num cards, taking Provoking cards first. Example: 5 cards, num 2, one provoking
		// gives that card plus one random other; three provoking give two of them at random.
		if (num >= source.Length) {
			// Returns the source array itself when it has no more cards than requested.
			return source;
		}

		List<Card> list = new List<Card>(source);
		List<Card> array = new List<Card>();

		foreach (Card card in list) {
			if (card.GetBuff(Card.BuffType.Provoking) != null) {
				array.Add(card);
			}
		}

		// When provokers alone fill the quota, random ones are dropped until exactly num remain.
		if (array.Count >= num) {
			int excess = array.Count - num;
			for (int i = 0; i < excess; i++) {
				array.RemoveAt(UnityEngine.Random.Range(0, array.Count));
			}
			return array.ToArray();
		}

		foreach (Card card in array) {
			list.Remove(card);
		}

		// The remaining slots are filled by random picks without repeats from the non-provoking
		// cards.
		int rest = num - array.Count;
		for (int i = 0; i < rest; i++) {
			Card select = list[UnityEngine.Random.Range(0, list.Count)];
			array.Add(select);
			list.Remove(select);
		}

		return array.ToArray();
	}

	//===========================================================
	//! 指定した数だけターゲットを選出
	//===========================================================
	private Enemy[] GetTargets(Enemy[] source, int num) {
		// Enemy version: this enemy is always first in the result, and the rest are random picks
		// without repeats.
		if (num >= source.Length) {
			return source;
		}

		List<Enemy> list = new List<Enemy>(source);
		List<Enemy> array = new List<Enemy>();
		// Added even when this enemy is not in source; then Remove has nothing to drop.
		array.Add(this);
		list.Remove(this);

		int rest = num - array.Count;
		for (int i = 0; i < rest; i++) {
			Enemy select = list[UnityEngine.Random.Range(0, list.Count)];
			array.Add(select);
			list.Remove(select);
		}

		return array.ToArray();
	}

	//===========================================================
	//! [痕] 指定した数だけターゲットを選出
	//===========================================================
	private Enemy[] GetTargets_us(Enemy[] source, int num) {
		// Picks num random distinct enemies with no preference for this one.
		if (num >= source.Length) {
			return source;
		}

		List<Enemy> list = new List<Enemy>(source);
		List<Enemy> array = new List<Enemy>();
		
		for( int i = 0; i < num; i++ ) {
			Enemy select = list[UnityEngine.Random.Range(0, list.Count)];
			array.Add(select);
			list.Remove(select);
		}

		return array.ToArray();
	}

	//===========================================================
	//! キャラクター一覧を敵一覧に変換する
	//===========================================================
	private Enemy[] CharactersToEnemys(Character[] characters, bool aliveOnly) {
		// aliveOnly keeps characters with HP above zero, then only Enemy instances remain.
		if (aliveOnly == true) {
			List<Character> aliveCharacters = characters.Where(arg => (arg.GetHP() > 0)).ToList();
			return aliveCharacters.OfType<Enemy>().ToArray();
		}

		return characters.OfType<Enemy>().ToArray();
	}

	//===========================================================
	//! [痕] キャラクター一覧を死亡の敵一覧を取得する
	//===========================================================
	private Enemy[] DieCharactersToEnemys_us(Character[] characters) {
		// Builds the list from EnemyManager's full enemy array, not from the characters argument,
		// skipping null entries and those without data.
		List<Enemy> ret = new List<Enemy>();

		Enemy[] enemys = EL_Singleton<EnemyManager>.GetInstance().enemys;
		foreach( Enemy _e in enemys ) {
			// NULL は保持しない
			if( _e == null ) { continue; }
			if (_e.param == null) { continue; }

			// Enemies at zero HP or below count as dead here, whatever their state.
			if( _e.param.currentHp <= 0 ) {
				ret.Add( _e );
			}
		}

		return ret.ToArray();
	}

	//===========================================================
	//! キャラクター一覧をカード一覧に変換する
	//===========================================================
	private Card[] CharactersToCards(Character[] characters, bool aliveOnly) {
		// Same filter as CharactersToEnemys, but keeping Card instances.
		if (aliveOnly == true) {
			List<Character> aliveCharacters = characters.Where(arg => (arg.GetHP() > 0)).ToList();
			return aliveCharacters.OfType<Card>().ToArray();
		}
		
		return characters.OfType<Card>().ToArray();
	}

	//===========================================================
	//! ダメージ計算
	//===========================================================
	private int CalculateFinalDamage(Card target) {
		// ChargeUp adds a percentage (valueType 1) or a flat bonus (valueType 2) to the damage
		// formula.
		float chargeup = 0;
		int chargeupValue = 0;
		Buff chargeBuff = this.GetBuff(BuffType.ChargeUp);
		if (chargeBuff != null) {
			if (chargeBuff.valueType == 1) {
				chargeup += (chargeBuff.value / 100f);
			} else if (chargeBuff.valueType == 2) {
				chargeupValue += chargeBuff.value;
			}
		}
		
        //ダメージ計算
		float rand = UnityEngine.Random.Range(0.9f, 1.1f);
		// The AI override from SetupAttack replaces the enemy's own attack when set.
		int attack = this.param.attack;
		if (this.aiAttackValue > 0) {
			attack = this.aiAttackValue;
		}
		// The random 0.9 to 1.1 factor and both attributes go into the shared player-damage
		// formula.
		return Utils.CaluculatePlayerDamage(attack, 1, chargeup, chargeupValue, param.attr, target.GetAttr(), rand);
	}

	/// <summary>
	/// Without an AI the enemy can never be angry.
	/// </summary>
	public bool IsAngryMode() {
		if (ai == null) {
			return false;
		} 

		return ai.isAngryMode;
	}

	//===========================================================
	//! 怒りチェック
	//===========================================================
	public bool CheckAngryModeTiming() {
		// Delegates the timing rule to the AI; without one, false.
		if (ai == null) {
			return false;
		} 

		return ai.CheckAngryModeTiming();
	}

	//===========================================================
	//! 怒りモードへチェンジ
	//===========================================================
	public void SetupAngryMode() {
		// Does nothing unless the AI says it is time.
		if (CheckAngryModeTiming() == false) {
			return;
		}
		
		//怒りタイミングチェック ON
		ai.SetAngryMode();
		
		//ディフェンダーの場合はここから先の演出は不要
		if (EL_Singleton<GameManager>.GetInstance().IsDefender()) {
			// Defender mode switches the AI to angry but skips all visuals.
			return;
		}
		
		ShowAngryMode(false);
	}

	//前の怒りが再開された
	public void ResumeAngryMode() {
		// Used after a resume to reapply the angry look without the aura or banner.
		if (ai == null) {
			return;
		}

		if (ai.isAngryMode) {
			ShowAngryMode(true);
		}
	}

	//===========================================================
	//! 怒りモードへチェンジ
	//===========================================================
	private void ShowAngryMode(bool isResume) {
		
		//ゲージの色
		exSprite _sprite = HpGauge.GetComponent<exSprite>();
		// The HP gauge switches to the enemy_hpgauge_r sprite.
		int _SpriteIndex = _sprite.atlas.GetIndexByName( "enemy_hpgauge_r" );
		_sprite.SetSprite( _sprite.atlas, _SpriteIndex, false );
		_sprite.Commit();
		
		//絵画変更
		Material mat = EnemyCard.renderer.material;
		// An additive shader with a black base, pulsed toward dark red below, makes the card glow.
		mat.shader = Shader.Find("Custom/CardCharaAdd");
		mat.color = Color.black;
		EnemyCard.renderer.material = mat;
		
		// The _Color value ping-pongs over 1 s until another tween on the card replaces it.
		iTween.ColorTo (EnemyCard, iTween.Hash ("color", new Color (0.3f, 0, 0), "namedcolorvalue", "_Color", "time", 1.00f, "easetype", iTween.EaseType.easeInOutSine, "looptype", iTween.LoopType.pingPong, "includechildren", false));
		
		// Only a fresh change shows the aura, sound and banner.
		if (isResume == false) {
			angryEffect = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/Effect/enemy/eff_enemy_aura_angry"));
			angryEffect.transform.parent = this.transform;
			Utils.InitTransform(angryEffect.transform);
			angryEffect.transform.localPosition = new Vector3(0, -1.5f, 0);
			
			if (EL_Singleton<SoundManager>.GetInstance().IsPlayingSE(SoundManager.SE.Atk_F_Big) == false) {
				EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Atk_F_Sp_Big, -1);
			}
			
			// The aura is destroyed after 2.6 s, which is when IsFinishAngryEffect starts
			// returning true.
			Destroy(angryEffect, 2.6f);
			
			GameObject o = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/Effect/enemy/EnemySkillName"));
			EnemySkillEffect p = o.GetComponent<EnemySkillEffect>();
			p.SetTarget(this.transform);
			p.SetText(GameString.GetString("ENEMY_ANGRY_MODE"));
			Destroy(p.gameObject, 1);
		}
	}

	//怒りエフェクト終わったん
	public bool IsFinishAngryEffect() {
		// Unity's null comparison is true after the aura's timed Destroy, so this flips once the
		// effect is gone.
		return (angryEffect == null);
	}

	public void ChangeAngryAttr() {
		if (ai != null) {
			// An angryAttr of -1 keeps the current attribute.
			if (ai.data.angryAttr != -1) {
				param.attr = ai.data.angryAttr;
			}
		}
	}

	public void ChangeAttr(int newAttr) {
		if (param.attr != newAttr) {
			param.attr = newAttr;
		}
	}

	public void Resurrection_us() {
		// Only acts on an enemy that IsDead reports as dead.
		if (this.IsDead() ) {
			// マスクを入れているので一度大きさを復元
			EnemyCard.transform.localScale = new Vector3( 0.0135f, 0.0135f, 1 );

			// Reactivates the children hidden during Disable and returns to Idle.
			Utils.DeactivateChildren(this.gameObject, true);
			this.state = State.Idle;

			// The card starts at 0.0135 scale and grows to 1 over 0.3 s.
			iTween.ScaleTo(EnemyCard, iTween.Hash("scale", new Vector3(1, 1, 1), "islocal", true, "time", 0.3f, "easetype", iTween.EaseType.easeInOutQuad));
		}
	}

	//===========================================================
	//! 敵のスキルを発生させるかどうかの処理。
	//===========================================================
	public bool HasSkillValidTarget(Character[] characters, SkillTargetOption option) {
		// Checks that the skill would have a valid target without running it; null skill means no.
		EnemySkillData skill = param.skill;
		if (param.skill == null) {
			return false;
		}
		
		//ターゲットパーティ取得
		Character[] party = null;
		// SkillOnly ignores the caller's list and checks every card and enemy.
		switch (option) {
		case SkillTargetOption.SkillAndAI:
		case SkillTargetOption.AIOnly:
			party = characters;
			break;
		case SkillTargetOption.SkillOnly:
			List<Character> list = new List<Character>();
			list.AddRange(EL_Singleton<DeckManager>.GetInstance().cards.ToArray());
			list.AddRange(EL_Singleton<EnemyManager>.GetInstance().enemys);
			party = list.ToArray();
			break;
		}
		
		EnemySkillData.Type skillType = (EnemySkillData.Type)param.skill.type;
		Enemy[] enemys = this.CharactersToEnemys(party, true);
		Card[] cards = this.CharactersToCards(party, true);
		
		// Skill attributes are combined into a bit mask and tested against each target's
		// attribute.
		int attr = Utils.ToAttr(skill.fire, skill.thunder, skill.water);
		
		switch (skillType) {
		//味方系
		case EnemySkillData.Type.Recover:
		case EnemySkillData.Type.Guard:
			
			// Recover and Guard need a living enemy whose attribute is in the mask, unless the AI
			// decides.
			if (enemys.Length <= 0) {
				//そもそもターゲットが存在しないので、NG
				return false;
			}
			
			//AI判定の場合属性チェック不要
			if (option == SkillTargetOption.AIOnly) {
				return true;
			}
			
			//ビットにしているので、実行可能な属性の場合trueを返す
			foreach (Enemy enemy in enemys) {
				if (Utils.ContainsAttr(attr, enemy.GetAttr())) {
					return true;
				}
			}
			
			break;
			
		case EnemySkillData.Type.Resurrection:
			
			//キャラクター一覧から死亡のエネミー一覧を取得する
			enemys = DieCharactersToEnemys_us(party);
			
			// Resurrection looks at dead enemies from EnemyManager and needs at least one with a
			// matching attribute.
			if (enemys.Length <= 0) {
				//そもそもターゲットが存在しないので、NG
				return false;
			}
			
			//AI判定の場合属性チェック不要
			if (option == SkillTargetOption.AIOnly) {
				return true;
			}
			
			//ビットにしているので、実行可能な属性の場合trueを返す
			foreach (Enemy enemy in enemys) {
				
				if (Utils.ContainsAttr(attr, enemy.GetAttr())) {
					return true;
				}
			}
			break;
		//敵
		case EnemySkillData.Type.MultipleAttack:
		case EnemySkillData.Type.HPRatioAttack:
		case EnemySkillData.Type.Poison:
			
			// Multi-hit, HP-ratio and poison skills only need a living card.
			if (cards.Length <= 0) {
				return false;
			}
			
			return true;
			
		case EnemySkillData.Type.WeakenAttribute:
		case EnemySkillData.Type.StunPlayer:
		case EnemySkillData.Type.SkillStunPlayer:
		
			// Debuffs and stuns need a living card whose attribute is in the mask, unless the AI
			// decides.
			if (cards.Length <= 0) {
				return false;
			}
			
			//AI判定の場合属性チェック不要
			if (option == SkillTargetOption.AIOnly) {
				return true;
			}
			
			//ビットにしているので、実行可能な属性の場合trueを返す
			foreach (Card card in cards) {
				if (Utils.ContainsAttr(attr, card.GetAttr())) {
					return true;
				}
			}
			
			break;
		//自分:
		case EnemySkillData.Type.AttackCounter:
		case EnemySkillData.Type.SkillCounter:
		case EnemySkillData.Type.ChargeUp:
			
			// Self-buffs count only if this enemy is among the living enemies.
			if (enemys.Length <= 0) {
				return false;
			}
			
			foreach (Enemy enemy in enemys) {
				if (enemy == this) {
					return true;
				}
			}
			
			return false;
	
		}
		
		return false;
	}

	//スキルを設定する
	public void SetupSkill(Character[] characters, SkillTargetOption  option) {
		// Skill entry point; does nothing when the enemy has no skill.
		if (param.skill == null) {
			return;
		}
		
		SkillArgs args = new SkillArgs();
		args.option = option;
		// The target list follows the same option rules as HasSkillValidTarget.
		switch (option) {
		case SkillTargetOption.SkillAndAI:
		case SkillTargetOption.AIOnly:
			args.characters = characters;
			break;
		case SkillTargetOption.SkillOnly:
			List<Character> list = new List<Character>();
			list.AddRange(EL_Singleton<DeckManager>.GetInstance().cards.ToArray());
			list.AddRange(EL_Singleton<EnemyManager>.GetInstance().enemys);
			args.characters = list.ToArray();
			break;
		}
		
		EnemySkillData.Type skillType = (EnemySkillData.Type)param.skill.type;

        // Every branch starts a coroutine that switches to Skill and ends in SkillFinish; unknown
        // types do nothing.
        switch (skillType) {
		//回復
		case EnemySkillData.Type.Recover:
			this.SetupRecoverSkill(args);
			break;
		//複数攻撃
		case EnemySkillData.Type.MultipleAttack:
			this.SetupMultipleAttackSkill(args);
			break;
		//割合
		case EnemySkillData.Type.HPRatioAttack:
			this.SetupHPRatioAttackSkill(args);
			break;
		//属性低下
		case EnemySkillData.Type.WeakenAttribute:
			this.SetupWeakenAttributeSkill(args);
			break;
		//スタン
		case EnemySkillData.Type.StunPlayer:
			this.SetupStunPlayerSkill(args);
			break;
		case EnemySkillData.Type.SkillStunPlayer:
			this.SetupSkillStunPlayerSkill(args);
			break;
		//シールド
		case EnemySkillData.Type.Guard:
			this.SetupGuardSkill(args);
			break;

		case EnemySkillData.Type.AttackCounter:
			this.SetupAttackCounterSkill(args);
			break;
		
		case EnemySkillData.Type.SkillCounter:
			this.SetupSkillCounterSkill(args);
			break;
		case EnemySkillData.Type.ChargeUp:
			this.SetupChargeUpSkill(args);
			break;
		case EnemySkillData.Type.Poison:
			this.SetupPoisonSkill(args);
			break;

		case EnemySkillData.Type.Resurrection:
			this.SetupResurrectionSkill_us( args );
			break;
		}
	}

	private void SetupRecoverSkill(SkillArgs args) {
		// Stopping by name first keeps only one instance running; the string overload is used so
		// StopCoroutine can find it.
		StopCoroutine("_SetupRecoverSkill");
		StartCoroutine("_SetupRecoverSkill", args);
	}

	private IEnumerator _SetupRecoverSkill(SkillArgs args) {
		EnemySkillData skill = param.skill;

		// Skill blocks Update's other branches until SkillFinish restores Idle.
		state = State.Skill;

		// Waits the 0.5 s skill banner and aura before healing.
		yield return StartCoroutine("SkillInvokeEffect");

		int targetNum = skill.targetNum;
		// An AI decision heals as many as it passed; otherwise target type 0 or a non-positive
		// count ends the skill with no heal.
		if (args.option == SkillTargetOption.AIOnly) {
			targetNum = args.characters.Length;
		} else if (skill.target == 0 || skill.targetNum <= 0) { //targetNum 0以下で止めてた
			SkillFinish();
			yield break;
		}	

		// The enemy version of GetTargets always includes this enemy.
		Enemy[] targets = this.GetTargets(CharactersToEnemys(args.characters, true), targetNum);
		foreach (Enemy target in targets) {
			if (target == null) {
				continue;
			}

			int attr = Utils.ToAttr(skill.fire, skill.thunder, skill.water);

			// Without the AI, dead targets and targets whose attribute is not in the mask are
			// skipped.
			if ( args.option != SkillTargetOption.AIOnly &&
				( target.param.currentHp <= 0 || !Utils.ContainsAttr(attr, target.GetAttr()) ) ) {
				continue;
			}

			// paramType 1 heals a share of max HP: 10000 with param1 20 heals 2000; otherwise
			// param1 is a flat amount.
			if (skill.paramType == 1) {
				float recover = target.param.hp * (skill.param1 / 100f);
				target.RecoverHP((int)recover);
			} else {
				target.RecoverHP(skill.param1);
			}
		}

		SkillFinish();
	}

	private void SetupResurrectionSkill_us(SkillArgs args) {
		StopCoroutine("_SetupResurrectionSkill_us");
		StartCoroutine("_SetupResurrectionSkill_us", args);
	}

	/// <summary>
	/// Targets are picked before the banner, so a skill with no dead enemy ends quietly without
	/// showing it.
	/// </summary>
	private IEnumerator _SetupResurrectionSkill_us(SkillArgs args) {
		EnemySkillData skill = param.skill;

		state = State.Skill;

		int targetNum = skill.targetNum;
		if (args.option == SkillTargetOption.AIOnly) {
			targetNum = args.characters.Length;
		} else if (skill.target == 0 || skill.targetNum <= 0) { //targetNum 0以下で止めてた
			SkillFinish();
			yield break;
		}

		Enemy[] targets = this.GetTargets_us(DieCharactersToEnemys_us(args.characters), targetNum);
		// No dead enemy to revive ends the skill at once.
		if (targets.Length <= 0) {
			SkillFinish();
			yield break;
		}

		yield return StartCoroutine("SkillInvokeEffect");

		foreach (Enemy target in targets) {
			if (target == null) {
				continue;
			}

			int attr = Utils.ToAttr(skill.fire, skill.thunder, skill.water);

			// Without the AI, living targets and those with a non-matching attribute are skipped.
			if ( args.option != SkillTargetOption.AIOnly &&
				( 0 < target.param.currentHp || !Utils.ContainsAttr(attr, target.GetAttr()) ) ) {
				continue;
			}

			// HPが戻る前に死亡演出のPrefab削除
			target.Resurrection_us();

			// Resurrection_us has already reactivated the body; this heal is drawn with the larger
			// cure effect.
			if (skill.paramType == 1) {
				float recover = target.param.hp * ( skill.param1 / 100f );
				target.RecoverHP((int)recover, true);
			} else {
				target.RecoverHP(skill.param1, true);
			}
		}

		SkillFinish();
	}

	private void SetupMultipleAttackSkill(SkillArgs args) {
		StopCoroutine("_SetupMultipleAttackSkill");
		StartCoroutine("_SetupMultipleAttackSkill", args);
	}

	/// <summary>
	/// Multi-hit skill: param1 volleys 0.3 s apart, waiting at the end for every projectile to
	/// land.
	/// </summary>
	private IEnumerator _SetupMultipleAttackSkill(SkillArgs args) {
		EnemySkillData skill = param.skill;

		//単体スキル？
		if (skill.target == 1) {
			// Target type 1 ends at once without entering the Skill state.
			SkillFinish();
			yield break;
		}
		
		state = State.Skill;
		
		yield return StartCoroutine("SkillInvokeEffect");
			
		// Raised per projectile and lowered in its callback; the final loop waits until it reaches
		// zero.
		int effectCount = 0;
		Card[] baseTargets = this.CharactersToCards(args.characters, true);
		// param3 0 picks new targets each volley; otherwise the first picks are kept and dropped
		// as they die.
		if (skill.param3 == 0) {
			for (int i = 0; i < skill.param1; i ++) {
				//ターゲット決め
				Card[] targets = GetTargets(baseTargets, skill.targetNum);
				if (targets == null || targets.Length <= 0) {
					break;
				}
				foreach (Card target in targets) {
					
					effectCount ++;
					
					//攻撃効果
					SkillAttackEffect(target, null, (card, foo) => {
						
						//ダメージ計算
						float percentageUp = (skill.param2 / 100f);
						float rand = UnityEngine.Random.Range(0.9f, 1.1f);
						// param1 is both the number of volleys and the second argument to the
						// damage formula, with param2 as a percentage bonus.
						int damage = Utils.CaluculatePlayerDamage(param.attack, skill.param1, percentageUp, 0, param.attr, card.GetAttr(), rand);
				
						//ダメージ
						card.AddDamage(param.attr, damage, false, true);
						
						effectCount --;
					});
				}
				
				//連続間隔なので
				yield return new WaitForSeconds(0.3f);
			}

		} else {
			//ターゲットは決め打ちここで
			List<Card> targets = new List<Card>(GetTargets(baseTargets, skill.targetNum));
			for (int i = 0; i < skill.param1; i ++) {
				
				// The index only moves forward when nothing was removed, so dead targets can be
				// dropped while walking.
				for (int j = 0; j < targets.Count; ) {
					Card target = targets[j];
					if (target.param.currentHp <= 0) {
						targets.Remove(target);
					} else {
						j ++;
					}
				}
				
				if (targets.Count == 0) {
					break;
				}
				
				foreach (Card target in targets) {
					
					effectCount ++;
					
					//攻撃効果
					SkillAttackEffect(target, null, (card, foo) => {
						
                        //ダメージ計算
                        float percentageUp = (skill.param2 / 100f);
						float rand = UnityEngine.Random.Range(0.9f, 1.1f);
						int damage = Utils.CaluculatePlayerDamage(param.attack, skill.param1, percentageUp, 0, param.attr, card.GetAttr(), rand);

						//ダメージ
						card.AddDamage(param.attr, damage, false, true);
						
						effectCount --;
					});
				}
				
				//連続間隔
				yield return new WaitForSeconds(0.3f);
			}
		}
		
		//終了同期
		while (effectCount > 0) {
			// Waits frame by frame until every callback has lowered the count.
			yield return null;
		}
		
		SkillFinish();
    }

	private void SetupHPRatioAttackSkill(SkillArgs args) {
		StopCoroutine("_SetupHPRatioAttackSkill");
		StartCoroutine("_SetupHPRatioAttackSkill", args);
	}

	/// <summary>
	/// Takes param1 percent of each target's current HP, rounded up: 1234 HP at 50% is 617.
	/// </summary>
	private IEnumerator _SetupHPRatioAttackSkill(SkillArgs args) {
		EnemySkillData skill = param.skill;

		state = State.Skill;
		
		yield return StartCoroutine("SkillInvokeEffect");
		
		// AI decisions allow as many targets as were passed in.
		int targetNum = skill.targetNum;
		if (args.option == SkillTargetOption.AIOnly) {
			targetNum = args.characters.Length;
		}
		
		Card[] targets = this.GetTargets(CharactersToCards(args.characters, true), targetNum);
		int effectCount = 0;
		foreach (Card target in targets) {
			
			effectCount ++;

			//攻撃効果
			float damage = ((int)target.param.currentHp * (skill.param1 / 100f));

			// Chain per target: projectile lands, sound, 1.6 s gravity effect, then attributeless
			// damage, after which the count drops.
			HPRatioAttackEffect(target, Mathf.CeilToInt(damage), (card, _damage) => {
				if (EL_Singleton<SoundManager>.GetInstance().IsPlayingSE(SoundManager.SE.SpecialSkill_PercentAttack) == false) {
					EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.SpecialSkill_PercentAttack, -1);
				}
				HPRatioAttackDamageEffect(card, (int)_damage, (targetCard, __damage) => {
					card.AddDamage(-1, __damage, true, true);

					effectCount --;
				});
			});
		}
		
		//処理終了を待つ
		while (effectCount > 0) {
			yield return null;
		}
		
		SkillFinish();
    }

	private void HPRatioAttackDamageEffect(Card target, int damage, Action<Card, int> callback) {
		StartCoroutine( _HPRatioAttackDamageEffect(target, damage, callback) );
	}

	private IEnumerator _HPRatioAttackDamageEffect(Card target, int damage, Action<Card, int> callback) {
		
		// The effect is parented to the card body, drawn at 1.5 scale, and waits 1.6 s before the
		// callback.
		GameObject ef = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/Effect/enemy/eff_dmg_gravide"));
		ef.transform.parent = target.CardBody.transform;
		ef.transform.localPosition = new Vector3(0, 0, -0.1f);
		ef.transform.localScale = new Vector3(1.5f, 1.5f, 1);
		ef.transform.rotation = this.transform.rotation;
		
		yield return new WaitForSeconds(1.6f);
		
		callback(target, damage);
		
	}

	private void SetupWeakenAttributeSkill(SkillArgs args) {
		StopCoroutine("_SetupWeakenAttributeSkill");
		StartCoroutine("_SetupWeakenAttributeSkill", args);
	}

	/// <summary>
	/// Lowers card attributes: balls fly to matching living cards, then each gets the
	/// WeakenAttribute buff.
	/// </summary>
	private IEnumerator _SetupWeakenAttributeSkill(SkillArgs args) {
		EnemySkillData skill = param.skill;

		state = State.Skill;
		
		yield return StartCoroutine("SkillInvokeEffect");
		
		List<Card> targets = new List<Card>(CharactersToCards(args.characters, true));
		if (targets.Count <= 0) {
			SkillFinish();
			yield break;
		}
		
		// Without the AI, cards whose attribute is not in the mask are removed.
		if (args.option != SkillTargetOption.AIOnly) {
			//ターゲットに出来る属性かチェックする
			for (int i = 0; i < targets.Count; ) {
				Card target = targets[i];
				
				//ビットにしているので、実行可能な属性の場合trueを返す
				if (Utils.ContainsAttr(Utils.ToAttr(skill.fire, skill.thunder, skill.water), target.GetAttr()) == false) {
					targets.Remove(target);
				} else {
					i ++;
				}
			}
		}
		
		int effectCount = 0;
		foreach (Card target in targets) {
			effectCount ++;
			
			//攻撃効果
			SkillBallEffect(target, null, (_target, foo) => {
				if (EL_Singleton<SoundManager>.GetInstance().IsPlayingSE(SoundManager.SE.WeakenAttribute) == false) {
					EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.WeakenAttribute, -1);
				}
				
				// param2 picks the weakened attribute for both the icon and the buff; param1 is
				// the value, paramType its kind and param3 the turn count.
				WeakenAttributeEffect(_target, skill.param2, (__target) => {
					__target.SetupBuff(Card.BuffType.WeakenAttribute, skill.param1, skill.paramType, skill.param2, skill.param3);
					effectCount --;
				});
			});
		}
		
		while (effectCount > 0) {
			yield return null;
		}
		
		SkillFinish();
	}

	private void WeakenAttributeEffect(Card target, int attr, Action<Card> callback) {
		StartCoroutine( _WeakenAttributeEffect(target, attr, callback) );
	}

	private IEnumerator _WeakenAttributeEffect(Card target, int attr, Action<Card> callback) {
		
		GameObject ef = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/Effect/enemy/eff_dmg_ele_down"));
		ef.transform.parent = target.CardBody.transform;
		ef.transform.localPosition = new Vector3(0, -25, -0.1f);
		ef.transform.localScale = Vector3.one;
		ef.transform.rotation = this.transform.rotation;
		
		Transform iconTransfrom = ef.transform.FindChild("ico_element");
		if (iconTransfrom != null) {
			exSprite icon = iconTransfrom.GetComponent<exSprite>();
			exAtlas atlas = icon.atlas;
			// attr is 1-based here, so attribute 1 reads WEAKEN_ATTRIBUTE_FILENAME[0].
			icon.SetSprite(atlas, atlas.GetIndexByName("genre_Sphere" + Consts.WEAKEN_ATTRIBUTE_FILENAME[attr - 1]), false);
			icon.Commit();
		}

		// The buff is applied 1 s after the icon appears.
		yield return new WaitForSeconds( 1f );

		callback( target );
	}
	
	private void SetupStunPlayerSkill(SkillArgs args) {
		StopCoroutine("_SetupStunPlayerSkill");
		StartCoroutine("_SetupStunPlayerSkill", args);
	}
	
	/// <summary>
	/// Stun: matching living cards, limited to targetNum outside AI mode, get a Stun buff lasting
	/// param1 turns.
	/// </summary>
	private IEnumerator _SetupStunPlayerSkill(SkillArgs args) {
		EnemySkillData skill = param.skill;

		state = State.Skill;
		
		yield return StartCoroutine("SkillInvokeEffect");
		
		List<Card> targets = new List<Card>(CharactersToCards(args.characters, true));
		if (targets.Count <= 0) {
			SkillFinish();
			yield break;
		}
		
		// The attribute filter and count limit apply only outside AI mode.
		if (args.option != SkillTargetOption.AIOnly) {
			
			//ターゲットに出来る属性かチェックする
			for (int i = 0; i < targets.Count; ) {
				Card target = targets[i];
				
				//ビットにしているので、実行可能な属性の場合trueを返す
				if (Utils.ContainsAttr(Utils.ToAttr(skill.fire, skill.thunder, skill.water), target.GetAttr()) == false) {
					targets.Remove(target);
				} else {
					i ++;
				}
			}
			//ターゲット数制限
			if (targets.Count > skill.targetNum) {
				// Provoking cards are preferred when the count is cut.
				Card[] targetArray = GetTargets(targets.ToArray(), skill.targetNum);
				targets.Clear();
				targets.AddRange(targetArray);
			}
		}
		
		int effectCount = 0;
		foreach (Card target in targets) {
			effectCount ++;
			
			//攻撃効果
			SkillBallEffect(target, null, (_target, foo) => {
				
				if (EL_Singleton<SoundManager>.GetInstance().IsPlayingSE(SoundManager.SE.WeakenAttribute) == false) {
					EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.WeakenAttribute, -1);
				}

				// Value, value type and attribute are 0; only the turn count matters.
				_target.SetupBuff(Card.BuffType.Stun, 0, 0, 0, skill.param1);

				effectCount --;
			});
		}
		
		//サウンド効果
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.ZoomIn, -1);
		
		while (effectCount > 0) {
			yield return null;
		}
		
		// A 0.5 s pause after the last buff before the skill ends.
		yield return new WaitForSeconds(0.5f);
		
		SkillFinish();
	}

	private void SetupSkillStunPlayerSkill(SkillArgs args) {
		StopCoroutine("_SetupSkillStunPlayerSkill");
		StartCoroutine("_SetupSkillStunPlayerSkill", args);
	}

	/// <summary>
	/// Same flow as the stun skill, but it applies SkillStun.
	/// </summary>
	private IEnumerator _SetupSkillStunPlayerSkill(SkillArgs args) {
		EnemySkillData skill = param.skill;
		
		state = State.Skill;
		
		yield return StartCoroutine("SkillInvokeEffect");
		
		List<Card> targets = new List<Card>(CharactersToCards(args.characters, true));
		if (targets.Count <= 0) {
			SkillFinish();
			yield break;
		}
		
		if (args.option != SkillTargetOption.AIOnly) {
			
			//ターゲットに出来る属性かチェックする
			for (int i = 0; i < targets.Count; ) {
				Card target = targets[i];
				
				//ビットにしているので、実行可能な属性の場合trueを返す
				if (Utils.ContainsAttr(Utils.ToAttr(skill.fire, skill.thunder, skill.water), target.GetAttr()) == false) {
					targets.Remove(target);
				} else {
					i ++;
				}
			}
			//ターゲット数制限
			if (targets.Count > skill.targetNum) {
				// Provoking cards are preferred when the count is cut.
				Card[] targetArray = GetTargets(targets.ToArray(), skill.targetNum);
				targets.Clear();
				targets.AddRange(targetArray);
			}
		}
		
		int effectCount = 0;
		foreach (Card target in targets) {
			effectCount ++;
			
			//攻撃効果
			SkillBallEffect(target, null, (_target, foo) => {
				
				if (EL_Singleton<SoundManager>.GetInstance().IsPlayingSE(SoundManager.SE.WeakenAttribute) == false) {
					EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.WeakenAttribute, -1);
				}
				
				// param1 is the turn count of the SkillStun buff.
				_target.SetupBuff(Card.BuffType.SkillStun, 0, 0, 0, skill.param1);
				
				effectCount --;
			});
		}
		
		//サウンド効果
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.ZoomIn, -1);
		
		while (effectCount > 0) {
			yield return null;
		}
		
		yield return new WaitForSeconds(0.5f);
		
		SkillFinish();
	}

	private void SetupGuardSkill(SkillArgs args) {
		StopCoroutine("_SetupGuardSkill");
		StartCoroutine("_SetupGuardSkill", args);
	}

	/// <summary>
	/// Shields every living enemy whose attribute is in the mask: effect first, then the buffs
	/// after 1 s.
	/// </summary>
	private IEnumerator _SetupGuardSkill(SkillArgs args) {
		EnemySkillData skill = param.skill;

		state = State.Skill;
		
		yield return StartCoroutine("SkillInvokeEffect");
		
		Enemy[] enemys = EL_Singleton<EnemyManager>.GetInstance().enemys;

		// The mask chooses which enemies get shields; guardAttr below chooses which hit attributes
		// are blocked.
		int attr = Utils.ToAttr(skill.fire, skill.thunder, skill.water);
		
		// param1 is the amount, paramType percent or flat, param2 the blocked attribute mask and
		// param3 the turn count.
		int guardValue = skill.param1;
		int guardType = skill.paramType;
		int guardAttr = skill.param2;
		int guardTurn = skill.param3;

		// Skips empty slots, enemies without data and dead enemies.
		foreach (Enemy enemy in enemys) {
			if (enemy == null) {
				continue;
			}

			if (enemy.param == null) {
				continue;
			}

			if (enemy.param.currentHp <= 0) {
				continue;
			}

			if (Utils.ContainsAttr(attr, enemy.param.attr) == false) {
				continue;
			}
			
			// The large shield effect shows the blocked attributes through AttrIconHelper.
			GameObject ef = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/Effect/enemy/eff_enemy_shield_big"));
			ef.transform.parent = enemy.transform;
			ef.transform.localPosition = new Vector3(0, 0, -0.1f);

			// 穴開くのでスプライト切り分けるか、マテリアルで合成モード変更
			ef.transform.localScale = new Vector3(0.02584595f, 0.02584595f, 1);

			ef.transform.rotation = enemy.transform.rotation;
			ef.GetComponent<AttrIconHelper>().SetAttribute(guardAttr);
		}

		yield return new WaitForSeconds(1f);

		// Checks the same conditions again after the wait, so an enemy that died meanwhile gets no
		// buff.
		foreach (Enemy enemy in enemys) {
			if (enemy == null) {
				continue;
			}

			if (enemy.param == null) {
				continue;
			}
			
			if (enemy.param.currentHp <= 0) {
				continue;
			}
			
			if (Utils.ContainsAttr(attr, enemy.param.attr) == false) {
				continue;
			}

			// Guard goes through SetupBuff, so an older guard on that enemy is replaced.
			enemy.SetupBuff(Enemy.BuffType.Guard, guardValue, guardType, guardAttr, guardTurn);
		}
		
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Shield, -1);
		
		SkillFinish();
	}

	private void SetupAttackCounterSkill(SkillArgs args) {
		StopCoroutine("_SetupAttackCounterSkill");
		StartCoroutine("_SetupAttackCounterSkill", args);
	}

	/// <summary>
	/// Gives this enemy an AttackCounter buff after the shield effect.
	/// </summary>
	private IEnumerator _SetupAttackCounterSkill(SkillArgs args) {
		EnemySkillData skill = param.skill;

		state = State.Skill;
		
		yield return StartCoroutine("SkillInvokeEffect");
		
		GameObject ef = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/Effect/enemy/eff_enemy_counter_atk"));
		ef.transform.parent = transform;
		ef.transform.localPosition = new Vector3(0, 0, -0.1f);
		ef.transform.localScale = Vector3.one;
		ef.transform.rotation = transform.rotation;
		
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Shield, -1);
		
		// The buff lands 0.35 s after the effect starts, then 0.5 s more before the skill ends.
		yield return new WaitForSeconds(0.35f);
		
		// param1 is the counter value, paramType percent or flat, and param2 the turn count.
		int counterValue = skill.param1;
		int counterType = skill.paramType;
		int turn = skill.param2;
		SetupBuff(Enemy.BuffType.AttackCounter, counterValue, counterType, 0, turn);
		
		yield return new WaitForSeconds(0.5f);
		
		SkillFinish();
	}

	private void SetupSkillCounterSkill(SkillArgs args) {
		StopCoroutine("_SetupSkillCounterSkill");
		StartCoroutine("_SetupSkillCounterSkill", args);
	}

	/// <summary>
	/// Same as the attack counter but for skills, with no extra delay before the buff.
	/// </summary>
	private IEnumerator _SetupSkillCounterSkill(SkillArgs args) {
		EnemySkillData skill = param.skill;

		state = State.Skill;
		
		yield return StartCoroutine("SkillInvokeEffect");
		
		GameObject ef = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/Effect/enemy/eff_enemy_counter_skill"));
		ef.transform.parent = transform;
		ef.transform.localPosition = new Vector3(0, 0, -0.1f);
		ef.transform.localScale = Vector3.one;
		ef.transform.rotation = transform.rotation;
		
		// Same mapping as the attack counter: param1 value, paramType kind, param2 turns.
		int counterValue = skill.param1;
		int counterType = skill.paramType;
		int turn = skill.param2;
		SetupBuff(Enemy.BuffType.SkillCounter, counterValue, counterType, 0, turn);
		
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Shield, -1);
		
		yield return new WaitForSeconds(0.5f);
		
		SkillFinish();
	}

	private void SetupChargeUpSkill(SkillArgs args) {
		StopCoroutine("_SetupChargeUpSkill");
		StartCoroutine("_SetupChargeUpSkill", args);
	}

	/// <summary>
	/// ChargeUp boosts the next attack; SetupAction then skips the AI for a plain attack.
	/// </summary>
	private IEnumerator _SetupChargeUpSkill(SkillArgs args) {
		EnemySkillData skill = param.skill;

		state = State.Skill;
		
		yield return StartCoroutine("SkillInvokeEffect");
		
		GameObject ef = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/Effect/enemy/eff_enemy_powerin"));
		ef.transform.parent = transform;
		ef.transform.localPosition = new Vector3(0, 0, -0.1f);
		ef.transform.localScale = new Vector3(0.03f, 0.03f, 1);
		ef.transform.rotation = transform.rotation;
		
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Gacha10Len_Break, -1);
		
		// The buff lands after the 1.6 s power-in effect.
		yield return new WaitForSeconds(1.6f);
		
		int chargeUpValue = skill.param1;
		int chargeUpType = skill.paramType;
		// int.MaxValue turns keep the per-turn decrement from removing it; OnAttackFinished
		// removes it after the next attack.
		SetupBuff(Enemy.BuffType.ChargeUp, chargeUpValue, chargeUpType, 0, int.MaxValue);
		
		SkillFinish();
	}

	private void SetupPoisonSkill(SkillArgs args) {
		StopCoroutine("_SetupPoisonSkill");
		StartCoroutine("_SetupPoisonSkill", args);
	}

	/// <summary>
	/// Poisons targets after their balls land, using the same target count rules as Recover.
	/// </summary>
	private IEnumerator _SetupPoisonSkill(SkillArgs args) {
		EnemySkillData skill = param.skill;

		state = State.Skill;
		
		yield return StartCoroutine("SkillInvokeEffect");
		
		int targetNum = skill.targetNum;
		if (args.option == SkillTargetOption.AIOnly) {
			targetNum = args.characters.Length;
		} else if (skill.target == 1 || skill.targetNum <= 0) {
			// Outside AI mode, target type 1 or a non-positive count ends the skill without
			// effect.
			SkillFinish();
			yield break;
		}
		
		Card[] targets = this.GetTargets(CharactersToCards(args.characters, true), targetNum);
		// With no living cards the skill ends without sound or buff.
		if (targets.Length > 0) {
			int effectCount = 0;
			foreach (Card target in targets) {
				
				effectCount ++;

				// Each landing spawns a poison effect on the card; the buff comes later for all
				// targets at once.
				SkillBallEffect(target, null, (_target, foo) => {
					GameObject ef = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/Effect/enemy/eff_enemy_poison"));
					ef.transform.parent = _target.transform;
					ef.transform.localPosition = new Vector3(0, 0, -0.1f);
					ef.transform.localScale = Vector3.one;
					ef.transform.rotation = transform.rotation;
					effectCount --;
				});
			}
			// Waits until every ball has landed before the sound.
			while (effectCount > 0) {
				yield return null;
			}
			
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Poison, -1);
			
			yield return new WaitForSeconds(1);
			
			// After 1 s every chosen card is poisoned with param1, paramType and param3, whether
			// or not it is still alive.
			foreach (Card card in targets) {
				card.SetupBuff(Card.BuffType.Poison, skill.param1, skill.paramType, (int)Card.PoisonAttribute.Trap, skill.param3);
			}
			
			yield return new WaitForSeconds(0.5f);
		}
		
		SkillFinish();
	}

	//===========================================================
	//! スキルの演出を見せます
	//===========================================================
	private IEnumerator SkillInvokeEffect() {
		// Shows the aura and the skill name for 0.5 s; the name text is looked up with the key
		// ENEMY_SKILL_ plus the skill type's enum name.
		GameObject ef = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/Effect/enemy/eff_enemy_skill"));
		ef.transform.parent = transform;
		ef.transform.localPosition = new Vector3(0, 0, -0.1f);
		ef.transform.localScale = new Vector3(0.015f, 0.015f, 1);
		ef.transform.rotation = transform.rotation;
		
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.SpecialSkill, -1);
		
		//スキル名演出
		GameObject nameObject = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/Effect/enemy/EnemySkillName"));
		EnemySkillEffect name = nameObject.GetComponent<EnemySkillEffect>();
		name.SetTarget(this.transform);
		// The enum name builds the key, so renaming an EnemySkillData.Type value changes which
		// string is shown.
		name.SetText(GameString.GetString("ENEMY_SKILL_" + (EnemySkillData.Type)param.skill.type ));
		Destroy(name.gameObject, 1);
		
		// Callers that yield on this wait 0.5 s; the name banner lives 1 s.
		yield return new WaitForSeconds(0.5f);
		
		Destroy(ef);
	}

	//カウンター時の行動演出
	private IEnumerator SkillInvokeEffect(string skillname) {
		// Counter version: same aura and banner, but the caller supplies the text; DoCounter
		// starts it without waiting.
		GameObject ef = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/Effect/enemy/eff_enemy_skill"));
		ef.transform.parent = transform;
		ef.transform.localPosition = new Vector3(0, 0, -0.1f);
		ef.transform.localScale = new Vector3(0.015f, 0.015f, 1);
		ef.transform.rotation = transform.rotation;
		
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.SpecialSkill, -1);
		
		//スキル名演出
		GameObject nameObject = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/Effect/enemy/EnemySkillName"));
		EnemySkillEffect name = nameObject.GetComponent<EnemySkillEffect>();
		name.SetTarget(this.transform);
		// The text comes from DoCounter's string table lookup.
		name.SetText(skillname);
		Destroy(name.gameObject, 1f);
		
		yield return new WaitForSeconds(0.5f);
		
		Destroy(ef);
	}

	//===========================================================
	//! スキル実行完了チェック
	//===========================================================
	private void SkillFinish() {
		// Same reset as OnAttackFinished except that ChargeUp stays, so a charge survives skill
		// turns.
		param.status &= ~Status.Slowly;
		param.currentTurn = param.turn;
		this.RefreshAttackTurnSpr();
		state = State.Idle;
	}

	//スキルタイプ
	public enum SkillTargetOption {
		/// <summary>
		/// Chooses how HasSkillValidTarget and SetupSkill find targets: AIOnly skips the attribute
		/// checks and uses every passed character, and SkillOnly ignores the passed list.
		/// </summary>
		SkillAndAI,		//条件とAIの両方で可否判定
		SkillOnly,		//条件だけで可否判定
		AIOnly,			//AIだけで可否判定
	}
}
