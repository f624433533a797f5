using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace GameTests
{
    /// <summary>Plays story and side steps as a player does: a saved game placed anywhere, the hero walked next to the
    /// NPC that carries a step and the A button, then every dialog, box and story battle clicked on.</summary>
    public static class Story
    {
        public const string Panels = "UI Root/panels/";
        public const string Dialog = Panels + "pnl_dialog/root/";
        public const string Box = Panels + "pnl_confirmation/root/";
        public const string Fight = "Panel_Fighting/";

        public static Mission M(int id) { return MonoSingleton<MissionManager>.Instance.GetMission(id); }

        /// <summary>Play entered from a new hero's data (a level 20 starter in the party) and the loading screen gone.</summary>
        public static void Play(Player player, Action<GameData> data = null)
        {
            player.Play(d =>
            {
                // Added before the caller's changes, so those can alter or drop the starter.
                d.CapturePokemon(PokemonMgr.Instance.GetPokemonDataInDB(10160).RandomPokemon(20));
                if (data != null) data(d);
                // Set last, after the caller's changes, so the save is complete when it is read.
                HandleLoadScene.bLoadSave = true;
            });
            // Waits at most 300 frames for loading to end, without failing if it never does, then
            // 5 more frames.
            for (int i = 0; i < 300 && HandleLoadScene.bLoading; i++) player.Frames(1);
            player.Frames(5);
        }

        /// <summary>A saved game at that place, loaded: the hero stands there facing that way.</summary>
        public static void PlayAt(Player player, MapAreaType map, GameAreaType area, int x, int y, RoleDir dir, Action<GameData> more = null)
        {
            Play(player, d =>
            {
                d.mapType = map;
                d.areaType = area; d.x = x; d.y = y; d.direction = dir;
                if (more != null) more(d);
            });
        }

        /// <summary>In a save being made: the steps before (by id) handed in, that step open.</summary>
        public static void Reached(GameData d, int hashId, params int[] done)
        {
            // Earlier steps go in handed in, before the open step.
            foreach (int id in done) d.missions.Add(new MissionData { hashId = id, state = (int)MissionState.Awarded });
            d.missions.Add(new MissionData { hashId = hashId, state = (int)MissionState.UnLocked });
        }

        /// <summary>In a save being made: an NPC placed as a step's code places it, carrying that mission (0: none).</summary>
        public static NPCLoadData Place(GameData d, string key, MapAreaType map, GameAreaType area, int x, int y, RoleDir dir, int missionId)
        {
            // An entry already saved under that key is reused and its place overwritten, so each
            // key has one entry.
            NPCLoadData k = d.GetTaskNPCLoadData(key) ?? new NPCLoadData { key = key };
            k.mapType = map; k.areaType = area; k.x = x; k.y = y; k.dir = dir; k.usePositionSettings = true;
            k.loadState = LoadState.LoadAndActive;
            if (missionId != 0)
            {
                k.missionId = missionId;
                // Only a nonzero id sets the mission and the talk state. With 0, a reused entry
                // keeps whatever mission and battle state it already had.
                k.battleState = NPCBattleState.BattleAndSendMissionParam;
            }
            d.SetTaskNPCLoadData(k);
            return k;
        }

        /// <summary>The hero moved to that place (another area or map: the game's fast travel), facing that way.</summary>
        public static void Go(Player player, MapAreaType map, GameAreaType area, int x, int y, RoleDir dir)
        {
            if (TransferManager.Instance.currMapArea != map || TransferManager.Instance.currGameArea != area)
            {
                bool there = false;
                MapManager.Instance.FastTravel(new FastTravelPoint { mapArea = map, gameArea = area, roleDir = dir, x = x, y = y }, () => there = true);
                // Waits up to 900 frames for the arrival callback; 60 more frames let the new area
                // finish loading.
                for (int i = 0; i < 900 && !there; i++) player.Frames(1);
                Assert.True(there, "travelled to " + area);
                player.Frames(60);
            }
            // Runs in the same area too, so the hero always ends on the exact tile and facing.
            PlayerControl.Instance.SetRolePoint(x, y);
            PlayerControl.Instance.SetDirection(dir);
            player.Frames(2);
        }

        /// <summary>Walks next to that NPC (below it, facing up; else the other sides) and presses A.</summary>
        public static void TalkTo(Player player, string key)
        {
            NPCBase npc = RoleManager.Instance.GetNPCByNameKey(key);
            if (npc == null || !npc.gameObject.activeInHierarchy)
            {
                NPCLoadData ld = DataManager.I.currData.GetTaskNPCLoadData(key);
                Assert.True(ld != null, "no NPC " + key);
                // Not loaded yet: travels to the tile below its saved place, so its area loads,
                // then looks it up again.
                Go(player, ld.mapType, ld.areaType, ld.x, ld.y - 1, RoleDir.up);
                npc = RoleManager.Instance.GetNPCByNameKey(key);
            }
            Assert.True(npc != null && npc.gameObject.activeInHierarchy, "NPC " + key + " not on the map");
            // Placed again even after travel, so the hero is right below the NPC and facing it
            // when A is pressed.
            Go(player, TransferManager.Instance.currMapArea, TransferManager.Instance.currGameArea, npc.tX, npc.tY - 1, RoleDir.up);
            player.Click(Panels + "Panel_Control/btnA", 60);
        }

        /// <summary>The function of that place in the talking NPC's menu.</summary>
        public static void ClickFunction(Player player, int index)
        {
            UIDialogFunc[] funcs = Engine.Find(Dialog + "tabLeft").GetComponentsInChildren<UIDialogFunc>();
            // The index follows the order of the menu's children; one out of range throws.
            UICamera.Notify(funcs[index].labTitle.gameObject, "OnClick", null);
            player.Frames(40);
        }

        /// <summary>Clicks on whatever the story shows (dialogs, boxes, level-ups, a story battle fought with the first
        /// move and won) until the story has handed the controls back and nothing has shown for a while.</summary>
        public static void Settle(Player player, int rounds = 300)
        {
            string[] oks =
            {
                Box + "btnAccept", Fight + "winPanel/btnWin", "Panel_LevelUp/btnConfirm", Panels + "Panel_GetCeleMonsterData/root/btnAccept",
                Panels + "Panel_tutorial_Learner/root/ClickPanel"
            };
            int quiet = 0;
            // Ends after 10 quiet rounds in a row (at least 300 frames with nothing shown) or
            // after the round limit. Any click, story-held controls or a battle resets the count.
            for (int r = 0; r < rounds && quiet < 10; r++)
            {
                bool acted = false;
                if (Engine.Find(Panels + "pnl_dialog/root") != null && Engine.Find(Dialog + "btnNext") != null)
                {
                    player.Click(Dialog + "btnNext", 60);
                    acted = true;
                }
                foreach (string ok in oks)
                {
                    if (Engine.Find(ok) != null) { player.Click(ok, 60); acted = true; }
                }
                // the mall that the shop tutorial opened, closed once its tips are done
                if (Engine.Find(Panels + "Panel_tutorial_Learner") == null && Engine.Find(Panels + "panel_Mall/btn_back") != null) player.Click(Panels + "panel_Mall/btn_back", 60);
                if (MonoSingleton<BattleMgr>.Instance.battling && Engine.Find(Fight + "selectPanel/selNodes2") != null)
                {
                    player.Click(Fight + "selectPanel/selNodes2");
                    // The first move in the skill list; 400 frames lets the turn play out before
                    // the next look.
                    player.Click(Fight + "selectPanel/skillPanel/0", 400);
                    acted = true;
                }
                // the story holds the controls while its roles walk (GameUIControl.NotAllowControl)
                bool story = PlayerControl.Instance != null && PlayerControl.Instance.bAutomation;
                // A battle keeps the loop alive even when no button is shown, so a turn still
                // playing out never counts as quiet.
                if (acted || story || MonoSingleton<BattleMgr>.Instance.battling) quiet = 0; else quiet++;
                player.Frames(30);
            }
        }

        /// <summary>Runs that step as the game starts it: the NPC whose saved data carries it (and sends it on a talk) is
        /// talked to, or else its story tile is stepped on where the hero stands (as PlayerControl does: Go there first);
        /// then everything is clicked on.</summary>
        public static void Run(Player player, int hashId)
        {
            GameData gd = DataManager.I.currData;
            // Only an active NPC that sends its mission on a talk counts; otherwise the step must
            // start from a tile.
            NPCLoadData carrier = gd.taskNpcLoadData.Find(n => n.missionId == hashId && n.loadState == LoadState.LoadAndActive
                && n.battleState == NPCBattleState.BattleAndSendMissionParam);
            if (carrier != null)
            {
                TalkTo(player, carrier.key);
            }
            else
            {
                // When no tile names the step, StoryTile gives -1 and this check carries the
                // failure message.
                Assert.True(MapManager.Instance.CheckTaskEventData(StoryTile(hashId)), "nothing starts " + hashId);
            }
            Settle(player);
        }

        /// <summary>The story tile (TransferDatas.txt taskEventDatas) that names that mission.</summary>
        public static int StoryTile(int hashId)
        {
            // Read from the repository file on every call.
            var db = Newtonsoft.Json.Linq.JObject.Parse(System.IO.File.ReadAllText(System.IO.Path.Combine(Player.Repo, "Assets", "Resources", "TransferDatas.txt")));
            foreach (var t in db["taskEventDatas"])
                if (((Newtonsoft.Json.Linq.JArray)t["missionIds"]).ToObject<List<int>>().Contains(hashId)) return (int)t["eventID"];
            return -1;
        }

        /// <summary>Those steps are done (state 3 or 4) and nothing threw.</summary>
        public static void Done(params int[] ids)
        {
            foreach (int id in ids)
                Assert.True(M(id).state >= (int)MissionState.Finished, "step " + id + " " + M(id).GetType().Name + " ended in state " + M(id).state);
            // Any exception logged during the run fails the check.
            Assert.Empty(Debug.exceptions);
        }

        /// <summary>The hero stands there and the story tile under him runs, as PlayerControl does after a step; then
        /// everything is clicked on.</summary>
        public static void Tile(Player player, MapAreaType map, GameAreaType area, int x, int y)
        {
            Go(player, map, area, x, y, RoleDir.up);
            Assert.True(MapManager.Instance.CheckTaskEventData(MapManager.Instance.GetNodeEvent(x, y, 10)), "no story at " + x + "," + y);
            Settle(player);
        }

        /// <summary>The NPC's saved data carries that mission in that area and sends it on a talk.</summary>
        public static void Carries(string key, GameAreaType area, int missionId)
        {
            NPCLoadData ld = DataManager.I.currData.GetTaskNPCLoadData(key);
            Assert.Equal(area, ld.areaType);
            Assert.Equal(missionId, ld.missionId);
            Assert.Equal(NPCBattleState.BattleAndSendMissionParam, ld.battleState);
        }

        /// <summary>Holds the stick (as the host's press) until the hero has taken that many steps, or stands still.</summary>
        public static void Steps(Player player, RoleDir dir, int steps)
        {
            const string Stick = Panels + "Panel_Control/btnMove";
            // Only straight pushes; there are no diagonals.
            float dx = dir == RoleDir.right ? 100 : dir == RoleDir.left ? -100 : 0;
            float dy = dir == RoleDir.up ? 100 : dir == RoleDir.down ? -100 : 0;
            GameObject stick = Engine.Find(Stick);
            player.Press(Stick, 640 + dx, 360 + dy, 0, false);
            PlayerControl hero = PlayerControl.Instance;
            int x = hero.tX, y = hero.tY;
            // Stops once all steps are taken or 30 frames pass without a tile change. Each step
            // restarts the idle count.
            for (int idle = 0; steps > 0 && idle < 30; idle++)
            {
                player.Frames(1);
                if (hero.tX != x || hero.tY != y) { steps--; idle = 0; x = hero.tX; y = hero.tY; }
            }
            // released as the host's press releases it, though a layer change may have hidden the controls
            Input.ReleaseTouches();
            UICamera.Notify(stick, "OnPress", false);
            player.Frames(12);
        }

        /// <summary>Walks with the stick (Steps) until the hero stands on that x (left, right) or y (up, down); a wild
        /// battle on the way is fought (Settle).</summary>
        public static void WalkTo(Player player, RoleDir dir, int to)
        {
            // At most 10 tries. Each asks for the remaining distance, and a wild battle that
            // stopped the walk is fought first.
            for (int i = 0; i < 10; i++)
            {
                PlayerControl hero = PlayerControl.Instance;
                // Left and right compare x; up and down compare y.
                int at = dir == RoleDir.left || dir == RoleDir.right ? hero.tX : hero.tY;
                if (at == to) return;
                Steps(player, dir, Math.Abs(to - at));
                if (MonoSingleton<BattleMgr>.Instance.battling) Settle(player);
            }
            Assert.True(false, "walked " + dir + " to " + to + ", stopped at " + PlayerControl.Instance.tX + "," + PlayerControl.Instance.tY);
        }

        /// <summary>Runs each step in turn; after each it is done (state 3 or 4) and nothing threw.</summary>
        public static void RunAll(Player player, params int[] ids)
        {
            foreach (int id in ids)
            {
                Assert.True(M(id) != null, "no mission " + id);
                // A finished step is not run again.
                if (M(id).state < (int)MissionState.Finished) Run(player, id); // else the step before ran it at its end
                Assert.True(M(id).state >= (int)MissionState.Finished, "step " + id + " " + M(id).GetType().Name + " ended in state " + M(id).state);
                Assert.Empty(Debug.exceptions);
            }
        }
    }
}
