/*
 * Runs the enemy side of a battle with up to three enemy slots. InitEnemyDataList loads data, sets
 * enemyNum and calls SetupEnemyGroup, which places the enemies and picks the treasure drop slot
 * using the id that Init read, so Init must run first. EnemyAttack counts each living enemy's turn
 * down and hands the due enemies to a coroutine that runs skill actions one at a time before
 * normal attacks. Special skills fill a queue that Update drains one enemy every 0.3 s. Update
 * also moves a timed treasure-box state machine forward.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EnemyManager : EL_Singleton<EnemyManager>
{
	/// <summary>
	/// Sizes the special-skill queue and bounds the ResetSameAttack loop, so enemys needs at least
	/// this many elements.
	/// </summary>
	public const int MAX_ENEMY_NUM = 3;

	/// <summary>
	/// Many loops read only the first enemyNum slots, while others walk the whole array. Some of
	/// those (FirstUpdateByTurn, the counter methods, WaitSkill) dereference every element without
	/// a null check, so every slot is expected to be assigned.
	/// </summary>
	public Enemy[] enemys;
	/// <summary>
	/// Set from the data list count. SetupEnemyGroup lays out only counts 1 to 3; any other count
	/// leaves every slot deactivated.
	/// </summary>
	public int enemyNum;			// real enemy size

	private float attackTime = 0.0f;

	private int attackingEnemy = 0;


	/// <summary>
	/// Countdown between queued special-skill hits. Each setup resets it to 0 so the first hit
	/// lands on the next Update.
	/// </summary>
	float timeSpawn = 0f;

	/// <summary>
	/// FIFO of enemies still waiting for special-skill damage, with the front at index 0. Update
	/// shifts entries toward the front, so a null front means nothing is pending.
	/// </summary>
	private Enemy[] specialSkillDamageEnemyQueue = new Enemy[MAX_ENEMY_NUM];

	/// <summary>
	/// One shared parameter block that each special-skill setup overwrites. Every queued hit uses
	/// whatever it holds when Update reaches that hit.
	/// </summary>
	private SkillData.ContructParam specialSkillParam = new SkillData.ContructParam();

	public Shader m_ShaderBg;
	public Shader m_ShaderTurn;

	/// <summary>
	/// Added to the battle camera by each percentage attack. Its angle is tweened, and the
	/// component is destroyed when the tween completes.
	/// </summary>
	private VortexEffect _vortex;

	/// <summary>
	/// Normal progression: None, then EntryContract (SetTreasureContract), ApperWait
	/// (AttachTreasure), ApperEffect and ApperedIdle (Update timers), BoxOpen (OpenTreasureBox),
	/// and finally CardMove (Update).
	/// </summary>
	public enum TreasureState
	{
		None = 0,               // 無効
		EntryContract,          // 契約エントリーした
		ApperWait,              // 両方出現まで待ち
		ApperEffect,            // 出現エフェクト
		ApperedIdle,            // 出現済み
		BoxOpen,                // 箱が開く
		CardMove,               // カードの移動が可能になる.
		Max,
	}

	/// <summary>
	/// Quest-provided enemy id. Every enemy whose param.id matches is a drop candidate.
	/// </summary>
	private int treasureEnemyId;
	private GameObject treasureEffect;
	private GameObject treasureBox;
	private GameObject treasureItem;
	/// <summary>
	/// Countdown that drives the treasure states. When it reaches zero, Update acts on the current
	/// state. IsFinish also waits for it.
	/// </summary>
	private float treasureTime;
	private TreasureState _treasureState = TreasureState.None;
	/// <summary>
	/// True from AttachTreasure until OpenTreasureBox. While it is true, SetTreasureContract and
	/// AttachTreasure return at once.
	/// </summary>
	public bool isDropped;
	public TreasureState treasureState {
		get {
			return _treasureState;
		}
		set {
			_treasureState = value;
		}
	}

	/// <summary>
	/// Slot index of the enemy carrying the treasure, or -1 when none has been fixed.
	/// </summary>
	private int _treasureDroppedEnemyIndex = -1;
	public int treasureDroppedEnemyIndex {
		get {
			return _treasureDroppedEnemyIndex;
		}
	}
	/// <summary>
	/// Enemy the treasure is attached to. Its local x and z place the effect and the box.
	/// </summary>
	private Enemy tEnemy;

	/// <summary>
	/// Enemies the attack coroutine is still working through. While it is non-empty, IsAttacking
	/// returns true.
	/// </summary>
	List<Enemy> _attackEnemy = new List<Enemy>();


	protected override void Initialize() {
		
	}

	/// <summary>
	/// Resets every enemy, clears the special-skill queue, reloads the drop id and returns the
	/// treasure state to None with no drop slot chosen.
	/// </summary>
	public void Init() {
		for (int i=0 ; i<enemys.Length ; ++i) {
			if (enemys[i] != null)
				enemys[i].Init();
		}

		for (int i = 0 ; i < specialSkillDamageEnemyQueue.Length ; ++i ) {
			specialSkillDamageEnemyQueue[i] = null;
		}


		treasureEnemyId = QuestManager.GetInstance().GetDropEnemyId();
		isDropped = false;
		treasureTime = 0f;

		_treasureState = TreasureState.None;
		this._treasureDroppedEnemyIndex = -1;
		
		ResetSameAttack();
		ResetContractDamage();
	}


	// Use this for initialization
	void Start () {
		
	}

	// 復帰データから各種情報を復帰させる.
	public void SetupTreasureFromResumeLoadData() {
		// The stored integer is cast straight back to the enum.
		_treasureState = (TreasureState)PlayersStatus.GetInstance().GetTreasureState();

		// Only states from EntryContract through BoxOpen reattach the treasure. When isDropped is
		// false, AttachTreasure then resets the state to ApperWait and restarts its timer, so the
		// box appearance replays from the beginning.
		if(_treasureState == TreasureState.EntryContract
		   || _treasureState == TreasureState.ApperWait
		   || _treasureState == TreasureState.ApperEffect
		   || _treasureState == TreasureState.ApperedIdle
		   || _treasureState == TreasureState.BoxOpen
		   ) {
			// Used directly as an index, so enemys must already hold the resumed enemies.
			_treasureDroppedEnemyIndex = PlayersStatus.GetInstance().GetTreasureDroppedEnemyIndex();
			//敵がセットアップされている必要がある.
			if(_treasureDroppedEnemyIndex != -1) {
				this.AttachTreasure( enemys[_treasureDroppedEnemyIndex] );
			} else {
				// Falls back to the first enemy with the drop id, not the random pick that
				// CalculateDropIndex makes.
				for(int i = 0 ; i < enemys.Length ; ++ i) {
					if(enemys[i] == null) continue;
					if(enemys[i].param == null) continue;

					if(enemys[i].param.id == this.treasureEnemyId) {
						_treasureDroppedEnemyIndex = i;
						this.AttachTreasure(enemys[i]);
						break;
					}
				}

			}
		}

	}


	// 攻撃できる敵がいるか？
	public bool IsValidResumeEnemyAttack() {
		// Counts living enemies whose turn counter is 0 or below and that report a valid attack.
		// Any count above zero means true.
		int num  = 0 ;

		for(int i = 0 ; i < enemys.Length ; ++ i ) {
			if(enemys[i] == null) continue;
			if(enemys[i].param == null) continue;
			if(enemys[i].param.currentHp <= 0) continue;

			//1ターン以下の終えているものだけ攻撃させる.
			if(enemys[i].param.currentTurn <= 0) {
				if(enemys[i].IsValidAttack()) {
					++ num;
				}
			}
		}

		// 攻撃できる敵がいない.
		return (num != 0);
	}
	
	/// <summary>
	/// Unlike _Attack, this starts every due enemy's action at once. It passes true to SetupAction,
	/// does not space the actions out and does not fill _attackEnemy.
	/// </summary>
	public void SetupResumeEnemyAttack() {
		for(int i = 0 ; i < enemys.Length ; ++ i ) {
			if(enemys[i] == null) continue;
			if(enemys[i].param == null) continue;
			if(enemys[i].param.currentHp <= 0) continue;
			if(enemys[i].state == Enemy.State.Disable) continue;
			
			//1ターン以下の終えているものだけ攻撃させる.
			if(enemys[i].param.currentTurn <= 0) {
				enemys[i].SetupAction(true);
				enemys[i].DoAction();
			}
		}

	}

	// 敵のコンボカウントを進める
	public void ProgressEnemyAttackTurn() {
		// Advances the attack turn of every living enemy in the whole array and redraws its turn
		// display.
		for(int i = 0 ; i < enemys.Length ; ++ i ) {
			if(enemys[i] == null) continue;
			if(enemys[i].param == null) continue;
			if(enemys[i].param.currentHp > 0) {
				enemys[i].progressAttackTurn();
				enemys[i].RefreshAttackTurnSpr();
			}
		}
	}

	/// <summary>
	/// The list must not be longer than enemys. A null entry keeps that slot's previous data but
	/// still counts toward enemyNum.
	/// </summary>
	public void InitEnemyDataList(ArrayList enemyDataList){
		enemyNum = enemyDataList.Count;

		for(int i = 0 ; i < enemyNum ; ++ i){
			EnemyData data = (EnemyData)enemyDataList[i];

			if(data != null){
				enemys[i].SetEnemyData(data);
			}
		}
		SetupEnemyGroup();
		
	}
	
	/// <summary>
	/// True as soon as any living enemy has the preemptive flag.
	/// </summary>
	public bool IsPreemptiveAttack() {
		for (int i = 0 ; i < enemys.Length; ++ i) {
			if (enemys[i] == null)
				continue;
			if (enemys[i].param == null)
				continue;
			if (enemys[i].param.currentHp <= 0)
				continue;

			if (enemys[i].param.preemptiveAttack) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Replaces the attack list with the living preemptive enemies. Attack starts the coroutine
	/// only if that list is non-empty.
	/// </summary>
	public void SetupPreemptiveAttack() {
		attackingEnemy = 0;
		var objs = new List<Enemy>();
		for(int i = 0 ; i < enemys.Length ; ++ i) {
			if (enemys[i] == null)
				continue;
			if (enemys[i].param == null)
				continue;
			if (enemys[i].param.currentHp <= 0)
				continue;

			if (enemys[i].param.preemptiveAttack) {
				objs.Add(enemys[i]);
			}
		}
		_attackEnemy = objs;


		Attack();
		attackTime = 0.3f;
	}

	/// <summary>
	/// Clears the flag only on living enemies that are not Disable.
	/// </summary>
	public void FinishPreemptiveAttack() {
		for (int i = 0 ; i < enemys.Length; ++ i) {
			if (enemys[i] == null)
				continue;
			if (enemys[i].param == null)
				continue;
			if (enemys[i].param.currentHp <= 0)
				continue;
			//敵が退場状態. 
			if (enemys[i].GetState() == Enemy.State.Disable)
				continue;

			enemys[i].param.preemptiveAttack = false;
		}
	}

	public void SetupEnemyGroup(){
		int i=0;

		attackTime = 0.0f;
		attackingEnemy = 0;

		// Hides the children of every slot first, so slots beyond enemyNum stay hidden.
		for(i=0;i<enemys.Length;++i){
			if (enemys[i] != null) {
				Utils.DeactivateChildren( enemys[i].gameObject, false );
			}
		}

		// All enemies sit at y = 3. One enemy is centred at x = 0, two sit at ±1.5, and three sit
		// at -2.2, 0 and 2.2. With three, the outer pair get SetupEntry(1) and the middle one gets
		// 0.5.
		switch(enemyNum){
		case 1:
			Utils.DeactivateChildren(enemys[0].gameObject, true);
			enemys[0].gameObject.transform.localPosition = new Vector3(0, 3, 0);
			enemys[0].Init();
			enemys[0].SetupEntry(0.5f);

			break;
		case 2:
			Utils.DeactivateChildren(enemys[0].gameObject, true);
			enemys[0].gameObject.transform.localPosition = new Vector3(-1.5f, 3, 0);
			enemys[0].Init();
			enemys[0].SetupEntry(0.5f);
			Utils.DeactivateChildren(enemys[1].gameObject, true);
			enemys[1].gameObject.transform.localPosition = new Vector3(1.5f, 3, 0);
			enemys[1].Init();
			enemys[1].SetupEntry(0.5f);
			break;
		case 3:
			Utils.DeactivateChildren(enemys[0].gameObject, true);
			enemys[0].gameObject.transform.localPosition = new Vector3(-2.2f, 3, 0);
			enemys[0].Init();
			enemys[0].SetupEntry(1);
			Utils.DeactivateChildren(enemys[1].gameObject, true);
			enemys[1].gameObject.transform.localPosition = new Vector3(0, 3, 0);
			enemys[1].Init();
			enemys[1].SetupEntry(0.5f);
			Utils.DeactivateChildren(enemys[2].gameObject, true);
			enemys[2].gameObject.transform.localPosition = new Vector3(2.2f, 3, 0);
			enemys[2].Init();
			enemys[2].SetupEntry(1);
			break;
		}

		// 宝箱ドロップ対象を計算する.
		_treasureDroppedEnemyIndex = CalculateDropIndex();

		// Only enemies whose HP is exactly 0 are hidden and set to Disable.
		for(i=0;i<enemyNum;++i){
			if(enemys[i].param.currentHp == 0){
				Debug.Log("Kill");
				enemys[i].gameObject.SetActive(false);
				enemys[i].state = Enemy.State.Disable;
			}
		}
	}
	
	/// <summary>
	/// Picks uniformly among the matching slots. For example, ids [5,7,5] with drop id 5 give
	/// candidates [0,2]; Random.Range(0,2) returns 0 or 1, so slot 0 or slot 2 is chosen. With no
	/// match the result is -1.
	/// </summary>
	private int CalculateDropIndex() {
		int i = 0;
		List<int> drops = new List<int>();
		
		for (i=0; i<enemyNum; ++i) {
			if (enemys[i].param.id == treasureEnemyId) {
				drops.Add(i);
			}
		}
		
		if (drops.Count > 0 ) {
			if (drops.Count > 1) {
				return drops[ UnityEngine.Random.Range(0, drops.Count) ];
			} else {
				return drops[0];
			}
		} else {
			// no drop
			return -1;
		}
	}


	/// <summary>
	/// Jumps each enemy's iTween animations to their end and stops the entry particles, which skips
	/// the entry animation.
	/// </summary>
	public void CompleteEnemyEntry(){
		for(int i=0;i<enemys.Length;++i){
			if (enemys[i] != null) {
				iTween.Complete(enemys[i].gameObject);
				enemys[i].StopEntryParticle();
			}
		}
	}

	/**
	 * @param エネミーが攻撃する
	 *
	 * @return void
	 * 
	 * @note progressTurnで呼び出されそのエネミーが攻撃する処理
	 */
	public void EnemyAttack() {
		// Decrements the turn counter of each living enemy first, then collects those exactly at
		// 0. For example, a counter of 1 drops to 0 and that enemy attacks; a counter of 3 drops
		// to 2 and it waits.
		attackingEnemy = 0;
		for( int i=0; i<enemyNum; i++ ) {
			if(enemys[i].param.currentHp>0)
			{
				//1ターン経過
				enemys[i].param.currentTurn--;
				enemys[i].RefreshAttackTurnSpr();
			}
		}

		_attackEnemy = GetAttackEnemyList();
		Attack();
		attackTime = 0.3f;
	}

	/// <summary>
	/// Skips null slots but reads param directly, so the first enemyNum slots need param set.
	/// Unlike the resume path, this requires exactly 0 and not 0 or below.
	/// </summary>
	private List<Enemy> GetAttackEnemyList () {
		var list = new List<Enemy>();

		for (int i = 0 ; i < enemyNum; ++i ) {
			if (enemys[i] == null)
				continue;

			if (enemys[i].param.currentHp < 1) 
				continue;
			if (enemys[i].param.currentTurn != 0)
				continue;

			list.Add(enemys[i]);
		}

		return list;
	}

	public void FirstUpdateByTurn() {
		foreach (var e in enemys) {
			e.FirstUpdateByTurn();
		}
	}


	void Attack() {
		if (_attackEnemy.Count > 0) {
			StartCoroutine(_Attack());
		}
	}

	/// <summary>
	/// Orders actions in three phases. SetupAction runs on every attacker first, so IsSkillAction
	/// can report on the chosen action. Skill users then act one at a time, each waiting for the
	/// whole field to settle plus 0.3 s. Normal attacks come last.
	/// </summary>
	private IEnumerator _Attack() {
		//攻撃命令.
		foreach (var e in _attackEnemy) {
			e.SetupAction(false);
		}
		
		var skillActionEnemys = new List<Enemy>();
		//スキル.
		foreach (var e in _attackEnemy) {
			if (e.IsSkillAction()) {
				e.DoAction();
				skillActionEnemys.Add(e);
				//終了待ち.
				yield return StartCoroutine(WaitSkill());
				// ちょっと待ち。
				yield return new WaitForSeconds(0.3f);
			}
		}
		//スキルリストから削除
		foreach (var e in skillActionEnemys) {
			// Skill users are removed so they do not also take the normal-attack pass.
			_attackEnemy.Remove(e);
		}

		//ゲームオーバー判定　
		if (DeckManager.GetInstance().IsGameOver()) {
			foreach (var e in _attackEnemy) {
				e.OnAttackFinished();
			}
			_attackEnemy.Clear();
			yield break;
		}
		
		//攻撃.
		foreach (var e in _attackEnemy) {
			// Normal attacks start 0.3 s apart, without waiting for each one to finish.
			e.DoAction();
			// ちょっと待ち。
			yield return new WaitForSeconds(0.3f);
		}
		
		_attackEnemy.Clear();
	}

	/// <summary>
	/// Waits at least one frame, then keeps waiting until every enemy with HP above 0 is Idle. Dead
	/// enemies are ignored.
	/// </summary>
	private IEnumerator WaitSkill() {
		bool waiting = true;
		while (waiting) {
			yield return null;
			waiting = false;
			foreach (var e in enemys) {
				if (e.state != Enemy.State.Idle && e.GetHP() > 0) {
					waiting = true;
					break;
				}
			}
		}
	}
	
	void Update () {

		// 奥義の処理.
		if (specialSkillDamageEnemyQueue[0] != null) {
			timeSpawn -= Time.deltaTime;
			if (timeSpawn <= 0) {
				timeSpawn = 0.3f;

				specialSkillDamageEnemyQueue[0].AddSSDamage(specialSkillParam);

				for (int i = 1; i < specialSkillDamageEnemyQueue.Length; ++i) {
					specialSkillDamageEnemyQueue[i -1] = specialSkillDamageEnemyQueue[i];
				}
				specialSkillDamageEnemyQueue[specialSkillDamageEnemyQueue.Length -1] = null;
			}
		}
		
		// 宝箱関連
		if (treasureTime > 0f) {
			treasureTime -= Time.deltaTime;
			if (treasureTime <= 0f) {
				treasureTime = 0f;
				switch ( _treasureState ) {
				case TreasureState.ApperWait:
					treasureBox = (GameObject)Instantiate( Resources.Load("Models/Quest/TreasureBox") );
					treasureBox.transform.parent = transform;
					treasureBox.transform.localPosition = new Vector3(tEnemy.transform.localPosition.x, 0f, tEnemy.transform.localPosition.z);
					treasureBox.transform.localScale = new Vector3(2, 2, 2);
					SoundManager.GetInstance().Play( SoundManager.SE.Treasure_Appear );
					_treasureState = TreasureState.ApperEffect;
					treasureTime = 0.5f;
					break;
				case TreasureState.ApperEffect:
					_treasureState = TreasureState.ApperedIdle;
					break;
				case TreasureState.BoxOpen:
					treasureItem = (GameObject)Instantiate( Resources.Load("Models/Quest/TreasureItem") );
					treasureItem.transform.parent = treasureBox.transform;
					treasureItem.transform.localPosition = new Vector3(0f, 0.5f, 0f);
					treasureItem.transform.localScale = new Vector3(0.08f, 0.08f, 0.08f);
					
					treasureItem.GetComponent<TreasureItem>().SetType(2);
					
					SoundManager.GetInstance().Play( SoundManager.SE.Treasure_Open );
					
					//宝データを保持.
					DropManager.GetInstance().SetDropItem(2, treasureEnemyId);

					_treasureState = TreasureState.CardMove;
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// With two or more enemies, it first looks for a damageable enemy not yet marked this attack,
	/// starting at a random slot and wrapping around. It marks that enemy and returns it. If none
	/// is found, it returns the first damageable enemy, or null. With exactly one enemy, slot 0 is
	/// returned with no damage check and no mark.
	/// </summary>
	public Enemy GetRandomEnemy(int attacker_attr){
		// エネミーの編成が1体しかない場合にはいるランダムドロップを行わずに最初の1体を
		// 決め打ちで返しています.
		if( enemyNum <= 0 ){
			return null;
		}
		if( enemyNum == 1 ){
			return enemys[ 0 ];
		}

		int i = 0;
		int rnd = UnityEngine.Random.Range( 0, enemyNum );
		bool hit = false;

		// 候補１：　まだダメージが発生していない敵
		for( i = 0; i < enemyNum ; i++ ){
			if( isAttackOK( rnd ) && !enemys[rnd].isSameAttackOk ) {
				enemys[rnd].isSameAttackOk = true;
				hit = true;
				break;
			}
			rnd++;
			rnd %= enemyNum;
		}

		// 候補２：まだ倒せる敵
		
		if( !hit ) {
			// For example, with enemyNum 3 and a start of 1 where slot 1 cannot take damage, slot
			// 2 is tried next and then slot 0. Returning to 1 yields null.
			int first = rnd;
			while( !isAttackOK( rnd ) ) {
				rnd++;
				rnd %= enemyNum;

				if( first == rnd ) {
					// つまり、候補１も２も当てはまるキャラがいないケース。つまり、アタッカーがいないケース
					return null;
				}
			}
		}
		
		return enemys[ rnd ];
	}


	/// <summary>
	/// Indices at or beyond enemyNum log an error and count as not attackable.
	/// </summary>
	private bool isAttackOK( int idx ) {
		if( idx >= enemyNum ) {
			Debug.LogError( "illegal enemy index." );
			return false;
		}
		
		return enemys[ idx ].IsValidDamage();
	}
	
	/// <summary>
	/// Reports the mark that GetRandomEnemy sets. An out-of-range index logs an error and returns
	/// false.
	/// </summary>
	private bool isSameAttack( int idx ) {
		bool flag = false;
		if( idx >= enemyNum ) {
			Debug.LogError( "illegal enemy index." );
		} else if ( enemys[ idx ].isSameAttackOk ) {
			flag = true;
		}
		
		return flag;
	}
	
	/// <summary>
	/// Clears the marks GetRandomEnemy uses, so every enemy becomes a first-choice target again.
	/// </summary>
	public void ResetSameAttack() {
		//　連続攻撃の瞬間だけここにフラグ貯めてた＞ドロップした瞬間に
		for( int i = 0; i < MAX_ENEMY_NUM; i++ ) {
			if (enemys[i] != null)
				enemys[i].isSameAttackOk = false;
		}
	}

	public void ResetContractDamage() {
		foreach (var e in enemys) {
			if (e == null)
				continue;
			e.ResetContractDamage();
		}
	}
	
	/// <summary>
	/// Counts non-Disable slots within enemyNum. HP is not checked, so an enemy at 0 HP still
	/// counts until its state becomes Disable.
	/// </summary>
	public int GetEnemyNum(){
		int i = 0;
		for(int j=0; j<enemyNum; ++j) {
			if (enemys[j] == null)
				continue;
			if (enemys[j].param == null)
				continue;
			if (enemys[j].state == Enemy.State.Disable)
				continue;

			++i;
		}

		return i;
	}
	/// <summary>
	/// The first pass sizes the array exactly and the second fills it, keeping slot order and
	/// including only enemies active in the hierarchy.
	/// </summary>
	public Enemy[] GetAllEnemy(){
		int j=0;
		
		for(int i=0; i<enemys.Length; i++) {
			if( enemys[i] != null && enemys[i].gameObject.activeInHierarchy ){
				j++;
			}
		}

		Enemy[] objs = new Enemy[j];

		j=0;

		for(int i=0; i<enemys.Length; i++) {
			if( enemys[i] != null && enemys[i].gameObject.activeInHierarchy ){
				objs[j] = enemys[i];
				j++;
			}
		}

		return objs;
	}
	
	public bool IsAttacking() {
		// 攻撃順のコルーチンが実行中なら, 無条件にTrue
		if (_attackEnemy.Count > 0)
			return true;

		for(int i=0 ; i<enemyNum; ++i) {
			if (enemys[i].state == Enemy.State.Attack || enemys[i].state == Enemy.State.AttackAll || enemys[i].state == Enemy.State.Skill) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// A counter of 1 means the enemy will attack on the next EnemyAttack, because that method
	/// decrements before it checks for 0.
	/// </summary>
	public bool IsAttacker() {
		bool attacker = false;
		for(int i=0 ; i<enemyNum; ++i) {
			if (enemys[i] != null
			    && enemys[i].param.currentHp > 0
			    && enemys[i].param.currentTurn == 1) {
				attacker = true;
				break;
			}
		}
		
		return attacker;
	}

	/// <summary>
	/// False while any enemy within enemyNum is in the Damaged state or still has counters pending.
	/// </summary>
	public bool IsFinishEnemyDamage() {
		for (int i = 0; i < enemyNum; i++) {
			if (enemys[i] != null) {
				if (enemys[i].state == Enemy.State.Damaged || enemys[i].counterCount > 0) {
					return false;
				}
			}
		}

		return true;
	}

	// 全敵のローテーション
	public void RotateEnemy(float _rot, float _time, iTween.EaseType _ease) {
		Vector3 rotate = new Vector3(0.0f, _rot, 0f);
		
		for(int i=0; i<enemyNum; i++) {
			if (enemys[i].param.currentHp > 0) {
				iTween.RotateTo(enemys[i].gameObject, iTween.Hash("rotation", rotate, "time", _time, "easetype", _ease));
			}
		}
	}

	// 奥義攻撃. ダメージを順に発生する.
	public void SetupSpecialSkillAttackAll(Card card, int _attr, int _damage, float _percentageUp, int _valueUp, int _param, int _param2
	                                       , SkillData.Type? _type = null
	                                       , Enemy.Damage.EffectType? _effectType = null
	                                       )
	{
		// Each living enemy takes one queue slot. There are at most enemyNum of them, and enemyNum
		// is at most 3, which fits the queue.
		int posAccessCounter = 0;
		
		//特技経由なのでここでコンストラクト：
		timeSpawn = 0f;
		specialSkillParam.card = card;
		specialSkillParam.type = SkillData.Type.Attack;
		specialSkillParam.attr = _attr;
		specialSkillParam.damage = _damage;
		specialSkillParam.percentageUp = _percentageUp;
		specialSkillParam.valueUp = _valueUp;
		specialSkillParam.value1 = _param;
		specialSkillParam.value2 = _param2;
		if (_type != null) {
			specialSkillParam.type = (SkillData.Type)_type;
		}

		for (int i = 0; i < specialSkillDamageEnemyQueue.Length; ++i) {
			specialSkillDamageEnemyQueue[i] = null;
		}


		//斬撃でなく種類が設定されているなら
		Enemy.Damage.EffectType dmgType;
		if (_effectType != null) {
			dmgType = (Enemy.Damage.EffectType)_effectType;
		} else {
			// With no explicit effect type, the type is derived from value1.
			dmgType = Enemy.GetDamageEffectID(specialSkillParam.value1);
		}

		this.PlayEffectSpecialSkill(specialSkillParam.attr, dmgType);

		//属性がある斬撃以外はかならず鳴る
		if (dmgType != Enemy.Damage.EffectType.Claw && specialSkillParam.attr != Consts.ATTR_NONE) {
			PlaySESpecialSkill(specialSkillParam.attr,(int)dmgType);
		}
		
		for(int i=0 ; i<enemyNum ; i++) {

			if( enemys[i].param.currentHp > 0) {

				//ダメージテーブルを直接操作する
				specialSkillDamageEnemyQueue[ posAccessCounter ] = enemys[i];
				
				posAccessCounter++;
			}
		}
		
		//ダメージ処理はそれからまわりまーす
	}

	// 奥義用のカメラエフェクト情報
	private void PlayEffectSpecialSkill(int attr, Enemy.Damage.EffectType type) {

		// 大刀の場合のみ.
		if (type == Enemy.Damage.EffectType.L) {
			switch (attr) {
			case Consts.ATTR_F:
				iTween.ValueTo(gameObject, iTween.Hash(
					"from", new Color(1, 0.596078431372549f, 0.5f, 1)
					, "to",GameManager.GetInstance().defaultMulBGColor
					, "time", 3f
					, "onupdate", "OnUpdateSendMulBGColor"
					, "oncomplete", "OnCompleteSendMulBGColor"
					));
				
				iTween.ValueTo(gameObject, iTween.Hash(
					"from", new Color(0.5f,0f,0f,1)
					, "to",GameManager.GetInstance().defaultAddBGColor
					, "time", 3f
					, "onupdate", "OnUpdateSendAddBGColor"
					, "oncomplete", "OnCompleteSendAddBGColor"
					));
				
				break;
			case Consts.ATTR_W: {
				GameObject obj = (GameObject)Instantiate( Resources.Load("Prefabs/Battle/Effect/ScreenFrost") );
				obj.transform.parent = GameManager.GetInstance().BattleCamera.transform;
				obj.transform.localPosition = new Vector3(0f, 0f, 1f);
				obj.transform.localRotation = Quaternion.identity;
				obj.transform.localScale = new Vector3(1, 1.4f, 1);
				
				iTween.ValueTo(gameObject, iTween.Hash(
					"from", new Color(0f, 0.32156862745098f, 0.776470588235294f, 1)
					, "to",GameManager.GetInstance().defaultMulBGColor
					, "time", 3f
					, "onupdate", "OnUpdateSendMulBGColor"
					, "oncomplete", "OnCompleteSendMulBGColor"
					));
				
				iTween.ValueTo(gameObject, iTween.Hash(
					"from", new Color(0.6f, 0.6f ,0.6f,1)
					, "to",GameManager.GetInstance().defaultAddBGColor
					, "time", 3f
					, "onupdate", "OnUpdateSendAddBGColor"
					, "oncomplete", "OnCompleteSendAddBGColor"
					));
			}
				break;
			case Consts.ATTR_T:
				iTween.ValueTo(gameObject, iTween.Hash(
					"from", new Color(0, 0, 0, 1)
					, "to",GameManager.GetInstance().defaultMulBGColor
					, "time", 3f
					, "onupdate", "OnUpdateSendMulBGColor"
					, "oncomplete", "OnCompleteSendMulBGColor"
					));
				iTween.ValueTo(gameObject, iTween.Hash(
					"from", new Color(1f, 1f ,1f ,1f)
					, "to", GameManager.GetInstance().defaultAddBGColor
					, "time", 0.25f
					, "onupdate", "OnUpdateSendAddBGColor"
					, "oncomplete", "OnCompleteSendAddBGColor"
					));
				break;
			}
		}
	}	
	
	// ColorCorrectionCurveに送る用の関数
	void OnUpdateSendMulBGColor(Color col) {
		GameManager.GetInstance().mulBGColor = col;
	}
	
	void OnCompleteSendMulBGColor() {
		GameManager.GetInstance().mulBGColor = GameManager.GetInstance().defaultMulBGColor;
	}
	
	void OnUpdateSendAddBGColor(Color col) {
		GameManager.GetInstance().addBGColor = col;
	}
	
	void OnCompleteSendAddBGColor () {
		GameManager.GetInstance().addBGColor = GameManager.GetInstance().defaultAddBGColor;
	}
	
	
	void OnUpdateSendMulBGColor() {
	}
	
	void PlaySESpecialSkill(int attr, int id) {
		SoundManager.SE[,] se = new SoundManager.SE[,]{
			{ SoundManager.SE.Atk_F_Sp_Small, SoundManager.SE.Atk_F_Sp, SoundManager.SE.Atk_F_Sp_Big },
			{ SoundManager.SE.Atk_W_Sp_Small, SoundManager.SE.Atk_W_Sp, SoundManager.SE.Atk_W_Sp_Big },
			{ SoundManager.SE.Atk_T_Sp_Small, SoundManager.SE.Atk_T_Sp, SoundManager.SE.Atk_T_Sp_Big },
		};
		SoundManager.GetInstance().Play(se[attr, id]);
	}


	// 奥義攻撃 単体技
	public void SetupSpecialSkillAttackSingle(Card card, Enemy target, int _attr, int _damage, float _percentageUp, int _valueUp, int _param, int _param2
	                                          , SkillData.Type? _type = null
	                                          , Enemy.Damage.EffectType? _effectType = null
	                                          )
	{
		// Same setup as the all-enemy version, except Meteor also mutes the sound. When target is
		// null the queue stays empty, no damage is dealt and IsSSkillfinished is true at once.
		timeSpawn = 0f;
		specialSkillParam.card = card;
		specialSkillParam.type = SkillData.Type.Attack;
		specialSkillParam.attr = _attr;
		specialSkillParam.damage = _damage;
		specialSkillParam.percentageUp = _percentageUp;
		specialSkillParam.valueUp = _valueUp;
		specialSkillParam.value1 = _param;
		specialSkillParam.value2 = _param2;
		if (_type != null) {
			specialSkillParam.type = (SkillData.Type)_type;
		}
		
		for (int i = 0; i < specialSkillDamageEnemyQueue.Length; ++i) {
			specialSkillDamageEnemyQueue[i] = null;
		}
		
		//斬撃でなく種類が設定されているなら
		Enemy.Damage.EffectType dmgType;
		if (_effectType != null) {
			dmgType = (Enemy.Damage.EffectType)_effectType;
		} else {
			dmgType = Enemy.GetDamageEffectID(specialSkillParam.value1);
		}
		
		PlayEffectSpecialSkill(specialSkillParam.attr, dmgType);
		//属性がある斬撃以外はかならず鳴る
		if (dmgType != Enemy.Damage.EffectType.Claw
		    && dmgType != Enemy.Damage.EffectType.Meteor
		    && specialSkillParam.attr != Consts.ATTR_NONE
		    ) {
			PlaySESpecialSkill(specialSkillParam.attr,(int)dmgType);
		}
		
		if(target != null) {
			//宛先が指定されてる場合があってそれは1ターゲット限定攻撃.
			specialSkillDamageEnemyQueue[ 0 ] = target;
		}
	}
	
	
	// 確率攻撃. ダメージを順に発生する.
	public void SetupSpecialSkillPercentageAttack(Card card, Enemy target, int _damage, int _param, int _param2) {
		
		// Fixes the type to PercentageAttack with no attribute, so no attribute sound or colour
		// effect plays. A null target queues every living enemy.
		int posAccessCounter = 0;
		
		timeSpawn = 0f;
		specialSkillParam.card = card;
		specialSkillParam.type = SkillData.Type.PercentageAttack;
		specialSkillParam.attr = Consts.ATTR_NONE;
		specialSkillParam.damage = _damage;
		specialSkillParam.percentageUp = 0f;
		specialSkillParam.valueUp = 0;
		specialSkillParam.value1 = _param;
		specialSkillParam.value2 = _param2;

		for (int i = 0; i < specialSkillDamageEnemyQueue.Length; ++i) {
			specialSkillDamageEnemyQueue[i] = null;
		}
		
		// The vortex angle tweens from 0 to 360 over 1.5 s after a 0.5 s delay. When the tween
		// completes, the component is removed from the camera.
		_vortex = GameManager.GetInstance().BattleCamera.gameObject.AddComponent<VortexEffect>();
		_vortex.shader = Shader.Find("Hidden/Twirt Effect Shader");
		_vortex.center = new Vector2(0.5f,0.75f);
		_vortex.angle = 0;
		
		iTween.ValueTo(this.gameObject, iTween.Hash(
			"from", 0f
			, "to",360f
			, "time", 1.5f
			, "delay", 0.5f
			, "onupdate", "OnUpdateGravityEffect"
			, "oncomplete", "OnGravityEfffectDestroy"
			, "easetype", iTween.EaseType.easeInOutQuad
			));
		
		if( target == null ) {
			for(int i=0 ; i<enemyNum; i++) {
				
				if( enemys[i].param.currentHp > 0) {
					
					//ダメージテーブルを直接操作する
					specialSkillDamageEnemyQueue[ posAccessCounter ] = enemys[i];
					
					posAccessCounter++;
				}
			}
		} else {
			//宛先が指定されてる場合があってそれは1ターゲット限定攻撃.
			specialSkillDamageEnemyQueue[ 0 ] = target;
		}
		
		//ダメージ処理はそれからまわりまーす	
	}
	// 奥義用のカメラエフェクト情報
	void OnUpdateGravityEffect(float value_) {
		_vortex.angle = value_;
	}
	
	void OnGravityEfffectDestroy() {
		Destroy(GameManager.GetInstance().BattleCamera.gameObject.GetComponent<VortexEffect>());
		
	}
	
	// 奥義の終了処理
	public bool IsSSkillfinished() {
		if( specialSkillDamageEnemyQueue[0] == null) {
			return true;
		}
		return false;
	}


	public void DeleteTargetEffect() {
		for(int i=0 ; i<enemyNum; i++) {
			if(enemys[i].param.currentHp > 0) {
				enemys[i].DeleteTargetEffect();
			}
		}
	}


	public int GetEventEnemyHp() {
		return enemys[0].param.currentHp;
	}


	// Part of Quest
	public void SetTreasureContract(Enemy enemy) {
		// すでに取得して初期化し終えている場合は何もしない.
		if (isDropped)
			return;
		
		//stateが初期状態でないと変更発生
		if (_treasureState == TreasureState.None) {
			if (this._treasureDroppedEnemyIndex != -1) {// ドロップ種が確定済みの場合.
				if( enemy == enemys[_treasureDroppedEnemyIndex]) {
					_treasureState = TreasureState.EntryContract;
				}
			} else {//ドロップ種が確定しておらず、引数の敵がドロップ対象なら状態を変更する.
				if (treasureEnemyId == enemy.param.id) {
					int index = 0;
					foreach (var e in enemys) {
						if (e == enemy)
							break;
						++index;
					}
					this._treasureDroppedEnemyIndex = index;
					_treasureState = TreasureState.EntryContract;
				}
			}
		}
	}
	
	/// <summary>
	/// Uses the same selection rule as SetTreasureContract. The effect appears at the enemy's x and
	/// z at height 2, facing the camera's rotation. After 0.3 s, Update spawns the box.
	/// </summary>
	public void AttachTreasure(Enemy enemy) {
		if (isDropped)
			return;

		bool attach = false;
		if (this._treasureDroppedEnemyIndex != -1) {
			if( enemy == enemys[_treasureDroppedEnemyIndex]) {
				attach = true;
			}
		} else {
			if (treasureEnemyId == enemy.param.id) {
				attach = true;
			}
		}

		if (attach == true ) {
			tEnemy = enemy;
			isDropped = true;
			treasureEffect = (GameObject)Instantiate( Resources.Load("Prefabs/Quest/TresureEffect") );
			treasureEffect.transform.parent = transform;
			treasureEffect.transform.position = new Vector3(tEnemy.transform.localPosition.x, 2f, tEnemy.transform.localPosition.z);
			treasureEffect.transform.rotation = GameManager.GetInstance().BattleCamera.transform.rotation;
			treasureTime = 0.3f;
			_treasureState = TreasureState.ApperWait;
		}
	}
	
	//宝箱を開く(箱が開く処理はTreasureBoxのコンポーネント内)
	public void OpenTreasureBox() {
		if (isDropped) {
			isDropped = false;
			treasureBox.animation.Play("OUT");
			treasureTime = 0.5f;
			_treasureState = EnemyManager.TreasureState.BoxOpen;
		}
	}
	
	// バトルUIの終了
	public void FinishBattle() {
		// 表示していて, BattleUI側で破棄しない宝箱.
		if (treasureItem != null) {
			Destroy(treasureItem);
			treasureItem = null;
		}
	}
	
	/// <summary>
	/// Battle is over when no enemy within enemyNum remains outside Disable and the treasure timer
	/// has stopped.
	/// </summary>
	public bool IsFinish() {
		// 敵は0体 && クエストで宝箱なし or 宝箱が表示されていない or 宝箱演出が終了
		return GetEnemyNum() == 0
			&& ( treasureTime <= 0);
	}
	
	// 属性比較
	public static int AttrCompare(int target_attr, Enemy a, Enemy b) {
		if (Consts.AISHOU[target_attr, a.param.attr] > Consts.AISHOU[target_attr, b.param.attr]) {
			return -1;
		} else if (Consts.AISHOU[target_attr, a.param.attr] < Consts.AISHOU[target_attr, b.param.attr]) {
			return 1;
		}
		return 0;
	}
	// 鈍足の敵がいるか.
	public bool IsValidSlowly() {
		foreach (var e in enemys) {
			if (e == null)
				continue;
			if (e.param == null)
				continue;
			if (e.param.currentHp <= 0)
				continue;
			//通常状態.
			if (!e.IsAbnormalStatus(Enemy.Status.Slowly))
				return true;
		}
		return false;
	}

	// 敵陣はすべてiddle状態かdisable状態.
	public bool IsIdleOrDisableAll() {
		foreach (var e in enemys) {
			if (e == null)
				continue;
			
			if (!e.IsIdleOrDisable())
				return false;
		}
		return true;
	}


	//			敵のバフ系を全て破壊。パニッシュ用
	public void DestroyBuffAll() {
		foreach (var e in enemys) {
			if (e != null) {
				e.DestroyBuffs();
			}
		}
	}

	public bool HasCounter() {
		foreach (var e in enemys) {
			if (e.HasCounter()) return true;
		}
		return false;
	}

	public bool IsCountering() {
		foreach (var e in enemys) {
			if (e.IsCountering()) return true;
		}
		return false;
	}

	/// <summary>
	/// Starts only when some enemy has a counter ready and none is countering yet. The coroutine
	/// then fires each ready counter 0.3 s apart.
	/// </summary>
	public void DoCounter() {
		if (HasCounter() && !IsCountering())
		{
			StartCoroutine(_DoCounter());
		}
	}

	
	private IEnumerator _DoCounter() {
		//攻撃命令.
		foreach (var e in enemys) {
			if (e.HasCounter() && !e.IsCountering())
			{
				e.DoCounter();
				// ちょっと待ち。
				yield return new WaitForSeconds(0.3f);
			}
		}
	}


	// 毒状態エネミーがいるか.
	public bool PoisonEnemyExists() {
		foreach (var e in enemys) {
			if (e == null) {
				continue;
			}
			if (e.GetHP() <= 0) {
				continue;
			}
			var buff = e.GetBuff(Enemy.BuffType.Poison);
			if (buff != null) {
				return true;
			}
		}
		return false;
	}

	// 毒ダメージ
	public void PoisonDamage() {
		// Damages only living enemies that currently have a Poison buff.
		foreach (var e in enemys) {
			if (e == null) {
				continue;
			}
			if (e.GetHP() <= 0) {
				continue;
			}
			var buff = e.GetBuff(Enemy.BuffType.Poison);
			if (buff != null) {
				e.PoisonDamage();
			}
		}
	}

	/// <summary>
	/// In defender mode this returns the maximum turn of slot 0, and otherwise 0.
	/// </summary>
	public int GetDefenderTurn() {
		if (GameManager.GetInstance().IsDefender()) {
			return enemys[0].param.maxTurn;
		}
		return 0;
	}

	/// <summary>
	/// Calls the check on every living enemy without stopping early, and returns true if any of
	/// them reports true.
	/// </summary>
	public bool CheckAngryModeTiming() {
		bool check = false;

		foreach (var e in enemys) {
			if (e == null) continue;
			if (e.GetHP() <= 0) continue;

			if (e.CheckAngryModeTiming()) check = true;
		}

		return check;
	}

	public void SetupAngryMode() {
		foreach (var e in enemys) {
			if (e == null) continue;
			if (e.GetHP() <= 0) continue;

			if (e.CheckAngryModeTiming()) 
			{
				e.SetupAngryMode();
			}
		}
	}

	/// <summary>
	/// Applies to every living enemy, with no timing check.
	/// </summary>
	public void ResumeAngryMode() {
		foreach (var e in enemys) {
			if (e == null) continue;
			if (e.GetHP() <= 0) continue;

			e.ResumeAngryMode();
		}
	}

	/// <summary>
	/// False while any living enemy's angry effect is still playing.
	/// </summary>
	public bool IsFinishAngryEffect() {
		foreach (var e in enemys) {
			if (e == null) continue;
			if (e.GetHP() <= 0) continue;

			if (e.IsFinishAngryEffect() == false) return false;
		}
		return true;
	}
	
}
