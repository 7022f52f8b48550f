// Stand-in for the game's Minimap, which also serves as its large-map prefab: the large root, the
// selected-icon images and the biome name label. It holds the player's pins and redraws them, with
// no rendering, when m_pinUpdateRequired is set: a pin's icon shows while its type is visible, its
// name while the large map's zoom is below m_showNamesZoom.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Minimap : MonoBehaviour
{
    public enum PinType { Icon0, Icon1, Icon2, Icon3, Icon4, Death, Bed, Boss, Player, Hildir1, Hildir2, Hildir3 }

    public enum MapMode { None, Small, Large }

    public class PinData
    {
        public string m_name;
        public PinType m_type;
        public Vector3 m_pos;
        public bool m_save;
        public bool m_checked;
        public Image m_iconElement;
        public TMP_Text m_nameElement;
    }

    public static Minimap instance;

    public GameObject m_largeRoot;
    public Image m_selectedIcon0, m_selectedIcon1, m_selectedIcon2, m_selectedIcon3, m_selectedIcon4;
    public Image m_selectedIconDeath, m_selectedIconBoss;
    public TMP_Text m_biomeNameLarge;

    private List<PinData> m_pins = new List<PinData>();
    private bool m_pinUpdateRequired;
    private PinData m_deathPin;
    private bool[] m_visibleIconTypes = new bool[(int)PinType.Hildir3 + 1];
    private float m_showNamesZoom = 0.5f;
    private float m_largeZoom = 1f;
    private readonly Sprite[] m_icons = new Sprite[(int)PinType.Hildir3 + 1];

    private void Awake()
    {
        instance = this;
        for (int i = 0; i < m_visibleIconTypes.Length; i++)
        {
            m_visibleIconTypes[i] = true;
            // Each type gets a blank 32 by 32 sprite, where the game uses its own icon art.
            m_icons[i] = Sprite.Create(new Texture2D(32, 32, TextureFormat.RGBA32, false), new Rect(0f, 0f, 32f, 32f), new Vector2(0.5f, 0.5f));
        }
        m_largeRoot = new GameObject("large", typeof(RectTransform));
        m_largeRoot.transform.SetParent(transform, false);
        m_selectedIcon0 = SelectedIcon("Icon0");
        m_selectedIcon1 = SelectedIcon("Icon1");
        m_selectedIcon2 = SelectedIcon("Icon2");
        m_selectedIcon3 = SelectedIcon("Icon3");
        m_selectedIcon4 = SelectedIcon("Icon4");
        m_selectedIconDeath = SelectedIcon("Death");
        m_selectedIconBoss = SelectedIcon("Boss");
        var biome = new GameObject("BiomeName", typeof(RectTransform), typeof(TextMeshProUGUI), typeof(LayoutElement), typeof(ContentSizeFitter));
        biome.transform.SetParent(m_largeRoot.transform, false);
        m_biomeNameLarge = biome.GetComponent<TMP_Text>();
    }

    private Image SelectedIcon(string pinName)
    {
        var button = new GameObject(pinName, typeof(RectTransform), typeof(Button));
        button.transform.SetParent(m_largeRoot.transform, false);
        var selected = new GameObject("Selected", typeof(RectTransform), typeof(Image));
        selected.transform.SetParent(button.transform, false);
        return selected.GetComponent<Image>();
    }

    private void Start()
    {
        SetMapMode(MapMode.Small);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetMapMode(MapMode mode)
    {
        m_largeRoot.SetActive(mode == MapMode.Large);
        m_pinUpdateRequired = true;
    }

    public void SetZoom(float zoom)
    {
        m_largeZoom = zoom;
        m_pinUpdateRequired = true;
    }

    public Sprite GetSprite(PinType type) => m_icons[(int)type];

    public List<PinData> GetPins() => m_pins;

    public PinData AddPin(Vector3 pos, PinType type, string name, bool save, bool isChecked)
    {
        var pin = new PinData { m_pos = pos, m_type = type, m_name = name, m_save = save, m_checked = isChecked };
        m_pins.Add(pin);
        m_pinUpdateRequired = true;
        return pin;
    }

    public void RemovePin(PinData pin)
    {
        if (pin.m_iconElement != null)
            Destroy(pin.m_iconElement.gameObject);
        m_pins.Remove(pin);
        m_pinUpdateRequired = true;
    }

    /// <summary>The player died at pos: the game marks the spot with a saved death pin.</summary>
    public void OnPlayerDeath(Vector3 pos)
    {
        m_deathPin = AddPin(pos, PinType.Death, "", true, false);
    }

    private void Update()
    {
        if (!m_pinUpdateRequired) return;
        m_pinUpdateRequired = false;
        UpdatePins();
    }

    private void UpdatePins()
    {
        foreach (var pin in m_pins)
        {
            if (pin.m_iconElement == null)
            {
                var icon = new GameObject("Pin", typeof(RectTransform), typeof(Image));
                icon.transform.SetParent(m_largeRoot.transform, false);
                var label = new GameObject("Name", typeof(RectTransform), typeof(TextMeshProUGUI));
                label.transform.SetParent(icon.transform, false);
                pin.m_iconElement = icon.GetComponent<Image>();
                pin.m_iconElement.sprite = GetSprite(pin.m_type);
                pin.m_nameElement = label.GetComponent<TMP_Text>();
            }
            pin.m_iconElement.color = Color.white;
            pin.m_iconElement.enabled = m_visibleIconTypes[(int)pin.m_type];
            pin.m_nameElement.text = pin.m_name;
            pin.m_nameElement.enabled = m_largeZoom < m_showNamesZoom;
        }
    }
}
