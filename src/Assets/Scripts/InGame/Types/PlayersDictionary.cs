/*
 * Serializable dictionary of per-player data keyed by a long id.
 */
using Assets.Scripts.Types;
using System;
using UnityEngine;

namespace Assets.Scripts.InGame.Types
{
    [System.Serializable]
    public class PlayersDictionary : SerializableDictionary<long, TELMEVELPlayerData>
    {

    }
}
