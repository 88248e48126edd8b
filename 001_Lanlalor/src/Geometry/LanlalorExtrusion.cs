/*
 * Builds a Rhino Extrusion from a planar outer profile, optional inner profiles, a direction and a
 * height. CreateExtrusion returns null on unusable input, turns each profile into a 2-D curve in a
 * frame derived from the outer profile's plane, and sets the path. InnerSetOuter then tests the
 * result against the original profile and may mirror it. The tolerance is shared and read once
 * from the active document.
 */
using Rhino;
using Rhino.Geometry;
using System;
using System.Linq;
namespace Lanlalor.Geometry
{
    public static class LanlalorExtrusion
    {
        /// <summary>
        /// Captured when the class is first used, so later changes to the document's absolute
        /// tolerance are not picked up.
        /// </summary>
        static double tolerance;
        static LanlalorExtrusion()
        {
            tolerance = RhinoDoc.ActiveDoc.ModelAbsoluteTolerance;
        }

        public static Extrusion CreateExtrusion(Curve outerProfile, Curve[] innerProfiles, double height, Vector3d vec)
        {
            var plane1 = new Plane();
            if (outerProfile is null)
            {
                return null;
            }
            if (height <= 1E-12)
            {
                return null;
            }
            if (!outerProfile.TryGetPlane(out plane1))
            {
                return null;
            }
            // Inner curves are flattened onto the outer profile's plane before that plane is
            // altered, so they share its frame.
            innerProfiles = innerProfiles.Select(c => Curve.ProjectToPlane(c, plane1)).ToArray();
            vec.Unitize();
            plane1.ZAxis = vec;
            var origin = plane1.PointAt(0, 0, 0);
            var pathEnd = origin + height * vec;
            var line = new Line(origin, pathEnd);
            if (!line.IsValid)
            {
                return null;
            }
            if (line.Length <= 1e-12)
            {
                return null;
            }
            var path = plane1.YAxis;
            var direction = line.To - line.From;
            direction.Unitize();
            if (!path.IsValid)
            {
                return null;
            }
            if (!path.IsUnitVector)
            {
                return null;
            }
            // The plane's Y axis becomes the extrusion's up vector, so it must be unit length and
            // perpendicular to the path. A direction along the plane normal gives a dot product of
            // 0 and passes. One tilted toward Y gives a nonzero dot product and yields null.
            if (Math.Abs(path * direction) > RhinoMath.SqrtEpsilon)
            {
                return null;
            }
            plane1.ZAxis = (-1) * plane1.ZAxis;
            var xform = Transform.ChangeBasis(Rhino.Geometry.Plane.WorldXY, plane1);
            var outerCurve = outerProfile.DuplicateCurve();
            outerCurve.Transform(xform);
            // Extrusion profiles are 2-D curves in the extrusion's own frame, so z is dropped
            // after the change of basis.
            outerCurve.ChangeDimension(2);
            var extrusion = new Extrusion();
            extrusion.SetOuterProfile(outerCurve, true);
            for (int i = 0; i < innerProfiles.Length; i++)
            {
                var innerItem = innerProfiles[i];
                // An inner curve that is not planar is skipped, and the extrusion is still built
                // from the rest.
                if (!innerItem.TryGetPlane(out var innerPlane))
                {
                    continue;
                }
                var innerCurve = innerItem.DuplicateCurve();
                innerCurve.Transform(xform);
                innerCurve.ChangeDimension(2);
                extrusion.AddInnerProfile(innerCurve);
            }
            extrusion.SetPathAndUp(line.From, line.To, path);
            if (!extrusion.IsValid)
            {
                return null;
            }
            return InnerSetOuter(outerProfile, extrusion, plane1);
        }

        static Extrusion InnerSetOuter(Curve profile, Extrusion extrusion, Plane plane)
        {
            var bb = extrusion.GetBoundingBox(plane);
            // Box parameters are normalized, so this is the centre in x and y on the box's lowest
            // z face, in plane coordinates.
            var pnt = bb.PointAt(0.5, 0.5, 0);
            // The box is in plane coordinates, so its centre is taken back to world coordinates.
            pnt = plane.PointAt(pnt.X, pnt.Y, pnt.Z);
            var containment = profile.Contains(pnt, plane, tolerance);
            switch (containment)
            {
                case PointContainment.Outside:
                    break;
                default:
                    return extrusion;
            }
            // The mirror plane passes through the origin and is spanned by the Y and Z axes, so
            // only the X direction is reversed.
            Transform transform = Transform.Mirror(new Plane(plane.Origin, plane.YAxis, plane.ZAxis));
            extrusion.Transform(transform);
            return extrusion;
        }
    }
}
