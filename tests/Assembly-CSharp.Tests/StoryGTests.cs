using UnityEngine;
using Xunit;

namespace GameTests
{
    /// <summary>Story segment G, M_68_2 (2149) .. M_79_2 (2167): the search for No.23-27 on the Soil map, the erosion and the
    /// peace island, the Wood field's girl, and the tower's doctor assistant (TM_Soil, WO_F2_A1, TM_weizi WZ_F1_A1).</summary>
    public class StoryGTests
    {
        static Mission M(int id) { return Story.M(id); }

        /// <summary>As M_66_1..M_68_1 leave the save (M_66_1's own writes): alimu, k10075 and the hidden dkl (his record
        /// still of another map) in the field SO_F1_A1, the dug item handed in, M_68_2 open.</summary>
        static void AfterM68_1(GameData d)
        {
            // Only 2145..2148 are marked done before 2149.
            Story.Reached(d, 2149, 2145, 2146, 2147, 2148);
            foreach (string key in new[] { "k10074", "k10007", "k10075" })
            {
                NPCLoadData ld = d.GetTaskNPCLoadData(key);
                // Only the area is changed here, so each NPC's map record stays as it was.
                ld.areaType = GameAreaType.SO_F1_A1;
                // Only k10007 is loaded inactive, because it must stay hidden until 2149's tile
                // brings it down.
                ld.loadState = key == "k10007" ? LoadState.LoadAndInactive : LoadState.LoadAndActive;
                // None of them starts a battle when talked to.
                ld.battleState = NPCBattleState.DoNotBattle;
            }
            // k10074 still carries 2147, as M_68_1 leaves it.
            d.GetTaskNPCLoadData("k10074").missionId = 2147;
        }

        /// <summary>The dialogs clicked on until the story battle starts, then the first move used until the battle is lost.</summary>
        static void Lose(Player player)
        {
            // This clicks through at most 40 dialog rounds until the battle starts, then plays at
            // most 20 turns with the first move until the lose panel shows.
            for (int i = 0; i < 40 && !MonoSingleton<BattleMgr>.Instance.battling; i++)
            {
                if (Engine.Find(Story.Dialog + "btnNext") != null) player.Click(Story.Dialog + "btnNext", 60); else player.Frames(30);
            }
            for (int i = 0; i < 20 && Engine.Find(Story.Fight + "losePanel") == null; i++)
            {
                if (Engine.Find(Story.Fight + "selectPanel/selNodes2") == null) { player.Frames(30); continue; }
                player.Click(Story.Fight + "selectPanel/selNodes2");
                player.Click(Story.Fight + "selectPanel/skillPanel/0", 400);
            }
            player.Click(Story.Fight + "losePanel/btnLose", 300);
        }

        /// <summary>The party: one weak Pokemon, nearly down.</summary>
        static void Weak(GameData d)
        {
            d.pokemons.Clear();
            // RandomPokemon(2) here, against RandomPokemon(20) in the erosion test, is what makes
            // one team weak and the other strong.
            d.CapturePokemon(PokemonMgr.Instance.GetPokemonDataInDB(10160).RandomPokemon(2));
            d.GetPokemon(0).hp = 1;
        }

        [Fact]
        public void G_M_68_2_To_M_79_2_TheSoilSearchTheErosionAndTheAssistantHandOnToTheRival()
        {
            using (var player = new Player())
            {
                Story.PlayAt(player, MapAreaType.TM_Soil, GameAreaType.SO_F1_A1, 113, 34, RoleDir.up, AfterM68_1);
                GameData gd = DataManager.I.currData;

                // M_68_2: dkl comes down to the hero on the field's tile, is fought and leaves; alimu, then k10075.. carry the search
                Story.Tile(player, MapAreaType.TM_Soil, GameAreaType.SO_F1_A1, 113, 35);
                Story.Done(2149);
                // After 2149, dkl k10007 no longer loads.
                Assert.Equal(LoadState.DoNotLoad, gd.GetTaskNPCLoadData("k10007").loadState);
                Story.RunAll(player, 2150, 2151, 2152, 2153);

                // M_72_1: the item that M_71_1 buried in SO_F1_A1 is dug up and the box confirmed
                Story.Go(player, MapAreaType.TM_Soil, GameAreaType.SO_F1_A1, 115, 39, RoleDir.up);
                player.Click(Story.Panels + "Panel_Control/btnA", 60);
                Story.Settle(player);
                // The check is ">= Finished", so 2154 may already have moved past Finished.
                Assert.True(M(2154).state >= (int)MissionState.Finished);

                // M_72_2: dkl waits in SO_F2_A1 (M_71_1 sent him there); then the erosion, the island and the girl in WO_F2_A1
                Story.Tile(player, MapAreaType.TM_Soil, GameAreaType.SO_F2_A1, 210, 30);
                Story.Done(2155);
                Story.RunAll(player, 2156, 2157, 2158, 2159, 2160);
                // sinke k10054 (his record still of the tower's map) waits in the island's house, where the hero walks in
                Story.Go(player, MapAreaType.TM_Soil, GameAreaType.SO_HI_H1_L2, 120, 205, RoleDir.up);
                Story.RunAll(player, 2161, 2162, 2163, 2164, 2165, 2166);

                // M_79_2: the assistant on the tower's first floor, reached by the story tile six below him
                NPCLoadData assistant = gd.GetTaskNPCLoadData("k16001");
                Assert.Equal(2167, assistant.missionId);
                // The story tile is six rows below the assistant: assistant.y - 6.
                Story.Tile(player, assistant.mapType, assistant.areaType, assistant.x, assistant.y - 6);
                Story.Done(2167);
                // The 200 frames let the handoff to 2168 settle before it is checked.
                player.Frames(200);

                Assert.Equal((int)MissionState.UnLocked, M(2168).state);
                // Segment H starts from the rival k10004 in FT_T1 carrying 2168.
                Story.Carries("k10004", GameAreaType.FT_T1, 2168);
                Assert.Empty(Debug.exceptions);
            }
        }

