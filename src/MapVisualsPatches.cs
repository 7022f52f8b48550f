using HarmonyLib;

namespace MapAndMarkers
{
    /// <summary>
    /// Harmony patches for the Map Visuals feature.
    ///
    /// Patches:
    ///   Minimap.Start  — attaches the Map Visuals panel to the large map component
    ///   Minimap.SetMapMode — re-applies state and refreshes the panel whenever
    ///                        the large map is opened
    /// </summary>
    internal static class MapVisualsPatches
    {
        [HarmonyPatch(typeof(Minimap), "Start")]
        [HarmonyPostfix]
        private static void StartPostfix(Minimap __instance)
        {
            // Created once per Minimap. The GetComponent check stops a second panel being added if
            // Start runs again.
            if (__instance == null)
                return;

            // With the feature off at Start, no panel exists, and the SetMapMode patch then finds
            // none and does nothing.
            if (!MapAndMarkersPlugin.MapVisualsEnabled.Value)
                return;

            var ui = __instance.GetComponent<MapVisualsUI>();
            if (ui == null)
            {
                ui = __instance.gameObject.AddComponent<MapVisualsUI>();
                ui.Initialize(__instance);
            }
        }

        [HarmonyPatch(typeof(Minimap), "SetMapMode")]
        [HarmonyPostfix]
        private static void SetMapModePostfix(Minimap __instance, Minimap.MapMode mode)
        {
            // Only opening the large map re-applies state. Other modes are ignored.
            if (mode != Minimap.MapMode.Large)
                return;

            if (!MapAndMarkersPlugin.MapVisualsEnabled.Value)
                return;

            var ui = __instance?.GetComponent<MapVisualsUI>();
            if (ui == null)
                return;

            // Stored settings are pushed onto the minimap every time the large map opens.
            ui.ApplyAllSettings();
            ui.RefreshUI();
        }
    }
}
