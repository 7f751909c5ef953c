/// <summary>
/// The waving hand shown with the wave tutorial.
/// </summary>
public class HandGraphic : TutorialGraphic
{
	public static HandGraphic instance;

	protected override void Awake()
	{
		instance = this;
		base.Awake();
	}
}
