/*
 * Models one Pokémon in a networked battle. The constructor builds it from an LPkmData snapshot
 * and the Pokémon database, and the methods then change its health, PP, status, stat ranks and
 * buffs, sending each change to other peers through RPCInBattle keyed by playerId and inBagIndex.
 * The stat getters recompute effective values on every read from base ability, rank multipliers
 * and status penalties. Play drives the anim field, which completion callbacks set back to Idle,
 * and ApplyDamage and ChangeHP rely on that field to order their animations. LForceSkill ends a
 * buff on a Pokémon found by player and bag index, and LPkmData is the serializable snapshot built
 * from a PokemonData.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class LBattlePkm : BattlePkmBase {
  /// <summary>
  /// On null data it logs and returns at once, so every member assigned below keeps its default.
  /// inBag starts true and is cleared only when the Enter animation finishes.
  /// </summary>
  public LBattlePkm(LPkmData data) {
    if (data == null) {
      Debug.LogWarning("[Error]");
      return;
    }
    playerId = data.GetPlayerId();
    hashId = data.hashId;
    inBagIndex = data.bagIndex;
    teamLeft = MonoSingleton<RPCInRoom>.Instance.GetPlayerNode(playerId).left;
    inBag = true;
    sceneIndex = data.sceneIndex;
    level = data.level;

    actionAble = true;
    skillAble = true;
    switchAble = true;

    abnormal = AbnormalState.None;

    ability = data.ability == null ? new PokemonAbility() : data.ability.Clone();
    health = (HideValue)ability.health;
    // maxHealth starts equal to the incoming health, so a Pokémon built from damaged data gets
    // that value as its cap.
    maxHealth = health;

    modifyRanks = new ModifyRanks();

    skills = new List<SkillData>();
    if (data.skills != null) {
      for (int i = 0, count = data.skills.Count; i < count; i++) {
        skills.Add(data.skills[i].Clone());
      }
    }
    PokemonDataInDB pkmData = PokemonMgr.Instance.GetPokemonDataInDB(hashId);
    if (pkmData != null) {
      icon = pkmData.icon;
      image = sceneLeft ? pkmData.imageBack : pkmData.image;
     pkmName = pkmData.GetName();
      attribute = pkmData.battleAttribute;
      // attribute2 comes from the snapshot, not the database, but it is set only when the database
      // lookup succeeds.
      attribute2 = data.attribute2;
    } else {
      Debug.LogWarning("[Error] pkmId = " + hashId);
    }
  }
  public NetworkPlayer playerId { get; private set; }
  /// <summary>
  /// The local player's own Pokémon is always drawn on the left. Any other Pokémon is on the left
  /// when its team side matches RoomMgr.left.
  /// </summary>
  public bool sceneLeft {
    get {
      return playerId == Network.player ? true : teamLeft == RoomMgr.left;
    }
  }
  public float AtkScale = 1;
  public float defScale = 1;
  /// <summary>
  /// Chaos skips the rank multiplier, and Burn then halves the result. For example, with base
  /// attack 100 and a rank scale of 1.5 the value is 150, and 75 when burned. abnormal holds one
  /// state at a time, so Chaos and Burn never both apply.
  /// </summary>
  public int attack {
    get {
      int result = 0;
      if (abnormal == AbnormalState.Chaos) {
        result = ability.attack;
      } else {
        result = Mathf.RoundToInt(BattleDataMgr.Instance.LGetAbilityScale(modifyRanks.ATK) * ability.attack);
      }

      if (abnormal == AbnormalState.Burn) {
        result = Mathf.RoundToInt(0.5f * result);
      }
      return result;
    }
  }
  /// <summary>
  /// Defence depends only on the rank multiplier and no status changes it. specificDefence below
  /// follows the same rule.
  /// </summary>
  public int defence {
    get {
      return Mathf.RoundToInt(BattleDataMgr.Instance.LGetAbilityScale(modifyRanks.DEF) * ability.defence);
    }
  }
  /// <summary>
  /// Uses the same Chaos and Burn rules as attack, applied to the special attack stat.
  /// </summary>
  public int specificAttack {
    get {
      int result = 0;
      if (abnormal == AbnormalState.Chaos) {
        result = ability.specificAttack;
      } else {
        result = Mathf.RoundToInt(BattleDataMgr.Instance.LGetAbilityScale(modifyRanks.SATK) * ability.specificAttack);
      }

      if (abnormal == AbnormalState.Burn) {
        result = Mathf.RoundToInt(0.5f * result);
      }
      return result;
    }
  }
  public int specificDefence {
    get {
      return Mathf.RoundToInt(BattleDataMgr.Instance.LGetAbilityScale(modifyRanks.SDEF) * ability.specificDefence);
    }
  }
  /// <summary>
  /// Palsy quarters the ranked speed. For example, base 80 at scale 1 gives 80, and 20 while
  /// paralysed.
  /// </summary>
  public int speed {
    get {
      int result = 0;
      result = Mathf.RoundToInt(BattleDataMgr.Instance.LGetAbilityScale(modifyRanks.SPE) * ability.speed);

      if (abnormal == AbnormalState.Palsy) {
        result = Mathf.RoundToInt(0.25f * result);
      }

      return result;
    }
  }
  public PkmAnims anim { get; private set; }
  public int targetSceneIndex { get; set; }
  public int numForSkill1246 = 0;
  public int numForSkill1270 = 0;
  public bool invincibility;
  public int SkillCount;
  public int SmallSkillCount;//小技能的数量
  #region interface
  /// <summary>
  /// Applies the same PP change to every skill and sends one sync per skill, using whatever count
  /// ChangTimes returns.
  /// </summary>
  public void ChangePP(int amount) {
    for (int i = 0, count = skills.Count; i < count; i++) {
      SkillData sd = skills[i];
      int changed = sd.ChangTimes(amount);
      MonoSingleton<RPCInBattle>.Instance.SyncPkmSkillTimes(playerId, inBagIndex, sd.hashId, changed);
    }
  }
  /// <summary>
  /// Ignored while the Pokémon is in the bag. The value is written without clamping, and the
  /// warning only logs before the HP bar replays.
  /// </summary>
  public void SetHealth(int health) {
    if (inBag) {
      return;
    }
    if (anim == PkmAnims.HPBar) {
      Debug.LogWarning("[Error] already playing hp bar anim");
    }
    this.health = (HideValue)health;
    Play(PkmAnims.HPBar);
  }
  /// <summary>
  /// Bench-side counterpart of SetHealth. It changes health only while in the bag, with no
  /// animation and no sync.
  /// </summary>
  public void SetInbagHealth(int health) {
    if (inBag) {
      this.health = (HideValue)health;
    }
  }
  public int lbuffhurt;
  public int lskillohurt;
  public int lskillthurt;
  public bool skilllapse = false;
  /// <summary>
  /// Takes damage from the shield first and returns what gets through. With a shield of 30 and
  /// damage 50, dmgnum is -20, so it returns 20 and the shield drops to 0. With damage 10 it
  /// returns 0 and leaves 20. The log shows the shield before the hit.
  /// </summary>
  private int HPShield(int damge) {
    int dmgnum = hpShield - damge;
    if (hpShield > 0) {
      MonoSingleton<RPCInBattle>.Instance.SyncBattleMsgLog(teamLeft
        , string.Format(Localization.Get("k900019"), hpShield));
    }
    if (dmgnum < 0) {
      damge -= hpShield;
      hpShield = 0;
      return damge;
    } else {
      hpShield = dmgnum;
      return 0;
    }
  }

  /// <summary>
  /// Losses pass through the shield, then health is clamped to 0..maxHealth and synced. For
  /// example, at health 50 with amount -30 and a shield of 10, hurt is 20 and health becomes 30.
  /// lbuffhurt adds the per-call size of a loss or a gain, and an amount of 0 resets it.
  /// </summary>
  public void ChangeHP(int amount) {
    if (inBag) {
      return;
    }
    if (anim == PkmAnims.HPBar) {
      Debug.LogWarning("[Error] already playing hp bar anim");
    }
    if (amount < 0) {
      int hurt = HPShield(Mathf.Abs(amount));
      health = (HideValue)Mathf.Clamp((int)(health - hurt), 0, (int)maxHealth);
      lbuffhurt = lbuffhurt + Mathf.Clamp(hurt, 0, (int)maxHealth);

    } else {
      health = (HideValue)Mathf.Clamp((int)(health + amount), 0, (int)maxHealth);
      lbuffhurt = lbuffhurt + Mathf.Clamp(amount, 0, (int)maxHealth);
    }
    if (amount > 0) {
      ResourceMgr<AudioClip, AudioManager>.Instance.SkillEFPlay(BattleSound.Recover);
    }
    if (amount == 0) {
      lbuffhurt = 0;
    }
    Play(PkmAnims.HPBar);
    MonoSingleton<RPCInBattle>.Instance.SetHealth(playerId, inBagIndex, (int)health);
    
  }
  /// <summary>
  /// Returns 0 both for an unknown skill and for one with no uses left.
  /// </summary>
  public int GetSkillTimes(int skillId) {
    for (int i = 0, count = skills.Count; i < count; i++) {
      SkillData sd = skills[i];
      if (sd.hashId == skillId) {
        return sd.times;
      }
    }
    return 0;
  }
  /// <summary>
  /// An empty skill list counts as full.
  /// </summary>
  public bool CheckAllPPIsFull() {
    for (int i = 0, count = skills.Count; i < count; i++) {
      if (!skills[i].IsMaxTimes()) {
        return false;
      }
    }
    return true;
  }
  /// <summary>
  /// An entry in changgeSkillAttr overrides the skill's attribute from its table.
  /// </summary>
  public int GetBattleSkillAttr(int skillID) {
    if (changgeSkillAttr.ContainsKey(skillID)) {
      return (int)changgeSkillAttr[skillID];
    }
    return SkillDataMgr.Instance.GetData(skillID).attribute;
  }
  /// <summary>
  /// Only the first matching skill is touched. Its count never goes below 0, and a sync is sent
  /// only when it actually decrements.
  /// </summary>
  public void SkillTimesTick(int skillId) {
    for (int i = 0, count = skills.Count; i < count; i++) {
      SkillData sd = skills[i];
      if (sd.hashId == skillId) {
        if (sd.times > 0) {
          sd.times -= 1;
          MonoSingleton<RPCInBattle>.Instance.SyncPkmSkillTimes(playerId, inBagIndex, skillId, sd.times);
        }
        break;
      }
    }
  }
  /// <summary>
  /// Stores times as given without checking its range. Peers hear of it only when sync is true.
  /// </summary>
  public void SetSkillTimes(int skillId, int times, bool sync = false) {
    for (int i = 0, count = skills.Count; i < count; i++) {
      SkillData sd = skills[i];
      if (sd.hashId == skillId) {
        sd.times = times;
        if (sync) {
          MonoSingleton<RPCInBattle>.Instance.SyncPkmSkillTimes(playerId, inBagIndex, skillId, sd.times);
        }
        break;
      }
    }
  }
  /// <summary>
  /// Each of these three setters changes a local flag and sends it to peers straight away.
  /// </summary>
  public void SetSwitchAble(bool state) {
    switchAble = state;
    MonoSingleton<RPCInBattle>.Instance.SyncPkmSwitchAble(playerId, inBagIndex, state);
  }
  public void SetSkillAble(bool state) {
    skillAble = state;
    MonoSingleton<RPCInBattle>.Instance.SyncPkmSkillAble(playerId, inBagIndex, state);
  }
  public void SetActionAble(bool state) {
    actionAble = state;
    MonoSingleton<RPCInBattle>.Instance.SyncPkmActionAble(playerId, inBagIndex, state);
  }
  /// <summary>
  /// Checks run in order: a field effect from Buff_BattleGroundMgr blocks the state and logs the
  /// protecting skill's name, then the current state is refused again unless it is None, then
  /// attribute codes block Poisoning (7), Burn (4) and Frozen (2). AbnormalState.All is always
  /// refused, and None is allowed whenever no field effect blocks it.
  /// </summary>
  public bool CanToAbnormalState(AbnormalState abn) {
    int protector = Buff_BattleGroundMgr.Instance.CanSetAbnormalState(abn);
    if (protector != 0) {
      string skillName = SkillDataMgr.Instance.GetData(protector).GetName();
      MonoSingleton<RPCInBattle>.Instance.SyncBattleMsgLog(teamLeft, string.Format(Localization.Get("k5088"), skillName));
      return false;
    }

    if (abnormal == abn && abn != AbnormalState.None) {
      return false;
    }
    switch (abn) {
      case AbnormalState.Poisoning:
        if (attribute == 7) {//自身是毒系精灵
          MonoSingleton<RPCInBattle>.Instance.SyncBattleMsgLog(teamLeft, string.Format(Localization.Get("k5090"), pkmName));
          return false;
        }
        break;
      case AbnormalState.Burn:
        if (attribute == 4) {
          MonoSingleton<RPCInBattle>.Instance.SyncBattleMsgLog(teamLeft, string.Format(Localization.Get("k5091"), pkmName));

          return false;
        }
        break;
      case AbnormalState.Frozen:
        if (attribute == 2) {
          MonoSingleton<RPCInBattle>.Instance.SyncBattleMsgLog(teamLeft, string.Format(Localization.Get("k5092"), pkmName));

          return false;
        }
        break;
      case AbnormalState.All:
        return false;
    }
    return true;
  }
  private static Action ces;
  /// <summary>
  /// Setting the current state again, or All, does nothing. When a status is cleared to None, only
  /// the owning peer posts the recovery message.
  /// </summary>
  public void SetAbnormalState(AbnormalState state) {
    if(abnormal == state) {
      return;
    }
    if (state == AbnormalState.All) {
      return;
    }
    if (state == AbnormalState.None && playerId == Network.player) {
      switch (abnormal) {

        case AbnormalState.Afraid:
          break;
        case AbnormalState.Burn:
          MonoSingleton<RPCInBattle>.Instance.SyncBattleMsgLog2(string.Format(Localization.Get("k5093"), pkmName));
          break;
        case AbnormalState.Chaos:
          MonoSingleton<RPCInBattle>.Instance.SyncBattleMsgLog2(string.Format(Localization.Get("k5094"), pkmName));
          break;
        case AbnormalState.Frozen:
          MonoSingleton<RPCInBattle>.Instance.SyncBattleMsgLog2(string.Format(Localization.Get("k5095"), pkmName));

          break;
        case AbnormalState.Palsy:
          MonoSingleton<RPCInBattle>.Instance.SyncBattleMsgLog2(string.Format(Localization.Get("k5096"), pkmName));

          break;
        case AbnormalState.Poisoning:
          MonoSingleton<RPCInBattle>.Instance.SyncBattleMsgLog2(string.Format(Localization.Get("k5097"), pkmName));

          break;
        case AbnormalState.Sleep:
          MonoSingleton<RPCInBattle>.Instance.SyncBattleMsgLog2(string.Format(Localization.Get("k5098"), pkmName));

          break;
        default:
          break;
      }
    }
    abnormal = state;
    if (abnormal == AbnormalState.Sleep) {
      LBattleMgr mgr = MonoSingleton<LBattleMgr>.Instance;
      // When the last action was a skill used by this same Pokémon, sleep lasts exactly 2.
      // Otherwise Random.Range(2, 5) picks 2, 3 or 4, since its integer upper bound is exclusive.
      if (mgr.lastSkill && mgr.lastPlayer == playerId && mgr.lastInBagIndex == inBagIndex) {
        if (sleepCounter != 2) {
          SetSleepCounter(2);
        }
      } else {
        int randomConuter = UnityEngine.Random.Range(2, 5);
        if (sleepCounter != randomConuter) {
          SetSleepCounter(randomConuter);
        }
      }
    } else {
      // Every non-sleep state clears the counter so it can never outlive Sleep.
      if (sleepCounter != 0) {
        SetSleepCounter(0);
      }
    }
    MonoSingleton<RPCInBattle>.Instance.SyncPkmAbnState(playerId, inBagIndex, abnormal);
  }
  /// <summary>
  /// Counts down by one with no floor, and SetSleepCounter sends the new value.
  /// </summary>
  public void SleepCounterTick() {
    SetSleepCounter(sleepCounter - 1);
  }
  /// <summary>
  /// Skips both the write and the sync when the value is unchanged.
  /// </summary>
  public void SetSleepCounter(int _sleepCounter) {
    if (sleepCounter == _sleepCounter) {
      return;
    }
    sleepCounter = _sleepCounter;
    MonoSingleton<RPCInBattle>.Instance.SyncPkmSleepCounter(playerId, inBagIndex, sleepCounter);
  }
  /// <summary>
  /// Replaces the rank object with no log, animation or sync.
  /// </summary>
  public void SetModifyRanks(ModifyRanks mr) {
    modifyRanks = mr;
  }
  /// <summary>
  /// mr is a change to apply, not an absolute value. Logging, animation and the blocked-decrease
  /// filter run only when a controller exists. The mask direction and type come from the last
  /// non-zero slot: with attack +1 and defence -1, the result is Top/AbilityDown.
  /// </summary>
  public void ModifyRanksAddValue(ModifyRanks mr) {
    FightElvesControl control = controller;
    if (control != null) {
      int[] anims = mr.GetAbnAnims();
      MaskUVDir d = MaskUVDir.Bottom;
      SkillMaskType s = SkillMaskType.AbilityDown;
      bool playingAnim = false;
      for (int i = 0; i < 7; i++) {
        int anim = anims[i];
        if (anim != 0) {
          // A decrease that canSubValue forbids is zeroed inside mr itself, so the AddValue call
          // at the end skips it too.
          if (anim < 0 && !modifyRanks.canSubValue) {
            ModifyRanks.ResetModifyRanks(mr, i);
            continue;
          } else {
            d = anim > 0 ? MaskUVDir.Bottom : MaskUVDir.Top;
            s = anim > 0 ? SkillMaskType.AbilityUp : SkillMaskType.AbilityDown;
            // The label order must match the seven slots from GetAbnAnims: attack, defence,
            // special attack, special defence, speed, hit, miss.
            string[] verbs = new string[]{
              Localization.Get("k5099"),//attack 
              Localization.Get("k5100"),//defence
              Localization.Get("k5101"),//s.attack
              Localization.Get("k5102"),//s.defece
              Localization.Get("k5103"),//speed
              Localization.Get("k5104"),//hit
              Localization.Get("k5105")//miss
            };
            string up = anim > 0 ? Localization.Get("k5106") : Localization.Get("k5107");
            MonoSingleton<RPCInBattle>.Instance.SyncBattleMsgLog(teamLeft, string.Format(Localization.Get("k5108"), pkmName, verbs[i], up));
            if (!playingAnim) {
              playingAnim = true;
            }
          }
        }
      }
      if (playingAnim) {
        // Play(MdRank) falls into the default branch, which leaves anim at MdRank. The mask
        // callback returns it to Idle.
        Play(PkmAnims.MdRank);
        control.PlayMask(d, s, delegate() {
          anim = PkmAnims.Idle;
        });
        // Peers replay the same mask through PlayMdRank rather than re-running the rank logic.
        MonoSingleton<RPCInBattle>.Instance.SyncPlayMdRank(playerId, inBagIndex, d, s);
      }
    }

    modifyRanks.AddValue(mr);
    MonoSingleton<RPCInBattle>.Instance.SyncPkmModifyRank(playerId, inBagIndex, modifyRanks);
  }
  /// <summary>
  /// Peer-side replay of the rank animation, with no log and no rank change.
  /// </summary>
  public void PlayMdRank(MaskUVDir d, SkillMaskType s) {
    Play(PkmAnims.MdRank);
    FightElvesControl control = controller;
    if (control != null) {
      control.PlayMask(d, s, delegate () {
        anim = PkmAnims.Idle;
      });
    }
  }
  /// <summary>
  /// Packages this Pokémon's identity (player, side, bag slot) as a target object.
  /// </summary>
  public LeftPairTarget GetLeftPairTarget() {
    LeftPairTarget target = new LeftPairTarget();
    target.LSetPlayerId(playerId);
    target.left = teamLeft;
    target.target = inBagIndex;
    return target;
  }
  /// <summary>
  /// Returns the first skill with a matching id. sd is null and the result false when none matches.
  /// </summary>
  public bool GetSkill(int skillId, out SkillData sd) {
    sd = null;
    for (int i = 0, count = skills.Count; i < count; i++) {
      SkillData _sd = skills[i];
      if (_sd.hashId == skillId) {
        sd = _sd;
        break;
      }
    }
    return sd != null;
  }
  /// <summary>
  /// Sets anim before switching on it. resetAnim runs the callback first and only then returns anim
  /// to Idle when asked, so a callback still sees the animation that is ending.
  /// </summary>
  public void Play (PkmAnims _anim, System.Action _callback = null) {
    anim = _anim;
    System.Action<bool> resetAnim = delegate (bool reset) {
      if (_callback != null) {
        _callback();
      }
      if (reset) {
        anim = PkmAnims.Idle;
      }
    };
    switch (anim) {
      // Loads the texture, then any battle effect, then creates or reuses the controller. Only
      // when the controller finishes does inBag become false, so ChangeHP and SetHealth are
      // ignored until then. The callback here runs through LogicHelper rather than resetAnim.
      case PkmAnims.Enter:
        ResourceMgr<AudioClip, AudioManager>.Instance.PlaySound(SoundType.ReleaseBall);
        if (!switchAble) {
          switchAble = true;
        }
        // load texture
        Action<Texture> cb = delegate (Texture tex) {
          string bfxName = PokemonMgr.Instance.GetBFxName(hashId);
          bool isLoadBfx = !string.IsNullOrEmpty(bfxName);
          Action setBfxPos = delegate () {
            // play bfx
            if (isLoadBfx) {
              MakeBFx(bfxName);
              ShowBFx(controller.GetElvesBottomPos());
            }
            inBag = false;
            anim = PkmAnims.Idle;
            LogicHelper.ExcuteCB(_callback);
          };
          Action act = delegate () {
            if (controller == null) {
              controller = FightScenes.Instance.AddElvesControl(tex, GetUIPkmNotInBag(), sceneIndex, sceneLeft, setBfxPos);
            } else {
              controller.Use(tex, GetUIPkmNotInBag(), sceneLeft, setBfxPos);
            }
          };
          if (isLoadBfx) {
            MonoSingleton<BattleBuffMgr>.Instance.Load(bfxName, act);
          } else {
            act();
          }
        };
        ResourceMgr<Texture, TextureMgr>.Instance.LoadUncompressed(image, TexGroupId, cb);
        break;
      // The cleanup runs after the controller's exit, or at once without one. It returns the
      // Pokémon to the bag, ends its buffs, resets ranks, clears only Chaos and Afraid and unloads
      // its texture. Other statuses stay while on the bench.
      case PkmAnims.Exit:
      case PkmAnims.Dead:
        Action nonuseCB = delegate () {
          BattleMsg.Log(sceneLeft, string.Format(Localization.Get("k5171"), pkmName));
          inBag = true;
          ForceEndAllBuffs(); // end buff
          modifyRanks = new ModifyRanks(); // reset ranks
          if (abnormal == AbnormalState.Chaos || abnormal == AbnormalState.Afraid) {
            // The status-cleared message is skipped for a fainted Pokémon.
            if (!deaded) {
              BattleMsg.Log(sceneLeft, string.Format(Localization.Get("k5116"), pkmName, abnormal == AbnormalState.Afraid ? Localization.Get("k5058") : Localization.Get("k5057")));
            }
            abnormal = AbnormalState.None;// reset abnormalstates
          }
          if (!actionAble) {
            actionAble = true;
          }
          ResourceMgr<Texture, TextureMgr>.Instance.UnLoad(image, TexGroupId);
          resetAnim(true);
        };
        // sceneIndex is cleared at once on death, before the asynchronous cleanup runs.
        if (deaded) {
          sceneIndex = -1;
          // play death eff
          ResourceMgr<AudioClip, AudioManager>.Instance.SkillEFPlay(BattleSound.Death);
        }
        HideBFx();
        FightElvesControl control = controller;
        if (control != null) {
          // refresh attri
          control.RefreshIcons(string.Empty, new List<string>());
          control.Nonuse(nonuseCB);
        } else {
          nonuseCB();
        }
        break;
      // The flicker's completion ends the animation, while the refresh has an empty callback.
      case PkmAnims.Wound:
        FightElvesControl con = controller;
        if (con != null) {
          con.Refresh(GetUIPkmNotInBag(), delegate () {
            
          });
          con.Flicker(6, 0.5f, delegate () {
            resetAnim(true);
          });
        } else {
          resetAnim(true);
        }
        break;
      // The HP bar animation ends when the controller's refresh completes.
      case PkmAnims.HPBar:
        FightElvesControl con2 = controller;
        if (con2 != null) {
          con2.Refresh(GetUIPkmNotInBag(), delegate () {
            resetAnim(true);
          });
        } else {
          resetAnim(true);
        }
        break;
      case PkmAnims.Attack:
        FightElvesControl atkController = controller;
        // The target is looked up on the opposite side. targetSceneIndex is reset to -1 only when
        // both controllers exist.
        FightElvesControl defController = FightScenes.Instance.GetElvesControl(targetSceneIndex, !sceneLeft);
        if(atkController != null && defController != null) {
          targetSceneIndex = -1;
          atkController.PlayAtkAnim(defController, delegate () {
            resetAnim(true);
          });
        }else{
          resetAnim(true);
        }
        break;
      default:
        // Other animations run the callback at once but keep anim set. Code such as
        // PlayAbnormalAnim and the MdRank mask must return it to Idle later.
        resetAnim(false);
        break;
    }
  }
  #endregion
  #region buff
  /// <summary>
  /// Runs only on the server. Iterating backwards keeps RemoveAt from skipping entries, and every
  /// instance with the id is removed. These buffs are released without LEnd.
  /// </summary>
  public void ForceEndBuffs(int buffId) {
    if (!Network.isServer) {
      return;
    }
    for (int i = allBuffs.Count - 1; i >= 0; i--) {
      BattleBuff b = allBuffs[i];
      if (b.hashId != buffId) {
        continue;
      }
      allBuffs.RemoveAt(i);
      b.OnRelease();
    }
  }
  /// <summary>
  /// Runs only on the server and tolerates a null list. It releases every buff, then empties the
  /// list.
  /// </summary>
  protected override void ForceEndAllBuffs() {
    if (!Network.isServer || allBuffs == null) {
      return;
    }
    for (int i = 0, count = allBuffs.Count; i < count; i++) {
      BattleBuff b = allBuffs[i];
      b.OnRelease();
    }
    allBuffs.Clear();
  }
  public void AttachBuff(int buffId) {
    // newBattleBuff is a raw template used for its rules. The instance actually added is created
    // separately by BattleBuff.LCreate.
    BattleBuff newBattleBuff = MonoSingleton<BattleBuffMgr>.Instance.GetRawBuff(buffId);
    if (newBattleBuff == null) {
      return;
    }
    List<BattleBuff> oldBuffs;
    bool isTheSame = IsInBuffs(buffId, out oldBuffs);
    // A buff already present, unless its attach type is Repeat, refreshes or overlaps the existing
    // instances and no new one is added.
    if (isTheSame && newBattleBuff.attachType != BattleBuff.Attach.Repeat) {
      if (newBattleBuff.attachType == BattleBuff.Attach.Refresh) {
        for (int i = 0, count = oldBuffs.Count; i < count; i++) {
          newBattleBuff.LRefresh(oldBuffs[i]);
        }
      } else {
        for (int i = 0, count = oldBuffs.Count; i < count; i++) {
          newBattleBuff.LOverlap(oldBuffs[i]);
        }
      }
      return;
    }
    // Any existing buff listed in toCancel blocks this one entirely.
    if (IsInBuffs(newBattleBuff.toCancel)) {
      return;
    }
    // Buffs listed in toCover are removed with both LEnd and OnRelease before the new buff is
    // added.
    if (IsInBuffs(newBattleBuff.toCover, out oldBuffs)) {
      for (int i = oldBuffs.Count - 1; i >= 0; i--) {
        BattleBuff ob = oldBuffs[i];
        allBuffs.Remove(ob);
        ob.LEnd();
        ob.OnRelease();
      }
      oldBuffs.Clear();
    }
    BattleBuff newBuff = BattleBuff.LCreate(buffId, teamLeft, inBagIndex, playerId);
    allBuffs.Add(newBuff);
    // Each trigger set to AfterAttach fires at once. A buff can even end right away when its end
    // trigger matches and IsDead reports true.
    if (newBuff.affectTrigger == BattlePhase.AfterAttach) {
      newBuff.LAffect();
    }
    if (newBuff.tickTrigger == BattlePhase.AfterAttach) {
      newBuff.LTick();
    }
    if (newBuff.endTrigger == BattlePhase.AfterAttach) {
      if (newBuff.IsDead()) {
        allBuffs.Remove(newBuff);
        newBuff.LEnd();
        newBuff.OnRelease();
      }
    }
  }
  #endregion
  /// <summary>
  /// apply damage to current pkm
  /// </summary>
  public bool ApplyDamage(DmgInfo d, Action callback = null) {
    // Used when no Wound animation is started. It holds the callback until anim returns to Idle.
    Action waitForOtherAnims = delegate () {
      LogicHelper.WaitUntil(delegate () {
        return anim == PkmAnims.Idle;
      }, callback);
    };
    // At zero health no damage is applied and only the callback is deferred.
    if (health > 0) {
      bool restaint = d.dmgTypes.Contains(DmgType.Restraint);
      bool critical = d.dmgTypes.Contains(DmgType.Critical) || d.dmgTypes.Contains(DmgType.ForceCritical);
      bool weak = d.dmgTypes.Contains(DmgType.AttWeak);
      // Damage is at least 1: an incoming 0 or a negative value becomes 1.
      if (d.dmgAmount <= 0) {
        d.dmgAmount = 1;
      }
      int dmg = d.dmgAmount;
      // The shield absorbs first and health is floored at 0. The rise text shows dmg before
      // absorption. Wound plays only when the Pokémon is idle; otherwise the callback waits.
      Action defaultDmg = delegate () {
        health -= HPShield(dmg);
        if (health < 0) {
          health = (HideValue)0;
        }
        Panel_Fighting battleUi = Panel_Fighting.Instance;
        if (battleUi != null) {
          FightElvesControl control = controller;
          if (control != null) {
            Vector3 pos = control.GetElvesPos();
            if (restaint) {
              battleUi.PlayRiseText(pos, 2);
            }
            if (critical) {
              battleUi.PlayRiseText(pos, 1);
            }
            if (weak) {
              battleUi.PlayRiseText(pos, 5);
            }
            if (d.dmgAmount <= 0) {
              d.dmgAmount = 1;
            }
                battleUi.PlayRiseText(pos, string.Format("-{0}", dmg));
           
          }
        }
        if (anim == PkmAnims.Idle) {
          Play(PkmAnims.Wound, callback);
        } else {
          waitForOtherAnims();
        }
      };
      // Burn and Poisoning damage cannot faint the Pokémon. At health 5 a hit of 12 is clamped to
      // 4, leaving 1. At health 1 nothing is applied and only the callback waits.
      if (d.dmgTypes.Contains(DmgType.Burn) || d.dmgTypes.Contains(DmgType.Poisoning)) {
        if (health - 1 > 0) {
          dmg = Mathf.Clamp(dmg, 0, (int)(health - 1));
          if (dmg > 0) {
            defaultDmg();
            return deaded;
          }
        }
        waitForOtherAnims();
      } else {
        defaultDmg();
      }
    } else {
      waitForOtherAnims();
    }
    // Returns deaded as it stands right after the synchronous health change.
    return deaded;
  }
  /// <summary>
  /// play abnormal anim
  /// </summary>
  public void PlayAbnormalAnim(AbnormalState abnState, Action callback) {
    string fxName = AbnormalStateUtils.GetFxName(abnState);
    // this play anim
    BattleBuffMgr mgr = MonoSingleton<BattleBuffMgr>.Instance;
    // Ends the abnormal animation by restoring Idle, then calls back.
    Action playEnd = delegate () {
      anim = PkmAnims.Idle;
      if (callback != null) {
        callback();
      }
    };
    // Plays the effect at the Pokémon's feet when both the effect and a controller exist;
    // otherwise it ends at once.
    Action playAct = delegate () {
      AbnormalStateFx fx = mgr.GetAbnormalStateFxAnim(fxName);
      if (fx == null) {
        playEnd();
      } else {
        FightElvesControl pkmCon = controller;
        if (pkmCon != null) {
          Vector3 pos = pkmCon.GetElvesBottomPos();
          fx.Play(pos, playEnd);
        } else {
          playEnd();
        }
      }
    };
    // Play(Abnormal) takes the default branch, so anim stays Abnormal until playEnd runs.
    Play(PkmAnims.Abnormal);
    mgr.Load(fxName, playAct);
  }
  #region trigger buff
  /// <summary>
  /// Walks backwards so removals are safe. In one call a buff can affect, tick and end, and it is
  /// removed only when its end trigger matches and IsDead is true.
  /// </summary>
  public void UpdateBuffs(BattlePhase trigger) {
    for (int i = allBuffs.Count - 1; i >= 0; i--) {
      BattleBuff buff = allBuffs[i];
      if (buff.affectTrigger == trigger) {
        buff.LAffect();
      }
      if (buff.tickTrigger == trigger) {
        buff.LTick();
      }
      if (buff.endTrigger == trigger && buff.IsDead()) {
        allBuffs.RemoveAt(i);
        buff.LEnd();
        buff.OnRelease();
      }
    }
  }
#endregion
}
#region LForceSkill
/// <summary>
/// Records which Pokémon and buff belong to a forced skill. CleanBuff looks the Pokémon up through
/// LBattleMgr, does nothing when it is absent, and ends only the buffs with buffId, on the server
/// only.
/// </summary>
public class LForceSkill {
  public NetworkPlayer playerId;
  public int skillId;
  public int inBagIndex;
  public int lifeTime;
  public int buffId;
  public LForceSkill() {
  }
  public void CleanBuff() {
    LBattlePkm killer = MonoSingleton<LBattleMgr>.Instance.GetPkmInBag(playerId, inBagIndex);
    if (killer != null) {
      killer.ForceEndBuffs(buffId);
    }
  }
}
#endregion
#region LPkmData
[Serializable]
public class LPkmData {
  public int hashId;
  public int level;
  public int bagIndex;
  public int sceneIndex;
  public int attribute2;
  public PokemonAbility ability;
  public List<SkillData> skills;
  NetworkPlayer playerId;
  public LPkmData() {
  }
  public NetworkPlayer GetPlayerId() {
    return playerId;
  }
  public void SetPlayerId(NetworkPlayer id) {
    playerId = id;
  }
  /// <summary>
  /// A null PokemonData logs and leaves the snapshot unchanged. Init never sets sceneIndex or
  /// playerId. Skills are cloned one by one from skillEquiped into a new list.
  /// </summary>
  public void Init(PokemonData pkm, int bIndex) {
    if (pkm == null) {
      Debug.LogWarning("[Error], bIndex = " + bIndex);
      return;
    }
    hashId = pkm.hashId;
    level = (int)pkm.lv;
    bagIndex = bIndex;
    attribute2 = pkm.battleAttribute2;
    ability = pkm.GetAbility();
    skills = new List<SkillData>();
    for (int i = 0, count = pkm.skillEquiped.Count; i < count; i++) {
      skills.Add(pkm.skillEquiped[i].Clone());
    }
  }
}
#endregion
