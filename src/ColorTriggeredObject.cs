/*
 * Switches the renderer's shared material to an end material supplied from outside on forward, and
 * back to the material captured in Awake on reverse.
 */
using UnityEngine;
using System.Collections;

public class ColorTriggeredObject : TriggeredObject {
	
	public bool startTriggered;
	
	Renderer _Renderer;
	Material _startMaterial;
	Material _endMaterial;
	
	protected override void Awake () {
		base.Awake ();
		
		_Renderer = GetComponent<Renderer> ();
		
		_startMaterial = _Renderer.sharedMaterial;
	}
	
	/// <summary>
	/// Start follows the scene's Awake calls, so a group's Awake has had the chance to set the end
	/// material first.
	/// </summary>
	void Start() {
		if (startTriggered) {
			PlayForward();
		}
	}
	
	public void SetEndMaterial (Material mat) {
		_endMaterial = mat;
	}
	
	protected override IEnumerator PlayForwardLoop () {
		_Renderer.sharedMaterial = _endMaterial;
		yield return null;
	}
	
	protected override IEnumerator PlayReverseLoop () {
		_Renderer.sharedMaterial = _startMaterial;
		yield return null;
	}
}
