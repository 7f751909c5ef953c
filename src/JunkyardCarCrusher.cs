/*
 * CrushCar runs one crushing sequence at a time. The saws start and a start sound plays; a second
 * later the doors close and the engine shakes for sequenceLength seconds. Then the PoolBossHelper
 * spawns its configured object, the grind effect is despawned, vfxTrigger is switched back on, and
 * the doors reopen unless oneTimeUse is set. SpawnVFX starts the looping grind effect at the third
 * saw and stores it so the sequence end or OnDestroy can despawn it.
 */
using UnityEngine;
using System.Collections;
using DarkTonic.MasterAudio;

public class JunkyardCarCrusher : MonoBehaviour
{
    public RotatorTriggeredObject[] doors;
    public RotatorTriggeredObject[] saws;
    public Transform engine;
    public TriggerVolume vfxTrigger;
    public float engineShakeAmount = 0.1f;
    public bool oneTimeUse;

    PoolBossHelper _JunkCubeSpawner;
    Vector3 _engineStartPos;
    bool _playing;
    Transform _vfx;
    /// <summary>
    /// The shake phase lasts 3 seconds; Awake gives the saws 5 seconds of movement.
    /// </summary>
    float sequenceLength = 3f;

    void Awake()
    {
        _JunkCubeSpawner = GetComponent<PoolBossHelper>();

        for (int i = 0; i < saws.Length; i++)
            saws[i].movementTime = sequenceLength + 2f;

        _engineStartPos = engine.localPosition;
    }

    public void CrushCar()
    {
        // While a run is in progress, further calls are dropped rather than queued.
        if (_playing)
            return;

        StartCoroutine(CrushCarRoutine());
    }

    void OnDestroy()
    {
        // Returns a grind effect that is still playing to the pool if the crusher is destroyed
        // mid-sequence.
        if (_vfx != null)
            PoolBoss.Despawn(_vfx);
    }

    IEnumerator CrushCarRoutine()
    {
        _playing = true;

        SpinSaws();
        MasterAudio.PlaySound3DAtTransform("junkyard_car_crusher_start", transform);

        yield return new WaitForSeconds(1f);

        RotateDoors(true);

        float startTime = Time.time;
        float endTime = startTime + sequenceLength;

        MasterAudio.PlaySound3DAtTransform("car_grind", transform);
        MasterAudio.PlaySound3DAtTransform("junkyard_car_crusher_enter", transform);

        while (Time.time < endTime)
        {
            // Each frame picks a new random offset inside a sphere of radius engineShakeAmount
            // around the start position; with 0.1 the engine moves at most 0.1 units.
            engine.localPosition = _engineStartPos + Random.insideUnitSphere * engineShakeAmount;
            yield return null;
        }

        _JunkCubeSpawner.SpawnConfiguredObject();
        MasterAudio.PlaySound3DAtTransform("junkyard_car_crusher_dispense", transform);
        MasterAudio.PlaySound3DAtTransform("junkyard_car_crusher_stop", transform);
        PoolBoss.Despawn(_vfx);
        _vfx = null;
        vfxTrigger.gameObject.SetActive(true);
        // Puts the engine back exactly at rest after the last random offset.
        engine.localPosition = _engineStartPos;

        // With oneTimeUse the doors stay closed. _playing is still cleared below, so a later
        // CrushCar can run again.
        if (!oneTimeUse)
            RotateDoors(false);

        _playing = false;
    }

    void RotateDoors(bool close)
    {
        if (close)
        {
            for (int i = 0; i < doors.Length; i++)
                doors[i].PlayForward();
        }
        else
        {
            for (int i = 0; i < doors.Length; i++)
                doors[i].PlayReverse();
        }
    }

    void SpinSaws()
    {
        for (int i = 0; i < saws.Length; i++)
            saws[i].PlayForward();
    }

    public void SpawnVFX()
    {
        // Needs at least three entries in saws.
        _vfx = PoolBoss.SpawnInPool("Car-Grind-VFX-Loop", saws[2].transform.position, Quaternion.Euler(-90, 0, 0));
    }
}
