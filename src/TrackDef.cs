using System;
using System.Collections.Generic;
using EasyEditor;
using UnityEngine;

/// <summary>
/// Track definitions are a MonoBehaviour class
/// that hold info about a track piece.
/// 
/// For now, just the index of the spline
/// and the MegaShape.
/// </summary>

[RequireComponent(typeof(MegaShapeLine))]
public class TrackDef : MonoBehaviour
{
    // track spline shape
    [HideInInspector]
    public MegaShape track;

    // index of this track in the track table
    [ReadOnly]
    public int index;

    // list of connection points along this track
    [ReadOnly]
    public List<ConnectionPoint> connectionPoints;

    // reference to the minecart track manager
    MineCartTrack _MineCartTrack;

    // Tooltips so we can give little pointers to designers
    // regarding which flags to mess around with
    [TooltipAttribute("Can other track connect to this one at startup?")]
    public bool canConnect = true;

    [TooltipAttribute("Can the ends of this track be moved programmatically when calculating junctions in the editor?")]
    public bool canBeAdjustedOnJunctionCalculation = true;

    //=============
    // Constructor
    //=============

    public TrackDef(MegaShape track, int index)
    {
        // A MonoBehaviour is normally created by AddComponent rather than by new, so this
        // constructor does not run on scene objects and the fields come from serialization or
        // Awake.
        this.track = track;
        this.index = index;
    }

    //==============
    // Mono Methods
    //==============

    void Awake()
    {
        // A track reference that is already serialized is kept; only an empty one is filled from
        // this object.
        if (track == null)
        {
            track = GetComponent<MegaShape>();
        }
    }

    //===============
    // Other Methods
    //===============

    /// <summary>
    /// Initializes the track reference at runtime
    /// </summary>
    public void InitTrackReference(int index)
    {
        track = GetComponent<MegaShape>();

        SetIndex(index);
    }

    public void SetIndex(int index)
    {
        this.index = index;
    }

    public ConnectionPoint AddNewConnectionPoint(float alpha)
    {
        ConnectionPoint connectionPoint;
        // Points are shared by alpha, so several junctions at the same spot on this track all use
        // one ConnectionPoint.
        if (!connectionPoints.ContainsConnectionPointWithAlpha(alpha, out connectionPoint))
        {            
            connectionPoint = new ConnectionPoint(this, alpha);
            connectionPoints.Add(connectionPoint);
        }
        return connectionPoint;
    }

    public void AddConnectionPoint(ConnectionPoint c)
    {
        if (!connectionPoints.Contains(c))
        {
            connectionPoints.Add(c);
        }
    }

    public void SetCanConnect(bool val)
    {
        canConnect = val;
        if (val) _MineCartTrack.EnableAllJunctionsWithTrack(this);
        else _MineCartTrack.DisableAllJunctionsWithTrack(this);
    }

    public void SetMineCartTrack(MineCartTrack m)
    {
        // Set by MineCartTrack in Awake; SetCanConnect needs it to be set first.
        _MineCartTrack = m;
    }
}
