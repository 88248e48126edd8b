/*
 * Extension helpers for RhinoCommon planes. They swap or reverse a plane's axes, measure the angle
 * between two planes, and turn a plane about its normal so that its X axis follows a given
 * direction. Each method takes the Plane struct by value or by ref, and the methods share no
 * state.
 */
using System;
using System.Linq;
using Grasshopper;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;

namespace Lanlalor.Geometry
{
    public static class LanlalorPlane
    {
        /// <summary>
        /// 翻转plane坐标轴
        /// </summary>
        /// <param name="plane"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public static Plane Flip(this Plane plane, PlaneFlipType type)
        {
            Plane newPlane = new Plane();

            Point3d orgin;
            Vector3d xAxis;
            Vector3d yAxis;
            Vector3d zAxis;

            orgin = plane.Origin;
            xAxis = plane.XAxis;
            yAxis = plane.YAxis;
            zAxis = plane.ZAxis;

            switch (type)
            {
                case PlaneFlipType.X:
                    xAxis.Reverse();
                    break;
                case PlaneFlipType.Y:
                    yAxis.Reverse();
                    break;
                case PlaneFlipType.XY:
                    Vector3d tempx = xAxis;
                    xAxis = yAxis;
                    yAxis = tempx;
                    break;
                default:
                    Vector3d tempz = xAxis;
                    xAxis = yAxis;
                    yAxis = tempz;
                    zAxis = zAxis * -1;
                    break;
            }

            // Plane(origin, x, y) derives the normal as X cross Y. Reversing one axis or swapping
            // X and Y therefore also reverses the normal of the returned plane.
            newPlane = new Plane(orgin, xAxis, yAxis);

            return newPlane;
        }

        /// <summary>
        /// 返回两个平面的夹角差, double.MaxValue 为两个平面不相交
        /// </summary>
        /// <param name="plane1"></param>
        /// <param name="plane2"></param>
        /// <returns></returns>
        public static double PlaneAngle(this Plane plane1, Plane plane2)
        {
            double angle = new double();

            Line intersectLine;
            bool intersectOk = Intersection.PlanePlane(plane1, plane2, out intersectLine);

            if (intersectOk)
            {
                Plane tempPlane1 = new Plane();
                // The helper plane passes through the midpoint of the intersection line, and its
                // normal runs along that line. It cuts each input plane in a line perpendicular to
                // their shared edge.
                tempPlane1 = new Plane(intersectLine.ToNurbsCurve().CurveAtMid(), intersectLine.TryToVector3d());

                Line finalLine1, finalLine2;
                Intersection.PlanePlane(plane1, tempPlane1, out finalLine1);
                Intersection.PlanePlane(plane2, tempPlane1, out finalLine2);

                // VectorAngle gives radians in 0..π between the two cut lines. For example, the
                // world XY and XZ planes meet along X, the helper plane is YZ, and the cuts run
                // along Y and Z, giving π/2.
                angle = Vector3d.VectorAngle(finalLine1.TryToVector3d(), finalLine2.TryToVector3d());

                return angle;
            }
            // Parallel or coincident planes have no intersection line, so the method returns
            // double.MaxValue instead of an angle.
            return double.MaxValue;
        }

        /// <summary>
        /// 定向plane,指定plane一轴向vec上
        /// </summary>
        /// <param name="plane"></param>
        /// <param name="vec"></param>
        /// <param name="angle"></param>
        /// <returns></returns>
        public static bool AlignPlane(ref Plane plane, Vector3d vec, ref double angle)
        {
            if (plane.IsValid && vec.Length != 0)
            {
                double u = new double();
                double v = new double();

                // The closest parameters of origin plus vec are vec's projection, written in the
                // plane's own coordinates: u along XAxis and v along YAxis.
                plane.ClosestParameter(plane.Origin + vec, out u, out v);
                double tanA = Math.Atan2(u, v);

                // Atan2(u, v) measures from the Y axis toward X, so π/2 minus it is the angle from
                // X to the projection. For example, vec along YAxis gives u=0 and v=1, then
                // Atan2=0 and newAngle=π/2, which turns X onto Y.
                double newAngle = -tanA + Math.PI / 2;
                // The rotation changes the caller's plane through the ref parameter. The angle
                // written back is the turn applied, in radians.
                bool isRorateOk = plane.Rotate(newAngle, plane.ZAxis, plane.Origin);
                angle = newAngle;

                return isRorateOk;
            }
            // An invalid plane or a zero-length vector returns false and leaves both ref values
            // untouched.
            return false;
        }
    }
}
