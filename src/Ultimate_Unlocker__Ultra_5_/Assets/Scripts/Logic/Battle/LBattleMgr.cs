/*
 * Runs the client side of a networked creature battle by turning UI clicks into LBattleAction
 * objects and replaying resolved actions as chained animations and messages. StartAction or
 * ForceEnterAction stores a one-shot callback and opens the selection panel, and the click
 * handlers build an action and hand it to that callback. ApplyAction replays a resolved action,
 * and each branch ends by calling ApplyActionEnd so the caller's continuation runs once. Every
 * lookup scans pkmList, filtering on owner, team, side, bag state and death. Timing is coordinated
 * by waiting until every creature's anim returns to None, and FadeOutAndRelease tears the battle
 * down.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Singleton battle coordinator. pkmList and playerList are filled by PlayBattleStartAnims and
/// emptied by FadeOutAndRelease or OnDestroy, and the three stored callbacks are each cleared after
/// their first use.
/// </summary>
[RequireComponent(typeof(RoomMgr))]
public class LBattleMgr : MonoSingleton<LBattleMgr>
{
	/** 普通出招 */
	private System.Action<LBattleAction> startActionEnd;
	/** 强制出招 */
	private System.Action<LBattleAction> forceEnterActionEnd;
	/** 强制出招类型 */
	private bool forceSelect;
	/// <summary>
	/// Continuation for the ApplyAction call in progress. ApplyActionEnd invokes it and then nulls
	/// it, so a second end call on the same path does nothing.
	/// </summary>
	private System.Action applyActionEnd;
	/// <summary>
	/// Network ids of the room's players, in the order RPCInRoom.GetPlayerNodes returned them when
	/// the battle started.
	/// </summary>
	private List<NetworkPlayer> playerList = new List<NetworkPlayer>();
	/// <summary>
	/// Every battle creature of every player, on field or in bag, alive or dead; the manager owns
	/// them and calls Release on each at teardown.
	/// </summary>
	private List<LBattlePkm> pkmList = new List<LBattlePkm>();
	/// <summary>
	/// The hitTarget step of a skill with effects appends each creature it damages here.
	/// </summary>
	public List<LBattlePkm> leftPairTargetList = new List<LBattlePkm>();
	public LeftPairTarget secondActionPkm = null;

	/** 整场战斗,录像APP,上一次技能,使用者 */
	public NetworkPlayer lastPlayer {
		get;
		private set;
	}

	/** 整场战斗,录像APP,上一次出招为技能成功 */
	public bool lastSkill
	{
		get;
		private set;
	}

	/** 整场战斗,录像APP,上一次技能造成伤害总和 */
	public int lastTotalDmgs
	{
		get;
		private set;
	}

	/** 整场战斗,录像APP,上一次技能使用者的id */
	public int lastSkillID
	{
		get;
		private set;
	}

	/** 整场战斗,录像APP,上一次技能使用者的背包位置 */
	public int lastInBagIndex
	{
		get;
		private set;
	}

	/// <summary>
	/// Drops the stored callbacks before releasing the creatures, so no pending selection or action
	/// can reach a destroyed manager.
	/// </summary>
	private void OnDestroy()
	{
		this.applyActionEnd = null;
		this.startActionEnd = null;
		this.forceEnterActionEnd = null;

		for (int i = 0, iMax = this.pkmList.Count; i < iMax; ++i)
			this.pkmList[i].Release();
		this.pkmList.Clear();

		this.playerList.Clear();
	}

	/** 播放进入动画 */
	private void PlayEnterAnims(List<LBattlePkm> enters, System.Action callback)
	{
		// Plays entry animations one at a time. It removes the head of the caller's list and
		// recurses from that animation's completion, so the list is consumed, and the callback
		// fires once it is empty, including when it starts empty.
		if (enters.Count > 0) {
			LBattlePkm pkm = enters[0];
			enters.RemoveAt(0);
			pkm.Play(PkmAnims.Enter,
				delegate() {
					this.PlayEnterAnims(enters, callback);
				});
		}
		else {
			if (callback != null)
				callback();
		}
	}

	/** 战斗开始动画 */
	public void PlayBattleStartAnims(List<LBattlePkm> datas, System.Action callback)
	{
		// Rebuilds the player list from the room nodes, while the creatures are appended to
		// pkmList, which relies on a previous teardown having emptied it.
		this.playerList.Clear();
		ResourceMgr<AudioClip, AudioManager>.Instance.BattleBGMPlay(BattleSound.CombatMusic);
		List<PlayerNode> nodes = RPCInRoom.Instance.GetPlayerNodes();
		for (int i = 0, iMax = nodes.Count; i < iMax; ++i)
			this.playerList.Add(nodes[i].id);
		this.pkmList.AddRange(datas);
		// Final stage of the start sequence: for each player it finds the creature at bag index 0,
		// which GetPkmInBag matches whatever its bag state, and plays their entries in sequence. A
		// player with no such creature is skipped with a warning.
		System.Action vsAnimEnd = delegate() {
			List<LBattlePkm> enter = new List<LBattlePkm>();
			for (int i = 0, iMax = this.playerList.Count; i < iMax; ++i) {
				LBattlePkm pkm = this.GetPkmInBag(this.playerList[i], 0);
				if (pkm != null)
					enter.Add(pkm);
				else
					Debug.LogWarning(string.Format("[Error] enter first pkm failed, playerList[{0}].ipAddress = {1}", i, this.playerList[i].ipAddress));
			}
			this.PlayEnterAnims(enter, callback);
		};
		// Runs after the fight scene is entered. It wires the panel buttons to this manager's
		// handlers before the VS animation, so clicks reach ClickSkillBtn, ClickElvesBtn and
		// ClickRecoverBtn.
		System.Action enterFightingEnd = delegate() {
			Panel_Fighting inst = Panel_Fighting.Instance;

			inst.skillClick = this.ClickSkillBtn;
			inst.elvesClick = this.ClickElvesBtn;
			inst.recoverClick = this.ClickRecoverBtn;

			VSAnimInfo info;
			this.MakeVsAnimInfo(out info);
			inst.PlayVSAnim(info, vsAnimEnd);
		};

		// Start order: enter the fight scene, then play the VS animation, then the entry
		// animations, then the caller's callback.
		FightManager.Instance.EnterFighting(
			FightSceneType.Default,
			RoomMgr.mode,RoomMgr.mode,
			enterFightingEnd
		);
	}

	/** 点击技能 */
	private void ClickSkillBtn(int skillId, bool sceneLeft, int sceneIndex)
    {
        // A click counts only while a StartAction selection is pending; the callback is cleared
        // after use, so repeated clicks in one turn are ignored.
        if (this.startActionEnd != null) {
            // The target may be null when nothing alive stands at that side and slot, and the
            // action then carries a null target.
            LBattlePkm target = this.GetPkmInScene(sceneLeft,sceneIndex);

            this.startActionEnd(
                new LBattleAction() {
                    mainAction = MainAction.Skill,
                    skillId = skillId,
                    actioner = this.GetActioner(Network.player).GetLeftPairTarget(),
                    target = (target == null) ? null : target.GetLeftPairTarget()
                }
            );
            this.startActionEnd = null;
        }
    }

	/** 点击背包 */
	private void ClickElvesBtn(int inBagIndex)
	{
		// Looks up the chosen creature by the local player's bag index. With forceSelect set, the
		// choice becomes an Enter action for ForceEnterAction; otherwise it becomes a Switch from
		// the current field creature for StartAction.
		LBattlePkm target = this.GetPkmInBag(Network.player, inBagIndex);
		LeftPairTarget ta = (target == null) ? null : target.GetLeftPairTarget();
		if (this.forceSelect) {
			if (this.forceEnterActionEnd != null) {
				this.forceEnterActionEnd(
					new LBattleAction() {
						mainAction = MainAction.Enter,
						actioner = ta
					}
				);
				this.forceEnterActionEnd = null;
			}
		}
		else {
			if (this.startActionEnd != null) {
				this.startActionEnd(
					new LBattleAction() {
						mainAction = MainAction.Switch,
						actioner = this.GetActioner(Network.player).GetLeftPairTarget(),
						target = ta
					}
				);
				this.startActionEnd = null;
			}
		}
	}

	/** 点击道具 */
	private int ClickRecoverBtn(int itemId)
	{
		// 检查被点击道具是否是血量道具
		if (itemId == 3609 && Item.CheckItemType(itemId, ItemMgr.AddHpItem) && !this.GetPkmInBag(Network.player, Panel_Fighting.PkmIndex).deaded)
		{
			BattleMsg.Log(string.Format(Localization.Get("k900089"), this.GetPkmInBag(Network.player, Panel_Fighting.PkmIndex).pkmName));
			return -1;

		}
		if (itemId != 3609 && Item.CheckItemType(itemId, ItemMgr.AddHpItem) && this.GetPkmInBag(Network.player, Panel_Fighting.PkmIndex).deaded)
		{
			BattleMsg.Log(string.Format(Localization.Get("k900088"), this.GetPkmInBag(Network.player, Panel_Fighting.PkmIndex).pkmName));	
			return -1;
		}
		if (Item.CheckItemType(itemId, ItemMgr.AddHpItem) && this.GetPkmInBag(Network.player, Panel_Fighting.PkmIndex).health == this.GetPkmInBag(Network.player, Panel_Fighting.PkmIndex).maxHealth)
		{
			BattleMsg.Log(Localization.Get("k5166"));	
			return -1;
		}
		if (Item.CheckItemType(itemId, ItemMgr.AddPPItem) && this.GetPkmInBag(Network.player, Panel_Fighting.PkmIndex).CheckAllPPIsFull())
		{
			BattleMsg.Log(Localization.Get("k5167"));	
			return -1;
		}
		if (Item.CheckItemType(itemId, ItemMgr.removeAbnormalItem))
		{
			// A cure item declares which AbnormalState it removes. None is refused, All needs any
			// current status, and any other value needs the creature's status to match exactly.
			RemoveAbnormal item = MonoSingleton<ItemMgr>.Instance.GetItem(itemId) as RemoveAbnormal;
			AbnormalState state = item.GetTORemove();
			switch (state)
			{
			case AbnormalState.None:
			{
				BattleMsg.Log(string.Format(Localization.Get("k5120")+itemId));	

				return -1;
			}
			case AbnormalState.All:
			{
				if (this.GetPkmInBag(Network.player, Panel_Fighting.PkmIndex).abnormal == AbnormalState.None)
				{
					BattleMsg.Log(string.Format(Localization.Get("k5121")));	
						
					return -1;
				}
				break;
			}
			default:
			{
				if (this.GetPkmInBag(Network.player, Panel_Fighting.PkmIndex).abnormal != state)
				{
					BattleMsg.Log(string.Format(Localization.Get("k5122")));	
					return -1;
				}
				break;
			}
			}
		}
		// Returns 0 even when no selection is pending, in which case no action is sent.
		if (this.startActionEnd != null)
		{
			this.startActionEnd(
				new LBattleAction() {
					mainAction = MainAction.Item,
					itemId = itemId,
					actioner = this.GetPkmInBag(Network.player, Panel_Fighting.PkmIndex).GetLeftPairTarget()
				}
			);
			this.startActionEnd = null;
		}
		return 0;
	}

	/** 战斗开始动画 */
	private bool MakeVsAnimInfo(out VSAnimInfo info)
	{
		// Fills the VS screen data and returns false when no opponent node is found, without
		// filling names or balls.
		info = new VSAnimInfo();

		RPCInRoom r = RPCInRoom.Instance;
		PlayerNode left = r.GetPlayerNode(Network.player);
		PlayerNode right = null;
		// The opponent is the first other player whose node is on the opposite side (node.left
		// differs from the local player's).
		for (int i = 0, iMax = this.playerList.Count; i < iMax; ++i)
		{
			NetworkPlayer player = this.playerList[i];
			if (player == Network.player)
				continue;
			right = r.GetPlayerNode(player);
			if (right != null && right.left != left.left)
				break;
			right = null;
		}
		if (left == null || right == null)
			return false;

		info.leftPlayer = (left.icon == 0) ? "icon_Leadgirl" : "icon_Leadboy";
		info.rightPlayer = (right.icon == 0) ? "icon_Leadgirl" : "icon_Leadboy";
		// Each side starts with six slots of 3, and the slot of every creature the player owns is
		// set to 1. A player owning creatures at bag indices 0, 1 and 2 gives {1,1,1,3,3,3}. Bag
		// indices must fall in 0..5.
		info.leftPokemonBall = new int[6] { 3,3,3,3,3,3 };
		info.rightPokemonBall = new int[6] { 3,3,3,3,3,3 };
		List<LBattlePkm> sourceleft = this.GetPkmsInBag(left.id);
		for (int i = 0, iMax = sourceleft.Count; i < iMax; ++i)
			info.leftPokemonBall[sourceleft[i].inBagIndex] = 1;
		sourceleft.Clear();
		sourceleft = this.GetPkmsInBag(right.id);
		for (int i = 0, iMax = sourceleft.Count; i < iMax; ++i)
			info.rightPokemonBall[sourceleft[i].inBagIndex] = 1;
		sourceleft.Clear();
		sourceleft = null;
		info.leftName = left.nick;
		info.rightName = right.nick;

		return true;
	}

	/** 确定出招,执行出招 */
	public void ApplyAction(LBattleAction ba, System.Action callback)
	{
		this.applyActionEnd = callback;
		// Clears the replay record before dispatch, so any action other than a successful skill
		// leaves lastSkill false, lastInBagIndex -1, lastTotalDmgs 0 and lastSkillID 0. lastPlayer
		// is not reset and keeps its previous value.
		this.lastSkill = false;
		this.lastInBagIndex = -1;
		this.lastTotalDmgs = 0;
		this.lastSkillID = 0;

		switch (ba.mainAction)
		{
		case MainAction.Enter:
		{
			// Enter plays the entry animation of the creature the actioner resolves to; if it
			// cannot be resolved, the action ends at once with a warning.
			LBattlePkm pkm = (ba.actioner == null) ? null : ba.actioner.LGetBattlePkm();
				if (pkm != null)
				{
					pkm.Play(PkmAnims.Enter, this.ApplyActionEnd);
				}
				else
				{
					Debug.LogWarning("[Error] 上場精靈出錯");
					this.ApplyActionEnd();
				}
			break;
		}

			// 自己切精靈
		case MainAction.Switch:
		{
			// Switch plays only when the server marked it successful and the actioner is on the
			// field while the target is still in the bag. Then the exit animation is followed by
			// the entry animation; any other combination ends the action with a warning.
			System.Action log = delegate() {
				if (ba.swiResult)
				{
					LBattlePkm p0 = (ba.actioner == null) ? null : ba.actioner.LGetBattlePkm();
					LBattlePkm p1 = (ba.target == null) ? null : ba.target.LGetBattlePkm();
					if (p0 != null && p1 != null && !p0.inBag && p1.inBag)
					{
						p0.Play(PkmAnims.Exit, delegate() {
							p1.Play(PkmAnims.Enter, this.ApplyActionEnd);
						});
						return;
					}
					Debug.LogWarning("[Error] 切換精靈出錯");
					this.ApplyActionEnd();
					return;
				}
				else
				{
					this.ApplyActionEnd();
				}
			};
			// When there is a battle message it is shown first, and the switch logic runs from the
			// message's completion callback.
			if (string.IsNullOrEmpty(ba.battleMsg))	// 如果出招Msg为空
			{
				log();
			}
			else
			{
				BattleMsg.Log(ba.battleMsg, log);
			}
			break;
		}

		// 用道具
		case MainAction.Item:
		{
			if (!string.IsNullOrEmpty(ba.battleMsg))
				BattleMsg.Log(ba.actioner.left, ba.battleMsg);
			// Only the client that owns the action decrements its own item count; other clients
			// just show the message and wait for animations.
			if (ba.GetPlayer() == Network.player)
				DataManager.I.currData.UpdateItemAmount(ba.itemId, -1);
			this.WaitForAllPkmAnims(this.ApplyActionEnd);
			break;
		}

		// 用技能
		case MainAction.Skill:
		{
			// Skill branch: a missing or dead actioner is skipped. Otherwise any specific status
			// animation (not None or All) plays first and attAnimEnd runs after it.
			LBattlePkm pkm = (ba.actioner == null) ? null : ba.actioner.LGetBattlePkm();
			System.Action attAnimEnd = delegate() {
				bool noMsg = string.IsNullOrEmpty(ba.battleMsg);
				// A self-attack leaves the message out here, and AttackSelf logs its own message
				// after the damage.
				if (!noMsg && !ba.IsAttackSelf())
					BattleMsg.Log(pkm.sceneLeft, ba.battleMsg);
				SkillDataInDB sk = SkillDataMgr.Instance.GetData(ba.skillId);
				// A failed skill or unknown skill id ends the action as Skip. The server records
				// in skAcEndType how each skill action ended.
				if (!ba.skiResult || sk == null) {
					if (Network.isServer)
						MonoSingleton<RPCInBattle>.Instance.skAcEndType = SkillActionEndType.Skip;
					this.ApplyActionEnd();
					return;
				}

				// The replay record is written only after the skill is confirmed successful.
				this.lastSkill = true;
				this.lastPlayer = ba.GetPlayer();
				this.lastInBagIndex = pkm.inBagIndex;
				this.lastTotalDmgs = ba.GetTotalDmgs();
				this.lastSkillID = ba.skillId;

				// 伤害结束
				System.Action dmgEnd = delegate() {
					// Damage ends by playing death animations for fallen field creatures and
					// waiting for all animations before completing.
					this.PlayDeadAnims(delegate() {
						if (Network.isServer)
							MonoSingleton<RPCInBattle>.Instance.skAcEndType = SkillActionEndType.Damage;
						this.ApplyActionEnd();
					});
				};
				// Buff结束
				System.Action bufEnd = delegate() {
					if (Network.isServer)
						MonoSingleton<RPCInBattle>.Instance.skAcEndType = SkillActionEndType.Buff;
					this.ApplyActionEnd();
				};
				// Buff被闪避
				System.Action bufDodge = delegate() {
					BattleMsg.Log(pkm.sceneLeft, Localization.Get("k5168"),
						delegate() {
							if (Network.isServer)
								MonoSingleton<RPCInBattle>.Instance.skAcEndType = SkillActionEndType.DodgeBuff;
							this.ApplyActionEnd();
						});
				};
				// 伤害被闪避
				System.Action dmgDodge = delegate() {
					// Dodge path: the attacker animation plays if a controller exists, then each
					// resolvable damage target shows rise text 4 above itself, then the dodge
					// message ends the action.
					System.Action logEnd = delegate() {
						if (Network.isServer)
							MonoSingleton<RPCInBattle>.Instance.skAcEndType = SkillActionEndType.DodgeDamage;
						this.ApplyActionEnd();
					};
					System.Action atkAnimEnd = delegate() {
						for (int i = 0, iMax = ba.dmgTargets.Count; i < iMax; ++i)
						{
							LeftPairTarget target = ba.dmgTargets[i];
							LBattlePkm defer = target.LGetBattlePkm();
							if (defer != null)
							{
								FightElvesControl deferCtrl = defer.controller;
								if (deferCtrl != null)
									Panel_Fighting.Instance.PlayRiseText(deferCtrl.GetElvesPos(), 4);
							}
						}
						BattleMsg.Log(pkm.sceneLeft, Localization.Get("k5168"), logEnd);
					};
					FightElvesControl ctrl = pkm.controller;
					if (ctrl != null)
						ctrl.PlayAtkAnim(null, atkAnimEnd);
					else
						atkAnimEnd();
				};
				// 没有技能特效
				System.Action noFxAction = delegate() {
					// Without an effect a Buff skill ends or shows the dodge message according to
					// bufResult, a miss takes the dodge path, and a hit runs TryApplyDamage as a
					// coroutine.
					if (sk.damageType == DamageType.Buff) {
						if (ba.bufResult)
							bufEnd();
						else
							bufDodge();
						return;
					}
					if (!ba.hitResult) {
						dmgDodge();
						return;
					}
					this.StartCoroutine(this.TryApplyDamage(ba, dmgEnd));
				};
				// Skills with an effect first log the user and skill name, then load the effect
				// prefab, and only then run loadFxEnd.
				if (!sk.HasFx()) {
					noFxAction();
					return;
				}
				// 技能特效加载结束
				System.Action loadFxEnd = delegate() {
					SkillFxAnim anim = MonoSingleton<BattleBuffMgr>.Instance.GetSkillFxAnim(sk.fxName);
					// When the effect asset cannot be obtained, the no-effect path runs instead,
					// so the action still completes.
					if (anim == null) {
						noFxAction();
						Debug.LogWarning(string.Format("[Error] 没有这个技能特效的预制[{0}]或加载出错或取不到SkillFxAnim组件", sk.fxName));
						return;
					}
					if (sk.damageType == DamageType.Buff) {
						if (ba.bufResult) {
							// A successful buff waits for all creature animations after the effect
							// finishes, then ends as Buff.
							anim.SetOnFinished(
								delegate() {
									this.WaitForAllPkmAnims(bufEnd);
								}).SetInfo(ba.GetSkillFxInfo()).Play();
						}
						else {
							bufDodge();
						}
						return;
					}
					if (!ba.hitResult) {
						dmgDodge();
						return;
					}
					// Called by the effect once per hit, applying the damage entry for the current
					// hit count. Each target's skDmgs must hold an entry for every hit the effect
					// reports.
					System.Action hitTarget = delegate() {
						for (int i = 0, iMax = ba.dmgTargets.Count; i < iMax; ++i)
						{
							LeftPairTarget target = ba.dmgTargets[i];
							LBattlePkm defer = target.LGetBattlePkm();
							if (defer != null)
							{
								this.leftPairTargetList.Add(defer);
								// lskillohurt receives the skill's total damage across all
								// targets, not this target's share.
								defer.lskillohurt = 0;
								defer.lskillohurt = ba.GetTotalDmgs();
								defer.ApplyDamage(target.skDmgs[anim.curHitTimes], null);
							}
							else
							{
								Debug.LogWarning("[Error] missing");
							}
						}
					};
					// A self-attack skips the effect and runs AttackSelf; otherwise the effect
					// plays with hitTimes hits and finishes through dmgEnd.
					if (ba.IsAttackSelf())
						this.StartCoroutine(this.AttackSelf(ba, dmgEnd));
					else
						anim.SetMaxHitTimes(ba.hitTimes).SetOnHitTarget(hitTarget).SetOnFinished(dmgEnd).SetInfo(ba.GetSkillFxInfo()).Play();
				};
				System.Action nameLogEnd = delegate() {
					MonoSingleton<BattleBuffMgr>.Instance.Load(new List<string>() { sk.fxName }, loadFxEnd);
				};
				BattleMsg.Log(pkm.sceneLeft, string.Format(Localization.Get("k5169"), pkm.pkmName, sk.GetName()), nameLogEnd);
			};
			if (pkm == null || pkm.deaded) {
				if (Network.isServer)
					RPCInBattle.Instance.skAcEndType = SkillActionEndType.Skip;
				this.ApplyActionEnd();
			}
			else if (ba.abnAnim != AbnormalState.None && ba.abnAnim != AbnormalState.All) {
				pkm.PlayAbnormalAnim(ba.abnAnim, attAnimEnd);
			}
			else {
				attAnimEnd();
			}
			break;
		}
		}
	}

	/** 死亡精灵在场景上播放死亡动画等 */
	public void WaitForAllPkmDead(System.Action callback)
	{
		List<LBattlePkm> inScene = this.GetPkmsInScene();
		for (int i = 0, iMax = inScene.Count; i < iMax; ++i)
		{
			LBattlePkm pkm = inScene[i];
			if (pkm.deaded) pkm.Play(PkmAnims.Dead, null);
			
		}
		this.WaitForAllPkmAnims(callback);
	}

	/** 等所有精灵动画结束 */
	public void WaitForAllPkmAnims(System.Action callback)
	{
		// Completes when every creature in pkmList, on field or in bag, has anim None; with an
		// empty list the condition holds immediately.
		LogicHelper.WaitUntil(
			delegate()
			{
				for (int i = 0, iMax = this.pkmList.Count; i < iMax; ++i)
				{
					LBattlePkm pkm = this.pkmList[i];
					if (pkm.anim != PkmAnims.None)
						return false;
				}
				return true;
			},
			callback
		);
	}

	/** 更新状态图标 */
	public void UpdateAllPkmIconsUnderHPBar(System.Action callback)
	{
		// Refreshes status icons on all creatures, then delays the callback one frame so the UI
		// can update first.
		for (int i = 0, iMax = this.pkmList.Count; i < iMax; ++i)
			this.pkmList[i].UpdateIconsUnderHPBar();
		LogicHelper.WaitOneFrame(callback);
	}

	/** 自己攻击自己 */
	private IEnumerator AttackSelf(LBattleAction ba, System.Action callback)
	{
		// Applies each damage entry of the first target to the attacker in turn, waiting for each
		// to finish before the next, then logs the self-hit message and passes callback to it.
		LBattlePkm atker = ba.actioner.LGetBattlePkm();
		List<DmgInfo> dmgs = ba.dmgTargets[0].skDmgs;
		for (int i = 0, iMax = dmgs.Count; i < iMax; ++i)
		{
			bool playing = true;
			atker.ApplyDamage(dmgs[i],
				delegate() {
					playing = false;
				});
			while (playing)
				yield return 1;
		}
		BattleMsg.Log(atker.sceneLeft, string.Format(Localization.Get("k5084"), atker.pkmName), callback);
	}

	/** 播放攻击动画 */
	private IEnumerator TryApplyDamage(LBattleAction ba, System.Action callback)
	{
		int targetsNum = ba.dmgTargets.Count;
		// With no targets the callback runs at once and no attack animation plays.
		if (targetsNum <= 0)
		{
			LogicHelper.ExcuteCB(callback);
			yield break;
		}

		LBattlePkm atker = ba.actioner.LGetBattlePkm();
		LeftPairTarget defer = ba.dmgTargets[0];
		if (atker != null)
		{
			// The attacker faces the first target's slot before its attack animation, and damage
			// waits for that animation to finish.
			atker.targetSceneIndex = defer.target;
			bool playing = true;
			atker.Play(PkmAnims.Attack,
				delegate()
				{
					playing = false;
				});
			while (playing)
				yield return 1;
		}

		int dmgTimes = ba.hitTimes;
		// For each hit index i, every resolvable target takes skDmgs[i] and the loop waits until
		// all animations settle. With hitTimes 2 and two targets it applies four entries in two
		// waves.
		for (int i = 0; i < dmgTimes; ++i)
		{
			for (int j = 0; j < targetsNum; ++j)
			{
				LeftPairTarget target = ba.dmgTargets[j];
				if (target == null)
					continue;
				LBattlePkm ptarget = target.LGetBattlePkm();
				if (ptarget == null)
					continue;
				ptarget.ApplyDamage(target.skDmgs[i]);
			}
			bool playing = true;
			this.WaitForAllPkmAnims(
				delegate()
				{
					playing = false;
				});
			while (playing)
				yield return 1;
		}

		LogicHelper.ExcuteCB(callback);
	}

	/// <summary>
	/// Single exit point for ApplyAction: runs the stored continuation, then clears it.
	/// </summary>
	private void ApplyActionEnd()
	{
		if (this.applyActionEnd != null)
		{
			this.applyActionEnd();
			this.applyActionEnd = null;
		}
	}

	/** 通过NetId寻找场景上出招坚灵 */
	public LBattlePkm GetActioner(NetworkPlayer id)
	{
		// Returns the first creature owned by this player that is out of the bag, or null with a
		// warning; the click handlers dereference the result without a null check.
		for (int i = 0, iMax = this.pkmList.Count; i < iMax; ++i)
		{
			LBattlePkm pkm = this.pkmList[i];
			if (pkm.playerId == id && !pkm.inBag)
				return pkm;
		}
		Debug.LogWarning("not find actioner, id.ipAddress = " + id.ipAddress);
		return null;
	}

	/** 开始选择出招 */
	public void StartAction(System.Action<LBattleAction> callback)
	{
		// Opens a normal turn. The callback receives exactly one action from the first accepted
		// click, and forceSelect is cleared so bag clicks become Switch actions.
		this.startActionEnd = callback;
			
		Panel_Fighting inst = Panel_Fighting.Instance;
		inst.ShowMsgBoxPanel(true);	// 显示出招提示
		this.forceSelect = false;	// 不是强制出招

		LBattlePkm selfa = this.GetActioner(Network.player);	// 获得自己出招坚灵

		// 获得道具信息与道具图片URL
		List<ItemData> recovers;
		List<string> recIcons;
		Item.GetItemsInBattle(false, out recovers, out recIcons);
		inst.UpdateRecoverList(recovers, recIcons);

		// 复制自己出招精灵技能
		List<SkillData> skills = new List<SkillData>();
		// The panel gets clones of the skills, so changes made through it do not reach the
		// creature's own skill list.
		for (int i = 0, iMax = selfa.skills.Count; i < iMax; ++i)
			skills.Add(selfa.skills[i].Clone());

		// 获得另一边队伍的场上精灵组合
		List<LBattlePkm> enemys = this.GetPkmsInTeam2(!selfa.teamLeft);

		// 只有对方场上只有一只精灵的时候才传入对方属性,之后生成技能面板
		if (enemys.Count != 1)
			inst.UpdateSkillList(selfa, skills);
		else
			inst.UpdateSkillList(selfa, skills, new List<int>(){ enemys[0].attribute, enemys[0].attribute2 });

		// 获得自己处于背包的精灵信息
		List<UIPkmInBag> uiInfo;
		List<string> icons;
		this.GetSelfsUIInBag(out uiInfo, out icons);
		inst.UpdateElvesList(uiInfo, icons);

		inst.SetSelectBtnState(FSelectType.Catch, false, false);	// 按钮:捕捉禁用 禁用是否隐藏
		inst.SetSelectBtnState(FSelectType.Runaway, false, false); 	// 按钮:逃跑禁用 禁用是否隐藏
		inst.SetSelectBtnState(FSelectType.Recover, true, false);	// 按钮:道具可以使用 禁用是否隐藏
		inst.SetSelectBtnState(FSelectType.Elves, true, false); 	// 按钮:神奇宝贝可以使用 禁用是否隐藏
		inst.SetSelectBtnState(FSelectType.Fight, true, true); 		// 按钮:战斗可以使用 禁用是否隐藏

		inst.ShowSelectPanel(true); 	// 出招选择 面板显示
	}

	/** 自己死亡后要求出招(waiting为真则等待出招);这里出招是直接cb(null);在cb的的外部做好出招结束的后续处理 */
	public void ForceEnterAction(bool waiting, System.Action<LBattleAction> callback)
	{
		// 是否必须等待出招
		if (waiting)
		{
			// With waiting true no selection happens: the callback gets null immediately and the
			// caller handles the wait.
			if (callback != null)
				callback(null);
		}
		else
		{
			// 自己攻击,手选出招
			this.forceEnterActionEnd = callback;
			// Sets forced mode so ClickElvesBtn reports an Enter action to forceEnterActionEnd;
			// only the creature button stays enabled.
			this.forceSelect = true;
			Panel_Fighting inst = Panel_Fighting.Instance;

			// 自己单打精灵被打死后，要求出招的提示
			BattleMsg.Log(true, Localization.Get("k5170"));

			// 获得我的背包里的精灵在场效果点击框的文字和图片组合
			List<UIPkmInBag> uiInfo;
			List<string> icons;
			this.GetSelfsUIInBag(out uiInfo, out icons);
			inst.UpdateElvesList(uiInfo, icons);

			inst.SetSelectBtnState(FSelectType.Catch, false, false);	// 按钮:捕捉禁用 禁用隐藏
			inst.SetSelectBtnState(FSelectType.Fight, false, false);	// 按钮:战斗禁用 禁用隐藏
			inst.SetSelectBtnState(FSelectType.Recover, false, false);	// 按钮:道具禁用 禁用隐藏
			inst.SetSelectBtnState(FSelectType.Runaway, false, false); 	// 按钮:逃跑禁用 禁用隐藏
			inst.SetSelectBtnState(FSelectType.Elves, true, true); 		// 按钮:精灵可用 可用隐藏

			inst.ShowSelectPanel(true);	// 出招选择面板显示
		}
	}

	/** 获得自己背包里的精灵信息 */
	private void GetSelfsUIInBag(out List<UIPkmInBag> uiInfo, out List<string> icons)
	{
		// Builds two parallel lists in which icons[i] is the icon of uiInfo[i], covering only the
		// local player's living creatures still in the bag.
		uiInfo = new List<UIPkmInBag>();
		icons = new List<string>();
		List<LBattlePkm> kms = GetSelfsInBag();
		for (int i = 0, iMax = kms.Count; i < iMax; ++i)
		{
			UIPkmInBag got = kms[i].GetUIPkmInBag();
			uiInfo.Add(got);
			icons.Add(got.pkmIcon);
		}
	}

	/* ---- ---- get ---- ---- */

	/** 获得自己在背包的精灵列表 */
	private List<LBattlePkm> GetSelfsInBag()
	{
		List<LBattlePkm> pkms = new List<LBattlePkm>();
		for (int i = 0, iMax = this.pkmList.Count; i < iMax; ++i)
		{
			LBattlePkm pkm = this.pkmList[i];
			if (pkm.playerId == Network.player && pkm.inBag && !pkm.deaded)
				pkms.Add(pkm);
		}
		return pkms;
	}

	/** 获得队伍精灵数量 */
	public int GetPkmSizeInTeam(bool teamLeft)
	{
		// Counts the team's living creatures that are on the field.
		int size = 0;
		for (int i = 0, iMax = this.pkmList.Count; i < iMax; ++i)
		{
			LBattlePkm pkm = this.pkmList[i];
			if (pkm.teamLeft == teamLeft && !pkm.deaded && !pkm.inBag)
				++size;
		}
		return size;
	}

	/** 获得场上精灵 */
	public LBattlePkm GetPkmInScene(bool sceneLeft, int sceneIndex)
	{
		// Returns the first living field creature on the given side and slot, or null; dead or
		// bagged creatures never match.
		LBattlePkm pkm = null;
		for (int i = 0, iMax = this.pkmList.Count; i < iMax; ++i)
		{
			LBattlePkm pkmData = this.pkmList[i];
			if (pkmData.sceneLeft == sceneLeft
				&& pkmData.sceneIndex == sceneIndex
				&& !pkmData.inBag
				&& !pkmData.deaded)
			{
				pkm = pkmData;
				break;
			}
		}
		return pkm;
	}

	/** 获得背包里的精灵*/
	public LBattlePkm GetPkmInBag(NetworkPlayer playerId, int inBagIndex)
	{
		// Matches owner and bag index only, so it can return a field creature or a dead one.
		for (int i = 0, iMax = this.pkmList.Count; i < iMax; ++i)
		{
			LBattlePkm pkm = this.pkmList[i];
			if (pkm.playerId == playerId && pkm.inBagIndex == inBagIndex)
				return pkm;
		}
		return null;
	}

	/** 获得背包里的精灵 */
	public LBattlePkm GetPkmInTeam(NetworkPlayer playerId, bool teamLeft, int inBagIndex)
	{
		// Adds a team check to the owner and bag-index match, which PlayAbnAnims uses to resolve
		// status-damage entries.
		for (int i = 0, iMax = this.pkmList.Count; i < iMax; ++i)
		{
			LBattlePkm pkm = this.pkmList[i];
			if (pkm.teamLeft == teamLeft && pkm.inBagIndex == inBagIndex && pkm.playerId == playerId)
				return pkm;
		}
		return null;
	}

	/** 获得背包里所有的精灵 */
	public List<LBattlePkm> GetPkmsInBag(NetworkPlayer playerId)
	{
		// All creatures the player owns, in any state; MakeVsAnimInfo reads their bag indices.
		List<LBattlePkm> list = new List<LBattlePkm>();
		for (int i = 0, iMax = this.pkmList.Count; i < iMax; ++i)
		{
			LBattlePkm pkm = this.pkmList[i];
			if (pkm.playerId == playerId)
				list.Add(pkm);
		}
		return list;
	}

	/** 精灵背包没有死亡的精灵数量 */
	public int GetPkmsInBagNotDeadSize(NetworkPlayer playerId)
	{
		int size = 0;
		for (int i = 0, iMax = this.pkmList.Count; i < iMax; ++i)
		{
			LBattlePkm pkm = this.pkmList[i];
			if (pkm.playerId == playerId && !pkm.deaded)
				++size;
		}
		return size;
	}

	/** 获得战斗队伍冲场的精灵 */
	public List<LBattlePkm> GetPkmsInTeam2(bool teamLeft) 
	{
		List<LBattlePkm> pkms = new List<LBattlePkm>();
		for (int i = 0, iMax = this.pkmList.Count; i < iMax; ++i)
		{
			LBattlePkm pkm = this.pkmList[i];
			if (pkm.teamLeft == teamLeft && !pkm.deaded && !pkm.inBag)
				pkms.Add(pkm);
		}
		return pkms;
	}

	/** 获得场上的精灵 */
	public List<LBattlePkm> GetPkmsInScene()
	{
		List<LBattlePkm> pkms = new List<LBattlePkm>();
		for (int i = 0, iMax = this.pkmList.Count; i < iMax; ++i)
		{
			LBattlePkm pkm = this.pkmList[i];
			if (!pkm.inBag && !pkm.deaded)
				pkms.Add(pkm);
		}
		return pkms;
	}

	/** 获得房间内的玩家 */
	public List<NetworkPlayer> GetPlayers()
	{
		// Returns a copy, so callers may change the list without touching playerList.
		List<NetworkPlayer> list = new List<NetworkPlayer>();
		list.AddRange(this.playerList);
		return list;
	}

	/** 判断队伍是否全部死亡,决定战斗是否结束*/
	public bool IsLoser(bool teamLeft)
	{
		// True when no living creature on that team remains, whether on field or in bag; a team
		// with no creatures at all also counts as a loser.
		bool loser = true;
		for (int i = 0, iMax = pkmList.Count; i < iMax; ++i)
		{
			LBattlePkm pkm = pkmList[i];
			if (pkm.teamLeft == teamLeft && !pkm.deaded)
			{
				loser = false;
				break;
			}
		}
		return loser;
	}

	/** 获得灼伤掉血演出特效界面的相关的信息(用于反复被灼伤) */
	public List<BOPFxInfo> GetBurnFxInfo()
	{
		List<BOPFxInfo> burns = new List<BOPFxInfo>();
		for (int i = 0, iMax = pkmList.Count; i < iMax; ++i)
		{
			LBattlePkm pkm = pkmList[i];
			if (pkm.abnormal == AbnormalState.Burn && !pkm.deaded && !pkm.inBag)
			{
				BOPFxInfo info = new BOPFxInfo();
				info.SetPlayerId(pkm.playerId);
				info.teamLeft = pkm.teamLeft;
				info.inBagIndex = pkm.inBagIndex;
				// Status damage is one eighth of max health, rounded, at least 1 and at most
				// current health. With max 100, 12.5 rounds to 12; with max 4, 0.5 rounds to 0 and
				// is raised to 1; with 5 health left, 12 is cut to 5.
				info.damage = Mathf.Clamp(Mathf.RoundToInt(0.125f * pkm.maxHealth), 1, (int)pkm.health);
				info.dmgType = DmgType.Burn;	// 添加灼伤掉血特效
				burns.Add(info);
			}
		}
		return burns;
	}

	/** 获得剧毒掉血演出特效界面的相关的信息(用于反复中毒的情况) */
	public List<BOPFxInfo> GetPoisoningFxInfo()
	{
		List<BOPFxInfo> pois = new List<BOPFxInfo>();
		for (int i = 0, iMax = pkmList.Count; i < iMax; ++i)
		{
			LBattlePkm pkm = pkmList[i];
			if (pkm.abnormal == AbnormalState.Poisoning && !pkm.deaded && !pkm.inBag)
			{
				BOPFxInfo info = new BOPFxInfo();
				info.SetPlayerId(pkm.playerId);
				info.teamLeft = pkm.teamLeft;
				info.inBagIndex = pkm.inBagIndex;
				info.damage = Mathf.Clamp(Mathf.RoundToInt(0.125f * pkm.maxHealth), 1, (int)pkm.health);
				info.dmgType = DmgType.Poisoning;
				pois.Add(info);
			}
		}
		return pois;
	}

	/** 灼伤掉血APP */
	public void PlayBurnAnims(List<BOPFxInfo> bFxInfos, System.Action callback)
	{
		this.PlayAbnAnims(AbnormalState.Burn, bFxInfos, callback);
	}

	/** 中毒掉血APP */
	public void PlayPoisoningAnims(List<BOPFxInfo> pFxInfos, System.Action callback)
	{
		this.PlayAbnAnims(AbnormalState.Poisoning, pFxInfos, callback);
	}

	/** 播灼伤或则中毒掉血APP */
	private void PlayAbnAnims(AbnormalState anbAnim, List<BOPFxInfo> fxInfo, System.Action callback)
	{
		// With no entries the callback runs at once.
		if (fxInfo == null || fxInfo.Count == 0) 	// 如果没有信息交callback
		{
			if (callback != null)
				callback();
			return;
		}

		// callback是在精灵掉血效果播放完后才回调 异常对战家会长时间等待
		int animObjs = 0; 
		List<LBattlePkm> pkms = new List<LBattlePkm>();
		for (int i = 0, iMax = fxInfo.Count; i < iMax; ++i)
		{
			BOPFxInfo info = fxInfo[i];

			// 获得灼伤坚灵掉血的精灵
			LBattlePkm pkm = this.GetPkmInTeam(info.GetPlayerId(), info.teamLeft, info.inBagIndex);
			if (pkm != null && !pkm.inBag && !pkm.deaded)
			{
				++animObjs;
				pkm.PlayAbnormalAnim(anbAnim,
					delegate() {
						--animObjs;
					});
			}
			// Null or ineligible results are still added so pkms[i] stays aligned with fxInfo[i]
			// in the damage phase.
			pkms.Add(pkm);
		}

		// 灼伤掉血动画播放后一边执行灼伤信息干什么一边 精灵动画播放
		System.Action burnAnimEnd = delegate() {
			for (int i = 0, iMax = pkms.Count; i < iMax; ++i)
			{
				LBattlePkm pkm = pkms[i];
				if (pkm != null && !pkm.inBag && !pkm.deaded && fxInfo[i].damage > 0)
				{
					BOPFxInfo info = fxInfo[i];
					DmgInfo dmg = new DmgInfo();
					dmg.dmgAmount = info.damage;
					dmg.dmgTypes.Add(info.dmgType);
					++animObjs;
					pkm.ApplyDamage(dmg,
						delegate() {
							--animObjs;
						}
					);
				}
			}
			LogicHelper.WaitUntil(
				delegate() { return animObjs == 0; },
				delegate() {
					this.WaitForAllPkmAnims(callback);
				}
			);
		};
		// First phase waits for every status animation, then for every creature animation, before
		// the damage phase begins.
		LogicHelper.WaitUntil(
			delegate() { return animObjs == 0; },
			delegate() {
				this.WaitForAllPkmAnims(burnAnimEnd);
			}
		);
	}

	/** 获得强制精灵出招的对象的网络 */
	public List<NetworkPlayer> GetForceEnterActionPlayer()
	{
		// Starts from all players and removes every owner of a field creature, dead or alive,
		// leaving the players with nothing on the field. With players A and B, where only A has a
		// field creature, the result is [B].
		List<NetworkPlayer> list = new List<NetworkPlayer>();
		list.AddRange(this.playerList);
		for (int i = 0, iMax = this.pkmList.Count; i < iMax; ++i)
		{
			LBattlePkm pkm = this.pkmList[i];
			if (!pkm.inBag)
			{
				for (int j = list.Count - 1; j >= 0; --j)
				{
					if (pkm.playerId == list[j])
						list.RemoveAt(j);
				}
			}
		}
		return list;
	}

	/** 死亡动画播放 */
	public void PlayDeadAnims(System.Action callback)
	{
		// Only dead creatures still on the field play the death animation; the callback waits for
		// all animations.
		for (int i = 0, iMax = this.pkmList.Count; i < iMax; ++i)
		{
			LBattlePkm pkm = this.pkmList[i];
			if (pkm != null && pkm.deaded && !pkm.inBag)
			{
				pkm.Play(PkmAnims.Dead, null);
			}
		}
		this.WaitForAllPkmAnims(callback);
	}

	/** 释放战斗对象并退出战斗场景 */
	private void FadeOutAndRelease(bool toMainPage)
	{
		// 加载主界面或战斗回复
		System.Action callback = delegate()
		{
			// Runs after the fight scene exits: either forces the main page and cleans the room,
			// or reopens the room panel and resets room state.
			if (toMainPage)
			{
				UISingleton<UILanSystem>.Instance.ForceToMainPage();
				MonoSingleton<RoomMgr>.Instance.ForceClean();
			}
			else
			{
				UISingleton<UILanSystem>.Instance.ReopenRoomPanel();
				MonoSingleton<RoomMgr>.Instance.SetState(0, true);
			}
		};
		// ------- 释放战斗时创建的对象 -------
		{
			// Releases battle objects and clears the stored callbacks before leaving the scene, so
			// later clicks or action ends find nothing to call.
			for (int i = 0, iMax = this.pkmList.Count; i < iMax; ++i)
			{
				this.pkmList[i].Release();
			}
			this.pkmList.Clear();
			this.playerList.Clear();

			this.applyActionEnd = null;
			this.startActionEnd = null;
			this.forceEnterActionEnd = null;

			MonoSingleton<BattleBuffMgr>.Instance.UnLoadPrefabs();
			MonoSingleton<RPCInBattle>.Instance.CleanLists();
		}
		FightManager.Instance.ExitFighting(callback);
	}

	/** 与战斗服务器断开连接强制退出战斗 */
	public void ForceEndBattle(string error, bool toMainPage)
	{
		// After the player confirms the error box, running animations finish, and only then is the
		// battle torn down.
		UISingleton<UIConfirmationBox>.Instance.Show(error,
			delegate()
			{
				this.WaitForAllPkmAnims(
					delegate()
					{
						this.FadeOutAndRelease(toMainPage);
					}
				);
			}
		);
	}

	/** 结算,游戏结束 */
	public void EndBattle(bool winner)
	{
		Panel_Fighting ui = Panel_Fighting.Instance;
		// Hides the message box, saves game data, then shows the win or lose panel with its sound
		// once saving completes.
		ui.ShowMsgBoxPanel(false);

		System.Action showResult = delegate()
		{
			// Clicking the result panel stops the battle music and returns to the room panel
			// instead of the main page.
			ui.finishShowResult = delegate()
			{	// 胜利界面点击后执行 关闭背景音乐
				ResourceMgr<AudioClip, AudioManager>.Instance.BattleBGMStop();
				this.FadeOutAndRelease(false);
			};
			if (winner) {
				ResourceMgr<AudioClip, AudioManager>.Instance.BattleOtherSoundPlay(BattleSound.BattleSucess);
				ui.ShowWinPanel(new List<UIInfo>()); 
			}
			else {
				ResourceMgr<AudioClip, AudioManager>.Instance.BattleOtherSoundPlay(BattleSound.BattleFailure);
				ui.ShowLosePanel(false); 
			}
		};
		DataManager.I.TrySaveGameData(showResult);
	}

	/** 随机获得精灵 */
	public LBattlePkm GetGetRandomPkmInTeam(bool teamLeft)
	{
		List<LBattlePkm> pkms = new List<LBattlePkm>();
		int pkmNum = this.pkmList.Count;
		for (int i = 0; i < pkmNum; ++i)
		{
			LBattlePkm pkm = pkmList[i];
			if (pkm.teamLeft == teamLeft && !pkm.deaded && !pkm.inBag)
				pkms.Add(pkm);
		}
		pkmNum = pkms.Count;
		// Picks a living field creature on the team: null when there are none, the only one when
		// there is one, otherwise a uniform pick, because Random.Range with ints excludes its
		// upper bound.
		return
			(pkmNum == 0) ? null :
			(pkmNum == 1) ? pkms[0] : pkms[Random.Range(0, pkmNum)];
	}
}
