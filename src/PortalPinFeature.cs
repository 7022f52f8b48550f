using BepInEx.Configuration;
using HarmonyLib;
using UnityEngine;

namespace MapAndMarkers
{
    internal static class PortalPatches
    {
        internal static bool NeedsSync;
    }

    internal static class PortalPinManager
    {
        internal static void SyncActivePortals()
        {
        }
    }
}
