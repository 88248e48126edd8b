/*
 * Grasshopper component that takes one list of curves, drops duplicates, and outputs the kept
 * curves and their original indices as trees under the input branch's path. A saved boolean option
 * picks the method. When it is on, curves are kept by exact geometry equality in a single scan.
 * When it is off, grouping is done by LanlalorCurve.DupGroup, or by DupGroupTask when the
 * component's UseTasks flag is set. The option is flipped from the context menu and shown in
 * Message. All display texts come from integer ids and from static lists that are filled before
 * any instance exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Lanlalor.Geometry;

namespace BriviMex
{
    public partial class DeleteDupCurve : GH_TaskCapableComponent<object>, ILanlalorUpdataInterface
    {
        private static List<string> AlternateTexts;
        private static List<string> ParamDescriptions;
        /// <summary>
        /// This initializer reads the two static lists, which the static constructor has already
        /// filled before any instance is created.
        /// </summary>
        private List<string> ActiveTexts = DataInteractionClass.DisplayChinese(AlternateTexts, ParamDescriptions);

        /// <summary>
        /// The description passed here is replaced by UpdateParam with ActiveTexts[0].
        /// </summary>
        public DeleteDupCurve() : base("DeleteDupCurve", "DeleteDupCurve", AlternateTexts[0], "Lanlalor", "Curve")
        {
            // This is safe only because the base constructor has already registered the one input
            // and two outputs that UpdateParam indexes.
            UpdateParam(ActiveTexts);
        }

        static DeleteDupCurve()
        {
            AlternateTexts = new List<string>
            {
                GetResourceString(29620),
                GetResourceString(29638),
                GetResourceString(29662),
                GetResourceString(29682),
                GetResourceString(29712),
                GetResourceString(29768)
            };
            ParamDescriptions = new List<string>
            {
                GetResourceString(29848),
                GetResourceString(10304),
                GetResourceString(29900),
                GetResourceString(10378),
                GetResourceString(29946),
                GetResourceString(30098)
            };
        }

        /// <summary>
        /// Every parameter name, menu label, value key and the component Guid are looked up by id
        /// through here.
        /// </summary>
        internal static string GetResourceString(int id)
        {
            return StringTable.Default.p3FUn4AA20(id);
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter(GetResourceString(78), GetResourceString(92), ParamDescriptions[1], GH_ParamAccess.list);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter(GetResourceString(78), GetResourceString(92), ParamDescriptions[2], GH_ParamAccess.tree);
            pManager.AddIntegerParameter(GetResourceString(9796), GetResourceString(9810), ParamDescriptions[3], GH_ParamAccess.tree);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // This component queues no tasks in the pre-solve pass, so all work happens in the
            // normal pass.
            if (InPreSolve == true) { return; }

            // The output trees are placed under this input path, so results stay aligned with
            // their source branch.
            var path = DA.ParameterTargetPath(0);
            var curveTree = new List<Curve>();

            bool noCurves;

            // A failed read and an empty list both end the solve and leave the outputs unset.
            if (!DA.GetDataList(0, curveTree))
            {
                noCurves = true;
            }
            else
            {
                noCurves = curveTree.Count == 0;
            }
            if (noCurves) { return; }

            // This value key, with default true, is shared by the menu item, the toggle handler
            // and ValuesChanged.
            bool useSimpleCheck = GetValue(GetResourceString(9816), true);
            bool useTasks = UseTasks;

            var dupList = new List<List<int>>();
            var newTree = new List<List<Curve>>();

            if (useSimpleCheck)
            {
                var result = new List<Curve>();
                var indexList = new List<int>();
                var index = 0;

                foreach (var cv in curveTree)
                {
                    // Each curve is compared against every curve kept so far, so the first
                    // occurrence wins and the cost grows quadratically. For example, with A, B, A'
                    // and C, where A' equals A, the kept curves are A, B and C, with indices 0, 1
                    // and 3.
                    var addFlag = !result.Any(o => Rhino.Geometry.GeometryBase.GeometryEquals(o, cv));

                    if (addFlag) { result.Add(cv); indexList.Add(index); }

                    index += 1;
                }

                // Simple mode always yields exactly one branch of curves and one branch of
                // indices.
                newTree.Add(result);
                dupList.Add(indexList);
            }
            else
            {
                // The called method fills dupList through ref with index groups that parallel the
                // returned curve groups.
                if (useTasks) { newTree = LanlalorCurve.DupGroupTask(curveTree, ref dupList); }
                else { newTree = LanlalorCurve.DupGroup(curveTree, ref dupList); }
            }

            DA.SetDataTree(0, Split_Curves.ListToTree_Components(newTree.Select(g => g.Select(c => new GH_Curve(c))), path));
            DA.SetDataTree(1, Split_Curves.ListToTree_Components(dupList.Select(g => g.Select(c => new GH_Number(c))), path));
        }

        protected override void AppendAdditionalComponentMenuItems(System.Windows.Forms.ToolStripDropDown menu)
        {
            base.AppendAdditionalComponentMenuItems(menu);

            // The checkmark shows the saved option, which defaults to on.
            System.Windows.Forms.ToolStripMenuItem menuItem = Menu_AppendItem(menu, GetResourceString(9832), ToggleOption_Click, true, GetValue(GetResourceString(9816), true));
            menuItem.ToolTipText = ActiveTexts[4];
        }
        private void ToggleOption_Click(object sender, EventArgs e)
        {
            bool currentValue = GetValue(GetResourceString(9816), false);

            if (currentValue)
            {
                // The undo label is chosen from the state before the flip, so undo restores that
                // state.
                RecordUndoEvent(GetResourceString(9868));
            }
            else
            {
                RecordUndoEvent(GetResourceString(9892));
            }

            SetValue(GetResourceString(9816), !GetValue(GetResourceString(9816), true));

            // Expiring with recompute makes the new option take effect at once.
            ExpireSolution(true);
        }
        #region メッセージ描画
        protected override void ValuesChanged()
        {
            // This runs when stored values change, so the Message text follows every toggle and
            // undo.
            bool currentValue = GetValue(GetResourceString(9816), true);

            if (currentValue == true)
            {
                Message = GetResourceString(9816);
            }
            else
            {
                Message = GetResourceString(9914);
            }
        }
        #endregion
        #region アップデータ
        /// <summary>
        /// pa must have at least four entries, because its first four entries are copied into the
        /// component and parameter descriptions.
        /// </summary>
        public void UpdateParam(List<string> pa)
        {
            Description = pa[0];
            Params.Input[0].Description = pa[1];
            Params.Output[0].Description = pa[2];
            Params.Output[1].Description = pa[3];
        }
        #endregion
        #region 共通設定項目
        protected override string HelpDescription
        {
            get
            {
                // The help text is the current description followed by the sixth active text.
                string tooltip = base.Description + ActiveTexts[5];

                return tooltip;
            }
        }
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                System.Drawing.Bitmap icon = BriviMex.Properties.Resources.StbH666WpO;

                return icon;
            }
        }
        public override GH_Exposure Exposure
        {
            get
            {
                GH_Exposure exposure = GH_Exposure.tertiary;

                return exposure;
            }
        }
        public override Guid ComponentGuid
        {
            get
            {
                // The Guid string must not change, or saved definitions will no longer find this
                // component.
                Guid componentGuid = new Guid(GetResourceString(29544));

                return componentGuid;
            }
        }
        #endregion //共通
    }
}
