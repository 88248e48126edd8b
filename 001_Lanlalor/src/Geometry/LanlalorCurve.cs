/*
 * Extension helpers for Rhino curves. They reparameterize curves, split a set of curves at their
 * mutual crossings, and group or drop geometrically equal curves. They also fillet corners between
 * two curves, at a curve's C1 breaks, or at polyline vertices, and wrap self-intersection,
 * offset-on-surface, signed extension and planar orientation queries. DupGroup and DupGroupTask
 * first call DeleteDup to get one representative per distinct curve. CreateFilletByDistance relies
 * on Reparameterize and CurveAtMid. FilletCurveCorners runs CreateCurveSegments and then
 * FilletArc, which builds its arc with ARC_SED, as FilletPolylineCorners does through
 * FilletCorner. SplitCurves and SplitCurvesTask share the modelTolerance field; the other methods
 * read tolerances from the active document on each call.
 */
using Lanlalor.Tools;
using Rhino;
using Rhino.Collections;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Lanlalor.Geometry
{
    /// <summary>
    /// Provides helpful methods that perform useful tasks with curves.
    /// </summary>
    public static class LanlalorCurve
    {
        /// <summary>
        /// Read once, when the class is first used, from whichever document is active then; later
        /// changes to that document's tolerance, or switching documents, are not seen by
        /// SplitCurves and SplitCurvesTask, which are the only users of this field.
        /// </summary>
        private static double modelTolerance = RhinoDoc.ActiveDoc.ModelAbsoluteTolerance;

        /// <summary>
        /// Returns a curve having a domain of [0.0, 1.0].
        /// </summary>
        /// <param name="curve"> Is any curve. </param>
        /// <param name="success"> Indicates whether the method is successfully executed. </param>
        /// <returns></returns>
        public static Curve Reparameterize(this Curve curve, ref bool success)
        {
            // The curve passed in is modified in place and the same instance is returned in both
            // branches, so the caller's curve changes domain too; an invalid curve is returned
            // untouched with success set to false.
            if (curve.IsValid)
            {
                // Only the parameterization changes, not the shape: a curve with domain [3, 7]
                // keeps its points, and the point formerly at t = 5 is now at t = 0.5.
                curve.Domain = new Interval(0, 1);
                success = true;
                return curve;
            }
            else
            {
                success = false;
                return curve;
            }
        }

        /// <summary>
        /// 輸入一曲線則可計算其弧長參數解域中點。
        /// </summary>
        /// <param name="curve"></param>
        public static Point3d CurveAtMid(this Curve curve)
        {
            // A null curve yields Point3d.Unset rather than an exception, so callers must check
            // the result with IsValid.
            if (curve == null)
                return Point3d.Unset;
            // NormalizedLengthParameter maps 0.5 of the arc length to a curve parameter; its bool
            // result is not read here.
            curve.NormalizedLengthParameter(0.5, out double t);
            // The test is against 0.0, so a midpoint parameter of exactly 0 is handled the same as
            // a failed lookup and gives Point3d.Unset.
            if (t != default)
                return curve.PointAt(t);
            else
                return Point3d.Unset;
        }

        /// <summary>
        /// 以交點切割曲線，並給出曲線交點。
        /// </summary>
        /// <param name="curves"></param>
        /// <param name="refPts"></param>
        /// <returns></returns>
        public static List<List<Curve>> SplitCurves(this List<Curve> curves, ref List<List<Point3d>> refPts)
        {
            // Both outputs are built in parallel: outCvs[i] holds the pieces of curves[i] and
            // outPts[i] the split points on it, in the same order as the input list.
            List<List<Point3d>> outPts = new List<List<Point3d>>();
            List<List<Curve>> outCvs = new List<List<Curve>>();
            if (curves == null)
                return null;
            // Each curve is tested against every other curve, so each crossing is found twice,
            // once from each side; the pass costs n·(n−1) intersection calls.
            for (int i = 0; i < curves.Count; i++)
            {
                List<double> temp = new List<double>();
                List<Point3d> pt = new List<Point3d>();
                for (int v = 0; v < curves.Count; v++)
                {
                    if (i != v)
                    {
                        // The same tolerance serves as intersection and overlap tolerance; only
                        // PointA of each event, the point on curves[i], is used below.
                        var ccx = Intersection.CurveCurve(curves[i], curves[v], modelTolerance, modelTolerance);
                        foreach (IntersectionEvent ie in ccx)
                        {
                            double t2 = 0;
                            Point3d po = ie.PointA;
                            // The point is projected back onto curves[i] to get its parameter; a
                            // parameter of exactly 0 is dropped, so no split is requested at
                            // parameter 0. When three curves cross at one spot, that parameter is
                            // added twice.
                            if (curves[i].ClosestPoint(po, out t2) && t2 != 0)
                            {
                                temp.Add(t2);
                            }
                        }
                    }
                }
                // Sorting puts the parameters in the curve's direction, e.g. {0.7, 0.2} becomes
                // {0.2, 0.7}, so the points in pt follow the curve in the same order as the pieces
                // from Split.
                temp = temp.OrderBy(m => m).ToList();
                pt = temp.Select(t => curves[i].PointAt(t)).ToList();
                Curve[] splits = curves[i].Split(temp);
                outCvs.Add(splits.ToList());
                outPts.Add(pt);
            }
            // refPts is only replaced on this path; on null input it is left as the caller passed
            // it.
            refPts = outPts;
            return outCvs;
        }
        /// <summary>
        /// 以交點切割曲線，並給出曲線交點。
        /// </summary>
        /// <param name="curves"></param>
        /// <param name="refPts"></param>
        /// <returns></returns>
        public static List<List<Curve>> SplitCurvesTask(this List<Curve> curves, ref List<List<Point3d>> refPts)
        {
            // Same result layout as SplitCurves, computed with one parallel iteration per curve.
            if (curves == null)
                return null;

            int cCount = curves.Count;
            var outPts = new List<Point3d>[cCount];
            var outCvs = new List<Curve>[cCount];

            // Each iteration writes only its own slot i of the two arrays, so the output order
            // matches the input order whatever order the iterations finish in.
            Parallel.For(0, cCount, (i) =>
            {
                // This bag is local to one iteration; its unordered contents are put back in
                // parameter order by the sort below.
                var distanceList = new ConcurrentBag<double>();

                for (int j = 0; j < cCount; j++)
                {
                    if (i != j)
                    {
                        var ccx = Intersection.CurveCurve(curves[i], curves[j],
                            modelTolerance, modelTolerance);

                        foreach (IntersectionEvent ie in ccx)
                        {
                            double t2 = 0;
                            Point3d po = ie.PointA;

                            if (curves[i].ClosestPoint(po, out t2) && t2 != 0)
                                distanceList.Add(t2);
                        }
                    }
                }
                var distance = distanceList.OrderBy(m => m).ToList();
                var pts = distance.Select(t => curves[i].PointAt(t)).ToList();
                var splits = curves[i].Split(distance);
                outCvs[i] = splits.ToList();
                outPts[i] = pts;
            });

            // The arrays are converted to lists only after Parallel.For returns, when every slot
            // has been filled.
            refPts = outPts.ToList();
            return outCvs.ToList();
        }

        /// <summary>
        /// 針對曲線組，去除重複從屬並給出原始位置之索引資料集與依資料集分類的曲線組。
        /// </summary>
        /// <param name="curves"></param>
        /// <param name="indexs"></param>
        /// <returns></returns>
        public static List<List<Curve>> DupGroup(this List<Curve> curves, ref List<List<int>> indexs)
        {
            // Null input returns null and leaves indexs unchanged.
            if (curves == null)
                return null;

            var outList = new List<List<Curve>>();
            var outListIndex = new List<List<int>>();
            List<int> indexList = new List<int>();
            // dupCurve holds the first occurrence of each distinct curve in input order, so the
            // groups come out in order of first appearance.
            var dupCurve = curves.DeleteDup(ref indexList);

            // Example: curves [A, B, A2, C] with A2 equal to A give groups [[A, A2], [B], [C]] and
            // indexs [[0, 2], [1], [3]]; indices inside a group are ascending because j scans
            // forward.
            for (int i = 0; i < dupCurve.Count; i++)
            {
                var tempList = new List<Curve>();
                var tempIndex = new List<int>();
                for (int j = 0; j < curves.Count; j++)
                {
                    // GeometryEquals decides membership, so every input curve lands in exactly the
                    // group of the representative it equals.
                    if (GeometryBase.GeometryEquals(dupCurve[i], curves[j]))
                    {
                        tempList.Add(curves[j]);
                        tempIndex.Add(j);
                    }
                }
                outListIndex.Add(tempIndex);
                outList.Add(tempList);
            }

            indexs = outListIndex;
            return outList;
        }

        /// <summary>
        /// 針對曲線組，去除重複從屬並給出原始位置之索引資料集與依資料集分類的曲線組。
        /// </summary>
        /// <param name="curves"></param>
        /// <param name="indexs"></param>
        /// <returns></returns>
        public static List<List<Curve>> DupGroupTask(this List<Curve> curves, ref List<List<int>> indexs)
        {
            if (curves == null)
                return null;

            List<int> indexList = new List<int>();
            // The representatives are found sequentially before any parallel work, so each key
            // index refers to a fixed entry of dupCurve.
            var dupCurve = curves.DeleteDup(ref indexList);
            int dupCount = dupCurve.Count;

            // Keyed by the representative's position in dupCurve, so each parallel iteration owns
            // one key and its bags.
            var outDictCvs = new ConcurrentDictionary<int, ConcurrentBag<Curve>>();
            var outDictIndexs = new ConcurrentDictionary<int, ConcurrentBag<int>>();

            // Each iteration scans the whole input for curves equal to its representative,
            // collecting each curve together with its original index.
            Parallel.For(0, dupCount, (index) =>
            {
                var tempList = new ConcurrentBag<Curve>();
                var tempIndex = new ConcurrentBag<int>();

                for (int i = 0; i < curves.Count; i++)
                {
                    if (GeometryBase.GeometryEquals(dupCurve[index], curves[i]))
                    {
                        tempList.Add(curves[i]);
                        tempIndex.Add(i);
                    }
                }
                // Each index value runs in exactly one iteration, so each key is added once.
                if (!outDictCvs.ContainsKey(index))
                {
                    outDictCvs.TryAdd(index, tempList);
                    outDictIndexs.TryAdd(index, tempIndex);
                }
            });

            // Second pass, run after all groups exist: it reorders each group's curves and indices
            // together.
            Parallel.For(0, dupCount, (index) =>
            {
                int key = index;

                Curve[] valueCvs = outDictCvs[key].ToArray();
                int[] valueIndex = outDictIndexs[key].ToArray();

                // Array.Sort with a keys array and an items array sorts the indices and moves each
                // curve with its index, so the pairing between a curve and its original position
                // is kept.
                Array.Sort(valueIndex, valueCvs);

                var cvs = valueCvs.Reverse();
                var index2 = valueIndex.Reverse();

                outDictCvs[key] = new ConcurrentBag<Curve>(cvs);
                outDictIndexs[key] = new ConcurrentBag<int>(index2);
            });

            // Each bag is converted to a list for the caller; indexs and the returned groups come
            // from dictionaries filled with the same keys.
            indexs = outDictIndexs.Values.Select(x => x.ToList()).ToList();

            return outDictCvs.Values.Select(x => x.ToList()).ToList();
        }

        /// <summary>
        /// 去除重複之曲線並給出原始位置之索引。
        /// </summary>
        /// <param name="curves"></param>
        /// <param name="indexs"></param>
        /// <returns></returns>
        public static List<Curve> DeleteDup(this IEnumerable<Curve> curves, ref List<int> indexs)
        {
            //https://stackoverflow.com/questions/337822/how-to-select-distinct-rows-in-a-datatable-and-store-into-an-array
            //注意會傳回索引值
            List<Curve> dd = new List<Curve>();
            List<int> indexList = new List<int>();
            var index = 0;
            // Quadratic scan: each curve is compared against every curve kept so far.
            foreach (var cv in curves)
            {
                // Only the first of several equal curves is kept; later equal ones are skipped.
                // For [A, B, A2] with A2 equal to A, the result is [A, B] with indexs [0, 1].
                if (!dd.Any(o => GeometryBase.GeometryEquals(o, cv)))
                {
                    dd.Add(cv);
                    indexList.Add(index);
                }
                // The counter advances for skipped curves too, so each stored index is the curve's
                // position in the original sequence.
                index++;
            }
            indexs = indexList;
            return dd;
        }

        /// <summary>
        /// 按照固定距離修圓曲線，有處理 Topology Bug。
        /// </summary>
        /// <param name="curve1"></param>
        /// <param name="curve2"></param>
        /// <param name="distance"> 修圓距離 </param>
        /// <returns></returns>
        public static Curve[] CreateFilletByDistance(this Curve curve1, Curve curve2, double distance)
        {
            // Null curves and non-positive distances return null instead of throwing; the
            // geometric failures below throw an Exception instead.
            if (curve1 == null || curve2 == null)
                return null;

            if (distance <= 0.0)
                return null;

            bool isCurve1 = false;
            bool isCurve2 = false;
            // Both input curves are reparameterized in place to [0, 1] before any reversal, so the
            // caller's curve objects are changed by this method.
            curve1 = Reparameterize(curve1, ref isCurve1);
            curve2 = Reparameterize(curve2, ref isCurve2);

            // Tolerances are read fresh from the active document here rather than taken from the
            // static modelTolerance field.
            var t = RhinoDoc.ActiveDoc.ModelAbsoluteTolerance;
            var angle = RhinoDoc.ActiveDoc.ModelAngleToleranceRadians;

            var x = Intersection.CurveCurve(curve1, curve2, t, t);
            Point3d corner;

            // When the curves do not meet, a zero-radius fillet with trimming and arc extension is
            // used to find where they would form a corner; the arc-length midpoints act as pick
            // points telling it which part of each curve to keep.
            if (x.Count == 0)
            {
                // Exactly two curves must come back, one per input, or the method throws.
                var curves = Curve.CreateFilletCurves(curve1, curve1.CurveAtMid(), curve2, curve2.CurveAtMid(), 0, false, true, true, t, angle);

                if (curves == null)
                    throw new Exception("fillet distance may be too high");
                else if (curves.Count() != 2)
                    throw new Exception("fillet distance may be too high");

                // The first crossing of the two returned curves is taken as the point the
                // originals would meet at.
                var filletPt = Intersection.CurveCurve(curves[0], curves[1], t, t)[0].PointA;

                // Each curve is oriented so that its end faces the corner; later steps extend and
                // trim from the End side and keep the portion from the start to the circle hit.
                if (filletPt.DistanceTo(curve1.PointAtStart) < filletPt.DistanceTo(curve1.PointAtEnd))
                    curve1.Reverse();
                if (filletPt.DistanceTo(curve2.PointAtStart) < filletPt.DistanceTo(curve2.PointAtEnd))
                    curve2.Reverse();

                // Each curve is extended from its End by distance squared, e.g. distance 3 gives 9
                // and distance 0.5 gives 0.25, and the extended curves must cross or the method
                // throws.
                var extend1 = curve1.Extend(CurveEnd.End, distance * distance, CurveExtensionStyle.Smooth);
                var extend2 = curve2.Extend(CurveEnd.End, distance * distance, CurveExtensionStyle.Smooth);

                var ex = Intersection.CurveCurve(extend1, extend2, t, t);

                if (ex.Count == 0)
                    throw new Exception("fillet distance may be too high");

                corner = ex[0].PointA;
                curve1 = extend1;
                curve2 = extend2;
            }
            else
            {
                // When the curves already cross, the first intersection event is used as the
                // corner, even if there are several.
                corner = x[0].PointA;

                if (corner.DistanceTo(curve1.PointAtStart) < corner.DistanceTo(curve1.PointAtEnd))
                    curve1.Reverse();
                if (corner.DistanceTo(curve2.PointAtStart) < corner.DistanceTo(curve2.PointAtEnd))
                    curve2.Reverse();
            }

            // Circle(Point3d, double) lies in a plane parallel to world XY through the corner, so
            // the trim points are where each curve crosses this circle of radius distance.
            var circle = new Circle(corner, distance);
            var x1 = Intersection.CurveCurve(curve1, circle.ToNurbsCurve(), t, t);

            if (x1.Count == 0)
                throw new Exception("fillet distance may be too high");

            // The first crossing with the circle is used for each curve; both must be valid
            // points.
            var pt1 = x1[0].PointA;
            var pt2 = Intersection.CurveCurve(curve2, circle.ToNurbsCurve(), t, t)[0].PointA;

            if (!pt1.IsValid || !pt2.IsValid)
                throw new Exception("fillet distance may be too high");

            // t1 and t2 are the trim parameters, and the arc starts along curve1's tangent at pt1.
            curve1.ClosestPoint(pt1, out double t1);
            var tangent = curve1.TangentAt(t1);
            curve2.ClosestPoint(pt2, out double t2);

            // The tangent is reversed when it makes more than 90 degrees with the direction from
            // pt1 to the corner (angle passed through LanlalorMath.Degrees), so the arc leaves pt1
            // heading towards the corner, e.g. an angle of 135 flips it.
            if (LanlalorMath.Degrees(Vector3d.VectorAngle(tangent, corner - pt1)) > 90)
                tangent.Reverse();

            // Arc(start, startTangent, end) is tangent to curve1 at pt1. Two straight lines at a
            // right angle, trimmed 2 from the corner, give a radius-2 arc that is also tangent to
            // curve2 by symmetry.
            Arc arc = new Arc(pt1, tangent, pt2);

            // Each curve keeps its part from its start (its domain start, -1 once reversed) up to the
            // circle hit, and this part is joined with the arc within model tolerance.
            return Curve.JoinCurves(new Curve[] { curve1.Trim(curve1.Domain.T0, t1), arc.ToNurbsCurve(), curve2.Trim(curve2.Domain.T0, t2) }, t);
        }


        /// <summary>
        /// 依照半徑將曲線轉角倒圓角。
        /// </summary>
        /// <param name="curve"></param>
        /// <param name="radius"></param>
        /// <returns></returns>
        public static Curve CreateFillet(this Curve curve, double radius)
        {
            // A non-positive radius and a failed or invalid fillet both return the input instance
            // unchanged, so callers cannot tell a failure from a curve with nothing to fillet.
            if (radius <= 0.0)
                return curve;

            var t = RhinoDoc.ActiveDoc.ModelAbsoluteTolerance;
            var angle = RhinoDoc.ActiveDoc.ModelAngleToleranceRadians;
            // CreateFilletCornersCurve rounds every kink of the curve with the given radius, using
            // the active document's tolerances.
            var reCurve = Curve.CreateFilletCornersCurve(curve, radius, t, angle);

            if (reCurve == null || !reCurve.IsValid)
                return curve;

            return reCurve;
        }

        /// <summary>
        /// 判斷曲線是否有自交。
        /// </summary>
        /// <param name="curve1"></param>
        /// <param name="tol"></param>
        /// <returns></returns>
        public static bool IsSelfIntersect(this Curve curve1, double tol)
        {
            var doc = RhinoDoc.ActiveDoc;
            // A tolerance of exactly 0 means "use the document's model tolerance"; any other value
            // is used as given.
            tol = tol == 0 ? doc.ModelAbsoluteTolerance : tol;

            // True as soon as at least one self-intersection event exists, including overlap
            // events.
            return Intersection.CurveSelf(curve1, tol).Count > 0;
        }

        /// <summary>
        /// 獲取曲線自交點，若沒有則傳回空的列表。
        /// </summary>
        /// <param name="curve1"></param>
        /// <param name="tol"></param>
        public static List<Point3d> SelfIntersectPoint(this Curve curve1, double tol)
        {
            List<Point3d> pt = new List<Point3d> { };

            var doc = RhinoDoc.ActiveDoc;
            tol = tol == 0 ? doc.ModelAbsoluteTolerance : tol;

            // Only PointA of each event is collected, one point per event; with no events the
            // empty list is returned.
            var cs = Intersection.CurveSelf(curve1, tol);
            if (cs.Count != 0)
                foreach (IntersectionEvent inX in cs)
                {
                    pt.Add(inX.PointA);
                }
            return pt;
        }

        /// <summary>
        /// Curve.OffsetOnSurface 之擴充、錯誤預防。
        /// </summary>
        /// <param name="curve1"></param>
        /// <param name="srf"></param>
        /// <param name="distance"></param>
        /// <param name="fitTol"></param>
        /// <returns></returns>
        public static Curve MyOffsetOnSurface(this Curve curve1, Surface srf, double distance, double fitTol)
        {
            // As in IsSelfIntersect, a fitTol of 0 falls back to the model tolerance.
            fitTol = fitTol == 0 ? Rhino.RhinoDoc.ActiveDoc.ModelAbsoluteTolerance : fitTol;
            var curves = curve1.OffsetOnSurface(srf, distance, fitTol);
            // Only the first offset result is kept when several come back; it is extended at both
            // ends on the surface. Null is returned when the offset yields nothing.
            if (curves != null && curves.Count() > 0)
                return curves.ToList()[0].ExtendOnSurface(CurveEnd.Both, srf);
            return null;
        }

        /// <summary>
        /// Curve.OffsetOnSurface 之擴充、錯誤預防。
        /// </summary>
        /// <param name="curve1"></param>
        /// <param name="srf"></param>
        /// <param name="distance"></param>
        /// <param name="fitTol"></param>
        /// <returns></returns>
        public static Curve MyOffsetOnSurface(this Curve curve1, BrepFace srf, double distance, double fitTol)
        {
            // Same flow as the Surface overload, but the offset and extension run against the
            // BrepFace overloads.
            fitTol = fitTol == 0 ? Rhino.RhinoDoc.ActiveDoc.ModelAbsoluteTolerance : fitTol;
            var curves = curve1.OffsetOnSurface(srf, distance, fitTol);
            // Only the first offset curve is kept; null results propagate to the caller.
            if (curves != null && curves.Count() > 0)
                return curves.ToList()[0].ExtendOnSurface(CurveEnd.Both, srf);
            return null;
        }

        /// <summary>
        /// 正向Extend[-a, b + a] = 反向Extend[a, b]。
        /// </summary>
        /// <param name="curve"></param>
        /// <param name="side"></param>
        /// <param name="length"></param>
        /// <param name="style"></param>
        /// <returns></returns>
        public static Curve Extend2(this Curve curve, CurveEnd side, double length, CurveExtensionStyle style)
        {
            // A null curve throws NullReferenceException.
            if (curve == null)
                throw new NullReferenceException("CurveEnd cannot be null.");

            // Lengths with magnitude below 1e-32 return the same instance unchanged.
            if (Math.Abs(length) < 1e-32)
                return curve;

            // Non-negative lengths go straight to Curve.Extend; the cases below shorten the curve
            // by |length| instead.
            if (length >= 0)
                return curve.Extend(side, length, style);

            switch (side)
            {
                case CurveEnd.None:
                    return curve;

                // Trims |length| from the start: a curve 10 long with length −3 keeps arc length 3
                // to 10, a piece 7 long; |length| of 10 or more throws.
                case CurveEnd.Start:
                    double curveLength = curve.GetLength();

                    if (Math.Abs(length) >= curveLength)
                        throw new Exception(string.Format("長度超過曲線半長，Curve Lenth = {1}， Extend = {0}", Math.Abs(length), curveLength));

                    // LengthParameter measures arc length from the start, so −length here is the
                    // distance to cut off; if the lookup fails the curve is returned unchanged.
                    if (curve.LengthParameter(-length, out double t))
                        return curve.Trim(t, curve.Domain.T1);
                    return curve;

                // Trims from the end: with length 10 and length −3, remainLength is 7 and the
                // first 7 units are kept; a remainder of 0 or less throws.
                case CurveEnd.End:
                    double remainLength = curve.GetLength() + length;

                    if (remainLength <= 0)
                        throw new Exception(string.Format("長度超過曲線半長，Curve Lenth = {1}， Extend = {0}", Math.Abs(length), curve.GetLength()));

                    if (curve.LengthParameter(remainLength, out double t1))
                        return curve.Trim(curve.Domain.T0, t1);
                    return curve;

                // Both ends lose |length|, so 2·|length| must stay below the curve length: length
                // 10 with −3 keeps arc length 3 to 7, while −5 throws.
                case CurveEnd.Both:
                    if (2 * Math.Abs(length) >= curve.GetLength())
                        throw new Exception(string.Format("長度超過曲線半長，Curve Lenth = {1}， Extend = {0}", Math.Abs(length), curve.GetLength() / 2));

                    // endLength is the arc length at which the kept part ends, measured from the
                    // start.
                    double endLength = curve.GetLength() + length;

                    if (curve.LengthParameter(-length, out double t2))
                    {
                        if (curve.LengthParameter(endLength, out double t3))
                            return curve.Trim(t2, t3);
                    }
                    return curve;

                // Values outside the four CurveEnd members return null.
                default:
                    return null;
            }
        }

        /// <summary>
        /// 判斷曲線於平面上之方向，開放曲線以控制點重建為週期曲線後判斷。
        /// </summary>
        /// <param name="curve"></param>
        /// <param name="plane"></param>
        public static CurveOrientation MyCurveOrientation(this Curve curve, Plane plane)
        {
            // Invalid curves give Undefined without further checks.
            if (!curve.IsValid)
                return CurveOrientation.Undefined;

            Curve curveByD = curve.DuplicateCurve();

            // A straight curve has no turning, so its orientation is decided by which endpoint
            // lies closer to the plane origin: start closer gives Clockwise, otherwise
            // CounterClockwise.
            if (curve.IsLinear())
            {
                var origin = plane.Origin;
                if (curve.PointAtStart.DistanceTo(origin) < curve.PointAtEnd.DistanceTo(origin))
                    return CurveOrientation.Clockwise;
                return CurveOrientation.CounterClockwise;
            }

            // An open curve is replaced by a closed periodic NURBS through its control point
            // locations; only the local variable is reassigned, the caller's curve is untouched.
            if (!curve.IsClosed)
            {
                var cvPts = curve.ToNurbsCurve().Points.Select(p => p.Location);

                // Three or fewer control points get degree 2, more get degree 3.
                if (cvPts.Count() <= 3)
                {
                    curve = NurbsCurve.Create(true, 2, cvPts);
                }
                else
                {
                    curve = NurbsCurve.Create(true, 3, cvPts);
                }
            }

            // Up to three attempts are made; the first that is not Undefined wins.
            var cvO = curve.ClosedCurveOrientation(plane);

            if (cvO != CurveOrientation.Undefined)
                return cvO;

            // Second attempt uses the duplicate of the original, taken before any rebuild; for a
            // closed input this repeats the first attempt on equal geometry.
            cvO = curveByD.ClosedCurveOrientation(plane);

            if (cvO != CurveOrientation.Undefined)
                return cvO;

            // Last attempt builds a closed degree-3 curve through the points of 10 equal-length
            // divisions of the original.
            curveByD.DivideByCount(10, true, out Point3d[] divPts);
            return NurbsCurve.Create(true, 3, divPts).ClosedCurveOrientation(plane);
        }

        /// <summary>
        /// 以起點、終點與起點切線方向求圓弧，避免堆疊 Arc 之計算浪費。
        /// </summary>
        /// <param name="S"></param>
        /// <param name="E"></param>
        /// <param name="D"></param>
        /// <returns></returns>
        public static Arc ARC_SED(Point3d S, Point3d E, Vector3d D)
        {
            // Builds an arc from S to E that leaves S along D, without constructing intermediate
            // Arc objects.
            Vector3d TEMP;
            Vector3d T1;
            // A zero-length chord (S equal to E) gives Arc.Unset.
            TEMP = E - S;
            T1 = D;
            T1.Unitize();
            if (TEMP.Length.Equals(0.0))
            {
                return Arc.Unset;
            }
            else
            {
                TEMP.Unitize();
            }
            // MID becomes the unit bisector of the tangent and chord directions, which points from
            // S to the arc's midpoint.
            Vector3d MID = T1;
            MID = MID + TEMP;
            MID.Unitize();
            // With θ the angle between tangent and chord, MID·T1 is cos(θ/2), so this value is the
            // distance from S to the arc midpoint, not the arc's radius. Example: S(0,0,0),
            // D(0,1,0), E(1,1,0) give 0.707 / 0.924 = 0.765, placing the midpoint at (0.293,
            // 0.707) on the unit quarter circle about (1,0,0).
            double radius = 0.5 * S.DistanceTo(E) / (MID * T1);
            MID = MID * radius;
            // The three-point constructor passes the arc through S, the computed midpoint and E.
            return new Arc(S, S + MID, E);
        }


        /// <summary>
        /// 給出兩線與半徑，求圓弧與交點等參數。
        /// </summary>
        /// <param name="A"></param>
        /// <param name="B"></param>
        /// <param name="radius"></param>
        /// <param name="tA"></param>
        /// <param name="tB"></param>
        /// <param name="arc"></param>
        /// <returns></returns>
        public static bool FilletArc(Curve A, Curve B, double radius, out double tA, out double tB, out Arc arc)
        {
            // Pick parameters are A's domain end and B's domain start, so the fillet is looked for
            // where A ends and B begins.
            if (Curve.GetFilletPoints(A, B, radius, A.Domain.Max, B.Domain.Min, out double tA2, out double tB2, out Plane workPlane))
            {
                tA = tA2;
                tB = tB2;

                // The arc runs from the fillet point on A to the one on B, starting along A's
                // tangent there; the method succeeds only if ARC_SED yields a valid arc.
                Point3d pA = A.PointAt(tA);
                Point3d pB = B.PointAt(tB);
                var vA = A.TangentAt(tA);

                arc = ARC_SED(pA, pB, vA);

                return arc.IsValid;
            }
            else
            {
                // On failure both parameters are NaN and the arc is Unset, so callers must check
                // the returned bool before trimming.
                tA = double.NaN;
                tB = double.NaN;
                arc = Arc.Unset;
                return false;
            }
        }

        /// <summary>
        /// 依照 C1 不連續點將曲線切分為各段。
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        public static List<Curve> CreateCurveSegments(this Curve c)
        {
            // Walks the domain from its start, cutting at each C1 break; e.g. a three-segment
            // polyline with domain [0, 3] and kinks at 1 and 2 yields pieces [0, 1], [1, 2] and
            // [2, 3].
            List<Curve> segments = new List<Curve>();
            double t0 = c.Domain.Min;
            double t1 = c.Domain.Max;
            double t;

            // Each search starts at the previous break t0, so the breaks are visited in increasing
            // order.
            while (c.GetNextDiscontinuity(Continuity.C1_continuous, t0, t1, out t))
            {
                Curve segment = c.Trim(t0, t);
                // A trimmed piece that is a PolyCurve with a single segment is replaced by that
                // segment's curve.
                PolyCurve poly = segment as PolyCurve;
                if (poly != null && poly.SegmentCount == 1)
                    segment = poly.SegmentCurve(0);
                segments.Add(segment);
                t0 = t;
            }

            // The remainder after the last break is added unless it is empty; a curve with no
            // breaks returns one trim of its whole domain.
            if (t1 > t0 + 1e-32)
                segments.Add(c.Trim(t0, t1));

            return segments;
        }

        /// <summary>
        /// 依照半徑將曲線各段之間的轉角倒圓角。
        /// </summary>
        /// <param name="c"></param>
        /// <param name="radius"></param>
        /// <returns></returns>
        public static Curve FilletCurveCorners(this Curve c, double radius)
        {
            // Periodic curves get an unchanged duplicate back; other curves are split at their C1
            // breaks and rebuilt as a PolyCurve.
            if (c.IsPeriodic)
                return c.DuplicateCurve();

            // Every later step works on these pieces, trimming them in place in the list before
            // appending them.
            List<Curve> segments = CreateCurveSegments(c);

            if (segments == null || segments.Count == 0)
                return c.DuplicateCurve();

            PolyCurve pCurve = new PolyCurve();
            int last = segments.Count - 1;

            // For closed curves the seam corner between the last and first piece is filleted
            // first, so its arc starts the PolyCurve and both end pieces are already shortened
            // before the loop trims them again.
            if (c.IsClosed && segments.Count > 1)
            {
                // 首尾合併
                if (FilletArc(segments[last], segments[0], radius, out double tEnd, out double tStart, out Arc closeArc))
                {
                    // The closing arc is appended first; the last piece is then cut back to tEnd
                    // and the first piece starts at tStart.
                    pCurve.Append(closeArc);
                    segments[last] = segments[last].Trim(new Interval(segments[last].Domain.Min, tEnd));
                    segments[0] = segments[0].Trim(new Interval(tStart, segments[0].Domain.Max));
                }
            }

            // For each pair, piece x is appended after its end trim, and piece y keeps its start
            // trim for the next pass.
            for (int x = 0; x < segments.Count - 1; x++)
            {
                int y = x + 1;

                // FilletArc picks at piece x's end and piece y's start, which after earlier trims
                // are the current ends of the shortened pieces.
                if (FilletArc(segments[x], segments[y], radius, out double tA, out double tB, out Arc arc))
                {
                    segments[x] = segments[x].Trim(new Interval(segments[x].Domain.Min, tA));
                    segments[y] = segments[y].Trim(new Interval(tB, segments[y].Domain.Max));
                    pCurve.Append(segments[x]);
                    pCurve.Append(arc);
                }
                else
                {
                    // Without a fillet, piece x is appended with only the trims it already has.
                    pCurve.Append(segments[x]);
                }
            }

            // The last piece is never appended inside the loop, so it is added here, carrying any
            // start trim from the final pair.
            pCurve.Append(segments[last]);
            return pCurve;
        }

        /// <summary>
        /// 求兩單位向量之夾角。
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        private static double UnitVectorAngle(Vector3d a, Vector3d b)
        {
            // For unit vectors the chord between their tips is 2·sin(θ/2), which this inverts;
            // e.g. (1,0,0) and (0,1,0) give chord √2 and angle 2·asin(0.707) = π/2.
            double chord = Math.Sqrt((a.X - b.X) * (a.X - b.X) + (a.Y - b.Y) * (a.Y - b.Y) + (a.Z - b.Z) * (a.Z - b.Z));
            // This form keeps its precision for nearly parallel vectors, where an arccosine of the
            // dot product does not; it assumes both inputs are unit length.
            return 2.0 * Math.Asin(0.5 * chord);
        }

        /// <summary>
        /// 求折線頂點之圓角圓弧，圓角長度不超過相鄰兩段之半長。
        /// </summary>
        /// <param name="prev"></param>
        /// <param name="corner"></param>
        /// <param name="next"></param>
        /// <param name="radius"></param>
        /// <returns></returns>
        private static Arc FilletCorner(Point3d prev, Point3d corner, Point3d next, double radius)
        {
            // Zero-length legs give Arc.Unset, which the caller skips.
            double lengthA = prev.DistanceTo(corner);
            double lengthB = corner.DistanceTo(next);

            if (lengthA == 0.0 || lengthB == 0.0)
                return Arc.Unset;

            // Both directions point away from the corner, so angle is the interior angle at the
            // vertex.
            Vector3d dirA = prev - corner;
            Vector3d dirB = next - corner;
            dirA.Unitize();
            dirB.Unitize();

            // offset is the distance from the corner to each tangent point: radius / tan(angle /
            // 2). A right angle with radius 1 gives offset 1.
            double angle = UnitVectorAngle(dirA, dirB);
            // A straight-through vertex has an angle near π, so offset is near 0, start and end
            // coincide, and ARC_SED returns Unset.
            double offset = radius / Math.Tan(0.5 * angle);

            // offset is capped at half of each adjacent leg so fillets at the two ends of one leg
            // cannot overlap; when capped, the arc's real radius is smaller than requested.
            if (offset > 0.5 * lengthA)
                offset = 0.5 * lengthA;

            if (offset > 0.5 * lengthB)
                offset = 0.5 * lengthB;

            // The tangent corner − prev is the travel direction along the incoming leg, so the arc
            // leaves that leg smoothly.
            return ARC_SED(corner + dirA * offset, corner + dirB * offset, corner - prev);
        }

        /// <summary>
        /// 依照曲線半徑尺寸倒圓角。
        /// </summary>
        /// <param name="p"></param>
        /// <param name="radius"></param>
        /// <returns></returns>
        public static PolyCurve FilletPolylineCorners(this Point3dList p, double radius)
        {
            // The polyline counts as closed when its first and last points lie within model
            // tolerance, in which case the last point duplicates the first.
            bool isClosed = p.First.DistanceTo(p.Last) < RhinoDoc.ActiveDoc.ModelAbsoluteTolerance;

            PolyCurve pCurve = new PolyCurve();

            // For a closed polyline the corner at p[0] is filleted first using p[Count − 2] as its
            // previous point, so the closing arc starts the PolyCurve.
            if (isClosed)
            {
                // 尾部轉圓角
                Arc closeArc = FilletCorner(p[p.Count - 2], p[0], p[1], radius);

                if (closeArc.IsValid)
                    pCurve.Append(closeArc);
            }

            // Gaps at or below this size count as already joined, so no near-zero-length lines are
            // added.
            double Sx = 1.0E-12;

            // Only interior vertices are visited; for a closed polyline p[Count − 1] repeats p[0],
            // which was handled above.
            for (int x = 1; x < p.Count - 1; x++)
            {
                Arc a = FilletCorner(p[x - 1], p[x], p[x + 1], radius);

                if (!a.IsValid)
                    continue;

                // The connecting line runs from the current end of the PolyCurve, or from p[0]
                // when nothing has been appended yet.
                Point3d lastPt = pCurve.SegmentCount == 0 ? p[0] : pCurve.PointAtEnd;

                // Example: open points (0,0), (10,0), (10,10) with radius 2 give a line to (8,0),
                // an arc to (10,2), and later a final line to (10,10).
                if (lastPt.DistanceTo(a.StartPoint) > Sx)
                    pCurve.Append(new Line(lastPt, a.StartPoint));

                pCurve.Append(a);
            }

            // On a closed polyline the final line runs back to the start of the closing arc. On an
            // open one it runs to the last input point, from p[0] when no arc was made.
            if (isClosed)
            {
                // 首尾合併
                if (pCurve.PointAtEnd.DistanceTo(pCurve.PointAtStart) > Sx)
                    pCurve.Append(new Line(pCurve.PointAtEnd, pCurve.PointAtStart));
            }
            else
            {
                // Open case: the final leg ends exactly at the last input point.
                Point3d endPt = pCurve.SegmentCount == 0 ? p[0] : pCurve.PointAtEnd;

                if (endPt.DistanceTo(p.Last) > Sx)
                    pCurve.Append(new Line(endPt, p.Last));
            }

            return pCurve;
        }
    }
}
