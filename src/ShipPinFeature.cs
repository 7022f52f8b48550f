using System.Collections.Generic;
using HarmonyLib;

namespace MapAndMarkers
{
    /// <summary>
    /// Harmony patches for the Ship Pins feature.
    ///
    /// Patches:
    ///   Ship.Awake     — records a ship built or loaded
    ///   Ship.OnDestroy — forgets the ship and drops its pin
    /// </summary>
    internal static class ShipPatches
    {
        internal static readonly List<Ship> ActiveShips = new List<Ship>();

        [HarmonyPatch(typeof(Ship), "Awake")]
        [HarmonyPostfix]
        private static void AwakePostfix(Ship __instance)
        {
            ActiveShips.Add(__instance);
        }

        [HarmonyPatch(typeof(Ship), "OnDestroy")]
        [HarmonyPostfix]
        private static void OnDestroyPostfix(Ship __instance)
        {
            ActiveShips.Remove(__instance);
            ShipPinManager.RemoveShipPin(__instance);
        }
    }

    internal static class ShipPinManager
    {
        // Only the pins made here are moved or removed, so the player's own pins are never touched.
        private static readonly Dictionary<Ship, Minimap.PinData> _shipPins = new Dictionary<Ship, Minimap.PinData>();

        internal static void SyncAllActiveShips()
        {
            var minimap = Minimap.instance;
            if (minimap == null)
                return;

            foreach (var ship in ShipPatches.ActiveShips)
            {
                var position = ship.transform.position;
                // Ship pins are not saved with the player's map.
                if (!_shipPins.TryGetValue(ship, out var pin))
                    _shipPins[ship] = minimap.AddPin(position, MapAndMarkersPlugin.ShipPinIcon.Value, ship.m_name, false, false);
                // Small moves leave the pin where it is, so it doesn't jitter while the ship rocks.
                else if (MapAndMarkersPlugin.GroundDistance(pin.m_pos, position) >= MapAndMarkersPlugin.ShipUpdateDistanceThreshold.Value)
                {
                    pin.m_pos = position;
                    MinimapReflection.UpdateRequiredField?.SetValue(minimap, true);
                }
            }
        }

        internal static void RemoveShipPin(Ship ship)
        {
            if (!_shipPins.TryGetValue(ship, out var pin))
                return;
            _shipPins.Remove(ship);
            if (Minimap.instance != null)
                Minimap.instance.RemovePin(pin);
        }
    }
}
