using System;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    [Serializable]
    public class Item
    {
        public string name;
        public int count;
    }

    [Fact]
    public void JsonArraysTravelAsItemsPlainAndPretty()
    {
        Item[] items = { new Item { name = "rope", count = 2 }, new Item { name = "hook", count = 1 } };

        string plain = JsonUtilityArrays.ToJson(items);
        string pretty = JsonUtilityArrays.ToJson(items, true);

        Assert.Equal("{\"Items\":[{\"name\":\"rope\",\"count\":2},{\"name\":\"hook\",\"count\":1}]}", plain);
        Assert.Contains("\n", pretty);
        foreach (string json in new[] { plain, pretty })
        {
            Item[] back = JsonUtilityArrays.FromJson<Item>(json);
            Assert.Equal(new[] { "rope", "hook" }, Array.ConvertAll(back, i => i.name));
            Assert.Equal(new[] { 2, 1 }, Array.ConvertAll(back, i => i.count));
        }
    }
}
