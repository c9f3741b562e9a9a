/*
 * Serializes and parses arrays with JsonUtility by wrapping them in an object whose single field
 * is Items, so JSON that is read back must have the form {"Items": [...]}.
 */
using System;
using UnityEngine;

public static class JsonUtilityArrays
{
    [Serializable]
    private class Wrapper<T> { public T[] Items; }

    public static T[] FromJson<T>(string json)
    {
        return JsonUtility.FromJson<Wrapper<T>>(json).Items;
    }

    public static string ToJson<T>(T[] array)
    {
        return JsonUtility.ToJson(new Wrapper<T> { Items = array });
    }

    public static string ToJson<T>(T[] array, bool prettyPrint)
    {
        return JsonUtility.ToJson(new Wrapper<T> { Items = array }, prettyPrint);
    }
}
