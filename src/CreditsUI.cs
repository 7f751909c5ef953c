/*
 * Component with no behaviour of its own; the main menu finds its object by type and slides it in
 * as the credits screen.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class CreditsUI : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
    }
}
