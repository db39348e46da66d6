/*
 * Checks the serializable dictionaries and Settings lookups in isolation: entries must come back
 * after a clear from what OnBeforeSerialize stored, array values included, and Settings must
 * answer unknown IDs and places with defaults.
 */
using Assets.Scripts.Types;
using UnityEngine;
using Xunit;

public class DataTests
{
    [Fact]
    public void DictionariesSurviveSerializationAndCopyFromReplaces()
    {
        var plain = new StringStringDictionary { ["a"] = "1", ["b"] = "2" };
        plain.OnBeforeSerialize();
        // Clearing between the two calls proves the entries are rebuilt from the serialized copy,
        // not kept in the live dictionary.
        plain.Clear();
        plain.OnAfterDeserialize();
        Assert.Equal("1", plain["a"]);
        Assert.Equal("2", plain["b"]);

        var stored = new StringColorArrayDictionary { ["x"] = new[] { Color.white } };
        stored.OnBeforeSerialize();
        stored.Clear();
        stored.OnAfterDeserialize();
        Assert.Equal(Color.white, Assert.Single(stored["x"]));

        // CopyFrom drops "a" and "b" rather than merging.
        plain.CopyFrom(new System.Collections.Generic.Dictionary<string, string> { ["c"] = "3" });
        Assert.Equal("3", Assert.Single(plain).Value);
    }

    [Fact]
    public void SettingsFallBackForUnknownTeamsAndPlaces()
    {
        var settings = new Settings
        {
            Teams = new[] { new Settings.TeamSettings { ID = 7, Name = "Seven" } },
            RankSchema = new[] { new Settings.RankDataStruct { Point = 0 }, new Settings.RankDataStruct { Point = 10 } }
        };
        Assert.Equal("Seven", settings.GetTeamByID(7).Name);
        Assert.Null(settings.GetTeamByID(8).Name);
        // Places index RankSchema directly: place 1 reads the second entry's 10, and place 5 lies
        // past both entries, so it yields 0.
        Assert.Equal(10, settings.GetRankPointByPlace(1));
        Assert.Equal(0, settings.GetRankPointByPlace(5));
    }
}
