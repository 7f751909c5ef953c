/*
 * Clones the first listed object's shared material, tints the copy with color and gives that one
 * copy to every listed object as its end material; the list must not be empty.
 */
using UnityEngine;

public class ColorTriggeredObjectGroup : MonoBehaviour {
	
	public Color color;
	
	public ColorTriggeredObject[] coloredObjects;
	
	Material _startMat;
	Material _coloredMat;
	
	void Awake() {
		_startMat = coloredObjects[0].GetComponent<Renderer>().sharedMaterial;
		
		_coloredMat = new Material(_startMat);
		_coloredMat.color = color;
		
		for (int i = 0; i < coloredObjects.Length; i++) {
			coloredObjects[i].SetEndMaterial(_coloredMat);
		}
	}
	

}
