/*
 * Builds lines from a point along a vector, optionally extended both ways, or between two points,
 * and reads a line's direction back as a vector whose length equals the line's length.
 */
using Grasshopper.Kernel.Data;
using Rhino;
using Rhino.Collections;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino.Geometry;
using Rhino.Geometry.Collections;
using Rhino.Geometry.Intersect;
using System.Runtime.Remoting.Metadata.W3cXsd2001;

namespace Lanlalor.Geometry
{
    public static class LanlalorLine
    {
        public static Vector3d TryToVector3d(this Line line)
        {
            return line.Direction;
        }

        public static Line CreateLine(this Point3d start, Vector3d vec, double distance, bool both = false)
        {
            if (!both)
            {
                return new Line(start, vec, distance);
            }
            else
            {
                // With both set, the line is centred on start: start (0,0,0), vec (0,0,5) and
                // distance 2 give a line from (0,0,-2) to (0,0,2).
                vec.Unitize();
                Vector3d realVec = vec * distance;
                return new Line(start - realVec, vec, distance * 2);
            }
        }

        public static Line CreateLine(this Point3d start, Vector3d vec, double distance1, double distance2)
        {
            Point3d orig = new Point3d(start);

            vec.Unitize();
            Vector3d realVec1 = vec * distance1;
            Point3d move1 = start + realVec1;

            var vec_inverse = vec * -1;
            Vector3d realVec2 = vec_inverse * distance2;

            // The line runs from distance2 behind start to distance1 ahead of it; along X from the
            // origin with 3 and 1 it spans (-1,0,0) to (3,0,0).
            return new Line(orig + realVec2, move1);
        }

        public static Line CreateLine(this Point3d ptStart, Point3d ptEnd, bool both = false)
        {
            if (!both)
            {
                return new Line(ptStart, ptEnd);
            }

            // The start is pushed back by the full start-to-end span, so ptStart becomes the
            // midpoint: (1,0,0) to (3,0,0) becomes (-1,0,0) to (3,0,0).
            var vec = ptStart - ptEnd;

            Line newLine = new Line(ptStart + vec, ptEnd);

            return newLine;
        }
    }
}
