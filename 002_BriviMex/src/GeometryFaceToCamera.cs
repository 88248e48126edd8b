//2018.09.06
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Rhino.Geometry;
using Rhino.DocObjects;
using System.Windows.Forms;
using Rhino;
using Rhino.Display;
using System.Drawing;
using ViewportRotation;

namespace BriviMex
{
    public partial class GeometryFaceToCamera : GH_Component, ILanlalorUpdataInterface
    {
        public GeometryFaceToCamera() : base("Geometry Face To Camera", "FaceToCamera", g_up[0], "Lanlalor", "View") { }

        #region Fields
        private bool m_display;
        private List<Guid> m_geometry_guid = new List<Guid>();
        private Line m_camera_line;
        private List<RotatedObjectPreview> ActiveObject = new List<RotatedObjectPreview>();
        private BoundingBox UpdateBox = BoundingBox.Empty;
        #endregion

        #region UpdateParame
        /// <summary>
        /// This is the component's update instructions
        /// </summary>
        static List<string> g_up0 = new List<string>()
        {
            "V 2.0.0",
            "Inital Release",
            "bc46eb5f-4d76-4971-97e3-3a20b00cacb3",
            "https://plugin-docs.example",
            Properties.Resources.GeometryFaceToCamera_00,
        };

        /// <summary>
        /// This is the parameter update instructions
        /// </summary>
        static List<string> g_up = new List<string>()
        {
            "Face to Camera",
            "Surfaces or meshes",
            "Geometries id",
            "Lines between geomtry center and camera",
            "",
        };

        /// <summary>
        /// This method update the instance description to the help file
        /// </summary>
        /// <param name="pa"></param>
        public void UpdateParam(List<string> pa)
        {
            this.Description = pa[0];
            this.Params.Input[0].Description = pa[1];
            this.Params.Input[1].Description = pa[2];
            this.Params.Output[0].Description = pa[3];
        }
        #endregion

        /// <summary>
        /// The component explose only
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.primary;

        /// <summary>
        /// The component guid
        /// </summary>
        public override Guid ComponentGuid => new Guid("7ad30e09-4e10-47de-927f-db0ca6742a01");

        /// <summary>
        /// Get the component icon
        /// </summary>
        protected override Bitmap Icon => Properties.Resources.GeometryFaceToCamera_24;

        #region Input and output
        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBooleanParameter("Display", "D", g_up[1], GH_ParamAccess.item, false);
            pManager.AddParameter(new Param_Guid(), "Geometry", "G", g_up[2], GH_ParamAccess.list);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddLineParameter("Line", "L", g_up[3], GH_ParamAccess.item);
        }
        #endregion

        #region UpdateDocument
        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            //Dataf
            if (!DA.GetData(0, ref m_display)) return;
            // GetDataList appends to the existing list, so it relies on BeforeSolveInstance having
            // cleared it; otherwise ids from earlier runs would pile up.
            if (!DA.GetDataList(1, m_geometry_guid)) return;
            if (m_geometry_guid == null || m_geometry_guid.Count == 0) return;

            // Keeps only ids that still resolve to an undeleted object in the active document, so
            // the preview never holds ids of removed objects. Duplicate ids are kept.
            m_geometry_guid = m_geometry_guid
                    .Select(o => RhinoDoc.ActiveDoc.Objects.FindId(o))
                    .Where(o => o != null)
                    .Where(o => !o.IsDeleted)
                    .Select(o => o.Id)
                    .ToList();
            // If every id was stale, nothing is previewed and the output line is left unset for
            // this run.
            if (m_geometry_guid == null || m_geometry_guid.Count == 0) return;

            ActiveObject.Add(new RotatedObjectPreview(m_geometry_guid));

            // The line written here is the one captured during the last viewport draw, so it lags
            // one redraw behind the current camera and is the default empty line before the first
            // draw.
            DA.SetData(0, m_camera_line);
            // Forcing a redraw makes DrawViewportWires run with the new preview and refresh the
            // camera line.
            RhinoDoc.ActiveDoc.Views.Redraw();
        }
        #endregion

        #region UI
        /// <summary>
        /// This is the method that actually does draw work.
        /// </summary>
        /// <param name="args">The preview arguments of the viewport being drawn.</param>
        public override void DrawViewportWires(IGH_PreviewArgs args)
        {
            // The Display input is stored in this field, so drawing follows the value from the
            // most recent solve.
            bool inputDisplay = m_display;

            if (inputDisplay)
            {
                Rhino.Geometry.Point3d cameraSide;
                Rhino.Geometry.Plane cameraNearPlane;
                args.Viewport.GetFrustumNearPlane(out cameraNearPlane);
                Rhino.Geometry.Plane cameraFarPlane;
                args.Viewport.GetFrustumFarPlane(out cameraFarPlane);
                args.Viewport.GetFrustumCenter(out cameraSide);
                // Runs from the far-plane origin to the near-plane origin, so the line points
                // towards the camera along the view's centre.
                Rhino.Geometry.Line cameraCenterLine = new Rhino.Geometry.Line(cameraFarPlane.Origin,
                    cameraNearPlane.Origin);
                m_camera_line = cameraCenterLine;

                foreach (RotatedObjectPreview o in ActiveObject)
                {
                    o.DrawRotatedObjects(args);
                }
                // Redrawing from inside a draw call asks for another frame, so while Display is on
                // the preview keeps repainting and follows camera moves.
                RhinoDoc.ActiveDoc.Views.Redraw();
            }
        }

        /// <summary>
        /// Reset the inputs, the previews and the clipping box before solving
        /// </summary>
        protected override void BeforeSolveInstance()
        {
            // Clearing here, before SolveInstance runs, keeps previews from a previous solution
            // from being drawn again.
            m_geometry_guid.Clear();
            ActiveObject.Clear();

            // Starts from an empty box and grows it to the unit cube from (0,0,0) to (1,1,1), so
            // the clipping box is never empty; a box that is too small could let the preview be
            // clipped.
            UpdateBox = BoundingBox.Empty;
            UpdateBox.Union(Point3d.Origin);
            UpdateBox.Union(new Point3d(1, 1, 1));
        }

        /// <summary>
        /// renew clipping box
        /// </summary>
        public override BoundingBox ClippingBox
        {
            get
            {
                return UpdateBox;
            }
        }
        #endregion

        #region "Help Description"
        protected override string HelpDescription
        {
            // Appends the resource text to the component description to form the help page.
            get { return Description + g_up0[4]; }
        }
        #endregion
    }
}
