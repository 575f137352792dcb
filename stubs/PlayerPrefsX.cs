// Stand-in for PlayerPrefsX, the PlayerPrefs utility script: booleans kept as ints in PlayerPrefs.
using UnityEngine;

public class PlayerPrefsX
{
    public static bool GetBool(string name, bool defaultValue)
    {
        return PlayerPrefs.HasKey(name) ? PlayerPrefs.GetInt(name) == 1 : defaultValue;
    }

    public static void SetBool(string name, bool value)
    {
        PlayerPrefs.SetInt(name, value ? 1 : 0);
    }
}
