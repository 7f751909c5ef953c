/// <summary>
/// Reticle used over the pause menu's UI. ReticleManager turns its object on when the game pauses
/// and off on resume.
/// </summary>
public class ReticleUIPointer : Reticle
{
	protected override void Awake()
	{
		base.Awake();
		type = ReticleInteractionType.UI;
	}
}
