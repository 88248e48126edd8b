using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;

namespace BriviMex
{
    public class FilletCorners : GH_Component, ILanlalorUpdataInterface
    {
        /// <summary>
        /// Captured once, when the class is first loaded, from the document open at that moment;
        /// later tolerance changes or switching documents are not picked up.
        /// </summary>
        static double modelTolerance = RhinoDoc.ActiveDoc.ModelAbsoluteTolerance;
        /// <summary>
        /// In radians, as the fillet call takes it.
        /// </summary>
        static double modelAngleTolerance = RhinoDoc.ActiveDoc.ModelAngleToleranceRadians;
        static List<string> outputDescriptions = new List<string> { "Description", "Description", "Description", "Description" };
        static List<string> inputDescriptions = new List<string> { "Description", "Description", "Description", "Description" };

        public FilletCorners() : base("FilletCorners", "FilletCorners", inputDescriptions[0], "Lanlalor", "Curve")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // The registered descriptions come from indices 1 to 3, matching the order UpdateParam
            // uses for the same slots.
            pManager.AddCurveParameter("curve", "curve", inputDescriptions[1], GH_ParamAccess.item);
            pManager.AddNumberParameter("angle", "angle", inputDescriptions[2], GH_ParamAccess.item);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("curve", "curve", inputDescriptions[3], GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Curve curve = null;
            double angle = 0;

            if (!DA.GetData(0, ref curve)) { return; }
            if (!DA.GetData(1, ref angle)) { return; }

            // An invalid curve leaves the output unset rather than passing it on.
            if (!curve.IsValid)
            {
                return;
            }

            Curve outCurve = FilletCurveCorners(curve, angle);

            DA.SetData(0, outCurve);
        }
        /// <summary>
        /// This makes round fillets; angle is passed on as the fillet radius.
        /// </summary>
        private static Curve FilletCurveCorners(Curve curve, double angle)
        {
            // A zero or negative radius returns the input unchanged instead of calling the fillet
            // routine.
            if (angle <= 0)
            {
                return curve;
            }

            Curve ch = Curve.CreateFilletCornersCurve(
                curve,
                angle,
                modelTolerance,
                modelAngleTolerance
                );

            // If the fillet fails or gives an invalid curve, the original curve is returned, so
            // the output is never empty for valid input.
            if (ch != null && ch.IsValid)
            {
                return ch;
            }
            return curve;
        }
        /// <summary>
        /// Expects at least four entries in the order component, first input, second input, output;
        /// fewer throws.
        /// </summary>
        public void UpdateParam(List<string> pa)
        {
            this.Description = pa[0];
            this.Params.Input[0].Description = pa[1];
            this.Params.Input[1].Description = pa[2];
            this.Params.Output[0].Description = pa[3];
        }
        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.dlrHCdLpwB;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.senary;
        public override Guid ComponentGuid
        {
            get { return new Guid("406ce390-d6ae-4bd4-8f6f-ffc001a74ac7"); }
        }
    }
}
