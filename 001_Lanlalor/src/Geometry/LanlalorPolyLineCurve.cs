/*
 * Extension methods on Rhino curves and polylines that find a minimum-area bounding rectangle,
 * measure corner angles, and test whether a polyline is a rectangle. GetMinBoundingBox reduces the
 * curve to a polyline. It frames the curve on each segment, ranks the resulting boxes through the
 * private BoundingBoxArea comparer, and keeps the smallest. IsRectangle depends on the first angle
 * overload for its corner values. Tolerances are read from the active Rhino document, so one must
 * be open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.Collections;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Geometry.Collections;
using Rhino.Geometry.Intersect;
using Lanlalor.Tools;

namespace Lanlalor.Geometry
{
    public static class LanlalorPolyLineCurve
    {
        /// <summary>
        /// Returns the minimum area bounding rectangle of a planar curve, aligned to one of its segments.
        /// </summary>
        /// <param name="poly"> Curve = planar curve to enclose.</param>
        /// <param name="plane"> Plane = plane of the resulting rectangle.</param>
        /// <returns></returns>

        public static Rectangle3d GetMinBoundingBox(this Curve poly, out Plane plane)
        {
            // The absolute tolerance drives the planarity, linearity and polyline-conversion
            // checks below.
            double unit = RhinoDoc.ActiveDoc.ModelAbsoluteTolerance;
            double angle = RhinoDoc.ActiveDoc.ModelAngleToleranceRadians;

            //checks to see if the curve is valid
            if (poly.IsValid == false) { plane = Plane.Unset; return Rectangle3d.Unset; }
            //Checking to see if it is planar or not.
            if (poly.IsPlanar(unit) == false) { plane = Plane.Unset; return Rectangle3d.Unset; }
            //A straight line has no area to enclose.
            if (poly.IsLinear(unit)) { plane = Plane.Unset; return Rectangle3d.Unset; }

            Polyline pPl;
            PolylineCurve polyLinecurve = new PolylineCurve();
            if (poly.IsPolyline())
            {
                // If the conversion fails, polyLinecurve stays the empty default, and the validity
                // check further down returns Unset.
                if (poly.TryGetPolyline(out pPl))
                {
                    polyLinecurve = pPl.ToPolylineCurve();
                }
            }
            else
            {
                // Loosened tolerances (10 times the model tolerance, 5 times the angle tolerance,
                // no segment length limits) keep the sampled polyline coarse so fewer candidate
                // segments are tested.
                PolylineCurve polycrv = (PolylineCurve)poly.ToPolyline(unit * 10, angle * 5, 0, 0);
                // When the coarse polyline has more than 50 segments, it is replaced by a fixed
                // sample of 50 points.
                if (polycrv.DuplicateSegments().Length > 50)
                {
                    //Resampling the curve with a fixed number of points
                    Curve crv = poly.DuplicateCurve();
                    // With the domain reparameterized to 0..50, PointAt(i) for i from 0 to 49
                    // samples at equal parameter steps, not equal arc lengths; parameter 50 itself
                    // is never sampled.
                    crv.Domain = new Interval(0, 50);
                    List<Point3d> samplePoints = new List<Point3d>(50);
                    for (int i = 0; i < 50; i++)
                    {
                        samplePoints.Add(crv.PointAt(i));
                    }
                    polycrv = new PolylineCurve(samplePoints);
                }
                polyLinecurve = polycrv;
            }

            if (polyLinecurve.IsValid == false) { plane = Plane.Unset; return Rectangle3d.Unset; }

            Plane pl;
            // Each segment frame takes its normal from this plane, so every candidate frame lies
            // in the curve's plane.
            poly.TryGetPlane(out pl);

            //Finding minimum bounding box aligned to each segment.
            Curve[] segments = polyLinecurve.DuplicateSegments();
            List<BoundingBoxArea> MinimumArea = new List<BoundingBoxArea>();
            Interval unitDomain = new Interval(0, 1);

            for (int i = 0; i < segments.Length; i++)
            {
                Curve segment = segments[i];
                // Reparameterizing each segment to 0..1 gives CurveAtMid a consistent domain to
                // work from.
                segment.Domain = unitDomain;
                Point3d midPoint = LanlalorCurve.CurveAtMid(segment);
                Point3d startPoint = segment.PointAtStart;
                Point3d endPoint = segment.PointAtEnd;

                //Define segment axis
                Vector3d xAxis = new Vector3d(endPoint - startPoint);
                // The cross product of the segment direction and the curve normal gives an
                // in-plane perpendicular. For a segment along world X in the world XY plane, X × Z
                // points along -Y.
                Vector3d yAxis = Vector3d.CrossProduct(xAxis, pl.ZAxis);
                Plane segmentPlane = new Plane(midPoint, xAxis, yAxis);

                //Define bounding box
                BoundingBox boundingBox = poly.GetBoundingBox(segmentPlane);

                //Add to collection
                MinimumArea.Add(new BoundingBoxArea(boundingBox, segmentPlane, boundingBox.Area));
            }

            //Extract the minimum area
            MinimumArea.Sort();
            // Sort is ascending by Area through CompareTo, so index 0 is the smallest box; with no
            // segments, this index throws.
            plane = MinimumArea[0].Plane;

            // Align to world xy
            Transform trans = Transform.ChangeBasis(Plane.WorldXY, plane);
            // This box is computed after the basis change, and its X and Y ranges become the
            // rectangle's intervals on the chosen plane.
            BoundingBox extractedBoundingBox = poly.GetBoundingBox(trans);
            return new Rectangle3d(plane, new Interval(extractedBoundingBox.Min.X, extractedBoundingBox.Max.X), new Interval(extractedBoundingBox.Min.Y, extractedBoundingBox.Max.Y));
        }
        //Method Ends


        /// <summary>
        /// Retrieves the angles of each node of a polyline.
        /// </summary>
        /// <param name="poly"> Polyline curve.</param>
        /// <returns></returns>
        //Method Start
        public static List<double> TryGetPolyLineCurveAngle(this Polyline poly, ref List<Point3d> anglePoints)
        {
            List<double> localAngles = new List<double>();
            List<Point3d> anglPoints = new List<Point3d>();
            // Each corner is found from consecutive segment direction vectors, so n segments give
            // n direction vectors.
            int polycount = poly.SegmentCount;
            // A polyline's NURBS control points match its vertices, so ctrlpts holds every vertex,
            // and a closed polyline repeats its start at the end.
            NurbsCurvePointList ctrlpts2d = poly.ToNurbsCurve().Points;
            List<Point3d> ctrlpts = ctrlpts2d.Select(pt => pt.Location).ToList();
            List<Vector3d> angleVectors = new List<Vector3d>();

            for (int i = 0; i < polycount; i++)
            {
                Line crvSegment = poly.SegmentAt(i);
                NurbsCurve crveSegment = crvSegment.ToNurbsCurve();
                Vector3d vec = crveSegment.PointAtEnd - crveSegment.PointAtStart;
                angleVectors.Add(vec);
            }

            if (poly.IsClosed)
            {
                // ang is the same list as angleVectors, so appending the first direction lets the
                // last segment pair with the first one at the closing vertex.
                var ang = angleVectors;
                ang.Add(angleVectors[0]);

                int angCount = ang.Count - 1;
                for (int i = 0; i < angCount; i++)
                {
                    // VectorAngle returns the turn between two directions, so 180 minus it gives
                    // the unsigned corner angle. Going straight on gives 180, a square corner
                    // gives 90, and a full U-turn gives 0.
                    double localAngle = 180 - Lanlalor.Tools.LanlalorMath.Degrees(Vector3d.VectorAngle(ang[i], ang[i + 1]));
                    localAngles.Add(localAngle);
                }
                // Dropping vertex 0 lines up angle i with vertex i+1, the end of segment i. In a
                // closed square this leaves 4 vertices for its 4 angles.
                ctrlpts.RemoveAt(0);
                anglPoints = ctrlpts;
            }
            else
            {
                var ang = angleVectors;
                int angCount = ang.Count - 1;
                for (int i = 0; i < angCount; i++)
                {
                    double localAngle = 180 - Lanlalor.Tools.LanlalorMath.Degrees(Vector3d.VectorAngle(ang[i], ang[i + 1]));
                    localAngles.Add(localAngle);
                }
                // An open polyline has no angle at either end vertex, so both are removed, leaving
                // n-1 vertices for n-1 angles.
                ctrlpts.RemoveAt(0);
                ctrlpts.RemoveAt(ctrlpts.Count - 1);
                anglPoints = ctrlpts;
            }
            anglePoints = anglPoints;
            return localAngles;
        }
        //Method End

        ///<summary>
        ///Tries to get polyline curve angles at desired distance.
        ///</summary>
        ///<param name="poly">Polyline Curve.</param>
        ///<returns></returns>
        //Method Start
        public static List<double> TryGetPolyLineCurveAngle(this Polyline poly, double distance, ref List<Point3d> anglePoints, ref List<Plane> planes)
        {
            List<double> localAngles = new List<double>();
            List<Plane> localPlanes = new List<Plane>();
            NurbsCurvePointList ctrlpts2d = poly.ToNurbsCurve().Points;
            List<Point3d> ctrlpts = ctrlpts2d.Select(pt => pt.Location).ToList();
            Line[] arrCrv = poly.GetSegments();
            // Each segment becomes a direction vector from its start to its end; the corners are
            // then built the same way as in the first overload.
            List<Vector3d> ang = arrCrv.Select(line => line.ToNurbsCurve().PointAtEnd - line.ToNurbsCurve().PointAtStart).ToList();
            List<Point3d> textPoints = new List<Point3d>();
            if (poly.IsClosed)
            {
                ang.Add(ang[0]);
                int angCount = ang.Count - 1;
                ctrlpts.RemoveAt(0);
                for (int i = 0; i < angCount; i++)
                {
                    Vector3d unitizeV1 = ang[i];
                    unitizeV1.Unitize();
                    Vector3d unitizeV2 = ang[i + 1];
                    unitizeV2.Unitize();
                    // Two label points are placed per corner: one distance back along the incoming
                    // segment and one distance forward along the outgoing one. With distance 2 at
                    // vertex (10,0,0), incoming +X and outgoing +Y, they are (8,0,0) and (10,2,0).
                    textPoints.Add(ctrlpts[i] - unitizeV1 * distance);
                    textPoints.Add(ctrlpts[i] + unitizeV2 * distance);
                    // The corner plane has the incoming direction as its X axis and contains the
                    // outgoing direction, and the angle is measured within that plane.
                    Plane plane1 = new Plane(ctrlpts[i], unitizeV1, unitizeV2);
                    localPlanes.Add(plane1);
                    double localAngle = 180 - Lanlalor.Tools.LanlalorMath.Degrees(Vector3d.VectorAngle(unitizeV1, unitizeV2, plane1));
                    localAngles.Add(localAngle);
                }
                            }
            else
            {
                // Here the list is not extended, so only the interior vertices get angles, planes
                // and label points.
                int angCount = ang.Count - 1;
                ctrlpts.RemoveAt(0);
                ctrlpts.RemoveAt(ctrlpts.Count - 1);
                for (int i = 0; i < angCount; i++)
                {
                    Vector3d unitizeV1 = ang[i];
                    unitizeV1.Unitize();
                    Vector3d unitizeV2 = ang[i + 1];
                    unitizeV2.Unitize();
                    textPoints.Add(ctrlpts[i] - unitizeV1 * distance);
                    textPoints.Add(ctrlpts[i] + unitizeV2 * distance);
                    Plane plane1 = new Plane(ctrlpts[i], unitizeV1, unitizeV2);
                    localPlanes.Add(plane1);
                    double localAngle = 180 - Lanlalor.Tools.LanlalorMath.Degrees(Vector3d.VectorAngle(unitizeV1, unitizeV2, plane1));
                    localAngles.Add(localAngle);
                }
            }
            planes = localPlanes;
            // anglePoints receives two points per angle, so its count is twice the number of
            // returned angles.
            anglePoints = textPoints;
            return localAngles;
        }
        //Method End

        ///<summary>
        ///Test method to see if a polyline is a rectangle. Yes or No.
        /// </summary>
        /// <param name="poly"> Polyline curve input.</param>
        /// <returns></returns>
        public static bool IsRectangle(this Polyline poly)
        {
            int numOfLines = poly.SegmentCount;
            bool isPlanar = poly.ToNurbsCurve().IsPlanar();
            bool isClosed = poly.IsClosed;
            List<Point3d> textPoints = new List<Point3d>();
            // The angles are computed before the shape checks and are only read when the polyline
            // has four segments and is planar and closed.
            List<double> localAngles = TryGetPolyLineCurveAngle(poly, ref textPoints);
            if (numOfLines == 4 && isPlanar && isClosed)
            {
                // Corners pass when they are within the model angle tolerance of 90 degrees.
                if (localAngles.All(x => Math.Abs(x - 90) <= RhinoDoc.ActiveDoc.ModelAngleToleranceDegrees))
                {
                    return true;
                }
            }
            return false;
        }
        //Method end

        private class BoundingBoxArea : IComparable<BoundingBoxArea>
        {
            public BoundingBox BoundingBox { get; set; }
            public Plane Plane { get; set; }
            public double Area { get; set; }

            public BoundingBoxArea(BoundingBox boundingBox, Plane plane, double area)
            {
                BoundingBox = boundingBox;
                Plane = plane;
                Area = area;
            }

            public int CompareTo(BoundingBoxArea other)
            {
                // Ordering uses Area alone, so boxes of equal area have no defined order between
                // them.
                return Area.CompareTo(other.Area);
            }
        }
    }
    //Class End
}
//Namespace End
