// Stand-in for Rhino: TextEntity.Explode (the text's outlines as curves), which Rhino3dm lacks.
// The outlines are built from the font's glyphs through System.Drawing (GraphicsPath.AddString),
// flattened to closed polylines, scaled so that a capital letter is TextHeight tall and placed on
// the text's plane by its justification.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using Rhino.DocObjects;

namespace Rhino.Geometry
{
    public static class TextOutlines
    {
        extension(TextEntity text)
        {
            /// <summary>
            /// The outlines of the text's glyphs, one closed polyline per glyph contour (curves are
            /// flattened to polylines, not kept as NURBS). Lines are a font line spacing apart.
            /// </summary>
            public Curve[] Explode()
            {
                const float em = 100f;
                var lines = (text.PlainText ?? "").Replace("\r\n", "\n").Split('\n');
                var style = (text.Font != null && text.Font.Bold ? FontStyle.Bold : FontStyle.Regular)
                    | (text.Font != null && text.Font.Italic ? FontStyle.Italic : FontStyle.Regular);
                FontFamily family;
                try { family = new FontFamily(text.Font?.FamilyName ?? "Arial"); }
                catch (ArgumentException) { family = FontFamily.GenericSansSerif; }
                if (!family.IsStyleAvailable(style)) style = FontStyle.Regular;
                var format = StringFormat.GenericTypographic;

                // A capital H stands on the baseline: its box gives the cap height and where the layout
                // puts the baseline, which the font's cell ascent does not tell for every font.
                double capHeight, baseline;
                using (var h = new GraphicsPath())
                {
                    h.AddString("H", family, (int)style, em, PointF.Empty, format);
                    var box = h.GetBounds();
                    capHeight = box.Height;
                    baseline = capHeight > 0 ? box.Bottom : family.GetCellAscent(style) * em / family.GetEmHeight(style);
                }
                double scale = text.TextHeight * text.DimensionScale / (capHeight > 0 ? capHeight : em);
                double spacing = family.GetLineSpacing(style) * em / family.GetEmHeight(style) * scale;
                double height = text.TextHeight * text.DimensionScale;

                // Contours in text space: x to the right, y up, first baseline at y = 0.
                var contours = new List<List<Point2d>>();
                for (int i = 0; i < lines.Length; i++)
                {
                    var line = new List<List<Point2d>>();
                    using (var path = new GraphicsPath())
                    {
                        path.AddString(lines[i], family, (int)style, em, PointF.Empty, format);
                        if (path.PointCount == 0) continue;
                        path.Flatten(null, 0.05f);
                        var pts = path.PathPoints;
                        var types = path.PathTypes;
                        for (int k = 0; k < pts.Length; k++)
                        {
                            if ((types[k] & 7) == 0) line.Add(new List<Point2d>());
                            line[line.Count - 1].Add(new Point2d(pts[k].X * scale, (baseline - pts[k].Y) * scale - i * spacing));
                        }
                    }
                    double minX = line.SelectMany(c => c).Min(p => p.X), maxX = line.SelectMany(c => c).Max(p => p.X);
                    double dx = text.TextHorizontalAlignment == TextHorizontalAlignment.Center ? -(minX + maxX) / 2
                        : text.TextHorizontalAlignment == TextHorizontalAlignment.Right ? -maxX : 0;
                    contours.AddRange(line.Select(c => c.Select(p => new Point2d(p.X + dx, p.Y)).ToList()));
                }
                if (contours.Count == 0) return new Curve[0];

                double last = (lines.Length - 1) * spacing;
                double dy;
                switch (text.TextVerticalAlignment)
                {
                    case TextVerticalAlignment.Top: dy = -height; break;
                    case TextVerticalAlignment.MiddleOfTop: dy = -height / 2; break;
                    case TextVerticalAlignment.Middle: dy = (last - height) / 2; break;
                    case TextVerticalAlignment.MiddleOfBottom: dy = last - height / 2; break;
                    case TextVerticalAlignment.Bottom: dy = last; break;
                    case TextVerticalAlignment.BottomOfBoundingBox: dy = -contours.SelectMany(c => c).Min(p => p.Y); break;
                    default: dy = 0; break;
                }

                var plane = text.Plane;
                var rotate = Transform.Rotation(text.TextRotationRadians, plane.ZAxis, plane.Origin);
                var curves = new List<Curve>();
                foreach (var c in contours.Where(c => c.Count > 2))
                {
                    var pl = new Polyline(c.Select(p => plane.PointAt(p.X, p.Y + dy)));
                    if (pl[0].DistanceTo(pl[pl.Count - 1]) > 0) pl.Add(pl[0]);
                    var curve = new PolylineCurve(pl);
                    curve.Transform(rotate);
                    curves.Add(curve);
                }
                return curves.ToArray();
            }
        }
    }
}
