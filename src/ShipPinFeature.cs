using HarmonyLib;
using UnityEngine;

namespace MapAndMarkers
{
    internal static class ShipPatches
    {
    }

    internal static class ShipPinManager
    {
        internal static void SyncAllActiveShips()
        {
        }
    }
}
