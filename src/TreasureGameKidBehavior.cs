using UnityEngine;
using MiniGame;
using I2.Loc;

/// <summary>
/// The handheld GameKid: shows its mini-game while selected, and the click button is the game's
/// button.
/// </summary>
public class TreasureGameKidBehavior : TreasureBehavior
{
	public GameboyGame game;

	protected override void OnEnable()
	{
		base.OnEnable();
		game.gameObject.SetActive(true);
		if (TreasureCollection.instance != null)
		{
			TreasureCollection.instance.SetTreasureBehaviorTooltip(ScriptLocalization.Get("TreasureInteraction_Interact"));
		}
	}

	protected override void OnDisable()
	{
		game.gameObject.SetActive(false);
		base.OnDisable();
	}

	protected override void OnButtonDown()
	{
		base.OnButtonDown();
		GameboyGame.instance.OnButtonPressed();
	}
}
