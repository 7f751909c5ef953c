/*
 * ConnectionPoint marks a spot on a track by its alpha and stores that spot's point in the track's
 * local space. Junction pairs two such points and carries an active flag and gizmo settings. Its
 * query methods find a point, track or alpha by track reference or track index. CompareJunction
 * treats two junctions as the same when they join the same two track indices and each side's alpha
 * matches within 0.01 (or Mathf.Approximately), whichever order the points are stored in.
 */
using UnityEngine;

[System.Serializable]
public class ConnectionPoint
{
    public float alpha;
    public TrackDef trackDef;
    /// <summary>
    /// Filled once in the constructor from the alpha given then; later changes to alpha do not
    /// recompute it.
    /// </summary>
    public Vector3 localPosition;

    public ConnectionPoint(TrackDef trackDef, float alpha)
    {
        this.trackDef = trackDef;
        this.alpha = alpha;

        // Samples the track's curve at alpha; the result is in the track's local space, which is
        // why GetWorldPosition goes through the track transform.
        this.localPosition = trackDef.track.InterpCurve3D(0, alpha, true);
    }

    public Vector3 GetWorldPosition()
    {
        // Uses the track's current transform, so the world position follows the track if it moves.
        return trackDef.track.transform.TransformPoint(localPosition);
    }
}

[System.Serializable]
public class Junction
{
    public ConnectionPoint connectionPoint1;
    public ConnectionPoint connectionPoint2;
    public bool connectionActive;
    
    public float gizmosVerticalOffset = 0;  // user editable
    public bool drawGizmos = true;
    /// <summary>
    /// Alpha tolerance used by CompareJunction on each side of the pair.
    /// </summary>
    float _junctionComparisonDistance = 0.01f;



    public Junction(ConnectionPoint connectionPoint1, ConnectionPoint connectionPoint2, bool connectionActive = false)
    {
        this.connectionPoint1 = connectionPoint1;
        this.connectionPoint2 = connectionPoint2;
        this.connectionActive = connectionActive;

        this.drawGizmos = true;
    }

    public bool ContainsConnectionPoint(ConnectionPoint point)
    {
        // Reference comparison: a different ConnectionPoint instance at the same track and alpha
        // does not match.
        return (this.connectionPoint1 == point || this.connectionPoint2 == point); // compare instances
    }

    public bool ContainsTrack(MegaShape track)
    {
        return (this.connectionPoint1.trackDef.track == track || this.connectionPoint2.trackDef.track == track);

    }

    public bool ContainsTrack(TrackDef trackDef)
    {
        return (this.connectionPoint1.trackDef == trackDef || this.connectionPoint2.trackDef == trackDef);
    }

    public bool ContainsTrack(int trackIndex)
    {
        return (this.connectionPoint1.trackDef.index == trackIndex || this.connectionPoint2.trackDef.index == trackIndex);
    }

    public bool ContainsTrackPair(int trackIndex1, int trackIndex2)
    {
        // When both indices are equal, e.g. (3, 3), this is true as soon as either point lies on
        // track 3.
        return ((this.ContainsTrack(trackIndex1) && this.ContainsTrack(trackIndex2)));
    }

    public bool CompareJunction(Junction otherJunction)
    {
        // Example: this = (track 2, 0.50) + (track 5, 0.20), other = (track 5, 0.205) + (track 2,
        // 0.50). The pair matches, index 2 differs from 5 so the swapped branch runs, 0.50 vs 0.50
        // and 0.20 vs 0.205 (difference 0.005 < 0.01) match, and the result is true.
        if (this.ContainsTrackPair(otherJunction.connectionPoint1.trackDef.index, otherJunction.connectionPoint2.trackDef.index))
        {
            if (this.connectionPoint1.trackDef.index == otherJunction.connectionPoint1.trackDef.index)
            {
                // Both alphas must match; Approximately also accepts values that differ by less
                // than the float tolerance.
                if ((Mathf.Abs(this.connectionPoint1.alpha - otherJunction.connectionPoint1.alpha) < _junctionComparisonDistance ||
                Mathf.Approximately(this.connectionPoint1.alpha, otherJunction.connectionPoint1.alpha))
                && (Mathf.Abs(this.connectionPoint2.alpha - otherJunction.connectionPoint2.alpha) < _junctionComparisonDistance ||
                Mathf.Approximately(this.connectionPoint2.alpha, otherJunction.connectionPoint2.alpha)))
                {
                    return true;
                }
                else
                    return false;
            }
            else if (this.connectionPoint1.trackDef.index == otherJunction.connectionPoint2.trackDef.index)
            {
                if ((Mathf.Abs(this.connectionPoint1.alpha - otherJunction.connectionPoint2.alpha) < _junctionComparisonDistance ||
                Mathf.Approximately(this.connectionPoint1.alpha, otherJunction.connectionPoint2.alpha))
                && (Mathf.Abs(this.connectionPoint2.alpha - otherJunction.connectionPoint1.alpha) < _junctionComparisonDistance ||
                Mathf.Approximately(this.connectionPoint2.alpha, otherJunction.connectionPoint1.alpha)))
                {
                    return true;
                }
                else
                    return false;
            }
            else
                return false;
        }
        else
            return false;
    }

    public TrackDef GetTrackByIndex(int index)
    {
        if (this.connectionPoint1.trackDef.index == index)
            return this.connectionPoint1.trackDef;
        else if (this.connectionPoint2.trackDef.index == index)
            return this.connectionPoint2.trackDef;
        else
            return null;
    }

    /// <summary>
    /// Returns -1 when neither point is on that track, so callers must check for it.
    /// </summary>
    public float GetConnectionAlphaByTrackIndex(int index)
    {
        if (this.connectionPoint1.trackDef.index == index)
            return this.connectionPoint1.alpha;
        else if (this.connectionPoint2.trackDef.index == index)
            return this.connectionPoint2.alpha;
        else
            return -1f;
    }

    /// <summary>
    /// Does nothing when the index is not found; if both points share the index, only the first is
    /// changed.
    /// </summary>
    public void SetConnectionAlphaByTrackIndex(int index, float alpha)
    {
        if (this.connectionPoint1.trackDef.index == index)
            this.connectionPoint1.alpha = alpha;
        else if (this.connectionPoint2.trackDef.index == index)
            this.connectionPoint2.alpha = alpha;
    }

    public ConnectionPoint GetOtherConnectionPoint(ConnectionPoint point)
    {
        // ConnectionPoint does not override Equals, so this is an instance check; a point that
        // matches neither side gets connectionPoint1 back.
        return this.connectionPoint1.Equals(point) ? this.connectionPoint2 : this.connectionPoint1;
    }

    public ConnectionPoint GetOtherConnectionPoint(TrackDef track)
    {
        // A track that matches neither side also returns connectionPoint1.
        if (this.connectionPoint1.trackDef == track)
            return this.connectionPoint2;
        else
            return this.connectionPoint1;
    }

    public TrackDef GetTrackDefByTrack(MegaShape track)
    {
        if (this.connectionPoint1.trackDef.track == track)
            return this.connectionPoint1.trackDef;
        else if (this.connectionPoint2.trackDef.track == track)
            return this.connectionPoint2.trackDef;
        else
            return null;
    }

    public float GetDistanceBetweenConnectionPoints()
    {
        // Straight-line world distance between the two points, not a distance measured along
        // either track.
        return Vector3.Distance(this.connectionPoint1.GetWorldPosition(), this.connectionPoint2.GetWorldPosition());
    }
}
