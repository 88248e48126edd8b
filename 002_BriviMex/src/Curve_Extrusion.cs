/*
 * Grasshopper component that extrudes a planar curve into a Brep along its plane normal,
 * optionally to both sides. SolveInstance reads the curve, height and cap flag, drops missing or
 * non-planar curves, and stores each result in the instance list that BakeGeometry reads;
 * BeforeSolveInstance empties that list at the start of each solution. Two context-menu toggles
 * kept in the component's value table choose how baking works and whether the height is applied to
 * both sides. Each toggle records an undo step and reruns the solution. Descriptions and tooltips
 * come from one of two parallel seven-entry text lists.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Grasshopper.Kernel;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino;

namespace BriviMex
{
    public partial class Curve_Extrusion : GH_Component, ILanlalorUpdataInterface
    {
        /// <summary>
        /// Each Curve_Extrusion instance adds to and clears only its own list.
        /// </summary>
        List<Extrusion> extrusions = new List<Extrusion>();
        /// <summary>
        /// Static, so it is read from the active Rhino document once, when the type is first
        /// initialized, and is shared by all instances.
        /// </summary>
        static double tolerance = RhinoDoc.ActiveDoc.ModelAbsoluteTolerance;
        /// <summary>
        /// Index order matches texts: 0 for the component, 1 to 3 for the inputs, 4 for the output,
        /// and 5 and 6 for the menu tooltips.
        /// </summary>
        static List<string> alternateTexts = new List<string>()
        {
            "Extrudes a planar curve along the normal of its plane",
            "Planar curve",
            "Height of the extrusion",
            "Close the ends of the extrusion",
            "Resulting extrusion",
            "Bake the results as extrusion objects",
            "Extrude to both sides of the curve",
        };
        static List<string> texts = new List<string>()
        {
            "Extrude a planar curve along its plane normal",
            "Curve to extrude",
            "Extrusion amount",
            "Cap the extrusion",
            "Extrusion",
            "Bake as extrusion objects",
            "Extrude symmetrically on both sides",
        };
        /// <summary>
        /// UpdateParam and the menu tooltips index into this list up to entry 6, so it must keep at
        /// least seven entries.
        /// </summary>
        List<string> currentTexts = DataInteractionClass.DisplayChinese(texts, alternateTexts);

        public Curve_Extrusion() : base("Curve_Extrusion", "Curve_Extrusion", texts[0], "Lanlalor", "Surface")
        {
            // Replaces the descriptions given to base and to the param registrations with entries
            // from the selected list.
            UpdateParam(currentTexts);
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve to extrude", "c", texts[1], GH_ParamAccess.item);
            pManager.AddNumberParameter("Extrusion amount", "A", texts[2], GH_ParamAccess.item);
            // SolveInstance reads this third input into cap, which decides whether the extrusion's
            // ends are closed; it defaults to true.
            pManager.AddBooleanParameter("Amount is double-sided", "c", texts[3], GH_ParamAccess.item, true);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("Extrusion", "E", texts[4], GH_ParamAccess.item);
        }

        // main computation for the component, uses DA.Getdata() and DA.SetData()
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            bool cap = true;
            Curve crv = null;
            double extAmount = 2;
            Plane p;
            Extrusion extrusion;
            bool roundingAmount;
            bool crvPlanar;
            Vector3d planarization_vector;

            // If any input fails to collect, the solve ends with no output and nothing is added to
            // the list.
            if (!DA.GetData(0, ref crv)) return;
            if (!DA.GetData(1, ref extAmount)) return;
            if (!DA.GetData(2, ref cap)) return;

            // A null curve counts as non-planar, so the code below never works on null.
            if (crv == null) crvPlanar = false;
            else crvPlanar = crv.IsPlanar(tolerance);
            if (!crvPlanar) return;

            crv.TryGetPlane(out p);
            // Double-sided mode comes from the menu toggle, not from an input, and is off by
            // default.
            roundingAmount = GetValue(GlobalVariables.roundingAmountBool, false);

            if (roundingAmount)
            {
                // Example: with an amount of 3, the curve copy moves 3 units along -ZAxis of its
                // plane, and the height becomes 6 starting from that lowered position.
                planarization_vector = (-1 * p.ZAxis) * extAmount;
                extAmount = 2 * extAmount;
                // This moves a copy of the curve returned by GetData, so the input's curve stays
                // in place and every later use of crv in this solve sees the shifted position.
                crv = crv.DuplicateCurve();
                crv.Translate(planarization_vector);
            }

            // This check runs after the optional move, so it tests the curve that is actually
            // extruded.
            if (!crv.IsValid) return;

            extrusion = Extrusion.Create(crv, extAmount, cap);

            // This adds to the instance's list that BakeGeometry reads. BeforeSolveInstance
            // clears the list, so it holds only the results of the latest solution.
            this.extrusions.Add(extrusion);

            DA.SetData(0, extrusion);
        }

        public override void BakeGeometry(RhinoDoc doc, ObjectAttributes att, List<Guid> obj_ids)
        {
            // The default is true, so a new component bakes extrusion objects until the menu
            // toggle turns this off.
            bool baked = GetValue(GlobalVariables.bakedBool, true);

            if (baked)
            {
                if (extrusions == null || extrusions.Count == 0) return;

                // Each stored extrusion becomes its own document object with the caller's
                // attributes; the returned ids stay in this local list.
                List<Guid> extrusion_guids = extrusions.Select(o => doc.Objects.AddExtrusion(o, att)).ToList();
            }
            else
            {
                // Falls back to Grasshopper's default baking of the output data.
                base.BakeGeometry(doc, att, obj_ids);
            }
        }
        protected override void BeforeSolveInstance()
        {
            extrusions.Clear();
        }

        protected override void ValuesChanged()
        {
            // Keeps the label under the component in step with the bake toggle.
            bool baked = GetValue(GlobalVariables.bakedBool, true);

            if (baked)
            {
                Message = "Extrusion";
            }
            else
            {
                Message = GlobalVariables.noOutputMessage;
            }
        }
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            base.AppendAdditionalComponentMenuItems(menu);

            // The check mark shows the stored value, using the same default as ValuesChanged.
            ToolStripMenuItem item = Menu_AppendItem(menu, "Bake as extrusion", BakedClicked, true, GetValue(GlobalVariables.bakedBool, true));
            item.ToolTipText = currentTexts[5];

            item = Menu_AppendItem(menu, GlobalVariables.roundingAmountBool, RoundingAmountClicked, true, GetValue(GlobalVariables.roundingAmountBool, false));
            item.ToolTipText = currentTexts[6];
        }
        private void BakedClicked(Object sender, EventArgs e)
        {
            // The undo label is chosen from the value before it is flipped.
            bool item = GetValue(GlobalVariables.bakedBool, false);

            if (item)
            {
                RecordUndoEvent("Bake as extrusion");
            }
            else
            {
                RecordUndoEvent("Bake as extrusion = True");
            }

            SetValue(GlobalVariables.bakedBool, !GetValue(GlobalVariables.bakedBool, true));

            // Reruns the component so the output and Message follow the new state.
            ExpireSolution(true);
        }
        private void RoundingAmountClicked(Object sender, EventArgs e)
        {
            bool item = GetValue(GlobalVariables.roundingAmountBool, false);

            if (item)
            {
                RecordUndoEvent(GlobalVariables.roundingAmountBool);
            }
            else
            {
                RecordUndoEvent("Double-sided extrusion = True");
            }

            // Rerunning matters here because SolveInstance reads this flag to shift the curve and
            // double the height.
            SetValue(GlobalVariables.roundingAmountBool, !GetValue(GlobalVariables.roundingAmountBool, false));

            ExpireSolution(true);
        }
        public void UpdateParam(List<string> pa)
        {
            // Reads entries 0 to 4. The param indexes must follow registration order: curve,
            // amount, cap, then the single output.
            Description = pa[0];

            Params.Input[0].Description = pa[1];
            Params.Input[1].Description = pa[2];
            Params.Input[2].Description = pa[3];

            Params.Output[0].Description = pa[4];
        }
        protected override System.Drawing.Bitmap Icon => BriviMex.Properties.Resources.ExtrusionIcon;
        public override GH_Exposure Exposure => GH_Exposure.tertiary;
        /// <summary>
        /// Grasshopper matches saved components by this fixed id, so it must not change.
        /// </summary>
        public override Guid ComponentGuid => new Guid("2e112685-1cf5-4e73-a7e0-7e9b28a8eb02");
    }
}
