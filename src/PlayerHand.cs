using UnityEngine;

/// <summary>
/// The player's virtual hand on the controller. While wave detection is on, side-to-side swings
/// of the hand are counted, and enough swings in quick succession raise OnWave.
/// </summary>
public class PlayerHand : MonoBehaviour
{
	public static PlayerHand instance;

	public delegate void WaveEvent();
	public static event WaveEvent OnWave;

	[Tooltip("The hand model; its children hold the hand's Animator and renderers.")]
	public Transform handTransform;
	[Tooltip("Degrees the hand must turn in one direction for a swing to count.")]
	public float minSwingAngle = 20f;
	[Tooltip("Swings needed for a wave.")]
	public int swingsPerWave = 3;
	[Tooltip("Seconds allowed between swings before the count starts over.")]
	public float maxTimeBetweenSwings = 0.6f;

	private Renderer[] _renderers;
	private bool _detectWave;
	private float _lastYaw;
	private float _swingAngle;
	private int _swingCount;
	private float _lastSwingTime;

	private void Awake()
	{
		instance = this;
		_renderers = handTransform.GetComponentsInChildren<Renderer>(true);
	}

	private void Update()
	{
		if (!_detectWave)
		{
			return;
		}
		float yaw = handTransform.eulerAngles.y;
		float delta = Mathf.DeltaAngle(_lastYaw, yaw);
		_lastYaw = yaw;
		if (Time.time - _lastSwingTime > maxTimeBetweenSwings)
		{
			_swingCount = 0;
		}
		// A change of direction ends the current swing; it counts if it was wide enough.
		if (delta != 0f && Mathf.Sign(delta) != Mathf.Sign(_swingAngle) && _swingAngle != 0f)
		{
			if (Mathf.Abs(_swingAngle) >= minSwingAngle)
			{
				_swingCount++;
				_lastSwingTime = Time.time;
			}
			_swingAngle = 0f;
		}
		_swingAngle += delta;
		if (_swingCount >= swingsPerWave)
		{
			_swingCount = 0;
			if (OnWave != null)
			{
				OnWave();
			}
		}
	}

	public Transform GetHandTransform()
	{
		return handTransform;
	}

	public void SetWaveDetection(bool on)
	{
		if (on && !_detectWave)
		{
			_lastYaw = handTransform.eulerAngles.y;
			_swingAngle = 0f;
			_swingCount = 0;
		}
		_detectWave = on;
	}

	public void ToggleRenderer(bool on)
	{
		for (int i = 0; i < _renderers.Length; i++)
		{
			_renderers[i].enabled = on;
		}
	}
}
