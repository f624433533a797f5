/*
 * Builds one side of a battle: a self, NPC, AI or story player with its team of BattlePkm, plus
 * the turn logic that turns that side's choices into BattleAction objects. Static factories fill
 * in the identity fields and the team, then the battle code sets the scene index and player id,
 * which this class pushes down to each pokemon. Each turn starts with StartAction or SkipAction,
 * which store a callback. For the self player the fighting panel is prepared and the button
 * handlers later answer through SendAction. Other modes pick an action at once. ForceEnterAction
 * uses a separate callback to get a replacement pokemon.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BattlePlayer
{
	/// <summary>
	/// True only while ForceEnterAction is waiting for the self player to pick a pokemon, so
	/// ClickElvesBtn answers through the forced-enter callback instead of the turn callback.
	/// </summary>
	private bool forceSelect;

	/// <summary>
	/// The pokemon acting this turn; set by InitCurrent or ResetActioner and read by every click
	/// handler and by StartAction, so one of those must run first.
	/// </summary>
	private BattlePkm actioner;

	private Action applyActionEnd;

	/// <summary>
	/// Turn callback stored by StartAction or SkipAction; SendAction drops actions while it is
	/// null.
	/// </summary>
	private Action<BattleAction> startActionEnd;

	/// <summary>
	/// Callback stored by ForceEnterAction; only ForceEnterActionEnd invokes it.
	/// </summary>
	private Action<BattleAction> forceEnterActionEnd;

	/// <summary>
	/// Skill that overrides the actioner's choice for lifeTime more turns; tied to the pokemon at
	/// its inBagIndex and cleared when another pokemon acts.
	/// </summary>
	private ForceSkill forceSkill;

	/// <summary>
	/// FIFO pool of FightElvesControl objects handed back through PushCachePkm and reused by
	/// PopCachePkm.
	/// </summary>
	private List<FightElvesControl> cachePkms = new List<FightElvesControl>();

	/// <summary>
	/// When true, StartAction enables the catch button whatever the battle mode is.
	/// </summary>
	public bool canCatchBtn;

	private bool leftWinner;

	public int leaveSKILLID;

	public PlayerMode mode
	{
		get;
		private set;
	}

	public int playerId
	{
		get;
		private set;
	}

	public int sceneIndex
	{
		get;
		private set;
	}

	public bool teamLeft
	{
		get;
		private set;
	}

	public List<int> awardIds
	{
		get;
		private set;
	}

	public List<int> awardAmounts
	{
		get;
		private set;
	}

	public string npcKey
	{
		get;
		private set;
	}

	public string icon
	{
		get;
		private set;
	}

	public string playerName
	{
		get;
		private set;
	}

	private List<BattlePkm> allPkms = new List<BattlePkm>();

	/// <summary>
	/// Copies each player's stored sceneIndex into its pokemon, so SetUpSceneIndex must be called
	/// on every player first.
	/// </summary>
	public static void SetUpAllPkmSceneIndex(List<BattlePlayer> players)
	{
		int num = 0;
		int count = players.Count;
		while (num < count)
		{
			players[num].SetUpPkmSceneIndex();
			num++;
		}
	}

	/// <summary>
	/// Builds the local player from the current save data; the team keeps save order, and each
	/// pokemon's list position is passed to Init.
	/// </summary>
	public static BattlePlayer GenerateSelfPlayer()
	{
		GameData currData = DataManager.I.currData;
		BattlePlayer battlePlayer = new BattlePlayer();
		battlePlayer.playerName = currData.playerName;
		battlePlayer.icon = currData.GetPlayerIconName();
		battlePlayer.mode = PlayerMode.SELF;
		battlePlayer.teamLeft = true;
		List<BattlePkm> list = BattlePkm.GeneratePokemons(currData.GetPokemons(), true);
		int num = 0;
		int count = list.Count;
		BattlePkm battlePkm;
		while (num < count)
		{
			battlePkm = list[num];
			battlePkm.Init(num);
			battlePlayer.allPkms.Add(battlePkm);
			num++;
		}
		return battlePlayer;
	}

	private static BattlePlayer GenerateSelfPlayer(List<int> aiIds)
	{
		GameData currData = DataManager.I.currData;
		BattlePlayer battlePlayer = new BattlePlayer();
		battlePlayer.playerName = currData.playerName;
		battlePlayer.icon = currData.GetPlayerIconName();
		battlePlayer.mode = PlayerMode.SELF;
		battlePlayer.teamLeft = true;
		List<BattlePkm> list = BattlePkm.GenerateAIPokemons(aiIds, true);
		int num = 0;
		int count = list.Count;
		BattlePkm battlePkm;
		while (num < count)
		{
			battlePkm = list[num];
			battlePkm.Init(num);
			battlePlayer.allPkms.Add(battlePkm);
			num++;
		}
		return battlePlayer;
	}

	/// <summary>
	/// Same as GenerateSelfPlayer, but the team is generated from the given ids by
	/// BattlePkm.GeneratePokemonChoasBattle rather than taken from the save.
	/// </summary>
	public static BattlePlayer GeneratePokemonChoasBattleSelfPlayer(List<int> aiIds)
	{
		GameData currData = DataManager.I.currData;
		BattlePlayer battlePlayer = new BattlePlayer();
		battlePlayer.playerName = currData.playerName;
		battlePlayer.icon = currData.GetPlayerIconName();
		battlePlayer.mode = PlayerMode.SELF;
		battlePlayer.teamLeft = true;
		List<BattlePkm> list = BattlePkm.GeneratePokemonChoasBattle(aiIds, true);
		int num = 0;
		int count = list.Count;
		while (num < count)
		{
			BattlePkm battlePkm = list[num];
			battlePkm.Init(num);
			battlePlayer.allPkms.Add(battlePkm);
			num++;
		}
		return battlePlayer;
	}

	/// <summary>
	/// Self player whose saved team is generated through GenerateCelestialMonsterPokemon with the
	/// given scale and name.
	/// </summary>
	public static BattlePlayer GenerateCelestialMonsterChallangeSelfPlayer(float scale, string name)
	{
		GameData currData = DataManager.I.currData;
		BattlePlayer battlePlayer = new BattlePlayer();
		battlePlayer.playerName = currData.playerName;
		battlePlayer.icon = currData.GetPlayerIconName();
		battlePlayer.mode = PlayerMode.SELF;
		battlePlayer.teamLeft = true;
		List<BattlePkm> list = BattlePkm.GenerateCelestialMonsterPokemon(currData.GetPokemons(), true, scale, name);
		int num = 0;
		int count = list.Count;
		while (num < count)
		{
			BattlePkm battlePkm = list[num];
			battlePkm.Init(num);
			battlePlayer.allPkms.Add(battlePkm);
			num++;
		}
		return battlePlayer;
	}

	/// <summary>
	/// Builds an NPC opponent from the NPC data in the current area and returns null if no NPC has
	/// that key. Award ids and amounts are stored as parallel lists, so index i of both describes
	/// one award.
	/// </summary>
	public static BattlePlayer GenerateNPCPlayer(string key, bool left = false)
	{
		int num = 0;
		NPCCData nPCDataInCurrArea = RoleManager.Instance.GetNPCDataInCurrArea(key);
		if (nPCDataInCurrArea == null)
		{
			Debug.LogError((object)("[Error] 地图上找不到NPC？ key = " + key));
			return null;
		}
		BattlePlayer battlePlayer = new BattlePlayer();
		battlePlayer.icon = "icon_" + nPCDataInCurrArea.type.ToString();
		battlePlayer.playerName = nPCDataInCurrArea.GetNPCName();
		battlePlayer.mode = PlayerMode.NPC;
		battlePlayer.teamLeft = left;
		battlePlayer.npcKey = key;
		battlePlayer.awardIds = new List<int>();
		battlePlayer.awardAmounts = new List<int>();
		num = 0;
		for (int count = nPCDataInCurrArea.awardDatas.Count; num < count; num++)
		{
			battlePlayer.awardIds.Add(nPCDataInCurrArea.awardDatas[num].mID);
			battlePlayer.awardAmounts.Add(nPCDataInCurrArea.awardDatas[num].number);
		}
		List<BattlePkm> list = BattlePkm.GenerateAIPokemons(nPCDataInCurrArea.elvesIDs, left);
		num = 0;
		int count2 = list.Count;
		while (num < count2)
		{
			BattlePkm battlePkm = list[num];
			battlePkm.Init(num);
			battlePlayer.allPkms.Add(battlePkm);
			num++;
		}
		return battlePlayer;
	}

	/// <summary>
	/// Same as the other overload, except that the team comes from PkmBattleID instead of the NPC's
	/// own elvesIDs; awards still come from the NPC data.
	/// </summary>
	public static BattlePlayer GenerateNPCPlayer(string key, List<int> PkmBattleID, bool left = false)
	{
		int num = 0;
		NPCCData nPCDataInCurrArea = RoleManager.Instance.GetNPCDataInCurrArea(key);
		if (nPCDataInCurrArea == null)
		{
			Debug.LogError((object)("[Error] 地图上找不到NPC？ key = " + key));
			return null;
		}
		BattlePlayer battlePlayer = new BattlePlayer();
		battlePlayer.icon = "icon_" + nPCDataInCurrArea.type.ToString();
		battlePlayer.playerName = nPCDataInCurrArea.GetNPCName();
		battlePlayer.mode = PlayerMode.NPC;
		battlePlayer.teamLeft = left;
		battlePlayer.npcKey = key;
		battlePlayer.awardIds = new List<int>();
		battlePlayer.awardAmounts = new List<int>();
		num = 0;
		for (int count = nPCDataInCurrArea.awardDatas.Count; num < count; num++)
		{
			battlePlayer.awardIds.Add(nPCDataInCurrArea.awardDatas[num].mID);
			battlePlayer.awardAmounts.Add(nPCDataInCurrArea.awardDatas[num].number);
		}
		List<BattlePkm> list = BattlePkm.GenerateAIPokemons(PkmBattleID, left);
		num = 0;
		int count2 = list.Count;
		while (num < count2)
		{
			BattlePkm battlePkm = list[num];
			battlePkm.Init(num);
			battlePlayer.allPkms.Add(battlePkm);
			num++;
		}
		return battlePlayer;
	}

	/// <summary>
	/// Like the PkmBattleID overload, but generates the team with GenerateAIPokemons2 and passes
	/// fdataNum through to it.
	/// </summary>
	public static BattlePlayer GenerateNPCPlayer2(string key, List<int> PkmBattleID, int fdataNum, bool left = false)
	{
		int num = 0;
		NPCCData nPCDataInCurrArea = RoleManager.Instance.GetNPCDataInCurrArea(key);
		if (nPCDataInCurrArea == null)
		{
			Debug.LogError((object)("[Error] 地图上找不到NPC？ key = " + key));
			return null;
		}
		BattlePlayer battlePlayer = new BattlePlayer();
		battlePlayer.icon = "icon_" + nPCDataInCurrArea.type.ToString();
		battlePlayer.playerName = nPCDataInCurrArea.GetNPCName();
		battlePlayer.mode = PlayerMode.NPC;
		battlePlayer.teamLeft = left;
		battlePlayer.npcKey = key;
		battlePlayer.awardIds = new List<int>();
		battlePlayer.awardAmounts = new List<int>();
		num = 0;
		for (int count = nPCDataInCurrArea.awardDatas.Count; num < count; num++)
		{
			battlePlayer.awardIds.Add(nPCDataInCurrArea.awardDatas[num].mID);
			battlePlayer.awardAmounts.Add(nPCDataInCurrArea.awardDatas[num].number);
		}
		List<BattlePkm> list = BattlePkm.GenerateAIPokemons2(PkmBattleID, left, fdataNum);
		num = 0;
		int count2 = list.Count;
		while (num < count2)
		{
			BattlePkm battlePkm = list[num];
			battlePkm.Init(num);
			battlePlayer.allPkms.Add(battlePkm);
			num++;
		}
		return battlePlayer;
	}

	/// <summary>
	/// Wild or AI opponent with no NPC data; its icon and name are taken from the first generated
	/// pokemon, so aiIds must yield at least one.
	/// </summary>
	public static BattlePlayer GenerateAIPlayer(List<int> aiIds, bool isRare = false, bool left = false)
	{
		BattlePlayer battlePlayer = new BattlePlayer();
		List<BattlePkm> list = BattlePkm.GenerateAIPokemons(aiIds, left);
		int num = 0;
		int count = list.Count;
		while (num < count)
		{
			BattlePkm battlePkm = list[num];
			// For rare encounters, the immunity state for the current area is applied after Init,
			// so the characteristic is set on an initialised pokemon.
			if (isRare)
			{
				GameAreaType currGameArea = TransferManager.Instance.currGameArea;
				PokemonMgr instance = PokemonMgr.Instance;
				battlePkm.Init(num);
				battlePkm.ImmuneSetCharacteristic(instance.SetImmuneState(currGameArea), false);
			}
			else
			{
				battlePkm.Init(num);
			}
			battlePlayer.allPkms.Add(battlePkm);
			num++;
		}
		battlePlayer.icon = list[0].icon;
		battlePlayer.mode = PlayerMode.AI;
		battlePlayer.teamLeft = left;
		battlePlayer.playerName = list[0].pkmName;
		return battlePlayer;
	}

	/// <summary>
	/// AI opponent whose team is set up through InitCelestialMonster instead of Init; icon and name
	/// again come from the first pokemon.
	/// </summary>
	public static BattlePlayer GenerateCelestialMonsterPlayer(List<int> aiIds, bool left = false)
	{
		BattlePlayer battlePlayer = new BattlePlayer();
		List<BattlePkm> list = BattlePkm.GenerateCelestialMonsterAIPokemons(aiIds, left);
		int num = 0;
		int count = list.Count;
		while (num < count)
		{
			BattlePkm battlePkm = list[num];
			battlePkm.InitCelestialMonster(num);
			battlePlayer.allPkms.Add(battlePkm);
			num++;
		}
		battlePlayer.icon = list[0].icon;
		battlePlayer.mode = PlayerMode.AI;
		battlePlayer.teamLeft = left;
		battlePlayer.playerName = list[0].pkmName;
		return battlePlayer;
	}

	/// <summary>
	/// NPC-style opponent whose team comes from aiIds; unlike GenerateNPCPlayer, the award lists
	/// stay empty even if the NPC data has awards.
	/// </summary>
	public static BattlePlayer GenerateStoryPlayer(string key, List<int> aiIds, bool left = false)
	{
		int num = 0;
		NPCCData nPCDataInCurrArea = RoleManager.Instance.GetNPCDataInCurrArea(key);
		if (nPCDataInCurrArea == null)
		{
			Debug.LogError((object)("[Error] 地图上找不到NPC？ key = " + key));
			return null;
		}
		BattlePlayer battlePlayer = new BattlePlayer();
		List<BattlePkm> list = BattlePkm.GenerateAIPokemons(aiIds, left);
		num = 0;
		int count = list.Count;
		while (num < count)
		{
			BattlePkm battlePkm = list[num];
			battlePkm.Init(num);
			battlePlayer.allPkms.Add(battlePkm);
			num++;
		}
		battlePlayer.icon = "icon_" + nPCDataInCurrArea.type.ToString();
		battlePlayer.mode = PlayerMode.NPC;
		battlePlayer.teamLeft = left;
		battlePlayer.npcKey = key;
		battlePlayer.awardIds = new List<int>();
		battlePlayer.awardAmounts = new List<int>();
		battlePlayer.playerName = nPCDataInCurrArea.GetNPCName();
		return battlePlayer;
	}

	/// <summary>
	/// Adds obj to the reuse pool unless it is already there, so the pool never holds duplicates.
	/// </summary>
	public void PushCachePkm(FightElvesControl obj)
	{
		if (!cachePkms.Contains(obj))
		{
			cachePkms.Add(obj);
		}
	}

	/// <summary>
	/// Takes the oldest pooled object, or null when the pool is empty.
	/// </summary>
	public FightElvesControl PopCachePkm()
	{
		FightElvesControl result = null;
		if (cachePkms.Count > 0)
		{
			result = cachePkms[0];
			cachePkms.RemoveAt(0);
		}
		return result;
	}

	/// <summary>
	/// Drops all callbacks, the forced skill and the actioner, then releases every pokemon before
	/// emptying the team.
	/// </summary>
	public void Release()
	{
		cachePkms.Clear();
		forceSkill = null;
		actioner = null;
		applyActionEnd = null;
		startActionEnd = null;
		forceEnterActionEnd = null;
		int num = 0;
		int count = allPkms.Count;
		BattlePkm battlePkm;
		while (num < count)
		{
			battlePkm = allPkms[num];
			battlePkm.Release();
			num++;
		}
		allPkms.Clear();
	}

	public void SetUpSceneIndex(int sceneIndex)
	{
		this.sceneIndex = sceneIndex;
	}

	private void SetUpPkmSceneIndex()
	{
		int num = 0;
		int count = allPkms.Count;
		while (num < count)
		{
			allPkms[num].SetUpSceneIndex(sceneIndex);
			num++;
		}
	}

	/// <summary>
	/// Stores the id and pushes it to every pokemon, so pokemon added later would not receive it.
	/// </summary>
	public void SetUpPlayerId(int id)
	{
		playerId = id;
		int num = 0;
		int count = allPkms.Count;
		while (num < count)
		{
			allPkms[num].SetUpPlayerId(id);
			num++;
		}
	}

	/// <summary>
	/// Replaces any current forced skill; buffId is remembered so CleanForceSkill can end that buff
	/// on the pokemon at inBagIndex.
	/// </summary>
	public void SetForceSkill(int skillId, int inBagIndex, int lifeTime, int buffId)
	{
		forceSkill = new ForceSkill
		{
			skillId = skillId,
			inBagIndex = inBagIndex,
			lifeTime = lifeTime,
			buffId = buffId
		};
	}

	/// <summary>
	/// Returns -1 when no skill is forced.
	/// </summary>
	public int GetForceSkillBuffId()
	{
		if (forceSkill == null)
		{
			return -1;
		}
		return forceSkill.buffId;
	}

	/// <summary>
	/// Ends the forced buff on the first pokemon whose inBagIndex matches, then clears the forced
	/// skill. Returns true only if a forced skill existed, even when no pokemon matched.
	/// </summary>
	private bool CleanForceSkill()
	{
		if (forceSkill != null)
		{
			int num = 0;
			int count = allPkms.Count;
			BattlePkm battlePkm;
			while (num < count)
			{
				battlePkm = allPkms[num];
				if (battlePkm.inBagIndex == forceSkill.inBagIndex)
				{
					battlePkm.ForceEndBuffs(forceSkill.buffId);
					break;
				}
				num++;
			}
			forceSkill = null;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Connects the panel's buttons to this player's handlers. StartAction may later replace
	/// runawayClick for a team with no PP.
	/// </summary>
	public void SetUpUIBtnsEvent(Panel_Fighting ui)
	{
		ui.skillClick = ClickSkillBtn;
		ui.elvesClick = ClickElvesBtn;
		ui.recoverClick = ClickRecoverBtn;
		ui.catchClick = ClickCatchBtn;
		ui.runawayClick = ClickRunawayBtn;
	}

	/// <summary>
	/// Each click handler sends a Pass instead of its action when the actioner cannot act this
	/// turn.
	/// </summary>
	private void ClickRunawayBtn()
	{
		if (!actioner.actionAble)
		{
			SendPassBattleAction();
		}
		else
		{
			SendAction(new BattleAction
			{
				player = this,
				mainAction = MainAction.Escape
			});
		}
	}

	private void ClickCatchBtn(int itemId)
	{
		if (!actioner.actionAble)
		{
			SendPassBattleAction();
		}
		else
		{
			SendAction(new BattleAction
			{
				player = this,
				mainAction = MainAction.Capture,
				itemId = itemId
			});
		}
	}

	/// <summary>
	/// Returns -1 when the item is refused and a message is logged, so the panel can keep the turn;
	/// returns 0 once an action, including a Pass, is sent. The target is allPkms at
	/// Panel_Fighting.PkmIndex, so that index must be valid for this team.
	/// </summary>
	private int ClickRecoverBtn(int itemId)
	{
		if (!actioner.actionAble)
		{
			SendPassBattleAction();
			return 0;
		}
		// Among AddHpItem items, every item except 3609 is refused on a fainted target, and 3609
		// is refused on a target that is not fainted.
		if (itemId != 3609 && Item.CheckItemType(itemId, ItemMgr.AddHpItem) && allPkms[Panel_Fighting.PkmIndex].deaded)
		{
			BattleMsg.Log(string.Format(Localization.Get("k900088"), allPkms[Panel_Fighting.PkmIndex].pkmName));
			return -1;
		}
		if (itemId == 3609 && Item.CheckItemType(itemId, ItemMgr.AddHpItem) && !allPkms[Panel_Fighting.PkmIndex].deaded)
		{
			BattleMsg.Log(string.Format(Localization.Get("k900089"), allPkms[Panel_Fighting.PkmIndex].pkmName));
			return -1;
		}
		// HP items are also refused at full health; for example, a target at 45 of 45 health gets
		// the refusal message.
		if (Item.CheckItemType(itemId, ItemMgr.AddHpItem) && allPkms[Panel_Fighting.PkmIndex].health == allPkms[Panel_Fighting.PkmIndex].maxHealth)
		{
			BattleMsg.Log(Localization.Get("k5117"));
			return -1;
		}
		if (Item.CheckItemType(itemId, ItemMgr.AddPPItem) && allPkms[Panel_Fighting.PkmIndex].CheckAllPPIsFull())
		{
			BattleMsg.Log(Localization.Get("k5119"));
			return -1;
		}
		// Cure items state which abnormal state they remove: None is refused, All needs any
		// abnormal state on the target, and any other value must equal the target's current state.
		if (Item.CheckItemType(itemId, ItemMgr.removeAbnormalItem))
		{
			AbnormalState tORemove = (MonoSingleton<ItemMgr>.Instance.GetItem(itemId) as RemoveAbnormal).GetTORemove();
			switch (tORemove)
			{
			case AbnormalState.None:
				BattleMsg.Log(string.Format(Localization.Get("k5120") + itemId));
				return -1;
			case AbnormalState.All:
				if (allPkms[Panel_Fighting.PkmIndex].abnormal == AbnormalState.None)
				{
					BattleMsg.Log(string.Format(Localization.Get("k5121")));
					return -1;
				}
				break;
			default:
				if (allPkms[Panel_Fighting.PkmIndex].abnormal != tORemove)
				{
					BattleMsg.Log(string.Format(Localization.Get("k5122")));
					return -1;
				}
				break;
			}
		}
		SendAction(new BattleAction
		{
			player = this,
			mainAction = MainAction.Item,
			itemId = itemId,
			actioner = allPkms[Panel_Fighting.PkmIndex].GetLeftPairTarget()
		});
		return 0;
	}

	/// <summary>
	/// When the actioner cannot act, a left-team pokemon with haxiBOOL set regains actionAble and
	/// the flag is cleared, but this turn still sends a Pass.
	/// </summary>
	private void ClickSkillBtn(int skillId, bool sceneLeft, int sceneIndex)
	{
		if (!actioner.actionAble)
		{
			if (actioner.teamLeft && SkillMissHitDeal.Instance.haxiBOOL)
			{
				actioner.actionAble = true;
				string content = string.Format(Localization.Get("k5066"), actioner.pkmName);
				BattleMsg.Log(true, content);
				SkillMissHitDeal.Instance.haxiBOOL = false;
			}
			SendPassBattleAction();
		}
		else
		{
			// The target is looked up by scene side and index; GenerateSkillAction accepts a null
			// target.
			BattlePkm target;
			BattlePkm.GetPkmInSceneNotDeaded(sceneLeft, sceneIndex, out target);
			SendAction(GenerateSkillAction(target, skillId));
		}
	}

	/// <summary>
	/// During a forced switch the choice goes to the forced-enter callback, ignoring actionAble;
	/// otherwise a switch from the actioner to the chosen pokemon is sent. An unknown inBagIndex
	/// logs a warning and sends a Pass.
	/// </summary>
	private void ClickElvesBtn(int inBagIndex)
	{
		BattlePkm pkmInTeam = BattlePkm.GetPkmInTeam(playerId, teamLeft, inBagIndex);
		if (pkmInTeam != null)
		{
			if (forceSelect)
			{
				ForceEnterActionEnd(GenerateEnterAction(pkmInTeam));
				return;
			}
			if (!actioner.actionAble)
			{
				SendPassBattleAction();
				return;
			}
			SendAction(new BattleAction
			{
				player = this,
				mainAction = MainAction.Switch,
				actioner = actioner.GetLeftPairTarget(),
				target = pkmInTeam.GetLeftPairTarget()
			});
		}
		else
		{
			Debug.LogWarning((object)string.Format("[Error] inBagIndex = {0}", inBagIndex));
			SendAction(GeneratePassAction());
		}
	}

	/// <summary>
	/// True when the team is empty or every pokemon has fainted.
	/// </summary>
	public bool IsLoser()
	{
		List<BattlePkm> owned = GetOwned();
		int num = owned.Count;
		if (num > 0)
		{
			for (int i = 0; i < num; i++)
			{
				if (!owned[i].deaded)
				{
					return false;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Returns a new list, so callers can change it without changing the team.
	/// </summary>
	public List<BattlePkm> GetOwned()
	{
		List<BattlePkm> list = new List<BattlePkm>();
		list.AddRange(allPkms);
		return list;
	}

	/// <summary>
	/// Pokemon out of the bag and not fainted, in team order.
	/// </summary>
	public List<BattlePkm> GetCurrent()
	{
		List<BattlePkm> list = new List<BattlePkm>();
		List<BattlePkm> owned = GetOwned();
		int num = 0;
		int count = owned.Count;
		BattlePkm battlePkm;
		while (num < count)
		{
			battlePkm = owned[num];
			if (!battlePkm.inBag && !battlePkm.deaded)
			{
				list.Add(battlePkm);
			}
			num++;
		}
		return list;
	}

	/// <summary>
	/// Makes the first pokemon that has not fainted the actioner and returns an Enter action for
	/// it. Returns false with ac null when the whole team has fainted.
	/// </summary>
	public bool InitCurrent(out BattleAction ac)
	{
		ac = null;
		actioner = null;
		List<BattlePkm> owned = GetOwned();
		int num = 0;
		int count = owned.Count;
		BattlePkm battlePkm;
		while (num < count)
		{
			battlePkm = owned[num];
			if (!battlePkm.deaded)
			{
				actioner = battlePkm;
				break;
			}
			num++;
		}
		if (actioner == null)
		{
			return false;
		}
		ac = new BattleAction();
		ac.mainAction = MainAction.Enter;
		ac.player = this;
		ac.actioner = actioner.GetLeftPairTarget();
		return true;
	}

	/// <summary>
	/// The actioner may be null here, giving a Pass with no actioner.
	/// </summary>
	private BattleAction GeneratePassAction()
	{
		return new BattleAction
		{
			player = this,
			mainAction = MainAction.Pass,
			actioner = ((actioner == null) ? null : actioner.GetLeftPairTarget())
		};
	}

	private BattleAction GenerateEnterAction(BattlePkm actioner)
	{
		return new BattleAction
		{
			player = this,
			mainAction = MainAction.Enter,
			actioner = actioner.GetLeftPairTarget()
		};
	}

	private BattleAction GenerateSkillAction(BattlePkm target, int skillId)
	{
		return new BattleAction
		{
			player = this,
			mainAction = MainAction.Skill,
			actioner = actioner.GetLeftPairTarget(),
			target = ((target == null) ? null : target.GetLeftPairTarget()),
			skillId = skillId
		};
	}

	/// <summary>
	/// Picks the first current pokemon as actioner; if none is on the field, the old actioner is
	/// kept and false is returned.
	/// </summary>
	public bool ResetActioner()
	{
		List<BattlePkm> current = GetCurrent();
		if (current.Count != 0)
		{
			actioner = current[0];
			return true;
		}
		return false;
	}

	public void StartAction(Action<BattleAction> callback)
	{
		startActionEnd = callback;
		StartAction();
	}

	/// <summary>
	/// Uses the same callback path as StartAction, but passes at once and drops any forced skill.
	/// </summary>
	public void SkipAction(Action<BattleAction> callback)
	{
		startActionEnd = callback;
		SendAction(GeneratePassAction());
		CleanForceSkill();
	}

	private void StartAction()
	{
		// A forced skill belongs to one pokemon, so it is cleared, ending its buff, when a
		// different pokemon acts.
		if (forceSkill != null && forceSkill.inBagIndex != actioner.inBagIndex)
		{
			CleanForceSkill();
		}
		switch (mode)
		{
		case PlayerMode.SELF:
		{
			if (forceSkill != null)
			{
				// Forced skill countdown: with lifeTime 2, this turn sends the skill and leaves 1;
				// the next turn sends it and reaches 0, which clears it. With lifeTime already 0,
				// it is cleared and the player chooses normally.
				if (forceSkill.lifeTime > 0)
				{
					forceSkill.lifeTime--;
					SendAction(GenerateSkillAction(null, forceSkill.skillId));
					if (forceSkill.lifeTime == 0)
					{
						forceSkill = null;
					}
					return;
				}
				forceSkill = null;
			}
			forceSelect = false;
			Panel_Fighting instance = Panel_Fighting.Instance;
			List<ItemData> catchItems;
			List<string> catchInfos;
			Item.GetItemsInBattle(true, out catchItems, out catchInfos);
			instance.UpdateCatchList(catchItems, catchInfos);
			List<ItemData> recoverItems;
			List<string> recoverInfos;
			Item.GetItemsInBattle(false, out recoverItems, out recoverInfos);
			instance.UpdateRecoverList(recoverItems, recoverInfos);
			List<UIPkmInBag> elvesInBag;
			List<string> elvesInfos;
			BattlePkm.GetSelfsUIInBag(out elvesInBag, out elvesInfos);
			instance.UpdateElvesList(elvesInBag, elvesInfos);
			// The panel gets clones of the skills, so changes in the UI do not reach the
			// actioner's own SkillData.
			List<SkillData> list = new List<SkillData>();
			int num = 0;
			int count = actioner.skills.Count;
			while (num < count)
			{
				list.Add(actioner.skills[num].Clone());
				num++;
			}
			List<BattlePkm> allPkms = BattlePkm.GetAllPkms(false);
			// When GetAllPkms(false) returns exactly one pokemon, both of its attributes are also
			// passed to the skill list.
			if (allPkms.Count != 1)
			{
				instance.UpdateSkillList(actioner, list);
			}
			else
			{
				instance.UpdateSkillList(actioner, list, new List<int>
				{
					allPkms[0].attribute,
					allPkms[0].attribute2
				});
			}
			// Catch and runaway are enabled only in FieldMonster battles; canCatchBtn can still
			// enable catch in other modes.
			bool flag = MonoSingleton<BattleMgr>.Instance.mode == BattleMode.FieldMonster;
			bool flag2 = flag;
			if (canCatchBtn)
			{
				instance.SetSelectBtnState(FSelectType.Catch, true, false);
			}
			else
			{
				instance.SetSelectBtnState(FSelectType.Catch, flag2, false);
			}
			instance.SetSelectBtnState(FSelectType.Recover, true, false);
			instance.SetSelectBtnState(FSelectType.Runaway, flag, false);
			instance.SetSelectBtnState(FSelectType.Elves, true, false);
			instance.SetSelectBtnState(FSelectType.Fight, true, true);
			switch (MonoSingleton<BattleMgr>.Instance.mode)
			{
			case BattleMode.Story:
			case BattleMode.NPC:
			case BattleMode.GodMonster:
			case BattleMode.CopyBoss:
				instance.SetSelectBtnState(FSelectType.Runaway, true, true);
				break;
			}
			// Outside FieldMonster battles, the team counts as stuck only when no living pokemon
			// has PP and no PPMedicine with a positive amount is among the recover items.
			if (!flag)
			{
				bool isAllPkmsNoPP = true;
				BattlePkm[] allPkms2 = this.allPkms.ToArray();
				int num2 = 0;
				int num3 = allPkms2.Length;
				while (num2 < num3)
				{
					if (!allPkms2[num2].deaded && allPkms2[num2].HasPP())
					{
						isAllPkmsNoPP = false;
						break;
					}
					num2++;
				}
				if (isAllPkmsNoPP)
				{
					int num4 = 0;
					int count2 = recoverItems.Count;
					while (num4 < count2)
					{
						ItemData itemData = recoverItems[num4];
						if (itemData.amount > 0 && itemData.Get() is PPMedicine)
						{
							isAllPkmsNoPP = false;
							break;
						}
						num4++;
					}
				}
				if (isAllPkmsNoPP)
				{
					// Replaces the runaway handler: each pokemon in allPkms2 loses health equal to
					// its maxHealth, and then a Pass is sent.
					instance.runawayClick = delegate
					{
						int num5 = 0;
						int num6 = allPkms2.Length;
						while (num5 < num6)
						{
							BattlePkm battlePkm = allPkms2[num5];
							battlePkm.ChangeHealth(-(int)battlePkm.maxHealth);
							num5++;
						}
						SendAction(new BattleAction
						{
							player = this,
							mainAction = MainAction.Pass,
							actioner = ((actioner == null) ? null : actioner.GetLeftPairTarget())
						});
					};
					instance.SetSelectBtnState(FSelectType.Runaway, true, false);
				}
			}
			instance.ShowSelectPanel(true);
			break;
		}
		// Non-self players choose at once. flag3 marks the cases where the forced skill is cleared
		// after sending: the actioner cannot act, cannot use skills, or the other side has no
		// pokemon.
		default:
		{
			bool flag3 = false;
			if (!actioner.actionAble || !actioner.skillAble || BattlePkm.GetPkmSize(!teamLeft) == 0)
			{
				flag3 = true;
			}
			if (forceSkill != null)
			{
				if (forceSkill.lifeTime > 0)
				{
					forceSkill.lifeTime--;
					SendAction(GenerateSkillAction(null, forceSkill.skillId));
					if (forceSkill.lifeTime == 0)
					{
						forceSkill = null;
					}
				}
				else
				{
					// An expired forced skill is dropped and the AI falls back to its next chosen
					// skill this same turn.
					forceSkill = null;
					SendAction(GenerateSkillAction(null, actioner.SelectNextSkill().hashId));
				}
			}
			else
			{
				bool flag4 = true;
				// Special moves replace the normal skill: skill 1160 in GodMonster battles when
				// the actioner asks for it, an escape roll for rare field encounters, and
				// otherwise item 3008 when the actioner needs HP.
				switch (MonoSingleton<BattleMgr>.Instance.mode)
				{
				case BattleMode.GodMonster:
					if (actioner.needUseSkill_1160)
					{
						ApplySkill_1160();
						flag4 = false;
					}
					break;
				case BattleMode.FieldMonster:
					if (MapManager.Instance.rare && RareElvesRunAway())
					{
						flag4 = false;
					}
					break;
				default:
					if (actioner.needUseHpItem)
					{
						ApplyUseItem_3008();
						flag4 = false;
					}
					break;
				}
				if (flag4)
				{
					SendAction(GenerateSkillAction(null, actioner.SelectNextSkill().hashId));
				}
				// No forced skill exists on this path, so CleanForceSkill below does nothing and
				// returns false.
				flag3 = true;
			}
			if (flag3)
			{
				CleanForceSkill();
			}
			break;
		}
		}
	}

	/// <summary>
	/// The escape chance is the area and turn rate plus BattleDataMgr.runAWayNum. For example, 0.3
	/// + 0.1 gives 0.4, so the pokemon escapes when Random.value is at most 0.4. A successful
	/// escape also clears MapManager.Instance.rare.
	/// </summary>
	private bool RareElvesRunAway()
	{
		bool result = false;
		GameAreaType currGameArea = TransferManager.Instance.currGameArea;
		PokemonMgr instance = PokemonMgr.Instance;
		float num = instance.ElvesRunWayRate(currGameArea, MonoSingleton<BattleMgr>.Instance.turns) + BattleDataMgr.runAWayNum;
		float value = UnityEngine.Random.value;
		if (num >= value)
		{
			SendAction(new BattleAction
			{
				player = this,
				mainAction = MainAction.Escape,
				actioner = actioner.GetLeftPairTarget()
			});
			MapManager.Instance.rare = false;
			result = true;
		}
		else
		{
			result = false;
		}
		return result;
	}

	private void ApplySkill_1160()
	{
		SendAction(GenerateSkillAction(null, 1160));
		Panel_Fighting.Instance.ShowDieingMessage();
	}

	/// <summary>
	/// Increments the actioner's HP item use counter before sending item 3008 with the actioner
	/// itself as the target.
	/// </summary>
	private void ApplyUseItem_3008()
	{
		actioner.AddUsedHpItemTimes();
		SendAction(new BattleAction
		{
			player = this,
			mainAction = MainAction.Item,
			itemId = 3008,
			actioner = actioner.GetLeftPairTarget()
		});
	}

	private void SendPassBattleAction()
	{
		SendAction(GeneratePassAction());
	}

	/// <summary>
	/// Every turn action goes through here; nothing happens until StartAction or SkipAction has
	/// stored a callback.
	/// </summary>
	private void SendAction(BattleAction ba)
	{
		if (startActionEnd != null)
		{
			startActionEnd(ba);
		}
	}

	/// <summary>
	/// Asks for a replacement pokemon. The self player gets the panel with only the elves button
	/// enabled, and ClickElvesBtn answers. Other modes send the first pokemon that is in the bag
	/// and not fainted, or a Pass after a warning when none exists.
	/// </summary>
	public void ForceEnterAction(Action<BattleAction> callback)
	{
		forceEnterActionEnd = callback;
		switch (mode)
		{
		case PlayerMode.SELF:
		{
			forceSelect = true;
			Panel_Fighting instance = Panel_Fighting.Instance;
			BattleMsg.Log(true, Localization.Get("k5123"));
			List<UIPkmInBag> elvesInBag;
			List<string> elvesInfos;
			BattlePkm.GetSelfsUIInBag(out elvesInBag, out elvesInfos);
			instance.UpdateElvesList(elvesInBag, elvesInfos);
			instance.SetSelectBtnState(FSelectType.Catch, false, false);
			instance.SetSelectBtnState(FSelectType.Fight, false, false);
			instance.SetSelectBtnState(FSelectType.Recover, false, false);
			instance.SetSelectBtnState(FSelectType.Runaway, false, false);
			instance.SetSelectBtnState(FSelectType.Elves, true, true);
			instance.ShowSelectPanel(true);
			break;
		}
		default:
		{
			bool flag = false;
			List<BattlePkm> owned = GetOwned();
			int num = 0;
			int count = owned.Count;
			while (num < count)
			{
				BattlePkm battlePkm = owned[num];
				if (battlePkm.inBag && !battlePkm.deaded)
				{
					ForceEnterActionEnd(GenerateEnterAction(battlePkm));
					flag = true;
					break;
				}
				num++;
			}
			if (!flag)
			{
				Debug.LogWarning((object)"[Error] 全部精灵阵亡？");
				ForceEnterActionEnd(GeneratePassAction());
			}
			break;
		}
		}
	}

	private void ForceEnterActionEnd(BattleAction ba)
	{
		if (forceEnterActionEnd != null)
		{
			forceEnterActionEnd(ba);
		}
	}

	private void ApplyActionEnd()
	{
		if (applyActionEnd != null)
		{
			applyActionEnd();
		}
	}

	/// <summary>
	/// True only when no pokemon is on the field and at least one pokemon in the bag has not
	/// fainted.
	/// </summary>
	public bool NeedEnterAction()
	{
		List<BattlePkm> current = GetCurrent();
		int num = current.Count;
		if (num == 0)
		{
			List<BattlePkm> owned = GetOwned();
			num = owned.Count;
			for (int i = 0; i < num; i++)
			{
				BattlePkm battlePkm = owned[i];
				if (battlePkm.inBag && !battlePkm.deaded)
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Six slots in team order: 1 for a living pokemon, 2 for a fainted one, 3 for an empty slot.
	/// With four pokemon where the second has fainted, the result is [1,2,1,1,3,3]; pokemon beyond
	/// the sixth are left out.
	/// </summary>
	public int[] GetPokemonBallStates()
	{
		int[] array = new int[6];
		List<BattlePkm> owned = GetOwned();
		int num = 0;
		int num2 = owned.Count;
		while (num < 6)
		{
			array[num] = ((num < num2) ? (owned[num].deaded ? 2 : 1) : 3);
			num++;
		}
		return array;
	}
}
