/*
 * Checks that portals get unsaved Icon4 minimap pins, grouped by distance, a short delay after
 * they appear. In a cluster, the tags are joined with commas. Past the inline limit, a hub label
 * with the portal count replaces them, and the pins follow retags and removals.
 */
using UnityEngine;
using Xunit;

namespace Tests
{
    public class PortalPinTests : World
    {
        private TeleportWorld Portal(float x, float z, string tag = null)
        {
            var portal = Spawn<TeleportWorld>(x, z);
            if (tag != null) portal.SetText(tag);
            return portal;
        }

        /// <summary>
        /// Pin names in list order, joined with " | ", so one string compares the whole map.
        /// </summary>
        private string Labels() => string.Join(" | ", Minimap.GetPins().ConvertAll(p => p.m_name));

        [Fact]
        public void PortalsArePinnedInClustersAndThePinsFollowRetagsAndRemovals()
        {
            Start();
            var home = Portal(0f, 0f, "Home");
            Portal(10f, 0f, "Mine");
            Portal(500f, 0f);
            // No pin exists at 0.2 seconds. The total of 0.5 seconds is enough for the pins to
            // appear.
            Frames(0.2f);
            Assert.Equal("", Labels());
            Frames(0.3f);
            Assert.Equal("Home, Mine | Portal", Labels());
            Assert.Equal(Minimap.PinType.Icon4, Minimap.GetPins()[0].m_type);
            Assert.False(Minimap.GetPins()[0].m_save);

            Portal(5f, 5f, "Farm");
            Frames(0.5f);
            // A third tag in the cluster passes the inline limit, so the hub label counts three
            // portals.
            Assert.Equal("Portal Hub (3) | Portal", Labels());
            home.SetText("");
            Frames(0.5f);
            Assert.Equal("Mine, Farm | Portal", Labels());
            Object.Destroy(home.gameObject);
            Frames(0.5f);
            Assert.Equal("Mine, Farm | Portal", Labels());
            // The cluster pin sits at the mean x of Mine (10) and Farm (5): (10 + 5) / 2 = 7.5.
            Assert.Equal(7.5f, Minimap.GetPins()[0].m_pos.x);
        }

        [Fact]
        public void NoPortalIsPinnedWhileDisabled()
        {
            Start("[3_AutoPortalPins]", "Enabled = false");
            Portal(0f, 0f, "Home");
            Frames(1f);
            Assert.Empty(Minimap.GetPins());
        }

        [Fact]
        public void GroupsChainWithinTheRadiusAndLabelsFollowTheTagRules()
        {
            Start("[3_AutoPortalPins]", "ClusterRadius = 25", "MaxInlineLabels = 1", "HubLabelFormat = Hub of {0}", "UntaggedPortalLabel = Gate");
            Minimap.AddPin(new Vector3(0f, 0f, 0f), Minimap.PinType.Icon4, "Mine", true, false);
            Portal(0f, 0f, "A");
            Portal(20f, 0f, "A");
            Portal(40f, 0f);
            Portal(66f, 0f, "B");
            Portal(200f, 0f, "C");
            Portal(220f, 0f, "D");
            Portal(500f, 0f);
            Frames(0.5f);
            // With radius 25, the portals at 0, 20 and 40 chain into one group, while 66 is 26
            // away and stands alone. The repeated A shows once, and the untagged portal adds no
            // label. C and D exceed one inline label, and the pin added first stays.
            Assert.Equal("Mine | A | B | Hub of 2 | Gate", Labels());
        }
    }
}
