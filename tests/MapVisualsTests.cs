/*
 * Drives the plug-in's Map Visuals panel on the large map through clicks and frames, then reads
 * back pin icons, pin names, button labels and saved config values. Start and Stop load and unload
 * the plug-in with optional config lines, and a Stop followed by a Start within one test shows
 * which choices persist through the config file. Frames(0.5f) between clicks keeps them apart,
 * because clicks in quick succession count as a double click.
 */
using System;
using System.IO;
using HarmonyLib;
using MapAndMarkers;
using TMPro;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class MapVisualsTests : World
    {
        /// <summary>
        /// Reads the first text found on the control or beneath it. It fails when the control isn't
        /// shown, since Find then gives null.
        /// </summary>
        private static string Label(string control) => GameObject.Find(control).GetComponentInChildren<TMP_Text>().text;

        [Fact]
        public void LoadBindsTheConfigPatchesAndLogsThenUnloadUnpatches()
        {
            var log = new StringWriter();
            var console = Console.Out;
            Console.SetOut(log);
            // Console output is captured because the plug-in's Logger writes there, and finally
            // restores it even if loading fails.
            try { Start("[3_AutoPortalPins]", "ClusterRadius = 40"); }
            finally { Console.SetOut(console); }
            var start = AccessTools.Method(typeof(Minimap), "Start");

            Assert.Equal(40f, MapAndMarkersPlugin.PortalClusterRadius.Value);
            // Binding writes every entry to the file, so the ship setting appears at its default
            // even though only ClusterRadius was given.
            Assert.Contains("ShipPinIcon = Icon3", File.ReadAllText(MapAndMarkersPlugin.PluginGuid + ".cfg"));
            Assert.Contains("Map And Markers QoL v1.0.15 loaded.", log.ToString());
            Assert.Contains(MapAndMarkersPlugin.PluginGuid, Harmony.GetPatchInfo(start).Owners);
            Stop();
            // After Stop, Minimap.Start has no patch owners left, so unloading removed every
            // patch.
            Assert.Empty(Harmony.GetPatchInfo(start).Owners);
        }

        [Fact]
        public void PanelIsAttachedToTheLargeMapOnlyWhileEnabled()
        {
            Start();
            Minimap.SetMapMode(Minimap.MapMode.Large);
            Assert.Equal("Map Visuals [-]", Label("MapVisualsHeader"));
            foreach (var control in new[] { "TextModeBtn", "ShowAllBtn", "HideAllBtn", "Toggle_Bed", "Toggle_Player", "Toggle_Quest",
                "EyeBtn_Death", "EyeBtn_Boss", "EyeBtn_Fire", "EyeBtn_House", "EyeBtn_Hammer", "EyeBtn_Dot", "EyeBtn_Portal" })
                Assert.NotNull(GameObject.Find(control));
            Stop();

            Start("[1_MapVisuals]", "Enabled = false");
            Minimap.SetMapMode(Minimap.MapMode.Large);
            Assert.Null(GameObject.Find("MapVisualsHeader"));
        }

        [Fact]
        public void HeaderCollapsesTheBodyAndTheChoiceSurvivesARestart()
        {
            Start();
            Minimap.SetMapMode(Minimap.MapMode.Large);
            Click("MapVisualsHeader");
            Assert.Equal("Map Visuals [+]", Label("MapVisualsHeader"));
            Assert.Null(GameObject.Find("MapVisualsBody"));
            Stop();

            // The collapsed state was saved to the config file and is read back on load, so the
            // panel opens collapsed with its body hidden.
            Start();
            Minimap.SetMapMode(Minimap.MapMode.Large);
            Assert.Equal("Map Visuals [+]", Label("MapVisualsHeader"));
            Assert.Null(GameObject.Find("TextModeBtn"));
            Click("MapVisualsHeader");
            Assert.NotNull(GameObject.Find("MapVisualsBody"));
        }

        [Fact]
        public void TextModeCyclesAndPinNamesFollowThenVanillaRestoresTheGamesThreshold()
        {
            Start();
            Minimap.SetMapMode(Minimap.MapMode.Large);
            Minimap.AddPin(new Vector3(1f, 0f, 1f), Minimap.PinType.Icon1, "Home", true, false);
            // Each click moves the mode one step. At the default zoom of 1, Vanilla hides names
            // because 1 is not below the game's threshold of 0.5.
            var expected = new[] { ("Text: Always Show", true), ("Text: Hidden", false), ("Text: Vanilla", false) };
            foreach (var (label, nameShown) in expected)
            {
                Click("TextModeBtn");
                Frames(0.5f);
                Assert.Equal(label, Label("TextModeBtn"));
                Assert.Equal(nameShown, Pin("Home").m_nameElement.enabled);
            }
            // Zoom 0.2 is below 0.5, so in Vanilla mode the game's own rule shows the name again.
            Minimap.SetZoom(0.2f);
            Frames(0f);
            Assert.True(Pin("Home").m_nameElement.enabled);
            Assert.Equal(PinTextMode.Vanilla, MapAndMarkersPlugin.TextMode.Value);
        }

        [Fact]
        public void EyeClickTogglesItsGroupAndAThirdQuickClickTogglesAgain()
        {
            Start();
            Minimap.SetMapMode(Minimap.MapMode.Large);
            Minimap.AddPin(new Vector3(1f, 0f, 1f), Minimap.PinType.Icon0, "Fire", true, false);
            Click("EyeBtn_Fire");
            Frames(0f);
            Assert.False(Pin("Fire").m_iconElement.enabled);
            Assert.False(Shown("EyeBtn_Fire"));
            Frames(0.5f);
            Click("EyeBtn_Fire");
            Frames(0f);
            Assert.True(Pin("Fire").m_iconElement.enabled);

            // Three quick clicks follow. The first hides Fire, the second makes a double click
            // that shows only Fire's group, and the third hides that group again, which leaves
            // House hidden too.
            Frames(0.5f);
            Click("EyeBtn_Fire");
            Click("EyeBtn_Fire");
            Click("EyeBtn_Fire");
            Assert.False(Shown("EyeBtn_Fire"));
            Assert.False(Shown("EyeBtn_House"));
        }

        [Fact]
        public void DoubleClickShowsOnlyThatGroup()
        {
            Start();
            Minimap.SetMapMode(Minimap.MapMode.Large);
            Minimap.AddPin(new Vector3(1f, 0f, 1f), Minimap.PinType.Icon4, "Gate", true, false);
            Minimap.AddPin(new Vector3(2f, 0f, 2f), Minimap.PinType.Hildir2, "Quest", true, false);
            // Two quick clicks make a double click. The Portal group, which holds Icon4, stays
            // shown while every other group is hidden, including Quest's Hildir2.
            Click("EyeBtn_Portal");
            Click("EyeBtn_Portal");
            Frames(0f);
            Assert.True(Pin("Gate").m_iconElement.enabled);
            Assert.False(Pin("Quest").m_iconElement.enabled);
            Assert.True(Shown("EyeBtn_Portal"));
            Assert.False(Shown("Toggle_Quest"));
        }

        [Fact]
        public void AllAndNoneShowAndHideEveryGroupAndAMixedGroupTogglesToHidden()
        {
            Start();
            Minimap.SetMapMode(Minimap.MapMode.Large);
            Minimap.AddPin(new Vector3(1f, 0f, 1f), Minimap.PinType.Boss, "Boss", true, false);
            Click("HideAllBtn");
            Frames(0f);
            Assert.False(Pin("Boss").m_iconElement.enabled);
            Assert.False(Shown("Toggle_Bed"));
            Click("ShowAllBtn");
            Frames(0f);
            Assert.True(Pin("Boss").m_iconElement.enabled);
            Assert.True(Shown("EyeBtn_Dot"));

            // Hildir3 listed under Bed's entry as well makes Quest mixed once Bed is hidden.
            var bed = MapAndMarkersPlugin.PinVisibilityConfigs[Minimap.PinType.Bed];
            MapAndMarkersPlugin.PinVisibilityConfigs[Minimap.PinType.Hildir3] = bed;
            Click("Toggle_Bed");
            Frames(0.5f);
            // With Quest mixed, the click hides the whole group, so Hildir1 turns false and Bed's
            // entry stays false.
            Click("Toggle_Quest");
            Assert.False(MapAndMarkersPlugin.PinVisibilityConfigs[Minimap.PinType.Hildir1].Value);
            Assert.False(bed.Value);
        }

        [Fact]
        public void OpeningTheLargeMapAppliesSettingsChangedWhileItWasClosed()
        {
            Start();
            Minimap.AddPin(new Vector3(1f, 0f, 1f), Minimap.PinType.Icon2, "Forge", true, false);
            // While the small map is shown, the changed settings leave the drawn icon alone. They
            // take effect when the large map opens.
            Frames(0f);
            MapAndMarkersPlugin.PinVisibilityConfigs[Minimap.PinType.Icon2].Value = false;
            MapAndMarkersPlugin.TextMode.Value = PinTextMode.AlwaysShow;
            Frames(0f);
            Assert.True(Pin("Forge").m_iconElement.enabled);

            Minimap.SetMapMode(Minimap.MapMode.Large);
            Frames(0f);
            Assert.False(Pin("Forge").m_iconElement.enabled);
            Assert.True(Pin("Forge").m_nameElement.enabled);
            Assert.False(Shown("EyeBtn_Hammer"));
            Assert.Equal("Text: Always Show", Label("TextModeBtn"));
        }
    }
}
