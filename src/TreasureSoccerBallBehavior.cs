/*
 * Lets the player spin a soccer ball treasure. Enabling sets its tooltip, and each button press
 * plays a kick sound and spins the model.
 */
using UnityEngine;
using DarkTonic.MasterAudio;
using DG.Tweening;
using I2.Loc;

public class TreasureSoccerBallBehavior : TreasureBehavior {

    public Transform soccerBallModel;

    protected override void OnEnable()
    {
        base.OnEnable();
        if (TreasureCollection.instance != null) {
            TreasureCollection.instance.SetTreasureBehaviorTooltip(ScriptLocalization.Get("TreasureInteraction_Spin"));
        }
    }

    protected override void OnDisable()
    {
        // Kills tweens that target this object's transform.
        transform.DOKill();
        base.OnDisable();
    }

    protected override void OnButtonDown()
    {
        base.OnButtonDown();
        MasterAudio.PlaySound3DAtTransform("treasure_soccer_kick", soccerBallModel);
        // Adds 300 degrees about local Y over one second, easing out. Because the rotation is
        // blendable, presses during a spin add to it.
        soccerBallModel.DOBlendableLocalRotateBy(new Vector3(0, 300, 0), 1f, RotateMode.LocalAxisAdd).SetEase(Ease.OutQuad);
    }
}
