/*
 * Empty component that HandRefs and TBHand only store references to.
 */
using UnityEngine;

public class TBEquippyHand : MonoBehaviour 
{
}
