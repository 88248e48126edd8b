// Stand-in for Grasshopper: the viewport preview. When Rhino redraws its views (DisplayPipeline's
// PostDrawObjects), each previewable, visible component of the canvas's document draws its wires and meshes
// into the view's pipeline.
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel.Types;
using Rhino.Display;
using Rhino.Geometry;

namespace Grasshopper.Kernel
{
    public interface IGH_PreviewArgs
    {
        DisplayPipeline Display { get; }
        RhinoViewport Viewport { get; }
        Color WireColour { get; }
        Color WireColour_Selected { get; }
        DisplayMaterial ShadeMaterial { get; }
        DisplayMaterial ShadeMaterial_Selected { get; }
    }

    internal class GH_PreviewArgs : IGH_PreviewArgs
    {
        public GH_PreviewArgs(DisplayPipeline display, RhinoViewport viewport) { Display = display; Viewport = viewport; }
        public DisplayPipeline Display { get; }
        public RhinoViewport Viewport { get; }
        public Color WireColour => Color.FromArgb(150, 0, 0);
        public Color WireColour_Selected => Color.FromArgb(0, 150, 0);
        public DisplayMaterial ShadeMaterial => new DisplayMaterial(Color.FromArgb(150, 0, 0));
        public DisplayMaterial ShadeMaterial_Selected => new DisplayMaterial(Color.FromArgb(0, 150, 0));
    }

    public static class GH_PreviewUtil
    {
        static GH_PreviewUtil() { DisplayPipeline.PostDrawObjects += (s, e) => DrawDocuments(e.Display, e.Viewport); }

        /// <summary>Makes sure the preview listens to Rhino's redraws.</summary>
        public static void Attach() { }

        private static void DrawDocuments(DisplayPipeline display, RhinoViewport viewport)
        {
            var args = new GH_PreviewArgs(display, viewport);
            var doc = Instances.ActiveCanvas?.Document;
            if (doc != null)
                foreach (var obj in doc.Objects.OfType<IGH_PreviewObject>().ToList())
                {
                    if (obj.Hidden || !obj.IsPreviewCapable) continue;
                    obj.DrawViewportMeshes(args);
                    obj.DrawViewportWires(args);
                }
        }

        internal static void DrawWires(DisplayPipeline display, IGH_GeometricGoo goo, Color colour)
        {
            var geo = GH_Convert.ToGeometryBase(goo);
            switch (geo)
            {
                case Rhino.Geometry.Point p: display.DrawPoint(p.Location, colour); break;
                case Curve c: display.DrawCurve(c, colour); break;
                case Brep b: display.DrawBrepWires(b, colour); break;
                case Extrusion x: display.DrawBrepWires(x.ToBrep(), colour); break;
                default:
                    if (goo is GH_Plane pl) display.DrawPoint(pl.Value.Origin, colour);
                    break;
            }
        }
    }
}
