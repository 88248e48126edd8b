/*
 * A Grasshopper component that puts a list of points in order. It first sorts and culls the points
 * with Point3d.SortAndCullPointList at the active document's absolute tolerance. It then fits a
 * degree-3 interpolated curve through the result and orders the input points along that curve with
 * LanlalorPoint.SortAlongCurve. Description texts come from the static ParamNames list, which the
 * static constructor fills before any instance is built, and UpdateParam can later replace them
 * using the same index layout.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;
using System.Drawing;
using Lanlalor.Geometry;

namespace BriviMex
{
    public partial class SortPointList : GH_Component, ILanlalorUpdataInterface
    {
        private static List<string> ParamDescriptions;
        /// <summary>
        /// Positions are fixed: 0 is the component description, 1 the input, 2 the sorted points
        /// output and 3 the index output, and the constructor and register methods read them by
        /// index.
        /// </summary>
        private static List<string> ParamNames;

        public SortPointList() : base("SortPointList", "SortPointList", ParamNames[0], "Lanlalor", "Point")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Points", "Points", ParamNames[1], GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddPointParameter("Points", "Points", ParamNames[2], GH_ParamAccess.list);
            pManager.AddIntegerParameter("IndexList", "IndexList", ParamNames[3], GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Point3d> points = new List<Point3d>();
            // When the input is missing or empty, the method returns without setting any output.
            if (!DA.GetDataList(0, points))
            {
                return;
            }
            if (points == null || points.Count == 0)
            {
                return;
            }
            // The culling distance follows the open model's units; points closer than this are
            // merged in the sorted array.
            double sortingTolerance = RhinoDoc.ActiveDoc.ModelAbsoluteTolerance;
            Point3d[] sortedArray = Point3d.SortAndCullPointList(points, sortingTolerance);
            Curve crv = Curve.CreateInterpolatedCurve(sortedArray, 3);
            // A null or invalid fit takes this branch, so the unfitted points still produce an
            // output.
            if (crv == null || !crv.IsValid)
            {//If the curve is invalid
                // Only the culled, sorted points are set here, and the IndexList output stays
                // empty.
                DA.SetDataList(0, sortedArray);
                return;
            }
            else
            {
                List<int> indexList = new List<int>();
                // The original uncculled list is ordered here, so duplicates removed for the fit
                // still appear in the output, and indexList receives each sorted point's index
                // in the input list.
                List<Point3d> sortedList = LanlalorPoint.SortAlongCurve(points, crv, out indexList);
                DA.SetDataList(1, indexList);
                DA.SetDataList(0, sortedList);
                return;
            }
        }
        #region Update
        /// <summary>
        /// pa needs at least four entries in the same order as ParamNames: component description,
        /// input, points output, then index output.
        /// </summary>
        public void UpdateParam(List<string> pa)
        {
            Description = pa[0];
            this.Params.Input[0].Description = pa[1];
            this.Params.Output[0].Description = pa[2];
            this.Params.Output[1].Description = pa[3];
        }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.primary;
            }
        }

        protected override Bitmap Icon
        {
            get
            {
                return Properties.Resources.SortPoints;
            }
        }
        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("ee31d9c9-49bb-459c-a756-64c479db0e28");
            }
        }
        static SortPointList()
        {
            ParamDescriptions = new List<string>()
            {
                "Sort the points in a list",
                "The list of points to be sorted",
                "The list of points after sorting",
                "Sort points along the curve",
                "The original index of each sorted point"
            };
            ParamNames = new List<string>()
            {
                "Sort the points in a list",
                "Input a list of points",
                "Output a list of sorted points",
                "Output a list of sorted point original index",
                "Sort points along the curve"
            };
        }
        #endregion
    }
}
