/*
 * Trigger volume that, when the kid enters, stops one tutorial sequence, starts another, and by
 * default destroys itself so it fires once.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialTrigger : MonoBehaviour {

    public TutorialSequences sequenceToStart;
    public TutorialSequences sequenceToEnd;
    public bool destroyOnTrigger = true;

    private void OnTriggerEnter(Collider collider) {
        if (collider.gameObject == Kid.instance.gameObject) {
            // Stopping first matters: StopSequence hides the shared message and line, which would
            // otherwise erase the bubble the started sequence shows before its first yield.
            if(sequenceToEnd != null) {
                sequenceToEnd.StopSequence();
            }
            if(sequenceToStart != null) {
                sequenceToStart.StartSequence();
            }
            if(destroyOnTrigger) {
                Destroy(this.gameObject);
            }
        }
    }
}
