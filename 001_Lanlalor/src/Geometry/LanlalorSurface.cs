/*
 * Sorts Brep faces into planar, single-curvature and double-curvature groups, and adds a few
 * surface helpers. SurfaceTypes and SurfaceTypesAsync classify one face in four steps: shrink it,
 * test planarity, reset its domains to [0,1] through Reparameterize, then sample principal
 * curvatures at points on the surface nearest its control points. SurfaceTypeGroup and
 * SurfaceTypeGroupAsync run SurfaceTypes over a sequence of faces. They gather the resulting breps
 * and the input indices into two matching trees with branches {0}, {1} and {2}. Classifying
 * changes the input faces in place, so callers see shrunk, reparameterized faces afterwards.
 */
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Lanlalor.Geometry
{
    public static class LanlalorSurface
    {
        /// <summary>
        /// Sets both the U and V domains of the surface to [0,1] in place and returns that same
        /// instance. success is true only when both SetDomain calls succeed; an invalid surface is
        /// left as it is and reports false.
        /// </summary>
        public static Surface Reparameterize(this Surface surface, ref bool success)
        {
            var ri = new Rhino.Geometry.Interval(0, 1);

            bool duo = false, duv = false;

            if (surface.IsValid == true)
            {
                duo = surface.SetDomain(0, ri);
                duv = surface.SetDomain(1, ri);

                success = duo & duv;
            }
            else
            {
                success = false;
            }

            return surface;
        }

        /// <summary>
        /// Same steps for a BrepFace, so the new domains land on the face held by its Brep.
        /// </summary>
        public static BrepFace Reparameterize(this BrepFace surface, ref bool success)
        {
            var ri = new Rhino.Geometry.Interval(0, 1);

            bool duo = false, duv = false;

            if (surface.IsValid == true)
            {
                duo = surface.SetDomain(0, ri);
                duv = surface.SetDomain(1, ri);

                success = duo & duv;
            }
            else
            {
                success = false;
            }

            return surface;
        }

        public static SurfaceType SurfaceTypes(this BrepFace srf, double tolerance)
        {
            // Shrinks the underlying surface to the face's trims, so the planarity and curvature
            // tests below look only at the part in use; this also changes the face inside its
            // brep.
            srf.ShrinkFace(BrepFace.ShrinkDisableSide.ShrinkAllSides);

            // case planar
            if (srf.IsPlanar(tolerance: tolerance) == true)
            {
                return SurfaceType.Planar;
            }

            // Reparameterize
            var result = false;
            // The success flag is not checked, so sampling goes ahead even if a domain could not
            // be reset.
            var rsrf = srf.Reparameterize(ref result);

            // The samples are control-point locations, which need not lie on the surface;
            // ClosestPoint below projects each one onto it.
            IEnumerable<Rhino.Geometry.Point3d> pts =
                rsrf.ToNurbsSurface().Points.Select(x => x.Location);

            // Keeps the sample count between 16 and 100. A 5x5 net (25 points) is used as is; a
            // 3x3 net is replaced by a degree-3 rebuild with 4x4 = 16 points; a 12x12 net (144)
            // becomes 10x10 = 100 points. Rebuild returns a new surface, so rsrf stays unchanged.
            if (pts.Count() < 16)
            {
                pts = rsrf.Rebuild(3, 3, 4, 4).Points.Select(x => x.Location);
            }
            else if (pts.Count() > 100)
            {
                pts = rsrf.Rebuild(3, 3, 10, 10).Points.Select(x => x.Location);
            }

            // case single or double
            var u_curvature = new List<double>();
            var v_curvature = new List<double>();
            foreach (Rhino.Geometry.Point3d ppts in pts)
            {
                // Kappa(0) and Kappa(1) are the two principal curvatures at (s, t), taken as
                // absolute values so their sign does not matter.
                rsrf.ClosestPoint(ppts, out double s, out double t);
                var tct = rsrf.CurvatureAt(s, t);
                u_curvature.Add(Math.Abs(tct.Kappa(0)));
                v_curvature.Add(Math.Abs(tct.Kappa(1)));
            }

            bool[] bool_C1 = u_curvature.Select(x => x <= tolerance).ToArray();
            bool[] bool_C2 = v_curvature.Select(x => x <= tolerance).ToArray();

            // Returns Single when one principal curvature is within tolerance at every sample, as
            // on a cylinder where it is 0 everywhere. On a sphere of radius 2 both curvatures are
            // 0.5, so with tolerance 0.01 both arrays hold false and the face is Double.
            if (Array.IndexOf(bool_C1, false) == -1)
            {
                return SurfaceType.Single;
            }
            else if (Array.IndexOf(bool_C2, false) == -1)
            {
                return SurfaceType.Single;
            }
            else
            {
                return SurfaceType.Double;
            }
        }

        /// <summary>
        /// Gives the same classification as SurfaceTypes but evaluates the curvature samples in
        /// parallel; it runs synchronously and returns the type directly. It tests with a strict
        /// &lt; tolerance, so a curvature exactly equal to tolerance counts as flat in SurfaceTypes
        /// but as curved here.
        /// </summary>
        public static SurfaceType SurfaceTypesAsync(this BrepFace srf, double tolerance)
        {
            srf.ShrinkFace(BrepFace.ShrinkDisableSide.ShrinkAllSides);

            if (srf.IsPlanar(tolerance) == true)
            {
                return SurfaceType.Planar;
            }

            // Reparameterize
            bool ff = false;
            var rsrf = srf.Reparameterize(ref ff);

            var pts = rsrf.ToNurbsSurface().Points.Select(x => x.Location);

            if (pts.Count() < 16)
            {
                pts = rsrf.Rebuild(3, 3, 4, 4).Points.Select(x => x.Location);
            }
            else if (pts.Count() > 100)
            {
                pts = rsrf.Rebuild(3, 3, 10, 10).Points.Select(x => x.Location);
            }

            // pts is a lazy LINQ query, so Count and each ElementAt enumerate the control points
            // again. Each iteration writes only its own array slot, so the parallel loop needs no
            // lock.
            int count = pts.Count();
            bool[] bool_C1 = new bool[count];
            bool[] bool_C2 = new bool[count];
            System.Threading.Tasks.Parallel.For(0, count, index =>
            {
                rsrf.ClosestPoint(pts.ElementAt(index), out double s, out double t);
                var tct = rsrf.CurvatureAt(s, t);
                bool_C1[index] = Math.Abs(tct.Kappa(0)) < tolerance;
                bool_C2[index] = Math.Abs(tct.Kappa(1)) < tolerance;
            });

            if (Array.IndexOf(bool_C1, false) == -1)
            {
                return SurfaceType.Single;
            }
            else
            {
                if (Array.IndexOf(bool_C2, false) == -1)
                {
                    return SurfaceType.Single;
                }
                else
                {
                    return SurfaceType.Double;
                }
            }
        }


        /// <summary>
        /// Classifies faces one after another. indexs holds zero-based input positions, matching
        /// branch for branch. Example: inputs planar, double, planar give Breps {0}: faces 0 and 2,
        /// {1}: empty, {2}: face 1, and indexes {0}: 0, 2 and {2}: 1.
        /// </summary>
        public static Grasshopper.DataTree<Rhino.Geometry.Brep> SurfaceTypeGroup(this IEnumerable<Rhino.Geometry.BrepFace> breps, double tolerance, out Grasshopper.DataTree<int> indexs)
        {
            var tPlanarBreps = new List<Rhino.Geometry.Brep>();
            var tSingleCurvatureBreps = new List<Rhino.Geometry.Brep>();
            var tDoubleCurvatureBreps = new List<Rhino.Geometry.Brep>();

            var tPlanarBrepIndex = new List<int>();
            var tSingleCurvatureBrepIndex = new List<int>();
            var tDoubleCurvatureBrepIndex = new List<int>();

            Grasshopper.DataTree<Rhino.Geometry.Brep> outputBreps = new Grasshopper.DataTree<Rhino.Geometry.Brep>();
            Grasshopper.DataTree<int> indexList;

            int index = 0;
            foreach (var brep in breps)
            {
                // SurfaceTypes has already shrunk and reparameterized the face, so the brep built
                // by ToBrep comes from that changed face.
                var surfaceType = brep.SurfaceTypes(tolerance);
                if (surfaceType == SurfaceType.Planar)
                {
                    tPlanarBreps.Add(brep.ToBrep());
                    tPlanarBrepIndex.Add(index);
                }
                else if (surfaceType == SurfaceType.Single)
                {
                    tSingleCurvatureBreps.Add(brep.ToBrep());
                    tSingleCurvatureBrepIndex.Add(index);
                }
                else
                {
                    tDoubleCurvatureBreps.Add(brep.ToBrep());
                    tDoubleCurvatureBrepIndex.Add(index);
                }
                index++;
            }

            outputBreps.AddRange(tPlanarBreps, new Grasshopper.Kernel.Data.GH_Path(0));
            outputBreps.AddRange(tSingleCurvatureBreps, new Grasshopper.Kernel.Data.GH_Path(1));
            outputBreps.AddRange(tDoubleCurvatureBreps, new Grasshopper.Kernel.Data.GH_Path(2));

            indexList = new Grasshopper.DataTree<int>();
            indexList.AddRange(tPlanarBrepIndex, new Grasshopper.Kernel.Data.GH_Path(0));
            indexList.AddRange(tSingleCurvatureBrepIndex, new Grasshopper.Kernel.Data.GH_Path(1));
            indexList.AddRange(tDoubleCurvatureBrepIndex, new Grasshopper.Kernel.Data.GH_Path(2));
            indexs = indexList;

            return outputBreps;

            // 해당결과 GROUP별로 내보내기.
            // 0 : Plane
            // 1 : Single Curvature
            // 2 : Double Curvature
        }


        /// <summary>
        /// Parallel counterpart of SurfaceTypeGroup that returns both trees in one
        /// SurfaceTypeSolveResults. Because v is indexed by input position, the order within groups
        /// matches the sequential version. breps is enumerated several times (Count, ElementAt), so
        /// it must yield the same faces in the same order each time.
        /// </summary>
        public static SurfaceTypeSolveResults SurfaceTypeGroupAsync(this IEnumerable<Rhino.Geometry.BrepFace> breps, double tolerance)
        {
            SurfaceTypeSolveResults rr = new SurfaceTypeSolveResults();
            int breps_count = breps.Count();
            var v = new SurfaceType[breps_count];
            // Each task writes only its own slot of v. SurfaceTypes shrinks and reparameterizes the
            // face inside its parent brep, so faces of one brep take turns on that brep.
            System.Threading.Tasks.Parallel.For(0, breps_count, index =>
            {
                var face = breps.ElementAt(index);
                lock (face.Brep) { v[index] = SurfaceTypes(face, tolerance); }
            });


            List<Brep> tPlanarBreps = new List<Brep>();
            List<Brep> tSingleCurvatureBreps = new List<Brep>();
            List<Brep> tDoubleCurvatureBreps = new List<Brep>();

            var tPlanarBrepIndex = new List<int>();
            var tSingleCurvatureBrepIndex = new List<int>();
            var tDoubleCurvatureBrepIndex = new List<int>();

            Grasshopper.DataTree<Rhino.Geometry.Brep> outputBreps = new Grasshopper.DataTree<Rhino.Geometry.Brep>();
            Grasshopper.DataTree<int> indexList;

            int index = 0;
            foreach (var surfaceType in v)
            {
                if (surfaceType == SurfaceType.Planar)
                {
                    // ToBrep runs sequentially after all parallel work has ended, so it takes no
                    // lock.
                    tPlanarBreps.Add(breps.ElementAt(index).ToBrep());
                    tPlanarBrepIndex.Add(index);
                }
                else if (surfaceType == SurfaceType.Single)
                {
                    tSingleCurvatureBreps.Add(breps.ElementAt(index).ToBrep());
                    tSingleCurvatureBrepIndex.Add(index);
                }
                else
                {
                    tDoubleCurvatureBreps.Add(breps.ElementAt(index).ToBrep());
                    tDoubleCurvatureBrepIndex.Add(index);
                }
                index++;
            }

            outputBreps.AddRange(tPlanarBreps, new Grasshopper.Kernel.Data.GH_Path(0));
            outputBreps.AddRange(tSingleCurvatureBreps, new Grasshopper.Kernel.Data.GH_Path(1));
            outputBreps.AddRange(tDoubleCurvatureBreps, new Grasshopper.Kernel.Data.GH_Path(2));

            indexList = new Grasshopper.DataTree<int>();
            indexList.AddRange(tPlanarBrepIndex, new Grasshopper.Kernel.Data.GH_Path(0));
            indexList.AddRange(tSingleCurvatureBrepIndex, new Grasshopper.Kernel.Data.GH_Path(1));
            indexList.AddRange(tDoubleCurvatureBrepIndex, new Grasshopper.Kernel.Data.GH_Path(2));

            rr.Value = outputBreps;
            rr.Indexs = indexList;

            return rr;

            // 해당결과 GROUP별로 내보내기.
            // 0 : Plane
            // 1 : Single Curvature
            // 2 : Double Curvature
        }


        /// <summary>
        /// Converts the surface to a brep, splits it with LanlalorBrep.Split and keeps only the
        /// first face of each returned brep. A BrepFace is a Surface, so the cast yields that face
        /// itself.
        /// </summary>
        public static List<Surface> Split(this Surface srf, List<Curve> curves)
        {
            List<Brep> breps = LanlalorBrep.Split(srf.ToBrep(), curves);
            return breps.Select(x => x.Faces[0] as Surface).ToList();

        }

        /// <summary>
        /// 면에서 면 각도를 구한다.
        /// </summary>
        public static double PlaneSrfAngle(this Surface srf1, Surface srf2)
        {
            // Returns the angle from LanlalorPlane.PlaneAngle only when both surfaces pass
            // IsPlanar at its default tolerance. Otherwise it returns double.MaxValue as a marker,
            // so callers must check for that value before using the result as an angle.
            Plane plane1, plane2;
            if (srf1.IsPlanar() == true)
            {
                if (srf2.IsPlanar() == true)
                {
                    // The TryGetPlane return values are not checked; passing IsPlanar is relied on
                    // instead.
                    srf1.TryGetPlane(out plane1);
                    srf2.TryGetPlane(out plane2);
                    return LanlalorPlane.PlaneAngle(plane1, plane2);
                }
            }

            // 모두 평면이면 수행한다.
            return double.MaxValue;
        }
    }
   
}
