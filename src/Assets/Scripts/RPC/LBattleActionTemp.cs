/*
 * Keeps reusable NetworkPlayer slots and lists; Clean resets all five so one instance can be
 * reused without stale entries.
 */
using UnityEngine;
using System.Collections.Generic;

public class LBattleActionTemp {
	public NetworkPlayer tmp0;
	public NetworkPlayer tmp1;
	public List<NetworkPlayer> tmps0 = new List<NetworkPlayer>();
	public List<NetworkPlayer> tmps1 = new List<NetworkPlayer>();
	public List<NetworkPlayer> tmps2 = new List<NetworkPlayer>();

	public void Clean() {
		// NetworkPlayer is a struct, so default replaces null.
		tmp0 = default(NetworkPlayer);
		tmp1 = default(NetworkPlayer);
		tmps0.Clear();
		tmps1.Clear();
		tmps2.Clear();
	}
}
