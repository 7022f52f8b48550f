/*
 * Sets up the plug-in. Awake binds every setting into the static ConfigEntry fields that the patch
 * classes read, then applies the Harmony patches of the four features. Update drives two periodic
 * syncs from unscaled frame time: portal pins are rebuilt 0.35 s after NeedsSync is first raised,
 * and ship pins are resynced every 1.5 s while that feature is enabled. OnDestroy removes the
 * patches again. GroundDistance is the shared horizontal distance used to match cleared headstones
 * to death pins and to group nearby portals.
 */
using System.Collections.Generic;
using BepInEx;
using BepInEx.Configuration;
using HarmonyLib;

namespace MapAndMarkers
{
    /// <summary>
    /// Map And Markers QoL plugin root class.
    /// </summary>
    [BepInPlugin(PluginGuid, PluginName, PluginVersion)]
    public class MapAndMarkersPlugin : BaseUnityPlugin
    {
        // Plugin Metadata
        public const string PluginGuid = "com.norberex.mapandmarkers";
        public const string PluginName = "Map And Markers QoL";
        public const string PluginVersion = "1.0.15";

        // Map Visuals settings
        internal static ConfigEntry<bool> MapVisualsEnabled = null;
        internal static ConfigEntry<PinTextMode> TextMode = null;
        internal static ConfigEntry<bool> PanelExpanded = null;
        /// <summary>
        /// Filled in Awake with one key per pin type listed in MarkerGroups, so types not listed
        /// there get no key. Several types can map to the same entry object.
        /// </summary>
        internal static readonly Dictionary<Minimap.PinType, ConfigEntry<bool>> PinVisibilityConfigs = new Dictionary<Minimap.PinType, ConfigEntry<bool>>();

        /// <summary>
        /// Each label yields one config key, "Show_" plus the label, in section
        /// 1_MapVisuals_Markers. Every type in a group shares that one switch: Show_Quest toggles
        /// Hildir1, Hildir2 and Hildir3 together.
        /// </summary>
        internal static readonly (string Label, Minimap.PinType[] Types)[] MarkerGroups = new[]
        {
            ("Fire", new[] { Minimap.PinType.Icon0 }),
            ("House", new[] { Minimap.PinType.Icon1 }),
            ("Hammer", new[] { Minimap.PinType.Icon2 }),
            ("Dot", new[] { Minimap.PinType.Icon3 }),
            ("Portal", new[] { Minimap.PinType.Icon4 }),
            ("Death", new[] { Minimap.PinType.Death }),
            ("Bed", new[] { Minimap.PinType.Bed }),
            ("Boss", new[] { Minimap.PinType.Boss }),
            ("Player", new[] { Minimap.PinType.Player }),
            ("Quest", new[] { Minimap.PinType.Hildir1, Minimap.PinType.Hildir2, Minimap.PinType.Hildir3 })
        };

        // Cross Death Pin settings
        internal static ConfigEntry<bool> CrossDeathPinEnabled = null;
        internal static ConfigEntry<float> DeathMaxSearchRadius = null;
        internal static ConfigEntry<bool> GreyOutPastDeaths = null;

        // Auto Portal Pins settings
        internal static ConfigEntry<bool> AutoPortalPinsEnabled = null;
        internal static ConfigEntry<float> PortalClusterRadius = null;
        internal static ConfigEntry<int> PortalMaxInlineLabels = null;
        internal static ConfigEntry<string> PortalHubLabelFormat = null;
        internal static ConfigEntry<string> UntaggedPortalLabel = null;

        // Ship Pins settings
        internal static ConfigEntry<bool> ShipPinsEnabled = null;
        internal static ConfigEntry<Minimap.PinType> ShipPinIcon = null;
        internal static ConfigEntry<float> ShipUpdateDistanceThreshold = null;

        private Harmony _harmony;
        private float _portalSyncTimer = 0f;
        private float _shipUpdateTimer = 0f;

