using DG.Tweening;
using EasyEditor;
using Rewired;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This class uses splines to build a full mine cart track.
/// It can contain multiple tracks, and junctions (which are essentially enabled connections between
/// two track pieces).
/// </summary>
public class MineCartTrack : MonoBehaviour
{
    // Track things

    // Track pieces maintain references to each other.
    // If no junction is allowed between them,
    // they will not know about each other.
    [Inspector(group = "Splines")]
    public TrackDef[] trackPieces;
    /// <summary>
    /// Hand-placed junctions that the distance search would not find; Awake appends copies of these
    /// to the junctions list.
    /// </summary>
    public Junction[] manualJunctions;

    // List that holds the base junctions. This needs to be calculated
    [Inspector(group = "Junction Defs")]
    public List<Junction> junctions = new List<Junction>();

    // Debug stuff

    // Float that represents the radius of the junction sphere gizmo
    [Inspector(group = "Debug")]
    public float junctionGizmoRadius = 0.1f;

    // Font size for the debug label to drive off
    public int junctionLabelFontSize = 20;

    private List<PlayerSplineMover> _splineMovers = new List<PlayerSplineMover>();

    //===============
    // MONO functions
    //===============

    void Awake()
    {
        // Manual junctions must be in the list before InitTrackDefs runs, or their connection
        // points are never registered on the track pieces.
        AddManualJunctionsToList();
        // This rebuilds each piece's connection list from the junctions alone, so a connection
        // point that belongs to no junction is dropped at startup.
        InitTrackDefs();
    }

    //==================
    // Utility functions
    //==================

    /// <summary>
    /// Called at Awake, this function initializes references to the list of track
    /// pieces so that they can recognize their parent track.
    /// 
    /// This also adds all discrete junctions to both track pieces,
    /// enabling them to recognize each other as connectable.
    /// </summary>
    void InitTrackDefs()
    {
        // For each track piece, initialize the spline reference to this object so we can manipulate the track
        for (int i = 0; i < trackPieces.Length; i++)
        {
            trackPieces[i].SetMineCartTrack(this);
        }

        // For each junction, clear both trackPieces' connectionPoint lists
        for (int i = 0; i < junctions.Count; i++)
        {
            // All clears run before any adds, because one piece can sit in several junctions and a
            // clear placed later would wipe the points already added for it.
            junctions[i].connectionPoint1.trackDef.connectionPoints.Clear();
            junctions[i].connectionPoint2.trackDef.connectionPoints.Clear();
        }

        // For each junction, add the connection points to both connectionPoint lists
        for (int i = 0; i < junctions.Count; i++)
        {
            // AddConnectionPoint skips a point the list already holds, so a point shared by
            // several junctions is listed once.
            junctions[i].connectionPoint1.trackDef.AddConnectionPoint(junctions[i].connectionPoint1);
            junctions[i].connectionPoint2.trackDef.AddConnectionPoint(junctions[i].connectionPoint2);
        }
    }

    /// <summary>
    /// Copies over all entries from the manualJunctions array to the main junctions list.
    /// </summary>
    void AddManualJunctionsToList()
    {
        for (int i = 0; i < manualJunctions.Length; i++)
        {
            junctions.Add(new Junction(manualJunctions[i].connectionPoint1, 
                manualJunctions[i].connectionPoint2, 
                manualJunctions[i].connectionActive));
        }
    }

    //==========================
    // Public utility functions
    //==========================

    /// <summary>
    /// Enables junctions and connection points that interact with <paramref name="track"/>.
    /// </summary>
    /// <param name="track"></param>
    public void EnableAllJunctionsWithTrack(TrackDef track)
    {
        // Only enabling looks at canConnect; disabling below always runs, so a piece that cannot
        // connect can still be cut off.
        if (track.canConnect)
        {
            for (int i = 0; i < track.connectionPoints.Count; i++)
            {
                // One toggle per connection point; a piece with no connection points changes
                // nothing.
                junctions.ToggleJunctionsWithConnectionPoint(track.connectionPoints[i], true);
            }
        }
    }

