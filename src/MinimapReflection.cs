/*
 * Looks up private Minimap members by name once, when the class is first used, so the patches can
 * read and set them through reflection. AccessTools returns null for a name it cannot find, which
 * is why callers reach these fields through ?.
 */
using HarmonyLib;
using System;
using System.Reflection;

namespace MapAndMarkers
{
    internal static class MinimapReflection
    {
        public static readonly FieldInfo PinsField = AccessTools.Field(typeof(Minimap), "m_pins");
        public static readonly FieldInfo UpdateRequiredField = AccessTools.Field(typeof(Minimap), "m_pinUpdateRequired");
        public static readonly FieldInfo DeathPinField = AccessTools.Field(typeof(Minimap), "m_deathPin");
        public static readonly FieldInfo VisibleIconTypesField = AccessTools.Field(typeof(Minimap), "m_visibleIconTypes");
        public static readonly FieldInfo ShowNamesZoomField = AccessTools.Field(typeof(Minimap), "m_showNamesZoom");
        public static readonly MethodInfo GetSpriteMethod = AccessTools.Method(typeof(Minimap), "GetSprite", new Type[] { typeof(Minimap.PinType) });
    }
}
