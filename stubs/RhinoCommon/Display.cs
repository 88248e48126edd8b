// Stand-in for Rhino's display pipeline. Nothing is rendered: every draw call made on a
// DisplayPipeline is recorded in DrawCalls as "Method(readable arguments)" so the host can print
// what would be on screen. RhinoView.Redraw clears the record and raises the static events
// CalculateBoundingBox and PostDrawObjects with the view's pipeline and viewport.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using Rhino.Geometry;

namespace Rhino.Display
{
    public enum PointStyle
    {
        Simple = 0, ControlPoint = 1, ActivePoint = 2, X = 3, RoundSimple = 4, RoundControlPoint = 5,
        RoundActivePoint = 6, Square = 7, Circle = 8, Triangle = 9, Asterisk = 10,
    }

    public class DisplayMaterial
    {
        public DisplayMaterial() : this(Color.White) { }
        public DisplayMaterial(Color diffuse) : this(diffuse, 0) { }
        public DisplayMaterial(Color diffuse, double transparency)
        {
            Diffuse = diffuse;
            Transparency = transparency;
        }
        public Color Diffuse { get; set; }
        public Color BackDiffuse { get; set; } = Color.White;
        public Color Specular { get; set; } = Color.White;
        public Color Emission { get; set; } = Color.Black;
        public double Transparency { get; set; }
        public double Shine { get; set; }
        public bool IsTwoSided { get; set; }
        public override string ToString() => DisplayPipeline.Text(Diffuse) +
            (Transparency > 0 ? " transparency " + DisplayPipeline.Text(Transparency) : "");
    }

    public class DrawEventArgs : EventArgs
    {
        internal DrawEventArgs(DisplayPipeline display, RhinoViewport viewport, RhinoDoc doc)
        {
            Display = display;
            Viewport = viewport;
            RhinoDoc = doc;
        }
        public DisplayPipeline Display { get; }
        public RhinoViewport Viewport { get; }
        public RhinoDoc RhinoDoc { get; }
    }

    public class CalculateBoundingBoxEventArgs : DrawEventArgs
    {
        BoundingBox _box;
        internal CalculateBoundingBoxEventArgs(DisplayPipeline display, RhinoViewport viewport, RhinoDoc doc, BoundingBox box)
            : base(display, viewport, doc) { _box = box; }
        /// <summary>The box of everything drawn so far.</summary>
        public BoundingBox BoundingBox => _box;
        public void IncludeBoundingBox(BoundingBox box) => _box.Union(box);
    }

    public class DisplayPipeline
    {
        readonly Stack<Transform> _models = new Stack<Transform>();

        internal DisplayPipeline(RhinoViewport viewport) { Viewport = viewport; }

        public RhinoViewport Viewport { get; }
        /// <summary>Every draw call of the current frame, in order: method name and readable arguments.</summary>
        public List<string> DrawCalls { get; } = new List<string>();
        public Transform ModelTransform { get; set; } = Transform.Identity;
        public bool ClippingPlanesEnabled { get; private set; } = true;
        public bool DepthTesting { get; private set; } = true;
        public bool DepthWriting { get; private set; } = true;

        public static event EventHandler<CalculateBoundingBoxEventArgs> CalculateBoundingBox;
        public static event EventHandler<DrawEventArgs> PostDrawObjects;

        internal void BeginFrame()
        {
            DrawCalls.Clear();
            _models.Clear();
            ModelTransform = Transform.Identity;
        }
        internal static void RaiseCalculateBoundingBox(CalculateBoundingBoxEventArgs e) => CalculateBoundingBox?.Invoke(e.Display, e);
        internal static void RaisePostDrawObjects(DrawEventArgs e) => PostDrawObjects?.Invoke(e.Display, e);

        void Record(string method, params object[] args) =>
            DrawCalls.Add(method + "(" + string.Join(", ", args.Select(Text)) + ")");

