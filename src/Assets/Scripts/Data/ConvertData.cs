/*
 * Base64 of the UTF-8 bytes stores any character as ASCII. LoadData reverses this and throws
 * FormatException on non-base64 input.
 */
using System;
using System.Text;

// Local save string <-> CPlayerData JSON (base64).
public static class ConvertData
{
    public static string SaveData(string json)
    {
        return Convert.ToBase64String(Encoding.UTF8.GetBytes(json));
    }

    public static string LoadData(string data)
    {
        return Encoding.UTF8.GetString(Convert.FromBase64String(data));
    }
}
