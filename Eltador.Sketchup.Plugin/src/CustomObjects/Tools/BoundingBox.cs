/*
 * Axis-aligned 3D bounds used to report tool and proxy extents to the view. A null reference acts
 * as the empty box, so every operation first checks for null and lets an empty input pass through
 * or vanish. Boxes are immutable: each operator, Create, Translate and Transform returns a new
 * instance, except that adding an empty box hands back the other operand unchanged.
 */
using GlmSharp;

namespace Eltador.Sketchup.Plugin.CustomObjects.Tools;

public class BoundingBox
{
    /// <summary>
    /// The empty box is null, so the `==` checks below compare references, and callers may receive
    /// null wherever an empty result is possible.
    /// </summary>
    public static BoundingBox Empty { get; } = null;
    
    public dvec3 Minimum { get; init; }
    
    public dvec3 Maximum { get; init; }

    /// <summary>
    /// Growing an empty box by a point gives a zero-size box at that point, so folding points one
    /// by one starts correctly from Empty.
    /// </summary>
    public static BoundingBox operator +(BoundingBox box, dvec3 point)
    {
        if (box == Empty)
        {
            return new BoundingBox
            {
                Minimum = point, 
                Maximum = point
            };
        }
        
        return new BoundingBox
        {
            Minimum = dvec3.Min(box.Minimum, point),
            Maximum = dvec3.Max(box.Maximum, point)
        };
    }

    /// <summary>
    /// When either side is empty, the other box instance is returned as is rather than copied.
    /// </summary>
    public static BoundingBox operator +(BoundingBox a, BoundingBox b)
    {
        if (a == Empty)
        {
            return b;
        }
        
        if(b == Empty)
        {
            return a;
        }
        
        return new BoundingBox
        {
            Minimum = dvec3.Min(a.Minimum, b.Minimum),
            Maximum = dvec3.Max(a.Maximum, b.Maximum)
        };
    }

    /// <summary>
    /// With no points the result is Empty (null), not a box at the origin.
    /// </summary>
    public static BoundingBox Create(params dvec3[] points)
    {
        if (points.Length == 0)
        {
            return Empty;
        }
        
        var min = points[0];
        var max = min;
        
        for (var i = 1; i < points.Length; ++i)
        {
            var point = points[i];
            min = dvec3.Min(min, point);
            max = dvec3.Max(max, point);
        }

        return new BoundingBox
        {
            Minimum = min,
            Maximum = max
        };
    }

    /// <summary>
    /// Each point is treated as a position (w = 1), so the matrix's translation applies; only xyz
    /// is kept, with no division by w.
    /// </summary>
    public static BoundingBox Create(dmat4 m, params dvec3[] points)
    {
        return Create(Array.ConvertAll(points, x => (m * new dvec4(x, 1)).xyz));
    }

    public Tuple<dvec3, dvec3> ToTuple()
    {
        return new Tuple<dvec3, dvec3>(Minimum, Maximum);
    }

    public static BoundingBox Translate(BoundingBox box, dvec3 v)
    {
        if (box == Empty)
        {
            return Empty;
        }
        
        return new BoundingBox
        {
            Minimum = box.Minimum + v,
            Maximum = box.Maximum + v
        };
    }

    /// <summary>
    /// Bounding the eight transformed corners keeps a rotated box fully enclosed, at the cost of a
    /// looser axis-aligned fit; e.g. a unit cube turned 45° about Z spans about ±0.707 in X around
    /// its axis.
    /// </summary>
    public static BoundingBox Transform(BoundingBox box, dmat4 m)
    {
        if (box == Empty)
        {
            return Empty;
        }
        
        return Create(m, box.GetCorners());
    }
    
    private dvec3[] GetCorners()
    {
        return
        [
            Minimum,
            new dvec3(Minimum.x, Minimum.y, Maximum.z),
            new dvec3(Minimum.x, Maximum.y, Minimum.z),
            new dvec3(Minimum.x, Maximum.y, Maximum.z),
            new dvec3(Maximum.x, Minimum.y, Minimum.z),
            new dvec3(Maximum.x, Minimum.y, Maximum.z),
            new dvec3(Maximum.x, Maximum.y, Minimum.z),
            Maximum
        ];
    }
}
