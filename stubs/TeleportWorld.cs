// Stand-in for the game's TeleportWorld: a portal the player builds, with the tag text the player
// sets on it. The engine runs Awake when it is built or loaded and OnDestroy when it is removed.
using System.Runtime.CompilerServices;
using UnityEngine;

public class TeleportWorld : MonoBehaviour
{
    private string m_tag;

    private void Awake()
    {
        m_tag = "";
    }

    /// <summary>The player retags the portal.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetText(string text)
    {
        m_tag = text;
    }

    public string GetText() => m_tag;

    private void OnDestroy()
    {
        m_tag = null;
    }
}
