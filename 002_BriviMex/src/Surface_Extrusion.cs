/*
 * A Grasshopper component that turns a planar surface face and a distance into a solid Extrusion.
 * The face's closed edge loops are split into one outer boundary and inner holes, then handed to
 * LanlalorExtrusion. Two stored menu values steer it: "State" centres the solid on the face by
 * shifting the face back and doubling the distance, and "Solid" picks the bake path.
 * BeforeSolveInstance clears the per-instance extrusion list, SolveInstance appends to it, and
 * BakeGeometry writes its contents into the Rhino document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Rhino.Collections;
using Lanlalor;
using Lanlalor.Geometry;
using BriviMex.Properties;


namespace BriviMex
{
    public class Surface_Extrusion : GH_Component, ILanlalorUpdataInterface
    {
        //0.(個体情報)
        /// <summary>
        /// アイコンに表示される画像を取得します。
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.extrusion;
            }
        }
        /// <summary>
        /// コンポーネントの場所を取得します。 Hidden は、非表示のコンポーネントを意味します。
        /// </summary>
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.tertiary; }
        }
        /// <summary>
        /// コンポーネントの一意の ID を取得します。各コンポーネントに異なるIDを使ってください。
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("{46bb8017-8e14-4b51-812f-9b96fbeab8ef}"); }
        }

        //1.(static変数)
        private static List<string> paramNames;
        private static List<string> defaultDescriptions;
        private static List<string> toolTipTexts;

        //代入するもの。ドキュメントのトレランスなので、キャッシュする必要なし。
        private static double modelTolerance;



        //2.(static関数)
        static Surface_Extrusion() {
            // Read once, when the type is first used, and shared by all instances, so later
            // changes to the document's tolerance are not picked up.
            modelTolerance = Rhino.RhinoDoc.ActiveDoc.ModelAbsoluteTolerance;

            // Index order matters: 0 is the component description, 1 and 2 are the inputs, 3 is
            // the output, and 4 and 5 are the menu tooltips read in
            // AppendAdditionalComponentMenuItems.
            List<string> structText = new List<string>();
            structText.Add("平面Surfaceを押し出す。");
            structText.Add("Baseとなる閉じたSurface");
            structText.Add("押し出し距離を入力。");
            structText.Add("Surface上に作られたスポークを出力");
            structText.Add("Trueにすると押統制を厚さとして認識する。Falseならスポークを均等に作る。");
            structText.Add("押し出したソリッドを出力");
            defaultDescriptions = structText;

            List<string> nameText = new List<string>();
            nameText.Add("平面Surfaceを押し出す。");
            nameText.Add("Baseとなる閉じたSurface");
            nameText.Add("押し出し距離を入力。");
            nameText.Add("Surface上に作られたスポークを出力");
            nameText.Add("Trueにすると押統制を厚さとして認識する。Falseならスポークを均等に作る。");
            nameText.Add("押し出したソリッドを出力");
            paramNames = nameText;
            toolTipTexts = DataInteractionClass.DisplayChinese(paramNames, defaultDescriptions);
        }

        /// <summary>
        /// パラメータの情報を更新するメソッドです。
        /// </summary>
        /// <param name="pa"></param>
        public void UpdateParam(List<string> pa) {
            // Needs at least four entries. It runs in the constructor body, after the base
            // constructor has registered the parameters, so Input[0], Input[1] and Output[0]
            // exist.
            base.Description = pa[0];
            base.Params.Input[0].Description = pa[1];
            base.Params.Input[1].Description = pa[2];
            base.Params.Output[0].Description = pa[3];
        }


        //3.(クラス変数)
        private List<Extrusion> extrusions = new List<Extrusion>();//ダイナミックリンクキャッシュ


        //5.(クラス関数) 
        /// <summary>
        /// Initializes a new instance of the Surface_Extrusion class.
        /// </summary>
        public Surface_Extrusion()
            : base("Surface_Extrusion", //Display name
                "Spoke", //Nickname
                Lanlalor.LanguageControl.ComponentDescriptions[15], //Description
                "Lanlalor", "Mapping2") //Panel
        {
            UpdateParam(toolTipTexts);
        }
        /// <summary>
        /// インプットを追加するメソッド
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddSurfaceParameter("Surface", "S", paramNames[1], GH_ParamAccess.item);
            pManager.AddNumberParameter("Distance", "H", paramNames[2], GH_ParamAccess.item);
        }
        /// <summary>
        /// アウトプットを追加するメソッド
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("Solid Mode", "Brep", paramNames[3], GH_ParamAccess.item);
        }
        /// <summary>
        /// インプットからアウトプットを作り出す重要メソッドです。
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            //1. (データの入手)ーーーーーーーーーーーーーーーーーーーーーーーー
            BrepFace brepf = null;
            // This default is overwritten when the read succeeds. If either input is missing, the
            // solve returns with no output.
            double spoZyou = 2.0;
            if (!DA.GetData<BrepFace>(0, ref brepf) || !DA.GetData<double>(1, ref spoZyou)) {
                return;
            }

            // An invalid or non-planar face produces no output and no message.
            if (!brepf.IsValid || !brepf.IsPlanar(modelTolerance)) {
                return;
            }

            // "State" defaults to false, so the face is extruded from where it lies unless the
            // menu option is switched on.
            bool solidPreveiw = GetValue("State", false);

            if (solidPreveiw) {
                // On a planar face the normal is the same everywhere, so the exact parameter pair
                // does not change the direction.
                Vector3d normal = brepf.NormalAt(0.5, 0.5);
                normal.Unitize();
                // For a distance of 3, the face is moved 3 units against its normal and the
                // extrusion distance becomes 6. The result straddles the original plane.
                Vector3d normal2 = (-1.0) * normal * spoZyou;//堆積までのベクトル.
                spoZyou = 2.0 * spoZyou;

                // The face is duplicated before translating, so the input geometry stays in place.
                // From here brepf refers to the moved copy.
                Brep movedBrep = brepf.DuplicateFace(true);
                movedBrep.Translate(normal2);
                brepf = movedBrep.Faces[0];
            }

            //重複しないカーブたちを探す.
            IEnumerable<Curve> brepEdges = Curve.JoinCurves(brepf.Brep.Edges).Where(c => c.IsClosed);

            // Each closed loop gets its planar-region area and its position as a sort key. After
            // sorting, the last entry is taken as the outer boundary and every other loop becomes
            // a hole. At least one closed loop is required.
            List<MySortData<double, Curve>> outerCs = new List<MySortData<double, Curve>>();
            int outerCsNum = 0;
            foreach (var c in brepEdges) {
                double cArea = Brep.CreatePlanarBreps(c, modelTolerance)[0].GetArea();
                outerCs.Add(new MySortData<double, Curve>(cArea, outerCsNum, c));
                outerCsNum++;
            }
            outerCs.Sort();

            Curve outerC = outerCs.Last().myData;
            outerCs.RemoveAt(outerCs.Count() - 1);
            Curve[] crvs = outerCs.Select(o => o.myData).ToArray();

            // The direction comes from the face actually being extruded, which is the shifted copy
            // when "State" is on.
            Extrusion extr = LanlalorExtrusion.CreateExtrusion(outerC, crvs, spoZyou, brepf.NormalAt(0.5, 0.5));
            // Each instance of this component has its own list. It is emptied before each solve
            // and read when baking.
            extrusions.Add(extr);

            DA.SetData(0, extr);
        }

        /// <summary>
        /// ベイク機能
        /// </summary>
        public override void BakeGeometry(Rhino.RhinoDoc doc, Rhino.DocObjects.ObjectAttributes att, List<Guid> obj_ids)
        {
            // When "Solid" is on, the cached extrusions are added with the given attributes. When
            // it is off, the default component bake is used.
            var objs = doc.Objects;
            //ソリッドモードのベイク
            bool isSolidMode = GetValue("Solid", true);

            if (isSolidMode) {
                //ソリッドをベイク
                if (extrusions != null && extrusions.Count != 0)
                {
                    // ToList forces the lazy Select to run, which is what performs each
                    // AddExtrusion call.
                    extrusions.Select(o => objs.AddExtrusion(o, att)).ToList();
                }
            }
            else {
                base.BakeGeometry(doc, att, obj_ids);
            }
        }

        /// <summary>
        /// 計算前に押し出しのリストを空にしておく
        /// </summary>
        protected override void BeforeSolveInstance()
        {
            // Without this clear, every recompute would append again and baking would duplicate
            // solids.
            extrusions.Clear();
        }

        /// <summary>
        /// Runs when a stored value such as "Solid" changes, so the label under the component
        /// always matches the current bake mode.
        /// </summary>
        protected override void ValuesChanged()
        {
            //ソリッドにするかどうかで表示を変える
            bool isSolidMode = GetValue("Solid", true);

            if (isSolidMode) {
                Message = "Solid Mode";
            }
            else {
                Message = "NotSolid Mode";
            }
        }



        /// <summary>
        /// 右クリックタブの情報を更新します。
        /// </summary>
        protected override void AppendAdditionalComponentMenuItems(System.Windows.Forms.ToolStripDropDown menu)
        {
            base.AppendAdditionalComponentMenuItems(menu);
            // Each item's check mark mirrors the stored value, using the same defaults as the rest
            // of the code.
            var DocItem = Menu_AppendItem(menu, "Preview", OnPreviewClicked, true, GetValue("Solid", true));
            DocItem.ToolTipText = toolTipTexts[4];
            var immediateItem = Menu_AppendItem(menu, "State", OnStateClicked, true, GetValue("State", false));
            immediateItem.ToolTipText = toolTipTexts[5];
        }
        
        /// <summary>
        /// ソリッドプレビューまたはノーマルプレビューにするかどうかを選ぶ
        /// </summary>
        private void OnPreviewClicked(Object sender, EventArgs e)
        {
            // The undo record's name depends on the current value. The value is then flipped and
            // the solution expired, so the component recomputes and ValuesChanged refreshes the
            // label.
            if (GetValue("Solid", false)) {
                RecordUndoEvent("Preview");
            }
            else {
                RecordUndoEvent("THISWasClicked");
            }
            SetValue("Solid", !GetValue("Solid", true));

            ExpireSolution(true);
        }

        /// <summary>
        /// 即時モードまたは保留モードにするかどうかを選ぶ
        /// </summary>
        private void OnStateClicked(Object sender, EventArgs e)
        {
            // Same toggle pattern for "State". Expiring the solution matters here because this
            // value changes the geometry SolveInstance produces.
            if (GetValue("State", false)) {
                RecordUndoEvent("State");
            }
            else {
                RecordUndoEvent("THISWasClicked");
            }
            SetValue("State", !GetValue("State", false));

            ExpireSolution(true);
        }
    }
}
