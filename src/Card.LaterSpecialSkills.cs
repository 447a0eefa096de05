/*
 * Implements several card special skills as nested classes: a self-wounding attack and its party
 * variant, a repeated single-target meteor strike, regeneration and status recovery built on the
 * recover skill, and haste and quick buffs that draw ball lines to allied cards. Each class
 * overrides hooks of its base class. The attack skills step a small state machine in Action, and
 * each wait is a countdown reduced by Time.deltaTime. Skill numbers come from
 * pa.param.spSkillData, and damage and buffs are handed to the EnemyManager and DeckManager
 * singletons. Effect objects made in SetupAction are kept in fields so later states can fade or
 * destroy them.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class Card: Character
{
	#region specialskill
	//必殺：マゾックのカード生贄攻撃
	private class SpecialSkill_HPReduceAttack : SpecialSkill_Base
	{
		/// <summary>
		/// Steps of Action's state machine; a step runs only on a call where attackCounter has
		/// already reached zero.
		/// </summary>
		private enum AttackState
		{
			None,
			Attack,
			AttackWait,
			Damage,
			DamageWait,
			Finished,
		}
		/// <summary>
		/// Its integer value indexes the three-entry camera, magic circle and character position
		/// tables below.
		/// </summary>
		enum CameraType{
			Normal,
			Front,
			Jump,
			Max,
		}
		private CameraType _cameraType = CameraType.Normal;
		private AttackState attackState = AttackState.None;
		/// <summary>
		/// Seconds left before the next state step; SetupAction sets it to 0.25.
		/// </summary>
		private float attackCounter = 0.5f;

		/// <summary>
		/// Created in SetupAction, faded out in the Damage step and destroyed in OnReturn.
		/// </summary>
		private GameObject smoke = null;

		public SpecialSkill_HPReduceAttack(Card card ):base(card)
		{
			// The integer Random.Range excludes its upper bound, so only Normal (0) or Front (1)
			// is picked; Jump is never chosen here.
			_cameraType = (CameraType)UnityEngine.Random.Range(0,2);
		}
		
		protected override void MoveWindowStart()
		{
			MoveWindowStart(true);
		}
		
		protected override void MoveCardStart()
		{
			// Jump and any other value call nothing, so no card move is started.
			switch (_cameraType) {
			case CameraType.Normal:
				base.MoveCardStart (0.5f, 0.5f, new Vector3 (-90, 1860, -100));
					break;
			case CameraType.Front:
				base.MoveCardStart (0.5f, 0.5f, new Vector3 (60, 1760, -100));
					break;				
			default:
				break;
			}
		}
		
		protected override void MoveCameraStart()
		{
			float		time	= 1.5f;
			// pos, rot and enemyY are parallel tables indexed by the camera type; entries 0 and 2
			// are the same.
			Vector3[]	pos		= new Vector3[]{ new Vector3(8f,		5,		-7),						// 正面 
												new Vector3(-7f,		3,		-7.47f),					// 正面 
												new Vector3(8f,			5,		-7) };						// 正面 
			Vector3[]	rot		= new Vector3[]{ new Vector3(30,	-50,	0), 						// カメラの回転
												new Vector3(13.8f,	44.69f,	0), 						// カメラの回転
												new Vector3(30,		-50,	0) }; 						// カメラの回転
			
			float[]		enemyY	= new float[]{ -28,							// 敵の横回転値(キャラの位置)
											   50,
											   36};
			
			iTween.EaseType ease =iTween.EaseType.easeInOutExpo;
			
			// Camera move, camera rotation and enemy rotation share one time and ease, so they end
			// together.
			iTween.MoveTo(GameManager.GetInstance().BattleCamera.gameObject, iTween.Hash("position", pos[(int)_cameraType], "time", time, "easetype", ease));
			iTween.RotateTo(GameManager.GetInstance().BattleCamera.gameObject, iTween.Hash("rotation", rot[(int)_cameraType], "time", time, "easetype", ease));
			
			EnemyManager.GetInstance().RotateEnemy(enemyY[(int)_cameraType], time, ease);
		}
		
		protected override Vector3 GetMahoujinPos()
		{
			Vector3[] pos = { new Vector3( 2f,		-0.7f,	-3.5f ),		// 魔法陣のフェードイン位置（カメラから見たときのキャラクタの位置）
							  new Vector3(-1.11f,	-0.775f,  -3.05f),
							  new Vector3( 2f,		-0.7f,	-3.5f ) };
			
			// Same index as the camera, so the circle appears at the character's place as seen
			// from the chosen camera.
			return pos[(int)_cameraType];

		}
		
		protected override void SetupCharaBigPos()
		{
			Vector3[] pos = { new Vector3( 2f,		0,	-3.5f ),		// キャラクタのハモニカ座標
							  new Vector3(0.25f,	-1,  -2f),
							  new Vector3( 2f,		-0.7f,	-3.5f ) };
			
			pa.CardCharaBig.transform.position = pos[(int)_cameraType];
			// Copying the battle camera's rotation makes the big character face the camera
			// squarely.
			pa.CardCharaBig.transform.rotation = GameManager.GetInstance().BattleCamera.transform.rotation;;
			pa.CardCharaBig.transform.localScale = new Vector3( 1.5f, 1.5f, 1.5f );

		}
		
		protected override void SetupAction()
		{
			// The smoke is parented to the big character, so the local scale and offset below are
			// relative to it.
			smoke = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Battle/Effect/eff_hp_reduce_attack"));
			
			smoke.transform.parent = pa.CardCharaBig.transform;
			smoke.transform.localRotation = Quaternion.identity;
			smoke.transform.localScale = new Vector3(0.03f, 0.03f, 1);
			smoke.transform.localPosition = new Vector3(0, 0.5f, -0.1f);
			
			_counter = 1f;
			// The first state step comes 0.25 s after setup.
			attackCounter = 0.25f;
			// ColorFrom with alpha 0 fades the smoke in from transparent to its own color over 0.5
			// s.
			iTween.ColorFrom(smoke, iTween.Hash("alpha", 0f, "time", 0.5f, "namedcolorvalue","_Color"));
			
		}
		
		/// <summary>
		/// Builds the damage inputs. paramType 1 uses the card's attack as the base and adds (param
		/// - 100) / 100 to the buff percentage, so param 150 adds 0.5; paramType 2 uses param as a
		/// flat base and leaves the percentage as the buff gave it; any other type leaves the base
		/// at 0.
		/// </summary>
		private void Attack(){
			int 	plus_damage 	= 0;
			float	percentage		= 0;
			int 	value			= 0;
			pa.GetAttackUpBuff(out percentage, out value);
			
			if(pa.param.spSkillData.paramType == 1){		// 絶対値
				plus_damage = (int)pa.param.attack;
				percentage += (pa.param.spSkillData.param - 100) / 100.0f;
			} else if(pa.param.spSkillData.paramType == 2){	// オフセット
				plus_damage = pa.param.spSkillData.param;
			}
			
			// The first non-zero flag wins in the order fire, water, thunder; with no flag set it
			// stays 0, the same as fire.
			int color_attr = 0;
			if(pa.param.spSkillData.fire != 0){
				color_attr = 0;
			} else if(pa.param.spSkillData.water != 0){
				color_attr = 1;
			} else if(pa.param.spSkillData.thunder != 0){
				color_attr = 2;
			}
			
			// target 3 hits every enemy; any other value takes the single-target branch.
			if(pa.param.spSkillData.target == 3){ // 3 全体
				//全体攻撃関数
				EnemyManager.GetInstance().SetupSpecialSkillAttackAll(
					pa,
					color_attr,
					plus_damage,		// 攻撃力下駄
					percentage,			// 攻撃力補正
					value,				// 攻撃力補正下駄
					pa.param.spSkillData.param,	// 攻撃回数
					pa.param.spSkillData.param2,	// 連撃間隔フレーム数
					(SkillData.Type)pa.param.spSkillData.type,		// ダメージアトリビュート（ノーマル等）
					Enemy.Damage.EffectType.Claw
					);
				
			} else {
				// targetCount is set to 1 before GetFinalTarget is asked for the target.
				pa.targetCount = 1;
				Enemy target = pa.GetFinalTarget();
				//単体攻撃関数
				EnemyManager.GetInstance().SetupSpecialSkillAttackSingle(
					pa,
					target,
					color_attr,
					plus_damage,		// 攻撃力下駄
					percentage,			// 攻撃力補正
					value,				// 攻撃力補正下駄
					pa.param.spSkillData.param,	// 攻撃回数
					pa.param.spSkillData.param2,	// 連撃間隔フレーム数
					(SkillData.Type)pa.param.spSkillData.type,		// ダメージアトリビュート（ノーマル等）
					Enemy.Damage.EffectType.Claw
					);
			}
		}
		
		/// <summary>
		/// Each call either lowers attackCounter or, once it is at or below zero, clamps it to 0
		/// and takes one step. Timeline: 0.25 s, then None to Attack, then the hit and a 1.5 s
		/// wait, then AttackWait to Damage, the self-damage and a 0.3 s wait, then DamageWait to
		/// Finished and a true result. Steps that set no new wait run on back-to-back calls.
		/// </summary>
		protected override bool Action()
		{
			bool attackFlg = false;
			bool result = false;
			
			if(attackCounter <=0){
				attackFlg = true;
				attackCounter = 0;
			}else{
				 attackCounter -= Time.deltaTime;
			}
			
			if(attackFlg){
				switch (attackState) {
				case AttackState.None:
					attackState = AttackState.Attack;
					break;
				case AttackState.Attack:
					Attack();
					attackState = AttackState.AttackWait;
					attackCounter = 1.5f;
					break;
				case AttackState.AttackWait:
					attackState = AttackState.Damage;
					break;
				case AttackState.Damage:{
					attackState = AttackState.DamageWait;
					attackCounter = 0.3f;
					int damage = 0;
					// param2 1 takes param3 percent of health: health 1000 with param3 25 gives
					// 250, cut to an int. param2 2 takes param3 as is. Any other value gives 0
					// damage.
					if (pa.param.spSkillData.param2 == 1)		// ％
					{
						damage = (int)((int)(pa.param.health) * ((float)pa.param.spSkillData.param3 / 100.0f));
					}
					else if (pa.param.spSkillData.param2 == 2)	// 絶対値
					{
						damage = pa.param.spSkillData.param3;
					}
					
					// The card damages itself with its own attribute, then shows the number on its
					// card body.
					pa.AddDamage(pa.GetAttr(), damage, true);
					
					pa.ShowDamageOnCardBody(damage);
					
					GameObject blood = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Battle/Effect/eff_hp_reduce_attack_blood"));
					
					blood.transform.parent = pa.CardCharaBig.transform;
					blood.transform.localRotation = Quaternion.identity;
					blood.transform.localScale = new Vector3(1, 1, 1);
					blood.transform.localPosition = new Vector3(0, 0.5f, -0.1f);

					
					// The smoke fades out over 0.5 s while the 0.3 s DamageWait runs.
					iTween.ColorTo(smoke, iTween.Hash("alpha", 0f, "time", 0.5f, "namedcolorvalue","_Color"));
					break;
				}
				case AttackState.DamageWait:
					attackState = AttackState.Finished;
					break;
				case AttackState.Finished:
					result = true;
					break;
				default:
					break;
				}
			}
			
			
			
			return result;
		}
		protected override void OnReturn()
		{
			// The smoke is the one effect kept in a field, so it is the one destroyed here.
			UnityEngine.Object.Destroy(smoke);
		}
	}

    //必殺 HP再生
    class SpecialSkill_Regeneration : SpecialSkill_Recover
    {
        //必殺 HP再生のインスタンスを生成する
        public SpecialSkill_Regeneration(Card card ):base(card) {}

        protected override void OnAction()
        {
			DeckManager deckMan = DeckManager.GetInstance();
            // Packs the flags into a mask with fire at bit 0, water at bit 1 and thunder at bit 2;
            // fire 1 and thunder 1 give 1 | 4 = 5.
            deckMan.SetupSpecialRegeneration(
				pa.param.spSkillData.fire | (pa.param.spSkillData.water << 1) | (pa.param.spSkillData.thunder << 2),
				pa.param.spSkillData.param,pa.param.spSkillData.paramType, pa.param.spSkillData.param2);
            
            SoundManager.GetInstance().Play(SoundManager.SE.Recovery, -1);
        }
    }

	// 必殺：メテオ
	private class SpecialSkill_Meteor : SpecialSkill_HPReduceAttack
	{
		/// <summary>
		/// Meteor states: None darkens the background, PreAttack and Attack repeat once per strike,
		/// and Finished ends the skill.
		/// </summary>
		private enum AttackState
		{
			None,
			PreAttack,
			PreAttackWait,
			Attack,
			AttackWait,
			Finished,
		}
		enum CameraType{
			Normal,
			Front,
			Jump,
			Max,
		}
		private CameraType _cameraType = CameraType.Normal;
		private AttackState attackState = AttackState.None;
		private float attackCounter = 0.5f;
		
		private GameObject smoke = null;
		
		/// <summary>
		/// Strikes done so far, compared with param2 in AttackWait.
		/// </summary>
		private int attackCount;
		
		/// <summary>
		/// target through tmpAttr are filled by PreAttack before each strike and read by Attack.
		/// </summary>
		private Enemy target;
		private GameObject meteorObj;
		private int tmpDamage;
		private float tmpPercentage;
		private int tmpValue;
		private int tmpAttr;
		
		public SpecialSkill_Meteor(Card card ):base(card)
		{
			_cameraType = (CameraType)UnityEngine.Random.Range(0,2);
		}

		/// <summary>
		/// Replaces the parent's setup in full, so the parent's smoke effect is never made for this
		/// skill.
		/// </summary>
		protected override void SetupAction()
		{		
			_counter = 1f;
			attackCounter = 0.25f;
			
			attackCount = 0;
		}
		
		/// <summary>
		/// Prepares one strike. The buff is read again each time. When paramType is neither 1 nor
		/// 2, tmpDamage keeps its last value, and with no attribute flag set tmpAttr does too; both
		/// start at 0.
		/// </summary>
		private void PreAttack(){
			pa.GetAttackUpBuff(out tmpPercentage, out tmpValue);
			
			if(pa.param.spSkillData.paramType == 1){		// 絶対値
				tmpDamage = (int)pa.param.attack;
			} else if(pa.param.spSkillData.paramType == 2){	// オフセット
				tmpDamage = pa.param.spSkillData.param;
			}
			
			if(pa.param.spSkillData.fire != 0){
				tmpAttr = 0;
			} else if(pa.param.spSkillData.water != 0){
				tmpAttr = 1;
			} else if(pa.param.spSkillData.thunder != 0){
				tmpAttr = 2;
			}
			
			pa.targetCount = 1;
			// The target is chosen again for each strike, so later strikes can hit a different
			// enemy.
			target = pa.GetFinalTarget();
			
			//エフェクトオブジェクトのロード
			string path = "Prefabs/Battle/Effect/";
			// Attribute 0 and any unlisted value load the fire effect.
			switch(tmpAttr){
			case 0:
			default:
				path += "eff_atk_flare_fire";
				break;
			case 2:
				path += "eff_atk_flare_thunder";
				break;
			case 1:
				path += "eff_atk_flare_water";
				break;
			}
			
			meteorObj= (GameObject)UnityEngine.Object.Instantiate(Resources.Load(path));
			// The effect is parented to the target enemy, 1 unit toward the camera on local z.
			meteorObj.transform.parent = target.transform;
			meteorObj.transform.localPosition = new Vector3(0, 0, -1);
			
			//攻撃力の設定
			tmpPercentage = pa.param.spSkillData.param / 100.0f * pa.param.spSkillData.param2 + tmpPercentage;
			tmpPercentage /= pa.param.spSkillData.param2;
			
		}
		
		private void Attack(){
			//単体攻撃関数
			EnemyManager.GetInstance().SetupSpecialSkillAttackSingle(
				pa,
				target,
				tmpAttr,
				tmpDamage,		// 攻撃力下駄
				tmpPercentage,			// 攻撃力補正
				tmpValue,				// 攻撃力補正下駄
				pa.param.spSkillData.param,	// 攻撃回数
				pa.param.spSkillData.param2,	// 連撃間隔フレーム数
				(SkillData.Type)pa.param.spSkillData.type,		// ダメージアトリビュート（ノーマル等）
				Enemy.Damage.EffectType.Meteor
				);

		}
		
		/// <summary>
		/// Each call lowers attackCounter or takes one step. None darkens the background over 0.3 s
		/// and waits 0.5 s. PreAttack spawns the meteor and waits 0.35 s. Attack lands the hit,
		/// plays a sound and waits 0.01 s. AttackWait counts the strike and loops to PreAttack, or
		/// restores the background, waits 1 s and moves to Finished, which returns true.
		/// </summary>
		protected override bool Action()
		{
			bool attackFlg = false;
			bool result = false;
			
			if(attackCounter <=0){
				attackFlg = true;
				attackCounter = 0;
			}else{
				attackCounter -= Time.deltaTime;
			}
			
			if(attackFlg){
				switch (attackState) {
				case AttackState.None:
					attackState = AttackState.PreAttack;
					attackCounter = 0.5f;
					// iTween calls OnUpdateSendMulBGColor on pa.gameObject with each blended
					// color, fading from the default tint to dark gray.
					iTween.ValueTo(pa.gameObject, iTween.Hash(
						"from", GameManager.GetInstance().defaultMulBGColor,
						"to", new Color(0.25f, 0.25f, 0.25f),
						"time", 0.3f,
						"onupdate", "OnUpdateSendMulBGColor"));
					break;
				case AttackState.PreAttack:
					PreAttack();
					// Attack follows PreAttack directly; PreAttackWait is never entered.
					attackState = AttackState.Attack;
					attackCounter = 0.35f;
					break;
				case AttackState.Attack:
					Attack();
					attackState = AttackState.AttackWait;
					attackCounter = 0.01f;

					// The sound follows the strike's attribute. Water plays two sounds, and
					// unlisted values play the fire sound.
					switch (tmpAttr) {
					case 0:
					default:
						SoundManager.GetInstance().Play(SoundManager.SE.RaidLand, -1);
						break;
					case 2:
						SoundManager.GetInstance().Play(SoundManager.SE.RaidStorage, -1);
						break;
					case 1:
						SoundManager.GetInstance().Play(SoundManager.SE.Gacha, 5);
						SoundManager.GetInstance().Play(SoundManager.SE.Gacha10Len_Energy, -1);
						break;
					}
					break;
				case AttackState.AttackWait:
					attackCount++;
					// The check runs after a strike is counted, so param2 3 gives three strikes
					// and a param2 of 0 or 1 gives one. Looping back sets no wait, so the next
					// strike's PreAttack runs on the next call.
					if(pa.param.spSkillData.param2 > attackCount){
						attackState = AttackState.PreAttack;
					}else{
						attackState = AttackState.Finished;
						attackCounter = 1f;
						// The 0.3 s delay holds the dark background a moment after the last strike
						// before it fades back.
						iTween.ValueTo(pa.gameObject, iTween.Hash(
							"from", new Color(0.25f, 0.25f, 0.25f),
							"to", GameManager.GetInstance().defaultMulBGColor,
							"delay", 0.3f,
							"time", 0.3f,
							"onupdate", "OnUpdateSendMulBGColor"));
					}
					break;
				case AttackState.Finished:
					result = true;
					break;
				default:
					break;
				}
			}
			
			return result;
		}
		/// <summary>
		/// Overrides the parent's cleanup with nothing; the parent's smoke is never created here.
		/// </summary>
		protected override void OnReturn()
		{
		}
	}

    //必殺 状態異常回復
	//必殺［やる気３］
    private class SpecialSkill_RecoverStatus : SpecialSkill_Recover
    {
		/// <summary>
		/// Real-time seconds after OnAction before the sound plays and Action reports the skill
		/// done.
		/// </summary>
		public const float PLAY_SE016_DELTA_TIME = 1.25f;

        public SpecialSkill_RecoverStatus(Card card) : base(card) {}

		protected override void SetupAction()
		{
			base.SetupAction();
		}

		/// <summary>
		/// Until OnAction has stored its time (the field starts at 0), this defers to base.Action
		/// and returns false whatever that returns. Afterwards it returns true once more than 1.25
		/// real seconds have passed, playing OtherSkill only if it is not already playing.
		/// realtimeSinceStartup is not affected by Time.timeScale.
		/// </summary>
		protected override bool Action()
		{
			bool result = false;

			if(m_fTimeSinceCalledOnAction > 0f)
			{
				float delta = Time.realtimeSinceStartup - m_fTimeSinceCalledOnAction;
				if(delta > PLAY_SE016_DELTA_TIME)
				{
					SoundManager soundMan = SoundManager.GetInstance();
					if(!soundMan.IsPlayingSE(SoundManager.SE.OtherSkill))
					{
						soundMan.Play(SoundManager.SE.OtherSkill, -1);
					}
					result = true;
				}
			}
			else
			{
				base.Action();
			}

			return result;
		}

        protected override void OnAction()
        {
			base.OnAction();

            // param2 is read as a bit mask of statuses; 0 or any negative value logs a warning and
            // recovers nothing.
            int flags = this.RecoverStatusBitFlag;

            if (flags > 0)
            {
				DeckManager deckMan = DeckManager.GetInstance();
                deckMan.SetupSpecialRecoverStatus(flags);
            }
            else
            {
                Debug.LogWarning("SkillData.param2 is zero, so can't recover status.");
            }
            
            // When present, the flash is moved under the big character and shown.
            GameObject goFlash = pa.recoverStatusFlash;
            if (goFlash != null)
            {
                goFlash.transform.parent = this.pa.CardCharaBig.gameObject.transform;
                goFlash.SetActive(true);
            }

			m_fTimeSinceCalledOnAction = Time.realtimeSinceStartup;
        }

        public int RecoverStatusBitFlag
        {
            get{ return pa.param.spSkillData.param2; }
        }

        public bool IsNeedRecoverHp
        {
            // True when param is positive.
            get{ return pa.param.spSkillData.param > 0;}
        }

		private float m_fTimeSinceCalledOnAction;
    }

	private class SpecialSkill_Haste : SpecialSkill_Base
	{
		/// <summary>
		/// The card's position when the skill is built; it is the end point of the self line and
		/// the place of the self haste effect.
		/// </summary>
		private Vector3 m_skillCardPos;
		/// <summary>
		/// One ball line per target; Action sets the list to null once all lines end, so the ending
		/// work runs once.
		/// </summary>
		protected List<Ball> m_balls = new List<Ball>();

		// 必殺加速関数
		public SpecialSkill_Haste(Card card) : base(card)
		{
			m_skillCardPos = card.transform.position;
		}

		/// <summary>
		/// Indexed by the attribute mask 0 to 7: fire with water gives 3, magenta. Mask 0 and mask
		/// 7 both give green.
		/// </summary>
		protected static readonly Color[] kColorList =  {
				new Color(0f, 1f, 0f, 1f),
				new Color(1f, 0f, 0f, 1f),
				new Color(0f, 0f, 1f, 1f),
				new Color(1f, 0f, 1f, 1f),
				new Color(1f, 1f, 0f, 1f),
				new Color(1f, 0.5f, 0f, 1f),
				new Color(0.5f, 1f, 1.5f, 1f),
				new Color(0f, 1f, 0f, 1f),
			};

		/// <summary>
		/// Masks fire, water and thunder into bits 0 to 2, then draws a line to each other living
		/// card whose attribute bit is in the mask and that has no haste yet. Shift binds tighter
		/// than &amp;, so a thunder card (attr 2) tests 4 &amp; mask. param2 1 also adds a line
		/// back to the caster's own stored position.
		/// </summary>
		protected virtual void SetupBallLine()
		{
			int color_attr = 0;
			color_attr |= pa.param.spSkillData.fire;
			color_attr |= pa.param.spSkillData.water << 1;
			color_attr |= pa.param.spSkillData.thunder << 2;

			foreach( Card card in EL_Singleton<DeckManager>.GetInstance().cards )
			{
				if(card == null) continue;
				if(card == pa) continue;
				if(card.param == null) continue;
				if(card.param.currentHp <= 0) continue;
				if((1 << card.param.attr & color_attr) == 0) continue;
				if (card.param.isEnableHaste) continue;

				m_balls.Add( CreateBallLine( card.transform.position, color_attr ) );
			}

			switch(pa.param.spSkillData.param2)
			{
				case 1: // 自分
				{
					m_balls.Add( CreateBallLine( m_skillCardPos, color_attr ) );
					break;
				}
				default:
				{
					break;
				}
			}
		}

		/// <summary>
		/// The path runs from 200 units above the caster's card object to targetPos. The ball is
		/// scaled to zero, so only its line shows, fading from white to the attribute color and
		/// from width 100 to 50.
		/// </summary>
		protected Ball CreateBallLine(Vector3 targetPos, int color_attr)
		{
			Ball ball = (Ball)Object.Instantiate( pa.ball );
			Vector3[] tempLocalPosition = { pa.cardObject.transform.position + new Vector3( 0, 200f, 0 ), targetPos };
			
			ball.Setup( 4, tempLocalPosition, 0.3f, string.Empty , null, null );
			ball.ball.transform.localScale = Vector3.zero;
			
			ball.line.transform.parent = this.pa.transform;
			ball.line.gameObject.SetActive( true );
			
			ball.line.SetColors(new Color(1, 1, 1, 1), kColorList[color_attr]);
			ball.line.SetWidth(100, 50);
			
			return ball;
		}

		protected override void SetupAction()
		{
			SetupBallLine();
		}
		
		/// <summary>
		/// Returns false while any ball is still moving. On the first call with every ball ended,
		/// the balls are cleaned up and destroyed, the list is set to null, OnAction applies the
		/// buff and _counter is set to 2. Later calls return true without repeating this. An empty
		/// list ends on the first call.
		/// </summary>
		protected override bool Action()
		{
			bool allBallEnd = true;
			
			if(m_balls != null)
			{
				foreach( Ball ball in m_balls )
				{
					if( !ball.IsEnd )
					{
						allBallEnd = false;
						break;
					}
				}
			}
			
			if(allBallEnd)
			{
				if(m_balls != null)
				{
					foreach( Ball ball in m_balls )
					{
						ball.Cleanup();
						Object.Destroy( ball.gameObject );
					}
					m_balls.Clear();
					m_balls = null;

					OnAction();
                    _counter = 2.0f;
				}
				return true;				
			}
			
			return false;
		}
		
		/// <summary>
		/// time is taken from param. param2 1 also means self: if the caster is not hasted yet, it
		/// gains time SS turns, is marked hasted, and an effect is spawned at its stored position.
		/// </summary>
		protected virtual void OnAction()
		{
			SkillData sd = pa.param.spSkillData;
			int attr = sd.fire | (sd.water << 1) | (sd.thunder << 2);
			int time = sd.param;
			bool self = (sd.param2 == 1) ? true : false;
			EL_Singleton<DeckManager>.GetInstance().SetupSpecialHaste(pa, time, attr, false );
			
			if (self && !pa.param.isEnableHaste)
			{
				pa.AddSSTurn(time);
				pa.param.isEnableHaste = true;
				GameObject hasteHitEff = (GameObject)Object.Instantiate(Resources.Load("Prefabs/Battle/Effect/eff_dmg_haste"));
				hasteHitEff.transform.position = this.m_skillCardPos;
				hasteHitEff.transform.localScale = Vector3.one;
			}
		}
	}

	/// <summary>
	/// Like haste, but every other living card of a masked attribute gets a line, hasted or not,
	/// and there is no self line.
	/// </summary>
	private class SpecialSkill_Quick : SpecialSkill_Base
	{
		protected List<Ball> m_balls = new List<Ball>();

		// 必殺高速関数
		//   Param:時間, Attr:対象属性
		public SpecialSkill_Quick(Card card) : base(card) {}

		protected static readonly Color[] kColorList =  {
				new Color(0f, 1f, 0f, 1f),
				new Color(1f, 0f, 0f, 1f),
				new Color(0f, 0f, 1f, 1f),
				new Color(1f, 0f, 1f, 1f),
				new Color(1f, 1f, 0f, 1f),
				new Color(1f, 0.5f, 0f, 1f),
				new Color(0.5f, 1f, 1.5f, 1f),
				new Color(0f, 1f, 0f, 1f),
			};

		protected virtual void SetupBallLine()
		{
			int color_attr = 0;
			color_attr |= pa.param.spSkillData.fire;
			color_attr |= pa.param.spSkillData.water << 1;
			color_attr |= pa.param.spSkillData.thunder << 2;

			foreach( Card card in EL_Singleton<DeckManager>.GetInstance().cards )
			{
				if(card == null) continue;
				if(card == pa) continue;
				if(card.param == null) continue;
				if(card.param.currentHp <= 0) continue;
				if((1 << card.param.attr & color_attr) == 0) continue;

				// Cards are taken in DeckManager order; each call adds one line to m_balls.
				m_balls.Add( CreateBallLine( card, color_attr ) );
			}
		}

		protected Ball CreateBallLine(Card target, int color_attr)
		{
			Ball ball = (Ball)Object.Instantiate( pa.ball );
			Vector3[] tempLocalPosition = { pa.cardObject.transform.position + new Vector3( 0, 200f, 0 ), target.transform.position };
			
			ball.Setup( 4, tempLocalPosition, 0.3f, string.Empty , null, null);
			ball.ball.transform.localScale = Vector3.zero;
			
			ball.line.transform.parent = this.pa.transform;
			ball.line.gameObject.SetActive( true );
			
			ball.line.SetColors(new Color(1, 1, 1, 1), kColorList[color_attr]);
			ball.line.SetWidth(100, 50);
			
			return ball;
		}

		protected override void SetupAction()
		{
			SetupBallLine();
		}
		
		/// <summary>
		/// Ends only once every line has ended; the list is set to null so DeckManager's
		/// SetupSpecialQuick runs once.
		/// </summary>
		protected override bool Action()
		{
			bool allBallEnd = true;
			
			if(m_balls != null)
			{
				foreach( Ball ball in m_balls )
				{
					if( !ball.IsEnd )
					{
						allBallEnd = false;
						break;
					}
				}
			}
			
			if(allBallEnd)
			{
				if(m_balls != null)
				{
					foreach( Ball ball in m_balls )
					{
						ball.Cleanup();
						Object.Destroy( ball.gameObject );
					}
					m_balls.Clear();
					m_balls = null;

					OnAction();
				}
				return true;				
			}
			
			return false;
		}
		
		protected virtual void OnAction()
		{
			int attr = pa.param.spSkillData.fire | ( pa.param.spSkillData.water << 1 ) | ( pa.param.spSkillData.thunder << 2 );
			// param is passed as the quick time together with the same three-bit attribute mask
			// used for the lines.
			EL_Singleton<DeckManager>.GetInstance().SetupSpecialQuick( pa.param.spSkillData.param, attr );
		}
	}

	private partial class SpecialSkill_PartyHPReduceAttack : SpecialSkill_Base
	{
		private GameObject smoke = null;
		private float attackCounter = 0.5f;
		private AttackState attackState = AttackState.None;
		private float guiCameraDefaultSize;
		/// <summary>
		/// Indexes the one-entry camera, circle and character tables, so it must stay 0.
		/// </summary>
		private int m_cameraIndex;

		/// <summary>
		/// Fraction of the GUI camera's orthographic size to zoom to: 0.58 for the defender and
		/// 0.48 otherwise, so a size of 1 becomes 0.48.
		/// </summary>
		private float m_ssRareOrtho = 0.48f;

		public SpecialSkill_PartyHPReduceAttack(Card card) : base(card)
		{

		}

		protected override void MoveWindowStart()
		{
			MoveWindowStart(true);
		}
		
		protected override void MoveCardStart()
		{
			base.MoveCardStart (0.5f, 0.5f, new Vector3 (-32, 1930, -100));
		}
		
		protected override void MoveCameraStart()
		{
			float		time	= 1.5f;
			Vector3[]	pos		= new Vector3[]{ new Vector3(5f,		-1.8f,	-16) };						// 正面 
			Vector3[]	rot		= new Vector3[]{ new Vector3(5,	343,		20) }; 					// カメラの回転
			float[] enemyY = new float[]{ 346 };		// 敵の横回転値(キャラの位置)
			
			iTween.EaseType ease =iTween.EaseType.easeInOutExpo;
			
			iTween.MoveTo(GameManager.GetInstance().BattleCamera.gameObject, iTween.Hash("position", pos[m_cameraIndex], "time", time, "easetype", ease));
			iTween.RotateTo(GameManager.GetInstance().BattleCamera.gameObject, iTween.Hash("rotation", rot[m_cameraIndex], "time", time, "easetype", ease));
			EnemyManager.GetInstance().RotateEnemy(enemyY[m_cameraIndex], time, ease);
			// Stored before the zoom starts, as the tween's start value.
			guiCameraDefaultSize = EX2D_GUIController.GetInstance().GUICamera.orthographicSize;

			if (GameManager.GetInstance().IsDefender()) {
				m_ssRareOrtho = 0.58f;
			} else {
				m_ssRareOrtho = 0.48f;
			}
			// iTween sends each eased size to OnUpdateUICameraRemove on pa.gameObject over 0.5 s.
			iTween.ValueTo(pa.gameObject, iTween.Hash(
				"from", guiCameraDefaultSize,
				"to", guiCameraDefaultSize * m_ssRareOrtho,
				"time", 0.5f,
				"easetype", iTween.EaseType.easeInQuad,
"onupdate", "OnUpdateUICameraRemove"));
		}
		
		/// <summary>
		/// Counts _counter down. When it runs out, the timer is reset to 0.5, the card body's
		/// children are hidden, and any earlier magic circle is destroyed, so one circle exists at
		/// a time. A new circle is loaded by attribute, and the skill moves to the magic circle
		/// phase.
		/// </summary>
		protected override void UpdateMoveCard()
		{
			_counter -= Time.deltaTime;
			if(_counter <= 0){
				_counter = 0.5f;
				Utils.DeactivateChildren(pa.CardBody.gameObject, false);
				
				//魔法陣エフェクトのインスタンスを解放する
				if(pa.mahoujinEffect != null){
					UnityEngine.Object.Destroy(pa.mahoujinEffect.gameObject);
					pa.mahoujinEffect = null;
				}
				
				//魔法陣エフェクトのロード
				switch(pa.param.attr){
				case 0:
					pa.mahoujinEffect = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Battle/Effect/MahoujinFire"));
					break;
				case 1:
					pa.mahoujinEffect = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Battle/Effect/MahoujinWater"));
					break;
				case 2:
					pa.mahoujinEffect = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Battle/Effect/MahoujinThunder"));
					break;
				}
				
				//魔法陣の位置を設定し、回転保管で常に平面を向いている設定にする
				pa.mahoujinEffect.transform.position = GetMahoujinPos();
				pa.mahoujinEffect.transform.rotation = Quaternion.Euler(new Vector3(75,0,0));
				
				//魔法陣のサイズを設定する
				pa.mahoujinEffect.transform.localScale = new Vector3(0.035f, 0.035f, 0.035f);
				
				//主役状態に設定する
				pa.state = Card.State.SpecialSkill;
				
				//スペシャルフェーズを魔法陣フェーズに設定する
				_state = State.Mahoujin;
			}
		}

		protected override Vector3 GetMahoujinPos()
		{
			Vector3[] pos = { new Vector3(4f,		-2.7f,	-13f) };		// 魔法陣のフェードイン位置（カメラから見たときのキャラクタの位置）
			
			return pos[m_cameraIndex];
		}
		
		protected override void SetupCharaBigPos()
		{
			Vector3[] pos = { new Vector3(3.7f,		-2.50f,	-11.9f) };		// キャラクタのハモニカ座標
			
			pa.CardCharaBig.transform.position = pos[m_cameraIndex];
			pa.CardCharaBig.transform.rotation = GameManager.GetInstance().BattleCamera.transform.rotation;;
			pa.CardCharaBig.transform.localScale = new Vector3( 1.5f, 1.5f, 1.5f );
		}
		
		protected override void SetupAction()
		{
			// Same smoke setup as the single-card variant: parented to the big character, faded in
			// from transparent over 0.5 s, first step after 0.25 s.
			smoke = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Battle/Effect/eff_hp_reduce_attack"));
			
			smoke.transform.parent = pa.CardCharaBig.transform;
			smoke.transform.localRotation = Quaternion.identity;
			smoke.transform.localScale = new Vector3(0.03f, 0.03f, 1);
			smoke.transform.localPosition = new Vector3(0, 0.5f, -0.1f);
			
			_counter = 1f;
			attackCounter = 0.25f;
			iTween.ColorFrom(smoke, iTween.Hash("alpha", 0f, "time", 0.5f, "namedcolorvalue","_Color"));
			
		}
		
		/// <summary>
		/// Same damage inputs as the single-card variant: paramType 1 adds (param - 100) / 100 to
		/// the buff percentage, paramType 2 uses param as a flat base.
		/// </summary>
		private void Attack(){
			int 	plus_damage 	= 0;
			float	percentage		= 0;
			int 	value			= 0;
			pa.GetAttackUpBuff(out percentage, out value);
			
			if(pa.param.spSkillData.paramType == 1){		// 絶対値
				plus_damage = (int)pa.param.attack;
				percentage += (pa.param.spSkillData.param - 100) / 100.0f;
			} else if(pa.param.spSkillData.paramType == 2){	// オフセット
				plus_damage = pa.param.spSkillData.param;
			}
			
			int color_attr = 0;
			if(pa.param.spSkillData.fire != 0){
				color_attr = 0;
			} else if(pa.param.spSkillData.water != 0){
				color_attr = 1;
			} else if(pa.param.spSkillData.thunder != 0){
				color_attr = 2;
			}

			EnemyManager enemyMgr = EnemyManager.GetInstance();
			// target 3 hits all enemies; any other value hits the one target from GetFinalTarget
			// after targetCount is set to 1.
			if(pa.param.spSkillData.target == 3){ // 3 全体
				//全体攻撃関数
				enemyMgr.SetupSpecialSkillAttackAll(
					pa,
					color_attr,
					plus_damage,		// 攻撃力下駄
					percentage,			// 攻撃力補正
					value,				// 攻撃力補正下駄
					pa.param.spSkillData.param,	// 攻撃回数
					pa.param.spSkillData.param2,	// 連撃間隔フレーム数
					(SkillData.Type)pa.param.spSkillData.type,		// ダメージアトリビュート（ノーマル等）
					Enemy.Damage.EffectType.Claw
					);
				
			} else {
				pa.targetCount = 1;
				Enemy target = pa.GetFinalTarget();
				//単体攻撃関数
				enemyMgr.SetupSpecialSkillAttackSingle(
					pa,
					target,
					color_attr,
					plus_damage,		// 攻撃力下駄
					percentage,			// 攻撃力補正
					value,				// 攻撃力補正下駄
					pa.param.spSkillData.param,	// 攻撃回数
					pa.param.spSkillData.param2,	// 連撃間隔フレーム数
					(SkillData.Type)pa.param.spSkillData.type,	// ダメージアトリビュート（ノーマル等）
					Enemy.Damage.EffectType.Claw
					);
			}
		}
	}
	#endregion
}
