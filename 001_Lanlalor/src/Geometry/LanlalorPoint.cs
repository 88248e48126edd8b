/*
 * Point helpers on RhinoCommon geometry. They order points by where they project onto a curve,
 * find the nearest points on a mixed list of geometry, and rebuild a point from coordinates. The
 * first two methods fill a list of MySortData entries, each holding a key, the original index and
 * a point. They call Sort on that list and read the index and point back out in the resulting
 * order, so the returned lists stay aligned entry for entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Lanlalor.Geometry
{
    public static class LanlalorPoint
    {
        /// <summary>
        /// 沿曲线排序点集
        /// </summary>
        /// <param name="pts"></param>
        /// <param name="curve"></param>
        /// <param name="indexs"></param>
        /// <returns></returns>
        public static List<Point3d> SortAlongCurve(this IEnumerable<Point3d> pts, Curve curve, out List<int> indexs)
        {
            List<Point3d> Paraorderedpts = new List<Point3d>();

            List<int> newIndexs = new List<int>();

            // The out list is assigned before the null check. When the method returns null for
            // null input, the caller still gets an empty list.
            indexs = newIndexs; //默认值

            if (pts == null || curve == null) return null;



            List<MySortData<double, Point3d>> myList = new List<MySortData<double, Point3d>>();

            //计算参数各参数值以及索引值
            for (int i = 0; i < pts.Count(); ++i)
            {
                Point3d pt = pts.ElementAt(i);
                // Invalid points are dropped. The result can then be shorter than the input, while
                // the indexs entries still refer to positions in the original sequence.
                if (!pt.IsValid) continue;

                double param;
                // The key for each point is the curve parameter of its closest point on the curve.
                curve.ClosestPoint(pt, out param);

                myList.Add(new MySortData<double, Point3d>(param, i, pt));

            }

            // The order comes from the comparison that MySortData defines for its entries.
            myList.Sort();

            for (int i = 0; i < myList.Count; ++i)
            {
                int index = myList[i].myIndex;
                // Each point is read again from the source sequence by its stored index.
                Paraorderedpts.Add(pts.ElementAt(index));
                newIndexs.Add(index);
            }

            indexs = newIndexs;

            return Paraorderedpts;
        }

        /// <summary>
        /// 查找距离点最近的几何体
        /// </summary>
        /// <param name="pt"></param>
        /// <param name="geos">
        /// Curve;   
        /// Surface;   
        /// Brep;   
        /// Mesh;
        /// Point3d;
        /// Extrusion
        ///</param>
        /// <param name="indexs"></param>
        /// <param name="dis"></param>
        ///<param name="count">
        ///返回的个数，默认为1，超出数量则取全部 </param>
        /// <returns></returns>

        public static List<Point3d> FindClosestGeometrys(this Point3d pt, List<object> geos, ref List<int> indexs, ref List<double> dis, int count = 1)
        {
            //错误排除或提示
            if (geos == null || !pt.IsValid)
            {
                // Returning null here leaves the caller's indexs and dis lists as they were.
                return null;
            }
            // count is clamped into 1..geos.Count. For example, 5 with three geometries becomes 3,
            // and 0 becomes 1. With an empty list it drops to 0 and then rises to 1, and the
            // output loop still yields empty lists because myList is empty.
            if (count > geos.Count)
            {
                count = geos.Count;

            }

            if (count < 1)
            {
                count = 1;
            }

            List<Point3d> outPts = new List<Point3d>();
            List<int> outIndexs = new List<int>();
            List<double> outDis = new List<double>();
            List<MySortData<double, Point3d>> myList = new List<MySortData<double, Point3d>>();

            //计算输入距离
            for (int i = 0; i < geos.Count; ++i)
            {
                double u = 0;
                // The point stored with each entry is the closest point on that geometry, not the
                // query point.
                Point3d pt_on_crv = Point3d.Unset;
                double d = 0;
                object geo = geos[i]; //待计算参考对象（最近点对象）

                if (geo is Curve)
                {
                    Curve gcrv = geo as Curve;
                    gcrv.ClosestPoint(pt, out u);
                    pt_on_crv = gcrv.PointAt(u);
                    d = pt.DistanceTo(pt_on_crv);
                }
                else if (geo is Brep)
                {

                    pt_on_crv = (geo as Brep).ClosestPoint(pt);
                    d = pt.DistanceTo(pt_on_crv);
                }
                else if (geo is Mesh)
                {

                    pt_on_crv = (geo as Mesh).ClosestPoint(pt);
                    d = pt.DistanceTo(pt_on_crv);
                }
                else if (geo is Surface)
                {
                    double u1, u2;
                    u1 = 0; u2 = 0;
                    Surface gsur = geo as Surface;
                    gsur.ClosestPoint(pt, out u1, out u2);
                    pt_on_crv = gsur.PointAt(u1, u2);
                    d = pt.DistanceTo(pt_on_crv);
                }
                else if (geo is Point3d)
                {
                    // A Point3d arrives boxed in the object list and is unboxed, so the distance
                    // is measured to it directly.
                    Point3d tempPt = (Point3d)geo;
                    pt_on_crv = tempPt;
                    d = pt.DistanceTo(tempPt);
                }
                else if (geo is Extrusion)
                {
                    pt_on_crv = (geo as Extrusion).ToBrep().ClosestPoint(pt);
                    d = pt.DistanceTo(pt_on_crv);
                }
                else
                {
                    //对象类型判断
                    throw new Exception(GoatMessageString.ErrorWrongClosestGeository);
                }

                myList.Add(new MySortData<double, Point3d>(d, i, pt_on_crv));

            }

            myList.Sort();

            // count limits the output, and myList.Count guards against taking more entries than
            // were sorted.
            for (int i = 0; i < count && i < myList.Count; ++i)
            {
                MySortData<double, Point3d> mm = myList[i];

                outPts.Add(mm.myData);
                outIndexs.Add(mm.myIndex);
                outDis.Add(mm.mySortData);
            }

            // The ref parameters are replaced with new lists rather than filled, so any list the
            // caller passed in is left unchanged.
            indexs = outIndexs;
            dis = outDis;

            return outPts;
        }

        /// <summary>
        /// 设置点的坐标
        /// </summary>
        /// <param name="pt"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="z"></param>
        /// <returns></returns>
        public static Point3d NewPoint3d(this Point3d pt, double x, double y, double z)
        {
            // Point3d is a struct, so pt is a copy and the caller's point stays unchanged. All
            // three coordinates are overwritten, so the input value plays no part in the result.
            pt.X = x;
            pt.Y = y;
            pt.Z = z;

            return pt;
        }
    }
}
