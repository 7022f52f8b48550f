// Stand-in for the two calls of the mod loader's own Harmony that Lib.Harmony lacks;
// both hand on to Lib.Harmony.
using System;

namespace HarmonyLib
{
    public static class HarmonyLoaderExtensions
    {
        /// <summary>Applies the patches that one class declares.</summary>
        public static void PatchAll(this Harmony harmony, Type type) => harmony.CreateClassProcessor(type).Patch();

        /// <summary>Removes every patch this instance's id applied.</summary>
        public static void UnpatchSelf(this Harmony harmony) => harmony.UnpatchAll(harmony.Id);
    }
}
