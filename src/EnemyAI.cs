/*
 * Decides an enemy's move each turn from ordered lists of gambits, each pairing a target group, a
 * filter condition and an action. Setup wraps the normal and angry GambitData from EnemyAIData in
 * Gambit objects. CreateActionList picks the list for the current mode and advances every gambit's
 * counter. It then runs the gambits in order, handing each Result to the next so NextAnd and
 * NextOr can intersect or merge target sets, and stops at the first gambit that yields an action.
 * If none does, it falls back to an attack with no target.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// 敵思考AIクラス
/// </summary>
public class EnemyAI {

	private static Dictionary<string, int> card = new Dictionary<string, int>();

	public class Gambit {
		private GambitData data;

		public Gambit(GambitData gambitData) {
			this.data = gambitData;
		}

		public class Result {
			public bool isNextAnd = false;
			public bool isNextOr = false;
			public EnemyAction action = null;
			public List<Character> pickupCharacterList = new List<Character>();
			public Result () {
			}
		}
		/// <summary>
		/// Builds candidates from the target group, drops nulls, filters them by condition, adds
		/// any provoking card, and combines the result with prevResult. It produces an action only
		/// when the interval counter allows and the action kind finds usable targets.
		/// </summary>
		public Gambit.Result Exec(Character mine, Gambit.Result prevResult) {
			Gambit.Result result = new Gambit.Result();

			// 対象を列挙
			List<Character> characterList = new List<Character>();
			switch (this.data.target) {
			case GambitData.Target.Mine:
				characterList.Add(mine);
				break;
			case GambitData.Target.Other:
				foreach (Card card in DeckManager.GetInstance().cards) {
					characterList.Add (card);
				}
				break;
			case GambitData.Target.Friend:
				foreach (Enemy enemy in EnemyManager.GetInstance().enemys) {
					if (enemy != mine) {
						characterList.Add (enemy);
					}
				}
				break;
			case GambitData.Target.FriendAndMe:
				foreach (Enemy enemy in EnemyManager.GetInstance().enemys) {
					characterList.Add (enemy);
				}
				break;
			case GambitData.Target.Prev:
				if (prevResult.pickupCharacterList != null) {
					// This reuses the previous list object, so the null removal below also edits
					// prevResult's list.
					characterList = prevResult.pickupCharacterList;
				}
				break;
			}

			// nullが紛れてたら除く
			for (int i=0; i<characterList.Count;) {
				Character chara = characterList[i];
				if (chara == null) {
					characterList.RemoveAt(i);
				} else {
					i++;
				}
			}

			// 条件でさらに絞る
			List<Character> pickupCharacterList = new List<Character>();
			switch (this.data.condition) {
			case GambitData.Conditions.AliveRandom:
				List<Character> aliveList2 = new List<Character>();
				foreach (Character chara in characterList) {
					if (chara.IsDead ()) continue;
					aliveList2.Add(chara);
				}
				if (aliveList2.Count > 0) {
					// The integer Range excludes its upper bound, so every index from 0 to Count-1
					// can be picked.
					pickupCharacterList.Add(aliveList2[UnityEngine.Random.Range(0, aliveList2.Count)]);
				}
				break;
			case GambitData.Conditions.HP_Equal_100per:
				foreach (Character chara in characterList) {
					if (chara.GetHP () == chara.GetMaxHP ()) {
						pickupCharacterList.Add (chara);						
					}
				}
				break;
			case GambitData.Conditions.HP_Less_75per:
				foreach (Character chara in characterList) {
					// HP 30 of 40 gives 0.75, which passes because the test is <=.
					float rate = (float)chara.GetHP () / (float)chara.GetMaxHP ();
					if (rate <= 0.75f) {
						pickupCharacterList.Add (chara);						
					}
				}
				break;
			case GambitData.Conditions.HP_Less_50per:
				foreach (Character chara in characterList) {
					float rate = (float)chara.GetHP () / (float)chara.GetMaxHP ();
					if (rate <= 0.50f) {
						pickupCharacterList.Add (chara);						
					}
				}
				break;
			case GambitData.Conditions.HP_Less_25per:
				foreach (Character chara in characterList) {
					float rate = (float)chara.GetHP () / (float)chara.GetMaxHP ();
					if (rate <= 0.25f) {
						pickupCharacterList.Add (chara);						
					}
				}
				break;
			case GambitData.Conditions.Attr_Good:
				int attr2 = mine.GetAttr();
				// If either side's attribute is -99999 or -1, that side is skipped and nothing is
				// picked for it.
				if ((attr2 != -99999) && (attr2 != -1)) {
					foreach (Character chara in characterList) {
						if (chara.IsDead()) continue;
						int attr4 = chara.GetAttr();
						if ((attr4 != -99999) && (attr4 != -1)) {
							// Row is the acting enemy's attribute and column is the target's, so
							// 1.5 marks targets this enemy is strong against.
							if (Consts.AISHOU[attr2,attr4] == 1.5f) {
								pickupCharacterList.Add(chara);
							}
						}
					}
				}
				break;
			case GambitData.Conditions.Attr_Bad:
				int attr3 = mine.GetAttr();
				if ((attr3 != -99999) && (attr3 != -1)) {
					foreach (Character chara in characterList) {
						if (chara.IsDead()) continue;
						int attr4 = chara.GetAttr();
						if ((attr4 != -99999) && (attr4 != -1)) {
							if (Consts.AISHOU[attr3,attr4] == 0.5f) {
								pickupCharacterList.Add(chara);
							}
						}
					}
				}
				break;
			case GambitData.Conditions.Attr_Fire:
				foreach (Character chara in characterList) {
					if (chara.GetAttr() == 0) {
						pickupCharacterList.Add (chara);						
					}
				}
				break;
			case GambitData.Conditions.Attr_Thunder:
				foreach (Character chara in characterList) {
					if (chara.GetAttr() == 2) {
						pickupCharacterList.Add (chara);						
					}
				}
				break;
			case GambitData.Conditions.Attr_Water:
				foreach (Character chara in characterList) {
					if (chara.GetAttr() == 1) {
						pickupCharacterList.Add (chara);						
					}
				}
				break;
			case GambitData.Conditions.HP_Max_Value:
				Character maxHpChara = null;
				int maxHp = 0;
				foreach (Character chara in characterList) {
					if (chara.IsDead ()) continue;
					if (chara.GetHP () == 0) continue;
					// Because the test is strictly greater, a tie keeps the earlier character in
					// list order. HP_Min_Value below works the same way.
					if (chara.GetHP () > maxHp) {
						maxHp = chara.GetHP();
						maxHpChara = chara;
					}
				}
				if (maxHpChara != null) {
					pickupCharacterList.Add (maxHpChara);						
				}
				break;
			case GambitData.Conditions.HP_Min_Value:
				Character minHpChara = null;
				int minHp = int.MaxValue;
				foreach (Character chara in characterList) {
					if (chara.IsDead ()) continue;
					if (chara.GetHP () == 0) continue;

					if ((chara.GetHP () < minHp)) {
						minHp = chara.GetHP();
						minHpChara = chara;
					}
				}
				if (minHpChara != null) {
					pickupCharacterList.Add (minHpChara);						
				}
				break;
			case GambitData.Conditions.AliveAll:
				foreach (Character chara in characterList) {
					// Aliveness here is HP 0 rather than IsDead, unlike AliveRandom and the
					// Max/Min cases.
					if (chara.GetHP () == 0) continue;
					pickupCharacterList.Add (chara);						
				}
				break;
			case GambitData.Conditions.All:
				foreach (Character chara in characterList) {
					pickupCharacterList.Add (chara);						
				}
				break;
			}

			// 挑発中のキャラクターは対象に含める
			if (IsPlayerIncluded(pickupCharacterList)) {
				Character provokedCharacter = PickupProvokingCard ();
				if (provokedCharacter != null && pickupCharacterList.Contains(provokedCharacter) == false) {
					switch (this.data.condition) {
					case GambitData.Conditions.HP_Equal_100per:
					case GambitData.Conditions.HP_Less_75per:
					case GambitData.Conditions.HP_Less_50per:
					case GambitData.Conditions.HP_Less_25per:
					case GambitData.Conditions.Attr_Fire:
					case GambitData.Conditions.Attr_Water:
					case GambitData.Conditions.Attr_Thunder:
					case GambitData.Conditions.Attr_Good:
					case GambitData.Conditions.Attr_Bad:
					case GambitData.Conditions.AliveAll:
					case GambitData.Conditions.All:
						pickupCharacterList.Add (provokedCharacter);
						break;
					case GambitData.Conditions.AliveRandom:
					case GambitData.Conditions.HP_Max_Value:
					case GambitData.Conditions.HP_Min_Value:
						pickupCharacterList.Clear();
						pickupCharacterList.Add (provokedCharacter);
						break;
					}
				}
			}
			// 前の条件を鑑みて、対象を決定する
			if (prevResult != null) {
				// NextAnd keeps only picks also present in the previous result, in this gambit's
				// order.
				if (prevResult.isNextAnd) {
					foreach (Character atk in pickupCharacterList) {
						foreach (Character btm in prevResult.pickupCharacterList) {
							if (atk == btm) {
								result.pickupCharacterList.Add (atk);
								break;
							}
						}
					}
				} else if (prevResult.isNextOr) {
					// NextOr adds to the previous gambit's own list object, so new picks also show
					// up in prevResult.
					result.pickupCharacterList = prevResult.pickupCharacterList;
					foreach (Character p in pickupCharacterList) {
						if (result.pickupCharacterList.IndexOf (p) == -1) {
							result.pickupCharacterList.Add (p);
						}
					}
				} else {
					result.pickupCharacterList = pickupCharacterList;
				}
			} else {
				result.pickupCharacterList = pickupCharacterList;
			}

			// アクション回数スキップ判定
			if ((this.data.actionCount-1) >= this.data.actionInterval) {			// 今回でスキップ回数を超えるようだったら行動起動する
				this.data.actionCount = 0;

				switch (this.data.action) {
				case GambitData.Actions.NextAnd:
					result.isNextAnd = true;
					break;
				case GambitData.Actions.NextOr:
					result.isNextOr = true;
					break;
				case GambitData.Actions.Attack:
				case GambitData.Actions.AttackSingle:
				case GambitData.Actions.AttackAll:
					if (result.pickupCharacterList.Count > 0) {
						EnemyAction_Attack action = new EnemyAction_Attack(mine);
						// One target is chosen at random from the picks. Leaving attackType at -1
						// makes Start call SetupAttack with -1 and 0.
						action.target = result.pickupCharacterList[result.pickupCharacterList.Count==1?0:UnityEngine.Random.Range(0, result.pickupCharacterList.Count)];
						switch (this.data.action) {
						case GambitData.Actions.AttackSingle:
							action.attackType = 2;
							action.attackValue = this.data.value;
							break;
						case GambitData.Actions.AttackAll:
							action.attackType = 3;
							action.attackValue = this.data.value;
							break;
						}
						result.action = action;
					}
					break;
				case GambitData.Actions.Skill_Target_Skill:
				case GambitData.Actions.Skill_Target_Skill_AI:
				case GambitData.Actions.SKill_Target_AI:
					EnemyAction_Skill action1 = new EnemyAction_Skill(mine);
					action1.targets = result.pickupCharacterList.ToArray();
					switch (this.data.action) {
					case GambitData.Actions.Skill_Target_Skill:
						action1.option = Enemy.SkillTargetOption.SkillOnly;
						break;
					case GambitData.Actions.Skill_Target_Skill_AI:
						action1.option = Enemy.SkillTargetOption.SkillAndAI;
						break;
					case GambitData.Actions.SKill_Target_AI:
						action1.option = Enemy.SkillTargetOption.AIOnly;
						break;
					}
					Enemy enemy = (Enemy)mine;
					// The cast assumes mine is an Enemy. Without a valid target, result.action
					// stays null and the next gambit gets a turn.
					if (enemy.HasSkillValidTarget(action1.targets, action1.option) == true) {
						result.action = action1;
					}
					break;
				}
			}
			return result;
		}
		public void IncrementActionCount() {
			this.data.actionCount++;
		}

		/// <summary>
		/// Returns the first card in deck order that has a Provoking buff and HP above 0.
		/// </summary>
		private Card PickupProvokingCard() {
			List<Card> cardList = DeckManager.GetInstance ().cards;
			foreach (Card card in cardList) {
				Card.Buff buff = card.GetBuff(Card.BuffType.Provoking);
				if (buff !=  null && card.GetHP () > 0) {
					return card;
				}
			}
			return null;
		}

		private bool IsPlayerIncluded (List<Character> pickuped) {
			foreach (Character chara in pickuped) {
				Card card = chara as Card;
				if (card != null) {
					return true;
				}
			}
			return false;
		}
	}
	// 敵思考命令オブジェクトクラス
	public abstract class Command {
		protected Enemy _parent;

		// 実行
		public abstract object Exec ();
		
		protected Command(Enemy parent, string[] paramList) {
			this._parent = parent;
		}
	}

	public class Command_Attack : EnemyAI.Command {
		private static Dictionary<string, int> card = new Dictionary<string, int>();
		
		public Command_Attack (Enemy parent, string[] paramList) : base(parent, paramList) {
			switch (paramList [0]) {
			case "random":
				break;
			case "minhp":
				break;
			case "maxhp":
				break;
			}
		}
		/// <summary>
		/// Returns a plain attack with no target, whatever paramList held.
		/// </summary>
		public override object Exec() {
			return new EnemyAction_Attack (this._parent);
		}
	}

	// 通常モード用リスト
	public List<EnemyAI.Gambit> gambitList = new List<EnemyAI.Gambit>();

	// 激怒モード用リスト
	public List<EnemyAI.Gambit> angryList = new List<EnemyAI.Gambit>();

	protected Enemy _parent;
	public EnemyAIData data;

	public EnemyAI(Enemy parent) {
		this._parent = parent;
	}
	public Enemy parent { set { _parent = value; } }
	/// <summary>
	/// Mode is stored in data, so Setup must run before this is read or set.
	/// </summary>
	public bool isAngryMode { get { return this.data.isAngryMode; } private set { this.data.isAngryMode = value; } }

	/// <summary>
	/// Reads the text line by line, skipping lines that start with "//" and stopping at "end". For
	/// "attack" it shifts the words left by two, and it leaves both gambit lists empty.
	/// </summary>
	public EnemyAI(TextAsset src) {
		StringReader reader = new StringReader(src.text);
		while (reader.Peek () > -1) {
			string line = reader.ReadLine();
			string[] words = line.Split(',');
			if (line.StartsWith("//", StringComparison.Ordinal)) {
				continue;
			}
			if (words[0] == "end") {
				break;
			}
			switch (words[1]) {
			case "attack":
				Array.Copy(words, 2, words, 0, words.Length - 2);
				break;
			case "def":
				break;
			}
		}
	}

	public void Setup (EnemyAIData aiData) {
		this.data = aiData;
		this.gambitList.Clear ();
		foreach (GambitData d in this.data.gambits) {
			Gambit gambitData = new Gambit(d);
			this.gambitList.Add(gambitData);
		}
		// When angryGambits is null, angryList keeps whatever it held before.
		if (this.data.angryGambits != null) {
			this.angryList.Clear ();
			foreach (GambitData d in this.data.angryGambits) {
				Gambit gambitData = new Gambit(d);
				this.angryList.Add(gambitData);
			}
		}
	}

	public List<EnemyAction> CreateActionList() {
		List<Gambit> workingGambitList = this.gambitList;
		// With toAngryType None the normal rules stay in use even in angry mode.
		if (this.isAngryMode == true && this.data.toAngryType != (int)EnemyAIData.ToAngryType.None) {
			workingGambitList = this.angryList;
		}
		// Every gambit in the list is advanced, including those after the one that acts.
		foreach (Gambit gambit in workingGambitList) {
			gambit.IncrementActionCount();
		}

		List<EnemyAction> result = new List<EnemyAction>();

		Gambit.Result gambitResult = null;
		foreach (Gambit gambit in workingGambitList) {
			// Each gambit receives the previous gambit's Result; the first receives null.
			gambitResult = gambit.Exec(this._parent, gambitResult);
			if (gambitResult.action != null) {
				result.Add (gambitResult.action);
				break;
			}
		}
		// The fallback attack has a null target and attackType -1.
		if (result.Count == 0) {
			EnemyAction_Attack action = new EnemyAction_Attack(this._parent);
			result.Add (action);
		}
		return result;
	}

	public bool CheckAngryModeTiming() {
		if (this.isAngryMode == true || this.data.toAngryType == (int)EnemyAIData.ToAngryType.None) {
			return false;
		}
		switch ((EnemyAIData.ToAngryType)this.data.toAngryType) {
		case EnemyAIData.ToAngryType.LessHP:     // HPが下回ったら
			float hpRate = (float)this._parent.GetHP() / (float)this._parent.GetMaxHP(); 	// 現在のHPの割合
			float toAngryValue = (float)this.data.toAngryValue / 100;						// 激怒モードになる必要があるHPの割合
			// With toAngryValue 30 the threshold is 0.3, so HP 25/100 triggers angry mode but
			// exactly 30/100 does not.
			if (hpRate < toAngryValue) {
				return true;
			}
			break;
		}
		return false;
	}
	
	public void SetAngryMode() {
		this.isAngryMode = true;
	}


}
