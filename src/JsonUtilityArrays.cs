using System;
using UnityEngine;

public static class JsonUtilityArrays
{
    /// <summary>
    /// JsonUtility cannot read or write a bare array, so arrays travel as {"Items":[...]}.
    /// </summary>
    [Serializable]
    private class Wrapper<T> { public T[] Items; }

    public static T[] FromJson<T>(string json)
    {
        return JsonUtility.FromJson<Wrapper<T>>(json).Items;
    }

    public static string ToJson<T>(T[] array)
    {
        var w = new Wrapper<T> { Items = array };
        return JsonUtility.ToJson(w);
    }

    public static string ToJson<T>(T[] array, bool prettyPrint)
    {
        var w = new Wrapper<T> { Items = array };
        return JsonUtility.ToJson(w, prettyPrint);
    }
}
