/*
 * Duplicates Rhino document objects onto a set of points as a Grasshopper component, placing,
 * scaling and rotating each copy. When the toggle input is true, SolveInstance shares the points
 * among the source ids using weights. Each source's bottom-centre plane is oriented onto per-point
 * target planes, with per-point scale and angle, and the copies are optionally put into one group
 * per source. The new ids are stored in GuidGroups and written as a tree, one branch per source.
 * While the toggle is false, the last stored result is output again. A static constructor fills
 * the text lists, and each instance then applies them to its parameter descriptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.DocObjects.Tables;
using Rhino.Geometry;
using System.Drawing;
using Grasshopper.Kernel.Types.Transforms;
using Lanlalor.Data;
using Lanlalor.Geometry;
using Lanlalor.Tools;
using BriviMex.Properties;
using System.Windows.Forms;
using System.Resources;
using System.Drawing.Imaging;

namespace BriviMex
{
    public class AddGeometrys : GH_Component, ILanlalorUpdataInterface
    {
        #region オーバーライドメソッド
        /// <summary>
        /// SolveInstance reads the inputs by position, so the order here is a contract: 0 toggle, 1
        /// ids, 2 points, 3 scale interval, 4 angle interval, 5 weights, 6 planes, 7 count. Their
        /// descriptions come from InputNames[1..8], which UpdateParam later overwrites.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBooleanParameter(LookupString(13412), LookupString(13412), InputNames[1], GH_ParamAccess.item, false);
            pManager.AddParameter(new Param_Guid(), LookupString(13422), LookupString(13452), InputNames[2], GH_ParamAccess.list);
            pManager.AddPointParameter(LookupString(13464), LookupString(148), InputNames[3], GH_ParamAccess.list);
            pManager.AddIntervalParameter(LookupString(13502), LookupString(13530), InputNames[4], GH_ParamAccess.item, new Interval(0.9, 1.0));
            // The angle interval is in degrees; each angle is converted to radians only when the
            // rotation is built.
            pManager.AddIntervalParameter(LookupString(13538), LookupString(13570), InputNames[5], GH_ParamAccess.item, new Interval(0.0, 360.0));
            pManager.AddNumberParameter(LookupString(13578), LookupString(13614), InputNames[6], GH_ParamAccess.list);
            pManager.AddPlaneParameter(LookupString(13622), LookupString(148), InputNames[7], GH_ParamAccess.list, Plane.WorldXY);
            // The count is passed unchanged both to the point split and to the random scale and
            // angle generators.
            pManager.AddIntegerParameter(LookupString(13654), LookupString(2234), InputNames[8], GH_ParamAccess.item, 2);
            //Paramのデフォルトはオプションになっていないためオプションにするには別の操作が必要
            pManager[5].Optional = true;
            //ListをFlattenして取り込む
            pManager[1].DataMapping = GH_DataMapping.Flatten;
            pManager[2].DataMapping = GH_DataMapping.Flatten;
            // Index 5 (weights) is the only optional input, so SolveInstance reads it without
            // returning on failure.
            pManager[5].DataMapping = GH_DataMapping.Flatten;
            pManager[6].DataMapping = GH_DataMapping.Flatten;
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // Tree output: branch i holds the ids of the copies made from the i-th source id.
            pManager.AddParameter(new Param_Guid(), LookupString(13452), LookupString(13452), InputNames[9], GH_ParamAccess.tree);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // These fields must be set before SetObjectName and DuplicateAndTransform run, because
            // both helpers work through them.
            Objects = RhinoDoc.ActiveDoc.Objects;
            Document = RhinoDoc.ActiveDoc;
            var toggle = false;
            var idList = new List<Guid>();
            var pointList = new List<Point3d>();
            var scaleInterval = new Interval(0.9, 1.0);
            var angleInterval = new Interval(0.0, 360.0);
            var weightList = new List<double>();
            var planeList = new List<Plane>();
            var count = 2;
            // With no toggle value, the method returns before anything is output, including any
            // earlier result.
            if (!DA.GetData(0, ref toggle)) return;
            if (toggle)
            {
                // The previous result is discarded only when a new run starts. If a later read
                // fails, the empty list remains and a false toggle will output nothing.
                GuidGroups = new List<List<Guid>>();
                if (!DA.GetDataList(1, idList)) return;
                if (!DA.GetDataList(2, pointList)) return;
                if (!DA.GetData(3, ref scaleInterval)) return;
                if (!DA.GetData(4, ref angleInterval)) return;
                if (!DA.GetDataList(6, planeList)) return;
                if (!DA.GetData(7, ref count)) return;
                if (pointList == null || pointList.Count == 0) return;
                if (idList == null || idList.Count == 0) return;
                DA.GetDataList(5, weightList);
                // The group flag shares its key with the context menu item, and is on by default.
                var isGroup = GetValue(LookupString(9914), true);
                var idCount = idList.Count;
                //重みのListがIdの数と一致しない場合は全て1とする
                if (weightList == null || weightList.Count != idCount) weightList = LanlalorTools.CopyDataByCount(1.0, idCount);
                var splitIndexList = new List<List<int>>();
                // The points are split into branches together with splitIndexList, which records
                // the original position of each point. Branch i of both trees is then paired with
                // idList[i].
                var pointDataTree = LanlalorDataTree.ListToTree<Point3d>(LanlalorTools.RandomSplitList<Point3d>(pointList, weightList, count, out splitIndexList));
                // The index tree lets the planes, scales and angles be rearranged into the same
                // branches as their points.
                var indexDataTree = LanlalorDataTree.ListToTree<int>(splitIndexList);
                //各オブジェクトのBoundingBoxの底面中心を基準平面とする
                var centerDataTree = new DataTree<Plane>();
                // Branch i follows idList[i]. A missing or deleted object still gets a branch,
                // holding Plane.Unset, so branch numbers stay aligned with the ids.
                for (var i = 0; i < idCount; i++)
                {
                    var rhinoObject = Objects.FindId(idList[i]);
                    var path = new GH_Path(i);
                    if (rhinoObject != null && !rhinoObject.IsDeleted)
                    {
                        var boundingBox = rhinoObject.Geometry.GetBoundingBox(Plane.WorldXY);
                        var centerPlane = Plane.WorldXY;
                        // The parameter (0.5, 0.5, 0) is the centre of the world-aligned box's
                        // bottom face. Mapping this plane to the target plane therefore stands the
                        // object on the point.
                        centerPlane.Origin = boundingBox.PointAt(0.5, 0.5, 0.0);
                        centerDataTree.Add(centerPlane, path);
                    }
                    else
                    {
                        centerDataTree.Add(Plane.Unset, path);
                    }
                }
                var pointCount = pointList.Count;
                // Mid equals Max only when Min equals Max. For example, Interval(1, 1) gives every
                // point scale 1 with no random values drawn. Otherwise pointCount random values
                // are taken from the interval.
                var scaleList = scaleInterval.Mid == scaleInterval.Max ? LanlalorTools.CopyDataByCount(scaleInterval.Mid, pointCount) :
                LanlalorTools.CreateRandomCount<double>(scaleInterval, pointCount, count);
                var angleList = angleInterval.Mid == angleInterval.Max ? LanlalorTools.CopyDataByCount(angleInterval.Mid, pointCount) :
                LanlalorTools.CreateRandomCount<double>(angleInterval, pointCount, count);
                // For example, 5 points with 2 planes gives p0, p1, p1, p1, p1. With no planes,
                // every point uses WorldXY.
                if (planeList == null || planeList.Count == 0) planeList = LanlalorTools.CopyDataByCount(Plane.WorldXY, pointCount);
                else planeList = PadToCount(pointList, planeList).ToList();
                // All three lists hold exactly pointCount values here, so every stored index can
                // be resolved.
                var planeDataTree = ReorderByIndexTree(planeList, indexDataTree);
                var scaleDataTree = ReorderByIndexTree(scaleList, indexDataTree);
                var angleDataTree = ReorderByIndexTree(angleList, indexDataTree);
                // centerDataTree has exactly one branch per id, so this loop runs once per source
                // object.
                var branchCount = centerDataTree.Paths.Count;
                for (var i = 0; i < branchCount; i++)
                {
                    var centerPlane = centerDataTree.Branch(i)[0];
                    var branchPoints = pointDataTree.Branch(i);
                    var branchPlanes = planeDataTree.Branch(i);
                    var branchScales = scaleDataTree.Branch(i);
                    var branchAngles = angleDataTree.Branch(i);
                    var itemCount = branchPoints.Count;
                    var copyIds = new List<Guid>(itemCount);
                    // The group name is formatted from the branch number, so each source gets its
                    // own group.
                    var groupName = String.Format(LookupString(13666), i);
                    for (var j = 0; j < itemCount; j++)
                    {
                        // Plane is a struct, so setting Origin changes only this local copy and
                        // leaves planeList untouched.
                        var targetPlane = branchPlanes[j];
                        targetPlane.Origin = branchPoints[j];
                        var scale = branchScales[j];
                        var angle = branchAngles[j];
                        // The transforms are combined in the order orient, scale about the target
                        // plane, then rotate about the plane's Z axis through the point. For
                        // example, an angle of 90 becomes π/2 radians.
                        var orientation = new Grasshopper.Kernel.Types.Transforms.Orientation(centerPlane, targetPlane);
                        var scaling = new Grasshopper.Kernel.Types.Transforms.Scale(targetPlane, scale);
                        var rotation = new Grasshopper.Kernel.Types.Transforms.Rotation(targetPlane.Origin, targetPlane.ZAxis, RhinoMath.ToRadians(angle));
                        var moveTransform = LanlalorTransform.TransformCompound(new ITransform[] { orientation, scaling, rotation }).Value;
                        // This renames the source object on each iteration, not the copy. The name
                        // is taken on by the duplicate that follows; the group keeps the branch's
                        // name.
                        SetObjectName(idList[i], j);
                        var tmpGuid = DuplicateAndTransform(idList[i], moveTransform);
                        // ObjectTable.Duplicate returns Guid.Empty when it fails, so copies that
                        // fail are left out of both the group and the output.
                        if (tmpGuid != Guid.Empty) copyIds.Add(tmpGuid);
                    }
                    if (isGroup)
                    {
                        var rhinoGroups = Document.Groups;
                        //名前がかぶったGroupができるとSelectする際に問題が発生するためDateTimeをくっつける
                        var tmpString = groupName;
                        if (rhinoGroups.FindName(groupName) != null)
                        {
                            tmpString += DateTime.Now.ToString();
                        }
                        // Groups.Add returns the new group's index, and that index is what
                        // AddToGroup needs.
                        var groupIndex = rhinoGroups.Add(tmpString);
                        rhinoGroups.AddToGroup(groupIndex, copyIds);
                    }
                    // Each branch's ids are stored whether or not grouping is on, keeping the
                    // output branches aligned with the ids.
                    GuidGroups.Add(copyIds);
                }
            }
            // This point is also reached with a false toggle. Null means no run has happened yet,
            // so nothing is output.
            if (GuidGroups == null) return;
            var targetPath = DA.ParameterTargetPath(0);
            // Each id is wrapped as geometric goo, and the nested lists are built into a tree
            // under output 0's target path.
            var gooList = GuidGroups.Select(c => c.Select(o => GH_Convert.ToGeometricGoo(o)));
            DA.SetDataTree(0, Split_Curves.ListToTree_Components(gooList, targetPath));
        }
        /// <summary>
        /// Each path of indexTree is rebuilt with the values at those indices. For example, values
        /// [a, b, c, d] and branch [2, 0] give [c, a] under the same path.
        /// </summary>
        private DataTree<T> ReorderByIndexTree<T>(IEnumerable<T> values, DataTree<int> indexTree)
        {
            var tmpDT = new DataTree<T>();
            foreach (var path in indexTree.Paths)
            {
                var branch = indexTree.Branch(path);
                // ElementAt walks the sequence for each lookup. An index past the end of values throws,
                // which is why the lists are sized to the point count beforehand.
                var items = branch.Select(o => values.ElementAt(o));
                tmpDT.AddRange(items, path);
            }
            return tmpDT;
        }
        /// <summary>
        /// Listの要素数が一致していない場合一致するまで最後の要素でListを補完する
        /// </summary>
        /// <param name="b"></param>
        /// <param name="c"></param>
        /// <returns></returns>
        private IEnumerable<T2> PadToCount<T,T2>(IEnumerable<T> b, IEnumerable<T2> c)
        {
            // If either sequence is null, c is returned as is, so nothing is padded.
            if (b == null || c == null)
            {
                return c;
            }
            var cc = c.Count();
            var bc = b.Count();
            var ba = bc - cc;
            // When c is already at least as long as b, it is returned unchanged; a longer c is not
            // trimmed.
            if (ba <= 0)
            {
                return c;
            }
            var addc = new List<T2>();
            addc.AddRange(c);
            // The shortfall ba is filled with copies of c's last element. For example, b has 4
            // items and c is [x, y], giving [x, y, y, y].
            var adda = LanlalorTools.CopyDataByCount(c.ElementAt(cc - 1), ba);
            addc.AddRange(adda);
            return addc;
        }
        #endregion
        /// <summary>
        /// サブメニューを追加するための関数
        /// </summary>
        /// <param name="menu"></param>
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            base.AppendAdditionalComponentMenuItems(menu);
            ToolStripMenuItem tmpTSmenu;
            // The item's checked state shows the current group flag, read with the same key and
            // default as SolveInstance.
            tmpTSmenu = GH_DocumentObject.Menu_AppendItem(menu, LookupString(13686), OnGroupMenuClick,
                true, GetValue(LookupString(9914), true));
            //チェックができる関数のツールチップの設定の仕方
            tmpTSmenu.ToolTipText = ActiveTexts[11];
        }
        /// <summary>
        /// サブメニューのイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnGroupMenuClick(object sender, EventArgs e)
        {
            // The undo label is chosen from the state before the flip, so undo restores that
            // state.
            var IsChecked = GetValue(LookupString(9914), false);
            if (!IsChecked)
            {
                RecordUndoEvent(LookupString(13742));
            }
            else
            {
                RecordUndoEvent(LookupString(13714));
            }
            // The flag is inverted and the solution expired, so the new setting takes effect in
            // the next solve. New objects are created only while the toggle is true.
            SetValue(LookupString(9914), !GetValue(LookupString(9914), true));
            ExpireSolution(true);
        }
        /// <summary>
        /// Bool値と連動してメッセージを切り替える
        /// </summary>
        protected override void ValuesChanged()
        {
            // The message shows the group label while grouping is on and is cleared when it is
            // off.
            var isGroup = GetValue(LookupString(9914), true);
            if (isGroup) Message = LookupString(9914);
            else Message = "";
        }
        #region 補間メソッド
        /// <summary>
        /// pa needs at least ten entries: 0 for the component, 1–8 for the inputs in registration
        /// order, and 9 for the output.
        /// </summary>
        public void UpdateParam(List<string> pa)
        {
            Description = pa[0];
            Params.Input[0].Description = pa[1];
            Params.Input[1].Description = pa[2];
            Params.Input[2].Description = pa[3];
            Params.Input[3].Description = pa[4];
            Params.Input[4].Description = pa[5];
            Params.Input[5].Description = pa[6];
            Params.Input[6].Description = pa[7];
            Params.Input[7].Description = pa[8];
            Params.Output[0].Description = pa[9];
        }
        #endregion
        #region プライベートメソッド
        private Guid DuplicateAndTransform(Guid guid, Transform xform)
        {
            // The new id comes from Duplicate and is returned unchanged after the transform is
            // applied to that copy.
            var DuplicateId = Objects.Duplicate(guid);
            Objects.Transform(DuplicateId, xform, true);

            return DuplicateId;
        }
        /// <summary>
        /// 番号から名前を作り、オブジェクトの名前に設定する
        /// </summary>
        /// <param name="guid"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        private string SetObjectName(Guid guid, int count)
        {
            // The name is built from the per-point counter j. It is returned to the caller, which
            // ignores it.
            var tmpstring = string.Format(LookupString(13774), count);
            var checkGuid = guid != Guid.Empty;
            if (checkGuid)
            {
                var getobject = Objects.FindId(guid);
                if (getobject != null)
                {
                    var getobjectAttributes = getobject.Attributes;
                    getobjectAttributes.Name = tmpstring;
                    // The attributes are written back to the document object with the quiet flag
                    // set.
                    Objects.ModifyAttributes(getobject, getobjectAttributes, true);
                }
            }
            return tmpstring;
        }
        /// <summary>
        /// Every user-facing string, and the component id, is fetched from StringTable by its
        /// numeric id.
        /// </summary>
        internal static string LookupString(int id)
        {
            return StringTable.Default.p3FUn4AA20(id);
        }
        #endregion
        #region Properties
        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Resources.iZswfGpHV7();

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid => new Guid(LookupString(13794));
        public override GH_Exposure Exposure => GH_Exposure.primary;
        /// <summary>
        /// Help text is the current description followed by entry 10 of the active texts.
        /// </summary>
        protected override string HelpDescription => this.Description + ActiveTexts[10];
        #endregion
        /// <summary>
        /// Runs once before any instance, filling two twelve-entry text lists and choosing the
        /// active texts from them.
        /// </summary>
        static AddGeometrys()
        {
            DescriptionTexts = new List<string>(new string[]
            {
            LookupString(13870),
            LookupString(13906),
            LookupString(13932),
            LookupString(14010),
            LookupString(14040),
            LookupString(14088),
            LookupString(14132),
            LookupString(14170),
            LookupString(14206),
            LookupString(14218),
            LookupString(14254),
            LookupString(14412),
            }
            );
            InputNames = new List<string>(new string[]
            {
            LookupString(14464),
            LookupString(14564),
            LookupString(14622),
            LookupString(14758),
            LookupString(14822),
            LookupString(14928),
            LookupString(15032),
            LookupString(15148),
            LookupString(15290),
            LookupString(15338),
            LookupString(15412),
            LookupString(15838),
             }
            );
            ActiveTexts = DataInteractionClass.DisplayChinese(DescriptionTexts, InputNames);
        }

        /// <summary>
        /// The base constructor registers the parameters, so UpdateParam can overwrite their
        /// descriptions straight afterwards with this instance's active texts.
        /// </summary>
        public AddGeometrys() : base("AddGeometrys", "AddGeometrys", DescriptionTexts[0], "Lanlalor", "Document")
        {
            ActiveTexts = DataInteractionClass.DisplayChinese(DescriptionTexts, InputNames);
            UpdateParam(ActiveTexts);
        }
        #region 属性Attribute
        public static List<string> DescriptionTexts { get; set; }
        public static List<string> InputNames { get; set; }
        public static List<string> ActiveTexts { get; set; }
        /// <summary>
        /// Kept across solutions, so a false toggle can re-output the last result; null until the
        /// first run with the toggle on.
        /// </summary>
        private List<List<Guid>> GuidGroups;
        private ObjectTable Objects;
        private RhinoDoc Document;
        #endregion
    }
}
