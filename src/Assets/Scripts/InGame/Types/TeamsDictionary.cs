/*
 * Serializable dictionary of Team records keyed by integer team id.
 */
using Assets.Scripts.Types;
using System;
using UnityEngine;

namespace Assets.Scripts.InGame.Types
{
    [System.Serializable]
    public class TeamsDictionary : SerializableDictionary<int, Team>
    {

    }
}
