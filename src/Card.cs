/*
 * Drives a card's part in battle: taking hits, healing, clearing bad statuses, choosing whom to
 * attack, computing attack damage, and showing summon and special-skill effects. SetupAttack is
 * the attack entry point: it picks targets (through GetFinalTarget for a single target), prices
 * each hit with CalculateFinalDamage, and records the pledged damage in each enemy's
 * contractDamage. GetKillList reads that pledged damage back, so later attackers can see hits
 * already queued. GetFinalTarget runs a chain of Check filters, from GetKillList through
 * GetMinCurrentHPList, and each filter narrows a shared list by ref. Many methods write the shared
 * state field, which the iTween callback OnCompleteDamageShake later reads.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public partial class Card : Character
{
	void OnAttackBallsHit(UnityEngine.Object ball_obj)
	{
		// A null ball_obj passes this cast and is caught by the check below; a non-null object
		// that is not a Ball makes the cast throw.
		Ball ball = (Ball)ball_obj;
		int damage = 0;

		if(ball != null)
		{
			damage = ball.contructDamage;
			// A negative contructDamage marks an unset value. It is logged, and a fallback is
			// derived from attackEnemyNum.
			if(damage < 0)
			{
				Debug.LogWarning("Not set ball.contructDamage");
				damage = attackEnemyNum/2;
				if(attackEnemyNum > 1){ damage /= attackEnemyNum; }
				damage = damage*UnityEngine.Random.Range(90,110)/100;
			}
			if(ball._target != null)
			{
				Enemy enemy = (Enemy)ball._target;
				if(enemy != null)
				{
					// The damage goes to the ball's own target, so each ball of a multi-target
					// attack hits the enemy it flew to.
					enemy.AddDamage(this, damage, ball.damageAttr, AttackType.All, false, false);
				}
			}
		}
	}

	public void OnCardReturn()
	{
		// This reverses the child toggling done in AppearChara, swapping the large art back for
		// the small card art before the card slides home.
		CardCharaBig.animation.Play("out");
		Utils.DeactivateChildren(CardCharaBig, false);
		Utils.DeactivateChildren(CardChara, true);
		SetDefaultPos(0.3f, iTween.EaseType.easeInOutBack);
		state = State.Idle;
	}

	public void SetDefaultPos(float _time, iTween.EaseType ease_type)
	{
        // iTween.Complete finishes any tween still running on cardObject, so the new move starts
        // from a settled position instead of fighting an older tween.
        iTween.Complete(cardObject);
        iTween.MoveTo(cardObject, iTween.Hash("position", Vector3.up*10, "time", _time,
			"islocal", true, "easetype", ease_type));
	}

	public void RecoverHp(int _param, int _attr, bool is_super_skill)
	{
		// _attr is a bitmask with one bit per attribute. For example, if param.attr is 1 its bit
		// is 2, so _attr 5 (bits 1 and 4) gives 2 & 5 = 0 and nothing is healed.
		if(((1 << param.attr) & _attr) == 0)
		{
			return;
		}
		param.currentHp += _param;
		// Healing never lifts HP above param.health.
		if(param.currentHp > param.health)
		{
			param.currentHp = param.health;
		}
		// The HP bar width is the fraction of HP left. For example, 300 of 1200 HP gives an x
		// scale of 0.25.
		CardHP.transform.localScale = new Vector3((float)param.currentHp/(float)param.health, 1, 1);

		// The recover effect is created once and then kept for later heals. The number, flash and
		// sound below appear only for a positive amount.
		if(recover == null)
		{
			recover = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/AS_Recover"));
			recover.transform.parent = CardBody.transform;
			recover.transform.localPosition = Vector3.zero;
		}

		if(_param > 0)
		{
			AddRecoverFont(_param);
			if(is_super_skill) PlayHealFlash();

			// The sound is skipped while it is already playing, so several cards healing at once
			// make one sound, not a stack.
			if(!SoundManager.GetInstance().IsPlayingSE(SoundManager.SE.Recovery))
			SoundManager.GetInstance().Play(SoundManager.SE.Recovery,-1);
		}
	}

	/// <summary>
	/// Shows the amount in the first free slot of recoverFont. A slot is free when it is null, and
	/// in Unity that includes an object that has been destroyed. When every slot is taken, no
	/// number is shown.
	/// </summary>
	public void AddRecoverFont(int param)
	{
		int count = 0;
		foreach(GameObject obj in recoverFont)
		{
			if(obj == null)
			{
				recoverFont[count] = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/RecoverFont"));
				if(recoverFont[count])
				{
					recoverFont[count].transform.parent = CardHPBG.transform;
					recoverFont[count].GetComponent<exSpriteFont>().text = string.Empty + param.ToString();
					// Even slots sit at x 0 and odd slots at x 5, so numbers in neighbouring slots
					// do not fully overlap. z -14 draws them in front of the HP bar.
					recoverFont[count].transform.localPosition = new Vector3(count%2 == 0 ? 0 : 5, 70, -14);
					break;
				}
			}
			count ++;
		}
	}

	public void PlayHealFlash()
	{
		// Each call makes a new instance, and healFlash keeps only the newest one.
		healFlash = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/superHeal"));
		healFlash.transform.parent = CardBody.transform;
		healFlash.transform.localPosition = Vector3.zero;
	}

	/// <summary>
	/// Each bit clears one status: 1 WeakenAttribute, 2 Stun, 4 SkillStun, 8 Poison. For example,
	/// 10 (8|2) clears Poison and Stun. The flash and sound below play even when no bit is set.
	/// </summary>
	public void RecoverStatus(int recoverStatusBitFlag, bool isRecoverHp = false)
	{
		if((recoverStatusBitFlag & 1) != 0)
		{
			DestroyBuff(BuffType.WeakenAttribute);
		}
		if((recoverStatusBitFlag & 2) != 0)
		{
			DestroyBuff(BuffType.Stun);
		}
		if((recoverStatusBitFlag & 4) != 0)
		{
			DestroyBuff(BuffType.SkillStun);
		}
		if((recoverStatusBitFlag & 8) != 0)
		{
			DestroyBuff(BuffType.Poison);
		}

		PlayRecoverStatusFlash();

		SoundManager _soundManager = SoundManager.GetInstance();
		if(!_soundManager.IsPlayingSE(SoundManager.SE.Composition)) _soundManager.Play(SoundManager.SE.Composition, 3);
	}

	public void PlayRecoverStatusFlash()
	{
		recoverStatusFlash = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/superRecoverStatus"));
		recoverStatusFlash.transform.parent = CardBody.transform;
		recoverStatusFlash.transform.localPosition = Vector3.zero;
	}

	public void PlaySSHaste(int num)
	{
		// isEnableHaste allows only one haste grant until OnDeath clears the flag.
		if(param.isEnableHaste) return;

		// The SS turns are added before the flag is set, through AddSSTurn, so the ready or charge
		// effect is refreshed too.
		AddSSTurn(num);

		param.isEnableHaste = true;

		GameObject effectObj = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/eff_dmg_haste"));
		effectObj.transform.parent = CardBody.transform;
		effectObj.transform.localPosition = Vector3.zero;
		effectObj.transform.localScale = Vector3.one;
	}

	public void PlaySSQuick(int num)
	{
		// クイック状態：num ターンの間、通常攻撃回数が倍になる
		SetupBuff(BuffType.Quick, 2, 0, param.attr, num);

		// Unlike PlaySSHaste there is no guard, so each call reapplies the buff and spawns another
		// effect.
		GameObject effectObj = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/eff_dmg_haste"));
		effectObj.transform.parent = CardBody.transform;
		effectObj.transform.localPosition = Vector3.zero;
		effectObj.transform.localScale = Vector3.one;
	}

	/// <summary>
	/// Reduces HP by an enemy hit. Unless fixedDamage is set or enemyAttr is -1, the hit is first
	/// raised by a WeakenAttribute buff and then lowered by every defence. The hit is at least 1
	/// before these changes, but it can reach 0 after the defences. Guts can cap it so the card
	/// keeps 1 HP, and reaching 0 HP calls OnDeath.
	/// </summary>
	public void AddDamage(int enemyAttr, int enemyAttack, bool fixedDamage, bool showDamageFont = true)
	{
		iTween.ShakePosition(GameManager.GetInstance().BattleCamera.gameObject, iTween.Hash("x", UnityEngine.Random.Range(0.8f, 1.2f), "y", UnityEngine.Random.Range(0.8f, 1.2f), "time", UnityEngine.Random.Range(0.14f, 0.2f)));

		if(enemyAttack < 1) enemyAttack = 1;

		if(!fixedDamage)
		{
			if(enemyAttr != -1)
			{
				Buff weakenBuff = GetBuff(BuffType.WeakenAttribute);
				// The weakening raises the hit before any defence applies. valueType 1 adds a
				// percentage and 2 adds a flat amount. For example, 1000 with 20% becomes 1200.
				if(weakenBuff != null && (((1 << enemyAttr) & weakenBuff.attr) > 0))
				{
					if(weakenBuff.valueType == 1)
					{
						enemyAttack += (int)(enemyAttack * (weakenBuff.value / 100f));
					}
					else if(weakenBuff.valueType == 2)
					{
						enemyAttack += weakenBuff.value;
					}
				}

				float percentage = 0;
				int value = 0;
				// Guard from AddGuard uses bits 1, 2 and 4 for enemy attributes 0, 1 and 2, the
				// same as 1 << enemyAttr. guardParamType 1 is a percentage and 2 is a flat cut;
				// any other type adds nothing.
				if(guardAttr != 0)
				{
					if(enemyAttr == 0 && ((guardAttr & 1) != 0))
					{
						if(guardParamType == 1)
						{
							percentage += guardParam/100f;
						}
						else if(guardParamType == 2)
						{
							value += guardParam;
						}
					}
					if(enemyAttr == 1 && ((guardAttr & 2) != 0))
					{
						if(guardParamType == 1)
						{
							percentage += guardParam/100f;
						}
						else if(guardParamType == 2)
						{
							value += guardParam;
						}
					}
					if(enemyAttr == 2 && ((guardAttr & 4) != 0))
					{
						if(guardParamType == 1)
						{
							percentage += guardParam/100f;
						}
						else if(guardParamType == 2)
						{
							value += guardParam;
						}
					}
				}
				if(GetBuff(BuffType.Guard) != null)
				{
					Buff guardBuff = GetBuff(BuffType.Guard);
					if(((1 << enemyAttr) & guardBuff.attr) != 0)
					{
						// For buffs, valueType 2 is a flat cut, and every other valueType counts
						// as a percentage.
						if(guardBuff.valueType == 2)
						{
							value += guardBuff.value;
						}
						else
						{
							percentage += guardBuff.value/100f;
						}
					}
				}
				if(HasAwakeSkill(SkillData.AwakeType.Guard))
				{
					float addPercentage = 0;
					int addValue = 0;
					// The awakened guard skill adds both a percentage and a flat part for this
					// attribute.
					GetAwakeSkillGuardInfo(enemyAttr, out addPercentage, out addValue);
					percentage += addPercentage;
					value += addValue;
				}
				if(GetBuff(BuffType.Provoking) != null)
				{
					Buff provokingBuff = GetBuff(BuffType.Provoking);
					if(((1 << enemyAttr) & provokingBuff.attr) != 0)
					{
						if(provokingBuff.valueType == 2)
						{
							value += provokingBuff.value;
						}
						else
						{
							percentage += provokingBuff.value/100f;
						}
					}
				}
				// Percentages from all sources add together and are applied once, then flat cuts
				// follow. For example, 1200 with 0.3 and 50 flat gives 1200 - 360 - 50 = 790. A
				// percentage sum above 1 drives the value negative, and the clamp below turns it
				// into 0.
				enemyAttack -= (int)(enemyAttack * percentage);
				enemyAttack -= value;
				enemyAttack = Mathf.Max(enemyAttack, 0);
			}
		}

		// With guts, a killing hit is trimmed so HP ends at exactly 1. For example, 50 HP hit for
		// 80 gives remain -30, so the hit becomes 49.
		int remain = (int)param.currentHp - enemyAttack;
		if(remain < 1 && IsSurviveWithGuts())
		{
			enemyAttack = (int)param.currentHp - 1;
			SoundManager.GetInstance().Play(SoundManager.SE.Atk_F_Sp_Small,-1);
			GutsEffect();
		}

		param.currentHp -= enemyAttack;
		// OnDeath also forces HP to 0, so the bar below shrinks to nothing.
		if(param.currentHp < 1)
		{
			OnDeath();
		}

		CardHP.transform.localScale = new Vector3((float)param.currentHp/(float)param.health, 1, 1);

		if(isDamageShakeEnable)
		{
			// The Damage state is not set during the special skill, Line or Return states, so a
			// hit does not break an attack sequence. OnCompleteDamageShake puts Damage back to
			// Idle.
			if(state != State.SpecialSkill && state != State.Line && state != State.Return)
				state = State.Damage;
			// Finishing the old shake first lets each new hit restart the shake instead of
			// layering over one in progress.
			iTween.Complete(CardBody.gameObject);
			iTween.ShakePosition(CardBody.gameObject, iTween.Hash("x", 10, "time", 0.5f,
				"islocal", true, "oncomplete", "OnCompleteDamageShake", "oncompletetarget", gameObject));
		}
		else
		{
			state = State.Idle;
		}

		if(showDamageFont)
		{
			// Create Damage Font
			damageFont = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/DamageFont"));
			damageFont.transform.parent = CardHPBG.transform;
			// The number shown is the final amount after defences and guts, not the enemy's raw
			// attack.
			damageFont.GetComponent<exSpriteFont>().text = string.Empty + enemyAttack.ToString();
			DamageFont damageFontScript = damageFont.GetComponent<DamageFont>();
			damageFontScript.SetGUI();
			damageFont.transform.localPosition = Vector3.zero;	// Resultだとこれしないと、位置が飛ぶ
			damageFont.transform.localPosition += Vector3.forward*-14;	// Zを少し前にする
		}

		// The damage sound plays only when it is not already playing, so simultaneous hits give
		// one sound.
		if(!SoundManager.GetInstance().IsPlayingSE(SoundManager.SE.Damage))
		SoundManager.GetInstance().Play(SoundManager.SE.Damage,-1);	// bossと同じ音
	}

	/// <summary>
	/// iTween calls this by name through the oncomplete entry in AddDamage, so renaming it breaks
	/// that link. It only resets Damage, so a state set meanwhile by another action stays.
	/// </summary>
	void OnCompleteDamageShake()
	{
		if(state == State.Damage)
		{
			state = State.Idle;
		}
	}

	/// <summary>
	/// Resets haste so a revived card can receive PlaySSHaste again. It also removes the
	/// skill-ready effect, the SSR card effect and all buffs.
	/// </summary>
	void OnDeath()
	{
		param.currentHp = 0;
		param.isEnableHaste = false;
		CardChara.renderer.material.color = DEAD_COLOR;
		if(specialSkillValidEffect != null)
		{
			Destroy(specialSkillValidEffect);
			specialSkillValidEffect = null;
		}
		ssCardEffect.gameObject.SetActive(false);
		DestroyBuffs();
	}

	public void SetupAttack(float time)
	{
		// 演出上の都合で、Cleanupもここでやる・・・
		if(_attackBall != null)
		{
			// The previous attack's ball and appear effects are removed here, before the next
			// attack is set up.
			_attackBall.Cleanup();
			Destroy(_attackBall.gameObject);
			_attackBall = null;
		}

		Destroy(apearEffect);
		Destroy(PerticleEffect);
		apearEffect = null;
		PerticleEffect = null;

		// The all-target branch: living enemies are preferred (those that can take damage and are
		// not already doomed by pledged damage). Failing that, any non-null enemy is used, and
		// with none at all the card returns.
		if(_attackType == AttackType.All)
		{
			// ↑でKillList条件にあったりしたとしても、
			// サーバーの処理で、とどめさされているはずだから、
			// 結果の状態を再現しつつ、がんばる。

			// 残っている生存敵リストを作る。(きぜつしてなくて、スタンしてなくて。)
			targets.Clear();
			Enemy[] enemys = EnemyManager.GetInstance().GetAllEnemy();
			foreach(Enemy enemy in enemys)
			{
				if(enemy == null) continue;
				if(!enemy.IsValidDamage()) continue;
				if(enemy.IsDeathContruct()) continue;
				targets.Add(enemy);
			}
			// おわー。誰も生存してなかった。
			if(targets.Count <= 0)
			{
				// 死んでる人たちでいい。
				foreach(Enemy enemy in enemys)
				{
					if(enemy == null) continue;
					targets.Add(enemy);
				}
				// なにこれ。不幸。返れ。
				if(targets.Count == 0)
				{
					state = State.Return;
				}
			}

			// 攻撃するよ(ダメージはまだ入れない)
			Vector3[] positions = new Vector3[targets.Count];
			int[] damages = new int[targets.Count];
			if(param.answerSkillData.param3 == 0) // 複数攻撃フラグ
			{
				// targetCount is a field. The single-target branch below reuses its last value,
				// raising 0 to 1.
				targetCount = targets.Count;
			}
			else
			{
				targetCount = 1;
			}
			for(int i = 0; i < targets.Count; i++)
			{
				positions[i] = targets[i].transform.position;
				damages[i] = CalculateFinalDamage(targets[i], IsValidAnswerSkill,
					QuestManager.GetInstance().comboNum, (int)param.currentHp, targetCount,
					attackUpPercentageAS, attackUpValueAS, ref attackSeed);
				// ワイルドパイレーツだと、ArmorBreak反映させて返ってくるから、
				// 反映させとく
				int overhead = targets[i].FixDamageWithBuff(damages[i], param.attr);
				// contractDamage builds up across attackers. GetKillList adds it to its
				// prediction, so pledged hits count before they land.
				targets[i].contractDamage += overhead;
			}
			SetAllAttackEffect(positions, time, damages, param.attr);
			// Lines is set only when some target exists, so an empty list keeps Return from above.
			if(targets.Count > 0) state = State.Lines;
		}
		else
		{
			if(targetCount == 0) targetCount = 1;	// targetの敵数は、最低1体。(きぜつとかで0体になることあり)

			// ランダムの場合はnullになることを忘れずに !! (がんばれ)
			Enemy enemy = GetFinalTarget();
			// When the resolved target differs from the manual choice (dead or not targeting),
			// manual targeting is dropped so it does not carry into later attacks.
			if(manualTarget != enemy)
			{
				isTargeting = false;
				manualTarget = null;
			}
			target = enemy;
			if(target != null)
			{
				target.isSameAttackOk = true;	// 攻撃対象が同じ場合、攻撃エフェクトをスキップしない
				int enemyAttack = CalculateFinalDamage(target, IsValidAnswerSkill,
					QuestManager.GetInstance().comboNum, (int)param.currentHp, targetCount,
					attackUpPercentageAS, attackUpValueAS, ref attackSeed);
				// ワイルドパイレーツだと、ArmorBreak反映させて返ってくるから、
				// 反映させとく
				int overhead = target.FixDamageWithBuff(enemyAttack, param.attr);
				target.contractDamage += overhead;
				SetupAttackEffect(target.gameObject.transform.position, time, enemyAttack, param.attr);

				// A null target means no enemy could be resolved, so the card goes to Return
				// without an attack effect.
				state = State.Line;
			}
			else
			{
				state = State.Return;
			}
		}

		// The large art shrinks away only on the last or only attack, or when the attack was
		// abandoned.
		if(_currentAttackNum <= 1 || state == State.Return)
		{
			iTween.ScaleTo(CardCharaBig.transform.FindChild("mychara").gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.5f));
		}
	}

	public int CalculateFinalDamage(Enemy target, bool isValidAS, int comboNum,
									int currentHp, int targetCount, float atkUpPercentageAS,
									int atkUpValueAS, ref int seed)
	{
		// The global Random state is saved and the card's own seed is loaded, so every draw here
		// comes from the card's stream. The advanced seed is handed back through seed, and the
		// global state is restored before returning.
		int lastSeed = UnityEngine.Random.seed;
		UnityEngine.Random.seed = seed;
		// The bonus parameters are value copies, so answer-skill bonuses apply only to this call
		// and never change the card's fields.
		if(isValidAS && param.answerSkillData != null)
		{
			switch((SkillData.Type)param.answerSkillData.type)
			{
				case SkillData.Type.AttributeCritical:
					// The fire, water and thunder flags become one mask. For example, fire 1,
					// water 0 and thunder 1 gives 5. A thunder target (attr 2) tests 5 & 4, which
					// is non-zero, so the bonus applies.
					int attr = param.answerSkillData.fire | (param.answerSkillData.water<<1) | (param.answerSkillData.thunder<<2);
					if((attr & (0x01 << target.GetAttr())) != 0)
					{
						// paramType 1 adds param as a percentage (param/100); any other paramType
						// adds it as a flat value. The cases below follow the same split.
						if(param.answerSkillData.paramType == 1)
						{
							atkUpPercentageAS += param.answerSkillData.param/100f;
						}
						else
						{
							atkUpValueAS += param.answerSkillData.param;
						}
					}
					break;
				case SkillData.Type.DyingPowerUp:
					if(param.answerSkillData.paramType == 1)
					{
						atkUpPercentageAS += param.answerSkillData.param2/100f;
					}
					else
					{
						atkUpValueAS += param.answerSkillData.param2;
					}
					break;
				case SkillData.Type.ComboPowerUp:
					// The combo bonus needs at least param combos; param2 then holds the bonus
					// amount.
					if(comboNum >= param.answerSkillData.param)
					{
						if(param.answerSkillData.paramType == 1)
						{
							atkUpPercentageAS += param.answerSkillData.param2/100f;
						}
						else
						{
							atkUpValueAS += param.answerSkillData.param2;
						}
					}
					break;
				case SkillData.Type.GanbleAttack:
					if(param.answerSkillData.paramType == 1)
					{
						// Integer Random.Range excludes its upper bound. For example, param 10 and
						// param2 50 add between 0.10 and 0.49.
						atkUpPercentageAS += UnityEngine.Random.Range((int)param.answerSkillData.param, (int)param.answerSkillData.param2)/100f;
					}
					else
					{
						atkUpValueAS += UnityEngine.Random.Range((int)param.answerSkillData.param, (int)param.answerSkillData.param2);
					}
					break;
				case SkillData.Type.BreedCritical:
					// The bonus applies when the target's breedNum equals any one of param2
					// through param6.
					if(param.answerSkillData.param2 == target.param.breedNum ||
					   param.answerSkillData.param3 == target.param.breedNum ||
					   param.answerSkillData.param4 == target.param.breedNum ||
					   param.answerSkillData.param5 == target.param.breedNum ||
					   param.answerSkillData.param6 == target.param.breedNum)
					{
						if(param.answerSkillData.paramType == 1)
						{
							atkUpPercentageAS += param.answerSkillData.param/100f;
						}
						else
						{
							atkUpValueAS += param.answerSkillData.param;
						}
					}
					break;
			}
		}

		// This draw always comes last in the stream, after any GanbleAttack roll, so skill type
		// changes how far the seed advances.
		float aishouValue = UnityEngine.Random.Range(0.9f, 1.1f);	// 相性乱数
		seed = UnityEngine.Random.seed;
		UnityEngine.Random.seed = lastSeed;
		return Utils.CaluculateDamage(baseAttack, targetCount, atkUpPercentageAS, attackUpPercentageSS, atkUpValueAS, attackUpValueSS, param.attr,target.GetAttr(), comboNum, aishouValue);
	}

	// この攻撃の対象エネミーをだす。
	Enemy GetFinalTarget()
	{
		Enemy enemy = manualTarget; // 手動が最優先
		// The manual target is used only while it exists, is not doomed by pledged damage, and
		// isTargeting is on. Otherwise the automatic filter chain decides.
		if(enemy == null || enemy.IsDeathContruct() || !isTargeting)
		{
			enemy = null;

			// 生きてて、きぜつしてないと、まず殺せる敵はいないと条件が始まる。
			Enemy[] enemys = EnemyManager.GetInstance().GetAllEnemy();
			// The filters work on a copy, so narrowing never changes EnemyManager's array.
			List<Enemy> targetEnemys = new List<Enemy>(enemys);
			Check check = new Check(GetKillList);
			// Each filter narrows the list and returns the next filter or null.
			// GetMinCurrentHPList always returns null, so the loop ends.
			while(check != null)
			{
				check = check(ref targetEnemys);
			}

			if(targetEnemys.Count > 0)
			{
				if(targetEnemys.Count > 1)
				{
					// Enemies still tied after every filter are chosen at random; Range(0, Count)
					// can return any index.
					return targetEnemys[UnityEngine.Random.Range(0, targetEnemys.Count)];
				}
				return targetEnemys[0];
			}

			// 絶対に死んでないはずなんだが、狙えなかったのかな、死んでんのかな、ばぐったな・・・
			// とりあえず、武器の相性だけみてテキトーにぶっとばす。
			if(enemy == null)
			{
				Debug.Log("Random Targetting : " + name);
				return EnemyManager.GetInstance().GetRandomEnemy(param.attr);
			}
		}
		return enemy;
	}

	/// <summary>
	/// Predicts this card's hit with the 0.9 aishou factor, the low end of the range drawn in
	/// CalculateFinalDamage. Answer-skill bonuses are left out, and damage already pledged by
	/// others is added. For example, 420 predicted plus 100 pledged is 520, so an enemy with 500 HP
	/// joins the kill list.
	/// </summary>
	Check GetKillList(ref List<Enemy> enemys)
	{
		List<Enemy> noKillList = new List<Enemy>();
		List<Enemy> killList = new List<Enemy>();
		foreach(Enemy enemy in enemys)
		{
			if(enemy == null)
			{
				continue;
			}
			if(!enemy.IsValidDamage()) continue;
			if(enemy.IsDeathContruct()) continue;

			int attackPower = Utils.CaluculateDamage(baseAttack, targetCount, attackUpPercentageAS, attackUpPercentageSS, attackUpValueAS,
				attackUpValueSS, param.attr,
				enemy.GetAttr(), QuestManager.GetInstance().comboNum, 0.9F) + enemy.contractDamage;
			if(enemy.param.currentHp < attackPower)
			{
				killList.Add(enemy);
			}
			else
			{
				noKillList.Add(enemy);
			}
		}

		// With no kill, the survivors are kept, and they go to the aishou filter only if more than
		// one is left. If the list ends empty, GetFinalTarget falls back to a random enemy.
		if(killList.Count == 0)
		{
			enemys = noKillList;
			if(noKillList.Count > 1)
			{
				return new Check(GetGoodAishouList);
			}
			return null;
		}
		else if(killList.Count == 1)
		{
			enemys = killList;
			return null;
		}
		enemys = killList;
		return new Check(GetGoodAishouList);
	}

	/// <summary>
	/// An AISHOU factor of 1.5 marks a favourable matchup for this card's attribute against the
	/// target's attribute.
	/// </summary>
	Check GetGoodAishouList(ref List<Enemy> enemys)
	{
		List<Enemy> goodAishouList = new List<Enemy>();
		foreach(Enemy enemy in enemys)
		{
			if(Consts.AISHOU[param.attr, enemy.param.attr] == 1.5f)
			{
				goodAishouList.Add(enemy);
			}
		}
		if(goodAishouList.Count == 0)	// ゼロだったら-次。
		{
			// The list is passed on unchanged, so the neutral filter sees all candidates.
			return new Check(GetNormalAishouList);
		}
		else if(goodAishouList.Count == 1)	// 1つだったらそれの確定
		{
			enemys = goodAishouList;
			return null;
		}
		else	// 複数いたら再度チェック。
		{
			enemys = goodAishouList;
			return new Check(GetMinTurnList);
		}
	}

	Check GetNormalAishouList(ref List<Enemy> enemys)
	{
		List<Enemy> goodAishouList = new List<Enemy>();
		foreach(Enemy enemy in enemys)
		{
			if(Consts.AISHOU[param.attr, enemy.param.attr] == 1f)
			{
				goodAishouList.Add(enemy);
			}
		}
		// With no neutral matchups, the list stays as it was and is passed on to the turn filter.
		if(goodAishouList.Count == 1)
		{
			enemys = goodAishouList;
			return null;
		}
		else if(goodAishouList.Count > 1)
		{
			enemys = goodAishouList;
		}
		return new Check(GetMinTurnList);
	}

	Check GetMinTurnList(ref List<Enemy> enemys)
	{
		if(enemys.Count <= 1)
		{
			return null;
		}

		// The first entry after sorting is the reference. Every later entry with a larger
		// currentTurn is removed, and i advances only when nothing is removed, because RemoveAt
		// shifts the entries down. For example, turns 2, 2, 3 leave the two entries with turn 2
		// for the HP filter.
		enemys.Sort(new TurnComparer());
		int minTurn = enemys[0].param.currentTurn;
		for(int i = 1; i < enemys.Count;)
		{
			if(minTurn < enemys[i].param.currentTurn)
			{
				enemys.RemoveAt(i);
				continue;
			}
			i++;
		}

		if(enemys.Count == 1)
		{
			return null;
		}
		return new Check(GetMinCurrentHPList);
	}

	Check GetMinCurrentHPList(ref List<Enemy> enemys)
	{
		if(enemys.Count <= 1)
		{
			return null;
		}
		// The same trimming is done on currentHp. Entries still tied go back to GetFinalTarget for
		// a random pick.
		enemys.Sort(new CurrentHPComparer());
		int minHp = enemys[0].param.currentHp;
		for(int i = 1; i < enemys.Count;)
		{
			if(minHp < enemys[i].param.currentHp)
			{
				enemys.RemoveAt(i);
				continue;
			}
			i++;
		}
		return null;
	}

	public void Summon(Vector3 apper_pos)
	{
		// Summon() clears _apperPos and _isApperPos, so they must be set after this call for
		// AppearChara to use the given position.
		Summon();
		_apperPos = apper_pos;
		_isApperPos = true;

        iTween.MoveTo(cardObject, iTween.Hash("position", _apperPos+(Vector3.up*80), "time", 1f));
	}

	public void Summon()
	{
		// この時間演出は、ネットワーク連携してると
		// この時間消化できるので、いらないかも
		timeSpawn = 1;
		// The previous magic circle is destroyed first, so repeated summons do not stack circles.
		if(mahoujinEffect != null)
		{
			Destroy(mahoujinEffect.gameObject);
			mahoujinEffect = null;
		}

		switch(param.attr)
		{
			case 0:
				mahoujinEffect = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/MahoujinFire"));
				break;
			case 1:
				mahoujinEffect = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/MahoujinWater"));
				break;
			case 2:
				mahoujinEffect = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/MahoujinThunder"));
				break;
		}
		mahoujinEffect.transform.parent = CardBody.transform;
		mahoujinEffect.transform.localPosition = new Vector3(0, 0,-10);
		SoundManager.GetInstance().Play(SoundManager.SE.ActionSkill,-1);	// StageControllerのカード出現音

		_apperPos = Vector3.zero;
		_isApperPos = false;
		// The field timeSpawn, set above, and the Mahoujin state are what the summon sequence
		// continues from.
		state = State.Mahoujin;
	}

	void AppearChara(string _file)
	{
		timeSpawn = 0.5f;
		Utils.DeactivateChildren(CardCharaBig, true);
		Utils.DeactivateChildren(CardChara, false);
		Utils.DeactivateChildren(ball.ball, false);

		// The large art is placed over the card, or over the summon position when one was given.
		Vector3 position = CardBody.transform.position;
		if(_isApperPos)
		{
			position = _apperPos;
		}
		// The position goes through the UI camera to screen space, then back out of the battle
		// camera at depth 2, so the 3D art lines up with the 2D card.
		position = GameManager.GetInstance().UICamera.WorldToScreenPoint(position);
		position = new Vector3(position.x, position.y, 2);
		position = GameManager.GetInstance().BattleCamera.ScreenToWorldPoint(position);
		CardCharaBig.transform.position = position;
		CardCharaBig.transform.position += Vector3.up*0.5f;
		
		CardCharaBig.transform.rotation = GameManager.GetInstance().BattleCamera.transform.rotation;

		CardCharaBig.transform.localScale = new Vector3(0.3f, 0.3f, 0.3f);
		CardCharaBig.animation.Play(_file);	
		// apearEffect and PerticleEffect stay alive until SetupAttack destroys them.
		apearEffect = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/Apear"));
		apearEffect.transform.parent = CardBody.transform;
		apearEffect.transform.localPosition = new Vector3(0, 100, -10);
		PerticleEffect = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/particle"));
		PerticleEffect.transform.parent = CardCharaBig.transform;
		PerticleEffect.transform.localPosition = new Vector3(0, 0, -0.5f);
		SoundManager.GetInstance().Play(SoundManager.SE.Summon,-1);
	}

	void AppearCharaSSkill(string _file)
	{
		timeSpawn = 0.5f;
		Utils.DeactivateChildren(CardCharaBig, true);
		Utils.DeactivateChildren(CardBody.gameObject, false);
		Utils.DeactivateChildren(ball.ball, false);
		CardCharaBig.transform.position = new Vector3(0, 0, -8);
		CardCharaBig.transform.rotation = GameManager.GetInstance().BattleCamera.transform.rotation;
		CardCharaBig.transform.localScale = new Vector3(2f, 2f, 2f);
		CardCharaBig.animation.Play(_file);	
		// Starting the special skill uses up its charge. currentSPTurn resets only when the ready
		// effect was showing.
		if(specialSkillValidEffect != null)
		{
			Destroy(specialSkillValidEffect);
			specialSkillValidEffect = null;
			param.currentSPTurn = 0;
		}

		SoundManager.GetInstance().Play(SoundManager.SE.ActionSkill,-1);	// StageControllerのカード出現音
	}

	public void SetAttackActive(bool _flg, bool isTween = true)
	{
		if(_flg)
		{
            if(isTween)
			{
				// Raises the card to local y 40. Deactivating returns it to the y 10 from
				// SetDefaultPos.
				iTween.MoveTo(cardObject, iTween.Hash("y", 40, "time", 0.3f,
					"islocal", true));
			}
			state = State.Active;
		}
		else
		{
			SetDefaultPos(0.3f, iTween.EaseType.easeInOutQuart);
			state = State.Idle;
		}
		Utils.DeactivateChildren(ball.line.gameObject, false);
	}

	public void SetGenreLine(Vector3 pos)
	{
		state = State.GenreLine;
		timeSpawn = 0.3f;
		// The ball runs from pos to a point 25 units along z from the card.
		Vector3[] deathPoints = new Vector3[]{pos, transform.position+(new Vector3(0,0,25))};
		ball.Setup(4, deathPoints, 0.2f, string.Empty, null, gameObject);
		ball.ball.transform.localScale = Vector3.one*16;
		ball.line.SetWidth(40, 40);
	}

	public void AddGuard(int attr, int type, int param)
	{
		// A new guard replaces the previous one instead of adding to it. AddDamage reads these
		// three fields.
		guardAttr = attr;
		guardParam = param;
		guardParamType = type;
		// The barrier effect is made once and kept for later guards.
		if(barrior == null)
		{
			barrior = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/AS_Barrior"));
			barrior.transform.parent = CardBody.transform;
			barrior.transform.localPosition = new Vector3(0, 50, -10);
		}
	}

	public void AddCollect(int num)
	{
		AddSSTurn(num);
	}

	public void AddSSTurn(int num)
	{
		// Turns are added only while the skill is below its timing, and the total is clamped. For
		// example, timing 10, current 8 and num 5 gives 10.
		if(param.spSkillData != null && param.currentSPTurn < param.spSkillData.timing)
		{
			param.currentSPTurn += num;
			if(param.currentSPTurn > param.spSkillData.timing)
			{
				param.currentSPTurn = param.spSkillData.timing;
			}
		}

		// When the skill is not ready, the charge effect plays. SetupSpecialSkillChargeEffect
		// returns early when the ready effect already exists, since SetSpSkillOk also returns
		// false in that case.
		if(!SetSpSkillOk())
		{
			SetupSpecialSkillChargeEffect();
		}
	}

	public void SetSSCardEffect()
	{
		// The SSR effect shows only for a living card with rarity 9 or more.
		if(IsDead())
		{
			ssCardEffect.gameObject.SetActive(false);
		}
		else if(param.rarity >= 9)  // SSRは9
		{
			ssCardEffect.gameObject.SetActive(true);
		}
		else
		{
			ssCardEffect.gameObject.SetActive(false);
		}
	}

	public bool SetSpSkillOk(bool isResurrection = false)
	{
		// A ready effect that already exists returns false, so it is never made twice.
		if(specialSkillValidEffect != null || param == null) return false;
		if(param.spSkillData == null) return false;
		
		bool isOk = false;
		
		// 復活の場合
		if(isResurrection)
		{
			// The resurrection path skips the HP test, so a card can be marked ready while its HP
			// is still 0.
			if(param.currentSPTurn >= param.spSkillData.timing)
			{
				isOk = true;
			}
		}
		// 通常の場合
		else
		{
			if(param.currentSPTurn >= param.spSkillData.timing && param.currentHp > 0)
			{
				isOk = true;
			}
		}
		
		if(isOk) SetupSpSkillOkEffect();
		
		return isOk;
	}

	public void SetupSpSkillOkEffect()
	{
		string path = "Prefabs/Battle/Effect/";
		// An attribute outside 0 to 2 adds no prefab name, leaving only the folder path.
		switch(param.attr)
		{
			case 0: path += "SkillOkFire";break;
			case 1: path += "SkillOkWater";break;
			case 2: path += "SkillOkThunder";break;
		}

		if(specialSkillValidEffect != null)
		{
			Destroy(specialSkillValidEffect);
			specialSkillValidEffect = null;
		}

		specialSkillValidEffect = (GameObject)Instantiate(Resources.Load(path));
		specialSkillValidEffect.transform.parent = CardBody.transform;
		specialSkillValidEffect.transform.localPosition = new Vector3(-28, 30, -10);
		specialSkillValidEffect.transform.localScale = Vector3.one;
	}

	public void SetupSpecialSkillChargeEffect()
	{
		// No charge effect plays once the skill is ready or when the card has no special skill.
		// The effect below is not stored in a field; the FlashSphere coroutine starts by name with
		// 0.5.
		if(specialSkillValidEffect != null || param.spSkillData == null) return;
		
		if(param.currentHp > 0)
		{
			string path = "Prefabs/Battle/Effect/Charge";
			switch(param.attr)
			{
				case 0: path += "Fire";break;
				case 1: path += "Water";break;
				case 2: path += "Thunder";break;
			}
			
			GameObject effect = (GameObject)Instantiate(Resources.Load(path));
			effect.transform.parent = CardBody.transform;
			effect.transform.localPosition = new Vector3(-28, 28, -10);
			effect.transform.localScale = new Vector3(2, 2, 1);
			StartCoroutine("FlashSphere", 0.5f);
		}
	}
}
