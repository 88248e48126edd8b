using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.Geometry;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;


namespace BriviMex
{
    public class Vector3d_IsParallel : GH_Component, ILanlalorUpdataInterface
    {
        public Vector3d_IsParallel() : base("Vector3d_IsParallel", "Vector3d_IsParallel", englishDescriptions[0], "Lanlalor", "Vector")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddVectorParameter(LookupString(12410), LookupString(12428), japaneseDescriptions[1], GH_ParamAccess.item);
            pManager.AddVectorParameter(LookupString(12436), LookupString(12454), japaneseDescriptions[2], GH_ParamAccess.item);
            pManager.AddNumberParameter(LookupString(11820), LookupString(6178), japaneseDescriptions[3], GH_ParamAccess.item, RhinoDoc.ActiveDoc.ModelAngleToleranceRadians);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddIntegerParameter(LookupString(12462), LookupString(148), japaneseDescriptions[4], GH_ParamAccess.item);
        }


        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Vector3d v1 = Vector3d.Unset;
            Vector3d v2 = Vector3d.Unset;
            double angleTolerance = RhinoDoc.ActiveDoc.ModelAngleToleranceRadians;
            double check = 0;
            bool invalidInput;

            if (DA.GetData(0, ref v1) && DA.GetData(1, ref v2))
            {
                if (DA.GetData(2, ref angleTolerance))
                {
                    if (v1 == Vector3d.Unset) invalidInput = true;
                    else if (v2 == Vector3d.Unset) invalidInput = true;
                    else invalidInput = false;
                }
                else invalidInput = true;
            }
            else invalidInput = true;

            if (!invalidInput)
            {
                check = v1.IsParallelTo(v2, angleTolerance);

                DA.SetData(0, check);
            }
            
        }

        #region support materials <Do not edit it>       

        protected override System.Drawing.Bitmap Icon//アイコン
        {
            get
            {
                return Properties.Resources.qrhHqlB3mo();//Add image BriviMex/Properties/Resources
            }
        }
        public override GH_Exposure Exposure//表示場所
        {
            get
            {
                return GH_Exposure.secondary;
            }
        }
        /// <summary>
        /// このコンポーネントの固有IDを取得します。
        /// </summary>
        public override Guid ComponentGuid { get { return new Guid("8DF1183A-48CC-352C-99E7-B31400866099"); } }

        public void UpdateParam(List<string> pa)
        {
            Description = pa[0];
            Params.Input[0].Description = pa[1];
            Params.Input[1].Description = pa[2];
            Params.Input[2].Description = pa[3];
            Params.Output[0].Description = pa[4];
        }
        static Vector3d_IsParallel()
        {
            List<string> strs;
            strs = new List<string>
            {
                "This component judges whether or not vector1 is parallel to vector2 with an angle tolerance.This component outputs 1 : vector1 is parallel to vector2 and - 1 : vector1 is reverse parallel to vector2.",
                "##Input\nv1 : vector1",
                "v2 : vector2",
                "angleTolerance : angleTolerance as Radian\n(default : Rhino.RhinoDoc.ActiveDoc.ModelAngleToleranceRadians)",
                string.Concat(new string[]
                {
                    "##Output\nresult : If vector1 is parallel to vector2 then output is 1.If vector1 is opposite to vector2 then output is -1.Otherwise the output is 0.",
                    Environment.NewLine,
                    Environment.NewLine,
                    "***\nBriviMex : version 2.0.0618.1601",
                    Environment.NewLine,
                    "Documentation : https://components.example/documentation/introduction",
                    Environment.NewLine,
                    "Example Laboratory, Department of Example Studies, Example University",
                }),
            };
            englishDescriptions = strs;

            strs = new List<string>
            {
                "このコンポーネントは許容角度付きでベクトル1とベクトル2が平行かどうかを判定する。このコンポーネントは、1：ベクトル1がベクトル2と平行であり、-1：ベクトル1がベクトル2と逆平行であることを出力する。",
                "##入力\nv1 : ベクトル1",
                "v2 : ベクトル2",
                "許容角度 : ラジアンでの許容角度\n(デフォルト : Rhino.RhinoDoc.ActiveDoc.ModelAngleToleranceRadians)",
                string.Concat(new string[]
                {
                    "##出力\n結果 : ベクトル1がベクトル2と平行である場合、出力は1。ベクトル1がベクトル2と反対の場合、出力は -1。それ以外の場合、出力は 0。",
                    Environment.NewLine,
                    Environment.NewLine,
                    "***\nBriviMex : バージョン 2.0.0618.1601",
                    Environment.NewLine,
                    "Documentation : https://components.example/documentation/introduction",
                    Environment.NewLine,
                    "サンプル大学サンプル研究室",
                }),
            };

            japaneseDescriptions = strs;
        }
        static List<string> englishDescriptions;
        static List<string> japaneseDescriptions;

        internal static string LookupString(int id)
        {
            return StringTable.Default.p3FUn4AA20(id);
        }
    }
#endregion
}
