/*
 * Runs a networked turn-based battle from the server and keeps every peer's LBattleMgr in step
 * through Unity's legacy NetworkView RPCs. Each stage is a barrier: the server arms
 * SetSyncCallback with the next step, runs the stage locally and broadcasts it, and each peer
 * reports back through SyncCallbackInServer until playerSize reports arrive. The chain runs
 * through the team exchange, the start animations and action collection. Actions are then applied
 * one by one in sorted order, each followed by buff, death, buff-attach and abnormal-state steps,
 * and the turn closes with burn, poison and forced-entry checks. Player ids travel as separate RPC
 * arguments and are reattached by position after each JSON payload is deserialized. Result
 * calculation, ordering and winner checks run on the server, while clients replay what they
 * receive.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using Newtonsoft.Json;

/// <summary>
/// Every RPC here is sent through the NetworkView component on the same GameObject.
/// </summary>
public class RPCInBattle : MonoSingleton<RPCInBattle> {
	/// <summary>
	/// Step run on the server once _syncCounter reaches zero; each SetSyncCallback call replaces
	/// it.
	/// </summary>
	private Action _syncCallback;
	/// <summary>
	/// Number of peer reports still missing for the current barrier; starts at playerSize.
	/// </summary>
	private int _syncCounter;
	/// <summary>
	/// On the server this holds every player's pokemon in arrival order; on clients it holds the
	/// copies the server sent back with sceneIndex filled in.
	/// </summary>
	private List<LPkmData> pkms = new List<LPkmData>();
	/// <summary>
	/// Queue of actions for the current step, consumed from the front by DequeueAction.
	/// </summary>
	private List<LBattleAction> acList = new List<LBattleAction>();
	/// <summary>
	/// Skills a player's active pokemon must repeat, consumed turn by turn in PlayTurnCounterAnim.
	/// </summary>
	private List<LForceSkill> forceSkills = new List<LForceSkill>();

	/// <summary>
	/// Reset to None by ProccessNextAction for each skill action and read by ApplyActionEnd to
	/// choose the follow-up steps.
	/// </summary>
	public SkillActionEndType skAcEndType { get; set; }

	/// <summary>
	/// Decides what ProccessNextAction does once the queue runs out: start a new turn, end the
	/// turn, or go to NextTurn.
	/// </summary>
	WhenAcListEmpty whenAcListEmpty;
	/// <summary>
	/// Action currently being applied; every follow-up step after ApplyAction reads it.
	/// </summary>
	LBattleAction lastAc;
	BattlePhase battlePhase;

	/// <summary>
	/// Peer count taken from RPCInRoom at battle start; each barrier waits for this many reports.
	/// </summary>
	int playerSize;

	/// <summary>
	/// Continuation stored by SetBattlePhase and run by SetBattlePhaseEnd when the phase's waits
	/// finish.
	/// </summary>
	Action setPhaseEnd;

	/// <summary>
	/// Written by HasWinnerOrLoser; true unless the left side has lost.
	/// </summary>
	bool leftWinner;

	/// <summary>
	/// Turn number shown in the turn log, raised in PlayTurnCounterAnim.
	/// </summary>
	int turns;

	#region RPC_CleanActionTempPlayers
	/// <summary>
	/// Player ids for the burn or poison effect lists, filled by SyncBOPTempInfo and matched by
	/// index in PlayBurnAnims and PlayPoisoningAnims.
	/// </summary>
	List<NetworkPlayer> tmpPlayers3 = new List<NetworkPlayer>();
	/// <summary>
	/// These three lists hold player ids for lastAc's damage, buff and abnormal-state targets, in
	/// the same order as the action's target lists.
	/// </summary>
	List<NetworkPlayer> tmpPlayers0 = new List<NetworkPlayer>();
	List<NetworkPlayer> tmpPlayers1 = new List<NetworkPlayer>();
	List<NetworkPlayer> tmpPlayers2 = new List<NetworkPlayer>();

	[RPC]
	void CleanActionTempPlayers(){
		// Resets the actioner and target ids and the three target lists before SyncLastAcTempInfo
		// refills them; tmpPlayers3 has its own reset.
		tmpPlayer0 = new NetworkPlayer();
		tmpPlayer1 = new NetworkPlayer();
		tmpPlayers0.Clear();
		tmpPlayers1.Clear();
		tmpPlayers2.Clear();
	}

	/// <summary>
	/// Player ids of lastAc's actioner and target, applied by ApplyAction.
	/// </summary>
	NetworkPlayer tmpPlayer0;
	NetworkPlayer tmpPlayer1;

	[RPC]
	void SetTempActionerPlayer(NetworkPlayer p){
		tmpPlayer0 = p;
	}

	[RPC]
	void SetTempTargetPlayer(NetworkPlayer p){
		tmpPlayer1 = p;
	}

	[RPC]
	void AddTempDmgTargetPlayer(NetworkPlayer p){
		tmpPlayers0.Add(p);
	}

	[RPC]
	void AddTempBufTargetPlayer(NetworkPlayer p){
		tmpPlayers1.Add(p);
	}

	[RPC]
	void AddTempAbnTargetPlayer(NetworkPlayer p){
		tmpPlayers2.Add(p);
	}
	#endregion

	#region Basic
	/// <summary>
	/// Drops the delegates, lists and last action, and clears the static _instance field.
	/// </summary>
	void OnDestroy() {
		this.setPhaseEnd = null;
		this._syncCallback = null;
		this.pkms.Clear();
		this.pkms = null;
		this.acList.Clear();
		this.acList = null;
		this.forceSkills.Clear();
		this.forceSkills = null;
		this.lastAc = null;
		RPCInBattle._instance = null;
	}
	#endregion

	#region Sync
	/// <summary>
	/// Arms a barrier whose callback fires after playerSize reports. It is always armed before the
	/// stage starts locally, so the server's own report counts against the new barrier.
	/// </summary>
	void SetSyncCallback(Action callback) {
		this._syncCounter = this.playerSize;
		this._syncCallback = callback;
	}

	[RPC]
	void SyncCallback() {
		// Example: with 2 players the counter goes 2, 1, 0 and the callback runs on the second
		// report; any further report pushes it below zero and does not run it again.
		this._syncCounter--;
		if (this._syncCounter == 0 && this._syncCallback != null) {
			this._syncCallback();
		}
	}

	void SyncCallbackInServer() {
		// The server counts its own report directly, and a client sends its report to the server,
		// so only the server's counter drives the chain.
		if (Network.isServer) {
			this.SyncCallback();
		}
		else {
			this.GetComponent<NetworkView>().RPC("SyncCallback", RPCMode.Server, new object[]{ });
		}
	}
	#endregion

	#region Basic Start
	public void CleanLists(){
		this.pkms.Clear();
		this.acList.Clear();
		this.forceSkills.Clear();
	}

	Dictionary<NetworkPlayer,LBattleActionTemp> tmpDic = new Dictionary<NetworkPlayer,LBattleActionTemp> ();

	/// <summary>
	/// Server-only entry point: it resets the battle state, then starts the first barrier by asking
	/// every peer, itself included, to upload its team.
	/// </summary>
	public void StartBattle() {
		if (Network.isServer) {
			this.tmpDic.Clear();
			DmgScale.Reset();
			this.CleanLists();
			this.turns = 0;
			this.skAcEndType = SkillActionEndType.None;
			this.leftWinner = false;
			this.battlePhase = BattlePhase.None;
			this.playerSize = RPCInRoom.Instance.GetPlayerNodeSize();
			//此时需要发包 保证内容传过来是正确的
			this.SetSyncCallback(this.ReceivePkmsOnServerEnd);
			this.SendPkmsToServer();
			this.GetComponent<NetworkView>().RPC("SendPkmsToServer", RPCMode.Others);
		}
	}

	[RPC]
	void SendPkmsToServer() {
		UISingleton<UILanSystem>.Instance.CleanAndHide();
		// Each peer converts its own current team, and the list position becomes the index passed
		// to LPkmData.Init.
		List<PokemonData> list = DataManager.I.currData.GetPokemons();
		for (int i = 0, imax = list.Count; i < imax; i++) {
			LPkmData lPkm = new LPkmData();
			lPkm.Init(list[i], i);
			if (Network.isServer) {
				this.AddPkmOnServer(Network.player, lPkm);
			}
			else {
				// The sender's id travels as its own argument; AddPkmOnServer sets it on the data
				// after deserialization.
				this.GetComponent<NetworkView>().RPC("ReceivePkmOnServer", RPCMode.Server, new object[]{ Network.player, JsonConvert.SerializeObject(lPkm) });
			}
		}
		// Reports completion one frame later, after all the per-pokemon RPCs above have been
		// issued.
		LogicHelper.WaitOneFrame(this.SyncCallbackInServer);
	}

	[RPC]
	void ReceivePkmOnServer(NetworkPlayer id, string str) {
		this.AddPkmOnServer(id, JsonConvert.DeserializeObject<LPkmData>(str));
	}

	void AddPkmOnServer(NetworkPlayer id, LPkmData data) {
		data.SetPlayerId(id);
		this.pkms.Add(data);
	}

	void ReceivePkmsOnServerEnd() {
		// Clients count pkmTotalSize down as copies arrive, so the total is sent ahead of the
		// pokemon RPCs on the same NetworkView.
		this.pkmTotalSize = this.pkms.Count;
		this.GetComponent<NetworkView>().RPC("SetPkmTotalSize", RPCMode.Others, pkmTotalSize);


		this.SetSyncCallback(this.RecevivePkmFromServerEnd);
		
		Dictionary<NetworkPlayer, int> leftDic = new Dictionary<NetworkPlayer, int>();
		int leftPkmIndex = 0;
		Dictionary<NetworkPlayer, int> rightDic = new Dictionary<NetworkPlayer, int>();
		int rightPkmIndex = 0;
		// Gives all pokemon of one player the same sceneIndex, numbered per side by first
		// appearance. Example: left players A then B and right player C give A's pokemon 0, B's
		// pokemon 1 and C's pokemon 0.
		for (int i = 0; i < this.pkmTotalSize; i++) {
			LPkmData data = this.pkms[i];
			NetworkPlayer id = data.GetPlayerId();

			// Creates the per-player buffer that ReceiveAction uses for client-submitted target
			// ids; a player without pokemon gets none.
			if(!tmpDic.ContainsKey(id))
				tmpDic.Add(id, new LBattleActionTemp());
				
			if (RPCInRoom.Instance.GetPlayerNode(id).left) {
				if (!leftDic.ContainsKey(id)) {
					leftDic.Add(id, leftPkmIndex);
					data.sceneIndex = leftPkmIndex;
					leftPkmIndex++;
				}
				else {
					data.sceneIndex = leftDic[id];
				}
			}
			else {
				if (!rightDic.ContainsKey(id)) {
					rightDic.Add(id, rightPkmIndex);
					data.sceneIndex = rightPkmIndex;
					rightPkmIndex++;
				}
				else {
					data.sceneIndex = rightDic[id];
				}
			}
			this.GetComponent<NetworkView>().RPC("RecevivePkmFromServer", RPCMode.Others,
                id, JsonConvert.SerializeObject(data));
		}

		// The server receives none of the Others RPCs above, so it reports for itself here;
		// clients report from AddPkmFromServer.
		this.SyncCallback();
	}

	int pkmTotalSize;

	[RPC]
	void SetPkmTotalSize(int size){
		this.pkmTotalSize = size;
	}

	[RPC]
	void RecevivePkmFromServer(NetworkPlayer id, string str) {
		AddPkmFromServer(id, JsonConvert.DeserializeObject<LPkmData>(str));
	}

	void AddPkmFromServer(NetworkPlayer id, LPkmData data) {
		data.SetPlayerId(id);
		this.pkms.Add(data);
		// Reports once the last of the announced pokemon has arrived.
		this.pkmTotalSize--;
		if(this.pkmTotalSize == 0){
			this.SyncCallbackInServer();
		}
	}

	void RecevivePkmFromServerEnd() {
		this.SetSyncCallback(this.PlayBattleStartAnimsEnd);
		this.PlayBattleStartAnims();
		this.GetComponent<NetworkView>().RPC("PlayBattleStartAnims", RPCMode.Others);
	}
	#endregion

	#region PlayBattleStartAnims
	[RPC]
	void PlayBattleStartAnims() {
		// Wraps each received pokemon in an LBattlePkm, in the order the server sent them.
		List<LBattlePkm> list = new List<LBattlePkm>();
		for(int i = 0, imax = this.pkms.Count; i < imax; i++){
			list.Add(new LBattlePkm(this.pkms[i]));
		}
		LBattleMgr.Instance.PlayBattleStartAnims(list, this.SyncCallbackInServer);
	}

	void PlayBattleStartAnimsEnd() {
		// In the first round, actions are requested directly, without the TurnBegin phase or turn
		// log that PlayTurnCounterAnim adds later.
		this.SetSyncCallback(this.ReceiveActionEnd);
		this.StartAction();
		this.GetComponent<NetworkView>().RPC("StartAction", RPCMode.Others);
	}

	[RPC]
	void StartAction() {
		// LBattleMgr calls StartActionEnd with the action the local player chooses.
		LBattleMgr.Instance.StartAction(this.StartActionEnd);
	}

	void StartActionEnd(LBattleAction ac) {
		// The server queues its own choice directly. A client sends CleanTmps first, then its
		// target ids in list order, then the action, and ReceiveAction reads the refilled buffer
		// by index.
		if (Network.isServer) {
			this.ReceiveAction(Network.player, ac);
		}
		else {
			this.GetComponent<NetworkView>().RPC("CleanTmps", RPCMode.Server, Network.player);
			if (ac.actioner != null)
				this.GetComponent<NetworkView>().RPC("SetTmp0", RPCMode.Server, Network.player, ac.actioner.LGetPlayerId());
			if (ac.target != null)
				this.GetComponent<NetworkView>().RPC("SetTmp1", RPCMode.Server, Network.player, ac.target.LGetPlayerId());

			for (int i = 0, imax = ac.dmgTargets.Count; i < imax; i++)
				this.GetComponent<NetworkView>().RPC("AddTmps0", RPCMode.Server, Network.player, ac.dmgTargets[i].LGetPlayerId());
			for (int i = 0, imax = ac.bufTargets.Count; i < imax; i++)
				this.GetComponent<NetworkView>().RPC("AddTmps1", RPCMode.Server, Network.player, ac.bufTargets[i].LGetPlayerId());
			for (int i = 0, imax = ac.abnTargets.Count; i < imax; i++)
				this.GetComponent<NetworkView>().RPC("AddTmps2", RPCMode.Server, Network.player, ac.abnTargets[i].LGetPlayerId());
			
			//主要是lBattlePkm  转放 在actioner target targets中
			this.GetComponent<NetworkView>().RPC("ReceiveActionOnServer", RPCMode.Server,
				Network.player, JsonConvert.SerializeObject(ac));
		}
	}
	#endregion

	#region CleanTmps

	[RPC]
	void CleanTmps(NetworkPlayer id){
		// Ignored for senders that have no buffer from ReceivePkmsOnServerEnd.
		if(this.tmpDic.ContainsKey(id))
			this.tmpDic[id].Clean();
	}

	[RPC]
	void SetTmp0(NetworkPlayer id, NetworkPlayer id2){
		if(this.tmpDic.ContainsKey(id))
			this.tmpDic[id].tmp0 = id2;
	}

	[RPC]
	void SetTmp1(NetworkPlayer id, NetworkPlayer id2){
		if(this.tmpDic.ContainsKey(id))
			this.tmpDic[id].tmp1 = id2;
	}

	[RPC]
	void AddTmps0(NetworkPlayer id, NetworkPlayer id2){
		if(this.tmpDic.ContainsKey(id))
			this.tmpDic[id].tmps0.Add(id2);
	}

	[RPC]
	void AddTmps1(NetworkPlayer id, NetworkPlayer id2){
		if(this.tmpDic.ContainsKey(id))
			this.tmpDic[id].tmps1.Add(id2);
	}

	[RPC]
	void AddTmps2(NetworkPlayer id, NetworkPlayer id2){
		if(this.tmpDic.ContainsKey(id))
			this.tmpDic[id].tmps2.Add(id2);
	}

	[RPC]
	void ReceiveActionOnServer(NetworkPlayer id, string baStr) {
		ReceiveAction(id, JsonConvert.DeserializeObject<LBattleAction>(baStr));
	}
	#endregion

	#region Proccess Action
	/// <summary>
	/// Attaches the sender, restores target ids for actions from other peers, queues the action and
	/// counts one report.
	/// </summary>
	void ReceiveAction(NetworkPlayer id, LBattleAction ba) {
		ba.SetPlayer(id);

		// Only remote actions need their ids restored. Example: an action with two damage targets
		// takes bat.tmps0[0] and bat.tmps0[1].
		if(id != Network.player && this.tmpDic.ContainsKey(id)){
			LBattleActionTemp bat = this.tmpDic[id];

			if (ba.actioner != null){
				ba.actioner.LSetPlayerId(bat.tmp0);
			}

			if (ba.target != null){
				ba.target.LSetPlayerId(bat.tmp1);
			}

			for (int i = 0, imax = ba.dmgTargets.Count; i < imax; i++)
				ba.dmgTargets[i].LSetPlayerId(bat.tmps0[i]);
			for (int i = 0, imax = ba.bufTargets.Count; i < imax; i++)
				ba.bufTargets[i].LSetPlayerId(bat.tmps1[i]);
			for (int i = 0, imax = ba.abnTargets.Count; i < imax; i++)
				ba.abnTargets[i].LSetPlayerId(bat.tmps2[i]);
		}

		this.acList.Add(ba);
		this.SyncCallback();
	}

	void ReceiveActionEnd() {
		// All players' actions are ordered by Comparisons.SortLBattleAction before any is applied.
		this.acList.Sort(Comparisons.SortLBattleAction);
		// Once this round's actions are done, the empty queue leads to the turn-end steps.
		this.whenAcListEmpty = WhenAcListEmpty.ToTurnEnd;
		this.ProccessNextAction();
	}

	/// <summary>
	/// Broadcasts lastAc's player ids into the temp fields on every peer, the server included, so
	/// that ApplyAction can restore them. It runs before ReceiveApplyAction is sent.
	/// </summary>
	void SyncLastAcTempInfo() {
		this.CleanActionTempPlayers();
		this.GetComponent<NetworkView>().RPC("CleanActionTempPlayers", RPCMode.Others);

		if (this.lastAc.actioner != null){
			this.SetTempActionerPlayer(this.lastAc.actioner.LGetPlayerId());
			this.GetComponent<NetworkView>().RPC("SetTempActionerPlayer", RPCMode.Others, 
                lastAc.actioner.LGetPlayerId());
		}

		if (this.lastAc.target != null){
			this.SetTempTargetPlayer(this.lastAc.target.LGetPlayerId());
			this.GetComponent<NetworkView>().RPC("SetTempTargetPlayer", RPCMode.Others, lastAc.target.LGetPlayerId());
		}

		for (int i = 0, imax = lastAc.dmgTargets.Count; i < imax; i++) {
			LeftPairTarget lpt = lastAc.dmgTargets[i];
			this.AddTempDmgTargetPlayer(lpt.LGetPlayerId());
			this.GetComponent<NetworkView>().RPC("AddTempDmgTargetPlayer", RPCMode.Others, lpt.LGetPlayerId());
		}
		for (int i = 0, imax = lastAc.bufTargets.Count; i < imax; i++) {
			LeftPairTarget lpt = lastAc.bufTargets[i];
			this.AddTempBufTargetPlayer(lpt.LGetPlayerId());
			this.GetComponent<NetworkView>().RPC("AddTempBufTargetPlayer", RPCMode.Others, lpt.LGetPlayerId());
		}
		for (int i = 0, imax = lastAc.abnTargets.Count; i < imax; i++) {
			LeftPairTarget lpt = lastAc.abnTargets[i];
			this.AddTempAbnTargetPlayer(lpt.LGetPlayerId());
			this.GetComponent<NetworkView>().RPC("AddTempAbnTargetPlayer", RPCMode.Others, lpt.LGetPlayerId());
		}
	}

	/// <summary>
	/// Takes the next queued action into lastAc and runs it after the BeforeAction phase; when the
	/// queue is empty, whenAcListEmpty picks the next stage.
	/// </summary>
	void ProccessNextAction() {
		if (this.DequeueAction(out this.lastAc)) {
			Action beginCallback = delegate {
				// The result is calculated here on the server, and clients receive the action as
				// JSON instead of calculating it.
				this.lastAc.CaculateResult();
                //缓存第一步的skAc的结果
				if (this.lastAc.mainAction == MainAction.Skill) {
					// Clears any earlier skill's outcome so ApplyActionEnd sees only this action's
					// result.
					this.skAcEndType = SkillActionEndType.None;
				}
				switch (this.lastAc.mainAction) {
					case MainAction.Pass:
						// A pass has nothing to show, so the follow-up starts without a barrier.
						this.ApplyActionEnd();
						break;
					case MainAction.Item:
					// The item effect is applied only to the server's pokemon, before the action
					// is broadcast like a skill.
					if(this.lastAc.iteResult){
						Item item = ItemMgr.Instance.GetItem(this.lastAc.itemId);
						if(item != null){
							LBattlePkm p = this.lastAc.actioner.LGetBattlePkm();
							if(p != null)
							 item.ApplyUsingInBattle(p);
						}
					}

						// This barrier waits for every peer's LBattleMgr.ApplyAction to finish.
						this.SetSyncCallback(this.ApplyActionEnd);
						this.SyncLastAcTempInfo();
						this.ApplyAction(this.lastAc);
						this.GetComponent<NetworkView>().RPC("ReceiveApplyAction", RPCMode.Others,
							this.lastAc.GetPlayer(), JsonConvert.SerializeObject(this.lastAc));
						break;
					case MainAction.Skill:
					case MainAction.Switch:
					case MainAction.Enter:
						this.SetSyncCallback(this.ApplyActionEnd);
						this.SyncLastAcTempInfo();
						this.ApplyAction(this.lastAc);
						this.GetComponent<NetworkView>().RPC("ReceiveApplyAction", RPCMode.Others,
							this.lastAc.GetPlayer(), JsonConvert.SerializeObject(this.lastAc));
						break;
					default:
						Debug.LogWarning("[Error] error ac, lastAc.mainAction = " + this.lastAc.mainAction);
						break;
				}
			};
			this.SetBattlePhase(BattlePhase.BeforeAction, beginCallback);
		}
		else {
			// Turn cycle: collected actions end in ToTurnEnd and forced entries end in ToNextTurn.
			// NextTurn then sets ToPlayTurnCounterAnim, so the next empty queue starts a new turn.
			switch (this.whenAcListEmpty) {
				case WhenAcListEmpty.ToPlayTurnCounterAnim:
					this.PlayTurnCounterAnim();
					break;
				case WhenAcListEmpty.ToTurnEnd:
				
					//每回合结束 清除受伤数据
					GetHurtValue(LBattleMgr.Instance.leftPairTargetList);
				// Battle-ground buffs get their round-end update before the TurnEnd phase.
				Buff_BattleGroundMgr.Instance.RoundEnd();
					this.SetBattlePhase(BattlePhase.TurnEnd, this.TurnEnd);
					break;
				case WhenAcListEmpty.ToNextTurn:
					this.NextTurn();
					break;
			}
		}
	}
	/// <summary>
	/// 去减伤buff
	/// </summary>
	void GetHurtValue(List<LBattlePkm> target)
	{
		for (int i = 0; i < target.Count; i++)
		{
			target[i].lskillthurt = target[i].lskillthurt;	
		}
		// Empties the given list and LBattleMgr's leftPairTargetList; the caller passes that same
		// list.
		target.Clear();
		LBattleMgr.Instance.leftPairTargetList.Clear();
	}

	//逃跑以及其他改变收击者指向的情况
	public void LChangeLastAction(MainAction mainAction, LBattlePkm actioner, LBattlePkm target) {
		// Rewrites the next queued action, not lastAc, which has already been dequeued; an empty
		// queue is left alone.
		if (this.acList.Count > 0) {
			this.acList[0].mainAction = mainAction;
			this.acList[0].actioner = actioner.GetLeftPairTarget();
			this.acList[0].target = target.GetLeftPairTarget();
		}
	}

	bool DequeueAction(out LBattleAction ba) {
		ba = null;
		// The front item is removed, so acList keeps its sorted order.
		if (this.acList.Count > 0) {
			ba = this.acList[0];
			this.acList.RemoveAt(0);
			return true;
		}
		return false;
	}

	void SetBattlePhaseEnd() {
		// Runs whichever continuation SetBattlePhase stored last.
		if (this.setPhaseEnd != null) {
			this.setPhaseEnd();
		}
	}

	void SetBattlePhase(BattlePhase newPhase, Action callback) {
		this.battlePhase = newPhase;
		// A decided battle ends here, and the callback is never stored or run.
		if (this.HasWinnerOrLoser()) {
			this.HandleWhinnerOrLoser();
			return;
		}
		this.setPhaseEnd = callback;
		switch (this.battlePhase) {
			case BattlePhase.AfterAction:
			case BattlePhase.BeforeAction:
				// Around an action, only a skill user with a live LBattlePkm updates its buffs;
				// every other case continues at once.
				if (lastAc != null && lastAc.mainAction == MainAction.Skill && this.lastAc.actioner != null) {
					LBattlePkm p = lastAc.actioner.LGetBattlePkm();
					if (p != null) {
						p.UpdateBuffs(battlePhase);
						// Wait chain: WaitForAllPkmAnims, then UpdateAllPkmIconsUnderHPBar, then
						// SyncWaitForAllPkmDead, each behind a barrier, and finally
						// SetBattlePhaseEnd.
						this.SetSyncCallback(this.WaitForAllPkmAnimsEnd);
						this.WaitForAllPkmAnims();
						this.GetComponent<NetworkView>().RPC("WaitForAllPkmAnims", RPCMode.Others);
					}
					else {
						this.SetBattlePhaseEnd();
					}
				}
				else {
					this.SetBattlePhaseEnd();
				}
				break;
			case BattlePhase.TurnBegin:
			case BattlePhase.TurnEnd:
				// At turn start and turn end, every pokemon in the scene updates its buffs, then
				// the same wait chain runs.
				List<LBattlePkm> list = LBattleMgr.Instance.GetPkmsInScene();
				for (int i = 0, imax = list.Count; i < imax; i++) {
					LBattlePkm p = list[i];
					if (p != null) {
						p.UpdateBuffs(battlePhase);
					}
				}
				this.SetSyncCallback(this.WaitForAllPkmAnimsEnd);
				this.WaitForAllPkmAnims();
				this.GetComponent<NetworkView>().RPC("WaitForAllPkmAnims", RPCMode.Others);
				break;
			default:
				SetBattlePhaseEnd();
				break;
		}
	}

	[RPC]
	void WaitForAllPkmAnims() {
		LBattleMgr.Instance.WaitForAllPkmAnims(this.SyncCallbackInServer);
	}

	[RPC]
	void UpdateAllPkmIconsUnderHPBar() {
		LBattleMgr.Instance.UpdateAllPkmIconsUnderHPBar(this.SyncCallbackInServer);
	}

	void WaitForAllPkmAnimsEnd() {
		this.SetSyncCallback(this.UpdateAllPkmIconsUnderHPBarEnd);
		this.UpdateAllPkmIconsUnderHPBar();
		this.GetComponent<NetworkView>().RPC("UpdateAllPkmIconsUnderHPBar", RPCMode.Others);
	}

	void UpdateAllPkmIconsUnderHPBarEnd() {
		// Last barrier of the phase chain; its callback runs the continuation stored by
		// SetBattlePhase.
		this.SetSyncCallback(this.SetBattlePhaseEnd);
		this.SyncWaitForAllPkmDead();
		this.GetComponent<NetworkView>().RPC("SyncWaitForAllPkmDead", RPCMode.Others);
	}

	[RPC]
	void SyncWaitForAllPkmDead() {
		LBattleMgr.Instance.WaitForAllPkmDead(this.SyncCallbackInServer);
	}

	void ApplyAction(LBattleAction ba) {
        if (ba.actioner != null){
			// Restores ids from the temp fields set by SyncLastAcTempInfo, matching target lists
			// by position. On the server these fields hold the same ids the action already had.
			ba.actioner.LSetPlayerId(tmpPlayer0);
		}

		if (ba.target != null){
			ba.target.LSetPlayerId(tmpPlayer1);
		}

		for (int i = 0, imax = ba.dmgTargets.Count; i < imax; i++) {
			LeftPairTarget lpt = ba.dmgTargets[i];
			if (lpt != null)
				lpt.LSetPlayerId(this.tmpPlayers0[i]);
		}
		for (int i = 0, imax = ba.bufTargets.Count; i < imax; i++) {
			LeftPairTarget lpt = ba.bufTargets[i];
			if (lpt != null)
				lpt.LSetPlayerId(this.tmpPlayers1[i]);
		}
		for (int i = 0, imax = ba.abnTargets.Count; i < imax; i++) {
			LeftPairTarget lpt = ba.abnTargets[i];
			if (lpt != null)
				lpt.LSetPlayerId(this.tmpPlayers2[i]);
		}

		LBattleMgr.Instance.ApplyAction(ba, this.SyncCallbackInServer);
	}

	[RPC]
	void ReceiveApplyAction(NetworkPlayer id, string str) {
		// Clients replay the server's calculated action; the owning player comes as a separate
		// argument.
		LBattleAction ba = JsonConvert.DeserializeObject<LBattleAction>(str);
		if(ba != null){
			ba.SetPlayer(id);
		}

		this.ApplyAction(ba);
	}

	/// <summary>
	/// Runs on the server after every peer has applied lastAc. It picks the follow-up by action
	/// type and, for skills, by skAcEndType.
	/// </summary>
	void ApplyActionEnd() {
		// crt goes straight to the AfterAction phase, then to the next action unless the battle is
		// decided.
		Action crt = delegate {
			Action afterActionCallback = delegate {
				if (this.HasWinnerOrLoser()) {
					this.HandleWhinnerOrLoser();
				}
				else {
					this.ProccessNextAction();
				}
			};
			this.SetBattlePhase(BattlePhase.AfterAction, afterActionCallback);
		};

		switch (this.lastAc.mainAction) {
			case MainAction.Skill:
				switch (this.skAcEndType) {
					case SkillActionEndType.None:
						Debug.LogWarning("[Error] too fast ! some logic have been skiped ?");
						break;
					// Damage: living damage targets still on the field update their AfterDamage
					// buffs, then animations, icons, deaths, buff attach and abnormal state follow
					// in order.
					case SkillActionEndType.Damage:
						for (int i = 0, imax = this.lastAc.dmgTargets.Count; i < imax; i++) {
							LeftPairTarget lpt = this.lastAc.dmgTargets[i];
							if (lpt != null) {
								LBattlePkm p = lpt.LGetBattlePkm();
								if (p != null && !p.deaded && !p.inBag) {
									p.UpdateBuffs(BattlePhase.AfterDamage);
								}
							}
						}
						
						this.SetSyncCallback(this.WaitForAllPkmAnimsEnd2);
						this.WaitForAllPkmAnims();
						this.GetComponent<NetworkView>().RPC("WaitForAllPkmAnims", RPCMode.Others);
						break;
					case SkillActionEndType.Buff:
						// Buff: there are no target buffs to update, so it goes straight to the
						// death animations.
						this.UpdateAllPkmIconsUnderHPBarEnd2();
						break;
				// DodgeDamage follows the Damage path, but targets update AfterDodge buffs
				// instead.
				case SkillActionEndType.DodgeDamage:
					for (int i = 0, imax = this.lastAc.dmgTargets.Count; i < imax; i++) {
						LeftPairTarget lpt = this.lastAc.dmgTargets[i];
						if (lpt != null) {
							LBattlePkm p = lpt.LGetBattlePkm();
							if (p != null && !p.deaded && !p.inBag) {
								p.UpdateBuffs(BattlePhase.AfterDodge);
							}
						}
					}

					this.SetSyncCallback(this.WaitForAllPkmAnimsEnd2);
					this.WaitForAllPkmAnims();
					this.GetComponent<NetworkView>().RPC("WaitForAllPkmAnims", RPCMode.Others);
					break;
				// Skip and DodgeBuff have nothing to show and go straight to AfterAction.
				case SkillActionEndType.Skip:
				case SkillActionEndType.DodgeBuff:
					crt();
						break;
				}
				break;
			//加这个是补取 类似取出果实类的BUFF  先除去果子本身  一个回合只执行一次
			case MainAction.Item:
				// Icons are refreshed on every peer without a barrier, then AfterAction follows at
				// once.
				this.UpdateAllPkmIconsUnerHpBar();
				this.GetComponent<NetworkView>().RPC("UpdateAllPkmIconsUnerHpBar", RPCMode.Others);
				crt();
				break;
			default:
				crt();
				//辅助技能
				break;
		}
	}

	[RPC]
	void UpdateAllPkmIconsUnerHpBar() {
		// Passing null means no peer reports back for this refresh.
		LBattleMgr.Instance.UpdateAllPkmIconsUnderHPBar(null);
	}

	void WaitForAllPkmAnimsEnd2() {
		this.SetSyncCallback(this.UpdateAllPkmIconsUnderHPBarEnd2);
		this.UpdateAllPkmIconsUnderHPBar();
		this.GetComponent<NetworkView>().RPC("UpdateAllPkmIconsUnderHPBar", RPCMode.Others);
	}

	void UpdateAllPkmIconsUnderHPBarEnd2() {
		this.SetSyncCallback(this.PlayDeadAnimsEnd);
		this.PlayDeadAnims();
		this.GetComponent<NetworkView>().RPC("PlayDeadAnims", RPCMode.Others);
	}

	[RPC]
	void PlayDeadAnims() {
		LBattleMgr.Instance.PlayDeadAnims(this.SyncCallbackInServer);
	}

	/// <summary>
	/// After deaths, the battle may already be decided. Otherwise a buff is shown only when
	/// bufResult holds and TryAttachBuff succeeds, followed by animations and icons.
	/// </summary>
	void PlayDeadAnimsEnd() {
		if (this.HasWinnerOrLoser()) {
			this.HandleWhinnerOrLoser();
		}
		else {
			if (this.lastAc != null && this.lastAc.bufResult && this.lastAc.TryAttachBuff()) {
				this.SetSyncCallback(this.WaitForAllPkmAnimsEnd3);
				this.WaitForAllPkmAnims();
				this.GetComponent<NetworkView>().RPC("WaitForAllPkmAnims", RPCMode.Others);
			}
			else {
				this.UpdateAllPkmIconsUnderHPBarEnd3();
			}
		}
	}

	void WaitForAllPkmAnimsEnd3() {
		if (this.HasWinnerOrLoser()) {
			this.HandleWhinnerOrLoser();
		}
		else {
			this.SetSyncCallback(this.UpdateAllPkmIconsUnderHPBarEnd3);
			this.UpdateAllPkmIconsUnderHPBar();
			this.GetComponent<NetworkView>().RPC("UpdateAllPkmIconsUnderHPBar", RPCMode.Others);
		}
	}

	/// <summary>
	/// Same pattern for the abnormal state: it is shown only when abnResult holds and
	/// TrySetAbnState succeeds.
	/// </summary>
	void UpdateAllPkmIconsUnderHPBarEnd3() {
		if (this.HasWinnerOrLoser()) {
			this.HandleWhinnerOrLoser();
		}
		else {
			if (this.lastAc != null && this.lastAc.abnResult && this.lastAc.TrySetAbnState()) {
				this.SetSyncCallback(this.WaitForAllPkmAnimsEnd4);
				this.WaitForAllPkmAnims();
				this.GetComponent<NetworkView>().RPC("WaitForAllPkmAnims", RPCMode.Others);
			}
			else {
				this.UpdateAllPkmIconsUnderHPBarEnd4();
			}
		}
	}

	void WaitForAllPkmAnimsEnd4() {
		if (this.HasWinnerOrLoser()) {
			this.HandleWhinnerOrLoser();
		}
		else {
			this.SetSyncCallback(this.UpdateAllPkmIconsUnderHPBarEnd4);
			this.UpdateAllPkmIconsUnderHPBar();
			this.GetComponent<NetworkView>().RPC("UpdateAllPkmIconsUnderHPBar", RPCMode.Others);
		}
	}

	void UpdateAllPkmIconsUnderHPBarEnd4() {
		// Closes the action with the AfterAction phase, then takes the next action unless the
		// battle is decided.
		this.SetBattlePhase(BattlePhase.AfterAction, delegate {
			if (this.HasWinnerOrLoser()) {
				this.HandleWhinnerOrLoser();
			}
			else {
				this.ProccessNextAction();
			}
		});
	}
	#endregion

	#region WinnerOrLoser

	/// <summary>
	/// The left side is checked first, so if both sides have lost, left counts as the loser.
	/// leftWinner is also set true when neither side has lost.
	/// </summary>
	bool HasWinnerOrLoser() {
		LBattleMgr mgr = LBattleMgr.Instance;
		bool leftLoser = mgr.IsLoser(true);
		bool rightLoser = mgr.IsLoser(false);
		if (leftLoser) {
			this.leftWinner = false;
			return true;
		}
		else {
			this.leftWinner = true;
		}
		if (rightLoser) {
			return true;
		}
		return false;
	}

	void HandleWhinnerOrLoser() {
		// 0 means the left side won.
		this.EndBattle(this.leftWinner ? 0 : 1);
		this.GetComponent<NetworkView>().RPC("EndBattle", RPCMode.Others, this.leftWinner ? 0 : 1);
	}

	[RPC]
	void EndBattle(int leftWinner) {
		// Parsed as (leftWinner == 0) == RoomMgr.left, which is true when the winning side is this
		// peer's side. Example: a left win (0) on a right-side peer gives true == false, which is
		// false.
		LBattleMgr.Instance.EndBattle(leftWinner == 0 == RoomMgr.left);
	}
	#endregion

	#region ForceSkill
	/// <summary>
	/// Returns the first entry for the player, or null.
	/// </summary>
	LForceSkill GetForceSkill(NetworkPlayer playerId) {
		for (int i = 0, imax = this.forceSkills.Count; i < imax; i++) {
			LForceSkill fs = this.forceSkills[i];
			if (fs.playerId == playerId)
				return fs;
		}
		return null;
	}
	#endregion

	/// <summary>
	/// Starts a new turn: it logs the turn number, runs the TurnBegin phase, then gathers one
	/// action per player into a fresh queue.
	/// </summary>
	void PlayTurnCounterAnim() {
		Action crt = delegate {
			if (!this.HasWinnerOrLoser()) {
				this.acList.Clear();
				// The barrier counts one report per player, whether the action is injected here or
				// chosen by the player.
				this.SetSyncCallback(this.ReceiveActionEnd);
				var players = LBattleMgr.Instance.GetPlayers();
				for (int i = 0, imax = players.Count; i < imax; i++) {
					NetworkPlayer id = players[i];
					LBattlePkm actioner = LBattleMgr.Instance.GetActioner(id);
					//强制使用的技能
					LForceSkill forceSkill = this.GetForceSkill(id);
					if (actioner != null) {
						if (forceSkill != null) {
							// A forced skill applies only while the same bag slot is active and
							// lifeTime is above zero. Example: lifeTime 2 forces the skill for two
							// turns; on the third turn it is removed, its buff cleaned and the
							// player chooses freely.
							if (actioner.inBagIndex == forceSkill.inBagIndex && forceSkill.lifeTime > 0) {
								forceSkill.lifeTime--;
								LBattleAction ba = new LBattleAction();
								ba.mainAction = MainAction.Skill;
								ba.skillId = forceSkill.skillId;
								ba.actioner = actioner.GetLeftPairTarget();
								ba.SetPlayer(id);
								//直接注入server端发送的Action
								this.ReceiveAction(id, ba);
							}
							else {
								this.forceSkills.Remove(forceSkill);
								forceSkill.CleanBuff();
								//执行行动
								if (id != Network.player)
									this.GetComponent<NetworkView>().RPC("StartAction", id);
								else
									this.StartAction();
							}
						}
						else {
							if (id != Network.player)
								this.GetComponent<NetworkView>().RPC("StartAction", id);
							else
								this.StartAction();
						}
					}
					else {
						//主要是清掉强制使用的技能
						if (forceSkill != null) {
							this.forceSkills.Remove(forceSkill);
							forceSkill.CleanBuff();
						}
						// A player with no active pokemon passes, and the pass still counts toward
						// the barrier.
						LBattleAction ba = new LBattleAction();
						ba.mainAction = MainAction.Pass;
						ba.SetPlayer(id);
						//直接注入server端发送的Action
						this.ReceiveAction(id, ba);
					}
				}
			}
			else {
				this.HandleWhinnerOrLoser();
			}
		};
		this.turns++;
		this.SyncBattleMsgLog2(string.Format(Localization.Get("k5086"), turns));
		this.SetBattlePhase(BattlePhase.TurnBegin, crt);
	}

	void TurnEnd() {
		// After the TurnEnd phase, this either ends the battle or runs the burn, poisoning and
		// forced-entry checks in that order.
		if (this.HasWinnerOrLoser()) {
			this.HandleWhinnerOrLoser();
		}
		else {
			this.CheckBurn();
		}
	}

	#region RPC Assiant
	[RPC]
	void CleanTempPlayer() {
		this.tmpPlayers3.Clear();
	}

	[RPC]
	void AddTempPlayer(NetworkPlayer p) {
		this.tmpPlayers3.Add(p);
	}
	#endregion

	/// <summary>
	/// Sends the effect list's player ids to every peer's tmpPlayers3 ahead of the serialized list,
	/// which is reattached by index on arrival.
	/// </summary>
	void SyncBOPTempInfo(List<BOPFxInfo> list) {
		this.CleanTempPlayer();
		this.GetComponent<NetworkView>().RPC("CleanTempPlayer", RPCMode.Others);
		for (int i = 0, imax = list.Count; i < imax; i++) {
			NetworkPlayer p = list[i].GetPlayerId();
			this.AddTempPlayer(p);
			this.GetComponent<NetworkView>().RPC("AddTempPlayer", RPCMode.Others, p);
		}
	}

	void CheckBurn() {
		List<BOPFxInfo> list = LBattleMgr.Instance.GetBurnFxInfo();
		// With no burn effects, this step is skipped without a barrier.
		if (list.Count > 0) {
			this.SetSyncCallback(this.PlayBurnAnimsEnd);

			this.SyncBOPTempInfo(list);

			this.PlayBurnAnims(list);
			this.GetComponent<NetworkView>().RPC("ReceivePlayBurnAnims", RPCMode.Others, JsonConvert.SerializeObject(list));
		}
		else {
			this.CheckPoisoning();
		}
	}

	[RPC]
	void ReceivePlayBurnAnims(string str) {
		this.PlayBurnAnims(JsonConvert.DeserializeObject<List<BOPFxInfo>>(str));
	}

	void PlayBurnAnims(List<BOPFxInfo> list) {
		for (int i = 0, imax = list.Count; i < imax; i++) {
			list[i].SetPlayerId(this.tmpPlayers3[i]);
		}
		LBattleMgr.Instance.PlayBurnAnims(list, this.SyncCallbackInServer);
	}

	void PlayBurnAnimsEnd() {
		this.CheckPoisoning();
	}

	void CheckPoisoning() {
		List<BOPFxInfo> list = LBattleMgr.Instance.GetPoisoningFxInfo();
		if (list.Count > 0) {
			this.SetSyncCallback(this.PlayPoisoningAnimsEnd);

			this.SyncBOPTempInfo(list);

			this.PlayPoisoningAnims(list);
			this.GetComponent<NetworkView>().RPC("ReceivePlayPoisoningAnims", RPCMode.Others, JsonConvert.SerializeObject(list));
		}
		else {
			this.CheckEnter();
		}
	}

	[RPC]
	void ReceivePlayPoisoningAnims(string str) {
		this.PlayPoisoningAnims(JsonConvert.DeserializeObject<List<BOPFxInfo>>(str));
	}

	void PlayPoisoningAnims(List<BOPFxInfo> list) {
		for (int i = 0, imax = list.Count; i < imax; i++) {
			list[i].SetPlayerId(this.tmpPlayers3[i]);
		}
		LBattleMgr.Instance.PlayPoisoningAnims(list, this.SyncCallbackInServer);
	}

	void PlayPoisoningAnimsEnd() {
		this.CheckEnter();
	}

	/// <summary>
	/// Asks every player for a forced entry. Players returned by GetForceEnterActionPlayer get
	/// waiting 1 and the rest get 0, and all must answer before RecevieForceEnterActionEnd runs.
	/// </summary>
	void CheckEnter() {
		List<NetworkPlayer> players = LBattleMgr.Instance.GetForceEnterActionPlayer();
		if (players.Count > 0) {
			Func<NetworkPlayer, bool> isInSides = delegate(NetworkPlayer id) {
				for (int i = 0, imax = players.Count; i < imax; i++) {
					if (id == players[i])
						return true;
				}
				return false;
			};

			this.SetSyncCallback(this.RecevieForceEnterActionEnd);
			var allplayers = LBattleMgr.Instance.GetPlayers();
			for (int i = 0, imax = allplayers.Count; i < imax; i++) {
				NetworkPlayer id  = allplayers[i];
				int waiting = isInSides(id) ? 1 : 0;
				if (id == Network.player) {
					this.ForceEnterAction(waiting);
				}
				else {
					this.GetComponent<NetworkView>().RPC("ForceEnterAction", id, waiting);
				}
			}
		}
		else {
			this.NextTurn();
		}
	}

	void NextTurn() {
		if (this.HasWinnerOrLoser()) {
			this.HandleWhinnerOrLoser();
		}
		else {
            // The next empty queue starts a new turn through PlayTurnCounterAnim.
            whenAcListEmpty = WhenAcListEmpty.ToPlayTurnCounterAnim;
			this.ProccessNextAction();
		}
	}

	[RPC]
	void ForceEnterAction(int waiting) {
		// waiting 0 reaches LBattleMgr as true; every peer answers, with null when it has no
		// action.
		LBattleMgr.Instance.ForceEnterAction(waiting == 0, delegate(LBattleAction ba) {
			if (Network.isServer) {
				this.ForceEnterActionEnd(ba);
			}
			else {
				this.GetComponent<NetworkView>().RPC("ForceEnterActionEndOnServer", RPCMode.Server,
					Network.player, JsonConvert.SerializeObject(ba));
			}
		});
	}

	void ForceEnterActionEnd(LBattleAction ba) {
		// A null action is not queued but still counts as a report.
		if (ba != null) {
			this.acList.Add(ba);
		}
		this.SyncCallback();
	}

	[RPC]
	void ForceEnterActionEndOnServer(NetworkPlayer id, string str) {
		LBattleAction ba = JsonConvert.DeserializeObject<LBattleAction>(str);
		if (ba != null) {
			ba.SetPlayer(id);
			// The entering pokemon belongs to the sender, so its actioner gets the sender's id.
			if (ba.actioner != null) {
				ba.actioner.LSetPlayerId(id);
			}
		}
		this.ForceEnterActionEnd(ba);
	}

	void RecevieForceEnterActionEnd() {
		// Forced entries run in arrival order, without the sort used for turn actions; the empty
		// queue afterwards leads to NextTurn.
		this.whenAcListEmpty = WhenAcListEmpty.ToNextTurn;
		this.ProccessNextAction();
	}

	#region SyncParams
	/// <summary>
	/// The sync methods here broadcast only from the server. Receivers find the pokemon by owner id
	/// and bag index and ignore it if it is not found.
	/// </summary>
	public void SyncPkmAbnState(NetworkPlayer id, int inBagIndex, AbnormalState abnState) {
		if (Network.isServer) {
			this.GetComponent<NetworkView>().RPC("RecevieSyncPkmAbnState", RPCMode.Others, id, inBagIndex, (int)abnState);
		}
	}

	[RPC]
	void RecevieSyncPkmAbnState(NetworkPlayer id, int inBagIndex, int abnState) {
		LBattlePkm p = LBattleMgr.Instance.GetPkmInBag(id, inBagIndex);
		if(p == null)
			return;
		p.SetAbnormalState((AbnormalState)abnState);
	}

	public void SyncPkmSleepCounter(NetworkPlayer id, int inBagIndex, int sleepCounter) {
		if (Network.isServer) {
			this.GetComponent<NetworkView>().RPC("RecevieSyncPkmSleepCounter", RPCMode.Others, id, inBagIndex, sleepCounter);
		}
	}

	[RPC]
	void RecevieSyncPkmSleepCounter(NetworkPlayer id, int inBagIndex, int sleepCounter) {
		LBattlePkm p = LBattleMgr.Instance.GetPkmInBag(id, inBagIndex);
		if(p == null)
			return;
		p.SetSleepCounter(sleepCounter);
	}

	public void SyncPlayMdRank(NetworkPlayer id, int inBagIndex, MaskUVDir d, SkillMaskType s) {
		if (Network.isServer) {
			this.GetComponent<NetworkView>().RPC("RecevieSyncPlayMdRank", RPCMode.Others, id, inBagIndex, (int)d, (int)s);
		}
	}

	[RPC]
	void RecevieSyncPlayMdRank(NetworkPlayer id, int inBagIndex, int d, int s) {
		LBattlePkm p = LBattleMgr.Instance.GetPkmInBag(id, inBagIndex);
		if(p == null)
			return;
		p.PlayMdRank((MaskUVDir)d, (SkillMaskType)s);
	}

	public void SyncPkmModifyRank(NetworkPlayer id, int inBagIndex, ModifyRanks mr) {
		if (Network.isServer) {
			this.GetComponent<NetworkView>().RPC("RecevieSyncPkmModifyRank", RPCMode.Others, id, inBagIndex, JsonConvert.SerializeObject(mr));
		}
	}

	[RPC]
	void RecevieSyncPkmModifyRank(NetworkPlayer id, int inBagIndex, string str) {
		LBattlePkm p = LBattleMgr.Instance.GetPkmInBag(id, inBagIndex);
		if(p == null)
			return;
		ModifyRanks mr = JsonConvert.DeserializeObject<ModifyRanks>(str);
		if(mr == null)
			return;
		p.SetModifyRanks(mr);
	}

	public void SyncPkmActionAble(NetworkPlayer id, int inBagIndex, bool actionAble) {
		if (Network.isServer) {
			// Booleans travel as ints with 0 meaning true, and the receiver compares with 0.
			this.GetComponent<NetworkView>().RPC("RecevieSyncPkmActionAble", RPCMode.Others, id, inBagIndex, actionAble ? 0 : 1);
		}
	}

	[RPC]
	void RecevieSyncPkmActionAble(NetworkPlayer id, int inBagIndex, int actionAble) {
		LBattlePkm p = LBattleMgr.Instance.GetPkmInBag(id, inBagIndex);
		if(p == null)
			return;
		p.SetActionAble(actionAble == 0);
	}

	public void SyncPkmSkillAble(NetworkPlayer id, int inBagIndex, bool skillAble) {
		if (Network.isServer) {
			this.GetComponent<NetworkView>().RPC("RecevieSyncPkmSkillAble", RPCMode.Others, id, inBagIndex, skillAble ? 0 : 1);
		}
	}

	[RPC]
	void RecevieSyncPkmSkillAble(NetworkPlayer id, int inBagIndex, int skillAble) {
		LBattlePkm p = LBattleMgr.Instance.GetPkmInBag(id, inBagIndex);
		if(p == null)
			return;
		p.SetSkillAble(skillAble == 0);
	}

	public void SyncPkmSwitchAble(NetworkPlayer id, int inBagIndex, bool switchAble) {
		if (Network.isServer) {
			this.GetComponent<NetworkView>().RPC("RecevieSyncPkmSwitchAble", RPCMode.Others, id, inBagIndex, switchAble ? 0 : 1);
		}
	}

	[RPC]
	void RecevieSyncPkmSwitchAble(NetworkPlayer id, int inBagIndex, int switchAble) {
		LBattlePkm p = LBattleMgr.Instance.GetPkmInBag(id, inBagIndex);
		if(p == null)
			return;
		p.SetSwitchAble(switchAble == 0);
	}

	public void SyncPkmSkillTimes(NetworkPlayer id, int inBagIndex, int skillId, int times) {
		if (Network.isServer) {
			this.GetComponent<NetworkView>().RPC("RecevieSyncPkmSkillTimes", RPCMode.Others, id, inBagIndex, skillId, times);
		}
	}

	[RPC]
	void RecevieSyncPkmSkillTimes(NetworkPlayer id, int inBagIndex, int skillId, int times) {
		LBattlePkm p = LBattleMgr.Instance.GetPkmInBag(id, inBagIndex);
		if(p == null)
			return;
		p.SetSkillTimes(skillId, times, false);
	}
	public void SyncPkmChangeSkill(NetworkPlayer id, int inBagIndex, int skillID, int attr) {
		if (Network.isServer) {
			this.GetComponent<NetworkView>().RPC("RecevieSyncPkmChangeSkill", RPCMode.Others, id, inBagIndex, skillID, attr);
		}
	}

	[RPC]
	void RecevieSyncPkmChangeSkill(NetworkPlayer id, int inBagIndex, int skillId, int attr) {
		LBattlePkm p = LBattleMgr.Instance.GetPkmInBag(id, inBagIndex);
		if(p == null)
			return;
		p.changgeSkillAttr[skillId] = (BattleProp)attr;
	}

	public void SyncPkmChangeSkillBuff(NetworkPlayer id, int inBagIndex,int key, int skillID, int attr) {
		if (Network.isServer) {
			this.GetComponent<NetworkView>().RPC("RecevieSyncPkmChangeSkillBuff", RPCMode.Others, id, inBagIndex, key, skillID, attr);
		}
	}

	[RPC]
	public void RecevieSyncPkmChangeSkillBuff(NetworkPlayer id, int inBagIndex, int key, int skillID, int attr) {
		LBattlePkm p = LBattleMgr.Instance.GetPkmInBag(id, inBagIndex);
		if(p == null)
			return;
		p.changeSkillAttrBuffList[key][skillID] = (BattleProp)attr;
	}

	/// <summary>
	/// Sends to other peers only; the server's own pokemon is not changed by this call.
	/// </summary>
	public void SetHealth(NetworkPlayer playerId, int inBagIndex, int toHealth) {
		if (Network.isServer) {
			this.GetComponent<NetworkView>().RPC("RecevieSetHealth", RPCMode.Others, playerId, inBagIndex, toHealth);
		}
	}

	/// <summary>
	/// Sets each field pokemon in the list to the integer mean of their health, here and on all
	/// other peers. Example: 100 and 51 sum to 151, which averages to 75. Fewer than two pokemon, a
	/// zero sum, or a mean that truncates to zero (1 and 0 give 0) logs a warning and changes
	/// nothing.
	/// </summary>
	public void AverageHealth(List<LBattlePkm> pkms) {
		if(pkms == null || pkms.Count <= 1){
			Debug.LogWarning("[Error]");
			return;
		}
		int sum = 0;
		for(int i = 0, imax = pkms.Count; i < imax;i++){
			sum += (int)pkms[i].health;
		}
		if(sum == 0){
			Debug.LogWarning("[Error]");
			return;
		}
		sum /= pkms.Count;
		if(sum == 0){
			Debug.LogWarning("[Error]");
			return;
		}
		for(int i = 0, imax = pkms.Count; i < imax;i++){
			LBattlePkm p = pkms[i];
				// Pokemon in the bag count toward the mean but are not set.
				if(p != null && !p.inBag){
				p.SetHealth(sum);
				this.GetComponent<NetworkView>().RPC("RecevieSetHealth", 
					RPCMode.Others, p.playerId, p.inBagIndex, sum);
			}
		}
	}

	[RPC]
	void RecevieSetHealth(NetworkPlayer playerId, int inBagIndex, int toHealth) {
		LBattlePkm p = LBattleMgr.Instance.GetPkmInBag(playerId, inBagIndex);
		// Only pokemon on the field change; RecevieSetInbagHealth is the in-bag counterpart.
		if(p != null && !p.inBag)
			p.SetHealth(toHealth);
	}

	void RecevieSetInbagHealth(NetworkPlayer playerId, int inBagIndex, int toHealth) {
		LBattlePkm p = LBattleMgr.Instance.GetPkmInBag(playerId, inBagIndex);
		if(p != null && p.inBag)
			p.SetInbagHealth(toHealth);
	}

	/// <summary>
	/// Added without replacing an existing entry, so GetForceSkill returns the earliest entry for a
	/// player.
	/// </summary>
	public void SetForceSkill(NetworkPlayer playerId, int skillId, int inBagIndex, int lifeTime, int buffId) {
		LForceSkill fs = new LForceSkill();
		fs.playerId = playerId;
		fs.skillId = skillId;
		fs.inBagIndex = inBagIndex;
		fs.lifeTime = lifeTime;
		fs.buffId = buffId;
		this.forceSkills.Add(fs);
	}

	/// <summary>
	/// Returns null unless the current action is a skill with an actioner.
	/// </summary>
	public LBattlePkm GetLastSkillActioner() {
		if (this.lastAc != null && this.lastAc.mainAction == MainAction.Skill && this.lastAc.actioner != null) {
			return this.lastAc.actioner.LGetBattlePkm();
		}
		return null;
	}

	/// <summary>
	/// Logs locally, then on the other peers; teamLeft travels as 0 for true.
	/// </summary>
	public void SyncBattleMsgLog(bool teamLeft, string log) {
		BattleMsg.Log(teamLeft, log, null);
		this.GetComponent<NetworkView>().RPC("RecevieSyncBattleMsgLog", RPCMode.Others, teamLeft ? 0 : 1, log);
	}

	[RPC] void RecevieSyncBattleMsgLog(int teamLeft, string log) {
		BattleMsg.Log(teamLeft == 0, log, null);
	}
	
	public void SyncBattleMsgLog2(string log) {
		BattleMsg.Log(log, null);
		this.GetComponent<NetworkView>().RPC("RecevieSyncBattleMsgLog2", RPCMode.Others, log);
	}

	[RPC] void RecevieSyncBattleMsgLog2(string log) {
		BattleMsg.Log(log, null);
	}
	#endregion
}
