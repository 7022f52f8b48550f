// The host's part: loads the plug-in as the mod loader would, starts the game's minimap and runs
// the game's world from typed lines, one game event a line, printing what the game would show.
using System;
using System.Collections.Generic;
using System.Globalization;
using MapAndMarkers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

// One frame's step in seconds. A "wait" line runs frames until their summed time reaches its
// number, so "wait 0.5" runs about 30 of them.
const float FrameTime = 1f / 60f;
// These are the controls a "panel" line reports. One that GameObject.Find can't see, because it or
// a parent is inactive, is left out of the listing.
string[] panelControls =
{
    "EyeBtn_Death", "EyeBtn_Boss", "EyeBtn_Fire", "EyeBtn_House", "EyeBtn_Hammer", "EyeBtn_Dot", "EyeBtn_Portal",
    "Toggle_Bed", "Toggle_Player", "Toggle_Quest"
};

// The plug-in is added first because its Awake runs on AddComponent, so whatever it patches is in
// place before the minimap's Start runs in the first frame below.
new GameObject("BepInEx_Manager").AddComponent<MapAndMarkersPlugin>();
var minimap = new GameObject("Minimap").AddComponent<Minimap>();
Engine.RunFrame(FrameTime);
// Everything placed by "die", "portal" and "ship" lines is kept in order. Lines name an item by
// its number counted from 1, and a destroyed item stays in its list so later numbers don't shift.
var headstones = new List<TombStone>();
var portals = new List<TeleportWorld>();
var ships = new List<Ship>();

string line;
while ((line = Console.ReadLine()) != null)
{
    var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    // The rest of the line after the first words, for names and tags with spaces.
    string Rest(int skip) => line.Split(' ', skip + 1, StringSplitOptions.RemoveEmptyEntries) is var w && w.Length > skip ? w[skip] : "";
    try
    {
        switch (words.Length > 0 ? words[0] : "")
        {
            case "": break;
            case "map":
                // Any word other than "large" opens the small map.
                minimap.SetMapMode(words[1] == "large" ? Minimap.MapMode.Large : Minimap.MapMode.Small);
                break;
            case "click":
                var button = GameObject.Find(words[1])?.GetComponent<Button>();
                if (button == null) Console.WriteLine("no button " + words[1] + " is shown");
                else button.onClick.Invoke();
                break;
            case "wait":
                for (float waited = 0f; waited < Number(words[1]); waited += FrameTime)
                    Engine.RunFrame(FrameTime);
                break;
            case "pin":
                // The words are type, x, z and then the name. The type is matched ignoring case,
                // and an unknown type throws ArgumentException, which is caught below.
                minimap.AddPin(At(words[2], words[3]), Enum.Parse<Minimap.PinType>(words[1], true), Rest(4), true, false);
                break;
            case "zoom":
                minimap.SetZoom(Number(words[1]));
                break;
            case "pins":
                foreach (var pin in minimap.GetPins())
                {
                    var icon = pin.m_iconElement;
                    Console.WriteLine($"{pin.m_type} \"{pin.m_name}\" at {pin.m_pos.x:0.#} {pin.m_pos.z:0.#}{(pin.m_checked ? " crossed" : "")}: "
                        + (icon == null ? "not drawn yet" : $"icon {(icon.enabled ? "shown" : "hidden")} colour {icon.color.r:0.##} {icon.color.g:0.##} {icon.color.b:0.##} {icon.color.a:0.##}, "
                        + $"name {(pin.m_nameElement.enabled ? "shown" : "hidden")}"));
                }
                break;
            case "die":
                // The death pin is added first and the headstone is spawned at the same spot. A
                // later "loot" line empties that headstone by its number.
                minimap.OnPlayerDeath(At(words[1], words[2]));
                headstones.Add(Spawn<TombStone>(words[1], words[2]));
                break;
            case "loot":
                Nth(headstones, words[1]).TakeAllItems();
                break;
            case "portal":
                portals.Add(Spawn<TeleportWorld>(words[1], words[2]));
                if (words.Length > 3) portals[^1].SetText(Rest(3));
                break;
            case "tag":
                Nth(portals, words[1]).SetText(Rest(2));
                break;
            case "unportal":
                UnityEngine.Object.Destroy(Nth(portals, words[1]).gameObject);
                break;
            case "ship":
                ships.Add(Spawn<Ship>(words[2], words[3]));
                // The name is set after AddComponent, so the ship's Awake ran with the default
                // name.
                ships[^1].m_name = words[1];
                break;
            case "sail":
                Nth(ships, words[1]).transform.position = At(words[2], words[3]);
                break;
            case "sink":
                UnityEngine.Object.Destroy(Nth(ships, words[1]).gameObject);
                break;
            case "panel":
                var header = GameObject.Find("MapVisualsHeader");
                if (header == null)
                {
                    Console.WriteLine("no panel is shown");
                    break;
                }
                var textMode = GameObject.Find("TextModeBtn");
                // The header's text is printed first. The body counts as shown while its text-mode
                // button can be found.
                Console.WriteLine(header.GetComponentInChildren<TMP_Text>().text + ", body "
                    + (textMode == null ? "hidden" : "shown, " + textMode.GetComponentInChildren<TMP_Text>().text));
                foreach (var name in panelControls)
                {
                    // The panel tints a control green while its group is shown.
                    var background = GameObject.Find(name)?.GetComponent<Image>();
                    if (background != null)
                        Console.WriteLine("  " + name + ": " + (background.color.g > background.color.r ? "shown" : "hidden"));
                }
                break;
            default:
                Console.WriteLine("unknown line: " + line);
                break;
        }
    }
    catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)
    {
        Console.WriteLine("can't do that: " + line);
    }
    // A frame runs after every line, even an empty or failed one, so Update reacts to each event
    // before the next line is read.
    Engine.RunFrame(FrameTime);
}

// Invariant culture makes "0.5" parse the same whatever the machine's locale.
static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);

// The N-th thing placed, counted from 1; one that was removed is gone from the game.
static T Nth<T>(List<T> things, string n) where T : Component
{
    // "0" gives index -1, which throws just like a number past the end.
    var thing = things[int.Parse(n) - 1];
    // A destroyed thing compares equal to null through the engine's operator, so it is reported as
    // gone instead of being used.
    return thing != null ? thing : throw new ArgumentException("gone");
}

// The game places a thing: its position is set before the engine wakes it.
static T Spawn<T>(string x, string z) where T : Component
{
    var go = new GameObject(typeof(T).Name);
    go.transform.position = At(x, z);
    return go.AddComponent<T>();
}

static Vector3 At(string x, string z) => new Vector3(Number(x), 0f, Number(z));
