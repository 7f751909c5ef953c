/*
 * Switches a mesh and an optional light between an on look and an off look, with a short off blink
 * that signals a repeated TurnOn.
 */
using UnityEngine;

public class IndicatorLight : MonoBehaviour {
	
	public Mesh onMesh;
	public Mesh offMesh;
	
	public Color onColor;
	public Color offColor;
	
	private Light _light;
	private MeshFilter _meshFilter;
	
	private bool _isOn = false;

	void Awake () {
		_meshFilter = GetComponent<MeshFilter>();
		_light = GetComponent<Light>();
		
		if (_light != null) {
			_light.color = offColor;
		}
	}
		
	/// <summary>
	/// Shows the off look, then restores the on look 0.1 seconds later; cancelling first restarts
	/// that timer, so rapid repeats each get the full blink.
	/// </summary>
	public void Flash () {
		CancelInvoke ("ForceOnMesh");

		if (_meshFilter != null) {
			_meshFilter.mesh = offMesh;
		}
		
		if (_light != null) {
			_light.color = offColor;
		}
		
		Invoke("ForceOnMesh", 0.1f);
	}
	
	public void TurnOn () {
		// Turning on a light that is already on blinks it instead.
		if (_isOn) {
			Flash ();
			return;
		}
		
		_isOn = true;
		
		if (_meshFilter != null) {
			_meshFilter.mesh = onMesh;
		}
		
		if (_light != null) {
			_light.color = onColor;
		}
	}
	
	/// <summary>
	/// Restores the on look without touching _isOn; TurnOff cancels it.
	/// </summary>
	void ForceOnMesh() {
		if (_meshFilter != null) {
			_meshFilter.mesh = onMesh;
		}
		
		if (_light != null) {
			_light.color = onColor;
		}
	}
	
	public void TurnOff () {
		if (!_isOn) {
			return;
		}
		
		_isOn = false;
		CancelInvoke ("ForceOnMesh");
		
		if (_meshFilter != null) {
			_meshFilter.mesh = offMesh;
		}		
		
		if (_light != null) {
			_light.color = offColor;
		}
	}
}
