/*
 * Checks that each ship gets an unsaved pin with its name and the configured icon. The pin moves
 * only once the ship has gone at least 8 units, and it is removed with the ship, while a pin added
 * beforehand stays.
 */
using UnityEngine;
using Xunit;

namespace Tests
{
    public class ShipPinTests : World
    {
        private Ship Ship(string name, float x, float z)
        {
            var ship = Spawn<Ship>(x, z);
            ship.m_name = name;
            return ship;
        }

        private string Pins() => string.Join(" | ", Minimap.GetPins().ConvertAll(p => $"{p.m_type} {p.m_name} {p.m_pos.x}"));

        [Fact]
        public void ShipsArePinnedAndThePinFollowsOnlyPastTheThresholdAndGoesWithTheShip()
        {
            Start("[4_ShipPins]", "ShipPinIcon = Icon2");
            Minimap.AddPin(new Vector3(0f, 0f, 0f), Minimap.PinType.Icon2, "Dock", true, false);
            var karve = Ship("Karve", 0f, 0f);
            Ship("Longship", 100f, 0f);
            Frames(1.6f);
            Assert.Equal("Icon2 Dock 0 | Icon2 Karve 0 | Icon2 Longship 100", Pins());
            // Index 1 is the Karve pin, after the Dock pin added first.
            Assert.False(Minimap.GetPins()[1].m_save);

            karve.transform.position = new Vector3(7.9f, 0f, 0f);
            Frames(1.6f);
            // At 7.9 units the ship is under the threshold, so the pin keeps x = 0. At 8 it
            // follows.
            Assert.Equal("Icon2 Dock 0 | Icon2 Karve 0 | Icon2 Longship 100", Pins());
            karve.transform.position = new Vector3(8f, 0f, 0f);
            Frames(1.6f);
            Assert.Equal("Icon2 Dock 0 | Icon2 Karve 8 | Icon2 Longship 100", Pins());

            Object.Destroy(karve.gameObject);
            // No frame runs after the destroy, so the pin goes at once.
            Assert.Equal("Icon2 Dock 0 | Icon2 Longship 100", Pins());
        }

        [Fact]
        public void NoShipIsPinnedWhileDisabled()
        {
            Start("[4_ShipPins]", "Enabled = false");
            Ship("Karve", 0f, 0f);
            Frames(2f);
            Assert.Empty(Minimap.GetPins());
        }
    }
}
