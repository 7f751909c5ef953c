/*
 * Takes all grabbing behaviour unchanged from TBGrabbyHand, adding no members.
 */
using UnityEngine;

public class TBDefaultGrabbyHand : PrineVia.TBGrabbyHand
{
}
