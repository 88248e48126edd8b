/*
 * Outputs a plane at a given point, oriented like the viewport camera. DrawViewportMeshes saves
 * the camera frame in a field whenever the viewport is drawn. SolveInstance combines that saved
 * frame's X and Y axes with the input point. Each solve schedules another solution that expires
 * the component, so it keeps re-solving and the output follows camera changes. Descriptions come
 * from the static lists and can be replaced through UpdateParam.
 */
using System.Windows.Forms;
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Lanlalor;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Grasshopper;
using Rhino;
using Rhino.Geometry;
using System.Drawing;

namespace BriviMex
{

    public class CameraPlane : GH_Component, ILanlalorUpdataInterface
    {
        public CameraPlane() : base("Camera Plane", "CameraPlane", CameraPlane.strings[0], "Lanlalor", "View")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Point", "原点", CameraPlane.strings[2], GH_ParamAccess.item, Point3d.Origin);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddPlaneParameter("Plane", "视口", CameraPlane.strings[3], GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Point3d point3d = default(Point3d);
            // If the input cannot be read, the world origin becomes the plane origin.
            if (!DA.GetData<Point3d>(0, ref point3d))
            {
                point3d= Point3d.Origin;
            }
            // Only the orientation comes from the camera. Until a viewport draw has set
            // cameraPlane, the field holds its default value.
            Plane plane = new Plane(point3d, cameraPlane.XAxis, cameraPlane.YAxis);

            DA.SetData(0, plane);
            GH_Document document = base.OnPingDocument();
            if (document!=null)
            {
                // Expiring again after 10 ms makes the component solve again and again, so the
                // plane follows camera moves even when no input changes.
                document.ScheduleSolution(10, delegate (GH_Document doc)
                {
                    this.ExpireSolution(false);
                });
            }
        }

        public override void DrawViewportMeshes(IGH_PreviewArgs args)
        {
            Plane plane;
            // Runs during each viewport draw, so with several viewports the field holds the frame
            // of whichever was drawn most recently.
            args.Viewport.GetCameraFrame(out plane);
            this.cameraPlane= plane ;
        }


        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("fed4516d-6640-4dc1-8560-02dfb7aa01d7");
            }
        }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.primary;
            }
        }

        protected override string HelpDescription
        {
            get
            {
                // AlternateDescriptions[3] is appended to the component description for the help text.
                return base.Description + AlternateDescriptions[3];
            }
        }

        protected override Bitmap Icon
        {
            get
            {
                return Properties.Resources.plan;
            }
        }

        /// <summary>
        /// Expects at least three entries: the component description, then the input parameter
        /// description, then the output parameter description.
        /// </summary>
        public void UpdateParam(List<string> pa)
        {
            this.Description = pa[0];
            this.Params.Input[0].Description = pa[1];
            this.Params.Output[0].Description = pa[2];
        }

        /// <summary>
        /// Shared between drawing and solving: written in DrawViewportMeshes and read in
        /// SolveInstance.
        /// </summary>
        private Plane cameraPlane;

        private static List<string> AlternateDescriptions;
        private static List<string> strings;

        /// <summary>
        /// Fills both lists before any instance is built, because the base constructor call already
        /// reads strings[0].
        /// </summary>
        static CameraPlane()
        {
            List<string> list = new List<string>();
            list.Add("摄像机视口的平面输出。");
            list.Add("参考点");
            list.Add("摄像机的平面视口。");
            list.Add("这里就不预了");
            CameraPlane.AlternateDescriptions = list;
            List<string> descriptions = new List<string>();
            descriptions.Add("这个电池可以Get当前视口朝向的平面,当相机改变的时候该平面将更新。");
            descriptions.Add("摄像机视口的平面输出");
            descriptions.Add("参考点");
            descriptions.Add("摄像机的平面视口");
            CameraPlane.strings = descriptions;
        }
    }

}
