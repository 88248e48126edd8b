// Stand-in for RhinoCommon: TextEntity.Explode, which Rhino3dm lacks: the text's glyph outlines,
// taken from System.Drawing's font outlines (the entity's font face, else a sans-serif face) at the
// text height, flattened to closed polylines and placed on the text's plane.
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;

namespace Rhino.Geometry
{
    public static class TextExtensions
    {
        extension(TextEntity text)
        {
            public Curve[] Explode()
            {
                var curves = new List<Curve>();
                string s = text.PlainText ?? "";
                if (s.Length == 0) return curves.ToArray();
                FontFamily family;
                try { family = new FontFamily(text.Font?.FamilyName ?? "Arial"); } catch { family = FontFamily.GenericSansSerif; }
                const float em = 100f;
                using (var path = new GraphicsPath())
                {
                    path.AddString(s, family, (int)FontStyle.Regular, em, new PointF(0, 0), StringFormat.GenericTypographic);
                    path.Flatten();
                    if (path.PointCount == 0) return curves.ToArray();
                    double scale = text.TextHeight / (em * family.GetCellAscent(FontStyle.Regular) / family.GetEmHeight(FontStyle.Regular));
                    float top = em * family.GetCellAscent(FontStyle.Regular) / family.GetEmHeight(FontStyle.Regular);
                    var pts = path.PathPoints; var types = path.PathTypes;
                    var figure = new List<Point3d>();
                    var xform = Transform.PlaneToPlane(Plane.WorldXY, text.Plane);
                    void Close()
                    {
                        if (figure.Count > 2)
                        {
                            figure.Add(figure[0]);
                            var c = new PolylineCurve(figure);
                            c.Transform(xform);
                            curves.Add(c);
                        }
                        figure = new List<Point3d>();
                    }
                    for (int i = 0; i < pts.Length; i++)
                    {
                        if ((types[i] & (byte)PathPointType.PathTypeMask) == (byte)PathPointType.Start) Close();
                        figure.Add(new Point3d(pts[i].X * scale, (top - pts[i].Y) * scale, 0));
                        if ((types[i] & (byte)PathPointType.CloseSubpath) != 0) Close();
                    }
                    Close();
                }
                return curves.ToArray();
            }
        }
    }
}
