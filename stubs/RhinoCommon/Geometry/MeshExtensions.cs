// Stand-in for RhinoCommon: Mesh members that Rhino3dm lacks (meshing a brep, closest point).
// Breps are meshed face by face by the stand-in's own face mesher (grids over the surface, clipped
// to the trim; planar trimmed faces triangulated from their outer loop): coarser than Rhino's mesher.
using System;
using System.Linq;

namespace Rhino.Geometry
{
    public static class MeshExtensions
    {
        extension(Mesh mesh)
        {
            /// <summary>Closest point on the mesh's faces.</summary>
            public Point3d ClosestPoint(Point3d testPoint)
            {
                Point3d best = Point3d.Unset;
                double bd = double.MaxValue;
                foreach (var (a, b, c) in BrepMath.Triangles(mesh))
                {
                    var q = BrepMath.ClosestOnTriangle(testPoint, a, b, c);
                    double d = q.DistanceToSquared(testPoint);
                    if (d < bd) { bd = d; best = q; }
                }
                return best;
            }
        }

        extension(Mesh)
        {
            /// <summary>One mesh per face of the brep; the density grows from the parameters' GridMinCount.</summary>
            public static Mesh[] CreateFromBrep(Brep brep, MeshingParameters meshingParameters)
            {
                if (brep == null) return null;
                int density = Math.Max(4, Math.Min(16, meshingParameters?.GridMinCount ?? 8));
                return brep.Faces.Select(f => BrepMath.FaceMesh(f, density)).Where(m => m.Faces.Count > 0).ToArray();
            }
        }

        /// <summary>Ray (origin + t·dir) against a triangle (Möller-Trumbore).</summary>
        internal static bool RayTriangle(Point3d origin, Vector3d dir, Point3d a, Point3d b, Point3d c, out double t)
        {
            t = 0;
            Vector3d e1 = b - a, e2 = c - a, p = Vector3d.CrossProduct(dir, e2);
            double det = e1 * p;
            if (Math.Abs(det) < 1e-14) return false;
            Vector3d s = origin - a;
            double u = (s * p) / det;
            if (u < 0 || u > 1) return false;
            var q = Vector3d.CrossProduct(s, e1);
            double v = (dir * q) / det;
            if (v < 0 || u + v > 1) return false;
            t = (e2 * q) / det;
            return true;
        }
    }
}
