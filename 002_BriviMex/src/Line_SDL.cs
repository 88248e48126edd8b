/*
 * Builds one line inside a Grasshopper component from a base point, a direction vector, a length
 * and an angle, handing the four values to LanlalorLine.CreateLine. Component and parameter names
 * and descriptions come from a shared string table by numeric id. The static constructor fills the
 * description lists before any instance exists. SolveInstance reads inputs in the order
 * RegisterInputParams declares them, and UpdateParam can later replace every description.
 */
using System;
using System.Collections.Generic;
using Rhino.Geometry;
using Lanlalor.Geometry;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

namespace BriviMex
{
    public partial class Line_SDL : Grasshopper.Kernel.GH_Component, ILanlalorUpdataInterface
    {
        private static List<string> OutputNames;
        private static List<string> InputNames;

        /// <summary>
        /// InputNames[0] is already filled here because a static constructor runs before the first
        /// instance constructor.
        /// </summary>
        public Line_SDL() : base("Line_SDL", "Line_SDL", InputNames[0], "Lanlalor", "Curve")
        {
        }

        static Line_SDL()
        {
            OutputNames = new List<string>
            {
                LookupString(44884),
                LookupString(44944),
                LookupString(44960),
                LookupString(44974),
                LookupString(44986),
                LookupString(28994)
            };
            InputNames = new List<string>
            {
                LookupString(44998),
                LookupString(45172),
                LookupString(45216),
                LookupString(45268),
                LookupString(45308),
                LookupString(45344)
            };
        }

        private static string LookupString(int id)
        {
            return StringTable.Default.p3FUn4AA20(id);
        }

        protected override void RegisterInputParams(Grasshopper.Kernel.GH_Component.GH_InputParamManager pManager)
        {
            // Only the point has no default. With nothing connected, GetData(0) fails and no line
            // is produced, while the other three fall back to the Z axis, 1.0 and 0.0.
            pManager.AddPointParameter(LookupString(24382), LookupString(148), InputNames[1], GH_ParamAccess.item);
            pManager.AddVectorParameter(LookupString(44722), LookupString(2210), InputNames[2], GH_ParamAccess.item, Vector3d.ZAxis);
            pManager.AddNumberParameter(LookupString(44744), LookupString(44770), InputNames[3], GH_ParamAccess.item, 1.0);
            pManager.AddNumberParameter(LookupString(44778), LookupString(44800), InputNames[4], GH_ParamAccess.item, 0.0);
        }

        protected override void RegisterOutputParams(Grasshopper.Kernel.GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddLineParameter(LookupString(20668), LookupString(114), InputNames[5], GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Point3d basePt = new Point3d();
            Vector3d dir = Vector3d.ZAxis;
            double len = 1.0;
            double fanAngle = 0.0;

            // Indices follow registration order, and any failed read ends the solve with no output
            // set.
            if (!DA.GetData(0, ref basePt)) { return; }
            if (!DA.GetData(1, ref dir)) { return; }
            if (!DA.GetData(2, ref len)) { return; }
            if (!DA.GetData(3, ref fanAngle)) { return; }
            // A length of -3 becomes 3, so CreateLine only receives a non-negative length and
            // angle.
            if (len < 0) { len = Math.Abs(len); }
            if (fanAngle < 0) { fanAngle = Math.Abs(fanAngle); }

            DA.SetData(0, new GH_Line(LanlalorLine.CreateLine(basePt, dir, len, fanAngle)));
        }

        /// <summary>
        /// pa needs at least six entries: index 0 is the component, 1 to 4 are the inputs and 5 is
        /// the output. A shorter list makes the indexer throw.
        /// </summary>
        public void UpdateParam(List<string> pa)
        {
            this.Description = pa[0];
            this.Params.Input[0].Description = pa[1];
            this.Params.Input[1].Description = pa[2];
            this.Params.Input[2].Description = pa[3];
            this.Params.Input[3].Description = pa[4];
            this.Params.Output[0].Description = pa[5];
        }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.primary;
            }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return BriviMex.Properties.Resources.B_LineSDL;
            }
        }

        public override Guid ComponentGuid
        {
            // Grasshopper identifies the component by this value in saved definitions, so it must
            // stay constant.
            get { return new Guid("025A37DD-0912-4A6E-8F12-A95EBA38DFF0"); }
        }
    }
}
