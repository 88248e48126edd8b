/*
 * Grasshopper component that extends both ends of a curve along a surface face. SolveInstance runs
 * in two passes. In the pre-solve pass each input pair becomes an ExtendJob task. In the output
 * pass that task's result is fetched, or the same CalculateTarget work runs directly when no
 * result is available. The static constructor fills the description lists that the constructor and
 * parameter registration read.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Drawing;
using BriviMex;
using Grasshopper;
using Grasshopper.Kernel;
using Component = Grasshopper.Kernel.GH_Component;
using Param = Grasshopper.Kernel.GH_Param<Grasshopper.Kernel.Types.IGH_Goo>;
using Rhino.Geometry.Collections;
using Rhino.Geometry;

namespace BriviMex
{
    public partial class ExtendCrvOnSrf : GH_TaskCapableComponent<ExtendCrvOnSrf.SolveResults>, ILanlalorUpdataInterface
    {
        private static List<string> ParamNames;
        private static List<string> DefaultParamDescriptions;

        /// <summary>
        /// DefaultParamDescriptions is already filled here because the static constructor runs
        /// before the first instance is created.
        /// </summary>
        public ExtendCrvOnSrf() : base("ExtendCrvOnSrf", "ExtendCrvOnSrf", DefaultParamDescriptions[0], "Lanlalor", "Surface")
        {
        }

        #region Interface
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "Curve", ParamNames[1], GH_ParamAccess.item);
            pManager.AddSurfaceParameter("Surface", "Surface", ParamNames[2], GH_ParamAccess.item);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "Curve", ParamNames[3], GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            //获取参数

            if (InPreSolve == true)
            {
                ExtendJob job = new ExtendJob();
                job.surface = null;
                job.curve = null;
                // Short-circuit evaluation means the surface is not read when the curve is
                // missing. Either failure drops this item without queuing a task.
                bool jobParameterIsFail = !DA.GetData(0, ref job.curve) || !DA.GetData(1, ref job.surface);
                if (jobParameterIsFail)
                {
                    return;
                }
                // The task is tied to CancelToken so a cancelled solution can stop it. The base
                // class reads TaskList in the later output pass.
                Task<SolveResults> task = Task.Run(new Func<SolveResults>(job.Compute), CancelToken);
                TaskList.Add(task);
                return;
            }


            // GetSolveResults returns false when there is no task result for this iteration, for
            // example when the component is not running in parallel. The work then falls back to a
            // direct call.
            if (!GetSolveResults(DA, out var result))
            {
                BrepFace surface = null;
                Curve curve = null;
                bool parameterIsFail = !DA.GetData(0, ref curve) || !DA.GetData(1, ref surface);
                if (parameterIsFail)
                {
                    return;
                }
                result = CalculateTarget(surface, curve);
            }

            if (result != null)
            {
                // Value can be null when ExtendOnSurface fails, and the output item is then null.
                DA.SetData(0, result.Value);
            }
        }
        #endregion
        #region workers

        /// <summary>
        /// Returns the input curve unchanged when either geometry is invalid. Otherwise both ends
        /// are extended with ExtendOnSurface, which returns null on failure.
        /// </summary>
        private static SolveResults CalculateTarget(BrepFace surface, Curve curve)
        {
            var result = new SolveResults();
            if (!surface.IsValid || !curve.IsValid)
            {
                result.Value = curve;
                return result;
            }
            result.Value = curve.ExtendOnSurface(CurveEnd.Both, surface);
            return result;

        }

        #endregion
        /// <summary>
        /// The list must hold at least four entries. Index 0 is for the component, 1 and 2 are for
        /// the inputs, and 3 is for the output.
        /// </summary>
        public void UpdateParam(List<string> pa)
        {
            Description = pa[0];
            Params.Input[0].Description = pa[1];
            Params.Input[1].Description = pa[2];
            Params.Output[0].Description = pa[3];
        }

        #region icon&Guid
        protected override Bitmap Icon
        {
            get
            {
                return BriviMex.Properties.Resources.vTlH8r67Ap();
            }
        }
        public override GH_Exposure Exposure
        { get { return GH_Exposure.senary; } }

        public override Guid ComponentGuid
        {
            // The fixed Guid identifies this component in saved definitions.
            get { return new Guid("938DF0E7-FEA6-430B-8E9F-43C8D0772003"); }
        }
        /// <summary>
        /// Fills both static lists. The component description comes from
        /// DefaultParamDescriptions[0], and the parameter descriptions come from ParamNames at
        /// indexes 1 to 3.
        /// </summary>
        static ExtendCrvOnSrf()
        {
            {
                List<string> par = new List<string>()
                {
                    @"能够衔接参照曲面。", @"例如：曲面[? u ? v ? du ? dv]的相应u v值映射的点坐标为[X,Y,Z]，
那么能够正确衔接该The curve point coordinates are expressed as [? u ? v ? du ? dv].
 and Corresponding Surface u&v formula: Point = S (? u ? v ? du ? dv).", "Return Curve.", "Curve extded."
                };
                DefaultParamDescriptions = par;
            }
            {
                List<string> par = new List<string>()
        {
            @"曲线。目前不支持扩展节点曲线。", @"曲面。若曲线端点与曲面发生了位置变化，延伸算法将寻找曲面的延伸方向。",
            @"曲线", @"延伸后的曲线。"
        };
                ParamNames = par;
            }
        }
        #endregion
    }

}
