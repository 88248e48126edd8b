/*
 * Takes a text item and a flag, optionally runs the text through LanlalorString.DeleteNullChar,
 * and outputs each match of LanlalorString.PickNumber as a string, without parsing it into a
 * number. SolveInstance retrieves the inputs and stops early on missing data, while
 * PickNumberMethod does the extraction without touching component state. UpdateParam lets a caller
 * overwrite the four descriptions from a list.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using System.Text.RegularExpressions;
using Lanlalor.Data;

namespace BriviMex
{
    /// <summary>
    /// Grasshopper component that returns every match of LanlalorString.PickNumber in the input
    /// text, as strings rather than parsed numbers.
    /// </summary>
    public class PickNumber : GH_Component, ILanlalorUpdataInterface
    {
        /// <summary>
        /// コンストラクターにはPluginInforの値をそのまま入力し、実装してください。
        /// すでに使っているGUIDは使用しないでください。
        /// </summary>
        public PickNumber() : base("PickNumber", "PickNumber", "文字列から数字のみ抽出します", "", "Lanlalor")
        {
        }

        /// <summary>
        /// インプットのパラメーターの名前、説明を設定します。
        /// </summary>
        /// <param name="pManager">インプットパラメーター</param>

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("text", "text", "文字列", GH_ParamAccess.item);
            // With a default of false, the flag always has a value when nothing is connected, so a
            // solve is normally gated only by the text input.
            pManager.AddBooleanParameter("回車削除", "回車削除", "回車を削除するかどうか", GH_ParamAccess.item, false);

        }
        /// <summary>
        /// アウトプットのパラメーターの名前、説明を設定します。
        /// </summary>
        /// <param name="pManager">アウトプットパラメーター</param>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("整数", "整数", "整数", GH_ParamAccess.list);
        }
        /// <summary>
        /// SolveInstanceをオーバーライドして使ってください。
        /// </summary>
        /// <param name="DA">IGH_DataAccess</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string text = null;
            bool delete = false;

            // A failed GetData means the input has no data, and the early return leaves the output
            // empty for this solve.
            if (!DA.GetData(0, ref text))
                return;

            if (!DA.GetData(1, ref delete))
                return;

            // This guards against a successful retrieval that still produced no string.
            if (text == null)
                return;

            List<string> data = PickNumberMethod(text, delete);

            DA.SetDataList(0, data);

        }

        /// <summary>
        /// 整数を取得します
        /// </summary>
        /// <param name="text">文字列</param>
        /// <returns></returns>
        public List<string> PickNumberMethod(string text, bool delete)
        {
            // DeleteNullChar is applied before matching, so the flag affects what PickNumber sees.
            if (delete) text = LanlalorString.DeleteNullChar(text);

            var data = new List<string>();
            // Each match's Value is copied as text in match order. For example, a match "007"
            // stays "007" and is not reduced to 7. No matches gives an empty list.
            foreach(Match d in LanlalorString.PickNumber(text))
                data.Add(d.Value);

            return data;
        }

        /// <summary>
        /// UpdateParamをオーバーライドしてパラメーターの説明を更新してください
        /// </summary>
        /// <param name="pa">パラメーターの説明を格納したリスト</param>
        public void UpdateParam(List<string> pa)
        {
            // Indexes 0 to 3 map to the component description, the text input, the flag input and
            // the output. A list with fewer than four entries throws partway through.
            Description = pa[0];
            Params.Input[0].Description = pa[1];
            Params.Input[1].Description = pa[2];
            Params.Output[0].Description = pa[3];
        }
        /// <summary>
        /// コンポーネントのアイコン、チュートリアル、バビットを作成してリソースからインポートして使用してください。
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return global::BriviMex.Properties.Resources.Uqd5pv5eBl();
            }
        }
        /// <summary>
        /// コンポーネントの場所の設定
        /// 常にコンポーネント表示される場合は、GH_Exposure.primary を設定してください
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.primary;

        /// <summary>
        /// コンポーネント固有のGUIDの設定
        /// </summary>
        public override Guid ComponentGuid
        {
            // Grasshopper uses this GUID to match saved definitions to the component, so changing
            // it breaks existing files.
            get { return new Guid(@"d90b4fce-a345-4709-8efd-ef0503a7cdf3"); }
        }
    }
}
