/*
 * Plays the Play scene's main menu through a Player, clicking GameObjects by their path under UI
 * Root/panels and checking what opens and closes through Engine.Find and Player.Label. Each test
 * starts its own Player, calls Play and ends by checking that Debug.exceptions is empty. The tests
 * cover each menu button's panel, folding and unfolding with its animation, the gift compensation
 * of a save, and the world map's lock on unvisited places.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace GameTests
{
    /// <summary>S7 main menu: Panel_Main on the Play scene, played as the host plays it (host/Scenes, repo data).</summary>
    public class MainMenuTests
    {
        const string Panels = "UI Root/panels/";
        /// <summary>
        /// Menu paths are relative to Panel_Main, so Menu + "btnShow" is "UI
        /// Root/panels/Panel_Main/btnShow".
        /// </summary>
        const string Menu = Panels + "Panel_Main/";

        [Fact]
        public void S7_TheMenuOpensEachPanelAndEachClosesBackToTheMap()
        {
            using (var player = new Player())
            {
                player.Play();
                player.Click(Menu + "btnActivities");
                Assert.Equal("k900078", Player.Label(Panels + "pnl_activities/btn/Label"));
                player.Click(Panels + "pnl_activities/btnAccept");
                // Engine.Find returning null means the panel has been removed, not just hidden.
                Assert.Null(Engine.Find(Panels + "pnl_activities"));

                // btnShow unfolds the menu. The folding test shows the animation is over within 30
                // frames, so the list buttons below can be clicked right away.
                player.Click(Menu + "btnShow", 30);
                // button, the panel it opens, a label that panel fills, its close button
                foreach (string[] b in new[]
                {
                    new[] { "verList0", "panel_Mall", "timeLbel", "btn_back" },
                    new[] { "verList1", "pnl_help", null, "btnBack" },
                    new[] { "verList2", "Panel_Achievement", "achiLabel", "closeBtn" },
                    new[] { "verList3", "Panel_SaveOrLoad", "root/lab_count", "root/btn_Back" },
                    new[] { "verList4", "Panel_lottery", "root/btn_gold_ten/lab_gold_ten", "root/btn_return" },
                    new[] { "verList5", "panel_Mall", "timeLbel", "btn_back" },
                    new[] { "horList0", "Panel_PersonalInformation", "playerNameLab1", "closeBtn" },
                    new[] { "horList1", "pnl_elves", "slots0/labName", "closeBtn" },
                    new[] { "horList2", "Panel_Backpack", "itemType", "btnReturn" },
                    new[] { "horList3", "pnl_mission", null, "closeBtn" },
                    new[] { "horList4", "Panel_Map", "areaName", "closeBtn" },
                })
                {
                    // The menu stays unfolded between rows, since each row closes only its own
                    // panel. verList0 and verList5 both open panel_Mall.
                    player.Click(Menu + b[0]);
                    Assert.True(Engine.Find(Panels + b[1]) != null, b[0] + " opens " + b[1]);
                    // A null label entry means that panel is only checked for opening and closing.
                    if (b[2] != null) Assert.NotEqual("", Player.Label(Panels + b[1] + "/" + b[2]));
                    player.Click(Panels + b[1] + "/" + b[3]);
                    Assert.True(Engine.Find(Panels + b[1]) == null, b[1] + " closes");
                }
                // blending and the dungeon are locked for a new hero: a message says so
                player.Click(Menu + "verList6");
                Assert.Equal("k1816", Player.Label(Panels + "pnl_confirmation/root/labBody"));
                // The box is accepted first so the next click reaches the menu and not the
                // confirmation.
                player.Click(Panels + "pnl_confirmation/root/btnAccept");
                player.Click(Menu + "verList7");
                Assert.Equal("k1840", Player.Label(Panels + "pnl_confirmation/root/labBody"));
                Assert.Empty(Debug.exceptions);
            }
        }

        [Fact]
        public void FoldingHidesTheControlsAndTheMenuIgnoresClicksWhileFoldedOrMoving()
        {
            using (var player = new Player())
            {
                player.Play();
                Panel_Main main = Panel_Main.Instance;
                // Play leaves the menu folded, and a click on a list button then opens nothing.
                Assert.True(main.IsFolding());
                player.Click(Menu + "verList1");
                Assert.Null(Engine.Find(Panels + "pnl_help"));
                // Folding when already folded starts no animation.
                main.TryFolding(true);
                Assert.False(main.PlayingFoldingAnim());

                main.TryFolding(false);
                Assert.False(main.IsFolding());
                Assert.True(main.PlayingFoldingAnim());
                Assert.Equal("Minus", main.showIcon.spriteName);
                Assert.Null(Engine.Find(Panels + "Panel_Control"));
                Assert.Null(Engine.Find(Menu + "btnActivities"));
                // A one-frame click during the animation is ignored: the menu stays unfolded.
                player.Click(Menu + "btnShow", 1);
                Assert.False(main.IsFolding());
                player.Frames(30);
                Assert.False(main.PlayingFoldingAnim());

                // Folding back brings back Panel_Control and btnActivities and switches the icon
                // to Plus.
                main.TryFolding(true);
                player.Frames(30);
                Assert.True(main.IsFolding());
                Assert.Equal("Plus", main.showIcon.spriteName);
                Assert.NotNull(Engine.Find(Panels + "Panel_Control"));
                Assert.NotNull(Engine.Find(Menu + "btnActivities"));
                Assert.Empty(Debug.exceptions);
            }
        }

        [Fact]
        public void ASaveHoldingGift1001IsCompensatedOnceAndTheGiftMarkShowsUntilThreeGiftsAreTaken()
        {
            using (var player = new Player())
            {
                // The gift is added to the save before it loads, so compensation runs on load.
                player.Play(d => d.GiftID.Add(1001));
                GameData data = DataManager.I.currData;
                Assert.True(data.Compensation);
                Assert.Equal(50000, data.GetGold());
                Assert.Equal(100000, (int)data.exp2);
                // Sprite3 is the gift mark on btnActivities.
                Assert.NotNull(Engine.Find(Menu + "btnActivities/Sprite3"));

                data.GiftID.Add(1000);
                data.GiftID.Add(1002);
                // Reloading Panel_Main reruns its load; with gifts 1000 to 1002 all taken the mark
                // is gone and the gold stays at 50000, so compensation is not paid twice.
                GameUIControl.Instance.DeletePanel(GameUIType.Panel_Main);
                GameUIControl.Instance.LoadUINoMaskNP(GameUIType.Panel_Main, go => { });
                player.Frames(5);
                Assert.Equal(50000, data.GetGold());
                Assert.Null(Engine.Find(Menu + "btnActivities/Sprite3"));
                Assert.Empty(Debug.exceptions);
            }
        }

        [Fact]
        public void TheWorldMapLocksTheWayToAPlaceUntilTheHeroHasBeenThere()
        {
            using (var player = new Player())
            {
                player.Play();
                player.Click(Menu + "btnShow", 30);
                player.Click(Menu + "horList4");
                Assert.Equal("k100001", Player.Label(Panels + "Panel_Map/areaName"));
                // A new hero has not been to the area shown, so the lock shows and the enter text
                // does not.
                Assert.NotNull(Engine.Find(Panels + "Panel_Map/lockIcon"));
                Assert.Null(Engine.Find(Panels + "Panel_Map/enterText"));
                player.Click(Panels + "Panel_Map/closeBtn");

                // SetArea records the visit; mapActAreas then lists WO_T1_H4_L1 before WO_T1.
                TransferManager.Instance.SetArea(MapAreaType.TM_Wood, GameAreaType.WO_T1);
                player.Click(Menu + "horList4");
                Assert.Null(Engine.Find(Panels + "Panel_Map/lockIcon"));
                Assert.NotNull(Engine.Find(Panels + "Panel_Map/enterText"));
                Assert.Equal(new[] { GameAreaType.WO_T1_H4_L1, GameAreaType.WO_T1 }, DataManager.I.currData.mapActAreas.ConvertAll(n => n.gameArea).ToArray());
                Assert.Empty(Debug.exceptions);
            }
        }
    }
}
