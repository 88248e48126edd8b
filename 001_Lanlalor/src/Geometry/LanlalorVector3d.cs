using Grasshopper.Kernel.Data;
using Rhino;
using Rhino.Collections;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino.Geometry;
using Rhino.Geometry.Collections;
using Rhino.Geometry.Intersect;

namespace Lanlalor.Geometry
{
    /// <summary>
    /// Helpers for directions and lines.
    /// </summary>
    public static class LanlalorVector3d
    {
        public static double MyVector3dAngle(this Vector3d vec1, Vector3d vec2)
        {
            // VectorAngle is always zero or positive. The sign comes from the test below.
            double value = Vector3d.VectorAngle(vec1, vec2);
            Vector3d axis = Vector3d.CrossProduct(vec1, vec2);
            // Turning vec1 about the cross product by the found angle should land on vec2, within
            // the model angle tolerance. If it does not, the angle is made negative. Parallel
            // vectors give a zero axis.
            vec1.Rotate(value, axis);
            if (Vector3d.VectorAngle(vec1, vec2) > RhinoDoc.ActiveDoc.ModelAngleToleranceRadians)
            {
                value = 0 - value;
            }
            return value;
        }

        public static Line TryToLine(this Vector3d vec, Point3d startPt)
        {
            // The line has the same length as the vector, so its end is startPt plus vec.
            return new Line(startPt, vec, vec.Length);
        }
    }
}
