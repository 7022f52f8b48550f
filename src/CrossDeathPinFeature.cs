using BepInEx.Configuration;
using HarmonyLib;
using UnityEngine;

namespace MapAndMarkers
{
    internal static class CrossDeathPatches
    {
    }
}
