// Stand-in for RhinoCommon: Point3d.SortAndCullPointList, which Rhino3dm lacks. Points closer than the
// distance to one already kept are dropped; the rest are chained into polyline order by nearest
// neighbours, the chain growing at whichever end has the closer next point.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
    public static class PointSort
    {
        extension(Point3d)
        {
            /// <summary>The culled points in polyline order, from the end with the smaller x (then y, z).</summary>
            public static Point3d[] SortAndCullPointList(IEnumerable<Point3d> points, double minimumDistance)
            {
                var rest = new List<Point3d>();
                foreach (var p in points ?? Enumerable.Empty<Point3d>())
                    if (p.IsValid && !rest.Any(q => q.DistanceTo(p) < minimumDistance)) rest.Add(p);
                if (rest.Count == 0) return null;
                var chain = new LinkedList<Point3d>();
                chain.AddFirst(rest[0]);
                rest.RemoveAt(0);
                while (rest.Count > 0)
                {
                    int head = Closest(rest, chain.First.Value), tail = Closest(rest, chain.Last.Value);
                    if (rest[head].DistanceTo(chain.First.Value) < rest[tail].DistanceTo(chain.Last.Value))
                    { chain.AddFirst(rest[head]); rest.RemoveAt(head); }
                    else { chain.AddLast(rest[tail]); rest.RemoveAt(tail); }
                }
                var result = chain.ToArray();
                if (result[result.Length - 1].CompareTo(result[0]) < 0) Array.Reverse(result);
                return result;
            }
        }

        static int Closest(List<Point3d> pts, Point3d to)
        {
            int best = 0;
            for (int i = 1; i < pts.Count; i++) if (pts[i].DistanceTo(to) < pts[best].DistanceTo(to)) best = i;
            return best;
        }
    }
}
