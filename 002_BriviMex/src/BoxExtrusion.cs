/*
 * Grasshopper component that replaces a solid with an oriented box when the box matches it. The
 * box is aligned to the plane of the Brep's first face and fitted to the Brep's bounding box in
 * that plane. It is kept only if its volume differs from the Brep's by at most the tolerance times
 * the box's surface area. A switch stored in the component's values decides whether baking writes
 * the collected capped extrusions or falls back to the default bake. BeforeSolveInstance empties
 * the extrusion list before each run, so a bake sees only the latest solution's boxes.
 */
using Grasshopper.Kernel;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using BriviMex.Properties;
using System.Windows.Forms;
using Lanlalor;
using Rhino;
using Rhino.DocObjects;


namespace BriviMex
{
    public class BoxExtrusion : GH_Component, ILanlalorUpdataInterface
    {
        /// <summary>
        /// Filled by the static constructor; index 0 is the component description, 1 and 2 are the
        /// parameter descriptions and 3 is the menu tooltip.
        /// </summary>
        private static List<string> ParamDescriptions = new List<string>();

        private static List<string> ComponentTexts = new List<string>();

        /// <summary>
        /// Each instance keeps its own extrusion list, so a solve or bake in one instance leaves
        /// the others' extrusions alone.
        /// </summary>
        private List<Extrusion> extrusions = new List<Extrusion>();

        /// <summary>
        /// Read once, when the type is first used, from the active document, so later tolerance
        /// changes are not picked up.
        /// </summary>
        private static double Jingdu;

        /// <summary>
        /// Refers to the same static list as ParamDescriptions, not to a copy.
        /// </summary>
        private List<string> menuTexts = ParamDescriptions;

        /// <summary>
        /// Works only because the static constructor has already filled both lists; indices 0, 1
        /// and 3 must exist.
        /// </summary>
        public BoxExtrusion() : base(ComponentTexts[0], ComponentTexts[1], ParamDescriptions[0], "Lanlalor", ComponentTexts[3])
        {
        }

        #region 根据类的要求定制的进程面前的东西

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter(LookupString(17292), LookupString(7292), ParamDescriptions[1], GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddBoxParameter(LookupString(17292), LookupString(7292), ParamDescriptions[2], GH_ParamAccess.item);
        }

        #endregion

        #region 用来获得公共的变量的东西

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Brep geometry = null;
            if (!DA.GetData(0, ref geometry) || geometry is null)
            {
                return;
            }

            Rhino.Geometry.Collections.BrepFaceList bestFaces = geometry.Faces;
            BrepFace face = bestFaces[0];
            Plane plane;
            // A Brep whose faces are not all planar can still give a box here; the volume test
            // below decides whether it is kept.
            face.TryGetPlane(out plane);
            BoundingBox boundingBox = geometry.GetBoundingBox(plane);
            Box box = new Box(plane, boundingBox);

            // Checked before the volume test, so an invalid box never reaches the volume, the
            // output or the extrusion list.
            if (!box.IsValid)
            {
                return;
            }

            var volume_old = geometry.GetVolume();
            // Example: a 1×2×3 box has area 22, so with a tolerance of 0.001 the volumes may
            // differ by at most 0.022.
            var volume_new = box.ToBrep().GetVolume();
            // Written as a negated <= so a NaN volume difference is rejected. The tolerance is a
            // length, so the volume allowed is a skin of that thickness over the box's surface.
            if (!(Math.Abs(volume_old - volume_new) <= Jingdu * box.Area))
            {
                return;
            }

            DA.SetData(0, box);
            // The capped extrusion is kept for baking, alongside the box sent to the output.
            Extrusion extrusion = Extrusion.CreateBoxExtrusion(box, true);
            extrusions.Add(extrusion);
        }
        public override void BakeGeometry(RhinoDoc doc, ObjectAttributes att, List<Guid> obj_ids)
        {
            var a = GetValue(LookupString(8900), true);
            if (a)
            {
                // With nothing collected, nothing is added and obj_ids is left unchanged.
                if (!(extrusions is null || extrusions.Count == 0))
                {
                    // Each extrusion is added with the caller's attributes, and the new object ids
                    // are passed back to the caller.
                    var ids = extrusions.Select(o => doc.Objects.AddExtrusion(o, att)).ToList();
                    if (obj_ids != null)
                    {
                        obj_ids.AddRange(ids);
                    }
                }
            }

            else
            {
                base.BakeGeometry(doc, att, obj_ids);
            }
        }
        protected override void ValuesChanged()
        {
            // The flag defaults to true, so a new component starts in the extrusion-baking mode.
            var a = GetValue(LookupString(8900), true);

            if (a)
            {
                Message = LookupString(8866);
            }
            else
            {
                
                Message = LookupString(8930);
           }
        }

    

        #endregion

        #region 右键覆盖之实时应用

        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            base.AppendAdditionalComponentMenuItems(menu);
            // The check mark shows the stored flag.
            ToolStripMenuItem Realtime = Menu_AppendItem(menu, LookupString(8942), Realtimesss, true,
                GetValue(LookupString(8900), true));
            Realtime.ToolTipText = menuTexts[3];
        }

        /// <summary>
        /// Records an undo event, flips the stored flag and re-solves the component; the undo label
        /// depends on the flag's value before the flip.
        /// </summary>
        private void Realtimesss(object sender, EventArgs e)
        {
            var currentValue = this.GetValue(LookupString(8900), false);
            if (currentValue)
            {
                RecordUndoEvent(LookupString(8942));
            }
            else
            {
                RecordUndoEvent(LookupString(8974));
            }

            SetValue(LookupString(8900), !this.GetValue(LookupString(8900), true));
            ExpireSolution(true);
        }


        #endregion

        #region 每一次计算之前应清一下这个东西

        protected override void BeforeSolveInstance()
        {
            // Without this, every re-solve would append more extrusions and a bake would write
            // duplicates.
            extrusions.Clear();
        }

        #endregion

        #region ui的实时调整

        /// <summary>
        /// Expects at least three entries, in the same order as ParamDescriptions.
        /// </summary>
        public void UpdateParam(List<string> pa)
        {
            base.Description = pa[0];
            base.Params.Input[0].Description = pa[1];
            base.Params.Output[0].Description = pa[2];
        }

        #endregion

        protected override Bitmap Icon
        {
            get
            {
                var icon = Resources.GetBoxExtrusionIcon();
                return icon;
            }
        }

        public override GH_Exposure Exposure => GH_Exposure.tertiary;

        public override Guid ComponentGuid => new Guid(LookupString(17302));

        internal static string LookupString(int id)
        {
            return StringTable.Default.GetString(id);
        }

        static BoxExtrusion()
        {
            ParamDescriptions.Add(LookupString(17508));
            ParamDescriptions.Add(LookupString(17570));
            ParamDescriptions.Add(LookupString(17612));
            ParamDescriptions.Add(LookupString(9466));
            ComponentTexts.Add(LookupString(17378));
            ComponentTexts.Add(LookupString(17410));
            ComponentTexts.Add(LookupString(17428));
            ComponentTexts.Add(LookupString(17446));
            // Assumes a document is already open when the type is first used.
            Jingdu = RhinoDoc.ActiveDoc.ModelAbsoluteTolerance;
        }
    }
}
