/*
 * Gives each test a fresh temporary folder as the current directory, so the plug-in reads only the
 * config lines that test writes. Start creates the plug-in and the minimap, Spawn adds objects,
 * Frames advances time, and Dispose destroys everything and deletes the folder. Tests run one at a
 * time because the current directory belongs to the whole process.
 */
using System;
using System.Collections.Generic;
using System.IO;
using MapAndMarkers;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// The loader and the game as they join the plug-in: a config folder, the plug-in component,
    /// the game's minimap and the frames that run them.
    /// </summary>
    public abstract class World : IDisposable
    {
        private readonly string _folder = Directory.CreateTempSubdirectory().FullName;
        private readonly List<GameObject> _objects = new List<GameObject>();
        protected Minimap Minimap;

        protected void Start(params string[] configLines)
        {
            Directory.SetCurrentDirectory(_folder);
            // With no lines, no config file exists before the plug-in starts.
            if (configLines.Length > 0)
                File.WriteAllLines(MapAndMarkersPlugin.PluginGuid + ".cfg", configLines);
            var loader = new GameObject("BepInEx_Manager");
            loader.AddComponent<MapAndMarkersPlugin>();
            Minimap = new GameObject("Minimap").AddComponent<Minimap>();
            _objects.Add(Minimap.gameObject);
            _objects.Add(loader);
            // A zero-second run still runs one frame, so the new components get a frame before
            // anything is spawned.
            Frames(0f);
        }

        protected T Spawn<T>(float x, float z) where T : Component
        {
            var go = new GameObject(typeof(T).Name);
            go.transform.position = new Vector3(x, 0f, z);
            // Inserting at the front makes Stop destroy spawned objects before the minimap and the
            // loader.
            _objects.Insert(0, go);
            return go.AddComponent<T>();
        }

        protected void Stop()
        {
            _objects.ForEach(UnityEngine.Object.Destroy);
            _objects.Clear();
        }

        public void Dispose()
        {
            Stop();
            // Leaving the folder first lets the recursive delete remove it.
            Directory.SetCurrentDirectory(Path.GetTempPath());
            Directory.Delete(_folder, true);
        }

        /// <summary>Runs at least one frame, then frames until the seconds have passed.</summary>
        protected static void Frames(float seconds)
        {
            // Each pass adds 1/60 s. The t == 0 test makes Frames(0f) run one frame, and 0.5 gives
            // about 30 frames.
            for (float t = 0f; t == 0f || t < seconds; t += 1f / 60f)
                Engine.RunFrame(1f / 60f);
        }

        protected static void Click(string name) => GameObject.Find(name).GetComponent<Button>().onClick.Invoke();

        protected static bool Shown(string control)
        {
            var color = GameObject.Find(control).GetComponent<Image>().color;
            // A control counts as shown when its image is greener than it is red.
            return color.g > color.r;
        }

        protected Minimap.PinData Pin(string name) => Minimap.GetPins().Find(p => p.m_name == name);
    }
}
