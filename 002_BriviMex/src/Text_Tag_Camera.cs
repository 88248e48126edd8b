/*
 * Draws each input string as a camera-facing text label in the Rhino viewport, with no outputs.
 * BeforeSolveInstance clears the label lists, and SolveInstance then appends one point, text,
 * height and colour per item of input. DrawViewportMeshes reads those lists back in parallel and
 * widens Bounds, which ClippingBox reports to the viewport. A "World Coordinate" menu toggle,
 * stored as a component value, chooses whether heights are rescaled by the screen scale at each
 * point, and UpdateParam swaps in description text from a six-entry list.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace BriviMex {
    public class Text_Tag_Camera : GH_Component, ILanlalorUpdataInterface {
        public static List<string> DefaultDescriptions;
        public static List<string> AlternateDescriptions;

        private readonly List<Point3d> Points = new List<Point3d>();
        private readonly List<string> TextInputs = new List<string>();
        private readonly List<double> Heights = new List<double>();
        private readonly List<System.Drawing.Color> Colours = new List<System.Drawing.Color>();
        private BoundingBox Bounds = BoundingBox.Empty;
        /// <summary>
        /// Static fields are set by the static constructor before any instance exists, so Info is
        /// the six-entry default list; index 5 supplies the menu tooltip.
        /// </summary>
        private readonly List<string> Info = DefaultDescriptions;

        public Text_Tag_Camera()
            : base("Text Tag Camera", "世界坐标标记", "在指定的世界坐标系坐标创建文字标签", "Lanlalor", "Tag") {
        }

        /// <summary>
        /// Every input uses item access, so SolveInstance runs once per item and adds at most one
        /// label each time.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager) {
            pManager.AddPointParameter("点", "点", "", GH_ParamAccess.item);
            pManager.AddTextParameter("标记文字", "标记文字", "", GH_ParamAccess.item);
            pManager.AddNumberParameter("字体大小", "字体大小", "", GH_ParamAccess.item, 1);
            pManager.AddColourParameter("文字颜色", "文字颜色", "", GH_ParamAccess.item, System.Drawing.Color.Black);
        }

        /// <summary>
        /// Nothing is output; the component only draws a preview.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager) {
        }

        protected override void SolveInstance(IGH_DataAccess DA) {
            string d_text = null;
            Point3d d_pt = Point3d.Unset;
            System.Drawing.Color d_clr = System.Drawing.Color.Black;
            double d_h = 1;

            //获取输入数据
            if (!DA.GetData(0, ref d_pt) || !DA.GetData(1, ref d_text) || !DA.GetData(2, ref d_h) || !DA.GetData(3, ref d_clr))
                return;

            // Items with null text, an unset point or a height of zero or less are dropped, so no
            // label is added for them.
            if (d_text == null || d_pt == Point3d.Unset || d_h <= 0)
                return;

            TextInputs.Add(d_text);
            Points.Add(d_pt);
            Bounds.Union(d_pt);
            Heights.Add(d_h);
            Colours.Add(d_clr);
        }

        protected override void BeforeSolveInstance() {
            TextInputs.Clear();
            Points.Clear();
            Heights.Clear();
            Colours.Clear();
            Bounds = BoundingBox.Empty;
            // Bounds starts as the box from the origin to (1,1,1) rather than empty, so
            // ClippingBox always has volume even with no labels.
            Bounds.Union(Point3d.Origin);
            Bounds.Union(new Point3d(1, 1, 1));
        }

        public static void ResetScreenDisplay(IGH_PreviewArgs args) {
            args.Display.EnableClippingPlanes(true);
        }

        public static void SetupScreenDisplay(IGH_PreviewArgs args) {
            args.Display.EnableClippingPlanes(false);
        }

        public override void DrawViewportMeshes(IGH_PreviewArgs args) {
            if (Locked)
                return;

            System.Drawing.Color d;
            double k;
            double ht;

            // SolveInstance appends to all four lists together, so their counts equal
            // TextInputs.Count.
            int h_count = Heights.Count;
            int c_count = Colours.Count;

            Plane text_plane;
            text_plane = Plane.Unset;
            // The camera frame's X and Y axes are copied onto each label's plane below, so the
            // text faces the camera while sitting at its point.
            args.Viewport.GetCameraFrame(out Plane text_Cameraplane);

            // Clipping planes are turned off for the labels and turned back on after the loop.
            SetupScreenDisplay(args);

            for (int i = 0; i < TextInputs.Count; i++) {
                text_plane.Origin = Points[i];
                text_plane.XAxis = text_Cameraplane.XAxis;
                text_plane.YAxis = text_Cameraplane.YAxis;

                ht = (i > h_count) ? Heights[h_count - 1] : Heights[i];
                d = (i > c_count) ? Colours[c_count - 1] : Colours[i];

                // k is the world-to-screen scale at the label point. With the option on, a height
                // of 12 and k of 4 gives 3 world units, so the label keeps the same screen size at
                // any zoom.
                args.Viewport.GetWorldToScreenScale(Points[i], out k);
                //计算3D文本中占得屏幕大小相同
                if (GetValue("World Coordinate", true))
                    ht = ht / k;

                // This entity is only measured for the bounding box; drawing uses Draw3dText with
                // the same text, plane and height.
                TextEntity t = new TextEntity();
                t.PlainText = TextInputs[i];
                t.Plane = text_plane;
                t.TextHeight = ht;
                // Bounds holds this solution's label points and grows while drawing to take in
                // the text around them.
                Bounds.Union(t.GetBoundingBox(false));

                // When the component is selected, every label takes the selected wire colour
                // instead of its own.
                if (Attributes.Selected)
                    d = args.WireColour_Selected;

                args.Display.Draw3dText(TextInputs[i], d, text_plane, ht, "Segoe UI");
            }

            ResetScreenDisplay(args);
        }

        public override BoundingBox ClippingBox {
            get {
                return Bounds;
            }
        }

        /// <summary>
        /// pa needs at least five entries: the component description, then the four input
        /// descriptions in order.
        /// </summary>
        public void UpdateParam(List<string> pa) {
            Description = pa[0]; Params.Input[0].Description = pa[1];
            Params.Input[1].Description = pa[2];
            Params.Input[2].Description = pa[3];
            Params.Input[3].Description = pa[4];
        }

        protected override void AppendAdditionalComponentMenuItems(System.Windows.Forms.ToolStripDropDown menu) {
            base.AppendAdditionalComponentMenuItems(menu);
            Menu_AppendItem(menu, "World Coordinate", Menu_WorldCoordinate, true, GetValue("World Coordinate", true)).ToolTipText = Info[5];
        }

        private void Menu_WorldCoordinate(object sender, EventArgs e) {
            // The undo label depends on the state before the toggle; the value is then flipped and
            // the solution expired so the labels are redrawn.
            if (GetValue("World Coordinate", true))
                RecordUndoEvent("World Coordinate");
            else
                RecordUndoEvent("Text_Tag_Camera World Coordinate X");
            SetValue("World Coordinate", !GetValue("World Coordinate", true));
            ExpireSolution(true);
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.Tag_Camera;

        public override GH_Exposure Exposure => GH_Exposure.primary;

        public override Guid ComponentGuid => new Guid("FEC41ACC-00C9-41E7-AE1A-5A9B00BB8AF0");

        static Text_Tag_Camera() {
            // Both lists follow the same layout that UpdateParam and the menu tooltip read by
            // index.
            DefaultDescriptions = new List<string> {
                "基于摄像机的文字标记组件",
                "",
                "",
                "",
                "E",
                "按下切换: 坐标状态（世界坐标/相机坐标）"
            };
            AlternateDescriptions = new List<string> {
                "Frame Text From Camera",
                "",
                "",
                "",
                "E",
                "Toggle the World Coordinate"
            };
        }
    }
}
