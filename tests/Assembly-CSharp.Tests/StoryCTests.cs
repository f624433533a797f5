using UnityEngine;
using Xunit;

namespace GameTests
{
    /// <summary>Segment C of the main story, M_23_1 .. M_31_2 (the water map TM_Water: areas 200, 201, 217, WA_T1; the wind
    /// map TM_Wind: areas 300, 312, 320, 339, WI_*), played from the save that M_22_2 leaves.</summary>
    public class StoryCTests
    {
        /// <summary>
        /// This only shortens Story.M for this class.
        /// </summary>
        static Mission M(int id) { return Story.M(id); }

        /// <summary>The hero taken into that area first: the steps move NPCs into another map's area by the area alone, so
        /// their saved map (which Story.TalkTo travels to) is still the one they started on.</summary>
        static void In(Player player, MapAreaType map, int area, int x, int y)
        {
            Story.Go(player, map, (GameAreaType)area, x, y, RoleDir.down);
        }

        [Fact]
        public void M_23_1_To_M_31_2_TheWaterAndWindRegionsToTheBicycleAndOnToTheFireIsland()
        {
            using (var player = new Player())
            {
                // as M_22_2 leaves it: k10014 in area 200 carries M_23_1; Dr. Cline k10008 stays in area 25 since M_10_2
                Story.PlayAt(player, MapAreaType.TM_Water, (GameAreaType)200, 110, 118, RoleDir.up, d =>
                {
                    Story.Reached(d, 2052, 2051);
                    Story.Place(d, "k10014", MapAreaType.TM_Water, (GameAreaType)200, 110, 120, RoleDir.down, 2052).taskSignType = TaskSignType.AcceptM;
                    // Cline is set not to battle; only his placement in area 25 matters to this
                    // segment.
                    Story.Place(d, "k10008", MapAreaType.TM_Wood, (GameAreaType)25, 225, 80, RoleDir.down, 0).battleState = NPCBattleState.DoNotBattle;
                });
                GameData gd = DataManager.I.currData;

                // miranda (k10021) in 201 leads to the three trainers of 217: each is one step of M_24_2, then her battle
                Story.RunAll(player, 2052, 2053, 2054);
                // Each trainer is a separate talk and battle; Settle lets it end before the next
                // talk.
                foreach (string trainer in new[] { "k11014", "k11033", "k11043" })
                {
                    Story.TalkTo(player, trainer);
                    Story.Settle(player);
                }
                // Three trainers beaten make step 3; only then is 2055 done.
                Assert.Equal(3, M(2055).step);
                Story.Done(2055);
                Story.RunAll(player, 2056);
                Story.Carries("k10063", GameAreaType.WA_T1, 30103);

                // the rival in 200, then Dr. Cline sends the hero to the wind region (area 300)
                In(player, MapAreaType.TM_Water, 200, 120, 110);
                Story.RunAll(player, 2057, 2058, 2059);
                Assert.Equal(LoadState.DoNotLoad, gd.GetTaskNPCLoadData("k10004").loadState);
                Assert.Equal(30107, gd.GetTaskNPCLoadData("k12005").missionId);
                In(player, MapAreaType.TM_Wind, 300, 100, 35);
                Story.RunAll(player, 2060, 2061);
                Assert.Equal(LoadState.LoadAndActive, gd.GetTaskNPCLoadData("k12005").loadState);

                // M_27_2 is the story tile where darkelu and martha wait; after its battle betsy talks on (M_27_3)
                In(player, MapAreaType.TM_Wind, 300, 125, 34);
                Story.Run(player, 2062);
                // One run of the story tile covers both 2062 and M_27_3, so both are checked
                // together.
                Story.Done(2062, 2063);
                Assert.Equal(LoadState.DoNotLoad, gd.GetTaskNPCLoadData("k10007").loadState);

                // gena (k10022) in 312, then hetty's battle and borg in 320: the bicycle
                Story.RunAll(player, 2064, 2065);
                Story.Carries("k10040", GameAreaType.WI_T1, 30037);
                In(player, MapAreaType.TM_Wind, 320, 110, 115);
                // Hetty's battle is started by talking directly; Settle lets it end before 2066 is
                // checked.
                Story.TalkTo(player, "k10016");
                Story.Settle(player);
                Story.Done(2066);
                Story.RunAll(player, 2067);
                Assert.True(gd.HasItem(3038), "the bicycle");
                // Y mounts the bicycle only once item 3038 is held; the second press comes before
                // the next steps run.
                player.Click(Story.Panels + "Panel_Control/btnY", 30);
                Assert.Equal(PlayState.bicycle_idle, PlayerControl.Instance.playState);
                player.Click(Story.Panels + "Panel_Control/btnY", 30);

                Story.RunAll(player, 2068, 2069, 2070, 2071);
                // Xueli must carry 2072 in FI_F1_A1, the state that segment D starts from.
                Story.Carries("k10026", GameAreaType.FI_F1_A1, 2072);
                Assert.Equal(LoadState.LoadAndActive, gd.GetTaskNPCLoadData("k10026").loadState);
                Assert.Equal((int)MissionState.UnLocked, M(2072).state);
                Assert.Empty(Debug.exceptions);
            }
        }

