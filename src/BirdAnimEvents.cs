/*
 * Plays crow squawks at the beak and wing sounds at the bird's own transform. Fly-away squawks and
 * flaps are capped by counters that only ever grow.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class BirdAnimEvents : MonoBehaviour
{
    /// <summary>
    /// This field hides the inherited transform property and is filled once in Awake.
    /// </summary>
    [HideInInspector]
    public Transform transform;
    public Transform beak;
    private int _flyAwaySquawkCount;
    private int _flyAwayFlapCount;    
    private int _maxFlyAwaySquawkCount = 5;
    private int _maxFlyAwayFlapCount = 10;

    void Awake()
    {
        transform = GetComponent<Transform>();
    }

    private void PlayThreatSquawk()
    {
        // The pooled effect spawns at the beak but takes the bird body's rotation.
        PoolBoss.SpawnInPool("Crow-Squawk-VFX", beak.position, transform.rotation);
        MasterAudio.PlaySound3DFollowTransform("crow_vox_squawk_scare_kid", beak);
    }

    private void PlayThreatSquawkNoVFX()
    {
        // Because the test is <=, the counter can reach the max before stopping: with a max of 5
        // the squawk plays six times, at counts 0 through 5.
        if (_flyAwaySquawkCount <= _maxFlyAwaySquawkCount)
        {
            MasterAudio.PlaySound3DFollowTransform("crow_vox_squawk_scare_kid", beak);
            _flyAwaySquawkCount++;
        }
    }

    private void PlayIdleSquawk()
    {
        MasterAudio.PlaySound3DFollowTransform("crow_vox_squawk_idle", beak);
    }

    private void PlayIdleWingRustle()
    {
       MasterAudio.PlaySound3DFollowTransform("crow_foley_feather_flutter_short", transform);
    }

    private void PlayWingFlap()
    {
        // The same <= cap lets the flap play eleven times for a max of 10.
        if (_flyAwayFlapCount <= _maxFlyAwayFlapCount)
        {
            MasterAudio.PlaySound3DFollowTransform("crow_foley_feather_flutter_short", transform);
            _flyAwayFlapCount++;
        }
    }
}
