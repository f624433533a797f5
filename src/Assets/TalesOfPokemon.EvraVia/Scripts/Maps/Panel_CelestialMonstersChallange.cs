/*
 * Shows one element's celestial monster and runs the challenge against it. InitChallangePanel must
 * be called first: it stores the element, resolves the species id, fills the name, attribute icon
 * and texture, and wires both buttons. Challange removes the panel, adds the party and the single
 * monster to BattleMgr, and starts a GodMonster battle whose callback records a left-side win in
 * the current save.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// The celestial monster challenge panel for one element (MapManager.LoadCelestialMonsterChallangeUI: "Wood", "Water",
// "Wind", "Fire", "Machine", "Thunder", "Soil", "Wrestle", "TimeSpace"): the monster, challenge, close. The challenge is a
// GodMonster battle of the whole party (GenerateCelestialMonsterChallangeSelfPlayer) against the monster, whose AI
// settings row has the monster's species id (CeleMonCahllange); BattleMgr.GetCelestial gives the monster on a first
// win, after which the element counts as challenged (the Water monster only on its third win).
public class Panel_CelestialMonstersChallange : MonoBehaviour
{
	public static Panel_CelestialMonstersChallange Instance { get; private set; }

	[SerializeField] UILabel labName;
	[SerializeField] UITexture texMonster;
	[SerializeField] UISprite sprAttribute;
	[SerializeField] GameObject btnChallange;
	[SerializeField] GameObject btnClose;

	/// <summary>
	/// Group id passed to LoadUncompressed when the monster texture is loaded.
	/// </summary>
	const int TexGroupId = 10073;
	/// <summary>
	/// Both fields are set by InitChallangePanel and read later when the battle is built, so
	/// Challange depends on that call having run.
	/// </summary>
	string element;
	int monsterId;

	void Awake()
	{
		Instance = this;
	}

	void OnDestroy()
	{
		// Only clears the static if it still points at this panel, so a newer panel's registration
		// survives an older one being destroyed.
		if (Instance == this)
		{
			Instance = null;
		}
	}

	public void InitChallangePanel(string element)
	{
		this.element = element;
		// An unknown element throws ArgumentException here, before any label is filled or any
		// button is wired.
		monsterId = GetMonsterId(element);
		PokemonDataInDB db = PokemonMgr.Instance.GetPokemonDataInDB(monsterId);
		labName.text = db.GetName();
		sprAttribute.spriteName = BattleAttributeUtil.GetIconName(db.battleAttribute);
		// The texture arrives through the callback, so texMonster may stay empty for a moment
		// after the panel opens.
		ResourceMgr<Texture, TextureMgr>.Instance.LoadUncompressed(db.image, TexGroupId, tex => texMonster.mainTexture = tex);
		// Assigning onClick replaces any earlier handler, so calling InitChallangePanel again does
		// not stack clicks.
		UIEventListener.Get(btnClose).onClick = go =>
		{
			ResourceMgr<AudioClip, AudioManager>.Instance.ClickPlay(SoundType.Click);
			GameUIControl.Instance.DeletePanel(gameObject);
		};
		UIEventListener.Get(btnChallange).onClick = go =>
		{
			ResourceMgr<AudioClip, AudioManager>.Instance.ClickPlay(SoundType.Click);
			Challange();
		};
	}

	static int GetMonsterId(string element)
	{
		switch (element)
		{
			case "Wood": return CeleMonCahllange.WoodId;
			case "Water": return CeleMonCahllange.WaterId;
			case "Wind": return CeleMonCahllange.WindId;
			case "Fire": return CeleMonCahllange.FireId;
			case "Machine": return CeleMonCahllange.MachineId;
			case "Thunder": return CeleMonCahllange.ThunderId;
			case "Soil": return CeleMonCahllange.SoilId;
			case "Wrestle": return CeleMonCahllange.WrestleId;
			case "TimeSpace": return CeleMonCahllange.TimeSpaceId;
		}
		throw new ArgumentException("no celestial monster " + element);
	}

	void Challange()
	{
		// Input stays blocked from here until the battle callback calls AllowControl, whether the
		// battle is won or lost.
		GameUIControl.Instance.NotAllowControl();
		GameUIControl.Instance.DeletePanel(gameObject);
		BattleMgr mgr = MonoSingleton<BattleMgr>.Instance;
		mgr.AddPlayer(BattlePlayer.GenerateCelestialMonsterChallangeSelfPlayer(1f, element));
		mgr.AddPlayer(BattlePlayer.GenerateCelestialMonsterPlayer(new List<int> { monsterId }));
		// The callback captures this local copy rather than reading the field of the panel deleted
		// above.
		string name = element;
		mgr.StartBattle(BattleMode.GodMonster, FightSceneType.Default, result =>
		{
			if (result.leftWinner)
			{
				SetChallanged(DataManager.I.currData, name);
			}
			GameUIControl.Instance.AllowControl();
		});
	}

	static void SetChallanged(GameData data, string element)
	{
		switch (element)
		{
			case "Wood": data.isChallangeWoodCelestialMonster = true; break;
			case "Water":
				// Traced: the first three Water wins raise the count 0→1→2→3; only a win with the
				// count already at 3 sets isChallangeWaterCelestialMonster.
				if (data.successChallangeWaterCelestialMonsterCount < 3) data.successChallangeWaterCelestialMonsterCount++;
				else data.isChallangeWaterCelestialMonster = true;
				break;
			case "Wind": data.isChallangeWindCelestialMonster = true; break;
			case "Fire": data.isChallangeFireCelestialMonster = true; break;
			case "Machine": data.isChallangeMachineCelestialMonster = true; break;
			case "Thunder": data.isChallangeThunderCelestialMonster = true; break;
			case "Soil": data.isChallangeSoilCelestialMonster = true; break;
			case "Wrestle": data.isChallangeWrestleCelestialMonster = true; break;
		}
	}
}
