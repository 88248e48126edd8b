/*
 * Grasshopper component that reads a flat list of curves, hands it to LanlalorCurve for splitting
 * and outputs two data trees: curves and points, with one branch per inner list the split returns.
 * The static constructor fills the description table before any instance exists, because the
 * instance constructor reads the component description from it. UpdateParam can later replace
 * those descriptions using the same index order. ListToTree_Components builds both output trees
 * under paths derived from the input's target path, so each curve branch and its matching point
 * branch share one path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Lanlalor.Geometry;
using BriviMex.Properties;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Grasshopper.Kernel.Data;
using System.Drawing;

namespace BriviMex
{
    public class Split_Curves : GH_TaskCapableComponent<Object>, ILanlalorUpdataInterface
    {
        public static List<string> AlternateParamNames;
        /// <summary>
        /// Index order is 0 for the component description, 1 for the input curve, 2 for the output
        /// curves and 3 for the output points, which is the order UpdateParam also expects.
        /// </summary>
        public static List<string> ParamDescriptions;

        public Split_Curves() : base("Split_Curves", "Split_Curves", ParamDescriptions[0], "Lanlalor", "Curve")
        {
        }

        /// <summary>
        /// Runs once before the first instance constructor, so ParamDescriptions[0] is already set
        /// when the base call reads it.
        /// </summary>
        static Split_Curves()
        {
            AlternateParamNames = new List<string>();
            AlternateParamNames.Add(LookupString(8542));
            AlternateParamNames.Add(LookupString(8560));
            AlternateParamNames.Add(LookupString(8580));
            AlternateParamNames.Add(LookupString(8596));

            ParamDescriptions = new List<string>();
            ParamDescriptions.Add(LookupString(8610));
            ParamDescriptions.Add("Input Curve");
            ParamDescriptions.Add("Start curve with domain start = 0.0 and domain end = 1.0");
            ParamDescriptions.Add("End point of a curve segment");
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "C", ParamDescriptions[1], GH_ParamAccess.list);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "C", ParamDescriptions[2], GH_ParamAccess.tree);
            pManager.AddPointParameter("Parameter End Point", "Pn E-P", ParamDescriptions[3], GH_ParamAccess.tree);
            pManager.HideParameter(1);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Nothing is queued during the pre-solve pass, so all splitting happens in the normal
            // solve pass.
            if (InPreSolve) return;

            List<Curve> CrvList = new List<Curve>();
            GH_Path p;
            List<List<Curve>> Output;

            List<List<Point3d>> p3list;
            IEnumerable<IEnumerable<GH_Point>> pslist;
            IEnumerable<IEnumerable<GH_Curve>> cslist;
            Grasshopper.Kernel.Data.GH_Structure<Grasshopper.Kernel.Types.IGH_Goo> psTree=null;
            Grasshopper.Kernel.Data.GH_Structure<Grasshopper.Kernel.Types.IGH_Goo> csTree=null;
            
            // An empty or missing list ends the solve without setting either output.
            if(!DA.GetDataList(0, CrvList)) return;
            if (CrvList == null || CrvList.Count == 0) return;

            // The input's target path becomes the base of every output branch.
            p = DA.ParameterTargetPath(0);
            p3list = new List<List<Point3d>>();
            // p3list is filled by the split call alongside the returned curves, and UseTasks
            // chooses between the task variant and the plain one.
            Output = this.UseTasks ? LanlalorCurve.SplitCurvesTask(CrvList, ref p3list) : LanlalorCurve.SplitCurves(CrvList, ref p3list);
            if (Output == null || Output.Count == 0) return;

            pslist = p3list.Select(i => i.Select(j => new GH_Point(j)));
            cslist = Output.Select(i => i.Select(j => new GH_Curve(j)));

            csTree = ListToTree_Components(cslist, p);
            psTree = ListToTree_Components(pslist, p);

            DA.SetDataTree(0, csTree);
            DA.SetDataTree(1, psTree);
        }
        /// <summary>
        /// Appends a 0 to the path and gives each inner list its own branch, incrementing that last
        /// index each time. For example, base path {2} with three lists yields {2;0}, {2;1} and
        /// {2;2}. An empty outer list returns an empty tree.
        /// </summary>
        public static Grasshopper.Kernel.Data.GH_Structure<Grasshopper.Kernel.Types.IGH_Goo> ListToTree_Components(IEnumerable<IEnumerable<IGH_Goo>> list, Grasshopper.Kernel.Data.GH_Path path)
        {
            path = path.AppendElement(0);
            Grasshopper.Kernel.Data.GH_Structure<Grasshopper.Kernel.Types.IGH_Goo> tree = new Grasshopper.Kernel.Data.GH_Structure<Grasshopper.Kernel.Types.IGH_Goo>();
            int count = list.Count();
            // end points at the element just appended, so only that index advances.
            int end = path.Length - 1;

            for (int i = 0; i < count; i++)
            {
                tree.AppendRange(list.ElementAt(i), path);
                path = path.Increment(end);
            }
            return tree;
        }

        /// <summary>
        /// pa needs at least four entries in ParamDescriptions order; fewer throws an index error.
        /// </summary>
        public void UpdateParam(List<string> pa)
        {
            this.Description = pa[0];
            this.Params.Input[0].Description = pa[1];
            this.Params.Output[0].Description = pa[2];
            this.Params.Output[1].Description = pa[3];
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources._04;
            }
        }

        /// <summary>
        /// Gets the Exposure property for this component.
        /// </summary>
        public override GH_Exposure Exposure
        {
            get {
                return GH_Exposure.senary;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get {
                return new System.Guid("{7f139bd1-f388-4c7e-8ce1-e6758be64576}");
            }
        }

        /// <summary>
        /// Returns the text stored in the default string table under id.
        /// </summary>
        internal static string LookupString(int id)
        {
            return StringTable.Default.p3FUn4AA20(id);
        }
    }
}
