using System.Linq;
using UnityEngine;
using Xunit;

namespace GameTests
{
    /// <summary>Story segment B: M_13_1 (2027) .. M_22_2 (2051), from yasi and colline in the Wood region to monika in
    /// the Water region, who then carries M_23_1 (2052).</summary>
    public class StoryBTests
    {
        /// <summary>
        /// This only shortens Story.M for this class.
        /// </summary>
        static Mission M(int id) { return Story.M(id); }

        /// <summary>The save as M_12_3 leaves it: yasi carries M_13_1, colline stands beside him (both in area 40).</summary>
        static void FromM12(Player player)
        {
            Story.PlayAt(player, MapAreaType.TM_Wood, GameAreaType.WO_T1, 150, 59, RoleDir.down, d =>
            {
                // Range(2001, 26) gives 2001..2026 as done, with 2027 as the step reached.
                Story.Reached(d, 2027, Enumerable.Range(2001, 26).ToArray());
                Story.Place(d, "k10010", MapAreaType.TM_Wood, (GameAreaType)40, 125, 110, RoleDir.down, 2027).taskSignType = TaskSignType.AcceptM;
                Story.Place(d, "k10011", MapAreaType.TM_Wood, (GameAreaType)40, 130, 112, RoleDir.down, 0);
            });
        }

        /// <summary>M_15_2: the buried item that M_15_1 uncovered in WO_T3 is picked up with A, and the box confirmed.</summary>
        static void PickUpTheItem(Player player)
        {
            // The hero stands below the uncovered item, facing it, so A picks it up.
            Story.Go(player, MapAreaType.TM_Wood, GameAreaType.WO_T3, 60, 159, RoleDir.up);
            player.Click(Story.Panels + "Panel_Control/btnA", 60);
            Story.Settle(player);
        }

        [Fact]
        public void B_M_13_1_To_M_22_2_FromYasiToMonika()
        {
            using (var player = new Player())
            {
                FromM12(player);
                // The run stops at 2031 because 2032 needs the A press at the item rather than a
                // talk.
                Story.RunAll(player, 2027, 2028, 2029, 2030, 2031);
                PickUpTheItem(player);
                // 2032 must be finished before the rest run; otherwise the remaining steps would
                // not start.
                Assert.True(M(2032).state >= (int)MissionState.Finished, "M_15_2 " + M(2032).state);
                // Range(2033, 19) gives 2033..2051, ending with M_22_2.
                Story.RunAll(player, Enumerable.Range(2033, 19).ToArray());

                GameData gd = DataManager.I.currData;
                Assert.Equal((int)MissionState.UnLocked, M(2052).state);
                NPCLoadData monika = gd.GetTaskNPCLoadData("k10014");
                Assert.Equal(2052, monika.missionId);
                Assert.Equal(NPCBattleState.BattleAndSendMissionParam, monika.battleState);
                Assert.Equal(LoadState.LoadAndActive, monika.loadState);
                Assert.Equal((GameAreaType)200, monika.areaType);
                // M_17_2 opened the side quests: kardsan waits in WO_F4_A1 with S_5_1
                Assert.Equal(30013, gd.GetTaskNPCLoadData("k10033").missionId);
                // The hero enters WO_F4_A1 so kardsan is loaded; the check needs him active in the
                // scene, not just in the save.
                Story.Go(player, MapAreaType.TM_Wood, GameAreaType.WO_F4_A1, 105, 219, RoleDir.up);
                NPCBase kardsan = RoleManager.Instance.GetNPCByNameKey("k10033");
                Assert.True(kardsan != null && kardsan.gameObject.activeSelf, "kardsan in WO_F4_A1");
                Assert.Empty(Debug.exceptions);
            }
        }

        [Fact]
        public void B_M_19_2_ALostBattleWithHettyCanBeFoughtAgain()
        {
            using (var player = new Player())
            {
                // Set inside the setup callback and kept here, so the moves can be given back
                // after the loss.
                PokemonData pd = null;
                var skills = new System.Collections.Generic.List<SkillData>();
                // as M_19_1 leaves it: hetty carries M_19_2 in area 200, billy beside her
                Story.PlayAt(player, MapAreaType.TM_Water, (GameAreaType)200, 106, 120, RoleDir.down, d =>
                {
                    // Range(2001, 40) gives 2001..2040 as done, with 2041 reached.
                    Story.Reached(d, 2041, Enumerable.Range(2001, 40).ToArray());
                    Story.Place(d, "k10016", MapAreaType.TM_Water, (GameAreaType)200, 106, 124, RoleDir.down, 2041).taskSignType = TaskSignType.ContinueM;
                    Story.Place(d, "k10015", MapAreaType.TM_Water, (GameAreaType)200, 114, 120, RoleDir.down, 0);
                    pd = d.GetPokemon(0); // a move that does no harm, one HP left: the battle is lost
                    skills.AddRange(pd.skillEquiped);
                    pd.skillEquiped.Clear();
                    pd.skillEquiped.Add(SkillDataMgr.Instance.GetData(1072).GetSkillData());
                    pd.hp = 1;
                });
                Story.TalkTo(player, "k10016");
                // At most 30 rounds of 60 frames until the battle starts.
                for (int i = 0; i < 30 && !MonoSingleton<BattleMgr>.Instance.battling; i++)
                {
                    if (Engine.Find(Story.Dialog + "btnNext") != null) player.Click(Story.Dialog + "btnNext");
                    player.Frames(60);
                }
                for (int i = 0; i < 60 && Engine.Find(Story.Fight + "selectPanel/selNodes2") == null; i++) player.Frames(30);
                // With only one move equipped, slot 0 of the skill panel is the harmless move.
                player.Click(Story.Fight + "selectPanel/selNodes2");
                player.Click(Story.Fight + "selectPanel/skillPanel/0", 400);
                player.Click(Story.Fight + "losePanel/btnLose", 300);
                // After the loss the step stays UnLocked and hetty still carries 2041.
                Assert.Equal((int)MissionState.UnLocked, M(2041).state);
                Assert.Equal(2041, DataManager.I.currData.GetTaskNPCLoadData("k10016").missionId);
                Assert.True(Engine.Find(Story.Panels + "Panel_Control/btnA") != null, "control is back");
                // healed and with its moves back, the hero talks to hetty again and wins; she leaves
                DataManager.I.currData.ResetAllHpAndPP();
                pd.skillEquiped.Clear();
                pd.skillEquiped.AddRange(skills);
                // With its moves restored, the same step runs again from hetty's talk and is won.
                Story.RunAll(player, 2041);
                Assert.Equal(LoadState.DoNotLoad, DataManager.I.currData.GetTaskNPCLoadData("k10016").loadState);
                Assert.Equal(2042, DataManager.I.currData.GetTaskNPCLoadData("k10015").missionId);
            }
        }
    }
}
