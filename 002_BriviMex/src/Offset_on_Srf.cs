/*
 * Offsets a curve across a surface face by a distance as a Grasshopper component that can run its
 * work on background tasks. In the pre-solve pass SolveInstance reads the three inputs and queues
 * ComputeOffset as a task. In the output pass it takes that task's result, or computes inline when
 * none is available. ComputeOffset delegates the geometry to LanlalorCurve.MyOffsetOnSurface using
 * the active document's tolerance. UpdateParam can later replace the component and parameter
 * descriptions from a string list.
 */
using System;
using System.Collections.Generic;

using Rhino;
using Rhino.Geometry;

using Grasshopper.Kernel;

using Lanlalor.Geometry;
using System.Threading.Tasks;

namespace BriviMex
{
    /// <summary>
    /// 面上のオフセット
    /// </summary>
    public class Offset_on_Srf : GH_TaskCapableComponent<Offset_on_Srf.SolveResults>, ILanlalorUpdataInterface
    {
        #region SolveResult
        /// <summary>
        /// Carries the one curve computed by a task over to the output pass.
        /// </summary>
        public class SolveResults
        {
            public SolveResults()
            {

            }

            public Curve Value { get; set; }

        }
        #endregion

        public static List<string> ParamDescriptions = new List<string>()
        {
            "",
            "",
            "",
            "",
            "",
        };

        /// <summary>
        /// Index 0 is the component description, 1 to 3 are the inputs in registration order, and 4
        /// is the output.
        /// </summary>
        public static List<string> ParamNames = new List<string>()
        {
            "面上のオフセットを行う\n" +
            "面の端点を０に、中央を１にパラメーター化して、UVパラメーター上で\n" +
            "オフセット、面上の曲線に乗せる\n\n",

            "基準曲線",
            "オフセットの距離",
            "面",

            "面上オフセット曲線",
        };

        public Offset_on_Srf() : base("Offset_on_Srf", "Offset_on_Srf", ParamNames[0], "Lanlalor", "Surface")
        {
        }

        #region LanlalorUpdateInterface
        /// <summary>
        /// Needs at least five entries, laid out like ParamNames: component, three inputs, then
        /// output.
        /// </summary>
        public void UpdateParam(List<string> pa)
        {
            Description = pa[0];

            Params.Input[0].Description = pa[1];
            Params.Input[1].Description = pa[2];
            Params.Input[2].Description = pa[3];

            Params.Output[0].Description = pa[4];
        }
        #endregion

        #region Reg_Params

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Each parameter uses one string as name, nickname and description. The order curve,
            // distance, surface fixes the indices 0, 1, 2 that SolveInstance reads.
            pManager.AddCurveParameter(ParamNames[1], ParamNames[1], ParamNames[1], GH_ParamAccess.item);
            pManager.AddNumberParameter(ParamNames[2], ParamNames[2], ParamNames[2], GH_ParamAccess.item);
            pManager.AddSurfaceParameter(ParamNames[3], ParamNames[3], ParamNames[3], GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter(ParamNames[4], ParamNames[4], ParamNames[4], GH_ParamAccess.item);
        }
        #endregion

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            SolveResults r = null;

            Curve curve = null;
            double distance = 0.0;

            BrepFace surface = null;
            // On the first pass only inputs are gathered and work is queued, and no output is set.
            if (InPreSolve == true)
            {
                Task<SolveResults> task = null;

                // If any input is missing, no task is queued for this iteration.
                if (!DA.GetData(0, ref curve)) return;
                if (!DA.GetData(1, ref distance)) return;
                if (!DA.GetData(2, ref surface)) return;

                // Passing CancelToken lets Grasshopper cancel the queued work.
                task = Task.Run(() => ComputeOffset(surface, curve, distance), CancelToken);

                TaskList.Add(task);

                return;
            }
            else
            {
                // When no task result is available for this iteration, the offset is computed
                // synchronously from freshly read inputs.
                if (!GetSolveResults(DA, out r))
                {
                    //default stuff
                    surface = null;
                    distance = 0.0;

                    if (!DA.GetData(0, ref curve)) return; 
                    if (!DA.GetData(1, ref distance)) return;
                    if (!DA.GetData(2, ref surface)) return;

                    r = ComputeOffset(surface, curve, distance);
                }

                //if we have a valid result
                if (r != null) DA.SetData(0, r.Value);
            }
        }

        /// <summary>
        /// Calc
        /// </summary>
        /// <param name="surface"></param>
        /// <param name="curve"></param>
        /// <param name="distance"></param>
        /// <returns></returns>
        private static SolveResults ComputeOffset(BrepFace surface, Curve curve, double distance)
        {
            SolveResults r = new SolveResults();

            // Only an exact zero skips the offset. An invalid face or curve also returns the input
            // curve unchanged rather than failing.
            if (distance == 0.0 || surface.IsValid == false || curve.IsValid == false)
            {
                r.Value = curve;
                return r;
            }

            Curve crv = curve;
            
            // The tolerance comes from whichever Rhino document is active when the task runs.
            double d = RhinoDoc.ActiveDoc.ModelAbsoluteTolerance;
            crv = LanlalorCurve.MyOffsetOnSurface(crv, surface, distance, d);
            r.Value = crv;

            return r;
        }

        #region Properties_
        /// <summary>
        /// Icon
        /// </summary>
        protected override System.Drawing.Bitmap Icon =>
            Properties.Resources.OffsetSrf;

        /// <summary>
        /// Senary
        /// </summary>
        public override GH_Exposure Exposure =>
            GH_Exposure.senary;

        /// <summary>
        /// ComponentGUID
        /// </summary>
        public override Guid ComponentGuid =>
            new Guid("4b1b4083-cf2d-4002-b30a-9721ab4b94e6");
        #endregion
    }
}
