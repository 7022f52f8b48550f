// Stand-in for Unity's UI package (UnityEngine.UI): the plug-in's widgets, with no rendering.
// A button's onClick really calls its listeners when it is invoked.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Color color = Color.white;
        public Sprite sprite;
        public bool preserveAspect;
        public bool raycastTarget = true;
    }

    public struct ColorBlock
    {
        public Color normalColor, highlightedColor, pressedColor;
    }

    public class Button : Behaviour
    {
        public readonly ButtonClickedEvent onClick = new ButtonClickedEvent();
        public ColorBlock colors;

        public class ButtonClickedEvent
        {
            private readonly List<Action> _listeners = new List<Action>();
            public void AddListener(Action listener) => _listeners.Add(listener);
            public void Invoke() => _listeners.ForEach(listener => listener());
        }
    }

    public class LayoutElement : Behaviour { }

    public class ContentSizeFitter : Behaviour { }
}
