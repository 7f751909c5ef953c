using UnityEngine;
using PrineVia;

/// <summary>
/// Receives the kid clips' animation events that no other component on the model handles.
/// Animation events call these methods by name.
/// </summary>
public class KidAnimEvents : MonoBehaviour
{
	private TBAudioActor _audioActor;

	private void Awake()
	{
		_audioActor = GetComponent<TBAudioActor>();
	}

	/// <summary>
	/// The ending line plays from the kid's hips, which follow the body through the ending
	/// animation.
	/// </summary>
	private void PlayCineEndingVO()
	{
		_audioActor.transform = GetComponentInChildren<BoneReferences>().hips;
		_audioActor.PlayClip("k_vo_ending", false, true);
	}
}