        #region readable arguments
        internal static string Text(object o)
        {
            switch (o)
            {
                case null: return "null";
                case string s: return "\"" + s + "\"";
                case double d: return d.ToString("0.####", CultureInfo.InvariantCulture);
                case float f: return ((double)f).ToString("0.####", CultureInfo.InvariantCulture);
                case Point3d p: return "{" + Text(p.X) + "," + Text(p.Y) + "," + Text(p.Z) + "}";
                case Vector3d v: return "<" + Text(v.X) + "," + Text(v.Y) + "," + Text(v.Z) + ">";
                case Point2d p: return "{" + Text(p.X) + "," + Text(p.Y) + "}";
                case Line l: return Text(l.From) + "-" + Text(l.To);
                case Plane pl: return "plane " + Text(pl.Origin) + " x" + Text(pl.XAxis) + " y" + Text(pl.YAxis);
                case Circle c: return "circle " + Text(c.Center) + " r " + Text(c.Radius) + " normal " + Text(c.Normal);
                case Arc a: return "arc " + Text(a.Center) + " r " + Text(a.Radius) + " " + Text(a.StartPoint) + "-" + Text(a.EndPoint);
                case BoundingBox b: return "box " + Text(b.Min) + "-" + Text(b.Max);
                case Box b: return "box " + Text(b.BoundingBox);
                case Color c: return c.IsKnownColor || c.IsNamedColor ? c.Name
                        : (c.A < 255 ? c.A + "," : "") + c.R + "," + c.G + "," + c.B;
                case Transform t: return "xform [" + string.Join(" ", Enumerable.Range(0, 4).Select(r =>
                        "(" + string.Join(",", Enumerable.Range(0, 4).Select(c => Text(t[r, c]))) + ")")) + "]";
                case Curve c: return c.GetType().Name + " " + Text(c.PointAtStart) + "-" + Text(c.PointAtEnd) + (c.IsClosed ? " closed" : "");
                case TextDot t: return "dot " + Text(t.Text) + " at " + Text(t.Point);
                case Brep b: return "Brep faces " + b.Faces.Count + " " + Text(b.GetBoundingBox(false));
                case Extrusion e: return "Extrusion " + Text(e.GetBoundingBox(false));
                case Mesh m: return "Mesh vertices " + m.Vertices.Count + " faces " + m.Faces.Count + " " + Text(m.GetBoundingBox(false));
                case GeometryBase g: return g.ObjectType + " " + Text(g.GetBoundingBox(false));
                case IEnumerable<Point3d> ps: return "[" + string.Join(" ", ps.Select(p => Text(p))) + "]";
                case IEnumerable<Line> ls: return "[" + string.Join(" ", ls.Select(l => Text(l))) + "]";
                case IFormattable f: return f.ToString(null, CultureInfo.InvariantCulture);
                default: return o.ToString();
            }
        }
        #endregion

        #region state
        public void PushModelTransform(Transform xform)
        {
            _models.Push(ModelTransform);
            ModelTransform = ModelTransform * xform;
            Record(nameof(PushModelTransform), xform);
        }
        public void PopModelTransform()
        {
            ModelTransform = _models.Count > 0 ? _models.Pop() : Transform.Identity;
            Record(nameof(PopModelTransform));
        }
        public void EnableClippingPlanes(bool enable) { ClippingPlanesEnabled = enable; Record(nameof(EnableClippingPlanes), enable); }
        public void EnableDepthTesting(bool enable) { DepthTesting = enable; Record(nameof(EnableDepthTesting), enable); }
        public void EnableDepthWriting(bool enable) { DepthWriting = enable; Record(nameof(EnableDepthWriting), enable); }
        #endregion

