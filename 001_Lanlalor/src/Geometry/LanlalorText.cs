/*
 * Extension methods on Rhino text objects. One measures a text's extent as a rectangle and also
 * returns its exploded curves, picking the steps by the Rhino major version read once at load. The
 * others pass the displayed string to string checks that take a deleteNull flag.
 */
using Rhino.Geometry;
using Rhino.DocObjects;
using System;
using System.Linq;
using Lanlalor.Data;
using Grasshopper.Kernel;

namespace Lanlalor.Geometry
{
    public static class LanlalorText
    {
        /// <summary>
        /// Read once when the class is first used; TextBoundingBox handles only 5 and 6 and throws
        /// for any other value.
        /// </summary>
        private static readonly int rhinoVersion = Rhino.RhinoApp.ExeVersion;

        public static Rectangle3d TextBoundingBox(this TextObject text, out Curve[] cvs)
        {
            BoundingBox bounding = BoundingBox.Empty;
            Box box = new Box(BoundingBox.Empty);
            Plane plane = text.TextGeometry.Plane;
            cvs = null;

            switch (rhinoVersion)
            {
                case 5:
                    // Rhino 5: the box is taken in the text's own plane, and the exploded curves
                    // are returned without further transform.
                    text.TextGeometry.GetBoundingBox(plane, out box);
                    cvs = text.TextGeometry.Explode();
                    break;
                case 6:
                    // Rhino 6: the plane is overwritten with WorldXY before measuring and
                    // exploding, so the box and curves come out in world coordinates; the caller's
                    // text object keeps WorldXY afterwards.
                    text.TextGeometry.Plane = Plane.WorldXY;
                    text.TextGeometry.GetBoundingBox(Plane.WorldXY, out box);
                    cvs = text.TextGeometry.Explode();
                    for (int i = 0; i < cvs.Length; i++)
                    {
                        Curve cc = cvs[i];
                        // Each curve gets the same ChangeBasis between the saved plane and WorldXY
                        // that is applied to the rectangle below.
                        cc.Transform(Transform.ChangeBasis(plane, Plane.WorldXY));
                    }
                    break;
                default:
                    cvs = null;
                    throw new System.Exception("2594");
            }

            bounding = new BoundingBox(box.X.Min, box.Y.Min, box.Z.Min, box.X.Max, box.Y.Max, box.Z.Max);
            // Only the X and Y extents are kept, so the Z extent is dropped. The rectangle is laid
            // in WorldXY, then given the plane change of basis.
            Rectangle3d rectangle = new Rectangle3d(Plane.WorldXY,
                new Interval(bounding.Min.X, bounding.Max.X),
                new Interval(bounding.Min.Y, bounding.Max.Y));
            rectangle.Transform(Transform.ChangeBasis(plane, Plane.WorldXY));
            return rectangle;
        }
        //function
        public static bool IsChinese(this TextObject text, bool deleteNull)
        {
            return (text.DisplayText).IsChinese(deleteNull);
        }
        public static bool IsEnglish(this TextObject text, bool deleteNull)
        {
            return text.DisplayText.IsEnglish(deleteNull);
        }
        public static bool IsNumber(this TextObject text, bool deleteNull)
        {
            return text.DisplayText.IsNumber(deleteNull);
        }
    }
}
