/*
 * Grasshopper component that reads a domain plus minimum and maximum counts and outputs the list
 * built by LanlalorTools.CreateRandomCount. A stored "toolstayj" value, flipped from the context
 * menu, picks int or double generation and sets the message under the component. The flip records
 * an undo event and expires the solution so the output is recomputed. Description texts come from
 * ActiveTexts, built from the two text lists, and are written onto the component and its
 * parameters in the constructor.
 */
using Rhino.Geometry;

using Grasshopper.Kernel;
using GH_IO.Serialization;

using Lanlalor.Tools;

using System;
using System.Collections.Generic;
using System.Drawing;


using System.Windows.Forms;

namespace BriviMex
{
    public partial class Random_Int : GH_Component, ILanlalorUpdataInterface
    {
        /// <summary>
        /// Every entry is empty; its indices line up with PrimaryTexts.
        /// </summary>
        private static List<string> SecondaryTexts = new List<string>
        {
            "",
            "",
            "",
            "",
            "",
            "",
            ""
        };

        /// <summary>
        /// Index layout: 0 component description, 1–3 input descriptions, 4 output description, 5
        /// help addition, 6 menu tooltip.
        /// </summary>
        private static List<string> PrimaryTexts = new List<string>
        {
            "",
            "ドメインを入力",
            "最低CountをInt",
            "最大CountをInt",
            "生成されたランダム数値Data.",
            "",
            ""
        };

        /// <summary>
        /// Instance field initializers run before the constructor body, so ActiveTexts is ready
        /// when UpdateParam is called below.
        /// </summary>
        private List<string> ActiveTexts = DataInteractionClass.DisplayChinese(PrimaryTexts, SecondaryTexts);

        public Random_Int() : base("Random_Int", "Random_Int", "ドメインから重複しないランダム数値を生成", "Lanlalor", "List")
        {
            // Replaces the description passed to base, and the parameter descriptions given at
            // registration, with the ActiveTexts entries.
            UpdateParam(ActiveTexts);
        }

        #region コンポーネント解説

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // 入力
            pManager.AddIntervalParameter("domain", "D", PrimaryTexts[1], GH_ParamAccess.item, new Interval(0, 20));
            // Both counts default to 2.
            pManager.AddIntegerParameter("countmin", "CMI", PrimaryTexts[2], GH_ParamAccess.item, 2);
            pManager.AddIntegerParameter("countmax", "CMA", PrimaryTexts[3], GH_ParamAccess.item, 2);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("RandomNumber", "RN", PrimaryTexts[4], GH_ParamAccess.list);
        }

        #region 共通処理

        private void OnToolStayClicked(object sender, EventArgs e)
        {
            bool toolstayj = false;
            {
                // The undo label below is chosen from the value before it is flipped.
                toolstayj = GetValue("toolstayj", false);
            }
            if (toolstayj)
            {
                RecordUndoEvent("ToolStay:ON");
            }
            else
            {
                RecordUndoEvent("ToolStay:OFF");
            }
            {
                // The flip reads with a default of true, the same default that SolveInstance,
                // ValuesChanged and the menu checkmark use.
                SetValue("toolstayj", !GetValue("toolstayj", true));
            }
            {
                // Recomputes so the output switches between int and double lists.
                ExpireSolution(true);
            }
        }
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            ToolStripMenuItem item;
            {
                base.AppendAdditionalComponentMenuItems(menu);
            }
            // The checkmark shows the stored value, checked when it is unset.
            item = Menu_AppendItem(menu, "ToolStay", new EventHandler(OnToolStayClicked), true, GetValue("toolstayj", true));
            {
                item.ToolTipText = ActiveTexts[6];
            }
        }

        /// <summary>
        /// Runs after stored values change, keeping the message in step with the toggle.
        /// </summary>
        protected override void ValuesChanged()
        {
            if (GetValue("toolstayj", true))
            {
                this.Message = "ToolStay";
            }
            else
            {
                this.Message = "toolAutomatic";
            }
        }
        #endregion
        #endregion
        #region 追記情報

        /// <summary>
        /// Help text is the current Description followed by ActiveTexts[5].
        /// </summary>
        protected override string HelpDescription
        {
            get
            {
                //説明の追記文
                string helpText = this.Description + ActiveTexts[5];
                return helpText;
            }
        }

        /// <summary>
        /// pa needs at least five entries: index 0 for the component, 1–3 for inputs, 4 for the
        /// output.
        /// </summary>
        public void UpdateParam(List<string> pa)
        {
            //説明をパネルにOMします。
            base.Description = pa[0];
            //入力パラメータの説明をパネルにOMします。
            base.Params.Input[0].Description = pa[1];
            //入力パラメータの説明をパネルにOMします。
            base.Params.Input[1].Description = pa[2];
            //入力パラメータの説明をパネルにOMします。
            base.Params.Input[2].Description = pa[3];
            //出力パラメータの説明をパネルにOMします。
            base.Params.Output[0].Description = pa[4];
        }
        #endregion
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            //............int範囲[境界線の数字]からrandomを作る..............
            Interval domain = Interval.Unset; int countMin = 2, countMax = 2;
            {
                // If any input can't be read, the method returns without setting the output.
                if (!DA.GetData(0, ref domain)) return;
                // CountMin
                if (!DA.GetData(1, ref countMin)) return;
                // CountMax
                if (!DA.GetData(2, ref countMax)) return;
                // A countMin of 0 or less gives a null output list; countMax is not checked here.
                if (countMin <= 0)
                {
                    DA.SetDataList(0, null);
                    return;
                }
                // true, also the default when unset, gives ints; false gives doubles from the same
                // domain and counts.
                if (GetValue("toolstayj", true))
                {
                    DA.SetDataList(0, LanlalorTools.CreateRandomCount<int>(domain, countMin, countMax));
                }
                else
                {
                    DA.SetDataList(0, LanlalorTools.CreateRandomCount<double>(domain, countMin, countMax));
                }
            }
        }

        #region Other
        public override GH_Exposure Exposure
        {
            get
            {
                //表示場所の設定
                GH_Exposure exposure = GH_Exposure.secondary;
                return exposure;
            }
        }

        protected override Bitmap Icon
        {
            get
            {
                // アイコンの設定。
                Bitmap icon = BriviMex.Properties.Resources.wos5Kp99dK;
                return icon;
            }
        }
        /// <summary>
        /// Saved documents find this component by this Guid, so it must not change or collide with
        /// another.
        /// </summary>
        public override Guid ComponentGuid
        {
            get
            {
                //コンポーネントのID　絶対にIDかぶらせない！
                Guid id = new Guid("7C9CF1CB-7100-4C6D-8933-77C1A8D7D9E2");
                return id;
            }
        }
#endregion

    }
}
