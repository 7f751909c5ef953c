/*
 * Pressing C tweens this object along world Z by travelDistance over travelTime seconds, with
 * ease-out quadratic motion.
 */
using DG.Tweening;
using UnityEngine;
public class Blah : MonoBehaviour {
    public float travelTime = 2f;
    public float travelDistance = -18f;
    
    // Update is called once per frame
    void Update () {
        if(Input.GetKeyDown(KeyCode.C)) {
            // The target is taken from the position at the moment of the key press, so with the
            // default -18 the object ends 18 units toward world -Z.
            transform.DOMove(transform.position + Vector3.forward * travelDistance, travelTime).SetEase(Ease.OutQuad);
        }
    }
}
