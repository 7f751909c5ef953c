using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Places the object along one or more MegaShape splines at Alpha (0..1): the weighted mean of each
/// target's point at (Alpha + target.offset) * target.modifier, plus offset.
/// </summary>
public class SplineFollow : MonoBehaviour
{
    public List<MegaPathTarget> Targets = new List<MegaPathTarget>();
    public float Alpha;
    public Vector3 offset;

    void Update()
    {
        MoveAlongSpline();
    }

    public void MoveAlongSpline()
    {
        Vector3 pos = Vector3.zero;
        float totalWeight = 0f;

        for (int i = 0; i < Targets.Count; i++)
        {
            MegaPathTarget target = Targets[i];
            if (target.shape == null || target.Weight <= 0f)
            {
                continue;
            }
            float alpha = (Alpha + target.offset) * target.modifier;
            pos += target.shape.transform.TransformPoint(target.shape.InterpCurve3D(target.curve, alpha, true)) * target.Weight;
            totalWeight += target.Weight;
        }

        if (totalWeight > 0f)
        {
            transform.position = pos / totalWeight + offset;
        }
    }
}
