// Stand-in for Anti-Cheat Toolkit's ObscuredPrefs: PlayerPrefs with key names and values XOR-ed with the crypto key and base64-encoded.
using System;
using System.Globalization;
using System.Text;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    /// <summary>
    /// The toolkit's ObscuredPrefs can lock saved data to a device and report altered values; this
    /// stub only XORs and base64-encodes text, so it detects no tampering.
    /// </summary>
    public static class ObscuredPrefs
    {
        private static string cryptoKey = "e806f6";

        public static void SetNewCryptoKey(string newKey)
        {
            cryptoKey = newKey;
        }

        private static string Encrypt(string text)
        {
            return Convert.ToBase64String(Xor(Encoding.UTF8.GetBytes(text)));
        }

        private static string Decrypt(string text)
        {
            try
            {
                return Encoding.UTF8.GetString(Xor(Convert.FromBase64String(text)));
            }
            catch (FormatException)
            {
                return null;
            }
        }

        private static byte[] Xor(byte[] data)
        {
            byte[] key = Encoding.UTF8.GetBytes(cryptoKey);
            for (int i = 0; i < data.Length && key.Length > 0; i++)
                data[i] ^= key[i % key.Length];
            return data;
        }

        private static string Read(string key)
        {
            string stored = PlayerPrefs.GetString(Encrypt(key), null);
            return string.IsNullOrEmpty(stored) ? null : Decrypt(stored);
        }

        private static void Write(string key, string value)
        {
            PlayerPrefs.SetString(Encrypt(key), Encrypt(value));
        }

        public static void SetString(string key, string value) { Write(key, value ?? ""); }
        public static string GetString(string key) { return Read(key) ?? ""; }

        public static void SetInt(string key, int value) { Write(key, value.ToString(CultureInfo.InvariantCulture)); }
        public static int GetInt(string key)
        {
            int value;
            return int.TryParse(Read(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : 0;
        }

        public static void SetLong(string key, long value) { Write(key, value.ToString(CultureInfo.InvariantCulture)); }
        public static long GetLong(string key)
        {
            long value;
            return long.TryParse(Read(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : 0;
        }

        public static void SetBool(string key, bool value) { Write(key, value ? "1" : "0"); }
        public static bool GetBool(string key, bool defaultValue)
        {
            string value = Read(key);
            return value == null ? defaultValue : value == "1";
        }

        public static bool HasKey(string key) { return PlayerPrefs.HasKey(Encrypt(key)); }
        public static void DeleteKey(string key) { PlayerPrefs.DeleteKey(Encrypt(key)); }
        public static void DeleteAll() { PlayerPrefs.DeleteAll(); }
        public static void Save() { PlayerPrefs.Save(); }
    }
}