        #region draw calls
        /// <summary>
        /// Arguments are recorded exactly as they are passed, in world coordinates. The current
        /// ModelTransform is not applied to them, whereas Rhino draws geometry through the pushed
        /// model transform. To place geometry, read it together with the PushModelTransform and
        /// PopModelTransform entries recorded in DrawCalls.
        /// </summary>
        public void DrawLine(Line line, Color color) => Record(nameof(DrawLine), line, color);
        public void DrawLine(Line line, Color color, int thickness) => Record(nameof(DrawLine), line, color, thickness);
        public void DrawLine(Point3d from, Point3d to, Color color) => Record(nameof(DrawLine), new Line(from, to), color);
        public void DrawLine(Point3d from, Point3d to, Color color, int thickness) => Record(nameof(DrawLine), new Line(from, to), color, thickness);
        public void DrawLines(IEnumerable<Line> lines, Color color) => Record(nameof(DrawLines), lines.ToList(), color);
        public void DrawLines(IEnumerable<Line> lines, Color color, int thickness) => Record(nameof(DrawLines), lines.ToList(), color, thickness);
        public void DrawDottedLine(Line line, Color color) => Record(nameof(DrawDottedLine), line, color);
        public void DrawDottedLine(Point3d from, Point3d to, Color color) => Record(nameof(DrawDottedLine), new Line(from, to), color);
        public void DrawLineArrow(Line line, Color color, int thickness, double size) => Record(nameof(DrawLineArrow), line, color, thickness, size);
        public void DrawArrow(Line line, Color color) => Record(nameof(DrawArrow), line, color);
        public void DrawArrow(Line line, Color color, double screenSize, double relativeSize) => Record(nameof(DrawArrow), line, color, screenSize, relativeSize);
        public void DrawPolyline(IEnumerable<Point3d> polyline, Color color) => Record(nameof(DrawPolyline), polyline.ToList(), color);
        public void DrawPolyline(IEnumerable<Point3d> polyline, Color color, int thickness) => Record(nameof(DrawPolyline), polyline.ToList(), color, thickness);
        public void DrawPolygon(IEnumerable<Point3d> points, Color color, bool filled) => Record(nameof(DrawPolygon), points.ToList(), color, filled);
        public void DrawCurve(Curve curve, Color color) => Record(nameof(DrawCurve), curve, color);
        public void DrawCurve(Curve curve, Color color, int thickness) => Record(nameof(DrawCurve), curve, color, thickness);
        public void DrawCircle(Circle circle, Color color) => Record(nameof(DrawCircle), circle, color);
        public void DrawCircle(Circle circle, Color color, int thickness) => Record(nameof(DrawCircle), circle, color, thickness);
        public void DrawArc(Arc arc, Color color) => Record(nameof(DrawArc), arc, color);
        public void DrawArc(Arc arc, Color color, int thickness) => Record(nameof(DrawArc), arc, color, thickness);
        public void DrawBox(BoundingBox box, Color color) => Record(nameof(DrawBox), box, color);
        public void DrawBox(BoundingBox box, Color color, int thickness) => Record(nameof(DrawBox), box, color, thickness);
        public void DrawBox(Box box, Color color) => Record(nameof(DrawBox), box, color);
        public void DrawBox(Box box, Color color, int thickness) => Record(nameof(DrawBox), box, color, thickness);
        public void DrawPoint(Point3d point) => Record(nameof(DrawPoint), point);
        public void DrawPoint(Point3d point, Color color) => Record(nameof(DrawPoint), point, color);
        public void DrawPoint(Point3d point, PointStyle style, int radius, Color color) => Record(nameof(DrawPoint), point, style, radius, color);
        public void DrawPoints(IEnumerable<Point3d> points, PointStyle style, int radius, Color color) => Record(nameof(DrawPoints), points.ToList(), style, radius, color);
        public void DrawPointCloud(PointCloud cloud, int size) => Record(nameof(DrawPointCloud), cloud.GetPoints(), size);
        public void DrawPointCloud(PointCloud cloud, int size, Color color) => Record(nameof(DrawPointCloud), cloud.GetPoints(), size, color);
        public void DrawDot(Point3d worldPosition, string text) => Record(nameof(DrawDot), worldPosition, text);
        public void DrawDot(Point3d worldPosition, string text, Color dotColor, Color textColor) => Record(nameof(DrawDot), worldPosition, text, dotColor, textColor);
        public void DrawDot(TextDot dot, Color fillColor, Color textColor, Color borderColor) => Record(nameof(DrawDot), dot, fillColor, textColor, borderColor);
        public void Draw3dText(string text, Color color, Plane textPlane, double height, string fontface) =>
            Record(nameof(Draw3dText), text, color, textPlane, height, fontface);
        public void Draw3dText(string text, Color color, Plane textPlane, double height, string fontface, bool bold, bool italic) =>
            Record(nameof(Draw3dText), text, color, textPlane, height, fontface, bold, italic);
        public void Draw2dText(string text, Color color, Point2d screenCoordinate, bool middleJustified) =>
            Record(nameof(Draw2dText), text, color, screenCoordinate, middleJustified);
        public void Draw2dText(string text, Color color, Point2d screenCoordinate, bool middleJustified, int height) =>
            Record(nameof(Draw2dText), text, color, screenCoordinate, middleJustified, height);
        public void Draw2dText(string text, Color color, Point3d worldCoordinate, bool middleJustified) =>
            Record(nameof(Draw2dText), text, color, worldCoordinate, middleJustified);
        public void DrawBrepWires(Brep brep, Color color) => Record(nameof(DrawBrepWires), brep, color);
        public void DrawBrepWires(Brep brep, Color color, int wireDensity) => Record(nameof(DrawBrepWires), brep, color, wireDensity);
        public void DrawBrepShaded(Brep brep, DisplayMaterial material) => Record(nameof(DrawBrepShaded), brep, material);
        public void DrawExtrusionWires(Extrusion extrusion, Color color) => Record(nameof(DrawExtrusionWires), extrusion, color);
        public void DrawExtrusionWires(Extrusion extrusion, Color color, int wireDensity) => Record(nameof(DrawExtrusionWires), extrusion, color, wireDensity);
        public void DrawSurface(Surface surface, Color wireColor, int wireDensity) => Record(nameof(DrawSurface), surface, wireColor, wireDensity);
        public void DrawMeshWires(Mesh mesh, Color color) => Record(nameof(DrawMeshWires), mesh, color);
        public void DrawMeshWires(Mesh mesh, Color color, int thickness) => Record(nameof(DrawMeshWires), mesh, color, thickness);
        public void DrawMeshVertices(Mesh mesh, Color color) => Record(nameof(DrawMeshVertices), mesh, color);
        public void DrawMeshShaded(Mesh mesh, DisplayMaterial material) => Record(nameof(DrawMeshShaded), mesh, material);
        #endregion
    }
}
