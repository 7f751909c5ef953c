/*
 * Keeps the integer hashes the kid's Animator is driven with: one static field per animator
 * parameter, grouped as triggers, bools, ints and floats, plus two state names. InitializeHashIDs
 * fills them all in one pass with Animator.StringToHash. Callers then pass these ints instead of
 * strings, so no string is hashed on each call. Each string must spell the controller's name
 * exactly, case included, since any other spelling gives a different hash.
 */
using UnityEngine;

/// <summary>
/// Hashes of the kid animator's parameters and states, filled by InitializeHashIDs (AnimHashManager);
/// every field is 0 until then.
/// </summary>
public static class KidAnimHashIDs
{
	/// <summary>
	/// Trigger parameter hashes. In this group and the next three, the string hashed is exactly the
	/// field's own name.
	/// </summary>
	public static int interactWithPlayerTrigger;
	public static int reactionTrigger;
	public static int aweTrigger;
	public static int suddenStopTrigger;
	public static int ladderTrigger;
	public static int climbTrigger;
	public static int nudgeTrigger;
	public static int backAwayTrigger;
	public static int dropTrigger;
	public static int interactionTrigger;
	public static int shrugTrigger;
	public static int movingPlatformTrigger;
	public static int pickUpItemTrigger;
	public static int stashItemTrigger;
	public static int thinkAboutItemTrigger;
	public static int takeOutItemTrigger;
	public static int playerMovedToItemUsePositionTrigger;
	public static int playerUseItemTrigger;
	public static int verticalSliceIntroStartTrigger;
	public static int verticalSliceIntroEndTrigger;
	public static int interruptTrigger;
	public static int endingCinematicTrigger;
	public static int loseBalanceTrigger;

	/// <summary>
	/// Bool parameter hashes.
	/// </summary>
	public static int canInteractWithPlayerBool;
	public static int reactionMirrorBool;
	public static int aweBool;
	public static int onLadderBool;
	public static int ladderTopBool;
	public static int balancingBool;
	public static int groundedBool;
	public static int onMinecartBool;
	public static int movingPlatformBool;
	public static int playerUsingItemBool;

	/// <summary>
	/// Int parameter hashes. The interaction index takes KidInteractiveObject.Animations values, so
	/// its numbering has to match that enum.
	/// </summary>
	public static int reactionIndexInt;
	public static int suddenStopSizeInt;
	public static int climbHeightInt;
	public static int interactionIndexInt;
	public static int interactionVariantInt;
	public static int playerUseItemTypeInt;
	public static int kidItemReactionInt;

	/// <summary>
	/// Float parameter hashes.
	/// </summary>
	public static int hMovementSpeedFloat;
	public static int ladderSpeedFloat;
	public static int angularSpeedFloat;

	/// <summary>
	/// State-name hashes. Unlike the parameters, their strings drop the field's State suffix:
	/// ClimbStruggleState hashes "ClimbStruggle". A bare name like this equals
	/// AnimatorStateInfo.shortNameHash, not fullPathHash, which hashes the layer-qualified path.
	/// </summary>
	public static int ClimbStruggleState;
	public static int TurnInPlaceState;

	/// <summary>
	/// Layer index (not a hash) of the right-arm layer that raises the torch.
	/// </summary>
	public const int RightArmLayer = (int)animationLayers.animRightArmLayer;

	/// <summary>
	/// StringToHash gives the same int for the same string, so calling this again only rewrites
	/// every field with identical values.
	/// </summary>
	public static void InitializeHashIDs()
	{
		// The assignments follow the declaration order: triggers, bools, ints, floats, then
		// states. No line depends on another.
		interactWithPlayerTrigger           = Animator.StringToHash("interactWithPlayerTrigger");
		reactionTrigger                     = Animator.StringToHash("reactionTrigger");
		aweTrigger                          = Animator.StringToHash("aweTrigger");
		suddenStopTrigger                   = Animator.StringToHash("suddenStopTrigger");
		ladderTrigger                       = Animator.StringToHash("ladderTrigger");
		climbTrigger                        = Animator.StringToHash("climbTrigger");
		nudgeTrigger                        = Animator.StringToHash("nudgeTrigger");
		backAwayTrigger                     = Animator.StringToHash("backAwayTrigger");
		dropTrigger                         = Animator.StringToHash("dropTrigger");
		interactionTrigger                  = Animator.StringToHash("interactionTrigger");
		shrugTrigger                        = Animator.StringToHash("shrugTrigger");
		movingPlatformTrigger               = Animator.StringToHash("movingPlatformTrigger");
		pickUpItemTrigger                   = Animator.StringToHash("pickUpItemTrigger");
		stashItemTrigger                    = Animator.StringToHash("stashItemTrigger");
		thinkAboutItemTrigger               = Animator.StringToHash("thinkAboutItemTrigger");
		takeOutItemTrigger                  = Animator.StringToHash("takeOutItemTrigger");
		playerMovedToItemUsePositionTrigger = Animator.StringToHash("playerMovedToItemUsePositionTrigger");
		playerUseItemTrigger                = Animator.StringToHash("playerUseItemTrigger");
		verticalSliceIntroStartTrigger      = Animator.StringToHash("verticalSliceIntroStartTrigger");
		verticalSliceIntroEndTrigger        = Animator.StringToHash("verticalSliceIntroEndTrigger");
		interruptTrigger                    = Animator.StringToHash("interruptTrigger");
		endingCinematicTrigger              = Animator.StringToHash("endingCinematicTrigger");
		loseBalanceTrigger                  = Animator.StringToHash("loseBalanceTrigger");
		canInteractWithPlayerBool = Animator.StringToHash("canInteractWithPlayerBool");
		reactionMirrorBool        = Animator.StringToHash("reactionMirrorBool");
		aweBool                   = Animator.StringToHash("aweBool");
		onLadderBool              = Animator.StringToHash("onLadderBool");
		ladderTopBool             = Animator.StringToHash("ladderTopBool");
		balancingBool             = Animator.StringToHash("balancingBool");
		groundedBool              = Animator.StringToHash("groundedBool");
		onMinecartBool            = Animator.StringToHash("onMinecartBool");
		movingPlatformBool        = Animator.StringToHash("movingPlatformBool");
		playerUsingItemBool       = Animator.StringToHash("playerUsingItemBool");
		reactionIndexInt      = Animator.StringToHash("reactionIndexInt");
		suddenStopSizeInt     = Animator.StringToHash("suddenStopSizeInt");
		climbHeightInt        = Animator.StringToHash("climbHeightInt");
		interactionIndexInt   = Animator.StringToHash("interactionIndexInt");
		interactionVariantInt = Animator.StringToHash("interactionVariantInt");
		playerUseItemTypeInt  = Animator.StringToHash("playerUseItemTypeInt");
		kidItemReactionInt    = Animator.StringToHash("kidItemReactionInt");
		hMovementSpeedFloat = Animator.StringToHash("hMovementSpeedFloat");
		ladderSpeedFloat    = Animator.StringToHash("ladderSpeedFloat");
		angularSpeedFloat   = Animator.StringToHash("angularSpeedFloat");
		// If the controller's state is renamed, only this string must change; the field name can
		// stay.
		ClimbStruggleState = Animator.StringToHash("ClimbStruggle");
		TurnInPlaceState = Animator.StringToHash("TurnInPlace");
	}
}
