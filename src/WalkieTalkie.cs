/*
 * Shows or hides its whole GameObject through a single toggle method.
 */
using UnityEngine;


public class WalkieTalkie : MonoBehaviour {

    public void ToggleVisibility(bool on)
    {
        gameObject.SetActive(on);
    }
}
