/*
 * Computes and holds the outcome of one battle action: a skill, a switch or an item use. After the
 * fields are filled, CaculateResult runs once and fills the result flags, battleMsg and the target
 * lists, drawing on the battle and data singletons. TryAttachBuff and TrySetAbnState are then
 * called to apply buffs and abnormal states to the stored targets. GetSkillFxInfo hands copies of
 * the target lists to the effects code.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class LBattleAction {
	/// <summary>
	/// Holds one entry per damaged Pokémon. Each entry collects one DmgInfo per hit in skDmgs, and
	/// abnTargets and the DamageTarget buff case copy from this list.
	/// </summary>
	public List<LeftPairTarget> dmgTargets = new List<LeftPairTarget>();
	
	public MainAction mainAction;
	public int skillId; //使用技能时为技能ID
	public int itemId; //使用道具时为道具ID 
	public LeftPairTarget actioner;
	public LeftPairTarget target;

	public int hitTimes;
	public bool skiResult;
	
	public bool hitResult;
	public bool bufResult;
	public bool abnResult;
	public bool iteResult;
	public bool swiResult;

	public string battleMsg;
	public AbnormalState abnAnim;

	/// <summary>
	/// Set by CaculateResult so that the target lists are filled only once per action; a second
	/// pass would add the same targets and hits again.
	/// </summary>
	private bool caculated;
	private NetworkPlayer player;

	public List<LeftPairTarget> bufTargets = new List<LeftPairTarget>();
	public List<LeftPairTarget> abnTargets = new List<LeftPairTarget>();


	public LBattleAction() {

	}

	/// <summary>
	/// True only when the single damage target is the actioner itself, as happens after a confused
	/// self-attack.
	/// </summary>
	public bool IsAttackSelf() {
		return dmgTargets.Count == 1 && dmgTargets[0].left == actioner.left && dmgTargets[0].target == actioner.target;
	}

	public NetworkPlayer GetPlayer() {
		return player;
	}

	public void SetPlayer(NetworkPlayer id) {
		player = id;
	}

	/// <summary>
	/// Copies the three lists, so later changes to this action's lists do not show up in the
	/// returned SkillFxInfo.
	/// </summary>
	public SkillFxInfo GetSkillFxInfo() {
		List<LeftPairTarget> dmgTargets = new List<LeftPairTarget>();
		dmgTargets.AddRange(this.dmgTargets);

		List<LeftPairTarget> bufTargets = new List<LeftPairTarget>();
		bufTargets.AddRange(this.bufTargets);

		List<LeftPairTarget> abnTargets = new List<LeftPairTarget>();
		abnTargets.AddRange(this.abnTargets);

		return new SkillFxInfo(actioner, dmgTargets, bufTargets, abnTargets);
	}

	public int GetTotalDmgs() {
		int count = 0;
		if (dmgTargets != null) {
			for (int i = 0, n = dmgTargets.Count; i < n; i++) {
				count += dmgTargets[i].GetTotalDmgs();
			}
		}

		return count;
	}

	/// <summary>
	/// Returns false without recomputing if a result already exists. A mainAction other than Skill,
	/// Switch or Item computes nothing but is still marked as calculated.
	/// </summary>
	public bool CaculateResult() {
		if(caculated){
			return false;
		}
		
		switch (mainAction) {
			case MainAction.Skill:
				CaculateSkillResult();
				break;
			case MainAction.Switch:
				CaculateSwitchResult();
				break;
			case MainAction.Item:
				CaculateItemResult();
				break;
		}

		caculated = true;
		return true;
	}

	/// <summary>
	/// Succeeds only when the player node, the item, the actioner and its battle Pokémon all
	/// resolve. Otherwise the failure message uses the player's nick, or an empty string when there
	/// is no node.
	/// </summary>
	private void CaculateItemResult() {
		var nodeMe = RPCInRoom.Instance.GetPlayerNode(player);
		if (nodeMe != null) {
			var item = ItemMgr.Instance.GetItem(itemId);
			if (item != null) {
				if (actioner != null) {
					var actionerPkm = actioner.LGetBattlePkm();
					if (actionerPkm != null) {
						battleMsg = string.Format(Localization.Get("k5158"), nodeMe.nick, actionerPkm.pkmName, item.GetName());
						iteResult = true;
						return ;
					}
				}
			}
		}

		iteResult = false;
		battleMsg = string.Format(Localization.Get("k5159"), nodeMe == null ? string.Empty : nodeMe.nick);
	}

	/// <summary>
	/// A switch is valid only if the outgoing Pokémon is on the field and the incoming one is in
	/// the bag and alive. Only the switchAble refusal sets a message; the other failures leave
	/// battleMsg unchanged.
	/// </summary>
	private void CaculateSwitchResult() {
		swiResult = true;
		if(actioner == null || target == null) {
			swiResult = false;
			return;
		}
		
		var actionerPkm = actioner.LGetBattlePkm();
		var targetPkm = target.LGetBattlePkm();
		
		if(actionerPkm == null || actionerPkm.inBag || targetPkm == null || !targetPkm.inBag || targetPkm.deaded) {
			swiResult = false;
			return ;
		}
		
		if(!actionerPkm.switchAble) {
			battleMsg = string.Format(Localization.Get("k5160"), actionerPkm.pkmName);
			swiResult = false;
			return ;
		}
	}

	/// <summary>
	/// Starts from a generic message and replaces it with one that names the first listed buff the
	/// Pokémon carries. The buff id is looked up through SkillDataMgr to get that name.
	/// </summary>
	public string CantUseSkillToMsg(LBattlePkm actioner) {
		string result = string.Format(Localization.Get("k5064"), actioner.pkmName);
		List<int> buffids = new List<int>{1066};//聚魂

		for(int i=0;i<buffids.Count;i++) {
			if(actioner.IsInBuffs(buffids[i])) {
				result = string.Format(Localization.Get("k5065"), actioner.pkmName, SkillDataMgr.Instance.GetData(buffids[i]).GetName());
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// Works the same way as CantUseSkillToMsg, but for Pokémon that cannot act at all, with its
	/// own buff list and message keys.
	/// </summary>
	public string CantMoveToMsg(LBattlePkm actioner) {
		string result = string.Format(Localization.Get("k5066"), actioner.pkmName);
		List<int> buffids = new List<int>{1024, 1046, 1068, 1104, 1112, 1143, 1147, 1148, 1277, 1269};//冻结，炙热诅咒，能量冻结，出击瘫痪，满腔热血，冰冻，刺激鸡血，血崩，飞扬，飞扬缎带

		for(int i=0;i<buffids.Count;i++) {
			if(actioner.IsInBuffs(buffids[i])) {
				result = string.Format(Localization.Get("k5067"), actioner.pkmName, SkillDataMgr.Instance.GetData(buffids[i]).GetName());
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// The local actioner and target shadow the LeftPairTarget fields. Any reassignment of target
	/// below, including inside the lambda, changes only the local battle Pokémon.
	/// </summary>
	private void CaculateSkillResult() {
		abnAnim = AbnormalState.None;
		SkillDataInDB skill = SkillDataMgr.Instance.GetData(skillId);
		LBattlePkm actioner = (this.actioner != null) ? this.actioner.LGetBattlePkm() : null;
		LBattlePkm target = (this.target != null) ? this.target.LGetBattlePkm() : null;

		// Resets every skill-related result so that a failed action carries no hits, buffs or
		// abnormal states.
		Action error = () => {
			skiResult = false;
			hitResult = false;
			bufResult = false;
			abnResult = false;
			hitTimes = 0;
		};

		if (skill == null) {
			Debug.LogWarning(string.Format("[Error] skillId = {0}", skillId));
			error();
			return;
		}

		if (actioner == null) {
			error();
			return;
		}
		
		if (actioner.deaded || actioner.inBag) {
			error();
			return;
		}

		SkillData skillData;
		if (!actioner.GetSkill(skillId, out skillData)) {
			error();
			return;
		}
		
		if(actioner.isBeAtk && skillId.Equals(1275)) {
			error ();
			return;
		}

		skiResult = true;
		// The use count is ticked before the abnormal-state checks, so a turn lost to palsy,
		// sleep, freezing or fear still uses up the skill.
		actioner.SkillTimesTick(skillId); //改变使用次数， 可能不可用

		// Palsy fails 25% of the time. Sleep fails and counts down while sleepCounter is above
		// zero, then wakes at zero and acts. Frozen thaws 30% of the time and acts, otherwise
		// fails. Afraid always fails and clears the state. Chaos only sets the message here; the
		// 50% self-attack roll comes later.
		switch (actioner.abnormal) {
			case AbnormalState.Palsy:
				if (UnityEngine.Random.value < 0.25f) {
					skiResult = false;
					battleMsg = string.Format(Localization.Get("k5161"), actioner.pkmName);
					abnAnim = AbnormalState.Palsy;
				}

				break;
			case AbnormalState.Sleep:
				if (actioner.sleepCounter > 0) {
					actioner.SleepCounterTick();
					skiResult = false;
					battleMsg = string.Format(Localization.Get("k5162"), actioner.pkmName);
					abnAnim = AbnormalState.Sleep;
				} else {
					actioner.SetAbnormalState(AbnormalState.None);
				}

				break;
			case AbnormalState.Frozen:
				if (UnityEngine.Random.value < 0.3f) {
					actioner.SetAbnormalState(AbnormalState.None);
				} else {
					skiResult = false;
					battleMsg = string.Format(Localization.Get("k5163"), actioner.pkmName);
					abnAnim = AbnormalState.Frozen;
				}

				break;
			case AbnormalState.Afraid:
				skiResult = false;
				battleMsg = string.Format(Localization.Get("k5164"), actioner.pkmName);
				actioner.SetAbnormalState(AbnormalState.None);
				abnAnim = AbnormalState.Afraid;

				break;
			case AbnormalState.Chaos:
				battleMsg = string.Format(Localization.Get("k5165"), actioner.pkmName);
				abnAnim = AbnormalState.Chaos;
				break;
		}

		if (!skiResult) {
			error();
			return;
		}

		LBattleMgr battleMgr = LBattleMgr.Instance;
		if (!actioner.actionAble) {
			battleMsg = CantMoveToMsg(actioner);
			skiResult = false;
		} else if (!actioner.skillAble) {
			battleMsg = CantUseSkillToMsg(actioner);
			skiResult = false;
		} else if (battleMgr.GetPkmSizeInTeam(!actioner.teamLeft) == 0) {
			skiResult = false;
		}

		if (!skiResult) {
			error();
			return;
		}

		//混乱的自己攻击自己
		bool atkSelf = (actioner.abnormal == AbnormalState.Chaos && UnityEngine.Random.value < 0.5f && !skill.damageType.Equals(DamageType.Buff));
		if (atkSelf) {
			skillId = 1013;
			skill = SkillDataMgr.Instance.GetData(skillId);
		}

		hitTimes = skill.SetUpHitTimes();//设置连击次数
		hitResult = true;
		bufResult = skill.SetUpBuffResult();
		abnResult = skill.SetUpAbnormalResult();
		
		//蓄力攻击,次数+1
		if(skillId.Equals(1264) && LBattleMgr.Instance.secondActionPkm.GetBattlePkm().GetSkill(1264, out skillData)) {
			hitTimes ++;
		}
		
		// Under these conditions the last recorded action is changed to Escape, but the damage
		// calculation below still runs.
		if(skillId.Equals(1255) && LBattleMgr.Instance.secondActionPkm.GetBattlePkm().GetSkill(skillId, out skillData) && BattleMgr.Instance.mode == BattleMode.FieldMonster) {
			RPCInBattle.Instance.LChangeLastAction(MainAction.Escape, actioner, target);
		}

		if (skill.damageType == DamageType.Buff) {
			hitResult = false;//加血技能没有伤害
			
			BattleDataMgr.LBuffNoDamage(actioner, skill, target);
		} else {
			// Shared by the Enemy and RandomEnemy cases. Hits are rolled one at a time until their
			// sum reaches the target's health, and then hitTimes is cut down. Example: with 100
			// health, 40 damage per hit and 5 planned hits, the third hit brings the sum to 120,
			// so hitTimes becomes 3 and skDmgs holds 3 entries.
			System.Action PrepareDamageTargets = () => {
				if(atkSelf) {
					target = actioner;
				}
				if (target == null) {
					hitResult = false;
				} else {
					LeftPairTarget leftTarget = target.GetLeftPairTarget(); 

					dmgTargets.Add(leftTarget);

					int killAmt = 0;
					int targetHealth = (int)target.health;
					for (int i = 0; i < hitTimes; i++) {
						DmgInfo dmgInfo = BattleDataMgr.LCaculateDamage(actioner, skill, target);
						leftTarget.skDmgs.Add(dmgInfo);
						killAmt += dmgInfo.dmgAmount;

						if (killAmt >= targetHealth) {
							hitTimes = i + 1;
							break;
						}
					}
				
					//逆鳞技能-连击中的技能都会不能被使用
					if (actioner.skilllapse) {
						// The damage entries are still recorded even though hitResult is cleared
						// here.
						hitResult = false;
					}
				
					//本回合免疫伤害
					if (target.invincibility) {
						hitResult = false;
						battleMsg = string.Format("{0}精灵本回合免疫伤害", target.pkmName);
					}
				}

			};

			switch (skill.damageTarget) {
				case AffectTarget.Enemy:
					// A target chosen earlier is dropped if it is now benched or dead, and a
					// random Pokémon from the opposing team takes its place. That pick may be
					// null, which PrepareDamageTargets treats as a miss.
					if(target != null) { //动画里面可能影响以前选中的目标是否可用
						if(target.inBag || target.deaded) {
							target = null;
						}
					}
					if(target == null) {
						target = battleMgr.GetGetRandomPkmInTeam(!actioner.teamLeft);
					}
					PrepareDamageTargets();
					break;
				case AffectTarget.RandomEnemy:
					target = battleMgr.GetGetRandomPkmInTeam(!actioner.teamLeft);
					PrepareDamageTargets();
					break;
				case AffectTarget.Enemies:
					List<LBattlePkm> enemyPkms = battleMgr.GetPkmsInTeam2(!actioner.teamLeft);
					int enemyCount = enemyPkms.Count;

					if (enemyCount == 0) {
						hitResult = false;
					} else if(atkSelf) {
						target = actioner;
						
						LeftPairTarget leftTarget = target.GetLeftPairTarget();
						
						dmgTargets.Add(leftTarget);
						
						int killAmt = 0;
						int targetHealth = (int)target.health;
						for (int i = 0; i < hitTimes; i++) {
							DmgInfo dmgInfo = BattleDataMgr.LCaculateDamage(actioner, skill, target);
							leftTarget.skDmgs.Add(dmgInfo);
							killAmt += dmgInfo.dmgAmount;
							
							if (killAmt >= targetHealth) {
								hitTimes = i + 1;
								break;
							}
						}
					} else {
						// dmgTargets is filled in enemyPkms order, so index i refers to the same
						// Pokémon in both lists.
						for (int i = 0; i < enemyCount; i++) {
							dmgTargets.Add(enemyPkms[i].GetLeftPairTarget());
						}

						List<int> kills = new List<int>();
						for (int i = 0; i < enemyCount; i++) {
							LeftPairTarget leftPairTarget = dmgTargets[i];
							LBattlePkm enemy = enemyPkms[i];

							int targetHealth = (int)enemy.health;
							int killAmt = 0;
							bool killed = false;
							// kills[i] defaults to hitTimes and is lowered to the hit that knocked
							// out enemy i. All hits are still rolled for every enemy.
							kills.Add(hitTimes);

							for (int j = 0; j < hitTimes; j++) {
								DmgInfo dmgInfo = BattleDataMgr.LCaculateDamage(actioner, skill, enemy);
								leftPairTarget.skDmgs.Add(dmgInfo);

								killAmt += dmgInfo.dmgAmount;

								if (!killed && killAmt >= targetHealth) {
									kills[i] = j + 1;
									killed = true;
								}
							}
						}

						// Extra hits are trimmed only when every enemy went down early. Example:
						// with hitTimes 3 and kills [1,2], the maximum is 2, so one final entry is
						// removed from every target's skDmgs and hitTimes becomes 2. This works
						// because all targets hold the same number of entries.
						int maxInt = Mathf.Max(kills.ToArray());
						if (maxInt < hitTimes) {
							for(int i=maxInt;i<hitTimes;i++) {
								int index = dmgTargets[0].skDmgs.Count;
								for(int j=0;j<enemyCount;j++) {
									dmgTargets[j].skDmgs.RemoveAt(index - 1);
								}
							}

							hitTimes = maxInt;
						}
					}

					break;
				default:
					hitResult = false;
					break;
			}
		}

		if (hitResult) {
			// The accuracy roll happens only after targets are set, so a skill with no valid
			// target never rolls.
			hitResult = skill.SetUpHitResult(actioner); //计算命中率
		}

		// A damaging skill that misses gives no buff. Buff-type skills keep their buff roll
		// whatever hitResult is.
		if (skill.damageType != DamageType.Buff && !hitResult) {
			bufResult = false;
		}

		if (bufResult) {
			switch (skill.buffSelect) {
				case TargetSelectType.DamageTarget:
					if (hitResult) {//命中，添加buff
						// Buffs go to the damage targets only on a hit. bufResult stays true on a
						// miss as long as damage targets exist, but bufTargets is then empty, so
						// TryAttachBuff returns false.
						bufTargets.AddRange(dmgTargets);
					}

					if (dmgTargets.Count == 0) {
						bufResult = false;
					}

					break;
				default:
					switch (skill.buffTarget) {
						// Only Buff-type skills can target an ally. With no chosen target the
						// actioner buffs itself, and an enemy, benched or dead target cancels the
						// buff.
						case AffectTarget.Member:
							if (skill.damageType == DamageType.Buff) {
								if (target != null) {
									if (target.teamLeft != actioner.teamLeft || target.inBag || target.deaded) {
										bufResult = false;
									} else {
										bufTargets.Add(target.GetLeftPairTarget());
									}
								} else {
									bufTargets.Add(actioner.GetLeftPairTarget());
								}
							} else {
								bufResult = false;
							}

							break;
						case AffectTarget.Enemy:
							// When no target is set, a random opposing Pokémon is chosen, and it
							// must still be on the field and on the other team.
							if (target == null) {
								target = battleMgr.GetGetRandomPkmInTeam(!actioner.teamLeft);
							}
							if (target != null) {
								if (target.inBag || target.deaded || target.teamLeft == actioner.teamLeft) {
									bufResult = false;
								} else {
									bufTargets.Add(target.GetLeftPairTarget());
								}
							} else {
								bufResult = false;
							}

							break;
						case AffectTarget.All:
							// Every Pokémon in the scene is added, including the actioner's own
							// team.
							List<LBattlePkm> pkms = battleMgr.GetPkmsInScene();
							for (int i = 0, n = pkms.Count; i < n; i++) {
								bufTargets.Add(pkms[i].GetLeftPairTarget());
							}

							break;
						case AffectTarget.RandomEnemy:
							LBattlePkm enemy = battleMgr.GetGetRandomPkmInTeam(!actioner.teamLeft);
							if (enemy == null) {
								bufResult = false;
							} else {
								bufTargets.Add(enemy.GetLeftPairTarget());
							}

							break;
						case AffectTarget.RandomMember:
							LBattlePkm member = battleMgr.GetGetRandomPkmInTeam(actioner.teamLeft);
							if (member == null) {
								bufResult = false;
							} else {
								bufTargets.Add(member.GetLeftPairTarget());
							}

							break;
						case AffectTarget.Members:
							List<LBattlePkm> members = battleMgr.GetPkmsInTeam2(actioner.teamLeft);
							for (int i = 0, n = members.Count; i < n; i++) {
								bufTargets.Add(members[i].GetLeftPairTarget());
							}
							
							break;
						case AffectTarget.Enemies:
							List<LBattlePkm> enemies = battleMgr.GetPkmsInTeam2(!actioner.teamLeft);
							for (int i = 0, n = enemies.Count; i < n; i++) {
								bufTargets.Add(enemies[i].GetLeftPairTarget());
							}
							
							break;
						case AffectTarget.Self:
							bufTargets.Add(actioner.GetLeftPairTarget());
							break;
					}

					break;
			}
		}

		// Abnormal states always go to the damage targets and only on a hit, whatever the skill's
		// buff settings are.
		if (hitResult && abnResult) {
			abnTargets.AddRange(dmgTargets);
		} else {
			abnResult = false;
		}
	}

	/// <summary>
	/// Runs after CaculateResult. Targets are checked again at apply time, so one that died or was
	/// benched in between is skipped. Returns true if at least one target received the buff.
	/// </summary>
	public bool TryAttachBuff() {
		if (!bufResult) {
			return false;
		}

		SkillDataInDB skill = SkillDataMgr.Instance.GetData(skillId);
		if (skill == null) {
			return false;
		}

		int size = bufTargets.Count;
		if (size == 0) {
			return false;
		}

		bool someOneAttachBuff = false;

		for (int i = 0; i < size; i++) {
			LBattlePkm pkm = bufTargets[i].LGetBattlePkm();
			if (pkm != null && !pkm.deaded && !pkm.inBag) {
				if (!someOneAttachBuff) {
					someOneAttachBuff = true;
				}

				skill.AddBuffToPkm(pkm);
			}
		}

		return someOneAttachBuff;
	}

	/// <summary>
	/// Mirrors TryAttachBuff for abnormal states, using abnTargets and SetPkmAbnState.
	/// </summary>
	public bool TrySetAbnState() {
		if (!abnResult) {
			return false;
		}

		SkillDataInDB skill = SkillDataMgr.Instance.GetData(skillId);
		if (skill == null) {
			return false;
		}

		int size = abnTargets.Count;
		if (size == 0) {
			return false;
		}

		bool someOneSetAbn = false;

		for (int i = 0; i < size; i++) {
			LBattlePkm pkm = abnTargets[i].LGetBattlePkm();
			if (pkm != null && !pkm.deaded && !pkm.inBag) {
				if (!someOneSetAbn) {
					someOneSetAbn = true;
				}

				skill.SetPkmAbnState(pkm);
			}
		}

		return someOneSetAbn;
	}
}
