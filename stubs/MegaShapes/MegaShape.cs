// Stand-in for MegaShapes (Chris West): MegaShape (a component holding Bezier splines in its local space),
// MegaShapeLine, MegaSpline, MegaKnot and MegaPathTarget. Each segment is the cubic Bezier from a knot's p via
// its outvec and the next knot's invec to the next p (the last knot joins the first when closed). Alpha 0..1
// runs over the segments, or over the arc length when normalised.
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class MegaKnot
{
    public Vector3 p, invec, outvec;
    public float seglength;
}

[Serializable]
public class MegaSpline
{
    public List<MegaKnot> knots = new List<MegaKnot>();
    public bool closed;
    public float length;

    const int Steps = 32;
    float[][] _arc;   // per segment: arc length from the segment start at each of Steps+1 samples

    internal int Segments => closed ? knots.Count : knots.Count - 1;

    internal Vector3 Bezier(int seg, float t)
    {
        MegaKnot a = knots[seg], b = knots[(seg + 1) % knots.Count];
        float u = 1f - t;
        return u * u * u * a.p + 3f * u * u * t * a.outvec + 3f * u * t * t * b.invec + t * t * t * b.p;
    }

    /// <summary>Measures every segment (knots may have been moved since the last call).</summary>
    public float CalcLength()
    {
        length = 0f;
        int n = Math.Max(0, Segments);
        _arc = new float[n][];
        for (int s = 0; s < n; s++)
        {
            var arc = new float[Steps + 1];
            Vector3 prev = Bezier(s, 0f);
            for (int i = 1; i <= Steps; i++)
            {
                Vector3 q = Bezier(s, (float)i / Steps);
                arc[i] = arc[i - 1] + Vector3.Distance(prev, q);
                prev = q;
            }
            _arc[s] = arc;
            knots[s].seglength = arc[Steps];
            length += arc[Steps];
        }
        return length;
    }

    /// <summary>Local point at alpha (wrapped when closed, else clamped); by arc length when normalised. Call
    /// CalcLength first.</summary>
    internal Vector3 Interp(float alpha, bool normalised, out int seg, out float t)
    {
        int n = Segments;
        if (n <= 0) { seg = 0; t = 0f; return knots.Count > 0 ? knots[0].p : Vector3.zero; }
        alpha = closed ? Mathf.Repeat(alpha, 1f) : Mathf.Clamp01(alpha);
        if (!normalised || length <= 0f)
        {
            float u = alpha * n;
            seg = Math.Min((int)u, n - 1);
            t = u - seg;
            return Bezier(seg, t);
        }
        float d = alpha * length;
        for (seg = 0; seg < n - 1 && d > _arc[seg][Steps]; seg++) d -= _arc[seg][Steps];
        float[] arc = _arc[seg];
        int i = 1;
        while (i < Steps && arc[i] < d) i++;
        float span = arc[i] - arc[i - 1];
        float f = span > 0f ? Mathf.Clamp01((d - arc[i - 1]) / span) : 0f;
        t = (i - 1 + f) / Steps;
        return Bezier(seg, t);
    }
}

public class MegaShape : MonoBehaviour
{
    public List<MegaSpline> splines = new List<MegaSpline>();

    /// <summary>Local-space point of spline `curve` at alpha; `type` true = normalised by arc length.</summary>
    public Vector3 InterpCurve3D(int curve, float alpha, bool type)
    {
        MegaSpline s = splines[curve];
        s.CalcLength();
        return s.Interp(alpha, type, out _, out _);
    }

    public float GetCurveLength(int curve) => splines[curve].CalcLength();

    /// <summary>Moves a knot (its handles move with it).</summary>
    public void SetKnotPos(int curve, int knot, Vector3 p)
    {
        MegaKnot k = splines[curve].knots[knot];
        Vector3 d = p - k.p;
        k.p = p;
        k.invec += d;
        k.outvec += d;
        splines[curve].CalcLength();
    }

    /// <summary>The world point of spline 0 nearest to p: a search over the arc-length alpha, refined `iterations`
    /// times. Returns the segment in kn, the world direction of the curve there in tangent and the normalised
    /// alpha.</summary>
    public Vector3 FindNearestPointWorld(Vector3 p, int iterations, ref int kn, ref Vector3 tangent, ref float alpha)
    {
        MegaSpline s = splines[0];
        s.CalcLength();
        Vector3 local = transform.InverseTransformPoint(p);
        int samples = Math.Max(1, s.Segments) * 16;
        float best = 0f, bestDist = float.MaxValue;
        for (int i = 0; i <= samples; i++)
        {
            float a = (float)i / samples;
            float dist = (s.Interp(a, true, out _, out _) - local).sqrMagnitude;
            if (dist < bestDist) { bestDist = dist; best = a; }
        }
        float step = 1f / samples;
        for (int it = 0; it < iterations; it++)
        {
            step *= 0.5f;
            foreach (float a in new[] { best - step, best + step })
            {
                float c = s.closed ? Mathf.Repeat(a, 1f) : Mathf.Clamp01(a);
                float dist = (s.Interp(c, true, out _, out _) - local).sqrMagnitude;
                if (dist < bestDist) { bestDist = dist; best = c; }
            }
        }
        alpha = best;
        Vector3 q = s.Interp(best, true, out int seg, out float t);
        kn = seg;
        Vector3 ahead = s.Bezier(seg, Mathf.Min(1f, t + 0.01f)), behind = s.Bezier(seg, Mathf.Max(0f, t - 0.01f));
        tangent = transform.TransformDirection(ahead - behind).normalized;
        return transform.TransformPoint(q);
    }
}

/// <summary>A MegaShape made of straight or curved line segments; its knots are edited like any shape's.</summary>
public class MegaShapeLine : MegaShape { }

/// <summary>One shape followed by a path follower, with its weight, curve, alpha offset and alpha multiplier.</summary>
[Serializable]
public class MegaPathTarget
{
    public float Weight = 1f;
    public MegaShape shape;
    public int curve;
    public float offset;
    public float modifier = 1f;
}
