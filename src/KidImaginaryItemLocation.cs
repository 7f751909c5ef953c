using System.Collections;
using UnityEngine;
using PrineVia;

/// <summary>
/// A spot where the kid imagines his equipped item into an imaginary one. On arrival he takes the
/// item out and it turns imaginary; a click hands the imaginary item to the player's pointer hand.
/// The app button puts it away again and ends the interaction.
/// </summary>
public class KidImaginaryItemLocation : KidInteractiveObject
{
	public ImaginaryItem.Type itemType;

	private bool _interacting;

	/// <summary>
	/// True while the player holds the imaginary item, until he puts it away.
	/// </summary>
	public bool IsInteracting()
	{
		return _interacting;
	}

	protected override IEnumerator InteractionLoop()
	{
		yield return StartCoroutine(Kid.instance.TakeOutEquippedItem());

		while (!TBDaydreamController.GetButtonDown(TBAVRInputType.ClickButton) || !PlayerInput.instance.HasControl())
		{
			yield return null;
		}
		Kid.instance.GetEquippedItem().gameObject.SetActive(false);
		Player.instance.SetEquippedItem(ImaginaryItemsManager.instance.EquipItemToPlayerHand(itemType));
		Kid.instance.Anim.SetPlayerImaginaryItem(itemType);
		Kid.instance.SetKidWaitingForPlayerToUseItem(true);
		// The app button puts the item away, so it must not pause the game meanwhile.
		PlayerInput.instance.SetCanPause(false);
		_interacting = true;

		while (!TBDaydreamController.GetButtonDown(TBAVRInputType.AppButton))
		{
			yield return null;
		}
		PlayerInput.instance.SetCanPause(true);
		Kid.instance.SetKidWaitingForPlayerToUseItem(false);
		ImaginaryItemsManager.instance.UnequipItemFromPlayerHand(itemType);
		Player.instance.SetEquippedItem(null);
		ThoughtBubble.instance.Hide();
		// The kid's item turns real again, back in his hand.
		Kid.instance.GetEquippedItem().SetImaginary(false);
		Kid.instance.GetEquippedItem().SetEquipped(true);
		Kid.instance.GetEquippedItem().gameObject.SetActive(true);
		_interacting = false;
	}

	/// <summary>
	/// Each visit imagines the item anew; the base would run its empty reverse loop every second visit.
	/// </summary>
	protected override IEnumerator ReverseInteractionLoop()
	{
		return InteractionLoop();
	}
}
