/*
 * Drives scripted tutorial prompts, one component per prompt chain. The chosen Sequence picks a
 * branch of a single coroutine, and that branch polls game singletons each frame. Each branch
 * shows localized or literal bubbles through the shared TutorialMessage and draws guide lines with
 * the shared TutorialLine. StartSequence launches the coroutine, either from Start when
 * startOnLoad is set or from outside callers such as TutorialTrigger. StopSequence stops every
 * coroutine on this component and hides both shared visuals. Because the message and line are
 * singletons, two running sequences overwrite each other's bubble and line.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PrineVia;

public class TutorialSequences : MonoBehaviour {

    /// <summary>
    /// When true, Start launches the configured sequence; otherwise something else must call
    /// StartSequence, such as a TutorialTrigger.
    /// </summary>
    public bool startOnLoad = false;
    /// <summary>
    /// Selects the branch SequenceRoutine runs and, for WaveAtKid only, whether OnEnable subscribes
    /// to waving; None, UseItem and QuitItem have no branch, so their coroutine finishes at once.
    /// </summary>
    public Sequence sequence = Sequence.None;
    /// <summary>
    /// Scene anchors indexed per branch: MovementStart reads 0–2, GrabHandle 0 and 2, ItemPickup
    /// 1–5, InteractionIconUsage and UseSlingshot 0–1, UseBolt 0–2, the others 0; a shorter array
    /// throws IndexOutOfRangeException when that index is reached.
    /// </summary>
    public DisplayPositions[] displayPositions;
    /// <summary>
    /// Read only by the UseSlingshot branch, which draws the guide line to it and waits for its hit
    /// count to rise above zero.
    /// </summary>
    [EasyEditor.Visibility("sequence", Sequence.UseSlingshot)]
    public SlingshotTarget target;

    /// <summary>
    /// Set by OnWave and never cleared here, so once true the WaveAtKid branch skips its prompt on
    /// any later run.
    /// </summary>
    private bool _playerWaved = false;

    [System.Serializable]
    public class DisplayPositions {
        public Transform transform;        
    }

    public enum Sequence {
        None, MovementStart, MovementEnd, ItemPickup, GrabHandle, WaveAtKid, UseItem, 
        UseBolt, RaiseHand, UseSlingshot, QuitItem, InteractionIconUsage
    }

    /// <summary>
    /// Only WaveAtKid listens for waves; OnDisable mirrors this switch to remove the same handler.
    /// </summary>
    private void OnEnable() {
        switch (sequence) {
            case Sequence.WaveAtKid:
                PlayerHand.OnWave += OnWave;
                break;
        }
    }

    private void OnDisable() {
        switch (sequence) {
            case Sequence.WaveAtKid:
                PlayerHand.OnWave -= OnWave;
                break;
        }
    }

    private void Start() {
        if(startOnLoad) {
            StartSequence();
        }
    }

    /// <summary>
    /// Each call starts an independent coroutine, so calling it twice runs the branch twice in
    /// parallel.
    /// </summary>
    public void StartSequence() {
        StartCoroutine(SequenceRoutine(sequence));
    }

    /// <summary>
    /// StopAllCoroutines also ends MovementStart's self-restarted coroutines, since they run on
    /// this component; the hide calls clear whatever the shared singletons show, even if another
    /// sequence put it there.
    /// </summary>
    public void StopSequence() {
        StopAllCoroutines();
        TutorialMessage.instance.HideTutorialMessage();
        TutorialLine.instance.HideLine();
    }

    /// <summary>
    /// Each branch is a linear show, wait, hide script; every wait is a loop yielding null (one
    /// frame) or WaitForSeconds, so conditions are re-read once per frame or per interval.
    /// </summary>
    private IEnumerator SequenceRoutine(Sequence seq) {
        switch (seq) {
            case Sequence.MovementStart:

                // Repeats until the player starts moving the kid: each pass shows message 01 with
                // a line to the kid, waits for the reticle to enter range, then shows 02 with the
                // controller graphic and click button; leaving range without moving starts another
                // pass.
                while(!ReticleKidNavArrow.instance.IsMovingKid()) {
                    TutorialMessage.instance.ShowTutorialMessage(I2.Loc.ScriptLocalization.Get("Tutorial_MovementStart_01"), displayPositions[0].transform.position,
                    TutorialMessage.BubbleSize.Small, TutorialMessage.TextPosition.Middle, TutorialMessage.GraphicPosition.None);
                    TutorialLine.instance.DrawLine(Kid.instance.transform);

                    while (!ReticleKidNavArrow.instance.IsWithinRange()) {
                        yield return null;
                    }
                    TutorialLine.instance.HideLine();
                    TutorialMessage.instance.ShowTutorialMessage(I2.Loc.ScriptLocalization.Get("Tutorial_MovementStart_02"), displayPositions[1].transform.position,
                        TutorialMessage.BubbleSize.Medium, TutorialMessage.TextPosition.Bottom, TutorialMessage.GraphicPosition.Top, DaydreamControllerGraphic.instance);

                    // The click-button highlight is only shown after the bubble finishes
                    // animating.
                    while (TutorialMessage.instance.IsAnimating()) {
                        yield return null;
                    }
                    
                    DaydreamControllerGraphic.instance.ShowButton(TBAVRInputType.ClickButton);
                    // Exits when moving starts or the reticle leaves range; the outer loop
                    // condition then decides between moving on and re-prompting.
                    while (ReticleKidNavArrow.instance.IsWithinRange()) {
                        if (ReticleKidNavArrow.instance.IsMovingKid()) {
                            break;
                        }
                        yield return null;
                    }
                }

                TutorialMessage.instance.ShowTutorialMessage(I2.Loc.ScriptLocalization.Get("Tutorial_MovementStart_03"), displayPositions[2].transform.position,
                    TutorialMessage.BubbleSize.Medium, TutorialMessage.TextPosition.Bottom, TutorialMessage.GraphicPosition.Top, DaydreamControllerGraphic.instance);

                while(TutorialMessage.instance.IsAnimating()) {
                    yield return null;
                }
                DaydreamControllerGraphic.instance.ShowButton(TBAVRInputType.ClickButton, false);
                DaydreamControllerGraphic.instance.StartRotationRoutine();
                TutorialLine.instance.DrawLine(ReticleManager.instance.transform, false);

                // Once the kid stops, the branch restarts itself as a fresh coroutine and this one
                // ends, so MovementStart cycles until StopSequence halts it.
                while(true) {
                    if (!ReticleKidNavArrow.instance.IsMovingKid()) {
                        StartCoroutine(SequenceRoutine(Sequence.MovementStart));
                        break;
                    }
                    yield return null;
                }
                break;
            case Sequence.MovementEnd:
                // Shows a bubble and returns immediately; nothing here hides it, so it stays until
                // another sequence or StopSequence replaces or hides it.
                TutorialMessage.instance.ShowTutorialMessage(I2.Loc.ScriptLocalization.Get("Tutorial_MovementEnd_01"), displayPositions[0].transform.position,
                    TutorialMessage.BubbleSize.Small, TutorialMessage.TextPosition.Middle, TutorialMessage.GraphicPosition.None);
                break;
            case Sequence.GrabHandle:

                // Loops until something is selected: with nothing hovered it shows 01 and waits
                // for a hover, then shows 02 and a line to displayPositions[2]; while hovered but
                // unselected it only yields, and losing the hover re-shows 01 while that line
                // stays drawn.
                while (ReticleManager.instance.GetSelectedInteractiveObject() == null) {
                    if (!ReticleManager.instance.HasHoveredInteractiveObject()) {
                        TutorialMessage.instance.ShowTutorialMessage(I2.Loc.ScriptLocalization.Get("Tutorial_GrabHandle_01"), displayPositions[0].transform.position,
                            TutorialMessage.BubbleSize.Small, TutorialMessage.TextPosition.Middle, TutorialMessage.GraphicPosition.None);

                        while (!ReticleManager.instance.HasHoveredInteractiveObject()) {
                            yield return null;
                        }

                        TutorialLine.instance.HideLine();
                        TutorialMessage.instance.ShowTutorialMessage(I2.Loc.ScriptLocalization.Get("Tutorial_GrabHandle_02"), displayPositions[0].transform.position,
                            TutorialMessage.BubbleSize.Small, TutorialMessage.TextPosition.Middle, TutorialMessage.GraphicPosition.None);
                        TutorialLine.instance.DrawLine(displayPositions[2].transform);
                    }
                    yield return null;
                }
                TutorialLine.instance.HideLine();
                TutorialMessage.instance.ShowTutorialMessage(I2.Loc.ScriptLocalization.Get("Tutorial_GrabHandle_03"), displayPositions[0].transform.position,
                    TutorialMessage.BubbleSize.Small, TutorialMessage.TextPosition.Middle, TutorialMessage.GraphicPosition.None);

                // The branch ends once the selection is released.
                while (ReticleManager.instance.GetSelectedInteractiveObject() != null) {
                    yield return null;
                }
                TutorialMessage.instance.HideTutorialMessage();
                break;
            case Sequence.ItemPickup:
                
                // displayPositions[1] must carry an Item and [3] a KidInteractiveObject; a missing
                // component makes GetComponent return null and the icon call throw.
                InteractionIcon icon = displayPositions[1].transform.gameObject.GetComponent<Item>().GetInteractionIcon();

                while(!icon.IsInKidRange()) {
                    yield return null;
                }

                TutorialMessage.instance.ShowTutorialMessage(I2.Loc.ScriptLocalization.Get("Tutorial_ItemPickup_01"), displayPositions[2].transform.position, 
                    TutorialMessage.BubbleSize.Small, TutorialMessage.TextPosition.Middle);
                TutorialLine.instance.DrawLine(icon.actionIconRenderer.transform);
                // The icon's GameObject going inactive is taken as the interaction done; the
                // second icon repeats the same range, prompt, wait pattern.
                while (icon.gameObject.activeSelf) {
                    yield return null;
                }
                TutorialMessage.instance.HideTutorialMessage();
                TutorialLine.instance.HideLine();

                InteractionIcon itemUseIcon = displayPositions[3].transform.gameObject.GetComponent<KidInteractiveObject>().GetInteractionIcon();
                while(!itemUseIcon.IsInKidRange()) {
                    yield return null;
                }

                TutorialMessage.instance.ShowTutorialMessage(I2.Loc.ScriptLocalization.Get("Tutorial_ItemPickup_01"), displayPositions[4].transform.position,
                    TutorialMessage.BubbleSize.Small, TutorialMessage.TextPosition.Middle);
                TutorialLine.instance.DrawLine(itemUseIcon.actionIconRenderer.transform);
                while (itemUseIcon.gameObject.activeSelf) {
                    yield return null;
                }
                TutorialLine.instance.HideLine();
                TutorialMessage.instance.HideTutorialMessage();

                // Three literal prompts follow: wait for the kid's equipped item to be imaginary,
                // ask to grab the horn, wait until the player holds an item, ask to scare the
                // crows, then hide on a main-button press.
                while (!Kid.instance.GetEquippedItem().IsImaginary()) {
                    yield return null;
                }

                TutorialMessage.instance.ShowTutorialMessage("Grab the horn!", displayPositions[4].transform.position,
                    TutorialMessage.BubbleSize.Small, TutorialMessage.TextPosition.Middle);

                while (!Player.instance.HasEquippedItem()) {
                    yield return null;
                }

                TutorialMessage.instance.ShowTutorialMessage("Scare the crows!", displayPositions[5].transform.position,
                    TutorialMessage.BubbleSize.Small, TutorialMessage.TextPosition.Middle);

                while (!PlayerInput.instance.IsPressingMainButton()) {
                    yield return null;
                }
                TutorialMessage.instance.HideTutorialMessage();
                break;
            case Sequence.InteractionIconUsage:
                // Unity's overloaded == treats a destroyed transform as null, so a missing
                // treasure cancels the branch.
                if(displayPositions[0].transform == null) {
                    break;
                }
                InteractionIcon treasureIcon = displayPositions[0].transform.gameObject.GetComponent<KidTreasure>().GetInteractionIcon();
                // The range wait gives up after 10 seconds of summed frame time, about 600 frames
                // at 60 fps, and shows the prompt anyway.
                float waitTime = 0.0f;
                while (!treasureIcon.IsInKidRange()) {
                    waitTime += Time.deltaTime;
                    if(waitTime > 10.0f) {
                        break;
                    }
                    yield return null;
                }

                TutorialMessage.instance.ShowTutorialMessage(I2.Loc.ScriptLocalization.Get("Tutorial_InteractionIconUsage_01"), displayPositions[1].transform.position,
                    TutorialMessage.BubbleSize.Small, TutorialMessage.TextPosition.Middle);
                TutorialLine.instance.DrawLine(treasureIcon.actionIconRenderer.transform);
                while (treasureIcon.gameObject.activeSelf) {
                    yield return null;
                }
                TutorialMessage.instance.HideTutorialMessage();
                TutorialLine.instance.HideLine();
                break;
            case Sequence.WaveAtKid:
                // If the wave happened before this branch runs, no prompt is shown at all.
                if (!_playerWaved) {
                    TutorialMessage.instance.ShowTutorialMessage(I2.Loc.ScriptLocalization.Get("Tutorial_WaveAtKid_01"), displayPositions[0].transform.position,
                    TutorialMessage.BubbleSize.Medium, TutorialMessage.TextPosition.Bottom, TutorialMessage.GraphicPosition.Top, HandGraphic.instance);

                    while (TutorialMessage.instance.IsAnimating()) {
                        yield return null;
                    }

                    // Polls the flag that OnWave sets, which needs the handler OnEnable
                    // subscribed.
                    while (!_playerWaved) {
                        yield return null;
                    }
                    
                    TutorialMessage.instance.HideTutorialMessage();
                }
                break;
            case Sequence.UseBolt:
                KidBoltSlot boltSlot = displayPositions[0].transform.gameObject.GetComponent<KidBoltSlot>();
                Bolt bolt = displayPositions[1].transform.GetComponent<Bolt>();
                // Halves the shared message's scale and nothing restores it, so each UseBolt run
                // halves it again (0.5, then 0.25) and later sequences show at the reduced size.
                TutorialMessage.instance.transform.localScale *= 0.5f;

                // Polls once a second, so the prompt can appear up to a second after the player
                // picks something up.
                while (!Player.instance.HasEquippedItem()) {
                    yield return new WaitForSeconds(1.0f);
                }

                TutorialMessage.instance.ShowTutorialMessage("Insert the bolt", displayPositions[2].transform.position,
                TutorialMessage.BubbleSize.Medium, TutorialMessage.TextPosition.Middle);
                TutorialLine.instance.DrawLine(displayPositions[0].transform);

                while (!bolt.IsPlacedInSlot()) {
                    yield return null;
                }

                TutorialLine.instance.HideLine();

                // Each pass re-prompts to grab the bolt when it is not held, then asks to
                // twist; releasing the bolt before the slot completes starts another pass.
                while (!boltSlot.IsComplete()) {
                    if (!bolt.IsGrabbedByPlayer()) {
                        TutorialMessage.instance.ShowTutorialMessage("Grab the bolt", displayPositions[2].transform.position, TutorialMessage.BubbleSize.Medium, TutorialMessage.TextPosition.Middle);                                   
                        while (!bolt.IsGrabbedByPlayer()) {
                            yield return null;
                        }
                    }

                    TutorialLine.instance.HideLine();
                    TutorialMessage.instance.ShowTutorialMessage("Twist it in", displayPositions[2].transform.position, TutorialMessage.BubbleSize.Medium, TutorialMessage.TextPosition.Middle);

                    while (bolt.IsGrabbedByPlayer()) {
                        yield return null;
                    }
                }
                TutorialMessage.instance.HideTutorialMessage();
                TutorialLine.instance.HideLine();
                break;
            case Sequence.RaiseHand:
                // Placed 3 units along the camera rig's forward and 0.4 higher, e.g. a rig at the
                // origin facing +Z gives (0, 0.4, 3); the branch ends at once, leaving the bubble
                // up.
                TutorialMessage.instance.ShowTutorialMessage(I2.Loc.ScriptLocalization.Get("Tutorial_RaiseHand_01"), TBCameraRig.instance.transform.position + 
                    (TBCameraRig.instance.transform.forward * 3.0f) + new Vector3(0.0f, 0.4f, 0.0f), TutorialMessage.BubbleSize.Medium,
                    TutorialMessage.TextPosition.Middle);
                break;
            case Sequence.UseSlingshot:
                // FindObjectOfType returns one active instance; if none exists, location is null
                // and the IsInteracting call throws.
                KidImaginaryItemLocation location = FindObjectOfType<KidImaginaryItemLocation>();

                while (!location.IsInteracting()) {
                    yield return new WaitForSeconds(2.0f);
                }

                TutorialMessage.instance.ShowTutorialMessage(I2.Loc.ScriptLocalization.Get("Tutorial_UseSlingshot_01"), displayPositions[0].transform.position,
                    TutorialMessage.BubbleSize.Medium, TutorialMessage.TextPosition.Bottom, TutorialMessage.GraphicPosition.Top, DaydreamControllerGraphic.instance);

                while (TutorialMessage.instance.IsAnimating()) {
                    yield return null;
                }
                DaydreamControllerGraphic.instance.ShowButton(TBAVRInputType.ClickButton);

                // With no slingshot found, the charge wait is skipped and the release prompt
                // follows immediately.
                SlingshotImaginaryItem slingshot = FindObjectOfType<SlingshotImaginaryItem>();
                while (slingshot != null) {
                    Debug.Log("Waiting for full charge");
                    if (slingshot.IsFullyCharged()) {
                        break;
                    }
                    // Re-aims the bubble each frame so its forward axis points away from the
                    // camera rig's center, keeping it turned to the player while they charge.
                    TutorialMessage.instance.transform.rotation = Quaternion.LookRotation(TutorialMessage.instance.transform.position - TBCameraRig.instance.GetTBCenter().position);
                    yield return null;
                }
                TutorialMessage.instance.ShowTutorialMessage(I2.Loc.ScriptLocalization.Get("Tutorial_UseSlingshot_02"), displayPositions[0].transform.position,
                    TutorialMessage.BubbleSize.Small, TutorialMessage.TextPosition.Middle);

                // Releasing the click button ends this wait and moves on to the aim-at-target
                // prompt.
                while (TBDaydreamController.GetButton(TBAVRInputType.ClickButton)) {
                    yield return null;
                }

                TutorialMessage.instance.ShowTutorialMessage(I2.Loc.ScriptLocalization.Get("Tutorial_UseSlingshot_03"), displayPositions[1].transform.position,
                    TutorialMessage.BubbleSize.Small, TutorialMessage.TextPosition.Middle);

                TutorialLine.instance.DrawLine(target.transform);
                // Ends only once the target reports at least one hit.
                while (target.GetHitCount() == 0) {
                    yield return null;
                }

                TutorialMessage.instance.HideTutorialMessage();
                TutorialLine.instance.HideLine();

                // After a 2-second pause, if the player has already left the item location, the
                // exit hint (04 with the app button) is skipped.
                yield return new WaitForSeconds(2.0f);

                if (!location.IsInteracting()) {
                    break;
                }

                TutorialMessage.instance.ShowTutorialMessage(I2.Loc.ScriptLocalization.Get("Tutorial_UseSlingshot_04"), displayPositions[0].transform.position,
                    TutorialMessage.BubbleSize.Medium, TutorialMessage.TextPosition.Bottom, TutorialMessage.GraphicPosition.Top, DaydreamControllerGraphic.instance);

                while (TutorialMessage.instance.IsAnimating()) {
                    yield return null;
                }
                DaydreamControllerGraphic.instance.ShowButton(TBAVRInputType.AppButton);

                // Re-finds the location every frame rather than using the cached one.
                while (FindObjectOfType<KidImaginaryItemLocation>().IsInteracting()) {
                    yield return null;
                }
                TutorialMessage.instance.HideTutorialMessage();
                break;
        }
    }

    /// <summary>
    /// Yields each frame until the reticle is within the kid's range.
    /// </summary>
    private IEnumerator WaitForReticleReachKidRange() {
        while(!ReticleKidNavArrow.instance.IsWithinRange()) {
            yield return null;
        }
    }

    /// <summary>
    /// Yields each frame until the player starts moving the kid.
    /// </summary>
    private IEnumerator WaitForPlayerToStartMovingKid() {
        while(!ReticleKidNavArrow.instance.IsMovingKid()) {
            yield return null;
        }
    }

    /// <summary>
    /// Subscribed to PlayerHand.OnWave only when sequence is WaveAtKid.
    /// </summary>
    private void OnWave() {
        _playerWaved = true;
    }
}
