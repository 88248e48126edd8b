// Stand-in for Grasshopper: Instances, the application's global objects. The host sets them up:
// CanvasCreated fires when it creates the canvas of the document editor.
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;

namespace Grasshopper
{
    public static class Instances
    {
        public delegate void CanvasCreatedEventHandler(GH_Canvas canvas);

        static Instances() { Kernel.GH_PreviewUtil.Attach(); }

        public static GH_ComponentServer ComponentServer { get; set; } = new GH_ComponentServer();
        public static GH_DocumentServer DocumentServer { get; set; } = new GH_DocumentServer();
        public static GH_DocumentEditor DocumentEditor { get; set; }
        public static GH_Canvas ActiveCanvas { get; set; }

        public static event CanvasCreatedEventHandler CanvasCreated;

        /// <summary>Raised by the host once it has made the editor and its canvas.</summary>
        public static void OnCanvasCreated(GH_Canvas canvas)
        {
            ActiveCanvas = canvas;
            CanvasCreated?.Invoke(canvas);
        }

        public static void RedrawCanvas() => ActiveCanvas?.Refresh();
    }
}