        [Fact]
        public void G_M_68_2_LostToDklTheTeamIsHealedAndTheSearchGoesOn()
        {
            using (var player = new Player())
            {
                Story.PlayAt(player, MapAreaType.TM_Soil, GameAreaType.SO_F1_A1, 113, 34, RoleDir.up, d => { AfterM68_1(d); Weak(d); });
                GameData gd = DataManager.I.currData;
                Story.Go(player, MapAreaType.TM_Soil, GameAreaType.SO_F1_A1, 113, 35, RoleDir.up);
                // This first confirms that the tile's event at 113,35 starts 2149.
                Assert.True(MapManager.Instance.CheckTaskEventData(MapManager.Instance.GetNodeEvent(113, 35, 10)));
                Lose(player);
                // After losing, the team is back at full health.
                Assert.Equal((int)gd.GetPokemon(0).GetMaxHealth(), (int)gd.GetPokemon(0).hp);
                Assert.Contains("dlg_47002_0", Player.Label(Story.Dialog + "leftRoot/labLeftDialog"));
                Story.Settle(player);
                // The search goes on even though the battle was lost: 2149 is finished, and k10074
                // carries 2150.
                Assert.Equal((int)MissionState.Finished, M(2149).state);
                Assert.Equal(2150, gd.GetTaskNPCLoadData("k10074").missionId);
                Assert.Empty(Debug.exceptions);
            }
        }

        [Fact]
        public void G_M_73_1_ALostErosionBattleLeavesTheStepOpenAndIsFoughtAgain()
        {
            using (var player = new Player())
            {
                // as M_72_3 leaves it: houtu k10078 in the dark house SO_T1_H7_L1 carries M_73_1; the team weak
                Story.PlayAt(player, MapAreaType.TM_Soil, GameAreaType.SO_T1_H7_L1, 90, 205, RoleDir.up, d =>
                {
                    Story.Reached(d, 2157, 2156);
                    // The hero starts at 90,205 and houtu at 90,210; FinishM makes talking to him
                    // run the step's battle.
                    Story.Place(d, "k10078", MapAreaType.TM_Soil, GameAreaType.SO_T1_H7_L1, 90, 210, RoleDir.down, 2157).taskSignType = TaskSignType.FinishM;
                    Weak(d);
                });
                GameData gd = DataManager.I.currData;
                Story.TalkTo(player, "k10078");
                Lose(player);
                // A loss leaves 2157 open, and houtu still carries it with FinishM, ready to be
                // fought again.
                Assert.Equal((int)MissionState.UnLocked, M(2157).state);
                Assert.Equal(TaskSignType.FinishM, gd.GetTaskNPCLoadData("k10078").taskSignType);
                Assert.Equal(2157, gd.GetTaskNPCLoadData("k10078").missionId);

                // stronger now, the hero talks to him again and wins: the house lights up, k15022 on the island carries M_74_1
                gd.pokemons.Clear();
                // The team is replaced rather than healed, so the rematch is won.
                gd.CapturePokemon(PokemonMgr.Instance.GetPokemonDataInDB(10160).RandomPokemon(20));
                Story.Run(player, 2157);
                Assert.Equal((int)MissionState.Finished, M(2157).state);
                Assert.Equal(2158, gd.GetTaskNPCLoadData("k15022").missionId);
                // A win sets the house's light-mask scale to 1.5.
                Assert.Equal(1.5f, gd.GetLMaskActNode((int)GameAreaType.SO_T1_H7_L1).lmScale);
                Assert.Empty(Debug.exceptions);
            }
        }

        [Fact]
        public void G_M_71_1_AdiliTalkedToAgainAfterTheDigDoesNotBuryTheItemAgain()
        {
            using (var player = new Player())
            {
                // as M_70_1 leaves it: adili k10077 in the town SO_T1 carries M_71_1
                Story.PlayAt(player, MapAreaType.TM_Soil, GameAreaType.SO_T1, 130, 120, RoleDir.up, d =>
                {
                    Story.Reached(d, 2153, 2152);
                    Story.Place(d, "k10077", MapAreaType.TM_Soil, GameAreaType.SO_T1, 130, 130, RoleDir.down, 2153);
                });
                GameData gd = DataManager.I.currData;
                Story.Run(player, 2153);
                Story.Go(player, MapAreaType.TM_Soil, GameAreaType.SO_F1_A1, 115, 39, RoleDir.up);
                player.Click(Story.Panels + "Panel_Control/btnA", 60);
                Story.Settle(player);
                // Digging up the item finishes 2154.
                Assert.Equal((int)MissionState.Finished, M(2154).state);

                Story.TalkTo(player, "k10077");
                Story.Settle(player);
                // Talking to adili again must leave the dug item unloaded, so it is not buried a
                // second time.
                Assert.Equal(LoadState.DoNotLoad, gd.GetItemLoadData(2, MapAreaType.TM_Soil, GameAreaType.SO_F1_A1).loadState);
                Assert.Empty(Debug.exceptions);
            }
        }
    }
}
