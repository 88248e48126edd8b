/*
 * A Grasshopper component that takes a list of geometry and either removes duplicates or groups
 * them, depending on a stored "启用" value. That value defaults to true. It is flipped from the
 * context menu, which records an undo step and re-solves. When enabled, LanlalorBrep.DeleteDup
 * yields one branch of geometry and one index list. When disabled, duplicates are grouped instead,
 * sequentially or through DupGroupTask when UseTasks is on. Both outputs are built as trees under
 * the input's target path.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Rhino.Geometry;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Lanlalor.Geometry;
using Rhino;
using System.Windows.Forms;

namespace BriviMex
{
    public partial class DeleteDupGeometry : GH_TaskCapableComponent<object>, ILanlalorUpdataInterface
    {
        /// <summary>
        /// The entries match Texts by index: 0 is the component description, 1 the input, 2 and 3
        /// the outputs, 4 the menu tooltip and 5 the name. Both lists must keep the same order and
        /// count.
        /// </summary>
        internal static List<string> AlternateTexts = new List<string>
        {
            "删除重复的几何体",
            "几何体",
            "去重后的几何体",
            "重复项的索引",
            "启用：删除重复项；停用：按重复分组",
            "删除重复几何体"
        };

        internal static List<string> Texts = new List<string>
        {
            "Delete duplicate geometry",
            "geo",
            "Geometry",
            "Integer",
            "Enabled: delete duplicates; disabled: group duplicates",
            "Delete duplicate geometry"
        };

        internal static List<string> LocalizedTexts = DataInteractionClass.DisplayChinese(Texts, AlternateTexts);

        /// <summary>
        /// Texts[5] becomes the display name and Texts[0] the description.
        /// </summary>
        public DeleteDupGeometry() : base(Texts[5], "DeleteDupGeometry", Texts[0], "Lanlalor", "Surface")
        {
            LocalizedTexts = DataInteractionClass.DisplayChinese(Texts, AlternateTexts);
            // UpdateParam indexes Input[0], Output[0] and Output[1], so the parameters must
            // already be registered by this point.
            UpdateParam(LocalizedTexts);
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGeometryParameter(0.ToString(), "o", Texts[1], GH_ParamAccess.list);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter(0.ToString(), "o", Texts[2], GH_ParamAccess.tree);
            pManager.AddIntegerParameter(1.ToString(), "i", Texts[3], GH_ParamAccess.tree);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // In the pre-solve pass nothing is computed; all the work happens when InPreSolve is
            // false.
            if (InPreSolve)
            {
                return;
            }
            // Output branches are built under this path, so each input branch keeps its own
            // sub-branches.
            GH_Path tempGHP = (DA.ParameterTargetPath(0));

            #region 建立输出容器

            var geoList = new List<GeometryBase>();
            // On a failed read or an empty list, the method returns without setting either output.
            if (!DA.GetDataList(0, geoList) || geoList.Count == 0)
            {
                return;
            }

            #endregion
            bool use_Tasks = UseTasks, isEnabled = this.GetValue("启用", true);

            var pIndices = new List<List<int>>();
            var dupGeo = new List<List<GeometryBase>>();
            // Enabled gives a single group; otherwise dupGeo and pIndices receive one sublist per
            // group.
            if (isEnabled)
            {
                var rep = new List<int>();
                var geo = LanlalorBrep.DeleteDup(geoList, ref rep);
                dupGeo.Add(geo);
                pIndices.Add(rep);
            }
            else if (!use_Tasks)
            {
                dupGeo = LanlalorBrep.DupGroup(geoList, ref pIndices);
            }
            else
            {
                dupGeo = LanlalorBrep.DupGroupTask(geoList, ref pIndices);
            }
            // Geometry and index lists are converted in parallel, so branch k of both outputs
            // describes the same group.
            DA.SetDataTree(0, Split_Curves.ListToTree_Components(dupGeo.Select(p => p.Select(t => GH_Convert.ToGeometricGoo(t))), tempGHP));
            DA.SetDataTree(1, Split_Curves.ListToTree_Components(pIndices.Select(t => t.Select(p => new GH_Number(p))), tempGHP));
        }

        #region  ContextualMenu
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            base.AppendAdditionalComponentMenuItems(menu);
            // The check mark reflects the stored value, defaulting to checked.
            ToolStripMenuItem item = Menu_AppendItem(menu, "删除重复项", C_run, true, this.GetValue("启用", true));
            item.ToolTipText = LocalizedTexts[4];
        }

        void C_run(object sender, EventArgs e)
        {
            bool zt = this.GetValue("启用", true);

            if (zt)
            {
                // The undo event is recorded before the value changes, so undo restores the
                // previous mode.
                this.RecordUndoEvent("禁用");
            }
            else
                this.RecordUndoEvent("启用");
            // After the toggle, ExpireSolution(true) recomputes the outputs with the new mode.
            this.SetValue("启用", !this.GetValue("启用", true));
            this.ExpireSolution(true);
        }

        public void UpdateParam(List<string> pa)
        {
            this.Description = pa[0];
            this.Params.Input[0].Description = pa[1];
            this.Params.Output[0].Description = pa[2];
            this.Params.Output[1].Description = pa[3];
        }
        /// <summary>
        /// Runs after SetValue, so the label under the component always shows the current mode.
        /// </summary>
        protected override void ValuesChanged()
        {
            bool zt = this.GetValue("启用", true);
            if (zt)
            {
                this.Message = "启用";
            }
            else
            {
                this.Message = "分组";
            }
        }

        #endregion
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return BriviMex.Properties.Resources.bbls03;
            }
        }
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.tertiary; }
        }
        public override Guid ComponentGuid
        {
            // This GUID must stay fixed so that saved definitions can still resolve this
            // component.
            get { return new Guid("{B3802ADB-0E34-41c7-AE3E-D82265019C7C}"); }

        }
    }
}