        [Fact]
        public void C_M_24_2_ALostTrainerBattleIsNotCountedAndABeatenTrainerDoesNotFightAgain()
        {
            using (var player = new Player())
            {
                PokemonData pd = null;
                var skills = new System.Collections.Generic.List<SkillData>();
                // as M_24_1 leaves it: the three trainers of area 217 carry M_24_2
                Story.PlayAt(player, MapAreaType.TM_Water, (GameAreaType)217, 30, 199, RoleDir.up, d =>
                {
                    Story.Reached(d, 2055, 2054);
                    foreach (string key in new[] { "k11014", "k11033", "k11043" })
                        Story.Place(d, key, MapAreaType.TM_Water, (GameAreaType)217, key == "k11014" ? 30 : key == "k11033" ? 40 : 50, 200, RoleDir.down, 2055).taskSignType = TaskSignType.ContinueM;
                    pd = d.GetPokemon(0); // a move that does no harm, one HP left: the battle is lost
                    skills.AddRange(pd.skillEquiped);
                    pd.skillEquiped.Clear();
                    pd.skillEquiped.Add(SkillDataMgr.Instance.GetData(1072).GetSkillData());
                    pd.hp = 1;
                });
                // The load data is kept so its battle state and sign can be checked after each
                // talk.
                NPCLoadData trainer = DataManager.I.currData.GetTaskNPCLoadData("k11014");
                Story.TalkTo(player, "k11014");
                for (int i = 0; i < 60 && Engine.Find(Story.Fight + "selectPanel/selNodes2") == null; i++) player.Frames(30);
                player.Click(Story.Fight + "selectPanel/selNodes2");
                player.Click(Story.Fight + "selectPanel/skillPanel/0", 400);
                player.Click(Story.Fight + "losePanel/btnLose", 300);
                // A lost battle adds nothing to the step count, and the trainer still fights and
                // keeps its sign.
                Assert.Equal(0, M(2055).step);
                Assert.Equal(NPCBattleState.BattleAndSendMissionParam, trainer.battleState);
                Assert.Equal(TaskSignType.ContinueM, trainer.taskSignType);
                Assert.True(Engine.Find(Story.Panels + "Panel_Control/btnA") != null, "control is back");

                DataManager.I.currData.ResetAllHpAndPP();
                pd.skillEquiped.Clear();
                pd.skillEquiped.AddRange(skills);
                Story.TalkTo(player, "k11014");
                Story.Settle(player);
                // The win counts once, and the beaten trainer stops battling.
                Assert.Equal(1, M(2055).step);
                Assert.Equal(NPCBattleState.DoNotBattle, trainer.battleState);
                // Talking again after the win must neither fight nor count: the step stays 1 and
                // the mission stays UnLocked.
                Story.TalkTo(player, "k11014");
                Story.Settle(player);
                Assert.Equal(1, M(2055).step);
                Assert.Equal((int)MissionState.UnLocked, M(2055).state);
                Assert.Empty(Debug.exceptions);
            }
        }
    }
}
