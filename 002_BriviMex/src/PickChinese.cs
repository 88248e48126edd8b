/*
 * Reads one text input and an optional boolean, optionally passes the text through
 * LanlalorString.DeleteNullChar, then puts the value of each regex Match from
 * LanlalorString.PickChinese into the component's single list output. SolveInstance reads the
 * inputs, stops without output when a read fails or the text is null, and hands the work to
 * PickChineseMethod. UpdateParam lets an outside caller replace the component and parameter
 * descriptions by position.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Lanlalor.Data;
using System.Text.RegularExpressions;

namespace BriviMex
{
    public class PickChinese : GH_Component, ILanlalorUpdataInterface
    {
        public PickChinese() : base("PickChinese", "PickChinese", "文字列から中国語のみ抽出します", "", "Lanlalor")
        {
        }

        static List<string> outputDescriptions = new List<string> { "Description", "Description", "Description", "Description" };
        /// <summary>
        /// Entries 1 to 3 label the two inputs and the output in registration order; the
        /// constructor does not read entry 0.
        /// </summary>
        static List<string> inputDescriptions = new List<string> { "Description", "多行文本", "是否删除不间断空格", "输出名称列表" };

        /// <summary>
        /// 获取获取名称的参数
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Text", "Text", inputDescriptions[1], GH_ParamAccess.item);
            // Defaults to false, so when nothing is connected the text is matched unchanged.
            pManager.AddBooleanParameter("delete", "delete", inputDescriptions[2], GH_ParamAccess.item, false);
        }

        /// <summary>
        /// 输出结果
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // List access because one input string gives one output item per match, possibly none.
            pManager.AddTextParameter("Name", "Name", inputDescriptions[3], GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string inputtxt = null;
            bool delete = false;
            if (!DA.GetData(0, ref inputtxt)) return;
            if (!DA.GetData(1, ref delete)) return;

            // Returning here keeps a null string away from the LanlalorString calls.
            if (inputtxt == null)
            {
                return;
            }
            List<string> strings = PickChineseMethod(inputtxt, delete);

            DA.SetDataList(0, strings);
        }
        /// <summary>
        /// 提取中文方法
        /// </summary>
        /// <param name="text"></param>
        /// <param name="delete"></param>
        /// <returns></returns>
        public List<string> PickChineseMethod(string text, bool delete)
        {
            List<string> re;

            // Cleanup runs before matching, so the matches come from the cleaned text.
            if (delete)
            {
                text = LanlalorString.DeleteNullChar(text);
            }
            re = new List<string>();
            // Match values are added in enumeration order; with no match the method returns an
            // empty list, not null.
            foreach (Match chinese in LanlalorString.PickChinese(text))
            {
                re.Add(chinese.Value);
            }
            return re;
        }

        /// <summary>
        /// 通过接口文件更新参数
        /// </summary>
        /// <param name="pa"></param>
        public void UpdateParam(List<string> pa)
        {
            // Needs at least four entries in this order: component, text input, delete input,
            // output; a shorter list throws an out-of-range exception.
            this.Description = pa[0];
            this.Params.Input[0].Description = pa[1];
            this.Params.Input[1].Description = pa[2];
            this.Params.Output[0].Description = pa[3];
        }

        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.VKc5HQIXXA;
            }
        }
        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.primary;
        public override Guid ComponentGuid
        {
            get { return new Guid("44a4d750-3881-4b58-8dd8-c7876f5cdd25"); }
        }
    }
}
