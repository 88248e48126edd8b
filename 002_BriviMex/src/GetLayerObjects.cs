/*
 * Grasshopper component that finds Rhino objects by layer name and outputs their geometry,
 * attributes and ids as data trees built under the path of the layer input's branch. Two stored
 * flags set from the context menu steer it. "UpperBBBool" switches to a mode that adds a third
 * input holding an upper layer name and drops the Guid output. "Bool" picks the exploding variant
 * of each lookup. The toggle handler flips the flag, reshapes the parameters through
 * VariableParameterMaintenance and then expires the solution, so SolveInstance runs with the
 * matching layout.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using Rhino.Geometry;


using System.Linq;
using Lanlalor.LanlalorDoc;
using Rhino.DocObjects;
using Grasshopper;
using Grasshopper.Kernel.Types;

using System.Windows.Forms;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Data;
using Grasshopper.GUI;

namespace BriviMex
{
    /// <summary>
    /// CanInsertParameter and CanRemoveParameter both return false, so users cannot add or remove
    /// parameters on the canvas; the variable layout is changed only from code.
    /// </summary>
    public class GetLayerObjects : GH_Component, IGH_VariableParameterComponent, ILanlalorUpdataInterface
    { 
        /// <summary>
        /// Parallel lists filled by the static constructor: position n in one list matches position
        /// n in the other.
        /// </summary>
        public static List<string> DescriptionTexts;
        public static List<string> ParamNames;
        /// <summary>
        /// Built from DescriptionTexts and ParamNames and read by fixed index for component,
        /// parameter and menu texts.
        /// </summary>
        public static List<string> MenuTexts;

        /// <summary>
        /// The static constructor has already filled MenuTexts when MenuTexts[0] is read in the
        /// base call; the body then rebuilds the list and overwrites the descriptions set during
        /// registration.
        /// </summary>
        public GetLayerObjects() : base("GetLayerObjects", "GetLayerObjects", MenuTexts[0], "Lanlalor", "Layer")
        {
            MenuTexts = DataInteractionClass.DisplayChinese(DescriptionTexts, ParamNames);
            UpdateParam(MenuTexts);
        }


        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // These ParamNames descriptions are replaced by UpdateParam once the constructor runs.
            pManager.AddTextParameter("SearchLayer", "LayerName", ParamNames[1], GH_ParamAccess.list);

            // Int32.MaxValue is a sentinel default; SolveInstance treats a list holding only that
            // value as no type filter.
            pManager.AddIntegerParameter("ObjectType", "ObjType", ParamNames[2], GH_ParamAccess.list, Int32.MaxValue);
            pManager[1].Optional = true;

        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {

            pManager.AddGenericParameter("Bounding Box -SI-", "BB-SI", ParamNames[4], GH_ParamAccess.tree);
            pManager.AddGenericParameter("Bounding Box -AL-", "BB-AL", ParamNames[5], GH_ParamAccess.tree);
            pManager.AddParameter(new Param_Guid(), "Objects -SI-", "O-SI", ParamNames[6], GH_ParamAccess.tree);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {

            List<string> SearchLayer = new List<string>();
            List<int> objectTypes_int = new List<int>();
            string InputLayerName = string.Empty; // 入力パラメータ名チェック用
            List<List<ObjectAttributes>> attributes = new List<List<ObjectAttributes>>();
            List<List<Guid>> ids = new List<List<Guid>>();

            GH_Path source_pass;
            List<ObjectType> objecttypes;
            bool ExplodeBool;
            bool MultiBool;
            List<List<GeometryBase>> geometries;


            // An early return leaves every output empty for this iteration.
            if (!DA.GetDataList<string>(0, SearchLayer) || SearchLayer == null)
            {
                return;
            }

            if (!DA.GetDataList<int>(1, objectTypes_int) || objectTypes_int == null)
            {
                return;
            }

            // Each layer-list branch writes its results under its own path, so the output trees
            // keep the input's branch structure.
            source_pass = DA.ParameterTargetPath(0);

            // With nothing connected the list is [2147483647], which gives a null filter; [4, 8]
            // is cast to ObjectType Curve and Surface; a mixed list such as [4, 2147483647] is
            // cast as it stands.
            if (objectTypes_int.Count == 1 && objectTypes_int[0] == Int32.MaxValue)
            {
                objecttypes = null;
            }
            else
            {
                objecttypes = objectTypes_int.Select(type => (ObjectType)type).ToList();
            }

            MultiBool = this.GetValue("UpperBBBool", false);

            if (!MultiBool)
            {
                ExplodeBool = this.GetValue("Bool", true);

                if (ExplodeBool)
                {
                    // The lookup fills attributes and ids through ref, and they are emitted next
                    // to the returned geometry.
                    geometries = LanlalorLayer.FindObjectsByLayerExplode(SearchLayer, objecttypes, ref attributes, ref ids);
                }
                else
                {
                    geometries = LanlalorLayer.FindObjectsByLayer(SearchLayer, objecttypes, ref attributes, ref ids);
                }

                // Output 0 receives the geometry and output 1 the attributes, whatever their
                // bounding-box names say; output 2 receives the ids.
                DA.SetDataTree(0, Split_Curves.ListToTree_Components(geometries.Select(list => list.Select(item => Grasshopper.Kernel.GH_Convert.ToGeometricGoo(item))), source_pass));
                DA.SetDataTree(1, Split_Curves.ListToTree_Components(attributes.Select(list => list.Select(item => Grasshopper.Kernel.GH_Convert.ToGoo(item))), source_pass));
                DA.SetDataTree(2, Split_Curves.ListToTree_Components(ids.Select(list => list.Select(item => Grasshopper.Kernel.GH_Convert.ToGeometricGoo(item))), source_pass));
            }
            else
            {
                // Input 2 exists only in this mode, and a missing or empty name ends the solve
                // with no output.
                if (!DA.GetData(2, ref InputLayerName) || InputLayerName == string.Empty)
                {
                    return;
                }

                ExplodeBool = this.GetValue("Bool", true);

                if (ExplodeBool)
                {
                    // The upper layer name, the type filter and the searched layer names are all
                    // passed to the model lookup.
                    geometries = LanlalorLayer.TryGetRhino3dModelObjectsByLayerExplode(InputLayerName, objecttypes, SearchLayer, ref attributes, ref ids);
                }
                else
                {
                    geometries = LanlalorLayer.TryGetRhino3dModelObjectsByLayer(InputLayerName, objecttypes, SearchLayer, ref attributes, ref ids);
                }

                // Only outputs 0 and 1 are set because the Guid output is removed in this mode.
                DA.SetDataTree(0, Split_Curves.ListToTree_Components(geometries.Select(list => list.Select(item => Grasshopper.Kernel.GH_Convert.ToGeometricGoo(item))), source_pass));
                DA.SetDataTree(1, Split_Curves.ListToTree_Components(attributes.Select(list => list.Select(item => Grasshopper.Kernel.GH_Convert.ToGoo(item))), source_pass));
            }

        }


        public bool CanInsertParameter(GH_ParameterSide side, int index)
        {

            return false;

        }

        public bool CanRemoveParameter(GH_ParameterSide side, int index)
        {

            return false;

        }
        /// <summary>
        /// Builds the item-access input added at index 2 when UpperBBBool is on; side and index are
        /// not read.
        /// </summary>
        public IGH_Param CreateParameter(GH_ParameterSide side, int index)
        {
            Param_FilePath par = new Param_FilePath();
            par.Name = "LayerName";
            par.NickName = "LN";
            par.Description = MenuTexts[3];
            par.Access = GH_ParamAccess.item;
            return par;
        }
        /// <summary>
        /// Recreates output 2 with the same name, nickname, type and tree access it was registered
        /// with in RegisterOutputParams.
        /// </summary>
        public IGH_Param CreateParameter_1(GH_ParameterSide side, int index)
        {
            Param_Guid par = new Param_Guid();
            par.Name = "Objects -SI-";
            par.NickName = "O-SI";
            par.Description = MenuTexts[6];
            par.Access = GH_ParamAccess.tree;
            return par;
        }
        public bool DestroyParameter(GH_ParameterSide side, int index)
        {
            return true;

        }
        /// <summary>
        /// Brings the layout in line with UpperBBBool: on means three inputs and two outputs, off
        /// means two inputs and three outputs.
        /// </summary>
        public void VariableParameterMaintenance()
        {
            bool opBool  = this.GetValue("UpperBBBool", false);

            if(opBool) 
            {
                bool defaultCond = this.Params.Input.Count == 3;
                // A third input means the layout already matches, so the output check below is
                // skipped as well; inputs and outputs are expected to change together.
                if (defaultCond) { return; }
                this.Params.RegisterInputParam(CreateParameter(GH_ParameterSide.Input, 2));

                bool defaultOutputCond = this.Params.Output.Count == 3;
                if (!defaultOutputCond) { return; }
                this.Params.Output[2].Sources.Clear();
                this.Params.UnregisterOutputParameter(this.Params.Output[2]);
                return;
            }

            bool inputCond = this.Params.Input.Count == 3;
            if (!inputCond) { return; }
            // Wires to input 2 are dropped before the parameter is unregistered.
            this.Params.Input[2].Sources.Clear();
            this.Params.UnregisterInputParameter(this.Params.Input[2]);

            bool outputCond = this.Params.Output.Count == 3;
            if (outputCond) { return; }
            this.Params.RegisterOutputParam(CreateParameter_1(GH_ParameterSide.Output, 2));
        }


        public void UpdateParam(List<string> pa)
        {

            // Reads indices 0, 1, 2, 4, 5 and 6; index 3 is used for input 2's description in
            // CreateParameter instead.
            Description  = pa[0];

            Params.Input[0].Description  = pa[1];
            Params.Input[1].Description = pa[2];
            Params.Output[0].Description = pa[4];
            Params.Output[1].Description = pa[5];
            // Output 2 is missing while the alternate mode is on.
            if (Params.Output.Count > 2) Params.Output[2].Description = pa[6];

            if (Params.Input[1] is GH_ActiveObject active) 
            {
                active.SetIconOverride(Properties.Resources.LayerObjAllEx);
            }
    
        }


        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            base.AppendAdditionalComponentMenuItems(menu);
            // The checkmarks show the stored flags, with the same defaults (false, true) that
            // SolveInstance reads.
            var multiSearchItem = GH_DocumentObject.Menu_AppendItem(menu, "Limited scope but Tidy", new System.EventHandler(OnMultiSearchToggled), true, this.GetValue("UpperBBBool", false));
            multiSearchItem.ToolTipText = MenuTexts[7];
            var explodeItem = GH_DocumentObject.Menu_AppendItem(menu, "Edit custom layout", new System.EventHandler(OnExplodeToggled), true, this.GetValue("Bool", true));
            explodeItem.ToolTipText = MenuTexts[9];

        }

        private void OnMultiSearchToggled(object sender, System.EventArgs e)
        {

            // The undo record is taken before the flag flips so undo restores the old state; the
            // layout is reshaped and announced before the expire so the new solve sees the new
            // parameters.
            this.RecordUndoEvent("Custom import options");
            this.SetValue("UpperBBBool", !this.GetValue("UpperBBBool", false));

            VariableParameterMaintenance();
            this.Params.OnParametersChanged();
            this.ExpireSolution(true);

        }

        protected override void ValuesChanged()
        {
            // The canvas message follows the Bool flag, showing the menu caption only while it is
            // true.
            bool Boolflag = this.GetValue("Bool", true);

            if (!Boolflag)
            {
                this.Message = "";
            }
            else
            {
                this.Message = "Edit custom layout";
            }

        }



        /// <summary>
        /// This flag changes only which lookup runs, so the layout stays as it is and only the
        /// solution is expired.
        /// </summary>
        private void OnExplodeToggled(object sender, System.EventArgs e)
        {

            this.RecordUndoEvent("Advance Option 0b3c0K5bW:true");
            this.SetValue("Bool", !this.GetValue("Bool", true));
            this.ExpireSolution(true);

        }


        public System.Drawing.Bitmap Recources { get; private set; }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.LayerObjAllEx;
        public override GH_Exposure Exposure => GH_Exposure.secondary;
        protected override string HelpDescription
        {


            get
            {
                // The help text is the component description followed by MenuTexts[8].
                return Description + MenuTexts[8];
            }
        }
        /// <summary>
        /// Grasshopper identifies saved instances by this id, so changing it breaks existing
        /// definitions that contain the component.
        /// </summary>
        public override Guid ComponentGuid => new Guid("aa043bc3-f43c-411d-9351-3b814e2b17a5");

        /// <summary>
        /// Runs before any instance exists, which the instance constructor's base call relies on to
        /// read MenuTexts[0].
        /// </summary>
        static GetLayerObjects() 
        {
            DescriptionTexts = new List<string>
            {
                "LayerName",
                "ObjectType",
                "InputLayerName",
                "UpperInputLayerName",
                "Ss Boundingbox",
                "All Boundingbox",
                "Objects",
                "Attributes",
                "InputLayerName",
                "Multiple range search (Args:True) / Single target search (Bool:False)\nSpecific target search (Args:True) / All target search (Bool:False)"

            };

            ParamNames = new List<string>
            {
                "名前でフィルター",
                "オブジェクトタイプでフィルター",
                "LayerNameを入力",
                "上位LayerName",
                "オブジェクト選択時の境界ボックス",
                "オブジェクト全体の境界ボックス",
                "オブジェクトのGUID出力",
                "オブジェクトの属性出力",
                "上位LayerNameの左端(toString())をパス先にする",
                "複数探索(Args:True) / 単一探索(Args:False)\n指定ターゲット探索(Args:True) / 指定ターゲット関係なしで探索(Bool:False)"

            };
            // Code elsewhere reads MenuTexts up to index 9, so the combined list needs at least
            // ten entries.
            MenuTexts = DataInteractionClass.DisplayChinese(DescriptionTexts, ParamNames);
        }
    }
}
