/*
 * A Grasshopper component that tests each string in an input list for being numeric and outputs
 * one flag per entry plus the parsed numbers. SolveInstance reads the inputs and passes them to
 * ParseNumericStrings, which can first turn full-width characters into half-width ones.
 * UpdateParam replaces the component and parameter descriptions from a five-entry list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Lanlalor.Data;

using System.Windows.Forms;
using System.Drawing;
using System.Linq.Expressions;

namespace BriviMex {
    public class IsNumber : GH_Component, ILanlalorUpdataInterface {

        public static List<string> name = new List<string> {
            "Lanlalor-IsNumber",
            "Lanlalor_IsNumber_sp",
            "数値か判定 / Is Number",
            "Check whether the input is a number or not.",
            "数値判定",
        };

        /// <summary>
        /// Entries 0, 1, 3 and 4 become name, nickname, description and subcategory; the category
        /// is fixed as "Lanlalor".
        /// </summary>
        public IsNumber() : base(name[0], name[1], name[3], "Lanlalor", name[4]) { }

        protected override Bitmap Icon => BriviMex.Properties.Resources.Condition相当;
        public override GH_Exposure Exposure => GH_Exposure.primary;
        public override Guid ComponentGuid => new Guid("31aa12be-e86b-4fd8-9a09-1230a2080e48");

        // param description
        static List<string> desc = new List<string>{
            "数値判定\n文字が数値であるかどうかを判定します。",
            "文字リスト\n文字列のリストを入力します。",
            "全角文字を半角に変換\n入力された文字を全角から半角へ変換します。",
            "判定結果\nリストの順番と対応した、\n判定の結果を返します。\n数値である場合、\nTrueを返します。",
            "数値リスト\n変換後で数値であるものの数値リスト\nを返します。",
        };


        protected override void RegisterInputParams(GH_InputParamManager pManager) {
            pManager.AddTextParameter("Lanlalor-Text", "文字リスト", desc[1], GH_ParamAccess.list); //0
            pManager.AddBooleanParameter("Lanlalor-Half", "半角に変換する", desc[2], GH_ParamAccess.item, false); //1
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager) {
            pManager.AddBooleanParameter("Lanlalor-Result", "判定結果", desc[3], GH_ParamAccess.list); //0
            pManager.AddNumberParameter("Lanlalor-Result", "数値リスト", desc[4], GH_ParamAccess.list); //1
        }

        protected override void SolveInstance(IGH_DataAccess DA) {
            List<string> list = new List<string>();
            bool toHalfWidth = false;
            // If either input cannot be read, the method returns before any output is set.
            if (!DA.GetDataList<string>(0, list) || !DA.GetData<bool>(1, ref toHalfWidth)) {
                return;
            }
            if (list == null) {
                return;
            }
            // The flag list matches the input one-to-one, while rel holds only the values that
            // parsed.
            var result = ParseNumericStrings(list, toHalfWidth, out var rel);
            DA.SetDataList(0, result);
            DA.SetDataList(1, rel);
        }

        /// <summary>
        /// For example, ["1", "a", "", "2.5"] gives flags [true, false, false, true] and numbers
        /// [1, 2.5], so a number's index need not equal its input index.
        /// </summary>
        internal List<bool> ParseNumericStrings(List<string> list, bool toHalfWidth, out List<double> rel) {
            var count = list.Count;
            var result = new List<bool>(count);
            var relNumeric = new List<double>();

            for (int i = 0; i < count; i++) {
                string str = list[i];
                // Null and empty entries count as non-numeric and skip the conversion.
                if (string.IsNullOrEmpty(str)) {
                    result.Add(false);
                    continue;
                }
                // With the input flag set, each entry's full-width characters (U+FF01 to U+FF5E)
                // are first turned into their half-width forms and the result goes through
                // LanlalorString.DeleteNullChar; that result is both tested and converted, so the
                // check and the number always read the same text.
                string converted = toHalfWidth ? LanlalorString.DeleteNullChar(new string(str.Select(c => c >= '\uFF01' && c <= '\uFF5E' ? (char)(c - 0xFEE0) : c).ToArray())) : str;
                bool isNumeric = Microsoft.VisualBasic.CompilerServices.Versioned.IsNumeric(converted);
                result.Add(isNumeric);
                if (isNumeric) relNumeric.Add(Convert.ToDouble(converted));
            }

            rel = relNumeric;
            return result;
        }
        /// <summary>
        /// The list must have at least five entries, in the same order as desc: component first,
        /// then the two inputs, then the two outputs.
        /// </summary>
        public void UpdateParam(List<string> pa) {
            Description = pa[0];
            Params.Input[0].Description = pa[1];
            Params.Input[1].Description = pa[2];
            Params.Output[0].Description = pa[3];
            Params.Output[1].Description = pa[4];
        }
    }
}
