/*
 * Serializable per-player record of identity, team, position, health, live state and match
 * statistics, stored as the values of PlayersDictionary.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Types
{
    [System.Serializable]
    public struct TELMEVELPlayerData
    {
        public long uId;
        public string playerName;
        public string playerOpenId;
        public string picUrl;
        public bool showPicUrl;
        public int teamId;
        public string teamName;
        public string character;
        public bool isFiring;
        public bool bHasDied;
        public Vector3 location;
        public int health;
        public int healthMax;
        /// <summary>
        /// Plain int holding a LiveState value; SlotController compares it to LiveState.Dead cast
        /// to int, so the enum's order fixes its meaning.
        /// </summary>
        public int liveState;
        public int killNum;
        public int killNumBeforeDie;
        public long playerKey;
        public int gotAirDropNum;
        public int maxKillDistance;
        public int damage;
        public int killNumInVehicle;
        public int killNumByGrenade;
        public int rank;
        /// <summary>
        /// Read by SlotController: any non-dead player with this set starts the team's blue-circle
        /// tint.
        /// </summary>
        public bool isOutsideBlueCircle;
        public int inDamage;
        public int heal;
        public int headShotNum;
        public int survivalTime;
        public int driveDistance;
        public int marchDistance;
        public int assists;
        public int outsideBlueCircleTime;
        public int knockouts;
        public int rescueTimes;
        public int useSmokeGrenadeNum;
        public int useFragGrenadeNum;
        public int useBurnGrenadeNum;
        public int useFlashGrenadeNum;
    }

}
