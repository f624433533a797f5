// Stand-in for the game's account/cloud server: what it keeps, in one JSON file (store.json in its data folder):
// accounts with their activation and reset codes, the "paid cloud" records, the cloud-save records with the bound
// device and its change count, the discarded devices, and the key of the users' files and cloud zips.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text.Json;

namespace GameServer
{
    public class Account
    {
        public string Id { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
        public bool Activated { get; set; }
        public string ActivationCode { get; set; }
        public string ResetCode { get; set; }
        public string Device { get; set; }
        public string DeviceModel { get; set; }
        public string System { get; set; }
        public string Language { get; set; }
        public string EncryptKey { get; set; }
        public string EncryptValue { get; set; }
    }

    public class Purchase
    {
        public string GameId { get; set; }
        public string Device { get; set; }
        public string Platform { get; set; }
        public string Version { get; set; }
    }

    public class CloudRecord
    {
        public string Id { get; set; }
        public string User { get; set; }
        public string GameId { get; set; }
        public string Device { get; set; }
        public int Changes { get; set; }
        public string Uploaded { get; set; }
    }

    public class Store
    {
        public string ZipCode { get; set; }
        public int LastId { get; set; }
        public Dictionary<string, Account> Accounts { get; set; } = new Dictionary<string, Account>();
        public Dictionary<string, Purchase> Purchases { get; set; } = new Dictionary<string, Purchase>();
        public Dictionary<string, CloudRecord> Records { get; set; } = new Dictionary<string, CloudRecord>();
        public List<string> Discarded { get; set; } = new List<string>();

        string file;

        /// <summary>The store of that folder, made (with a new zip key) the first time.</summary>
        public static Store Open(string folder)
        {
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, "store.json");
            Store s = File.Exists(path) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(path)) : new Store();
            s.file = path;
            if (s.ZipCode == null)
            {
                s.ZipCode = Convert.ToHexString(RandomNumberGenerator.GetBytes(12));
                s.Save();
            }
            return s;
        }

        public void Save()
        {
            File.WriteAllText(file, JsonSerializer.Serialize(this, new JsonSerializerOptions { WriteIndented = true }));
        }

        public string NextId()
        {
            LastId++;
            return LastId.ToString();
        }

        public static string Code()
        {
            return RandomNumberGenerator.GetInt32(0, 1000000).ToString("D6");
        }
    }
}
