/*
 * A Grasshopper component that takes one curve and outputs the minimum rectangle around it, along
 * with that rectangle's plane, computed by LanlalorPolyLineCurve.GetMinBoundingBox. SolveInstance
 * runs in two passes. In the pre-solve pass it starts one task per input item and returns. In the
 * output pass it collects the task results, or computes directly when no tasks were run. The
 * static constructor sets the planarity tolerance and the description texts before any instance is
 * built. UpdateParam swaps those descriptions in later.
 */
using System;
using System.Collections.Generic;
using Rhino;
using Rhino.Geometry;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using System.Threading.Tasks;
using Lanlalor.Geometry;

namespace BriviMex
{
    /// <summary>
    /// Create a minimum Bounding Box of the curve.
    /// </summary>
    // Reference:
    // http://wiki.mcneel.com/developer/scriptsamples/grasshopper3
    // http://wiki.mcneel.com/developer/scriptsamples/grasshopper3multi
    public class PolylineCurve_MinBoundingBox : GH_TaskCapableComponent<PolylineCurve_MinBoundingBox.SolveResults>, ILanlalorUpdataInterface
    {
        /// <summary>
        /// Entries are read by index: 0 for the component, 1 for the input curve, 2 for the
        /// rectangle output and 3 for the plane output. UpdateParam expects the same order.
        /// </summary>
        public static List<string> DescList;
        public static List<string> AltDescList;
        /// <summary>
        /// Read only once, when the type is first used, so later changes to the document's
        /// tolerance do not reach this component.
        /// </summary>
        private static double tolerance;

        /// <summary>
        /// Reading DescList here works because C# runs the static constructor before the first
        /// instance constructor.
        /// </summary>
        public PolylineCurve_MinBoundingBox() : base("PolylineCurve_MinBoundingBox", "PolylineCurve_MinBoundingBox", DescList[0], "Lanlalor", "Curve")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "cr", DescList[1], GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddRectangleParameter("BoundingBox", "BB", DescList[2], GH_ParamAccess.item);
            pManager.AddPlaneParameter("BB-Plane", "BBplane", DescList[3], GH_ParamAccess.item);

            // Hide optional output parameter
            pManager.HideParameter(1);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            SolveResults results;
            // In the first pass each input item only queues a task. Grasshopper then runs
            // SolveInstance again for output, and GetSolveResults hands back the results in the
            // same item order.
            if (InPreSolve)
            {
                GH_Curve ghCurve = new GH_Curve();
                if( !( DA.GetData(0, ref ghCurve) ))
                    return;
                // A fresh GH_Curve is made for each item, so each task captures its own curve.
                // CancelToken lets Grasshopper abandon tasks that are still running.
                Task<SolveResults> task = Task.Factory.StartNew(() => Lanlalor_MinBoundingBox(ghCurve.Value), CancelToken);
                TaskList.Add(task);
                return;
            }

            // GetSolveResults returns false when the component is not running in parallel, so the
            // result is computed on this thread instead.
            if (!GetSolveResults(DA, out results))
            {   //synchronous
                GH_Curve ghCurve = new GH_Curve();
                if (!(DA.GetData(0, ref ghCurve)))
                    return;
                results = Lanlalor_MinBoundingBox(ghCurve.Value);
            }

            if (results == null)
                return;

            // A non-planar curve comes back with Unset rectangle and plane, which are not valid.
            // Both outputs are then set to null instead of passing those Unset values downstream.
            if (!results.MinRectangle.IsValid || !results.MinPlane.IsValid)
            {
                DA.SetData(0, null);
                DA.SetData(1, null);
                return;
            }
            DA.SetData(0, results.MinRectangle);
            DA.SetData(1, results.MinPlane);
        }

        /// <summary>
        /// Main function that computes minimum Bounding Box of a curve.
        /// </summary>
        /// <param name="curve">Curve to compute BB</param>
        /// <returns><see cref="SolveResults"> Solution results which contain the minimum rectangle and its plane.</see></returns>
        private SolveResults Lanlalor_MinBoundingBox(Curve curve)
        {
            SolveResults results = new SolveResults();

            // The check uses the document tolerance taken at type load. A non-planar curve stops
            // here, and SolveInstance turns the Unset values into null outputs.
            if (!curve.IsPlanar(tolerance))
            {
                results.MinPlane = Plane.Unset;
                results.MinRectangle = Rectangle3d.Unset;
                return results;
            }

            // WorldXY is only a starting value; GetMinBoundingBox replaces it through the out
            // argument with the plane of the rectangle it returns.
            Plane tempMinPlane = Plane.WorldXY;
            Rectangle3d tempMinRectangle = LanlalorPolyLineCurve.GetMinBoundingBox(curve, out tempMinPlane);

            results.MinPlane = tempMinPlane;
            results.MinRectangle = tempMinRectangle;

            return results;
        }

        // Update Parameter function<ILanlalorUpdataInterface>
        public void UpdateParam(List<string> pa)
        {
            // pa needs at least four entries in DescList order; index 3 fills the plane output's
            // description.
            Description = pa[0];
            Params.Input[0].Description = pa[1];
            Params.Output[0].Description = pa[2];
            Params.Output[1].Description = pa[3];
        }

        /// <summary>
        /// Carries one item's rectangle and plane from the background task to the output pass.
        /// </summary>
        public class SolveResults
        {
            /// <summary>
            /// Plane of the minimum bounding box. 
            /// </summary>
            public Plane MinPlane { get; set; }
            /// <summary>
            /// Rectangle3d of the minimum bounding box. 
            /// </summary>
            public Rectangle3d MinRectangle { get; set; }

            public SolveResults()
            {
            }
        }

        #region Icons, Exposure and Belongings
        protected override System.Drawing.Bitmap Icon
        {
            get { return Properties.Resources.Icon_MinBoundingBox; }
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.primary; }
        }

        public override Guid ComponentGuid
        {
            // This value must stay fixed so that saved definitions can still find this component.
            get { return new Guid("FA0577C5-6A13-42A6-9E7F-D94630542486"); }
        }

        static PolylineCurve_MinBoundingBox()
        {
            tolerance = RhinoDoc.ActiveDoc.ModelAbsoluteTolerance;

            List<string> a = new List<string>();
            a.Add("");
            a.Add("");
            a.Add("");
            a.Add("");
            AltDescList = a;

            // Compute DescList
            List<string> t = new List<string>();
            t.Add("Create a minimum Bounding Box of the curve.");
            t.Add("A closed planer curve");
            t.Add("The BoundingBox of the curve.");
            t.Add("The plane of the minimum bounding box.");
            DescList = t;
        }
        #endregion
    }
}
