/*
 * Reads one text item and a boolean flag, optionally passes the text through
 * LanlalorString.DeleteNullChar, and outputs the value of each match from
 * LanlalorString.PickEnglish as a text list. SolveInstance handles Grasshopper data access and
 * hands the string work to PickEnglishMethod, which uses no component state and can be called on
 * its own. UpdateParam replaces the component and parameter descriptions from a caller-supplied
 * list.
 */
using System;
using System.Collections.Generic;
using Rhino.Geometry;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using System.Text.RegularExpressions;
using Lanlalor.Data;

namespace BriviMex
{
    /// <summary>
    /// Grasshopper component that returns every match of LanlalorString.PickEnglish in the input
    /// text, as one list of strings per solve.
    /// </summary>
    public class PickEnglish : GH_Component, ILanlalorUpdataInterface
    {
        /// <summary>
        /// コンストラクターにはPluginInforの値をそのまま入力し、実装してください。
        /// すでに使っているGUIDは使用しないでください。
        /// </summary>
        public PickEnglish() : base("PickEnglish", "PickEnglish", "文字列から英数字のみ削除します", "", "Lanlalor")
        {
        }

        /// <summary>
        /// インプットのパラメーターの名前、説明を設定します。
        /// </summary>
        /// <param name="pManager">インプットパラメーター</param>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("text", "text", "文字列", GH_ParamAccess.item);
            // Because of the false default, an unconnected flag input still supplies a value, so
            // the text input is what normally decides whether a solve runs.
            pManager.AddBooleanParameter("回車削除", "回車削除", "回車を削除するかどうか", GH_ParamAccess.item, false);
        }
        /// <summary>
        /// アウトプットのパラメーターの名前、説明を設定します。
        /// </summary>
        /// <param name="pManager">アウトプットパラメーター</param>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("文字列", "文字列", "文字列の英語", GH_ParamAccess.list);
        }
        /// <summary>
        /// SolveInstanceをオーバーライドして使ってください。
        /// </summary>
        /// <param name="DA">IGH_DataAccess</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string text = null;
            bool delete = false;

            // GetData returns false when an input has no usable data, and returning here sets no
            // output for this solve.
            if (!DA.GetData(0, ref text))
                return;

            if (!DA.GetData(1, ref delete))
                return;

            if (text == null)
                return;

            // The output is a list, so a single text item can produce zero, one or many strings.
            List<string> eng = PickEnglishMethod(text,delete);

            DA.SetDataList(0, eng);

        }
        /// <summary>
        /// 英語を取得します
        /// </summary>
        /// <param name="text">文字列</param>
        /// <returns></returns>
        public List<string> PickEnglishMethod(string text,bool delete)
        {
            // Matching runs on the modified text, so the flag can change which matches are found.
            if (delete) text = LanlalorString.DeleteNullChar(text);

            var eng = new List<string>();
            // Matches are collected in the order the regex finds them, duplicates included, and
            // text with no match gives an empty list rather than null.
            foreach (Match match in LanlalorString.PickEnglish(text))
                eng.Add(match.Value);

            return eng;
        }

        /// <summary>
        /// UpdateParamをオーバーライドしてパラメーターの説明を更新してください
        /// </summary>
        /// <param name="pa">パラメーターの説明を格納したリスト</param>
        public void UpdateParam(List<string> pa)
        {
            // pa must hold at least four entries in this order: component, text input, flag input,
            // output; a shorter list throws ArgumentOutOfRangeException after the earlier
            // assignments have already been applied.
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
                return global::BriviMex.Properties.Resources.WSN5UUcLsK();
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
            // Saved definitions find this component again by this GUID, so it must stay unchanged
            // and differ from every other component's GUID.
            get { return new Guid(@"a8fb22ab-f5e4-4ec7-8ddb-38b558145f19"); }
        }
    }
}
