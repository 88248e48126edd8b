/*
 * Collects Rhino text dots named by Guid, either directly or from inside block instances, and
 * outputs their points, texts and secondary texts as three parallel lists. SolveInstance looks up
 * each Guid in the active Rhino document and gathers the TextDot geometry. It then passes that
 * list to CntDot, which splits it into the three outputs. When Switch is true, the component
 * schedules a follow-up solution that expires itself, so it re-reads the document again and again.
 * Descriptions come from two static lists filled in the static constructor, and UpdateParam can
 * replace them later.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace BriviMex
{
    public partial class Explode_Dot : GH_Component, ILanlalorUpdataInterface
    {
        /// <summary>
        /// Only entry 0 is read here, as the component description passed to the base constructor.
        /// </summary>
        private static List<string> EnglishTexts;
        /// <summary>
        /// Entries 1 to 5 describe the inputs and outputs; entry 0 is not read in this class.
        /// </summary>
        private static List<string> ChineseTexts;

        /// <summary>
        /// The base arguments are name, nickname, description, category and subcategory. The static
        /// constructor runs before the first instance is built, so EnglishTexts[0] already exists
        /// here.
        /// </summary>
        public Explode_Dot() : base("Explode_Dot", "Explode_Dot", EnglishTexts[0], "Lanlalor", "Block")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // The descriptions take ChineseTexts entries 1 to 5 in parameter order, so inserting a
            // parameter shifts every later one.
            pManager.AddParameter(new Param_Guid(), "RhObjGuid", "Guid", ChineseTexts[1], GH_ParamAccess.list);
            // It defaults to false, so an unwired component solves once per expiry and does not
            // poll.
            pManager.AddBooleanParameter("Switch", "Switch", ChineseTexts[2], GH_ParamAccess.item, false);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // The three outputs are parallel: index i of each list belongs to the same dot.
            pManager.AddPointParameter("TextDotPt", "Pt", ChineseTexts[3], GH_ParamAccess.list);
            pManager.AddTextParameter("TextDotStr", "TD", ChineseTexts[4], GH_ParamAccess.list);
            pManager.AddTextParameter("TextDotId", "Id", ChineseTexts[5], GH_ParamAccess.list);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Guid> guids = new List<Guid>();
            bool isSwitch = false;
            List<Point3d> pts = new List<Point3d>();
            List<string> txt = new List<string>(), txtdId = new List<string>();

            // An empty or missing Guid list ends the solve with nothing written to the outputs.
            if (!DA.GetDataList(0, guids) || guids == null || guids.Count == 0)
                return;
            if (!DA.GetData(1, ref isSwitch))
                return;

            List<Rhino.Geometry.TextDot> dots = new List<Rhino.Geometry.TextDot>();
            foreach (Guid guid in guids)
            {
                // Guids that match no object in the active document are skipped without a message.
                RhinoObject rhino = Rhino.RhinoDoc.ActiveDoc.Objects.FindId(guid);
                if (rhino == null)
                    continue;
                GeometryBase geos = rhino.Geometry;
                bool isdot = geos.ObjectType == ObjectType.TextDot;
                if (isdot)
                {
                    dots.Add(rhino.Geometry as Rhino.Geometry.TextDot);
                    continue;
                }
                bool isinstan = geos.ObjectType == ObjectType.InstanceReference;
                if (isinstan)
                {
                    Rhino.DocObjects.InstanceObject instance = rhino as Rhino.DocObjects.InstanceObject;
                    // Passing true also expands nested blocks. The pieces array and the transform
                    // array line up index by index.
                    instance.Explode(true, out var rhinoObj, out ObjectAttributes[] attribus, out Transform[] ts);
                    // id counts every exploded piece, not only dots, so it stays aligned with ts.
                    // For pieces [curve, dot, dot], the dots use ts[1] and ts[2].
                    int id = 0;
                    foreach (var obj in rhinoObj)
                    {
                        bool isset = obj.Geometry.ObjectType == ObjectType.TextDot;
                        if (isset)
                        {
                            // The piece's geometry is transformed in place before it is collected,
                            // so its Point reflects the instance's placement.
                            obj.Geometry.Transform(ts[id]);
                            dots.Add(obj.Geometry as Rhino.Geometry.TextDot);
                        }
                        id++;
                    }
                }
            }
            // CntDot replaces pts and txtdId through ref. When no dot was found, it returns null
            // and both lists stay empty as created above.
            txt = CntDot(dots, ref pts, ref txtdId);
            DA.SetDataList(0, pts.Select(p => new Grasshopper.Kernel.Types.GH_Point(p)));
            DA.SetDataList(1, txt);
            DA.SetDataList(2, txtdId);

            // With the switch on, each solve schedules the next one 10 ms later, which makes a
            // polling loop that picks up changes in the Rhino document.
            if (isSwitch)
            {
                GH_Document doc = OnPingDocument();
                // OnPingDocument returns null when the component belongs to no document, and then
                // nothing is scheduled.
                if (doc != null)
                    doc.ScheduleSolution(10, OnScheduledSolution);
            }
        }
        /// <summary>
        /// Splits text dots into their texts, points and secondary texts.
        /// </summary>
        /// <param name="textDots"></param>
        /// <param name="pts"></param>
        /// <param name="txtdId"></param>
        private List<string> CntDot(IEnumerable<Rhino.Geometry.TextDot> textDots, ref List<Point3d> pts, ref List<string> txtdId)
        {
            int count;
            if (textDots == null || textDots.Count() == 0)
            {
                return null;
            }
            count = textDots.Count();
            List<Point3d> points = new List<Point3d>(count);
            List<string> text = new List<string>(count);
            List<string> ids = new List<string>(count);
            foreach (Rhino.Geometry.TextDot dot in textDots)
            {
                text.Add(dot.Text);
                points.Add(dot.Point);
                ids.Add(dot.SecondaryText);
            }
            // The ref parameters are given new lists, so anything the caller's lists held before
            // is dropped.
            pts = points;
            txtdId = ids;
            return text;
        }
        private void OnScheduledSolution(GH_Document doc)
        {
            // Passing false marks the component expired without starting a solution itself; the
            // scheduled solution that calls this then recomputes it.
            ExpireSolution(false);
        }
        /// <summary>
        /// pa needs at least six entries, in the same layout as the text lists: component, two
        /// inputs, then three outputs.
        /// </summary>
        public void UpdateParam(List<string> pa)
        {
            Description = pa[0];
            Params.Input[0].Description = pa[1];
            Params.Input[1].Description = pa[2];
            Params.Output[0].Description = pa[3];
            Params.Output[1].Description = pa[4];
            Params.Output[2].Description = pa[5];
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                Bitmap bitmap = Properties.Resources.B3_05;
                return bitmap;
            }
        }
        /// <summary>
        /// Gets the Exposure of the component.
        /// </summary>
        public override GH_Exposure Exposure
        {
            // Tertiary places the component in the third group of its subcategory panel.
            get { return GH_Exposure.tertiary; }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            // Grasshopper uses this Guid to recognise the component in saved files, so changing it
            // breaks existing definitions.
            get { return new Guid("{34D300ED-BC49-4235-86BD-951896646527}"); }
        }

        static Explode_Dot()
        {
            #region buble

            // This follows the same six-slot layout as ChineseTexts and UpdateParam.
            EnglishTexts = new List<string>()
        {
            "Break down the plan as rhino Original text (limited to textdot)",

            "Original COL will be disassembled as text Guid",

            "Except",

            "This is the output text point",
            "This is the output scale name",
            "This is the output Id",
        };
            ChineseTexts = new List<string>()
        {
            "网格",
            "炸开段落原始文字（限文本点）",
            "Rhino原始text的guid",
            "炸开结果-文字坐标点",
            "炸开结果-文字内容",
            "炸开结果-文字Id",
        };

            #endregion
        }
    }
}
