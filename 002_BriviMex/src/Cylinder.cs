/*
 * Builds a cylinder as a Rhino extrusion from a plane, a radius, a length and a capping flag, and
 * keeps each result so it can be baked directly. Each solution begins in BeforeSolveInstance by
 * clearing this instance's extrusion cache, and each SolveInstance iteration then appends its
 * extrusion. BakeGeometry writes that cache into the Rhino document or falls back to the base
 * bake, depending on a stored toggle that the context menu flips. A second toggle makes the
 * cylinder extend the given length to both sides of the plane. Display texts come from a string
 * table through LookupText and two static lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Collections;
using Rhino.Geometry;
using Rhino.Geometry.Collections;
using Rhino.DocObjects;
using System.Drawing;
using Grasshopper.Kernel.Parameters;

namespace BriviMex
{
    public partial class Cylinder : GH_Component, ILanlalorUpdataInterface
    {
        /// <summary>
        /// Holds every extrusion made since the last BeforeSolveInstance, one per iteration, so a
        /// bake writes all results of the latest solution.
        /// </summary>
        private List<Extrusion> ExtrusionCache = new List<Extrusion>();
        private static List<string> AlternateTexts;
        private static List<string> Texts;
        /// <summary>
        /// Needs at least eight entries: UpdateParam reads indices 0 to 5 and the menu tooltips
        /// read 6 and 7; the static constructor has filled both source lists before this
        /// initializer runs.
        /// </summary>
        private List<string> MenuTooltips = DataInteractionClass.DisplayChinese(Texts, AlternateTexts);

        /// <summary>
        /// Texts[0] is usable here because the static constructor runs before any instance is
        /// built.
        /// </summary>
        public Cylinder() : base("Cylinder", "Cylinder", Texts[0], "Lanlalor", "Surface")
        {
            // Runs after the base constructor has registered the parameters, so the four inputs
            // and one output indexed in UpdateParam already exist.
            UpdateParam(MenuTooltips);
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddPlaneParameter(LookupText(134), LookupText(148), Texts[1], GH_ParamAccess.item, Plane.WorldXY);
            pManager.AddNumberParameter(LookupText(5780), LookupText(4918), Texts[2], GH_ParamAccess.item, 1d);
            pManager.AddNumberParameter(LookupText(8844), LookupText(8860), Texts[3], GH_ParamAccess.item, 2d);

            pManager.AddBooleanParameter(LookupText(2730), LookupText(92), Texts[4], GH_ParamAccess.item, true);

            pManager.HideParameter(0);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter(LookupText(18072), LookupText(92), Texts[5], GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            bool capped = true;
            Plane base_plane = Plane.WorldXY;
            var radius = 1.0;
            var length = 2.0;
            // If any input can't be read, the method returns without setting output or caching
            // anything.
            if (!DA.GetData(0, ref base_plane) || !DA.GetData(1, ref radius) || !DA.GetData(2, ref length) || !DA.GetData(3, ref capped))
                return;

            // When this toggle is on, the cylinder spans the length on both sides of the plane:
            // with WorldXY and length 2, the origin moves to (0,0,-2) and the length becomes 4,
            // covering z from -2 to 2.
            bool centered = GetValue(LookupText(8888), false);
            if (centered)
            {
                Vector3d dir = base_plane.ZAxis;
                Point3d pt = base_plane.Origin;
                Point3d tmp = -1.0 * dir * length + pt;
                base_plane.Origin = tmp;
                length = 2.0 * length;
            }

            var circle = new Circle(base_plane, radius);

            var cylinder = new Rhino.Geometry.Cylinder(circle, length);
            var valid = cylinder.IsValid;
            // An invalid cylinder leaves the output unset and adds nothing to the cache.
            if (!valid)
                return;
            // The same flag caps both the bottom and the top, so the result is either closed at
            // both ends or open at both.
            var geo = Extrusion.CreateCylinderExtrusion(cylinder, capped, capped);

            ExtrusionCache.Add(geo);

            DA.SetData(0, geo);
        }

        /// <summary>
        /// bake geometry to the model document
        /// </summary>
        /// <param name="doc">the rhino model document</param>
        /// <param name="att">the attribute info for the model layers</param>
        /// <param name="obj_ids">the bake object id</param>
        public override void BakeGeometry(RhinoDoc doc, ObjectAttributes att, List<Guid> obj_ids)
        {
            var objs = doc.Objects;
            // With the toggle on, the cached extrusions are added directly with the given
            // attributes; with it off, the base component bakes its outputs.
            bool bakeOrignin = GetValue(LookupText(8900), true);
            if (bakeOrignin)
            {
                // An empty cache bakes nothing, and in that case the base bake is not used either.
                if (ExtrusionCache == null || ExtrusionCache.Count == 0)
                    return;
                // The new object ids are added to the list the caller passed in, when it passes one.
                var ids = ExtrusionCache.Select(o => objs.AddExtrusion(o, att)).ToList();
                obj_ids?.AddRange(ids);
            }
            else
                base.BakeGeometry(doc,att,obj_ids);
        }

        protected override void BeforeSolveInstance()
        {
            // Clearing here keeps results from earlier solutions out of the next bake.
            ExtrusionCache.Clear();
        }

        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            base.AppendAdditionalComponentMenuItems(menu);

            // The check state of each item shows the current stored value, using the same defaults
            // that BakeGeometry and SolveInstance use.
            var mu2menu = Menu_AppendItem(menu, LookupText(8942), OnOriginBakeClicked, true, GetValue(LookupText(8900), true));
            mu2menu.ToolTipText = MenuTooltips[6];
            var rh2menu = Menu_AppendItem(menu, LookupText(8888), OnCenteredModeClicked, true, GetValue(LookupText(8888), false));
            rh2menu.ToolTipText = MenuTooltips[7];
        }

        private void OnOriginBakeClicked(Object sender, EventArgs e)
        {
            // The undo record is made before the value changes, so undoing restores the previous
            // setting; its name is chosen from the current value.
            if (GetValue(LookupText(8900), false))
                RecordUndoEvent(LookupText(8942));
            else
                RecordUndoEvent(LookupText(8974));
            SetValue(LookupText(8900),!GetValue(LookupText(8900), true));
            // Expiring the solution reruns the component so the toggle takes effect.
            ExpireSolution(true);
            return;
        }

        private void OnCenteredModeClicked(Object sender, EventArgs e)
        {
            if (GetValue(LookupText(8888), false))
                RecordUndoEvent(LookupText(8888));
            else
                RecordUndoEvent(LookupText(8996));
            // Flips the stored value; SolveInstance reads it on the rerun triggered next and moves
            // the plane origin accordingly.
            SetValue(LookupText(8888), !GetValue(LookupText(8888), false));
            ExpireSolution(true);
        }

        protected override void ValuesChanged()
        {
            // The message shown on the component reflects the bake toggle, not the second toggle.
            var direction = GetValue(LookupText(8900), true);
            if (direction)
                Message = LookupText(8866);
            else
               Message = LookupText(8930);
        }

        /// <summary>
        /// Maps pa[0] to the component description, pa[1] to pa[4] to the four inputs in order, and
        /// pa[5] to the output.
        /// </summary>
        public void UpdateParam(List<string> pa)
        {
            this.Description = pa[0];
            (Params.Input[0] as IGH_InstanceDescription).Description = pa[1];
            (Params.Input[1] as IGH_InstanceDescription).Description = pa[2];
            (Params.Input[2] as IGH_InstanceDescription).Description = pa[3];
            (Params.Input[3] as IGH_InstanceDescription).Description = pa[4];
            (Params.Output[0] as IGH_InstanceDescription).Description = pa[5];
        }

        protected override System.Drawing.Bitmap Icon => BriviMex.Properties.Resources.vWEwz9j4Yp();

        public override GH_Exposure Exposure => GH_Exposure.tertiary;

        public override Guid ComponentGuid => new Guid(LookupText(18092));

        /// <summary>
        /// The description lists are static and shared by every instance; the cache is each
        /// instance's own, so one instance's solution leaves the others' cache alone.
        /// </summary>
        static Cylinder()
        {
            List<string> alternateTexts = new List<string>();
            alternateTexts.Add(LookupText(18168));
            alternateTexts.Add(LookupText(18184));
            alternateTexts.Add(LookupText(18196));
            alternateTexts.Add(LookupText(18212));
            alternateTexts.Add(LookupText(18228));
            alternateTexts.Add(LookupText(18266));
            alternateTexts.Add(LookupText(18282));
            alternateTexts.Add(LookupText(18344));
            AlternateTexts = alternateTexts;
            List<string> texts = new List<string>();
            texts.Add(LookupText(18374));
            texts.Add(LookupText(18414));
            texts.Add(LookupText(18438));
            texts.Add(LookupText(18472));
            texts.Add(LookupText(18508));
            texts.Add(LookupText(18574));
            texts.Add(LookupText(9466));
            texts.Add(LookupText(18614));
            Texts = texts;
        }
        /// <summary>
        /// Static, so it can serve the static constructor and the base constructor arguments before
        /// any instance exists.
        /// </summary>
        internal static string LookupText(int id) { return StringTable.Default.p3FUn4AA20(id); }
    }
}
