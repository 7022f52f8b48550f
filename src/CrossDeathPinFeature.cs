using System.Collections.Generic;
using HarmonyLib;
using UnityEngine;

namespace MapAndMarkers
{
    /// <summary>
    /// Harmony patches for the Cross Death Pin feature.
    ///
    /// Patches:
    ///   TombStone.TakeAllItems — crosses the nearest death pin when a headstone is cleared
    ///   Minimap.UpdatePins     — greys out every death pin except the latest uncrossed one
    /// </summary>
    internal static class CrossDeathPatches
    {
        private static readonly Color PastDeathColor = new Color(0.5f, 0.5f, 0.5f, 0.85f);

        [HarmonyPatch(typeof(TombStone), "TakeAllItems")]
        [HarmonyPrefix]
        private static void TakeAllItemsPrefix(TombStone __instance)
        {
            // Only a cleared headstone gets here. One that unloads is destroyed without this call.
            if (!MapAndMarkersPlugin.CrossDeathPinEnabled.Value || Minimap.instance == null)
                return;

            var pins = MinimapReflection.PinsField?.GetValue(Minimap.instance) as List<Minimap.PinData>;
            if (pins == null)
                return;

            // Crossed pins are skipped, so two headstones at one spot cross two different pins.
            Minimap.PinData nearest = null;
            float nearestDistance = MapAndMarkersPlugin.DeathMaxSearchRadius.Value;
            foreach (var pin in pins)
            {
                if (pin.m_type != Minimap.PinType.Death || pin.m_checked)
                    continue;
                float distance = MapAndMarkersPlugin.GroundDistance(pin.m_pos, __instance.transform.position);
                if (distance <= nearestDistance)
                {
                    nearestDistance = distance;
                    nearest = pin;
                }
            }

            if (nearest == null)
                return;

            nearest.m_checked = true;
            MinimapReflection.UpdateRequiredField?.SetValue(Minimap.instance, true);
        }

        [HarmonyPatch(typeof(Minimap), "UpdatePins")]
        [HarmonyPostfix]
        private static void UpdatePinsPostfix(Minimap __instance)
        {
            if (!MapAndMarkersPlugin.CrossDeathPinEnabled.Value || !MapAndMarkersPlugin.GreyOutPastDeaths.Value)
                return;

            var pins = MinimapReflection.PinsField?.GetValue(__instance) as List<Minimap.PinData>;
            if (pins == null)
                return;

            // m_deathPin is the latest death. It stays white until its headstone is cleared.
            var latest = MinimapReflection.DeathPinField?.GetValue(__instance) as Minimap.PinData;
            foreach (var pin in pins)
                if (pin.m_type == Minimap.PinType.Death && pin.m_iconElement != null)
                    pin.m_iconElement.color = pin == latest && !pin.m_checked ? Color.white : PastDeathColor;
        }
    }
}
