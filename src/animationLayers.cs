/// <summary>
/// Layer indices of the kid's animator controller. The emotion layers sit at the indices of
/// KidEmotionController.Emotions (Scared 1, Nervous 2).
/// </summary>
public enum animationLayers
{
	animBaseLayer = 0,
	animScaredLayer = 1,
	animNervousLayer = 2,
	animLegLayer = 3,
	animRightArmLayer = 4
}
