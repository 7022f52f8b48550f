/*
 * Checks that emptying a headstone crosses the matching death pin. Each death adds the game's
 * death pin and spawns a headstone at that spot, then the pins' m_checked flags and icon colours
 * are read back in the order the pins were added. White() counts an icon as white only when its
 * green channel is exactly 1.
 */
using UnityEngine;
using Xunit;

namespace Tests
{
    public class CrossDeathTests : World
    {
        private TombStone Die(float x, float z)
        {
            Minimap.OnPlayerDeath(new Vector3(x, 0f, z));
            return Spawn<TombStone>(x, z);
        }

        private bool[] Crossed() => Minimap.GetPins().ConvertAll(p => p.m_checked).ToArray();

        private bool[] White() => Minimap.GetPins().ConvertAll(p => p.m_iconElement.color.g == 1f).ToArray();

        [Fact]
        public void ClearingAHeadstoneCrossesItsPinAndOnlyTheLatestUncrossedDeathStaysWhite()
        {
            Start();
            Die(0f, 0f);
            var second = Die(100f, 0f);
            Frames(0f);
            Assert.Equal(new[] { false, true }, White());

            second.TakeAllItems();
            Frames(0f);
            Assert.Equal(new[] { false, true }, Crossed());
            Assert.Equal(new[] { false, false }, White());
        }

        [Fact]
        public void DisabledNeitherCrossesNorGreys()
        {
            Start("[2_CrossDeathPin]", "Enabled = false");
            Die(0f, 0f);
            Die(100f, 0f).TakeAllItems();
            Frames(0f);
            Assert.Equal(new[] { false, false }, Crossed());
            Assert.Equal(new[] { true, true }, White());
        }

        [Fact]
        public void OnlyTheNearestUncrossedPinWithinTheRadiusOfAClearedHeadstoneIsCrossed()
        {
            Start();
            Die(0f, 0f);
            Die(30f, 0f);
            Object.Destroy(Spawn<TombStone>(1f, 0f).gameObject);
            // The nearest pin to (81, 5) is the one at (30, 0), about 56.8 away, and the destroyed
            // headstone was never emptied, so nothing is crossed. From (12, 0) the pins lie 12 and
            // 18 away, so the radius exceeds 18.
            Spawn<TombStone>(81f, 5f).TakeAllItems();
            Assert.Equal(new[] { false, false }, Crossed());

            Spawn<TombStone>(12f, 0f).TakeAllItems();
            Assert.Equal(new[] { true, false }, Crossed());
            Spawn<TombStone>(12f, 0f).TakeAllItems();
            Assert.Equal(new[] { true, true }, Crossed());
        }
    }
}