    /// <summary>
    /// Disables junctions and connection points that interact with <paramref name="track"/>.
    /// </summary>
    /// <param name="track"></param>
    public void DisableAllJunctionsWithTrack(TrackDef track)
    {
        for (int i = 0; i < track.connectionPoints.Count; i++)
        {   
            junctions.ToggleJunctionsWithConnectionPoint(track.connectionPoints[i], false);
        }
    }

    /// <summary>
    /// Enables junctions and connection points that interact with <paramref name="index"/>.
    /// </summary>
    /// <param name="index"></param>
    public void EnableAllJunctionsWithTrackIndex(int index)
    {
        if (trackPieces[index].canConnect)
        {
            for (int i = 0; i < trackPieces[index].connectionPoints.Count; i++)
            {
                junctions.ToggleJunctionsWithConnectionPoint(trackPieces[index].connectionPoints[i], true);
            }
        }
    }

    /// <summary>
    /// Disables junctions and connections with <paramref name="index"/>.
    /// </summary>
    /// <param name="index"></param>
    public void DisableAllJunctionsWithTrackIndex(int index)
    {
        for (int i = 0; i < trackPieces[index].connectionPoints.Count; i++)
        {
            junctions.ToggleJunctionsWithConnectionPoint(trackPieces[index].connectionPoints[i], false);
        }
    }

    /// <summary>
    /// Enables junction at <paramref name="junctionIndex"/>.
    /// </summary>
    /// <param name="junctionIndex"></param>
    public void EnableJunction(int junctionIndex)
    {
        junctions[junctionIndex].connectionActive = true;
    }

    /// <summary>
    /// Disables junction at <paramref name="junctionIndex"/>.
    /// </summary>
    /// <param name="junctionIndex"></param>
    public void DisableJunction(int junctionIndex)
    {
        junctions[junctionIndex].connectionActive = false;
    }

    /// <summary>
    /// Toggles junction <paramref name="junctionIndex"/>.
    /// </summary>
    /// <param name="junctionIndex"></param>
    public void ToggleJunction(int junctionIndex)
    {
        junctions[junctionIndex].connectionActive = !junctions[junctionIndex].connectionActive;
    }

    /// <summary>
    /// Toggles all junctions in list.
    /// </summary>
    /// <param name="on"></param>
    public void ToggleAllJunctions(bool on)
    {
        for (int i = 0 ; i < junctions.Count; i++)
        {
            junctions[i].connectionActive = on;
        }
    }

