/*
 * Extension helpers for the game. Two of them forward window add and remove notices to a
 * WindowTransition on the object and report whether one was found. The others parse ints with a
 * fallback and check JsonData for a key.
 */
using LitJson;
using UnityEngine;

public static class ExtentionMethods
{
    public static bool OnWindowLoad(this GameObject target)
    {
        var windowTransition = target.GetComponent<WindowTransition>();
        if (windowTransition != null)
        {
            windowTransition.OnWindowAdded();
            return true;
        }

        return false;
    }

    public static bool OnWindowRemove(this GameObject target)
    {
        var windowTransition = target.GetComponent<WindowTransition>();
        if (windowTransition != null)
        {
            windowTransition.OnWindowRemove();
            return true;
        }

        return false;
    }

    public static int TryParseInt(this string text, int defaultValue)
    {
        // "42" gives 42, while "4x" or null gives defaultValue.
        return int.TryParse(text, out int value) ? value : defaultValue;
    }

    // LitJson 0.19.0 names this ContainsKey; PersonalInfo asks Contains.
    public static bool Contains(this JsonData data, string key)
    {
        // IsObject is tested first, so array or scalar data returns false before ContainsKey is
        // reached.
        return data.IsObject && data.ContainsKey(key);
    }
}
