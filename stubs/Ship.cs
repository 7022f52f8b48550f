// Stand-in for the game's Ship: a ship the player builds and sails, with the name the game shows
// for it. The engine runs Awake when it is built or loaded and OnDestroy when it is destroyed; it
// moves as it sails.
using UnityEngine;

public class Ship : MonoBehaviour
{
    public string m_name = "";

    private void Awake()
    {
    }

    private void OnDestroy()
    {
    }
}
