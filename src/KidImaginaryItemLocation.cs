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
	/// True from the kid's arrival until the player puts the imaginary item away.
	/// </summary>
	public bool IsInteracting()
	{
		return _interacting;
	}

	protected override IEnumerator InteractionLoop()
	{
		_interacting = true;
		yield return StartCoroutine(Kid.instance.TakeOutEquippedItem());

		while (!TBDaydreamController.GetButtonDown(TBAVRInputType.ClickButton))
		{
			yield return null;
		}
		Kid.instance.GetEquippedItem().gameObject.SetActive(false);
		Player.instance.SetEquippedItem(ImaginaryItemsManager.instance.EquipItemToPlayerHand(itemType));
		Kid.instance.Anim.SetPlayerImaginaryItem(itemType);
		Kid.instance.SetKidWaitingForPlayerToUseItem(true);

		while (!TBDaydreamController.GetButtonDown(TBAVRInputType.AppButton))
		{
			yield return null;
		}
		Kid.instance.SetKidWaitingForPlayerToUseItem(false);
		ImaginaryItemsManager.instance.UnequipItemFromPlayerHand(itemType);
		Player.instance.SetEquippedItem(null);
		Kid.instance.GetEquippedItem().gameObject.SetActive(true);
		_interacting = false;
	}
}
