/*
 * Settings loaded from JSON: the team list and a rank point table, with lookups by team id and by
 * placement.
 */
using System;
using System.Linq;

namespace Assets.Scripts.Types {
    [Serializable]
    public struct Settings {
        [Serializable]
        public struct TeamSettings
        {
#pragma warning disable IDE1006
            public int ID;
            public string Name;
            public string SName;
            public string Country;
#pragma warning restore IDE1006
        }

        public struct RankDataStruct
        {
            public string Place;
            public int Point;
        }


#pragma warning disable IDE1006
        public TeamSettings[] Teams;
        public RankDataStruct[] RankSchema;
#pragma warning restore IDE1006

        public TeamSettings GetTeamByID(int targetTeamID) {
            // With no match, this returns a default TeamSettings: ID 0 and null strings.
            return Teams.FirstOrDefault(team => team.ID == targetTeamID);
        }

        public int GetRankPointByPlace(int place) {
            // Places at or beyond the table length fall back to entry 0's points. With 10 entries,
            // place 12 scores RankSchema[0].Point.
            return (place >= RankSchema.Length) ? RankSchema[0].Point : RankSchema[place].Point;
        }
    }
}
