using System.Collections.Generic;
using HarmonyLib;
using UnityEngine;

namespace MapAndMarkers
{
    /// <summary>
    /// Harmony patches for the Auto Portal Pins feature. Each one only records the change and
    /// raises NeedsSync; the plug-in's Update runs the sync shortly after.
    ///
    /// Patches:
    ///   TeleportWorld.Awake     — a portal is built or loaded
    ///   TeleportWorld.SetText   — a portal is retagged
    ///   TeleportWorld.OnDestroy — a portal is removed
    /// </summary>
    internal static class PortalPatches
    {
        internal static bool NeedsSync;
        internal static readonly List<TeleportWorld> ActivePortals = new List<TeleportWorld>();

        [HarmonyPatch(typeof(TeleportWorld), "Awake")]
        [HarmonyPostfix]
        private static void AwakePostfix(TeleportWorld __instance)
        {
            ActivePortals.Add(__instance);
            NeedsSync = true;
        }

        [HarmonyPatch(typeof(TeleportWorld), "SetText")]
        [HarmonyPostfix]
        private static void SetTextPostfix()
        {
            NeedsSync = true;
        }

        [HarmonyPatch(typeof(TeleportWorld), "OnDestroy")]
        [HarmonyPostfix]
        private static void OnDestroyPostfix(TeleportWorld __instance)
        {
            ActivePortals.Remove(__instance);
            NeedsSync = true;
        }
    }

    internal static class PortalPinManager
    {
        // Only the pins made here are removed on a sync, so the player's own pins are never touched.
        private static readonly List<Minimap.PinData> _portalPins = new List<Minimap.PinData>();

        internal static void SyncActivePortals()
        {
            var minimap = Minimap.instance;
            if (minimap == null)
                return;

            foreach (var pin in _portalPins)
                minimap.RemovePin(pin);
            _portalPins.Clear();

            // Groups are chained: a portal within ClusterRadius of any member joins the group, so a
            // group can be wider than the radius.
            var ungrouped = new List<TeleportWorld>(PortalPatches.ActivePortals);
            while (ungrouped.Count > 0)
            {
                var group = new List<TeleportWorld> { ungrouped[0] };
                ungrouped.RemoveAt(0);
                for (int i = 0; i < group.Count; i++)
                {
                    var near = ungrouped.FindAll(p => MapAndMarkersPlugin.GroundDistance(p.transform.position, group[i].transform.position) <= MapAndMarkersPlugin.PortalClusterRadius.Value);
                    group.AddRange(near);
                    ungrouped.RemoveAll(near.Contains);
                }

                var centre = new Vector3(0f, 0f, 0f);
                foreach (var portal in group)
                {
                    centre.x += portal.transform.position.x / group.Count;
                    centre.y += portal.transform.position.y / group.Count;
                    centre.z += portal.transform.position.z / group.Count;
                }
                // Portal pins use the Icon4 type, so the panel's Portal eye hides them. They are not
                // saved with the player's map.
                _portalPins.Add(minimap.AddPin(centre, Minimap.PinType.Icon4, Label(group), false, false));
            }
        }

        private static string Label(List<TeleportWorld> group)
        {
            var tags = new List<string>();
            foreach (var portal in group)
            {
                string tag = portal.GetText();
                if (!string.IsNullOrEmpty(tag) && !tags.Contains(tag))
                    tags.Add(tag);
            }

            if (tags.Count == 0)
                return MapAndMarkersPlugin.UntaggedPortalLabel.Value;
            if (tags.Count <= MapAndMarkersPlugin.PortalMaxInlineLabels.Value)
                return string.Join(", ", tags);
            return string.Format(MapAndMarkersPlugin.PortalHubLabelFormat.Value, group.Count);
        }
    }
}
