/*
 * Each enemy action runs in three stages: Start hands the action's fields to the owning Enemy's
 * setup method, and IsEnd is then polled. IsEnd reports the action finished once a named effect
 * child is gone from the enemy's transform.
 */
using UnityEngine;

/// <summary>
/// 敵の行動内容
/// </summary>
public abstract class EnemyAction {
	protected Enemy _parent;

	public abstract void Start ();
	public abstract void Update();
	public abstract bool IsEnd();

	protected EnemyAction(Character parent) {
		// The cast throws if the given Character is not an Enemy.
		this._parent = (Enemy)parent;
	}

}

/// <summary>
/// 敵の行動内容（攻撃）
/// </summary>
public class EnemyAction_Attack : EnemyAction {
	
	public Character target = null;
	public bool isResume = false;
	public int attackValue;
	public int attackType = -1;

	public EnemyAction_Attack(Character parent) : base(parent) {
	}
	public override void Start () {
		// Only the positive types set by a gambit (2 or 3) forward attackValue.
		if (this.attackType > 0) {
			this._parent.SetupAttack(this.isResume, this.target, this.attackType, this.attackValue);
		} else {
			this._parent.SetupAttack(this.isResume, this.target, -1, 0);
		}
	}
	public override void Update() {
	}
	public override bool IsEnd() {
		// The attack counts as finished once no child named "AttackEffect" remains.
		return (this._parent.transform.FindChild("AttackEffect") == null);
	}
}

/// <summary>
/// 敵の行動内容（スキル使用）
/// </summary>
public class EnemyAction_Skill : EnemyAction {
	
	public Character[] targets = null;
	public Enemy.SkillTargetOption option = Enemy.SkillTargetOption.SkillOnly;

	public EnemyAction_Skill(Character parent) : base(parent) {
	}
	public override void Start () {
		this._parent.SetupSkill(this.targets, this.option);
	}
	public override void Update() {
	}
	public override bool IsEnd() {
		return (this._parent.transform.FindChild("ES_Recover") == null);
	}
}
