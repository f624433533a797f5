using System.IO;
using Xunit;

namespace GameTests
{
    // TEMPORARY (not committed): writes the host's save for issue 23's try-out
    public class ZzBlendSave
    {
        [Fact]
        public void MakeSave()
        {
            using (var player = new Player())
            {
                player.Boot();
                DataManager dm = DataManager.I;
                dm.SetDefaultData();
                dm.InitConfig(PlayerType.Boy, "Ash", "Gary");
                GameData d = dm.currData;
                d.CapturePokemon(PokemonMgr.Instance.GetPokemonDataInDB(10160).RandomPokemon(20));
                d.mapType = MapAreaType.TM_Pasai; d.areaType = GameAreaType.PS_F1_A1; d.x = 112; d.y = 60; d.direction = RoleDir.up;
                // as Mission_M_61_2 leaves the game: the boatman k10070 in PS_F1_A1 carries M_62_1 (2140)
                Story.Reached(d, 2140, 2001, 2138, 2139);
                Story.Place(d, "k10070", MapAreaType.TM_Pasai, GameAreaType.PS_F1_A1, 112, 64, RoleDir.down, 2140);
                MonoSingleton<MissionManager>.Instance.SetData(d.missions, -1);
                dm.SaveData("M_62_1");
                string dir = "/tmp/blend-save";
                Directory.CreateDirectory(dir);
                foreach (string f in Directory.GetFiles(Path.Combine(player.Persistent, "Save"), "*.sav")) File.Copy(f, Path.Combine(dir, Path.GetFileName(f)), true);
            }
        }
    }
}
