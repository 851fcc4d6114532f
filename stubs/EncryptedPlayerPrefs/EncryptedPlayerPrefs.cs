// Stands in for EncryptedPlayerPrefs (a community script over UnityEngine.PlayerPrefs). Each entry is stored
// under a hash of its name, its value XOR-obscured and sealed with an HMAC, both keyed with `keys`; a value that
// was changed outside (or stored with other keys, or as another type) reads back as the default.
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public static class EncryptedPlayerPrefs
{
    public static string[] keys;

    public static void SetInt(string key, int value) => Store(key, "i", value.ToString(CultureInfo.InvariantCulture));

    public static int GetInt(string key, int defaultValue = 0) =>
        Load(key, "i") is string text && int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out int value) ? value : defaultValue;

    public static void SetString(string key, string value) => Store(key, "s", value);

    public static string GetString(string key, string defaultValue = "") => Load(key, "s") ?? defaultValue;

    public static bool HasKey(string key) => PlayerPrefs.HasKey(StoredName(key));

    private static byte[] Secret => Encoding.UTF8.GetBytes(string.Join("\n", keys));

    private static string StoredName(string key) => Convert.ToHexString(HMACSHA256.HashData(Secret, Encoding.UTF8.GetBytes("name\n" + key)));

    private static void Store(string key, string type, string value)
    {
        byte[] plain = Encoding.UTF8.GetBytes(value);
        byte[] obscured = Xor(key, plain);
        PlayerPrefs.SetString(StoredName(key), Convert.ToBase64String(obscured) + ":" + Seal(key, type, plain));
    }

    // The value, or null when absent or when its seal does not match.
    private static string Load(string key, string type)
    {
        string name = StoredName(key);
        if (!PlayerPrefs.HasKey(name)) return null;
        string[] parts = PlayerPrefs.GetString(name).Split(':');
        if (parts.Length != 2) return null;
        try
        {
            byte[] plain = Xor(key, Convert.FromBase64String(parts[0]));
            return parts[1] == Seal(key, type, plain) ? Encoding.UTF8.GetString(plain) : null;
        }
        catch (FormatException)
        {
            return null;
        }
    }

    private static string Seal(string key, string type, byte[] plain) =>
        Convert.ToHexString(HMACSHA256.HashData(Secret, Encoding.UTF8.GetBytes("seal\n" + key + "\n" + type + "\n" + Convert.ToBase64String(plain))));

    // XOR with a key stream: HMAC(secret, key + block number), block after block.
    private static byte[] Xor(string key, byte[] data)
    {
        byte[] result = new byte[data.Length];
        for (int block = 0; block * 32 < data.Length; block++)
        {
            byte[] stream = HMACSHA256.HashData(Secret, Encoding.UTF8.GetBytes("xor\n" + key + "\n" + block));
            for (int i = block * 32; i < Math.Min(data.Length, block * 32 + 32); i++) result[i] = (byte)(data[i] ^ stream[i - block * 32]);
        }
        return result;
    }
}
