/*
 * Keeps a power relay's two inputs, receiving power and connected. Each input adds or removes one
 * charge on the MultiInputTrigger on the same object. The hum is a looping sound: the with-motor
 * loop when connected and the no-motor loop otherwise. It is replaced whenever either input
 * changes while power is on. Four pistons have looping yoyo tweens that stay paused until
 * MovePistons.
 */
using UnityEngine;
using DG.Tweening;
using DarkTonic.MasterAudio;

public class JunkyardPowerRelay : MonoBehaviour
{
    public bool receivingPowerAtStart = false;
    public Transform[] pistons;
    public ParticleSystem[] sparkVFX;

    MultiInputTrigger _MultiInputTrigger;
    bool _receivingPower = false;
    bool _connected = false;
    /// <summary>
    /// Four tweens, created paused in Awake, so pistons needs at least four entries.
    /// </summary>
    Tween[] _pistonTweens;
    PlaySoundResult _chargedLoop;
    float _pistonMoveDistance = .6f;
    float _pistonMoveTime = .12f;

    void Awake()
    {
        _MultiInputTrigger = GetComponent<MultiInputTrigger>();
        InitPistonTweens();

        // Only sets the flag; OnEnable then applies the charge and hum without the connect sound.
        if (receivingPowerAtStart)
            _receivingPower = true;
    }

    void OnEnable()
    {
        // Adds the charge that OnDisable removed (or the starting power's) back.
        if (_receivingPower)
            SetReceivingPower(true, false);
    }

    void OnDisable()
    {
        // The hum stops and the power's charge is taken back; OnEnable restores both.
        if (_chargedLoop != null)
            _chargedLoop.ActingVariation.Stop();

        if (_receivingPower)
            _MultiInputTrigger.RemoveCharge();
    }

    void InitPistonTweens()
    {
        _pistonTweens = new Tween[4];
        // Targets come from the world positions at Awake. Pistons 0 and 1 go 0.6 along their own
        // up and pistons 2 and 3 go 0.6 the other way, each leg taking 0.12 s, looping forever.
        _pistonTweens[0] = pistons[0].DOMove(pistons[0].position + pistons[0].up * _pistonMoveDistance, _pistonMoveTime).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine).Pause();
        _pistonTweens[1] = pistons[1].DOMove(pistons[1].position + pistons[1].up * _pistonMoveDistance, _pistonMoveTime).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine).Pause();
        _pistonTweens[2] = pistons[2].DOMove(pistons[2].position + pistons[2].up * -_pistonMoveDistance, _pistonMoveTime).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine).Pause();
        _pistonTweens[3] = pistons[3].DOMove(pistons[3].position + pistons[3].up * -_pistonMoveDistance, _pistonMoveTime).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine).Pause();
    }

    public void SetReceivingPower(bool val, bool playSound = true)
    {
        // Not idempotent: every call adds or removes a charge, so two true calls in a row add two.
        // Callers must alternate true and false to keep the count balanced.
        _receivingPower = val;
        ToggleSparkVFX(val);

        if (val)
        {
            if (playSound)
                MasterAudio.PlaySound3DAtTransform("junkyard_powerRelay_powered_connection_connect", transform);

            if (_connected)
            {
                // Stops the current loop before starting another, so only one hum plays.
                if (_chargedLoop != null)
                    _chargedLoop.ActingVariation.Stop();

                _chargedLoop = MasterAudio.PlaySound3DAtTransform("junkyard_powerRelay_powered_loop_withMotor", transform);
            }
            else
            {
                if (_chargedLoop != null)
                    _chargedLoop.ActingVariation.Stop();

                _chargedLoop = MasterAudio.PlaySound3DAtTransform("junkyard_powerRelay_powered_loop_noMotor", transform);
            }

            _MultiInputTrigger.AddCharge();
        }
        else
        {
            if (playSound)
                MasterAudio.PlaySound3DAtTransform("junkyard_powerRelay_powered_connection_disconnect", transform);

            if (_chargedLoop != null)
                _chargedLoop.ActingVariation.Stop();

            _MultiInputTrigger.RemoveCharge();
        }
    }

    public void SetReceivingPowerTrueWithDelay(float delay)
    {
        // Invoke finds the method by name, so SetReceivingPowerTrue must keep that name. The
        // delayed call plays the connect sound.
        Invoke("SetReceivingPowerTrue", delay);
    }

    void SetReceivingPowerTrue()
    {
        SetReceivingPower(true);
    }

    void ToggleSparkVFX(bool on)
    {
        for (int i = 0; i < sparkVFX.Length; i++)
            sparkVFX[i].gameObject.SetActive(on);
    }

    public void SetConnected(bool val)
    {
        // Connection adds its own charge, independent of power: powered and connected gives two
        // charges, powered alone gives one.
        _connected = val;

        if (val)
        {
            _MultiInputTrigger.AddCharge();
            if (_receivingPower)
            {
                if (_chargedLoop != null)
                    _chargedLoop.ActingVariation.Stop();

                _chargedLoop = MasterAudio.PlaySound3DAtTransform("junkyard_powerRelay_powered_loop_withMotor", transform);
            }
        }
        else
        {
            _MultiInputTrigger.RemoveCharge();
            if (_receivingPower)
            {
                if (_chargedLoop != null)
                    _chargedLoop.ActingVariation.Stop();

                _chargedLoop = MasterAudio.PlaySound3DAtTransform("junkyard_powerRelay_powered_loop_noMotor", transform);
            }
        }
    }

    public void MovePistons()
    {
        // Play resumes each tween from where it was paused; StopPistons can leave the pistons
        // mid-stroke.
        for (int i = 0; i < _pistonTweens.Length; i++)
            _pistonTweens[i].Play();
    }

    public void StopPistons()
    {
        for (int i = 0; i < _pistonTweens.Length; i++)
            _pistonTweens[i].Pause();
    }
}
