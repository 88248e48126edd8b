/*
 * Defines a Grasshopper component that takes a generic list, a list of numbers and an integer
 * count (2 when nothing is supplied), and passes them to LanlalorTools.RandomSplitList. The lists
 * of items and the lists of indices it returns are turned into two output trees with
 * Split_Curves.ListToTree_Components. The target path of the first input goes with both trees. A
 * static constructor fills the shared description strings before any instance exists, because the
 * constructor and parameter registration index into them. UpdateParam later overwrites the
 * descriptions of the instance and its parameters.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Lanlalor.Tools;
using Grasshopper.Kernel;
using GH_IO.Serialization;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

namespace BriviMex
{
    /// <summary>
    /// Implements ILanlalorUpdataInterface so the descriptions can be swapped at runtime through
    /// UpdateParam.
    /// </summary>
    public class RandomPartitionList : GH_Component, ILanlalorUpdataInterface
    {
        /// <summary>
        /// Index 0 is the component description, 1 to 3 the inputs, 4 and 5 the outputs, and 6 the
        /// details text that HelpDescription appends.
        /// </summary>
        private static List<string> descriptions;

        /// <summary>
        /// Filled by the static constructor with the _Rev resource strings, in the same order as
        /// descriptions.
        /// </summary>
        private static List<string> revisedDescriptions;

        /// <summary>
        /// The base arguments are name, nickname, description, category and subcategory.
        /// descriptions[0] is already set here because the static constructor runs first.
        /// </summary>
        public RandomPartitionList() : base("RandomPartitionList", "RandomPartitionList", descriptions[0], "Lanlalor", "List")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // The registration order fixes the input indices 0, 1 and 2 that SolveInstance passes
            // to DA.
            pManager.AddGenericParameter(
                BriviMex.Properties.Resources.HH_INPUT_Data_Rev,
                BriviMex.Properties.Resources.HH_INPUT_Data_ID, 
                descriptions[1], 
                GH_ParamAccess.list);

            pManager.AddNumberParameter(
                BriviMex.Properties.Resources.HH_RandomPartition_Input_Ratio_Rev, 
                BriviMex.Properties.Resources.HH_RandomPartition_Input_Ratio_ID,
                descriptions[2], 
                GH_ParamAccess.list);

            // The default of 2 is the value the count input supplies when it is left unconnected.
            pManager.AddIntegerParameter(
                BriviMex.Properties.Resources.HH_RandomPartition_Input_Count_Rev,
                BriviMex.Properties.Resources.HH_RandomPartition_Input_Count_ID,
                descriptions[3], 
                GH_ParamAccess.item,
                2);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // Both outputs are trees, so that each list returned by RandomSplitList can be written
            // as its own branch.
            pManager.AddGenericParameter(
                BriviMex.Properties.Resources.HH_OUTPUT_Data_Rev,
                BriviMex.Properties.Resources.HH_OUTPUT_Data_ID,
                descriptions[4], 
                GH_ParamAccess.tree);

            pManager.AddIntegerParameter(
                BriviMex.Properties.Resources.HH_RandomPartition_Output_Indices_Rev,
                BriviMex.Properties.Resources.HH_RandomPartition_Output_Indices_ID,
                descriptions[5], 
                GH_ParamAccess.tree);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<IGH_Goo> data = new List<IGH_Goo>();
            // Stops when no items can be read, so this solve iteration writes no outputs.
            if (!DA.GetDataList(
                0, 
                data) || 
                data == null || 
                data.Count == 0)
            { 
                return; 
            }
            
            // The path of the branch now being solved on input 0. It is handed to
            // ListToTree_Components for both output trees.
            GH_Path path = DA.ParameterTargetPath(
                0);

             List<double> ratio = new List<double>();
            if (!DA.GetDataList(
                1,
                ratio) || 
                ratio == null || 
                ratio.Count == 0)
            { 
                return; 
            }

            int count = 2;
            // GetData fails when the count cannot be read, and the component then returns without
            // output.
            bool bad = !DA.GetData(
                2,
                ref count);
            if (bad)
            {
                return;
            }

            // The callee must assign this out argument, so the empty list created here is
            // replaced.
            List<List<int>> indices = new List<List<int>>();

            List<List<IGH_Goo>> splitData = LanlalorTools.RandomSplitList(
                data,
                ratio,
                count,
                out indices);

            DA.SetDataTree(
                0,
                Split_Curves.ListToTree_Components(
                    splitData,
                    path));

            // Each inner index list is mapped item by item to GH_Integer, so it matches the
            // integer output at index 1.
            DA.SetDataTree(
                1,
                Split_Curves.ListToTree_Components(
                    indices.Select(
                        i => 
                        i.Select(
                            j => 
                            new GH_Integer(
                                j))),
                    path));
        }

        /// <summary>
        /// pa needs at least six entries, ordered like descriptions 0 to 5; fewer throws
        /// ArgumentOutOfRangeException. The static descriptions list is left as it was.
        /// </summary>
        public void UpdateParam(List<string> pa)
        {
            Description = pa[0];//自身的描述
            Params.Input[0].Description = pa[1];//第一个输入端的描述
            Params.Input[1].Description = pa[2];
            Params.Input[2].Description = pa[3];
            Params.Output[0].Description = pa[4];
            Params.Output[1].Description = pa[5];
        }
        //*******************************************************************************************
        #region 各种继承的方法
        protected override System.Drawing.Bitmap Icon
        {
            // The icon bitmap comes from the project resources.
            get { return BriviMex.Properties.Resources.HH_Split; }
        }

        /// <summary>
        /// 电池的帮助文件中关于自身的叙述
        /// </summary>
        protected override string HelpDescription { get => Description + BriviMex.Properties.Resources.HH_RandomPartition_Summary + descriptions[6]; }
        

        /// <summary>
        /// 电池在软件中的位置，有primary、tool等
        /// </summary>
        public override GH_Exposure Exposure { get { return GH_Exposure.primary; }}

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid{get{return new Guid(BriviMex.Properties.Resources.HH_RandomPartitionList_Guid);}}


        /// <summary>
        /// Runs before any instance exists, so both lists are filled before RegisterInputParams and
        /// RegisterOutputParams index into descriptions; the indices 1 to 5 there depend on the
        /// order of the Add calls here.
        /// </summary>
        static RandomPartitionList()
        {
            List<string> names = new List<string>();
            names.Add(BriviMex.Properties.Resources.HH_RandomPartition_Description);
            names.Add(BriviMex.Properties.Resources.HH_INPUT_Data_Des);
            names.Add(BriviMex.Properties.Resources.HH_RandomPartition_Input_Ratio_Des);
            names.Add(BriviMex.Properties.Resources.HH_RandomPartition_Input_Count_Des);
            names.Add(BriviMex.Properties.Resources.HH_OUTPUT_Data_Des);
            names.Add(BriviMex.Properties.Resources.HH_RandomPartition_Output_Indices_Des);
            // Index 6 is read only by HelpDescription. It comes after the instance Description,
            // which UpdateParam may have replaced.
            names.Add(BriviMex.Properties.Resources.HH_RandomPartition_Details);

            // Assigned only after all seven entries are added.
            descriptions = names;
            List<string> revised = new List<string>();
            revised.Add(BriviMex.Properties.Resources.HH_RandomPartition_Description_Rev);
            revised.Add(BriviMex.Properties.Resources.HH_INPUT_Data_Rev);
            revised.Add(BriviMex.Properties.Resources.HH_RandomPartition_Input_Ratio_Rev);
            revised.Add(BriviMex.Properties.Resources.HH_RandomPartition_Input_Count_Rev);
            revised.Add(BriviMex.Properties.Resources.HH_OUTPUT_Data_Rev);
            revised.Add(BriviMex.Properties.Resources.HH_RandomPartition_Output_Indices_Rev);
            // The revised list is not read by the parameter registration, which uses only indices 1
            // to 5 of descriptions.
            revised.Add(BriviMex.Properties.Resources.Comb_Num_input_01_Rev);
            // Holds seven entries, one more than UpdateParam reads from its own argument.
            revisedDescriptions = revised;
        }
        #endregion

    }
}
