using UnityEngine;



/// <summary>
/// The DangerZone is an area(or collider) that forces the Kid to go to a safe spot.
/// 
/// Table Of Contents
/// 1. Check
/// 2. OnTriggerEnter
/// 3. OnTriggerExit
/// 4. SetSelected
/// 5. OnDrawGizmos
/// </summary>
[RequireComponent(typeof(BoxCollider))]
public class DangerZone : MonoBehaviour
{

    // safe zone transforms for the kid. If more than 1, pick closest one
    public Transform[] safeZone;
    /// <summary>
    /// Set only by SetSelected; Check clears it after one send, so the kid is sent once per
    /// selection.
    /// </summary>
    private bool _selected;

    [HideInInspector]
    public bool kidInside;

    /// <summary>
    /// Backing field for the lazy _collider getter below, filled on first use so it also works in
    /// the editor before Awake.
    /// </summary>
    private Collider __collider;
    private Collider _collider
    {
        get
        {
            if (!__collider) {
                __collider = GetComponent<Collider>();
            }
            return __collider;
        }
    }

    #region 1. Check

    /// <summary>
    /// Sends the kid only when a selection and the kid's presence coincide, so it is called from
    /// both trigger entry and SetSelected.
    /// </summary>
    private void Check()
    {
        // if the kid is in here, and no dimension is selected then send the kid to a safe zone.
        if (!_selected || !kidInside || safeZone.Length < 1) return;

        _selected = false; // this stops the overlap from sending pip to the safe zone multiple times at a time.
        Debug.Log("sending kid to safe zone");

        // if there is only 1 point, pick that.
        if (safeZone.Length == 1)
        {
			if(safeZone[0] != null)
            	Kid.instance.Controller.SetDestinationTransform(safeZone[0]);
        }
        else
        {
            // If safeZone[0] is null the distance stays infinite and any non-null later entry
            // wins; if every entry is null, safeZone[index] is still used.
            int index = 0;
            float distance = Mathf.Infinity;
			if(safeZone[0] != null)
            	distance = Vector3.Distance(Kid.instance.transform.position, safeZone[0].position);

            // Starts at 1 because entry 0 already set the starting distance.
            for (int i = 1; i < safeZone.Length; i++)
            {
				if(safeZone[i] != null)
				{
	                float dist = Vector3.Distance(Kid.instance.transform.position, safeZone[i].position);
	                if (dist < distance)
	                {
	                    index = i;
	                    distance = dist;
	                }
				}
            }

            Kid.instance.Controller.SetDestinationTransform(safeZone[index]);
        }
    }
    #endregion

    #region 2. OnTriggerEnter

    private void OnTriggerEnter(Collider other)
    {
        if (Kid.instance && Kid.instance.gameObject == other.gameObject)
        {
            kidInside = true;
            Check();
        }
    }
    #endregion

    #region 3. OnTriggerExit

    private void OnTriggerExit(Collider other)
    {
        if (Kid.instance && Kid.instance.gameObject == other.gameObject)
        {
            kidInside = false;
        }
    }
    #endregion

    #region 4. SetSelected

    public void SetSelected(bool b)
    {
        _selected = b;
        if (b) Check();
    }
    #endregion

    #region 5. OnDrawGizmos

    public bool drawGizmos = true;
    void OnDrawGizmos()
    {
        // Runs in the editor as well, so a non-trigger collider is switched to trigger while the
        // scene is viewed.
        if (_collider && !_collider.isTrigger)
        {
            Debug.LogError("danger zone's collider is not a trigger! Fixing " + name);
            _collider.isTrigger = true;
        }

        if (!drawGizmos) return;
        // draw our collider first then the safe spots
        if (_collider)
        {
            Gizmos.color = Color.red;
            if (_collider is BoxCollider)
            {
                BoxCollider col = _collider as BoxCollider;
                // Box is drawn in local space via the matrix; the sphere branch keeps this matrix
                // too.
                Gizmos.matrix = transform.localToWorldMatrix;
                Gizmos.DrawWireCube(col.center, col.size);
            }
            else if (_collider is SphereCollider)
            {
                SphereCollider col = _collider as SphereCollider;
                Gizmos.DrawWireSphere(col.center, col.radius);
            }
            else if (_collider is MeshCollider)
            {
                MeshCollider col = _collider as MeshCollider;
                Gizmos.DrawWireMesh(col.sharedMesh, transform.position, transform.rotation, transform.lossyScale);
            }
            else
            {
                Gizmos.DrawWireSphere(transform.position, 1);
            }
        }

        // Reset so safe spots are drawn at their world positions and not through the box matrix.
        Gizmos.matrix = Matrix4x4.identity;
        Gizmos.color = Color.cyan;
        for (int i = 0; i < safeZone.Length; i++)
        {
			if(safeZone[i])
            	Gizmos.DrawSphere(safeZone[i].position, 0.25f);
        }
    }
    #endregion
}
