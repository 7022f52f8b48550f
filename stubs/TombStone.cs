// Stand-in for the game's TombStone: the headstone placed where the player died, holding the
// player's items. Taking them all clears it, and the game then removes it. A headstone whose area
// unloads goes away (Destroy) without being cleared.
using System.Runtime.CompilerServices;
using UnityEngine;

public class TombStone : MonoBehaviour
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void TakeAllItems()
    {
        Destroy(gameObject);
    }
}
