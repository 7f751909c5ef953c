/*
 * Runs the static hash ID setup of five animation ID holders once, from Awake.
 */
using UnityEngine;

public class AnimHashManager: MonoBehaviour
{
    void Awake()
    {
        KidAnimHashIDs.InitializeHashIDs();
        EnemyAnimHashIDs.InitHashIDs();
        HandAnimHashIDs.InitializeHashIDs();
        BirdAnimHashIDs.InitializeHashIDs();
        SlingshotAnimHashIDs.InitHashIDs();
    }
}
