/*
 * Defines a ladder volume using a trigger BoxCollider. Top and bottom are points on the object's
 * vertical axis at the collider's world bounds. Start records the initial box for resets and adds
 * a sphere trigger at the top. SetTriggerBounds swaps in one of the serialized alternate boxes by
 * index, and ResetTriggerBounds restores the recorded one.
 */
using UnityEngine;
using PrineVia;

[RequireComponent( typeof( BoxCollider ) )]
public class Ladder : MonoBehaviour
{
    [System.Serializable]
    public struct BoundsDef
    {
        public Vector3 center;
        public Vector3 size;
    }

    private BoxCollider __collider;

    public bool drawGizmos = false;

    public bool boundsChange = false;
    [EasyEditor.Visibility("boundsChange", true)]
    public BoundsDef[] bounds;

    // start defaults
    private Bounds _startingBounds;

    /// <summary>
    /// Forces isTrigger on every access, not just the first.
    /// </summary>
    BoxCollider _collider
    {
        get
        {
            if( !__collider )
            {
                __collider = GetComponent<BoxCollider>();
            }
            __collider.isTrigger = true;

            return __collider;
        }
    }

    public Vector3 top
    {
        // X and z come from the pivot and y from the world bounds. Pivot (2,0,5) with bounds y
        // from 0 to 4 gives (2,4,5).
        get { return new Vector3( transform.position.x, _collider.bounds.max.y, transform.position.z ); }
    }

    public Vector3 bottom
    {
        get { return new Vector3( transform.position.x, _collider.bounds.min.y, transform.position.z ); }
    }

    void Start()
    {
        // store starting bounds for reset
        _startingBounds.center = _collider.center;
        _startingBounds.size = _collider.size;

        // Sphere trigger at the top of the ladder
        SphereCollider topSphereCollider = gameObject.AddComponent<SphereCollider>();
        // Placed once; later SetTriggerBounds calls change the box but leave this sphere where it
        // is.
        topSphereCollider.center = transform.InverseTransformPoint( top );
        // Half of the box's local x size is used, so the radius is in local units.
        topSphereCollider.radius = _collider.size.x / 2;
        topSphereCollider.isTrigger = true;
    }

    public void SetTriggerBounds( int boundsIndex )
    {
        // The index is not range-checked. Center and size are local to the collider's transform.
        _collider.center = bounds[boundsIndex].center;
        _collider.size = bounds[boundsIndex].size;
    }

    public void ResetTriggerBounds()
    {
        _collider.center = _startingBounds.center;
        _collider.size = _startingBounds.size;
    }

    void OnDrawGizmos()
    {
        if( !drawGizmos ) return;

        // draw ladder extremes
        Gizmos.color = Color.green;
        Gizmos.DrawSphere( top, 0.2f );
        Gizmos.color = Color.cyan;
        Gizmos.DrawSphere( bottom, 0.2f );
    }
}
