using BepInEx.Configuration;
using HarmonyLib;
using UnityEngine;
using Minimap = global::Minimap;

namespace MapAndMarkers
{
}
