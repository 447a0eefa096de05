/*
 * Manages a battle card's timed buffs, resurrection, attack bonuses and answer-skill activation,
 * all working on the shared `param` data, the `buffs` list and the card's `state`. Buffs are added
 * through SetupBuff, which first removes any buff of the same type, so that path leaves at most
 * one buff per type; it gives each buff either an icon prefab or, for the two stun types, a
 * coroutine that plays an intro effect and then a looping one. Attack values are rebuilt by
 * InitAttack from the AttackBoost buff, and CalculateContructDamage then adds answer-skill bonuses
 * on top. SetupAnswerSkill sets State.AnswerSkill and arms a half-second countdown that
 * StateAnswerSkill consumes before it applies support effects and moves to State.Active.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class Card :  Character {

	/// <summary>
	/// Coroutine that waits `delay` seconds, then attaches the PanelSweep prefab to CardBody at
	/// offset (-28, 28, -10) and quarter scale.
	/// </summary>
	private IEnumerator FlashSphere(float delay) {
		yield return new WaitForSeconds(delay);
		var sphereFlash = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/PanelSweep"));
		sphereFlash.transform.parent = CardBody.transform;
		sphereFlash.transform.localPosition = new Vector3(-28, 28, -10);
		sphereFlash.transform.localScale = new Vector3(0.25f, 0.25f, 1);
		yield return null;
	}

	/// <summary>
	/// Clamps the restored HP to max health, so with max 1000 and heal_hp 1500, currentHp becomes
	/// 1000. A heal_hp of zero or less leaves currentHp at that value and skips the whole revival
	/// branch, so the state does not change.
	/// </summary>
	public void SetResurrection(int heal_hp, bool isImmidiate = false)
	{
		param.currentHp = Mathf.Min(param.health.value, heal_hp);
		if (param.currentHp > 0)
		{
			state = State.Resurrection;

			// 点滅のエフェクトを消す
			CardChara.renderer.material.color = Color.white;

			SetSpSkillOk(true);
			SetSSCardEffect();

			// On the animated path, the HP bar grows over one second through OnResurrectionUpdate
			// and the card stays in State.Resurrection until OnResurrectionComplete runs.
			if (isImmidiate) {
				OnResurrectionComplete();
			} else {
				// The tween runs up to heal_hp as passed, not the clamped value; the final bar
				// scale is corrected from currentHp in OnResurrectionComplete.
				iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", heal_hp, "time", 1f, "easetype", iTween.EaseType.linear, "onupdate", "OnResurrectionUpdate", "oncomplete", "OnResurrectionComplete"));
			}
		}
	}

	void OnResurrectionUpdate(float _val)
	{
		// Bar scale is the tweened HP over max health; for example 400 of 1000 gives an x scale of
		// 0.4.
		CardHP.transform.localScale = new Vector3(_val / param.health.value, 1, 1);
	}

	void OnResurrectionComplete()
	{
		// Sets the bar from the clamped currentHp and returns the card to State.Idle, ending the
		// resurrection state.
		CardHP.transform.localScale = new Vector3(param.currentHp.value / (float)param.health.value, 1, 1);
		state = State.Idle;
	}

	public void ResetSkillUsageCount() {
		param.specialSkillUsageCount = 0;
	}

	public void DestroyAsLabelAnimation()
	{
		if (ASLabelObj)
		{
			Destroy(ASLabelObj);
			ASLabelObj = null;
		}
	}

	/// <summary>
	/// Puts the card back at rest: when it is flagged `isTrg`, the move flags are cleared, z is set
	/// to 0 and the card object is lifted 40 units if Active, else 10. Cards with no param or
	/// exactly zero HP are left as they are.
	/// </summary>
	public void ForceReversePosition()
	{
		if (param != null)
		{
			if (param.currentHp == 0)
			{
				return;
			}

			if (isTrg)
			{
				isMoveStart = false;
				isTrg = false;

				Vector3 lpos = transform.localPosition;
				lpos.z = 0;
				transform.localPosition = lpos;

				cardObject.transform.localPosition = new Vector3(0, state == State.Active ? 40 : 10, 0);
			}
		}
	}

	/// <summary>
	/// Replaces any existing buff of the same type, then builds the new Buff record and its
	/// visuals. Icon types copy CardBody's world position into the icon's local position before
	/// reparenting, then add the (28.5, 28.4, -10) offset.
	/// </summary>
	public void SetupBuff(BuffType type, int value, int valueType, int attr, int turn)
	{
		DestroyBuff(type);

		Debug.Log("SetupBuff: " + type);

		// Attribute values above 7 are coerced to 0 before they are stored or passed to the shield
		// icons.
		if (attr > 7)
		{
			attr = 0;
		}

		Buff newBuff = new Buff();
		newBuff.type = type;
		newBuff.value = value;
		newBuff.valueType = valueType;
		newBuff.attr = attr;
		newBuff.turn = turn;

		switch (type)
		{
			case BuffType.AttackBoost:
				{
					GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/AtkUpIcon"));
					newBuff.icon = obj;
					newBuff.icon.transform.localPosition = CardBody.transform.position;
					newBuff.icon.transform.localRotation = CardBody.transform.rotation;
					newBuff.icon.transform.localScale = cardObject.transform.localScale;
					newBuff.icon.transform.parent = CardBody.transform;
					newBuff.icon.transform.localPosition += new Vector3(28.5f, 28.4f, -10f);
				}
				break;

			case BuffType.Guard:
				{
					GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/ShieldIcon"));
					newBuff.icon = obj;
					newBuff.icon.transform.localPosition = CardBody.transform.position;
					newBuff.icon.transform.localRotation = CardBody.transform.rotation;
					newBuff.icon.transform.localScale = cardObject.transform.localScale;
					newBuff.icon.transform.parent = CardBody.transform;
					newBuff.icon.transform.localPosition += new Vector3(28.5f, 28.4f, -10f);
					newBuff.icon.GetComponent<ShieldIcon>().SetAttribute(newBuff.attr);
				}
				break;

			case BuffType.WeakenAttribute:
				{
					GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/DownShieldIcon"));
					newBuff.icon = obj;
					newBuff.icon.transform.localPosition = CardBody.transform.position;
					newBuff.icon.transform.localRotation = CardBody.transform.rotation;
					newBuff.icon.transform.localScale = cardObject.transform.localScale;
					newBuff.icon.transform.parent = CardBody.transform;
					newBuff.icon.transform.localPosition += new Vector3(28.5f, 28.4f, -10f);
					newBuff.icon.GetComponent<DownShieldIcon>().SetAttribute(newBuff.attr);
				}
				break;

			// Stun gets no icon: its effect comes from the two-stage coroutine, and the character
			// is tinted with STUN_COLOR until the buff is removed.
			case BuffType.Stun:
				{
					SetBuffEffect("Prefabs/Battle/Effect/enemy/eff_dmg_stopallskill_in", "Prefabs/Battle/Effect/enemy/eff_dmg_stopallskill_loop", newBuff);
					CardChara.renderer.material.color = STUN_COLOR;
				}
				break;

			case BuffType.SkillStun:
				{
					SetBuffEffect("Prefabs/Battle/Effect/enemy/eff_dmg_stopskill_in", "Prefabs/Battle/Effect/enemy/eff_dmg_stopskill_loop", newBuff);
				}
				break;

			case BuffType.Provoking:
				{
					GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/AtntionIcon"));
					newBuff.icon = obj;
					newBuff.icon.transform.localPosition = CardBody.transform.position;
					newBuff.icon.transform.localRotation = CardBody.transform.rotation;
					newBuff.icon.transform.localScale = cardObject.transform.localScale;
					newBuff.icon.transform.parent = CardBody.transform;
					newBuff.icon.transform.localPosition += new Vector3(28.5f, 28.4f, -10f);
				}
				break;

			case BuffType.Poison:
				{
					GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/PoisonIcon"));
					newBuff.icon = obj;
					newBuff.icon.transform.localPosition = CardBody.transform.position;
					newBuff.icon.transform.localRotation = CardBody.transform.rotation;
					newBuff.icon.transform.localScale = cardObject.transform.localScale;
					newBuff.icon.transform.parent = CardBody.transform;
					newBuff.icon.transform.localPosition += new Vector3(28.5f, 28.4f, -10f);
				}
				break;

			case BuffType.Regeneration:
				{
					GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/RegeneIcon"));
					newBuff.icon = obj;
					newBuff.icon.transform.localPosition = CardBody.transform.position;
					newBuff.icon.transform.localRotation = CardBody.transform.rotation;
					newBuff.icon.transform.localScale = cardObject.transform.localScale;
					newBuff.icon.transform.parent = CardBody.transform;
					newBuff.icon.transform.localPosition += new Vector3(28.5f, 28.4f, -10f);
				}
				break;

		}

		// Hides the icons of the buffs already in the list; the new buff is added after this loop,
		// so its icon stays visible and `iconTimer` restarts from 0.
		foreach (Buff b in buffs)
		{
			if (b.icon != null)
			{
				b.icon.SetActive(false);
			}
		}

		iconTimer = 0f;

		buffs.Add(newBuff);
	}

	/// <summary>
	/// Starts the coroutine by its string name, which is what lets DestroyBuff and DestroyBuffs
	/// stop it with StopCoroutine("_SetBuffEffect").
	/// </summary>
	private void SetBuffEffect(string inEffectPath, string loopEffectPath, Buff buff)
	{
		BuffEffectArgs args = new BuffEffectArgs();
		args.inEffectPath = inEffectPath;
		args.loopEffectPath = loopEffectPath;
		args.buff = buff;
		StartCoroutine("_SetBuffEffect", args);
	}

	/// <summary>
	/// Spawns the intro effect, waits until `buff.effect` reads as null (the intro object
	/// destroyed, or the field cleared), and then swaps in the looping effect on the same buff.
	/// </summary>
	IEnumerator _SetBuffEffect(BuffEffectArgs args)
	{
		Buff buff = args.buff;

		GameObject inEfc = (GameObject)Instantiate(Resources.Load(args.inEffectPath));
		buff.effect = inEfc;
		inEfc.transform.parent = CardBody.transform;
		inEfc.transform.localPosition = new Vector3(0, 0, -0.1f);
		inEfc.transform.localRotation = Quaternion.identity;
		inEfc.transform.localScale = Vector3.one;

		// A destroyed Unity object compares equal to null, so this loop ends once the intro effect
		// removes itself.
		while (buff.effect != null)
		{
			yield return null;
		}

		GameObject loopEfc = (GameObject)Instantiate(Resources.Load(args.loopEffectPath));
		buff.effect = loopEfc;
		loopEfc.transform.parent = CardBody.transform;
		loopEfc.transform.localPosition = new Vector3(0, 0, -0.1f);
		loopEfc.transform.localRotation = Quaternion.identity;
		loopEfc.transform.localScale = Vector3.one;
	}

	/// <summary>
	/// Returns the first buff of the given type, or null when there is none.
	/// </summary>
	public Buff GetBuff(BuffType type)
	{
		foreach (Buff b in buffs)
		{
			if (b.type == type)
			{
				return b;
			}
		}

		return null;
	}

	/// <summary>
	/// Removes every buff and its visuals, then empties the list. Stopping by name halts every
	/// running _SetBuffEffect coroutine on this card at once.
	/// </summary>
	public void DestroyBuffs()
	{
		foreach (Buff b in buffs)
		{
			Destroy(b.icon);
			b.icon = null;

			Destroy(b.effect);
			b.effect = null;

			switch (b.type)
			{
				case BuffType.Stun:
				case BuffType.SkillStun:
					StopCoroutine("_SetBuffEffect");
					break;
			}

			// Clears the stun tint only for a living card, so a dead card keeps whatever color it
			// has.
			if (b.type == BuffType.Stun) {
				if (param.currentHp > 0){
					CardChara.renderer.material.color = Color.white;
				}
			}
		}

		buffs.Clear();
	}

	/// <summary>
	/// Removes the first buff of the given type, cleaning up the same way as DestroyBuffs. The
	/// break straight after Remove keeps the loop from continuing over the modified list.
	/// </summary>
	public void DestroyBuff(BuffType type)
	{
		for (int i = 0; i < buffs.Count; ++i)
		{
			Buff b = buffs[i];

			if (b.type == type)
			{
				Destroy(b.icon);
				b.icon = null;
				
				Destroy(b.effect);
				b.effect = null;

				switch (b.type)
				{
					// Any Stun or SkillStun removal stops all _SetBuffEffect coroutines, including
					// the one for the other stun type if both are active.
					case BuffType.Stun:
					case BuffType.SkillStun:
						StopCoroutine("_SetBuffEffect");
						break;
				}
				
				if (b.type == BuffType.Stun) {
					if (param.currentHp > 0){
						CardChara.renderer.material.color = Color.white;
					}
				}

				buffs.Remove(b);
				break;
			}
		}
	}

	/// <summary>
	/// Reports whether another card in the deck is dead and has an attribute covered by this card's
	/// special skill.
	/// </summary>
	public bool IsValidResurrection()
	{
		// Builds a mask with fire as bit 0, water as bit 1 and thunder as bit 2; for example, fire
		// 1, water 0 and thunder 1 give 0b101 = 5.
		int global_attr = (param.spSkillData.fire | ((param.spSkillData.water) << 1) | ((param.spSkillData.thunder) << 2));
		foreach (Card c in DeckManager.GetInstance().cards)
		{
			if (c == null)
			{
				continue;
			}

			if (c == this)
			{
				continue;
			}

			if (c.param == null)
			{
				continue;
			}

			if (c.param.currentHp > 0)
			{
				continue;
			}

			// Shift binds tighter than &, so this tests (1 << attr) & mask: a dead card with attr
			// 2 gives 4 & 5, a match, and the method returns true.
			if ((1 << c.param.attr & global_attr) == 0)
			{
				continue;
			}

			return true;
		}

		return false;
	}

	/// <summary>
	/// A card with no param counts as dead, as does zero or negative HP.
	/// </summary>
	public override bool IsDead()
	{
		if (param == null)
		{
			return true;
		}

		if (param.currentHp <= 0)
		{
			return true;
		}

		return false;
	}

	public void AttackUpEffect()
	{
		GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/SS_atk_up"));
		obj.transform.parent = cardObject.transform;
		obj.transform.localPosition = new Vector3(0, 0, -1f);
		obj.transform.localScale = Vector3.one;
		obj.transform.rotation = transform.rotation;
	}

	/// <summary>
	/// Variant of AttackUpEffect parented to the large character texture; it is scaled to 0.02 and
	/// put on the "MyChara" layer, which its parent space and camera need.
	/// </summary>
	public void AttackUpEffectOnCardChara()
	{
		GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/SS_atk_up"));
		obj.transform.parent = CardCharaBigTex.transform;
		obj.transform.localPosition = new Vector3(0, 0, -1f);
		obj.transform.localScale = Vector3.one * 0.02f;
		obj.transform.localRotation = Quaternion.identity;
		obj.layer = LayerMask.NameToLayer("MyChara");
	}

	/// <summary>
	/// Same effect as AttackUpEffect, raised 60 units above the card's center.
	/// </summary>
	public void AnswerAttackUpEffect()
	{
		GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/SS_atk_up"));
		obj.transform.parent = cardObject.transform;
		obj.transform.localPosition = new Vector3(0, 60, -1f);
		obj.transform.localScale = Vector3.one;
		obj.transform.rotation = transform.rotation;
	}

	public void RegenerationEffect()
	{
		GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/eff_dmg_regene"));
		obj.transform.parent = cardObject.transform;
		obj.transform.localPosition = new Vector3(0, 0, -1f);
		obj.transform.localScale = Vector3.one;
		obj.transform.rotation = transform.rotation;
	}

	public void GutsEffect()
	{
		GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/eff_dmg_konjo"));
		obj.transform.parent = CardBody.transform;
		obj.transform.localPosition = new Vector3(0, 0, -1f);
		obj.transform.localScale = Vector3.one;
		obj.transform.rotation = transform.rotation;
	}

	/// <summary>
	/// Resets all attack modifiers to their base and reloads the special-skill bonus from the
	/// AttackBoost buff. Call this before CalculateContructDamage, which adds to these fields.
	/// </summary>
	public void InitAttack()
	{
		baseAttack = param.attack.value;
		targetCount = 1;
		attackUpPercentageAS = 0;
		attackUpPercentageSS = 0;
		attackUpValueAS = 0;
		attackUpValueSS = 0;

		GetAttackUpBuff(out attackUpPercentageSS, out attackUpValueSS);
	}

	/// <summary>
	/// valueType 1 means a percentage (value 30 gives 0.3) and valueType 2 a flat amount; any other
	/// valueType leaves both outputs at 0.
	/// </summary>
	public void GetAttackUpBuff(out float percentage, out int value)
	{
		percentage = 0;
		value = 0;

		Buff attackUp = GetBuff(BuffType.AttackBoost);
		if (attackUp != null)
		{
			if (attackUp.valueType == 1)
			{
				percentage += ((float)attackUp.value) / 100f;
			}
			else if (attackUp.valueType == 2)
			{
				value += attackUp.value;
			}
		}
	}

	/// <summary>
	/// Spawns a damage number under the large character object; the second position assignment is
	/// the one that holds, putting it at z -0.2.
	/// </summary>
	public void ShowDamageOnCardBody(int damage)
	{
		damageFont = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/DamageFont3D"));
		damageFont.GetComponent<exSpriteFont>().text = damage.ToString();
		damageFont.transform.parent = CardCharaBig.transform;
		damageFont.transform.localPosition = Vector3.zero;
		damageFont.transform.localRotation = Quaternion.identity;
		damageFont.transform.localPosition = new Vector3(0, 0, -0.2f);
	}

	/// <summary>
	/// Applies one tick of poison: valueType 2 is flat damage, floored at 0; valueType 1 is a
	/// percentage of max health, rounded up. The poison effect is spawned for any poison buff, even
	/// when neither branch dealt damage.
	/// </summary>
	public void PoisonDamage()
	{
		Buff poison = GetBuff(BuffType.Poison);
		if (poison != null)
		{
			if (poison.valueType == 2)
			{
				int damage = Mathf.Max(0, poison.value);
				AddDamage(-1, damage, true, true);
			}
			else if (poison.valueType == 1)
			{
				float buffParam = poison.value / 100f;
				// For example, max health 1234 at 5 percent gives 61.7, rounded up to 62.
				int bufaccDamage = Mathf.CeilToInt(param.health.value * buffParam);
				
				AddDamage(-1, bufaccDamage, true, true);
			}

			GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/enemy/eff_enemy_poison"));
			obj.transform.parent = transform;
			obj.transform.localPosition = new Vector3(0, 0, -0.1f);
			obj.transform.localScale = Vector3.one;
			obj.transform.rotation = transform.rotation;
		}
	}

	/// <summary>
	/// Deals the given damage through the same AddDamage call as poison and shows a blood effect on
	/// the card.
	/// </summary>
	public void SacrificeDamage_us(int _damage, bool is_super_skill)
	{
		AddDamage(-1, _damage, true, true);

		GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/eff_sacrifice_attack_blood"));
		obj.transform.parent = transform;
		obj.transform.localPosition = new Vector3(0, 0, -0.1f);

	}

	/// <summary>
	/// Heals once from the Regeneration buff: valueType 1 is a percentage of max HP, truncated, and
	/// any other valueType is a flat amount.
	/// </summary>
	public void DoRegeneration()
	{
		Buff regeneration = GetBuff(BuffType.Regeneration);
		if (regeneration != null)
		{
			int heal = 0;
			if (regeneration.valueType == 1)
			{
				// For example, max HP 999 at 10 percent gives 99.9, truncated to 99.
				heal = (int)((float)GetMaxHP() * ((float)regeneration.value / 100f));
			}
			else
			{
				heal = regeneration.value;
			}

			// A heal of zero or less returns early, so no recovery call or effect is made.
			if (heal <= 0)
			{
				return;
			}

			RecoverHp(heal, 7, true);
		}
	}

	/// <summary>
	/// Sets the special-skill turn counter to the skill's timing value, so the skill counts as
	/// charged.
	/// </summary>
	public void ForceActiveSpecialSkill()
	{
		if (param != null && param.spSkillData != null)
		{
			param.currentSPTurn = param.spSkillData.timing;
		}
	}

	/// <summary>
	/// Per-frame color callbacks that write to GameManager's global background multiply and add
	/// colors; the completion handler below restores the default add color.
	/// </summary>
	void OnUpdateSendMulBGColor(Color col)
	{
		GameManager.GetInstance().mulBGColor = col;
	}

	void OnUpdateSendAddBGColor(Color col)
	{
		GameManager.GetInstance().addBGColor = col;
	}
	
	void OnCompleteSendDefaultAddBGColor()
	{
		GameManager.GetInstance().addBGColor = GameManager.GetInstance().defaultAddBGColor;
	}

	/// <summary>
	/// Fades the character texture's tint from gray at alpha 0 to gray at alpha 0.5; a value of 0.5
	/// gives (0.5, 0.5, 0.5, 0.25).
	/// </summary>
	void OnUpdateSSCharaApply(float value)
	{
		CardCharaBigTex.renderer.material.SetColor("_TintColor", Color.Lerp(new Color(0.5f, 0.5f, 0.5f, 0.0f), new Color(0.5f, 0.5f, 0.5f,  0.5f), value));
	}
	
	/// <summary>
	/// Reverses the tint, going from half gray to full white at alpha 1 as value goes from 0 to 1.
	/// </summary>
	void OnUpdateSSCharaRemove(float value)
	{
		CardCharaBigTex.renderer.material.SetColor("_TintColor", Color.Lerp(new Color(0.5f, 0.5f, 0.5f, 0.5f), new Color(1.0f, 1.0f, 1.0f,  1.0f), value));
		
	}

	/// <summary>
	/// Drives the GUI camera's orthographic size from a tweened value.
	/// </summary>
	void OnUpdateUICameraRemove(float cameraSize)
	{
		EX2D_GUIController.GetInstance().GUICamera.orthographicSize = cameraSize;
	}

	/// <summary>
	/// A manual target only counts while it exists, has param data and has HP above zero.
	/// </summary>
	public bool HasManualTarget() {
		if (manualTarget == null || manualTarget.param == null || manualTarget.param.currentHp <= 0) {
			return false;
		} else {
			return true;
		}
	}
	/// <summary>
	/// True only when the manual target is valid and is not under the Slowly status.
	/// </summary>
	public bool IsValidSlowlyTargetingEnemy() {
		if (HasManualTarget() == false) {
			return false;
		}

		return ! manualTarget.IsAbnormalStatus(Enemy.Status.Slowly);
	}

	/// <summary>
	/// Clears answer-skill state back to a single plain attack and destroys any barrier object left
	/// from an earlier answer skill.
	/// </summary>
	public void InitAnswerSkill()
	{
		_isValidAnswerSkill = false;

		guardAttr = 0;
		guardParam = 0;
		guardParamType = 0;
		_attackType = AttackType.Single;

		Utils.DeactivateChildren(ball.line.gameObject, false);
		
		if (barrior != null)
		{
			Destroy(barrior);
			barrior = null;
		}

		_attackNum = 1;
	}

	/// <summary>
	/// Starts the answer-skill sequence: marks the skill valid, switches to State.AnswerSkill,
	/// spawns the invoke effect and chooses a label prefab from the skill type.
	/// </summary>
	public void SetupAnswerSkill()
	{
		_isValidAnswerSkill = true;

		state = State.AnswerSkill;

		GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/AS_Invoke"));
		as_invoke = obj;
		obj.transform.parent = CardBody.transform;
		obj.transform.localPosition = new Vector3(0, 0, -10f);

		string labelPath = string.Empty;

		switch ((SkillData.Type)param.answerSkillData.type)
		{
		case SkillData.Type.Attack:
			// For Attack, target 3 picks one of the two all-target labels depending on param3;
			// every other target uses the attack-up label.
			if (param.answerSkillData.target == 3) {
				if (param.answerSkillData.param3 == 0) {
					labelPath = "Prefabs/Battle/Effect/AS_Label_zentaikougeki";
				} else {
					labelPath = "Prefabs/Battle/Effect/AS_Label_zentaikougeki_power";
				}
			}else{
				labelPath = "Prefabs/Battle/Effect/AS_Label_atkUP";
			}
			break;
		case SkillData.Type.Recover:
			labelPath = "Prefabs/Battle/Effect/AS_Label_kaifuku";
			break;
		case SkillData.Type.RushAttack:
			labelPath = "Prefabs/Battle/Effect/AS_Label_rengeki";
			break;
		case SkillData.Type.AttributeCritical:
			// A param2 above 1 means a multi-hit attribute critical, matching the rush branch in
			// CalculateAnswerSkillParams.
			if (param.answerSkillData.param2 > 1) {
				labelPath = "Prefabs/Battle/Effect/AS_Label_tokkou_rengeki";
			}else{
				labelPath = "Prefabs/Battle/Effect/AS_Label_tokkou";
			}
			break;
		case SkillData.Type.Absorption:
			labelPath = "Prefabs/Battle/Effect/AS_Label_kyuushuu";
			break;
		case SkillData.Type.DyingPowerUp:
			labelPath = "Prefabs/Battle/Effect/AS_Label_hinsi";
			break;
		case SkillData.Type.ComboPowerUp:
			labelPath = "Prefabs/Battle/Effect/AS_Label_combo";
			break;
		case SkillData.Type.GanbleAttack:
			labelPath = "Prefabs/Battle/Effect/AS_Label_gyamble";
			break;
		case SkillData.Type.Anger:
			labelPath = "Prefabs/Battle/Effect/AS_Label_ikari";
			break;
		case SkillData.Type.DeckAttributePowerUp:
			labelPath = "Prefabs/Battle/Effect/AS_Label_zoku_kago";
			break;
		case SkillData.Type.QuizAttributeCount:
			labelPath = "Prefabs/Battle/Effect/AS_Label_PanelAtkUp";
			break;
		case SkillData.Type.ComboRecover:
			labelPath = "Prefabs/Battle/Effect/AS_Label_combo_cure";
			break;
		case SkillData.Type.GoodHealthPowerUp:
			labelPath = "Prefabs/Battle/Effect/AS_Label_hp_atkup";
			break;
		case SkillData.Type.BreedCritical:
			labelPath = "Prefabs/Battle/Effect/AS_Label_breed_critical";
			break;
		}

		// When the type matches no case, labelPath stays empty and no label is created; the
		// as-cast may also yield null, so the block below is guarded.
		ASLabelObj = string.IsNullOrEmpty(labelPath) ? null : Instantiate(Resources.Load(labelPath)) as GameObject;
		if (ASLabelObj)
		{
			ASLabelObj.transform.parent = CardBody.transform;
			ASLabelObj.transform.localPosition = new Vector3(0, 0, -3f);

			switch ((SkillData.Type)param.answerSkillData.type)
			{
			// These two label types also show attribute icons: the deck's attributes for
			// DeckAttributePowerUp, the current quiz attribute for QuizAttributeCount.
			case SkillData.Type.DeckAttributePowerUp:
				{
					ASLabelAnimationWithAttributeIcon label = ASLabelObj.GetComponent<ASLabelAnimationWithAttributeIcon>();
					if (label != null)
					{
						int attrs = GetDeckAttrs();
						label.SetSmallAttributeIcon(attrs);
					}
				}
				break;
			case SkillData.Type.QuizAttributeCount:
				{
					ASLabelAnimationWithAttributeIcon label = ASLabelObj.GetComponent<ASLabelAnimationWithAttributeIcon>();
					if (label != null)
					{
						int attr = QuizManager.GetInstance().currentQuiz.attr;
						label.SetSmallAttributeIcon(attr);
					}
				}

				break;
			}
		}

		// Countdown in seconds that StateAnswerSkill runs down before the support effects are
		// applied.
		timeSpawn = 0.5f;
	}

	/// <summary>
	/// Only acts while an answer skill is valid. Its bonuses are added to the fields InitAttack
	/// reset, so calling it twice without InitAttack in between doubles them, while hit count,
	/// attack type and target count are overwritten.
	/// </summary>
	public void CalculateContructDamage()
	{
		if (IsValidAnswerSkill)
		{
			float atkUpPercentageAS;
			int atkUpValueAS;
			AttackType attackType;
			int attackNum;
			int targetNum;
			CalculateAnswerSkillParams(out atkUpPercentageAS, out atkUpValueAS, out attackType, out attackNum, out targetNum);
			this.attackUpPercentageAS += atkUpPercentageAS;
			this.attackUpValueAS += atkUpValueAS;
			_attackNum = attackNum;
			_attackType = attackType;
			targetCount = targetNum;

			return;
		}
	}

	/// <summary>
	/// Computes the answer skill's attack bonuses and hit pattern without side effects; types not
	/// handled here keep the defaults of no bonus, one hit, one target and a Single attack.
	/// </summary>
	public void CalculateAnswerSkillParams(out float atkUpPercentageAS, out int atkUpValueAS, out AttackType attackType, out int attackNum, out int targetNum)
	{
		atkUpPercentageAS = 0;
		atkUpValueAS = 0;
		attackNum = 1;
		attackType = AttackType.Single;
		targetNum = 1;

		switch ((SkillData.Type)param.answerSkillData.type)
		{
		case SkillData.Type.Attack:
			{
				// Only targets 2 (single) and 3 (all) carry an attack bonus; paramType 1 is a
				// percentage, param 50 giving 0.5, and anything else is flat.
				if (param.answerSkillData.target == 2
				    || param.answerSkillData.target == 3)
				{
					if (param.answerSkillData.paramType == 1)
					{
						atkUpPercentageAS += param.answerSkillData.param / 100f;
					}
					else
					{
						atkUpValueAS += param.answerSkillData.param;
					}

				}

				attackNum = 1;
				if (param.answerSkillData.target == 2)
				{
					attackType = Card.AttackType.Single;
				}
				else if (param.answerSkillData.target == 3)
				{
					attackType = Card.AttackType.All;
				}
			}

			break;
		case SkillData.Type.RushAttack:
			// param2 is a total percentage and only the part above 100 counts: 150 gives 0.5, and
			// 80 clamps to 0. param sets both hits and targets.
			atkUpPercentageAS += (float)Mathf.Max(0, param.answerSkillData.param2 - 100) / 100f;
			targetNum = param.answerSkillData.param;
			attackNum = param.answerSkillData.param;
			attackType = Card.AttackType.Rush;
			break;
		case SkillData.Type.AttributeCritical:
			// param2 above 1 turns the critical into a rush with param2 hits and targets;
			// otherwise it is a single attribute-critical hit.
			if (param.answerSkillData.param2 > 1) {
				targetNum = param.answerSkillData.param2;
				attackNum = param.answerSkillData.param2;
				attackType = Card.AttackType.AttributeCriticalRush;
			}else{
				attackNum = 1;
				attackType = Card.AttackType.AttributeCritical;
			}
			
			break;
		case SkillData.Type.Absorption:
			break;
		case SkillData.Type.DyingPowerUp:
			break;
		case SkillData.Type.ComboPowerUp:
			break;
		case SkillData.Type.GanbleAttack:
			break;
		case SkillData.Type.Anger:
			{
				// The bonus scales with the deck's dead count; for example param 20 with paramType
				// 1 and 2 dead cards gives 0.4.
				int deadCount = DeckManager.GetInstance().GetDeadCount();

				if (param.answerSkillData.paramType == 1)
				{
					float val = param.answerSkillData.param / 100f;
				 	atkUpPercentageAS += (val * deadCount);
				}
				else if (param.answerSkillData.paramType == 2)
				{
					atkUpValueAS += (param.answerSkillData.param * deadCount);
				}

			}

			break;
		case SkillData.Type.DeckAttributePowerUp:
			{
				// Counts how many of attributes 0, 1 and 2 appear in the deck, from 0 to 3; other
				// attribute values add nothing.
				bool hasFire = false;
				bool hasWater = false;
				bool hasThunder = false;

				foreach (UserDeckData playerD in DeckManager.GetInstance().deckData)
				{
					// 火
					if (playerD.attr == 0)
					{
						hasFire = true;
					}
					// 雷
					else if (playerD.attr == 2)
					{
						hasThunder = true;
					}
					// 水
					else if (playerD.attr == 1)
					{
						hasWater = true;
					}
				}

				int upNum = 0;
				upNum += (hasFire ? 1 : 0);
				upNum += (hasWater ? 1 : 0);
				upNum += (hasThunder ? 1 : 0);

				if (param.answerSkillData.paramType == 1)
				{
					float val = param.answerSkillData.param / 100f;
					// For example, param 10 with fire and water present gives 2 × 0.1 = 0.2.
					atkUpPercentageAS += (val * upNum);
				}
				else if (param.answerSkillData.paramType == 2)
				{
					atkUpValueAS += (param.answerSkillData.param * upNum);
				}
			}

			break;
		case SkillData.Type.QuizAttributeCount:
			{
				int attr = QuizManager.GetInstance().currentQuiz.attr;

				int upParam = 0;
				// Attributes 0–2 use param, 3–5 use param2 and 6 uses param3; any other attribute
				// gives no bonus.
				if (attr == 0 || attr == 1 || attr == 2)
				{
					upParam = param.answerSkillData.param;
				}
				else if (attr == 3 || attr == 4 || attr == 5)
				{
					upParam = param.answerSkillData.param2;
				}
				else if (attr == 6)
				{
					upParam = param.answerSkillData.param3;
				}

				if (param.answerSkillData.paramType == 1)
				{
					float val = upParam / 100f;
					atkUpPercentageAS += val;
				}
				else if (param.answerSkillData.paramType == 2)
				{
					atkUpValueAS += upParam;
				}
			}

			break;
		case SkillData.Type.GoodHealthPowerUp:
			{
				// The param2 bonus is applied here with no HP check; paramType 1 is a percentage
				// and anything else is flat.
				if (param.answerSkillData.paramType == 1)
				{
					atkUpPercentageAS += (param.answerSkillData.param2 / 100f);
				}
				else
				{
					atkUpValueAS += param.answerSkillData.param2;
				}
			}
			break;
		case SkillData.Type.BreedCritical:
				attackNum = 1;
				attackType = AttackType.BreedCritical;
			break;
		}
	}

	/// <summary>
	/// Called while in State.AnswerSkill; it returns until timeSpawn drops below zero, then applies
	/// support effects once and switches to State.Active, which ends this stage.
	/// </summary>
	public void StateAnswerSkill()
	{
		timeSpawn -= Time.deltaTime;
		if (timeSpawn < 0f) {

			int specAttackUp;
			int specRecover;
			int specRecoverValue;
			float attackUp;
			int attackUpValueAS;
			int attackUpTarget;
			
			CalculateSupportAnswerSkillParam(QuestManager.GetInstance().comboNum, out attackUp, out attackUpValueAS, out specRecoverValue, out specRecover, out attackUpTarget, out specAttackUp);

			// Party attack-up is only applied when the support target is 1; with target 0 the
			// attack values are not applied here.
			if (attackUp > 0 || attackUpValueAS > 0) {
				if (attackUpTarget == 1) {
					DeckManager.GetInstance().AttackUpParty(specAttackUp, attackUp, attackUpValueAS);
				}
			}
			
			// Recovery goes to this card alone for target 0 and to the whole party for target 1.
			if (specRecover > 0) {
				if (attackUpTarget == 0) {
					DeckManager.GetInstance().Recover(this, specRecoverValue, specRecover, specAttackUp, false);
				} else if (attackUpTarget == 1) {
					DeckManager.GetInstance().RecoverParty(specRecoverValue, specRecover, specAttackUp, false);
				}
			}
			
			SupportAnswerSkillEffect();
			
			state = State.Active;

			return;
		} else {
			return;
		}
	}

	/// <summary>
	/// Only the Attack type spawns an effect here; with target 1 it also plays the party attack-up
	/// effect for the skill's combined attribute.
	/// </summary>
	public void SupportAnswerSkillEffect()
	{
		switch( (SkillData.Type)param.answerSkillData.type )
		{
		case SkillData.Type.Attack: {
			GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/AS_Attack"));
			as_attack = obj;
			obj.transform.parent = CardBody.transform;
			obj.transform.localPosition = new Vector3(0, 0, -10f);

			if (param.answerSkillData.target == 1) {
		    	SkillData skillData = param.answerSkillData as SkillData;
				int attr = Utils.ToAttr(skillData.fire, skillData.thunder, skillData.water);
				DeckManager.GetInstance().AttackUpPartyEffect(attr);
			}
			break;
		}
		}
	}


}
