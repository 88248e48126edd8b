/*
 * Extension methods that read axis ranges from Rhino bounding boxes, measure geometry lists in the
 * frame of a given plane, and search for a rotated plane whose aligned box has the smallest
 * volume. The plane-aligned methods build a change-of-basis transform from world XY to the target
 * plane, measure each item under it, and either return that local box or rebuild it as a Box on
 * the plane. GetMinBoundingBox clamps its inputs and sets the static step count and step size.
 * RotateToMinPlane then repeats an X, Y, Z rotation sweep iter times, with GetMinAngle testing
 * each step. Because _split and _angleFactor are static, every call to GetMinBoundingBox
 * overwrites the values the sweep reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Lanlalor.Tools;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace Lanlalor.Geometry
{
    public static class LanlalorBoundingBox
    {
        /// <summary>
        ///     ボックスを指定した平面へ変換
        /// </summary>
        /// <param name="box"></param>
        /// <param name="p"></param>
        /// <returns></returns>
        public static Box ToBox(this BoundingBox box, Plane p)
        {
            // The intervals are the box's own coordinates laid out along p's axes, so the result
            // matches the geometry only when box was measured in p's local frame.
            return new Box(p,
                new Interval(box.Min.X, box.Max.X),
                new Interval(box.Min.Y, box.Max.Y),
                new Interval(box.Min.Z, box.Max.Z));
        }

        /// <summary>
        ///     X方向の範囲
        /// </summary>
        /// <param name="box"></param>
        /// <returns></returns>
        public static Interval X(this BoundingBox box)
        {
            return new Interval(box.Min.X, box.Max.X);
        }

        /// <summary>
        ///     Y方向の範囲
        /// </summary>
        /// <param name="box"></param>
        /// <returns></returns>
        public static Interval Y(this BoundingBox box)
        {
            return new Interval(box.Min.Y, box.Max.Y);
        }

        /// <summary>
        ///     Z方向の範囲
        /// </summary>
        /// <param name="box"></param>
        /// <returns></returns>
        public static Interval Z(this BoundingBox box)
        {
            return new Interval(box.Min.Z, box.Max.Z);
        }

        /// <summary>
        ///     指定した平面のバウンディングボックスを取得
        /// </summary>
        /// <param name="geos"></param>
        /// <param name="plane"></param>
        /// <param name="unionBox"></param>
        /// <returns></returns>
        public static List<Box> GetBoundingBox(this List<GeometryBase> geos, Plane plane, bool unionBox = true)
        {
            var boxes = new List<Box>();
            var box = new Box();
            // Null input returns null, not an empty list, so callers must check for it.
            if (geos == null) return null;
            var target_plane = Plane.WorldXY;
            // An invalid plane falls back to world XY instead of failing.
            if (plane.IsValid) target_plane = plane;

            // Maps world coordinates into the plane's local frame, so each GetBoundingBox(m) call
            // gives extents measured along the plane's axes.
            var m = Transform.ChangeBasis(Plane.WorldXY, target_plane);

            if (unionBox)
            {
                var box0 = BoundingBox.Empty;
                // Null entries are skipped; if the list is empty or all null, box0 stays Empty,
                // fails IsValid, and the returned list is empty.
                for (var i = 0; i <= geos.Count - 1; i++)
                    if (geos[i] != null)
                    {
                        var b = geos[i].GetBoundingBox(m);
                        box0.Union(b);
                    }

                if (box0.IsValid)
                {
                    box = new Box(target_plane,
                        new Interval(box0.Min.X, box0.Max.X),
                        new Interval(box0.Min.Y, box0.Max.Y),
                        new Interval(box0.Min.Z, box0.Max.Z));
                    boxes.Add(box);
                }
            }
            else
            {
                // Yields one box per input and keeps Box.Unset for null items, so output indices
                // match input indices.
                for (var i = 0; i <= geos.Count - 1; i++)
                    if (geos[i] == null)
                    {
                        boxes.Add(Box.Unset);
                    }
                    else
                    {
                        var b = geos[i].GetBoundingBox(m);
                        var b1 = new Box(target_plane,
                            new Interval(b.Min.X, b.Max.X),
                            new Interval(b.Min.Y, b.Max.Y),
                            new Interval(b.Min.Z, b.Max.Z));
                        boxes.Add(b1);
                    }
            }

            return boxes;
        }

        /// <summary>
        /// 指定した平面のバウンディングボックスを取得
        /// </summary>
        /// <param name="geos"></param>
        /// <param name="plane"></param>
        /// <returns></returns>
        public static BoundingBox GetBoundingBox(this IEnumerable<GeometryBase> geos, Plane plane)
        {
            // Unlike the List overload, the result stays in the plane's local coordinates rather
            // than being placed on the plane; null input gives Unset, while empty or all-null
            // input gives Empty.
            if (geos == null) return BoundingBox.Unset;
            var target_plane = Plane.WorldXY;
            if (plane.IsValid) target_plane = plane;

            var m = Transform.ChangeBasis(Plane.WorldXY, target_plane);

            var result = BoundingBox.Empty;
            for (var i = 0; i <= geos.Count() -1; i++)
            {
                if (geos.ElementAt(i) != null)
                {
                    var box0 = geos.ElementAt(i).GetBoundingBox(m);
                    result.Union(box0);
                }
            }

            return result;
        }

        /// <summary>
        /// 指定した平面のバウンディングボックスを取得
        /// </summary>
        /// <param name="geos"></param>
        /// <param name="plane"></param>
        /// <returns></returns>
        public static BoundingBox GetBoundingBox(this IEnumerable<IGH_GeometricGoo> geos, Plane plane)
        {
            // Same steps as the GeometryBase overload, applied to Grasshopper goo items, each
            // measured under the same transform.
            if (geos == null) return BoundingBox.Unset;
            var target_plane = Plane.WorldXY;
            if (plane.IsValid) target_plane = plane;

            var m = Transform.ChangeBasis(Plane.WorldXY, target_plane);

            var result = BoundingBox.Empty;
            for (var i = 0; i <= geos.Count() -1; i++)
            {
                if (geos.ElementAt(i) != null)
                {
                    var box0 = geos.ElementAt(i).GetBoundingBox(m);
                    result.Union(box0);
                }
            }

            return result;
        }



        /// <summary>
        /// 最小のバウンディングボックスを返す
        /// </summary>
        /// <param name="geo"></param>
        /// <param name="initPlane"></param>
        /// <param name="plane"></param>
        /// <param name="iter"></param>
        /// <param name="angle"></param>
        /// <returns></returns>
        public static Box GetMinBoundingBox(this GeometryBase geo, Plane initPlane, ref Plane plane, int iter = 2,
            double angle = 90.0)
        {
            // These Unset values are what the caller gets back, in both the result and the ref
            // plane, when geo is null.
            var box = Box.Unset;
            var p = Plane.Unset;

            if (geo == null)
            {
                plane = p;
                return box;
            }

            // A default-valued plane counts as not supplied and becomes world XY.
            if (initPlane == default(Plane)) initPlane = Plane.WorldXY;

            if (angle < 0) angle = 0;
            else if (angle > 360) angle = 360;

            if (iter < 2) iter = 2;
            else if (iter > 10) iter = 10;

            // 分割数と角度の刻み
            _split = (int)angle;
            _angleFactor = 1.0;
            // Up to 180 degrees, the sweep uses angle steps of one degree. Above that, the step
            // shrinks to 180/angle degrees and the count grows. For example, angle 360 gives
            // _angleFactor 0.5 and _split 720, which still covers 360 degrees.
            if (_split > 180)
            {
                _angleFactor = 180.0 / _split;
                _split = (int)(angle / _angleFactor);
            }

            p = initPlane;
            p = RotateToMinPlane(geo, p, iter);
            // Measures the geometry once more in the final plane to build the returned Box; the
            // ref plane receives that same plane.
            geo.GetBoundingBox(p, out box);
            plane = p;

            return box;
        }

        /// <summary>
        /// Number of candidate rotations GetMinAngle tests; GetMinBoundingBox rewrites it on each
        /// call.
        /// </summary>
        private static int _split = 90;
        /// <summary>
        /// Step size in degrees between candidates; it is zero until GetMinBoundingBox sets it.
        /// </summary>
        private static double _angleFactor;

        /// <summary>
        /// 最小のバウンディングボックスが回転した結果を返す
        /// </summary>
        /// <param name="geo"></param>
        /// <param name="plane"></param>
        /// <param name="iter"></param>
        /// <returns></returns>
        private static Plane RotateToMinPlane(GeometryBase geo, Plane plane, int iter = 2)
        {
            // Each earlier pass turns the plane first, and this pass refines the plane it returns.
            if (iter > 1) plane = RotateToMinPlane(geo, plane, iter - 1);
            // The searches are chained: Y is searched on the plane already turned about X, and Z
            // on the plane turned about both, so each search starts from the earlier turns.
            var min_angle_x = GetMinAngle(geo, plane, plane.XAxis);
            var p1 = plane;
            p1.Rotate(min_angle_x, plane.XAxis);
            var min_angle_y = GetMinAngle(geo, p1, p1.YAxis);
            var p2 = p1;
            p2.Rotate(min_angle_y, p1.YAxis);
            var min_angle_z = GetMinAngle(geo, p2, p2.ZAxis);
            p2.Rotate(min_angle_z, p2.ZAxis);
            return p2;
        }

        /// <summary>
        /// 最小のバウンディングボックスの回転角度を返す
        /// </summary>
        /// <param name="geo"></param>
        /// <param name="plane"></param>
        /// <param name="axis"></param>
        /// <returns></returns>
        private static double GetMinAngle(GeometryBase geo, Plane plane, Vector3d axis)
        {
            var n_min = -1;
            // One slot per candidate step; each parallel iteration writes only its own index, so
            // the array needs no locking.
            var v = new double[_split];
            var radAngleFactor = _angleFactor * (Math.PI / 180);
            Parallel.For(0, _split, i =>
            {
                var p0 = plane;
                // Each candidate starts from the unrotated plane and turns by i steps, so the
                // candidates run from zero up to just under _split steps.
                p0.Rotate(i * radAngleFactor, axis);
                v[i] = geo.GetBoundingBox(p0).Volume;
            });
            // The index written into n_min, multiplied by the step in radians, is the returned
            // angle. With the default 90 one-degree steps, index 30 returns about 0.5236 radians.
            LanlalorTools.GetMin<double>(v, ref n_min);
            return n_min * radAngleFactor;
        }
    }
}
