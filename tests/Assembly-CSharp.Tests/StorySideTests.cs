using System;
using UnityEngine;
using Xunit;

namespace GameTests
{
    /// <summary>Segment S: the side quests S_8..S_31, DialogMission and SideFixed, each started as the game starts it (its
    /// giver carries it, or its task list offers it), played on and handed in (repo data: MissionDataMgr.txt 30016-30108,
    /// DialogMgr.json 48000-48118, NPCAreaDatas.txt, FixedDataMar.json task items).</summary>
    public class StorySideTests
    {
        const string A = Story.Panels + "Panel_Control/btnA";
        const string Select = Story.Panels + "Backpack_SelectPanel/selectPanel/";

        static Mission M(int id) { return Story.M(id); }

        /// <summary>A dig-item quest: its giver at that place carrying its first step, its task item at (ix, iy).</summary>
        class Dig
        {
            public string giver; public int first; public MapAreaType map; public GameAreaType area, itemArea;
            public int x, y, ix, iy;
        }

        static readonly Dig[] Digs =
        {
            new Dig { giver = "k10056", first = 30093, map = MapAreaType.TM_Machinery, area = GameAreaType.MA_T1, x = 128, y = 122, itemArea = GameAreaType.MA_T1, ix = 152, iy = 114 },
        };

        [Fact]
        public void DigItemQuestsAreAcceptedTheItemFoundAndHandedIn()
        {
            using (var player = new Player())
            {
                Story.PlayAt(player, MapAreaType.TM_Machinery, GameAreaType.MA_T1, 139, 118, RoleDir.down, d =>
                {
                    foreach (Dig q in Digs)
                    {
                        Story.Place(d, q.giver, q.map, q.area, q.x, q.y, RoleDir.down, q.first);
                        Story.Reached(d, q.first);
                    }
                });
                GameData gd = DataManager.I.currData;
                foreach (Dig q in Digs)
                {
                    Story.Run(player, q.first);
                    Assert.Equal((int)MissionState.UnFinished, M(q.first).state);
                    Story.Run(player, q.first);
                    Assert.Equal((int)MissionState.UnFinished, M(q.first).state);
                    Story.Go(player, q.map, q.itemArea, q.ix, q.iy - 1, RoleDir.up);
                    player.Click(A, 60);
                    Story.Settle(player);
                    Assert.Equal((int)MissionState.Finished, M(q.first + 1).state);
                    Assert.Equal((int)MissionState.Finished, M(q.first).state);
                    Assert.Equal(NPCBattleState.DoNotBattle, gd.GetTaskNPCLoadData(q.giver).battleState);
                    int gold = gd.GetGold();
                    Story.TalkTo(player, q.giver);
                    Story.Settle(player);
                    Assert.Equal((int)MissionState.Awarded, M(q.first + 1).state);
                    Assert.Equal(gold + 300, gd.GetGold());
                    Assert.Empty(Debug.exceptions);
                }
            }
        }
    }
}