    /// <summary>
    /// Grabs and returns a TrackDef by its index.
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public TrackDef GetTrackDefWithIndex(int index)
    {
        for (int i = 0; i < trackPieces.Length; i++)
        {
            // Matches on the stored index field, not the array slot, and gives null when no piece
            // carries that index.
            if (trackPieces[i].index == index)
            {
                return trackPieces[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Registers a PlayerSplineMover to this track.
    /// </summary>
    /// <param name="splineMover"></param>
    public void RegisterSplineMover(PlayerSplineMover splineMover)
    {
        _splineMovers.Add(splineMover);
    }

    private void SetOneMinusAlphaOfMineCartsUsingTrack(TrackDef track)
    {
        for (int i = 0; i < _splineMovers.Count; i++)
        {
            if (_splineMovers[i].GetCurrentTrack() == track)
            {
                _splineMovers[i].OverrideOneMinusProgress();
            }
        }
    }

    /// <summary>
    /// Scans every junction without stopping early, so the result is true if any junction joins the
    /// two pieces, whatever their order in the pair.
    /// </summary>
    bool TrackJunctionExists(int trackIndex1, int trackIndex2)
    {
        bool exists = false;

        for (int i = 0; i < junctions.Count; i++)
        {
            exists |= junctions[i].ContainsTrackPair(trackIndex1, trackIndex2);
        }

        return exists;
    }

    //================
    // Editor Functions
    //================

    /// <summary>
    /// Generates all the Junctions in the level and stores them in a List.
    /// </summary>
    [Inspector(group = "Junction Defs", order = 1)]
    public void CalculateJunctions()
    {        
        // Only the list is cleared; the connection points on the pieces stay, so
        // AddNewConnectionPoint below reuses them by alpha.
        junctions.Clear();

        CalculateJunctionsAdditive();
    }

    /// <summary>
    /// Generates Junctions in the level, but keeps the old ones in the list.
    /// </summary>
    [Inspector(group = "Junction Defs", order = 2)]
    public void CalculateJunctionsAdditive()
    {
        // Start number of junctions at 0
        int numJunctions = 0;
 
        // For every track piece in the track,
        for (int i = 0; i < trackPieces.Length; i++)
        {
            // Initialize that track reference so we can call track-related functions
            trackPieces[i].InitTrackReference(i);

            // Grab the world position of each end of the track
            Vector3 start = trackPieces[i].transform.TransformPoint(trackPieces[i].track.InterpCurve3D(0, 0, true));
            // Alpha 0 and 1 are the two ends of spline 0, so only track ends can start a junction;
            // the other piece can be met anywhere along it.
            Vector3 end = trackPieces[i].transform.TransformPoint(trackPieces[i].track.InterpCurve3D(0, 1, true));

            // For every other track piece,
            for (int j = 0; j < trackPieces.Length; j++)
            {
                // If this isn't the same trackpiece,
                if (trackPieces[j] != trackPieces[i])
                {
                    // Initialize its inner reference so we can use its index
                    trackPieces[j].InitTrackReference(j);

                    // distance from a point
                    float alpha = 0;
                    // alpha is filled with the closest position on piece j, and that value becomes
                    // piece j's connection point.
                    float distance = DistanceBetweenPointAndClosestPointOnSpline(start, trackPieces[j].track, ref alpha);

                    // If there's a point below a certain distance,
                    if (CloseEnoughToCreateJunction(distance))
                    {
                        // Piece i's start knot is snapped onto piece j, so after one pass the gap
                        // is zero and a rerun finds the same junction again.
                        if (trackPieces[i].canBeAdjustedOnJunctionCalculation)
                        {
                            // We need to move track piece 1's knot to match the knot on track2
                            trackPieces[i].track.SetKnotPos(0, 0, trackPieces[i].transform.InverseTransformPoint(
                                trackPieces[j].transform.TransformPoint(
                                    trackPieces[j].track.InterpCurve3D(0, alpha, true))));
                        }

                        // Connection point 1 should be added to junction at 0
                        // Connection point 2 at alpha
                        Junction junction = new Junction(trackPieces[i].AddNewConnectionPoint(0), trackPieces[j].AddNewConnectionPoint(alpha), false);                        
                        
                        // Each pair is visited as (i, j) and as (j, i), so without this check a
                        // shared end would be logged twice.
                        if (!junctions.ContainsJunction(junction))
                        {
                            // Log this junction as a Junction
                            junctions.Add(junction);
                            numJunctions += 1;
                        }
                    }

                    // Do the same for the end of the track
                    distance = DistanceBetweenPointAndClosestPointOnSpline(end, trackPieces[j].track, ref alpha);

                    if (CloseEnoughToCreateJunction(distance))
                    {
                        if (trackPieces[i].canBeAdjustedOnJunctionCalculation)
                        {
                            // We need to move the end of the current track to match the end of the found track
                            trackPieces[i].track.SetKnotPos(
                                0,
                                trackPieces[i].track.splines[0].knots.Count - 1,
                                trackPieces[i].transform.InverseTransformPoint(
                                trackPieces[j].transform.TransformPoint(
                                    trackPieces[j].track.InterpCurve3D(0, alpha, true))));
                        }

                        // Connection point alpha 1 stands for the end of piece i, matching knot
                        // Count - 1 being moved above.
                        Junction junction = new Junction(trackPieces[i].AddNewConnectionPoint(1), trackPieces[j].AddNewConnectionPoint(alpha), false);

                        if (!junctions.ContainsJunction(junction))
                        {
                            // Log this junction as a Junction
                            junctions.Add(junction);
                            numJunctions += 1;
                        }
                    }
                }
            }
        }

        // The count leaves out junctions that already existed, so an additive run can report 0
        // even though it found matches.
        Debug.Log(numJunctions + " junctions added.");
    }

    /// <summary>
    /// Recalculates all Junctions, keeping each junction's active state if the count is unchanged.
    /// </summary>
    [Inspector(group = "Junction Defs", order = 3)]
    public void CalculateJunctionsKeepConnections()
    {
        // The active flags are copied out before CalculateJunctions clears the list and builds new
        // Junction objects.
        Junction[] cachedJunctions = junctions.ToArray();
        
        CalculateJunctions();

        // Flags are matched by position only, so they carry over just when the count is the same;
        // with a different count every new junction keeps its default of false.
        if (junctions.Count != cachedJunctions.Length)
        {
            // Makes this operation a no-op if we've added/deleted a track in the calculation
            return;
        }

        for (int i = 0; i < cachedJunctions.Length; i++)
        {
            junctions[i].connectionActive = cachedJunctions[i].connectionActive;
        }
    }

    /// <summary>
    /// Clears the track piece connection lists and empties out the junctions list.
    /// </summary>
    [Inspector(group = "Debug")]
    public void ClearAllJunctions()
    {
        for (int i = 0; i < junctions.Count; i++)
        {
            junctions[i].connectionPoint1.trackDef.connectionPoints.Clear();
            // Indices are set back to 0 as well, so ApplyTrackIndices or a recalculation must run
            // before the gizmos or the junctions use trackDef.index again.
            junctions[i].connectionPoint1.trackDef.index = 0;
            junctions[i].connectionPoint2.trackDef.connectionPoints.Clear();
            junctions[i].connectionPoint2.trackDef.index = 0;
        }

        junctions.Clear();
    }

    //===========
    // Utilities
    //===========

    /// <summary>
    /// Gets the distance between <paramref name="point"/> and the closest point on
    /// <paramref name="trackPiece"/>.
    /// </summary>
    /// <param name="point"></param>
    /// <param name="trackPiece"></param>
    /// <returns></returns>
    float DistanceBetweenPointAndClosestPointOnSpline(Vector3 point, MegaShape trackPiece, ref float trackPieceAlpha)
    {
        int nearestSeg = 0;
        Vector3 nearestTangent = Vector3.zero;

        // 50 is passed to MegaShapes' nearest-point search; alpha comes back through the ref
        // argument.
        Vector3 closestPointOnSpline = trackPiece.FindNearestPointWorld(point, 50, ref nearestSeg, ref nearestTangent, ref trackPieceAlpha);
        return Vector3.Distance(point, closestPointOnSpline);
    }

    /// <summary>
    /// Simple hack to define how close two points need to be to be considered a junction.
    /// </summary>
    /// <param name="distance"></param>
    /// <returns></returns>
    bool CloseEnoughToCreateJunction(float distance)
    {
        // Ends closer than 0.1 world units to another spline count as joined; for example a gap of
        // 0.09 makes a junction and 0.1 does not.
        return distance < 0.1f;
    }

    /// <summary>
    /// Automatically apply trackdef indices to all manual junctions.
    /// This is just to make our life easier.
    /// </summary>
    [Inspector(group = "Junction Defs", order = 0)]
    void ApplyTrackIndices()
    {
        for (int i = 0; i < trackPieces.Length; i++)
        {
            for (int j = 0; j < junctions.Count; j++)
            {
                if (junctions[j].ContainsTrack(trackPieces[i].track))
                {
                    // A junction's track defs get the array slot as their index, which the gizmo
                    // code uses to look up trackPieces.
                    junctions[j].GetTrackDefByTrack(trackPieces[i].track).index = i;
                }
            }

            for (int j = 0; j < manualJunctions.Length; j++)
            {
                if (manualJunctions[j].ContainsTrack(trackPieces[i].track))
                {
                    manualJunctions[j].GetTrackDefByTrack(trackPieces[i].track).index = i;
                }
            }
        }
    }

    void OnDrawGizmosSelected()
    {
		if (junctions == null)
			return;

        // Play-mode spheres are fully opaque and editor spheres are half transparent, so the two
        // modes are easy to tell apart.
        if (Application.isPlaying)
        {
            for (int i = 0 ; i < junctions.Count; i++)
            {
                if (junctions[i].drawGizmos)
                {
                    // If the connection is activated, color it green
                    if (junctions[i].connectionActive)
                    {
                        Gizmos.color = Color.green;
                    }
                    else
                    {
                        Gizmos.color = Color.red;
                    }

                    // Can't read labels in the scene view so draw a sphere
                    Gizmos.DrawSphere(
                        trackPieces[junctions[i].connectionPoint1.trackDef.index].track.transform.TransformPoint(
                        trackPieces[junctions[i].connectionPoint1.trackDef.index].track.InterpCurve3D(
                            0, junctions[i].connectionPoint1.alpha, true)) + Vector3.up * junctions[i].gizmosVerticalOffset,
                        junctionGizmoRadius);

                    Gizmos.DrawSphere(
                        trackPieces[junctions[i].connectionPoint2.trackDef.index].track.transform.TransformPoint(
                        trackPieces[junctions[i].connectionPoint2.trackDef.index].track.InterpCurve3D(
                            0, junctions[i].connectionPoint2.alpha, true)) + Vector3.up * junctions[i].gizmosVerticalOffset,
                        junctionGizmoRadius);
                }
            }
        }
        else
        {
            // Draw the junctions
            if (junctions != null && junctions.Count > 0)
            {
                for (int i = 0; i < junctions.Count; i++)
                {
                    if (junctions[i].drawGizmos)
                    {
                        // If the connection is activated, color it green
                        if (junctions[i].connectionActive)
                        {
                            Gizmos.color = new Color(0, 1, 0, 0.5f);
                        }
                        else
                        {
                            Gizmos.color = new Color(1, 0, 0, 0.5f);
                        }
                        
                        Gizmos.DrawSphere(
                            trackPieces[junctions[i].connectionPoint1.trackDef.index].transform.TransformPoint(
                            trackPieces[junctions[i].connectionPoint1.trackDef.index].track.InterpCurve3D(
                                0, junctions[i].connectionPoint1.alpha, true)) + Vector3.up * junctions[i].gizmosVerticalOffset,
                            junctionGizmoRadius);

                        Gizmos.DrawSphere(
                            trackPieces[junctions[i].connectionPoint2.trackDef.index].transform.TransformPoint(
                            trackPieces[junctions[i].connectionPoint2.trackDef.index].track.InterpCurve3D(
                                0, junctions[i].connectionPoint2.alpha, true)) + Vector3.up * junctions[i].gizmosVerticalOffset,
                            junctionGizmoRadius);
                    }
                }
            }

            // Draw the manual junctions
            if (manualJunctions != null && manualJunctions.Length > 0)
            {
                for (int i = 0; i < manualJunctions.Length; i++)
                {
                    // If the connection is activated, color it green
                    if (manualJunctions[i].connectionActive)
                    {
                        Gizmos.color = new Color(0, 1, 0, 0.5f);
                    }
                    else
                    {
                        Gizmos.color = new Color(1, 0, 0, 0.5f);
                    }
                    
                    // Only draw this junction if the track is populated
                    if (manualJunctions[i].connectionPoint1.trackDef.track != null)
                    {
                        Gizmos.DrawSphere(
                            manualJunctions[i].connectionPoint1.trackDef.track.transform.TransformPoint(
                            manualJunctions[i].connectionPoint1.trackDef.track.InterpCurve3D(
                                0, manualJunctions[i].connectionPoint1.alpha, true)),
                            junctionGizmoRadius);
                    }

                    if (manualJunctions[i].connectionPoint2.trackDef.track != null)
                    {
                        Gizmos.DrawSphere(
                            manualJunctions[i].connectionPoint2.trackDef.track.transform.TransformPoint(
                            manualJunctions[i].connectionPoint2.trackDef.track.InterpCurve3D(
                                0, manualJunctions[i].connectionPoint2.alpha, true)),
                            junctionGizmoRadius);
                    }
                }
            }            
        }
    }
}