        private void Awake()
        {
            // Map Visuals configuration
            MapVisualsEnabled = Config.Bind("1_MapVisuals", "Enabled", true, "Enable in-map marker text & filter panel.");
            TextMode = Config.Bind("1_MapVisuals", "MarkerTextMode", PinTextMode.Vanilla, "Marker text mode: Vanilla, AlwaysShow, or AlwaysHide.");
            PanelExpanded = Config.Bind("1_MapVisuals", "PanelExpanded", true, "Start Map Visuals panel expanded on large map.");

            foreach (var (label, types) in MarkerGroups)
            {
                var configEntry = Config.Bind("1_MapVisuals_Markers", "Show_" + label, true, "Show " + label + " markers.");
                foreach (Minimap.PinType type in types)
                {
                    // The indexer overwrites, so a type listed in two groups would keep the later
                    // group's entry. The shown table lists each type once.
                    PinVisibilityConfigs[type] = configEntry;
                }
            }

            // Cross Death Pin configuration
            CrossDeathPinEnabled = Config.Bind("2_CrossDeathPin", "Enabled", true, "Auto-cross death pins when headstones are cleared and grey out past death markers.");
            // The patch starts its nearest-pin search at this value, so a death pin farther than
            // 50 m on the ground plane from a cleared headstone is never crossed.
            DeathMaxSearchRadius = Config.Bind("2_CrossDeathPin", "MaxSearchRadius", 50f, "Max horizontal distance (m) to match cleared headstone to death pin.");
            GreyOutPastDeaths = Config.Bind("2_CrossDeathPin", "GreyOutPastDeaths", true, "Keep only your latest unrecovered death marker bright white; grey out older/crossed ones.");

            // Auto Portal Pins configuration
            AutoPortalPinsEnabled = Config.Bind("3_AutoPortalPins", "Enabled", true, "Auto-pin portals on the map with clustering to prevent base clutter.");
            // Grouping chains through members. With the default 25 m, two portals 40 m apart share
            // one pin if a third lies within 25 m of each.
            PortalClusterRadius = Config.Bind("3_AutoPortalPins", "ClusterRadius", 25f, "Portals within this horizontal distance (m) are grouped into one pin.");
            // With the default 2, tags "Home" and "Mine" show as "Home, Mine". Three distinct tags
            // switch to the hub format, whose {0} is the number of portals in the group, not the
            // number of tags.
            PortalMaxInlineLabels = Config.Bind("3_AutoPortalPins", "MaxInlineLabels", 2, "List portal tags inline up to this count; above this, use HubLabelFormat.");
            PortalHubLabelFormat = Config.Bind("3_AutoPortalPins", "HubLabelFormat", "Portal Hub ({0})", "Label format for clustered base hubs.");
            UntaggedPortalLabel = Config.Bind("3_AutoPortalPins", "UntaggedPortalLabel", "Portal", "Label for an untagged single portal.");

            // Ship Pins configuration
            ShipPinsEnabled = Config.Bind("4_ShipPins", "Enabled", true, "Automatically pin ships on the map and update as you sail.");
            ShipPinIcon = Config.Bind("4_ShipPins", "ShipPinIcon", Minimap.PinType.Icon3, "Map pin icon type for ships.");
            ShipUpdateDistanceThreshold = Config.Bind("4_ShipPins", "UpdateDistanceThreshold", 8f, "Minimum distance (m) a ship moves before updating its pin.");

            // Plugin Patching
            _harmony = new Harmony(PluginGuid);
            _harmony.PatchAll(typeof(MapVisualsPatches));
            _harmony.PatchAll(typeof(CrossDeathPatches));
            _harmony.PatchAll(typeof(PortalPatches));
            _harmony.PatchAll(typeof(ShipPatches));

            Logger.LogInfo("Map And Markers QoL v" + PluginVersion + " loaded.");
        }

        private void Update()
        {
            // PORTAL SYNC (KEEPING PORTAL PINS CLUSTERING WHILE WORLD ADDS DYNAMICALLY)
            if (AutoPortalPinsEnabled.Value && PortalPatches.NeedsSync)
            {
                // Unscaled time keeps the wait counting while Time.timeScale is 0. The timer only
                // advances while a sync is pending, and later changes do not restart it, so a
                // burst of portal loads is handled by one sync 0.35 s after the first change.
                _portalSyncTimer += UnityEngine.Time.unscaledDeltaTime;
                if (_portalSyncTimer >= 0.35f)
                {
                    _portalSyncTimer = 0f;
                    // The flag is cleared before syncing, so any change raised afterwards starts a
                    // new 0.35 s wait from a zeroed timer.
                    PortalPatches.NeedsSync = false;
                    PortalPinManager.SyncActivePortals();
                }
            }

            // SHIP SYNC
            if (ShipPinsEnabled.Value)
            {
                // This runs whenever ship pins are enabled, whether or not anything moved. At 60
                // fps that is one sync about every 90 frames.
                _shipUpdateTimer += UnityEngine.Time.unscaledDeltaTime;
                if (_shipUpdateTimer >= 1.5f)
                {
                    _shipUpdateTimer = 0f;
                    ShipPinManager.SyncAllActiveShips();
                }
            }
        }

        private void OnDestroy()
        {
            // _harmony is still null if Awake stopped before creating it.
            _harmony?.UnpatchSelf();
        }

        /// <summary>
        /// Distance on the ground plane: x and z only, so height differences don't count.
        /// </summary>
        internal static float GroundDistance(UnityEngine.Vector3 a, UnityEngine.Vector3 b)
        {
            // Height is ignored. For example, (0, 10, 0) and (3, 0, 4) give dx = -3 and dz = -4,
            // so the result is 5.
            float dx = a.x - b.x;
            float dz = a.z - b.z;
            return UnityEngine.Mathf.Sqrt(dx * dx + dz * dz);
        }
    }

    /// <summary>
    /// How marker names show on the large map: the game's own zoom rule, always, or never.
    /// </summary>
    public enum PinTextMode
    {
        Vanilla,
        AlwaysShow,
        AlwaysHide
    }
}
