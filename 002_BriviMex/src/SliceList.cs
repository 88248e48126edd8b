/*
 * A Grasshopper component that takes a list of generic data and three integers, passes them to
 * LanlalorTools.TryGetIntervalData2, and outputs the list it returns. Its name and description
 * texts come from two static string lists. The static constructor fills these lists before the
 * instance constructor reads them. UpdateParam lets other code replace the descriptions once the
 * parameters are registered.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Lanlalor.Tools;
using BriviMex.Properties;
namespace BriviMex
{
    public partial class SliceList : GH_Component, ILanlalorUpdataInterface
    {
        /// <summary>
        /// Name and nickname both use entry 0 of ComponentInfo2, and the description uses entry 1.
        /// </summary>
        public SliceList() : base(ComponentInfo2[0], ComponentInfo2[0], ComponentInfo2[1], "Lanlalor", "List")
        {
        }

        /// <summary>
        /// Input i takes ParamNames entry i+1 as its description, and SolveInstance reads the
        /// inputs by these same indices.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("data", "d", ParamNames[1], GH_ParamAccess.list);
            pManager.AddIntegerParameter("index", "i", ParamNames[2], GH_ParamAccess.item);
            pManager.AddIntegerParameter("wrap", "w", ParamNames[3], GH_ParamAccess.item);
            pManager.AddIntegerParameter("duration", "dur", ParamNames[4], GH_ParamAccess.item);

        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("data", "d", ParamNames[5], GH_ParamAccess.list);
        }

        /// <summary>
        /// Inputs 1, 2 and 3 become the second, third and fourth arguments of TryGetIntervalData2,
        /// in that order, whatever the local variable names suggest.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<IGH_Goo> dataL = new List<IGH_Goo>();
            int wrap = 0;
            int duration = 1;
            int wa = 1;
            // If any input is missing, or the list is empty, the solve ends with no output set.
            if (!DA.GetDataList<IGH_Goo>(0, dataL))
                return;
            if (!DA.GetData<int>(1, ref wrap))
                return;
            if (!DA.GetData<int>(2, ref duration))
                return;
            if (!DA.GetData<int>(3, ref wa))
                return;
            if (dataL == null)
                dataL = new List<IGH_Goo>();
            if (dataL.Count == 0)
                return;

            // Any exception from the helper is discarded, so the output stays empty for this
            // solve.
            try
            {
                var result = LanlalorTools.TryGetIntervalData2<IGH_Goo>(dataL, wrap, duration, wa);
                DA.SetDataList(0, result);
            }
            catch (Exception) {
            }
        }

        /// <summary>
        /// pa needs at least six strings: entry 0 for the component, 1 to 4 for the inputs in
        /// registration order, and 5 for the output.
        /// </summary>
        public void UpdateParam(List<string> pa)
        {
            Description = pa[0];
            Params.Input[0].Description = pa[1];
            Params.Input[1].Description = pa[2];
            Params.Input[2].Description = pa[3];
            Params.Input[3].Description = pa[4];
            Params.Output[0].Description = pa[5];
        }

        protected override string HelpDescription
        {
            get
            {
                // The help text is the current description plus entry 6 of ComponentInfo2 and a
                // blank line.
                return this.Description + ComponentInfo2[6] + "\n\n";
            }
        }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.primary;
            }
        }

        protected override Bitmap Icon
        {
            get
            {
                return Resources._3410;
            }
        }


        /// <summary>
        /// Grasshopper finds saved instances by this GUID, so changing it detaches the component
        /// from existing documents.
        /// </summary>
        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("f5523e80-d1d5-4493-a034-c00e13db55df");
            }
        }

        /// <summary>
        /// The constructor and HelpDescription read entries 0, 1 and 6.
        /// </summary>
        private static List<string> ComponentInfo2;
        private static List<string> ParamNames;
        static SliceList()
        {
            ComponentInfo2 = new List<string>();
            ComponentInfo2.Add("スライスリスト");
            ComponentInfo2.Add("構造体から指定した間隔でスライスされたリストを取得");
            ComponentInfo2.Add("データリスト\n\n");
            ComponentInfo2.Add("スライス（データ）開始位置\n\n");
            ComponentInfo2.Add("スライス（データ）間隔\n\n");
            ComponentInfo2.Add("スライス間隔\n\n");
            ComponentInfo2.Add("Lanlalor.SliceList");
            ParamNames = new List<string>();
            ParamNames.Add("d");
            ParamNames.Add("i");
            ParamNames.Add("index");
            ParamNames.Add("wrap");
            ParamNames.Add("d");
            ParamNames.Add("スライスリスト");
            ParamNames.Add("[作成者]SampleStudio 山田太郎");
        }
    }
}
