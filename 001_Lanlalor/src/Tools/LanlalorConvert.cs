/*
 * Converts sequences of Grasshopper goo into numbers, points, vectors, strings or planes through
 * GH_Convert with GH_Conversion.Both, and rounds the numeric results to a given number of
 * decimals. Every method has the same two paths. With useTask it counts the input, fills a fixed
 * array in parallel by index and blocks until done, so output order matches input order. Otherwise
 * it returns a lazy Select that converts each item only when enumerated. The conversion's success
 * flag is never checked, so each input item yields exactly one output item.
 */
using System;
using System.Linq;
using System.Data;
using System.Collections.Generic;
using System.Threading.Tasks;

using Rhino.Geometry;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

namespace Lanlalor.Tools
{
    public static class LanlalorConvert
    {
        /// <summary>
        /// round goes to Math.Round, which accepts 0 to 15 digits and rounds halves to even: with
        /// round 2, 1.23456 becomes 1.23; with round 0, 2.5 becomes 2.
        /// </summary>
        public static IEnumerable<double> Lanlalor_ToNumber(this IEnumerable<IGH_Goo> data, bool useTask, int round = 6)
        {
            if (useTask)
            {
                // Count enumerates data once, and each worker later calls ElementAt, which for a
                // source that is not a list walks the sequence from its start again.
                var count = data.Count();
                double[] outList = new double[count];


                // Wait blocks the caller until Parallel.For has finished every index, so the
                // returned array is fully written before it is handed back.
                Task.Factory.StartNew(() => Parallel.For(0, count,
                    i =>
                {
                    // Each iteration writes only its own slot of outList, so workers never touch
                    // the same element.
                    int index = i;
                    double c = 0;
                    // The boolean result is ignored; c holds whatever the call leaves in it and is
                    // rounded and stored either way.
                    if (GH_Convert.ToDouble(data.ElementAt(index), out c, GH_Conversion.Both))
                    {
                    }
                    outList[index] = Math.Round(c, round);
                })).Wait();

                return outList;
            }
            else
            {
                // Deferred: nothing is converted until the caller enumerates, and enumerating the
                // result twice runs every conversion twice.
                return data.Select(a =>
                {
                    double b = 0;
                    if (GH_Convert.ToDouble(a, out b, GH_Conversion.Both))
                    {
                    }
                    return Math.Round(b, round);
                });
            }
        }

        public static IEnumerable<Point3d> Lanlalor_ToPoint3d(this IEnumerable<IGH_Goo> data, bool useTask, int round = 6)
        {
            if (useTask)
            {
                var count = data.Count();
                Point3d[] outList = new Point3d[count];

                Task.Factory.StartNew(() => Parallel.For(0, count,
                    i =>
                {
                    int index = i;
                    // c starts as Point3d.Unset and is passed by ref, so the call may overwrite it
                    // with the converted point.
                    Point3d c = Point3d.Unset;
                    if (GH_Convert.ToPoint3d(data.ElementAt(index), ref c, GH_Conversion.Both))
                    {
                    }
                    // Each coordinate is rounded separately with the same digit count, e.g.
                    // (1.23456, 0, 7.5) with round 0 gives (1, 0, 8).
                    c.X = Math.Round(c.X, round);
                    c.Y = Math.Round(c.Y, round);
                    c.Z = Math.Round(c.Z, round);
                    outList[index] = c;
                })).Wait();

                return outList;
            }
            else
            {
                return data.Select(a =>
                {
                    Point3d b = Point3d.Unset;
                    if (GH_Convert.ToPoint3d(a, ref b, GH_Conversion.Both))
                    {
                    }
                    b.X = Math.Round(b.X, round);
                    b.Y = Math.Round(b.Y, round);
                    b.Z = Math.Round(b.Z, round);
                    return b;
                });
            }
        }

        public static IEnumerable<Vector3d> Lanlalor_ToVector3d(this IEnumerable<IGH_Goo> data, bool useTask, int round = 6)
        {
            if (useTask)
            {
                var count = data.Count();
                Vector3d[] outList = new Vector3d[count];

                Task.Factory.StartNew(() => Parallel.For(0, count, 
                    i =>
                {
                    int index = i;
                    // Same pattern as the point overload: Vector3d.Unset by ref, then
                    // per-component rounding.
                    Vector3d c = Vector3d.Unset;
                    if (GH_Convert.ToVector3d(data.ElementAt(index), ref c, GH_Conversion.Both))
                    {
                    }
                    c.X = Math.Round(c.X, round);
                    c.Y = Math.Round(c.Y, round);
                    c.Z = Math.Round(c.Z, round);
                    outList[index] = c;
                })).Wait();

                return outList;
            }
            else
            {
                return data.Select(a =>
                {
                    Vector3d b = Vector3d.Unset;
                    if (GH_Convert.ToVector3d(a, ref b, GH_Conversion.Both))
                    {
                    }
                    b.X = Math.Round(b.X, round);
                    b.Y = Math.Round(b.Y, round);
                    b.Z = Math.Round(b.Z, round);
                    return b;
                });
            }
        }
      
        /// <summary>
        /// Strings and planes get no rounding, so this overload and the plane one take no round
        /// argument.
        /// </summary>
        public static IEnumerable<string> Lanlalor_ToString(this IEnumerable<IGH_Goo> data, bool useTask)
        {
            if (useTask)
            {
                var count = data.Count();
                string[] outList = new string[count];

                Task.Factory.StartNew(() => Parallel.For(0, count,
                    i =>
                {
                    int index = i;
                    // The result of ToString is ignored, so c is stored even when conversion
                    // reports failure.
                    string c = string.Empty;
                    if (GH_Convert.ToString(data.ElementAt(index), out c, GH_Conversion.Both))
                    {
                    }
                    outList[index] = c;
                })).Wait();

                return outList;
            }
            else
            {
                return data.Select(a =>
                {
                    string b = string.Empty;
                    if (GH_Convert.ToString(a, out b, GH_Conversion.Both))
                    {
                    }
                    return b;
                });
            }
        }

        public static IEnumerable<Plane> Lanlalor_ToPlane(this IEnumerable<IGH_Goo> data, bool useTask)
        {
            if (useTask)
            {
                var count = data.Count();
                Plane[] outList = new Plane[count];

                Task.Factory.StartNew(() => Parallel.For(0, count,
                    i =>
                {
                    int index = i;
                    // c starts as Plane.Unset and is stored whether or not the conversion
                    // succeeds.
                    Plane c = Plane.Unset;
                    if (GH_Convert.ToPlane(data.ElementAt(index), ref c, GH_Conversion.Both))
                    {
                    }
                    outList[index] = c;
                })).Wait();

                return outList;
            }
            else
            {
                return data.Select(a =>
                {
                    Plane b = Plane.Unset;
                    if (GH_Convert.ToPlane(a, ref b, GH_Conversion.Both))
                    {
                    }
                    return b;
                });
            }
        }
    }
}
