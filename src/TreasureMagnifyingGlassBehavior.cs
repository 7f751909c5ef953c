/*
 * Drives a separate camera from the lens of a held magnifying glass. The lens mesh is shown only
 * while the behavior is enabled, and the arm model's centered alignment is toggled along with it.
 */
using UnityEngine;
using PrineVia;

public class TreasureMagnifyingGlassBehavior : TreasureBehavior {

    public Transform cameraTransform;
    public Transform lensTransform;
    private Vector3 _facingPoint;
	private Vector3 _lensUpPoint;
	
    void Start()
    {
        // Aligns the camera to the rig center, then unparents it so Update can set its world pose
        // freely.
        cameraTransform.MakeZeroedChildOf(TBCameraRig.instance.GetTBCenter());
        cameraTransform.SetParent(null);
    }

    protected override void OnEnable()
    {
        if (lensTransform != null) {
            lensTransform.gameObject.GetComponent<MeshRenderer>().enabled = true;
        }
        TBDaydreamArmModel.instance.ToggleCenteredAlignment(true);
        base.OnEnable();
    }
    protected override void OnDisable()
    {
        if (lensTransform != null) {
            lensTransform.gameObject.GetComponent<MeshRenderer>().enabled = false;
        }
        TBDaydreamArmModel.instance.ToggleCenteredAlignment(false);
        base.OnDisable();
        
    }
    
    void Update()
	{
		_facingPoint = lensTransform.position + TBCameraRig.instance.GetTBCenter().transform.forward * 0.5f;
		_lensUpPoint = lensTransform.position + lensTransform.up * 5f;
        cameraTransform.position = lensTransform.position;
        // Looks along the line from a point 0.5 units ahead of the rig center's forward to a point
        // 5 units up the lens, keeping world up.
        cameraTransform.rotation = Quaternion.LookRotation( _lensUpPoint - _facingPoint, Vector3.up );
    }
}
