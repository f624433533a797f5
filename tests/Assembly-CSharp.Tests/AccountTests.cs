/*
 * Drives the game's cloud account and cloud backup screens through their UI against a TestServer,
 * checks what the server's Store and the player's files hold afterwards, and checks the network
 * time, the input validators and OpLimit's waits. Start clears the cloud classes' statics through
 * NewProcess and then boots a Player, so each boot in a test begins like a fresh process. Passing
 * an existing Player to Start keeps its persistent folder, which acts as a relaunch on the same
 * device files. Until advances frames and also sleeps in real time, because the server replies on
 * its own threads. WaitBox and Accept match the confirmation box's body label against a
 * localization key exactly as the label shows it, and Accept then clicks the box's accept button.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading;
using GameServer;
using UnityEngine;
using Xunit;

namespace GameTests
{
    /// <summary>D6 accounts, D7 cloud backup and the network time, against the server stand-in each test starts;
    /// the input checks, OpLimit's waits and the device-change rules under them.</summary>
    public class AccountTests
    {
        /// <summary>
        /// Root of every UI path here; the constants below add a panel's root to it, and tests add
        /// child names to reach single widgets through Engine.Find.
        /// </summary>
        const string Panels = "UI Root/panels/";
        const string Box = Panels + "pnl_confirmation/root/";
        const string Login = Panels + "Panel_Login2/root/";
        const string Signup = Panels + "Panel_Signup/root/";
        const string Activate = Panels + "Panel_ActiveUser/root/";
        const string Reset = Panels + "Panel_ResetPsw/root/";
        const string Cloud = Panels + "Panel_DataOpt/root/";
        /// <summary>
        /// The one account every test uses; Prepared and the Store dictionaries key accounts,
        /// purchases and cloud records by this value.
        /// </summary>
        const string Email = "ash@example.com";

        /// <summary>An activated account, its cloud backup activated, and (when device is given) a cloud save bound to that device.</summary>
        static Store Prepared(bool purchased, string device = null)
        {
            // Builds a Store with one activated account. The optional purchase and cloud record
            // hang off the same key, so the server finds all three for one log-in.
            var store = new Store();
            store.Accounts[Email] = new Account { Id = "1", Email = Email, Password = "abc123", Activated = true };
            // With purchased false the Store holds no purchase record for the account; the test
            // that has its upload refused depends on that.
            if (purchased) store.Purchases[Email] = new Purchase { GameId = Application.identifier };
            if (device != null)
                store.Records[Email] = new CloudRecord { Id = "2", User = Email, GameId = Application.identifier, Device = MD5Hash.Get(device), Uploaded = "2026-01-02 03:04:05" };
            // LastId matches the highest Id given above, which is the cloud record's "2".
            store.LastId = 2;
            return store;
        }

        /// <summary>What a new process of the game starts with: the statics of the cloud classes back to their first values.</summary>
        static void NewProcess()
        {
            // The loop sets every public static property of UserDispatch and GameDataDispatch, int
            // ones to 0 and every other type to null, so a log-in or a loaded record from an
            // earlier boot does not carry over.
            Panel_SaveOrLoad.isOpenCloud = false;
            ItemPurchaseDispatcher.purchased = false;
            foreach (Type t in new[] { typeof(UserDispatch), typeof(GameDataDispatch) })
                foreach (PropertyInfo p in t.GetProperties(BindingFlags.Static | BindingFlags.Public))
                    p.SetValue(null, p.PropertyType == typeof(int) ? (object)0 : null);
            // Clears initClient's private static instance, so nothing from the previous boot stays
            // reachable through it.
            typeof(initClient).GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        }

        /// <summary>
        /// Without a player this creates a new one on a new folder; with one it resets the Engine
        /// and boots that same Player again, so files written before the reboot are still on disk.
        /// </summary>
        static Player Start(Player player = null)
        {
            NewProcess();
            if (player == null) player = new Player();
            else UnityEngine.Engine.Reset();
            player.Boot();
            return player;
        }

        /// <summary>Runs frames, in real time too (the server answers on its own threads), until the condition holds.</summary>
        static void Until(Player player, Func<bool> condition, string what, int sleep = 3)
        {
            // At most 3000 rounds of one frame plus a sleep (3 ms by default, so about 9 s of
            // sleeping) before the assert fails with the awaited thing and the current box text.
            for (int i = 0; i < 3000 && !condition(); i++)
            {
                player.Frames(1);
                Thread.Sleep(sleep);
            }
            Assert.True(condition(), "waited for " + what + "; box: " + BoxText());
            // Two more frames once the condition holds, so whatever the UI does in reaction to the
            // change has run before the test clicks on.
            player.Frames(2);
        }

        /// <summary>
        /// Find yields null for a path that does not resolve to an active object, so this also
        /// reports false for hidden panels.
        /// </summary>
        static bool Shown(string path) { return UnityEngine.Engine.Find(path) != null; }

        /// <summary>
        /// Null when no confirmation box is open, so a WaitBox for any key keeps waiting until a
        /// box exists.
        /// </summary>
        static string BoxText() { return Shown(Box + "labBody") ? Player.Label(Box + "labBody") : null; }

        static void WaitBox(Player player, string key) { Until(player, () => BoxText() == key, "box " + key + ", shown: " + BoxText()); }

        static void Accept(Player player, string key)
        {
            // A box with any other key is not accepted; the wait then times out with the wrong key
            // in the failure message.
            WaitBox(player, key);
            player.Click(Box + "btnAccept");
        }

        /// <summary>What a player does in an input: selects it, types, leaves it.</summary>
        static void Type(string path, string text)
        {
            // Setting the value between the two OnSelect notifications runs any handling tied to
            // entering and leaving the field, as it would for a real player.
            GameObject go = UnityEngine.Engine.Find(path);
            Assert.True(go != null, "no active " + path);
            UICamera.Notify(go, "OnSelect", true);
            go.GetComponent<UIInput>().value = text;
            UICamera.Notify(go, "OnSelect", false);
        }

        /// <summary>Title -> Continue -> the save panel's Cloud -> confirm: the log-in panel.</summary>
        static void OpenCloud(Player player)
        {
            player.Click(Panels + "Panel_Start/btnPanel/btnContinue");
            player.Click(Panels + "Panel_SaveOrLoad/root/btn_Cloud");
            // Leaves the log-in panel opening; callers wait for one of its buttons before touching
            // it.
            Accept(player, "k2123");
        }

        static void LogIn(Player player, string psw)
        {
            OpenCloud(player);
            // The panel appears only some frames after the confirmation is accepted, hence the
            // wait before typing.
            Until(player, () => Shown(Login + "btnLogin"), "log-in panel");
            Type(Login + "inputEmail", Email);
            Type(Login + "InputPsw", psw);
            player.Click(Login + "btnLogin");
        }

        /// <summary>
        /// For example UserFile(p, "DeviceKey") gives
        /// &lt;Persistent&gt;/Save/User/DeviceKey.unity3d.
        /// </summary>
        static string UserFile(Player player, string name) { return Path.Combine(player.Persistent, "Save", "User", name + ".unity3d"); }

        /// <summary>
        /// One run through the whole account cycle: a rejected sign-up, a valid one, a log-in
        /// refused before activation, activation with the server's code, a password reset, and then
        /// two relaunches showing that the old password fails and the new one opens the cloud panel
        /// and is saved locally.
        /// </summary>
        [Fact]
        public void D6_SignUpActivateLogInAndResetThePassword()
        {
            using (var server = new TestServer())
            using (Player player = Start())
            {
                OpenCloud(player);
                Until(player, () => Shown(Login + "btnSignup"), "log-in panel");
                player.Click(Login + "btnSignup");
                // The address has no @ and the two passwords differ, so both warnings must show
                // and no account may reach the server.
                Type(Signup + "inputEmail", "ash.example.com");
                Type(Signup + "InputPsw1", "abc123");
                Type(Signup + "InputPsw2", "abc124");
                player.Click(Signup + "btnSingUp");
                // The second warning's name, warm_psw2, is used as it stands in the scene.
                Assert.True(Shown(Signup + "warn_email") && Shown(Signup + "warm_psw2"));
                Assert.Equal("The e-mail address is not valid.", Player.Label(Signup + "warn_email"));
                Assert.Empty(server.Store.Accounts);

                Type(Signup + "inputEmail", Email);
                Type(Signup + "InputPsw2", "abc123");
                player.Click(Signup + "btnSingUp");
                Accept(player, "k2120");
                Until(player, () => Shown(Activate + "btnBack"), "activation panel");
                player.Click(Activate + "btnBack");
                Until(player, () => Shown(Login + "btnLogin"), "log-in panel");
                Type(Login + "inputEmail", Email);
                Type(Login + "InputPsw", "abc123");
                player.Click(Login + "btnLogin");
                Accept(player, "k2110");
                Until(player, () => Shown(Activate + "btnActiveUser"), "activation panel");
                // A log-in that only led to activation must not mark the cloud as open.
                Assert.False(Panel_SaveOrLoad.isOpenCloud);
                Type(Activate + "inputEmail", Email);
                Type(Activate + "InputPsw1", "abc123");
                // The activation code is read from the server under that label for this address,
                // since only the server knows it.
                Type(Activate + "InputActiveCode", server.Code("activation code", Email));
                player.Click(Activate + "btnActiveUser");
                Accept(player, "k2119");

                Until(player, () => Shown(Login + "btnResetPsw"), "log-in panel");
                player.Click(Login + "btnResetPsw");
                Type(Reset + "inputEmail", Email);
                player.Click(Reset + "btnRequestCode");
                Accept(player, "k2115");
                Type(Reset + "InputPsw1", "xyz789");
                Type(Reset + "InputPsw2", "xyz789");
                Type(Reset + "InputPswCode", server.Code("password reset code", Email));
                player.Click(Reset + "btnResetPsw");
                Accept(player, "k2118");
                Until(player, () => Shown(Login + "btnLogin"), "log-in panel");

                // Relaunch on the same folder: the reset password must now be the only one that
                // works.
                Start(player);
                LogIn(player, "abc123");
                Accept(player, "k2112");
                Start(player);
                LogIn(player, "xyz789");
                Until(player, () => Shown(Cloud + "lab_purchase"), "cloud panel");
                Assert.True(Panel_SaveOrLoad.isOpenCloud);
                UserAccount saved;
                // The saved account file is read with the Store's ZipCode passed for both key
                // arguments; it must hold the address and the new password.
                Assert.True(SaveOrLoad.Load2(UserFile(player, "UserAccount"), false, out saved, server.Store.ZipCode, server.Store.ZipCode));
                Assert.Equal(new[] { Email, "xyz789" }, new[] { saved.account, saved.psw });
                Assert.Empty(UnityEngine.Debug.exceptions);
            }
        }

        [Fact]
        public void D6_WithTheServerStoppedCloudShowsTheConnectionFailedTip()
        {
            using (var server = new TestServer())
            using (Player player = Start())
            {
                // With the server stopped before Cloud is chosen, the connection tip must appear
                // and the log-in panel must never open.
                server.Stop();
                OpenCloud(player);
                WaitBox(player, "k900026");
                Assert.False(Shown(Login + "btnLogin"));
            }
        }

        /// <summary>
        /// A first boot uploads a save from a purchased account. A second boot on a new folder
        /// first places a larger file where the download zip goes, then downloads.
        /// </summary>
        [Fact]
        public void D7_ALargerZipLeftFromAnEarlierTryDoesNotSpoilTheDownload()
        {
            using (var server = new TestServer(3, Prepared(true)))
            {
                using (Player player = Start())
                {
                    DataManager.I.SetDefaultData();
                    DataManager.I.InitConfig(PlayerType.Girl, "Serena", "Calem");
                    DataManager.I.SaveData("hero");
                    LogIn(player, "abc123");
                    Until(player, () => Shown(Cloud + "lab_purchase") && Player.Label(Cloud + "lab_purchase") == "k2151", "purchased");
                    player.Click(Cloud + "btnUpload");
                    Accept(player, "k2134");
                }

                using (Player player = Start())
                {
                    // 1 << 20 = 1,048,576 zero bytes, more than the uploaded save; after k2136 the
                    // path must hold no file at all.
                    File.WriteAllBytes(Path.Combine(player.Persistent, Email + ".zip"), new byte[1 << 20]);
                    LogIn(player, "abc123");
                    // The panel shows the record's Uploaded text only once it has fetched that
                    // record from the server, so matching it exactly means the download can start.
                    Until(player, () => Shown(Cloud + "lab_datetime") && Player.Label(Cloud + "lab_datetime") == server.Store.Records[Email].Uploaded, "upload time");
                    player.Click(Cloud + "btnDownload");
                    Accept(player, "k2137");
                    Accept(player, "k2136");
                    Assert.False(File.Exists(Path.Combine(player.Persistent, Email + ".zip")));
                }
            }
        }

        /// <summary>
        /// Without a purchase the upload gives k2154; buying through the lab_purchase label goes
        /// through k2155 and k2152 and changes the label to k2151, after which the upload succeeds
        /// and the server stores the zip and this device's hash. A new Player on a new folder then
        /// downloads, is asked to quit, and after a relaunch can load the restored save into the
        /// Play scene.
        /// </summary>
        [Fact]
        public void D7_ActivateUploadThenDownloadOnAFreshFolderBringsTheSaveBack()
        {
            using (var server = new TestServer(3, Prepared(false)))
            {
                using (Player player = Start())
                {
                    DataManager.I.SetDefaultData();
                    DataManager.I.InitConfig(PlayerType.Girl, "Serena", "Calem");
                    DataManager.I.SaveData("hero");
                    LogIn(player, "abc123");
                    Until(player, () => Shown(Cloud + "lab_purchase") && Player.Label(Cloud + "lab_purchase") == "k2150", "free version");
                    player.Click(Cloud + "btnUpload");
                    Accept(player, "k2154");
                    player.Click(Cloud + "lab_purchase");
                    Accept(player, "k2155");
                    Accept(player, "k2152");
                    Assert.Equal("k2151", Player.Label(Cloud + "lab_purchase"));

                    player.Click(Cloud + "btnUpload");
                    Accept(player, "k2134");
                    Assert.True(File.Exists(Path.Combine(server.folder, "zips", Email + ".zip")));
                    Assert.Equal(MD5Hash.Get(SystemInfo.deviceUniqueIdentifier), server.Store.Records[Email].Device);
                }

                using (Player player = Start())
                {
                    // On the new folder the start label reads k900053; after the download and
                    // relaunch it reads k900054.
                    Assert.Equal("k900053", Player.Label(Panels + "Panel_Start/lab_start"));
                    LogIn(player, "abc123");
                    Until(player, () => Shown(Cloud + "lab_datetime") && Player.Label(Cloud + "lab_datetime") == server.Store.Records[Email].Uploaded, "upload time");
                    player.Click(Cloud + "btnDownload");
                    Accept(player, "k2137");
                    Accept(player, "k2136");
                    // Finishing the download requests a quit; Start(player) below acts as the
                    // relaunch that follows.
                    Assert.True(UnityEngine.Engine.quitRequested);

                    Start(player);
                    Assert.Equal("k900054", Player.Label(Panels + "Panel_Start/lab_start"));
                    player.Click(Panels + "Panel_Start/btnPanel/btnContinue");
                    player.Click("load_Item(Clone)/btnLoad");
                    Accept(player, "k8281");
                    Until(player, () => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Play", "Play scene");
                    Assert.Equal("Serena", DataManager.I.currData.playerName);
                    Assert.Empty(UnityEngine.Debug.exceptions);
                }
            }
        }

        /// <summary>
        /// The record is already bound to this device and the label reads k2151, yet the server
        /// holds no purchase, so the upload must give k2135, no zip may arrive and the record's
        /// Uploaded text must stay as Prepared set it.
        /// </summary>
        [Fact]
        public void D7_WithoutTheServersPurchaseRecordAnUploadIsRefused()
        {
            using (var server = new TestServer(3, Prepared(false, SystemInfo.deviceUniqueIdentifier)))
            using (Player player = Start())
            {
                DataManager.I.SetDefaultData();
                DataManager.I.InitConfig(PlayerType.Girl, "Serena", "Calem");
                DataManager.I.SaveData("hero");
                LogIn(player, "abc123");
                // A non-empty lab_datetime means the panel has loaded the cloud record.
                Until(player, () => Shown(Cloud + "lab_purchase") && Player.Label(Cloud + "lab_datetime") != "", "cloud save");
                Assert.Equal("k2151", Player.Label(Cloud + "lab_purchase"));
                player.Click(Cloud + "btnUpload");
                Accept(player, "k2135");
                Assert.Empty(Directory.GetFiles(Path.Combine(server.folder, "zips")));
                Assert.Equal("2026-01-02 03:04:05", server.Store.Records[Email].Uploaded);
            }
        }

        /// <summary>
        /// The record is bound to "old-device" while the game runs as "new-device". Logging in
        /// writes a DeviceKey file, and after a relaunch loading a save is locked (k2149). A
        /// download then moves the record to the new device, counts one change and lists the old
        /// binding as discarded. A third device is then refused (k2144), and the first device gets
        /// k2168 when it uploads.
        /// </summary>
        [Fact]
        public void D7_ANewDeviceLocksLoadsUntilTheChangeIsMadeAndTheChangeLimitHolds()
        {
            using (var server = new TestServer(1, Prepared(true, "old-device")))
            {
                // The record hashes checked below follow this variable, so it sets the device id
                // each boot reports.
                Environment.SetEnvironmentVariable("UNITY_DEVICE_ID", "new-device");
                using (Player player = Start())
                {
                    DataManager.I.SetDefaultData();
                    DataManager.I.InitConfig(PlayerType.Girl, "Serena", "Calem");
                    DataManager.I.SaveData("hero");
                    LogIn(player, "abc123");
                    Until(player, () => File.Exists(UserFile(player, "DeviceKey")), "DeviceKey file");

                    Start(player);
                    player.Click(Panels + "Panel_Start/btnPanel/btnContinue");
                    player.Click("load_Item(Clone)/btnLoad");
                    WaitBox(player, "k2149");
                    player.Click(Box + "btnAccept");
                    player.Click(Panels + "Panel_SaveOrLoad/root/btn_Back");

                    LogIn(player, "abc123");
                    Until(player, () => Shown(Cloud + "btnDownload") && Player.Label(Cloud + "lab_datetime") != "", "cloud save");
                    player.Click(Cloud + "btnDownload");
                    Accept(player, "k2143");
                    Accept(player, "k2145");
                    CloudRecord record = server.Store.Records[Email];
                    // Changes is 1 after a single move to a new device.
                    Assert.Equal(new object[] { MD5Hash.Get("new-device"), 1 }, new object[] { record.Device, record.Changes });
                    // Discarded entries are the old device's hash with the game identifier
                    // appended.
                    Assert.Contains(MD5Hash.Get("old-device") + Application.identifier, server.Store.Discarded);
                }

                Environment.SetEnvironmentVariable("UNITY_DEVICE_ID", "third-device");
                using (Player player = Start())
                {
                    LogIn(player, "abc123");
                    Until(player, () => Shown(Cloud + "btnDownload") && Player.Label(Cloud + "lab_datetime") != "", "cloud save");
                    player.Click(Cloud + "btnDownload");
                    WaitBox(player, "k2144");
                    // A refused change leaves no DeviceKey file and the record stays on the device
                    // it had.
                    Assert.False(File.Exists(UserFile(player, "DeviceKey")));
                    Assert.Equal(MD5Hash.Get("new-device"), server.Store.Records[Email].Device);
                }

                Environment.SetEnvironmentVariable("UNITY_DEVICE_ID", "old-device");
                using (Player player = Start())
                {
                    DataManager.I.SetDefaultData();
                    DataManager.I.InitConfig(PlayerType.Girl, "Serena", "Calem");
                    DataManager.I.SaveData("hero");
                    LogIn(player, "abc123");
                    Until(player, () => Shown(Cloud + "lab_purchase"), "cloud panel");
                    player.Click(Cloud + "btnUpload");
                    WaitBox(player, "k2168");
                }
            }
        }

        /// <summary>
        /// The callback gets "0=" and a stamp while the server runs, and null once it has stopped.
        /// </summary>
        [Fact]
        public void NetworkTimeIsTheServersClockAndNullWithoutIt()
        {
            using (var server = new TestServer())
            using (Player player = Start())
            {
                // Starting from "" rather than null lets Until tell "no answer yet" apart from the
                // null answer expected further down.
                string stamp = "";
                DateTimeHelper.GetTimeStamp(s => stamp = s);
                // A 20 ms sleep allows up to 3000 × 20 = 60 s of real time for the first answer.
                Until(player, () => stamp != "", "network time", 20);
                // Thirteen digits is the length of a Unix time in milliseconds; Substring(2) below
                // drops the "0=" before converting.
                Assert.Matches(@"^0=\d{13}$", stamp);
                Assert.InRange((DateTimeHelper.GetWorldDate(stamp.Substring(2)) - DateTime.Now).TotalSeconds, -5, 5);

                server.Stop();
                stamp = "";
                DateTimeHelper.GetTimeStamp(s => stamp = s);
                Until(player, () => stamp != "", "no network time");
                Assert.Null(stamp);
            }
        }

        /// <summary>
        /// Pure checks on the validators first, then OpLimit inside a booted game so its throttling
        /// box can show.
        /// </summary>
        [Fact]
        public void AccountInputChecksAndOperationWaits()
        {
            Assert.True(Utils.EmailCheck("ash.k@mail.example.com"));
            foreach (string bad in new[] { "", "ash", "ash@", "@example.com", "ash@example", "a sh@example.com" })
                Assert.False(Utils.EmailCheck(bad), bad);
            // From these cases: letters mixed with digits, 6 to 16 characters, pass; 4 or 17
            // characters, letters only, digits only, a space or an underscore fail.
            Assert.True(Utils.isNumAndEnch("abc123") && Utils.isNumAndEnch("A1b2C3d4E5f6G7h8"));
            foreach (string bad in new[] { "abcdef", "123456", "ab12", "abc123abc123abc12", "abc 123", "abc_123" })
                Assert.False(Utils.isNumAndEnch(bad), bad);
            Assert.True(Utils.isNum("012345") && !Utils.isNum("12a456") && !Utils.isNum(""));

            using (Player player = Start())
            {
                player.Click(Panels + "Panel_Start/btnPanel/btnContinue");
                OpLimit limit = OpLimit.GetInstance;
                // The first Login check passes and starts the wait, the immediate second one is
                // limited and raises box k2162, and Upload keeps a wait of its own.
                Assert.False(limit.IsLimit(OpLimit.OpCode.Login));
                Assert.True(limit.IsLimit(OpLimit.OpCode.Login));
                WaitBox(player, "k2162");
                Assert.False(limit.IsLimit(OpLimit.OpCode.Upload));
                // Writing opLogin 10 units of GetTimeStamp2 in the past lets Login through, so its
                // wait is at most 10; opUpload 50 units back is still limited, so Upload's wait is
                // longer than 50.
                PlayerPrefs.SetString("opLogin", (long.Parse(limit.GetTimeStamp2()) - 10).ToString());
                Assert.False(limit.IsLimit(OpLimit.OpCode.Login));
                PlayerPrefs.SetString("opUpload", (long.Parse(limit.GetTimeStamp2()) - 50).ToString());
                Assert.True(limit.IsLimit(OpLimit.OpCode.Upload));
            }
        }
    }
}
