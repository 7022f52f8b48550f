/*
 * Builds a collapsible Map Visuals panel in the top-right corner of the large map, plus small eye
 * buttons beside the game's selected pin icons, and uses them to change marker visibility and
 * pin-name display. Initialize must run first: it stores the Minimap, captures the game's
 * show-names zoom, builds the widgets, then applies the saved settings and refreshes the display.
 * Each eye button and marker row registers its pin types, eye image and background in _eyeRows.
 * Clicks change plugin config entries, ApplyMarkerVisibility copies those values into the
 * minimap's visible-icon array through MinimapReflection, and RefreshUI repaints every registered
 * row from config. The config values hold the state; the widgets only reflect it.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace MapAndMarkers
{
    /// <summary>
    /// Map Visuals panel for the LARGE map only. Renders a small button stack under a toggle header
    /// at the top-right corner of the large map.
    ///
    /// Rows:
    ///   [icon] [eye]                — eye toggles visual marker display
    ///   Text mode button            — cycles Vanilla / Always Show / Hidden
    ///   All / None                  — toggle every marker group at once (label visibility unchanged)
    /// </summary>
    internal class MapVisualsUI : MonoBehaviour
    {
        /// <summary>
        /// Null until Initialize runs; ApplyTextMode and ApplyMarkerVisibility return early while
        /// it is null.
        /// </summary>
        private Minimap _minimap;
        /// <summary>
        /// Shown or hidden by ToggleExpanded; stays null if BuildUI finds no large root.
        /// </summary>
        private GameObject _panelBody;
        private TMP_Text _headerToggleLabel;
        private TMP_Text _textModeLabel;
        /// <summary>
        /// Both eye sprites are generated once in BuildUI, and RefreshUI swaps between them.
        /// </summary>
        private Sprite _eyeOpenSprite;
        private Sprite _eyeClosedSprite;

        // Track vanilla default so we can restore exactly when the user chooses "Vanilla"
        private float _vanillaShowNamesZoom = 0.25f;

        // Single-click toggles, double-click solos
        private float _lastClickTime = -10f;
        /// <summary>
        /// Compared by reference, not by contents. Double-click detection works because each
        /// button's listener passes the same array instance on every click; two buttons holding
        /// equal but separate arrays never pair up.
        /// </summary>
        private Minimap.PinType[] _lastClickTypes;

        // Rows registered after build so RefreshUI can update them without rebuilding
        private readonly List<(Minimap.PinType[] types, Image eyeImage, Image backgroundImage)> _eyeRows =
            new List<(Minimap.PinType[], Image, Image)>();

        /// <summary>
        /// Sets up the component for the given minimap, wiring it to the game map and building its
        /// widgets.
        /// </summary>
        public void Initialize(Minimap minimap)
        {
            _minimap = minimap;

            // Read before ApplyAllSettings overwrites the field, so it holds the game's own value.
            // If the reflected field is missing, the 0.25 default is kept.
            if (MinimapReflection.ShowNamesZoomField != null)
                _vanillaShowNamesZoom = (float)MinimapReflection.ShowNamesZoomField.GetValue(minimap);

            // _minimap must already be set, because CreateButton clones the biome label from it
            // and the row icons are fetched from it.
            BuildUI(minimap);
            ApplyAllSettings();
            RefreshUI();
        }

        private void BuildUI(Minimap minimap)
        {
            // Without a large root nothing is built, not even the side controls. _eyeRows stays
            // empty and _panelBody stays null, so later refreshes and toggles do nothing.
            if (minimap.m_largeRoot == null) return;

            // Sprites are created before any control, because every control assigns _eyeOpenSprite
            // when it is built.
            _eyeOpenSprite  = CreateEyeSprite(false);
            _eyeClosedSprite = CreateEyeSprite(true);

            // ---- Small icons attached directly to vanilla's selected icons --------
            // These sit next to vanilla's own controls, with no separate layout math.
            AttachSideControl(minimap.m_selectedIconDeath, new[] { Minimap.PinType.Death }, "Death");
            // Each call passes its own new one-element array, and that array identity is what
            // OnEyeClicked uses to tell a double-click.
            AttachSideControl(minimap.m_selectedIconBoss, new[] { Minimap.PinType.Boss }, "Boss");
            AttachSideControl(minimap.m_selectedIcon0, new[] { Minimap.PinType.Icon0 }, "Fire");
            AttachSideControl(minimap.m_selectedIcon1, new[] { Minimap.PinType.Icon1 }, "House");
            AttachSideControl(minimap.m_selectedIcon2, new[] { Minimap.PinType.Icon2 }, "Hammer");
            AttachSideControl(minimap.m_selectedIcon3, new[] { Minimap.PinType.Icon3 }, "Dot");
            AttachSideControl(minimap.m_selectedIcon4, new[] { Minimap.PinType.Icon4 }, "Portal");

            // ---- Container ---------------------------------------------------
            // Parented to largeRoot with top-right anchors.
            var container = new GameObject("MapVisualsContainer", typeof(RectTransform));
            // Passing false keeps the local layout values set below instead of preserving world
            // position.
            container.transform.SetParent(minimap.m_largeRoot.transform, false);
            var containerRT = container.GetComponent<RectTransform>();
            // Anchors and pivot at the top-right corner, so the offset of -14, -14 puts the panel
            // 14 units in from the right and top edges.
            containerRT.anchorMin = new Vector2(1, 1);
            containerRT.anchorMax = new Vector2(1, 1);
            containerRT.pivot = new Vector2(1, 1);
            containerRT.anchoredPosition = new Vector2(-14f, -14f);
            // The container is only 40 high; the body below is placed by its own anchors and
            // reaches past this height.
            containerRT.sizeDelta = new Vector2(142f, 40f);

            // ---- Header toggle -----------------------------------------------
            var headerBtn = CreateButton(container.transform, "MapVisualsHeader",
                142f, 26f, new Color(0.1f, 0.1f, 0.12f, 0.92f), out _headerToggleLabel);
            // The header is right-aligned at the container's top and is 26 high.
            var headerRT = headerBtn.GetComponent<RectTransform>();
            headerRT.anchorMin = new Vector2(1, 1);
            headerRT.anchorMax = new Vector2(1, 1);
            headerRT.pivot = new Vector2(1, 1);
            headerRT.anchoredPosition = Vector2.zero;
            // The header only toggles expansion; it does not change any marker setting.
            headerBtn.onClick.AddListener(ToggleExpanded);

            // ---- Expandable body ---------------------------------------------
            _panelBody = new GameObject("MapVisualsBody", typeof(RectTransform), typeof(Image));
            _panelBody.transform.SetParent(container.transform, false);
            var bodyRT = _panelBody.GetComponent<RectTransform>();
            bodyRT.anchorMin = new Vector2(1, 1);
            bodyRT.anchorMax = new Vector2(1, 1);
            bodyRT.pivot = new Vector2(1, 1);
            // Starts 30 below the container top, which is the 26-unit header plus a 4-unit gap.
            bodyRT.anchoredPosition = new Vector2(0, -30f);
            // 148 fits the contents: the text button at -6 (24 high), All/None at -34 (22 high),
            // and three rows at -60, -88 and -116, the last ending at -140, leaving an 8-unit
            // bottom margin.
            bodyRT.sizeDelta = new Vector2(142f, 148f);
            _panelBody.GetComponent<Image>().color = new Color(0.06f, 0.06f, 0.08f, 0.9f);

            // ---- "Text:" mode button (absolutely-positioned, no LayoutGroup) --
            var tmBtn = CreateButton(_panelBody.transform, "TextModeBtn",
                130f, 24f, new Color(0.18f, 0.18f, 0.22f, 0.95f), out _textModeLabel);
            // x 6 with width 130 leaves a 6-unit margin on each side of the 142-wide body.
            SetTopLeft(tmBtn.GetComponent<RectTransform>(), 6f, -6f);
            tmBtn.onClick.AddListener(CycleTextMode);

            var allBtn = CreateButton(_panelBody.transform, "ShowAllBtn",
                63f, 22f, new Color(0.16f, 0.28f, 0.18f, 0.95f), out var allLabel);
            // All spans x 6 to 69; None starts at 73, giving a 4-unit gap and ending at 136 with a
            // 6-unit right margin.
            SetTopLeft(allBtn.GetComponent<RectTransform>(), 6f, -34f);
            allLabel.text = "All";
            allBtn.onClick.AddListener(() => SetAllMarkers(true));

            var noneBtn = CreateButton(_panelBody.transform, "HideAllBtn",
                63f, 22f, new Color(0.30f, 0.16f, 0.16f, 0.95f), out var noneLabel);
            SetTopLeft(noneBtn.GetComponent<RectTransform>(), 73f, -34f);
            noneLabel.text = "None";
            noneBtn.onClick.AddListener(() => SetAllMarkers(false));

            // ---- Marker group rows -------------------------------------------
            var rows = new[]
            {
                (label: "Bed",    types: new[] { Minimap.PinType.Bed   }),
                (label: "Player", types: new[] { Minimap.PinType.Player }),
                (label: "Quest",  types: new[] { Minimap.PinType.Hildir1, Minimap.PinType.Hildir2, Minimap.PinType.Hildir3 })
            };

            // Each row steps down by 28, which is 24 of height plus a 4-unit gap.
            float rowY = -60f;
            foreach (var row in rows)
            {
                var rowBtn = CreateButton(_panelBody.transform, "Toggle_" + row.label,
                    130f, 24f, new Color(0.15f, 0.15f, 0.18f, 0.95f), out var rowLabel);
                SetTopLeft(rowBtn.GetComponent<RectTransform>(), 6f, rowY);
                // Rows show only a pin icon and an eye, so the text label is hidden.
                rowLabel.gameObject.SetActive(false);
                var rowBg = rowBtn.GetComponent<Image>();

                var pinIconGO = new GameObject("Icon", typeof(RectTransform), typeof(Image));
                pinIconGO.transform.SetParent(rowBtn.transform, false);
                var pinIconRT = pinIconGO.GetComponent<RectTransform>();
                pinIconRT.anchorMin = new Vector2(0f, 0.5f);
                pinIconRT.anchorMax = new Vector2(0f, 0.5f);
                pinIconRT.pivot = new Vector2(0f, 0.5f);
                pinIconRT.sizeDelta = new Vector2(18f, 18f);
                pinIconRT.anchoredPosition = new Vector2(14f, 0f);
                var pinIconImg = pinIconGO.GetComponent<Image>();
                pinIconImg.preserveAspect = true;
                pinIconImg.raycastTarget = false;
                // Only the first type's sprite is used, so the Quest row shows Hildir1's icon.
                var pinSprite = MinimapReflection.GetSpriteMethod != null
                    ? MinimapReflection.GetSpriteMethod.Invoke(_minimap, new object[] { row.types[0] }) as Sprite
                    : null;
                pinIconImg.sprite = pinSprite;
                // If the reflected method is missing or returns no Sprite, the icon image is
                // disabled rather than drawn blank.
                pinIconImg.enabled = pinSprite != null;

                var eyeGO = new GameObject("EyeIcon", typeof(RectTransform), typeof(Image));
                eyeGO.transform.SetParent(rowBtn.transform, false);
                var eyeRT = eyeGO.GetComponent<RectTransform>();
                eyeRT.anchorMin = new Vector2(1f, 0.5f);
                eyeRT.anchorMax = new Vector2(1f, 0.5f);
                eyeRT.pivot = new Vector2(1f, 0.5f);
                eyeRT.sizeDelta = new Vector2(18f, 18f);
                eyeRT.anchoredPosition = new Vector2(-14f, 0f);
                var eyeImg = eyeGO.GetComponent<Image>();
                eyeImg.preserveAspect = true;
                eyeImg.raycastTarget = false;
                eyeImg.sprite = _eyeOpenSprite;

                // The lambda captures row.types, so every click passes the same array reference,
                // which the double-click check in OnEyeClicked needs.
                rowBtn.onClick.AddListener(() => OnEyeClicked(row.types));
                // Registering here lets RefreshUI recolor the row without rebuilding it.
                _eyeRows.Add((row.types, eyeImg, rowBg));

                rowY -= 28f;
            }

            // Restore persisted expanded state
            _panelBody.SetActive(MapAndMarkersPlugin.PanelExpanded.Value);
        }

        /// <summary>
        /// Adds an 18-unit eye button next to one of the game's selected-pin icons, controlling the
        /// given pin types.
        /// </summary>
        private void AttachSideControl(Image selectedIcon, Minimap.PinType[] types, string label)
        {
            // If the game icon is missing, no button is created or registered.
            if (selectedIcon == null) return;

            // Attach next to vanilla's small icon instead of fighting the right-panel layout.
            var parent = selectedIcon.transform.parent != null ? selectedIcon.transform.parent : selectedIcon.transform;
            var holder = new GameObject("MapVisualsSide_" + label, typeof(RectTransform));
            holder.transform.SetParent(parent, false);
            var rt = holder.GetComponent<RectTransform>();
            // Anchored to the parent's top-left corner and nudged 2 left and 2 up, so it overlaps
            // that corner.
            rt.anchorMin = new Vector2(0, 1);
            rt.anchorMax = new Vector2(0, 1);
            rt.pivot = new Vector2(0, 1);
            rt.sizeDelta = new Vector2(18f, 18f);
            rt.anchoredPosition = new Vector2(-2f, 2f);

            var btn = CreateButton(holder.transform, "EyeBtn_" + label,
                18f, 18f, new Color(0.10f, 0.10f, 0.13f, 0.88f), out var btnLabel);
            SetTopLeft(btn.GetComponent<RectTransform>(), 0f, 0f);
            // The label is hidden because the button shows only the eye icon.
            btnLabel.gameObject.SetActive(false);
            var bgImage = btn.GetComponent<Image>();

            var iconGO = new GameObject("EyeIcon", typeof(RectTransform), typeof(Image));
            iconGO.transform.SetParent(btn.transform, false);
            var iconRT = iconGO.GetComponent<RectTransform>();
            iconRT.anchorMin = new Vector2(0.5f, 0.5f);
            iconRT.anchorMax = new Vector2(0.5f, 0.5f);
            iconRT.pivot = new Vector2(0.5f, 0.5f);
            iconRT.sizeDelta = new Vector2(14f, 14f);
            iconRT.anchoredPosition = Vector2.zero;
            var iconImg = iconGO.GetComponent<Image>();
            iconImg.preserveAspect = true;
            iconImg.raycastTarget = false;
            iconImg.sprite = _eyeOpenSprite;

            btn.onClick.AddListener(() => OnEyeClicked(types));
            // Registered in the same list as the panel rows, so RefreshUI paints it the same way.
            _eyeRows.Add((types, iconImg, bgImage));
        }

        /// <summary>
        /// Two clicks on the same button within 0.38 seconds of unscaled time count as a
        /// double-click. Example: Boss clicked at 5.00 records 5.00 and toggles; a click at 5.30
        /// gives 0.30 ≤ 0.38 with the same array, so it solos. The first click's toggle does not
        /// matter, because SoloGroup sets absolute values.
        /// </summary>
        private void OnEyeClicked(Minimap.PinType[] types)
        {
            float now = Time.unscaledTime;
            bool isDouble = (_lastClickTypes == types && (now - _lastClickTime) <= 0.38f);
            // After a double-click the time and types are reset, so a third quick click counts as
            // a new single click and not another double.
            _lastClickTime = isDouble ? -10f : now;
            _lastClickTypes = isDouble ? null : types;

            if (isDouble)
                SoloGroup(types);
            else
                ToggleGroup(types);
        }

        /// <summary>
        /// Draws a 24×24 eye icon in code, open or crossed, on a transparent background.
        /// </summary>
        private static Sprite CreateEyeSprite(bool crossed)
        {
            var tex = new Texture2D(24, 24, TextureFormat.RGBA32, false);
            tex.filterMode = FilterMode.Bilinear;
            var pixels = new Color32[24 * 24];

            for (int i = 0; i < pixels.Length; ++i)
                pixels[i] = new Color32(0, 0, 0, 0);

            var eye = crossed
                ? new Color32(190, 120, 120, 230)
                : new Color32(235, 240, 245, 255);

            var slash = new Color32(235, 95, 95, 255);

            for (int y = 0; y < 24; ++y)
            {
                for (int x = 0; x < 24; ++x)
                {
                    // The ellipse is centered at 11.5 with a horizontal radius of 10 and a
                    // vertical radius of 6. Example: x 21, y 11 gives 0.95² + 0.083² ≈ 0.91.
                    float ox = (x - 11.5f) / 10f;
                    float oy = (y - 11.5f) / 6f;
                    float outer = ox * ox + oy * oy;

                    // Normalized squared distances between 0.58 and 1.02 form a ring, so 0.91 from
                    // the example is drawn, giving an outline rather than a filled shape.
                    if (outer >= 0.58f && outer <= 1.02f)
                        pixels[y * 24 + x] = eye;

                    float dx = x - 11.5f;
                    float dy = y - 11.5f;
                    // The pupil is a disk of radius 3, drawn only on the open eye.
                    if (!crossed && dx * dx + dy * dy <= 9f)
                        pixels[y * 24 + x] = eye;

                    // The slash covers the pixels where x − y is −1, 0 or 1 for x from 3 to 20.
                    // Because it is written after the ring, it overwrites the ring where they
                    // cross.
                    if (crossed)
                    {
                        // diagonal slash through the eye
                        if (Mathf.Abs(x - y) <= 1.4f && x >= 3 && x <= 20)
                            pixels[y * 24 + x] = slash;
                    }
                }
            }

            // Unity fills the texture starting from the bottom-left pixel, so the x = y slash runs
            // from lower left to upper right.
            tex.SetPixels32(pixels);
            // Apply uploads the pixel data; without it the sprite would not show the drawn pixels.
            tex.Apply();

            return Sprite.Create(tex, new Rect(0f, 0f, 24f, 24f), new Vector2(0.5f, 0.5f));
        }

        /// <summary>
        /// Sets the anchors and pivot to the top-left, so the position is measured from the
        /// parent's top-left corner to the element's own top-left corner, and negative y goes down.
        /// </summary>
        private static void SetTopLeft(RectTransform rt, float x, float y)
        {
            rt.anchorMin = new Vector2(0, 1);
            rt.anchorMax = new Vector2(0, 1);
            rt.pivot     = new Vector2(0, 1);
            rt.anchoredPosition = new Vector2(x, y);
        }

        // -----------------------------------------------------------------
        // Behavior
        // -----------------------------------------------------------------

        private void ToggleExpanded()
        {
            // The state is kept in config, so it persists and BuildUI restores it on the next
            // build.
            bool expanded = !MapAndMarkersPlugin.PanelExpanded.Value;
            MapAndMarkersPlugin.PanelExpanded.Value = expanded;
            if (_panelBody != null) _panelBody.SetActive(expanded);
            RefreshUI();
        }

        private void CycleTextMode()
        {
            // Cycles Vanilla to AlwaysShow to AlwaysHide and back to Vanilla; any other value also
            // goes to Vanilla.
            MapAndMarkersPlugin.TextMode.Value = MapAndMarkersPlugin.TextMode.Value switch
            {
                PinTextMode.Vanilla    => PinTextMode.AlwaysShow,
                PinTextMode.AlwaysShow => PinTextMode.AlwaysHide,
                _                      => PinTextMode.Vanilla
            };
            ApplyTextMode();
            RefreshUI();
        }

        /// <summary>Flip the eye state for all types in the group (marker visibility only).</summary>
        private void ToggleGroup(Minimap.PinType[] types)
        {
            // A group counts as visible if any member is, so a partly visible group toggles to
            // fully hidden.
            bool newVisible = !IsGroupVisible(types);
            foreach (var type in types)
                if (MapAndMarkersPlugin.PinVisibilityConfigs.TryGetValue(type, out var cfg))
                    cfg.Value = newVisible;
            ApplyMarkerVisibility();
            RefreshUI();
        }

        /// <summary>Double-click: show group, hide all others.</summary>
        private void SoloGroup(Minimap.PinType[] soloTypes)
        {
            // Each MarkerGroups entry is shown if it shares any type with the solo set, and hidden
            // otherwise. Types that are not in any MarkerGroups entry keep their current values,
            // including soloed ones.
            var solo = new HashSet<Minimap.PinType>(soloTypes);

            foreach (var group in MapAndMarkersPlugin.MarkerGroups)
            {
                bool show = false;
                foreach (var type in group.Types)
                    if (solo.Contains(type))
                        { show = true; break; }

                foreach (var type in group.Types)
                    if (MapAndMarkersPlugin.PinVisibilityConfigs.TryGetValue(type, out var cfg))
                        cfg.Value = show;
            }
            ApplyMarkerVisibility();
            RefreshUI();
        }

        /// <summary>All/None — marker display only, text label settings are unaffected.</summary>
        private void SetAllMarkers(bool visible)
        {
            // Only types listed in MarkerGroups are changed; the text mode is left as it is.
            foreach (var group in MapAndMarkersPlugin.MarkerGroups)
                foreach (var type in group.Types)
                    if (MapAndMarkersPlugin.PinVisibilityConfigs.TryGetValue(type, out var cfg))
                        cfg.Value = visible;
            ApplyMarkerVisibility();
            RefreshUI();
        }

        /// <summary>
        /// Called from Initialize and again each time the large map is opened, so the minimap
        /// fields match config.
        /// </summary>
        internal void ApplyAllSettings()
        {
            ApplyTextMode();
            ApplyMarkerVisibility();
        }

        private void ApplyTextMode()
        {
            // Does nothing if the minimap or the reflected zoom field is unavailable.
            if (_minimap == null || MinimapReflection.ShowNamesZoomField == null) return;

            // AlwaysShow writes 9999, AlwaysHide writes −1, and Vanilla restores the value
            // captured in Initialize.
            float zoom = MapAndMarkersPlugin.TextMode.Value switch
            {
                PinTextMode.AlwaysShow => 9999f,
                PinTextMode.AlwaysHide => -1f,
                _                      => _vanillaShowNamesZoom
            };
            MinimapReflection.ShowNamesZoomField.SetValue(_minimap, zoom);
            // Sets the reflected update flag when that field exists.
            MinimapReflection.UpdateRequiredField?.SetValue(_minimap, true);
        }

        private void ApplyMarkerVisibility()
        {
            if (_minimap == null || MinimapReflection.VisibleIconTypesField == null) return;

            // The array is changed in place, so the minimap sees the new values without the field
            // being set again.
            var visibleIconTypes = MinimapReflection.VisibleIconTypesField.GetValue(_minimap) as bool[];
            if (visibleIconTypes == null) return;

            foreach (var kvp in MapAndMarkersPlugin.PinVisibilityConfigs)
            {
                // The enum value is the array index; types outside the array's bounds are skipped.
                int idx = (int)kvp.Key;
                if (idx >= 0 && idx < visibleIconTypes.Length)
                    visibleIconTypes[idx] = kvp.Value.Value;
            }

            MinimapReflection.UpdateRequiredField?.SetValue(_minimap, true);
        }

        /// <summary>
        /// Returns true if any member's config is true; an empty array or types without config
        /// entries give false.
        /// </summary>
        private static bool IsGroupVisible(Minimap.PinType[] types)
        {
            foreach (var type in types)
                if (MapAndMarkersPlugin.PinVisibilityConfigs.TryGetValue(type, out var cfg) && cfg.Value)
                    return true;
            return false;
        }

        /// <summary>
        /// Reads only config values and rewrites labels, colors and sprites, so repeated calls give
        /// the same result.
        /// </summary>
        internal void RefreshUI()
        {
            if (_headerToggleLabel != null)
                _headerToggleLabel.text = MapAndMarkersPlugin.PanelExpanded.Value
                    ? "Map Visuals [-]"
                    : "Map Visuals [+]";

            if (_textModeLabel != null)
            {
                string modeName = MapAndMarkersPlugin.TextMode.Value switch
                {
                    PinTextMode.AlwaysShow => "Always Show",
                    PinTextMode.AlwaysHide => "Hidden",
                    _                      => "Vanilla"
                };
                _textModeLabel.text = "Text: " + modeName;
            }

            // A visible group gets a green-tinted background and the open eye; a hidden one gets a
            // dimmer gray and the crossed eye.
            foreach (var (types, eyeImg, bgImg) in _eyeRows)
            {
                bool vis = IsGroupVisible(types);
                bgImg.color  = vis ? new Color(0.18f, 0.24f, 0.18f, 0.95f) : new Color(0.12f, 0.12f, 0.14f, 0.7f);
                eyeImg.sprite = vis ? _eyeOpenSprite : _eyeClosedSprite;
            }
        }

        // -----------------------------------------------------------------
        // Widget factories
        // -----------------------------------------------------------------

        /// <summary>
        /// Create a fixed-size button whose label is cloned from the large map's biome name text
        /// when available.
        /// </summary>
        private Button CreateButton(Transform parent, string name, float width, float height,
            Color bgColor, out TMP_Text label)
        {
            // The button's Image color is the background, and the button tints it with the colors
            // below.
            var go = new GameObject(name, typeof(RectTransform), typeof(Image), typeof(Button));
            go.transform.SetParent(parent, false);
            go.GetComponent<RectTransform>().sizeDelta = new Vector2(width, height);
            go.GetComponent<Image>().color = bgColor;
            var btn = go.GetComponent<Button>();
            var colors = btn.colors;
            colors.normalColor      = Color.white;
            // Tint values above 1 on hover are meant to brighten the button's background color.
            colors.highlightedColor = new Color(1.18f, 1.18f, 1.18f, 1f);
            colors.pressedColor     = new Color(0.85f, 0.85f, 0.85f, 1f);
            btn.colors = colors;

            GameObject labelGO;
            TMP_Text labelText;

            // Cloning the large map's biome name text reuses the game's text style; otherwise a
            // plain TextMeshPro label is created.
            if (_minimap != null && _minimap.m_biomeNameLarge != null)
            {
                labelGO = Object.Instantiate(_minimap.m_biomeNameLarge.gameObject, go.transform, false);
                labelGO.name = "Label";
                // Layout components copied from the source are removed, so the RectTransform
                // settings below decide the label's size.
                var le = labelGO.GetComponent<LayoutElement>();
                if (le != null) Object.Destroy(le);
                var csf = labelGO.GetComponent<ContentSizeFitter>();
                if (csf != null) Object.Destroy(csf);
                labelText = labelGO.GetComponent<TMP_Text>();
            }
            else
            {
                labelGO = new GameObject("Label", typeof(RectTransform), typeof(TextMeshProUGUI));
                labelGO.transform.SetParent(go.transform, false);
                labelText = labelGO.GetComponent<TextMeshProUGUI>();
            }

            var labelRT = labelGO.GetComponent<RectTransform>();
            // The label stretches over the whole button with 4 units of horizontal padding on each
            // side.
            labelRT.anchorMin = Vector2.zero;
            labelRT.anchorMax = Vector2.one;
            labelRT.pivot     = new Vector2(0.5f, 0.5f);
            labelRT.offsetMin = new Vector2(4f, 0f);
            labelRT.offsetMax = new Vector2(-4f, 0f);

            // Fixed 14-point, centered, single-line text; text too long for the button ends in an
            // ellipsis, and the label never takes clicks.
            labelText.enableAutoSizing = false;
            labelText.fontSize         = 14f;
            labelText.color            = Color.white;
            labelText.alignment        = TextAlignmentOptions.Center;
            labelText.textWrappingMode = TextWrappingModes.NoWrap;
            labelText.overflowMode     = TextOverflowModes.Ellipsis;
            labelText.raycastTarget    = false;

            label = labelText;
            return btn;
        }
    }
}
