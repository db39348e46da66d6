/*
 * Serializable value record of one team's standings, points, roster and live-state counts.
 */
namespace Assets.Scripts.InGame.Types
{
    [System.Serializable]
    public struct Team
    {
        public int TeamId;
        public string Name;
        public string SName;
        public string Country;
        public int Base_PTS;
        public int PTS;
        public int Elims;
        public int Rank;
        /// <summary>
        /// Team is a struct, so copies share this dictionary reference while the numeric fields are
        /// copied.
        /// </summary>
        public PlayersDictionary players_dictionary;
        public int TotalDead;
        public int alive;
        public int knocked;
        public int dead;
        public int disconnected;
        public bool Eliminated;
    }

}
