// Stand-in for the EncryptedPlayerPrefs plugin: prefs with tamper detection. Each value is kept in
// the engine's PlayerPrefs as plain text under its key (ints and floats in invariant culture), and
// beside it, under key + "_check", a SHA-256 of a fixed salt, the key and that text. A value whose
// check is missing or does not match is corrupted; a key with neither value nor check is not.
// Reads return the stored value (or the default when the key is missing or unreadable) whether or
// not it is corrupted; only the Is*Corrupted calls judge it.
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public static class EncryptedPlayerPrefs
{
    const string CheckSuffix = "_check";
    const string Salt = "knights-prefs-stand-in-salt";

    public static void SetInt(string key, int value)
    {
        Store(key, value.ToString(CultureInfo.InvariantCulture));
    }

    public static int GetInt(string key, int defaultValue = 0)
    {
        int value;
        return PlayerPrefs.HasKey(key) && int.TryParse(PlayerPrefs.GetString(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
    }

    public static void SetFloat(string key, float value)
    {
        Store(key, value.ToString("R", CultureInfo.InvariantCulture));
    }

    public static float GetFloat(string key, float defaultValue = 0f)
    {
        float value;
        return PlayerPrefs.HasKey(key) && float.TryParse(PlayerPrefs.GetString(key), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
    }

    public static void SetString(string key, string value)
    {
        Store(key, value ?? string.Empty);
    }

    public static string GetString(string key, string defaultValue = "")
    {
        return PlayerPrefs.HasKey(key) ? PlayerPrefs.GetString(key) : defaultValue;
    }

    public static bool IsIntCorrupted(string key)
    {
        return IsCorrupted(key);
    }

    public static bool IsFloatCorrupted(string key)
    {
        return IsCorrupted(key);
    }

    public static bool IsStringCorrupted(string key)
    {
        return IsCorrupted(key);
    }

    static void Store(string key, string text)
    {
        PlayerPrefs.SetString(key, text);
        PlayerPrefs.SetString(key + CheckSuffix, Check(key, text));
    }

    // Corrupted: a value without its check, a check without its value, or a check that does not match
    // the value. Neither present (never written, or deleted) is not corrupted.
    static bool IsCorrupted(string key)
    {
        bool hasValue = PlayerPrefs.HasKey(key), hasCheck = PlayerPrefs.HasKey(key + CheckSuffix);
        if (!hasValue && !hasCheck) return false;
        if (hasValue != hasCheck) return true;
        return PlayerPrefs.GetString(key + CheckSuffix) != Check(key, PlayerPrefs.GetString(key));
    }

    static string Check(string key, string text)
    {
        return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(Salt + "\n" + key + "\n" + text)));
    }
}
