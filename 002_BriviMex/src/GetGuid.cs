/*
 * A Grasshopper component with no inputs that outputs the Rhino objects held in _guidsAndObjs as
 * four parallel trees: Guids, geometry, attributes and type names. BuildObjectTree fills that
 * dictionary, grouped by object type, from the pick order recorded by the selection event handlers
 * or, when nothing is recorded, from the current Rhino selection, and then schedules a new
 * solution. SolveInstance turns each type group into branches, appending them to four
 * list-of-lists fields that AfterSolveInstance empties after every solve. Write and Read keep the
 * dictionary in the Grasshopper file, and a menu toggle stored under the value key "Guid" decides
 * whether it is written and sets the component message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;

using Rhino;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Rhino.DocObjects;
using Rhino.Geometry;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Data;
using Lanlalor.Data;
using ComponentAttributesUi;

namespace BriviMex
{
    public partial class GetGuid : GH_Component, ILanlalorUpdataInterface
    {
        /// <summary>
        /// Description strings by index: 0 for the component, 1 to 4 for the outputs, 5 appended to
        /// the help text and 6 used as the menu tooltip. The static constructor fills them before
        /// any instance initializer or base constructor call reads them.
        /// </summary>
        private static List<String> _defaultParams;
        private static List<String> _alternateParams;

        /// <summary>
        /// Built from both static lists once per instance; UpdateParam and the help and tooltip
        /// text all read from this list, so it needs at least seven entries.
        /// </summary>
        private List<String> _getParam = DataInteractionClass.DisplayChinese(_defaultParams, _alternateParams);
        private Boolean _orderSelected;
        // 按物体类型名称保存的选择（类型名称 -> Guid）
        private Dictionary<String, GH_Structure<GH_Guid>> _guidsAndObjs = new Dictionary<String, GH_Structure<GH_Guid>>();
        // 按选择顺序记录的物体（Guid -> 选择时间与物体）
        private Dictionary<Guid, MyData> _objToSelect = new Dictionary<Guid, MyData>();
        /// <summary>
        /// The four output lists run in parallel: the branch at index k of each one describes the
        /// same group of objects, and each inner list becomes one tree branch.
        /// </summary>
        private List<List<Guid>> _getOutGuid = new List<List<Guid>>();
        private List<List<GeometryBase>> _getOutGeom = new List<List<GeometryBase>>();
        private List<List<ObjectAttributes>> _getOutGeoAttri = new List<List<ObjectAttributes>>();
        private List<List<String>> _getTypeNames = new List<List<String>>();

        /// <summary>
        /// The base constructor already reads _defaultParams[0], which works because the static
        /// constructor runs before the first instance is created.
        /// </summary>
        public GetGuid() : base("GetGuid", "GetGuid", _defaultParams[0], "Lanlalor", "Document")
        {
            // The outputs registered by the base constructor must already exist here, because
            // UpdateParam writes their descriptions.
            this.UpdateParam(this._getParam);
        }

        static GetGuid()
        {
            _alternateParams = new List<string>
            {
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                ""
            };
            _defaultParams = new List<string>
            {
                "从Rhino3d中获取物体的名称，按照物体的类型进行分组，输出成DataTree树状结构，可以运用在后续的为选择物体功能中",
                "通过Rhino3d视图窗口中选择的物体名称，返回一个GUID，输出为DataTree树状结构",
                "将Rhino3d中选择的物体名称，按照物体的类型进行分组",
                "返回在Rhino3D中选择的物体名称",
                "允许用户选择物体为带入模式",
                "点击该开关后",
                "",
                "",
                ""
            };
        }

        public List<String> GetParam 
        { 
            get { return this._getParam; }
            set { this._getParam = value;}
        }

        /// <summary>
        /// AddOrderSelection checks this flag; while it is false, the selection events are not
        /// subscribed and no pick order is recorded.
        /// </summary>
        public Boolean OrderSelected
        {
            get{ return this._orderSelected;}
            set{ this._orderSelected = value;}
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // The output order 0 to 3 here must match the indices used by DA.SetDataTree in
            // SolveInstance.
            pManager.AddParameter(new Param_Guid(), "Guid", "Guid", _defaultParams[1], GH_ParamAccess.tree);
            pManager.AddGeometryParameter("物体(仅选择最外层几何物体)", "Obj", _defaultParams[2], GH_ParamAccess.tree);
            pManager.AddGenericParameter("物体属性", "Attr", _defaultParams[3], GH_ParamAccess.tree);
            pManager.AddGenericParameter("物体类型", "Type", _defaultParams[4], GH_ParamAccess.tree);
            // Hides the preview of the geometry output (index 1) in the Rhino viewports.
            pManager.HideParameter(1);
        }

        /// <summary>
        /// Rebuilds every output from the stored Guids on each solve by looking each object up
        /// again in the active document. If the dictionary is empty, no output is set at all.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            try
            {
                var doc = Rhino.RhinoDoc.ActiveDoc;
                List<GeometryBase> geometryBases = null;
                List<Guid> guid = null;
                List<ObjectAttributes> objectAttributes = null;

                if (this._guidsAndObjs != null && this._guidsAndObjs.Count != 0) 
                {
                    foreach (var o in this._guidsAndObjs)
                    {
                        if (o.Key == ObjectType.InstanceReference.ToString())
                        {
                            // Find runs twice for each Guid: once to keep only valid, undeleted
                            // objects, and again to cast each survivor to InstanceObject.
                            var g = o.Value.Select(g4 => ToGuid(g4)).Where(g4 => doc.Objects.Find(g4) is RhinoObject cO && cO.IsValid && !cO.IsDeleted).Select(g3 => (InstanceObject)doc.Objects.Find(g3));
                            foreach (var it in g)
                            {
                                geometryBases = new List<GeometryBase>();
                                guid = new List<Guid>();
                                objectAttributes = new List<ObjectAttributes>();
                                Transform[] trans = null;
                                // Passing true also explodes nested blocks; the pieces, attributes
                                // and transforms come back as parallel arrays, so index i refers
                                // to the same piece in all three.
                                it.Explode(true, out RhinoObject[] cv, out ObjectAttributes[] objA, out trans);
                                guid.Add(it.Id);

                                for (var i = 0; i < cv.Length; i++)
                                {
                                    var geo = cv[i].Geometry;
                                    var type = geo.ObjectType;
                                    // These kinds get a null entry instead of transformed
                                    // geometry, so the geometry list stays the same length as the
                                    // attribute list.
                                    if (type == ObjectType.MorphControl || type == ObjectType.Annotation || type == ObjectType.TextDot || type == ObjectType.Cage || type == ObjectType.Hatch)
                                    {
                                        geometryBases.Add(null);
                                    }
                                    else
                                    {
                                        // Applies the piece's transform from the explode to its
                                        // geometry before adding it to the output.
                                        geo.Transform(trans[i]);
                                        geometryBases.Add(geo);
                                    }
                                }

                                foreach (var attributes in objA)
                                {
                                    objectAttributes.Add(attributes);
                                }

                                // Each block instance gets its own branch: the Guid branch holds
                                // only the instance Id, while the geometry and attribute branches
                                // hold one item per exploded piece.
                                this._getOutGuid.Add(guid);
                                this._getOutGeom.Add(geometryBases);
                                this._getOutGeoAttri.Add(objectAttributes);
                            }
                        }
                        else if (o.Key == ObjectType.PointSet.ToString())
                        {
                            // Find returns null for an object deleted since it was picked; it is
                            // left out, as are deleted objects of the other kinds below.
                            var g = o.Value.Select(g4 => ToGuid(g4)).Select(g3 => (PointCloudObject)doc.Objects.Find(g3)).Where(g3 => g3 != null);
                            foreach (var pcO in g)
                            {
                                guid = new List<Guid>();
                                objectAttributes = new List<ObjectAttributes>();

                                var pcG = pcO.PointCloudGeometry;
                                var re = pcG.AsReadOnlyListOfPoints();
                                // Each point in the cloud becomes its own geometry item, so this
                                // branch can be much longer than its single-item Guid and
                                // attribute branches.
                                geometryBases = re.Select(p => Grasshopper.Kernel.GH_Convert.ToGeometryBase(p)).ToList();

                                objectAttributes.Add(pcO.Attributes);
                                guid.Add(pcO.Id);

                                this._getOutGuid.Add(guid);
                                this._getOutGeom.Add(geometryBases);
                                this._getOutGeoAttri.Add(objectAttributes);
                            }
                        }
                        else if (o.Key == ObjectType.Light.ToString() || o.Key == ObjectType.Annotation.ToString() || o.Key == ObjectType.TextDot.ToString() || o.Key == ObjectType.Hatch.ToString() || o.Key == ObjectType.Cage.ToString() || o.Key == ObjectType.MorphControl.ToString())
                        {
                            // All objects of these kinds share a single branch; each one outputs
                            // its Guid and attributes with a null geometry placeholder.
                            geometryBases = new List<GeometryBase>();
                            guid = new List<Guid>();
                            objectAttributes = new List<ObjectAttributes>();
                            var g = o.Value.Select(g4 => ToGuid(g4)).Select(g3 => doc.Objects.Find(g3)).Where(g3 => g3 != null);
                            foreach (RhinoObject geo in g)
                            {
                                geometryBases.Add(null);

                                guid.Add(geo.Id);

                                objectAttributes.Add(geo.Attributes);
                            }
                            this._getOutGuid.Add(guid);
                            this._getOutGeom.Add(geometryBases);
                            this._getOutGeoAttri.Add(objectAttributes);
                        }
                        else
                        {
                            // Every other type shares one branch per key, holding the document
                            // geometry of each object as it is.
                            geometryBases = new List<GeometryBase>();
                            guid = new List<Guid>();
                            objectAttributes = new List<ObjectAttributes>();
                            var g = o.Value.Select(g4 => ToGuid(g4)).Select(g3 => doc.Objects.Find(g3)).Where(g3 => g3 != null);
                            // With no Guids the key still gets empty branches, keeping branch
                            // positions aligned with the type names in _getTypeNames.
                            if (g.Count() == 0)
                            {
                                this._getOutGuid.Add(new List<Guid>());
                                this._getOutGeom.Add(new List<GeometryBase>());
                                this._getOutGeoAttri.Add(new List<ObjectAttributes>());
                            }
                            foreach (RhinoObject geo in g)
                            {
                                geometryBases.Add(geo.Geometry);
                                guid.Add(geo.Id);
                                objectAttributes.Add(geo.Attributes);
                            }
                            this._getOutGuid.Add(guid);
                            this._getOutGeom.Add(geometryBases);
                            this._getOutGeoAttri.Add(objectAttributes);
                        }
                        // One type name is added per branch the key has built, so type names and
                        // branches follow the same order even where a key gives a branch per
                        // block instance or point cloud.
                        while (this._getTypeNames.Count < this._getOutGuid.Count) this._getTypeNames.Add(new List<string>() { o.Key });
                    }

                    // ListToTree turns each inner list into one branch, keeping the list order.
                    DA.SetDataTree(0, LanlalorDataTree.ListToTree<Guid>(this._getOutGuid));
                    DA.SetDataTree(1, LanlalorDataTree.ListToTree<GeometryBase>(this._getOutGeom));
                    DA.SetDataTree(2, LanlalorDataTree.ListToTree<ObjectAttributes>(this._getOutGeoAttri));
                    DA.SetDataTree(3, LanlalorDataTree.ListToTree<string>(this._getTypeNames));
                }
            }
            catch (Exception)
            {
                // If any lookup, cast or conversion throws, every output is set to an empty tree
                // instead of partial data.
                DA.SetDataTree(0, new GH_Structure<GH_Guid>());
                DA.SetDataTree(1, new GH_Structure<IGH_Goo>());
                DA.SetDataTree(2, new GH_Structure<IGH_Goo>());
                DA.SetDataTree(3, new GH_Structure<GH_String>());
            }
        }

        /// <summary>
        /// Starts from Guid.Empty and lets GH_Convert fill in the value with both primary and
        /// secondary conversion allowed.
        /// </summary>
        private static Guid ToGuid(GH_Guid g)
        {
            Guid id = Guid.Empty;
            GH_Convert.ToGUID(g, out id, GH_Conversion.Both);
            return id;
        }

        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            base.AppendAdditionalComponentMenuItems(menu);
            ToolStripMenuItem item;
            // The check mark shows the stored "Guid" value, which defaults to true when it has
            // never been set.
            item = Menu_AppendItem(menu, "保留树状数据结构", new EventHandler(OrderSelectedClicked), true, this.GetValue("Guid", true));
            item.ToolTipText = this._getParam[6];
        }

        private void OrderSelectedClicked(Object sender, EventArgs e)
        {
            var v = this.GetValue("Guid", false);
            if (!v)
            {
                this.RecordUndoEvent("不允许不保留物体的树状数据结构");
            }
            else
            { 
                this.RecordUndoEvent("不允许保留物体的树状数据结构");
            }

            // Flips the stored flag; setting the value triggers ValuesChanged, which updates the
            // message, and the solution is then expired so it recomputes.
            this.SetValue("Guid", !(this.GetValue("Guid", true)));
            this.ExpireSolution(true);
        }

        protected override void ValuesChanged()
        {
            // Mirrors the same "Guid" flag in the text shown under the component, using the same
            // default of true as the menu.
            Boolean o = this.GetValue("Guid", true);
            if (o)
            {
                this.Message = "保留树状数据结构";   
            }
            else
            {
                this.Message = "不保留树状数据结构";
            }
        }

        public override Boolean Write(GH_IO.Serialization.GH_IWriter writer)
        {
            // The selection is written only while the flag is on; otherwise only the base
            // component state is saved, and Read finds no "GuidName" chunks.
            if (this.GetValue("Guid", true))
            {
                var i = 0;
                foreach ( var kp in this._guidsAndObjs) 
                {
                    // Chunks are numbered from 0 with no gaps, which is what the loop in Read
                    // depends on.
                    var w = writer.CreateChunk("GuidName", i);
                    i++;
                    w.SetString("Name", kp.Key);
                    var gw = w.CreateChunk("Guids");
                    kp.Value.Write(gw);
                }
            }

            return base.Write(writer);
        }

        public override Boolean Read(GH_IO.Serialization.GH_IReader reader)
        {
            // Clears before loading, so whatever was in the file replaces the current selection
            // completely.
            this._guidsAndObjs.Clear();
            var i = 0;
            // Stops at the first missing index; any chunks written with later indices after a gap
            // would never be read.
            while (i < int.MaxValue)
            {
                var r = reader.FindChunk("GuidName", i);
                var j = r == null;
                if (j) { break; }
                var s = r.GetString("Name");
                var gr = r.FindChunk("Guids");
                var gd = new GH_Structure<GH_Guid>();
                gd.Read(gr);
                // Dictionary.Add throws on a repeated name; names come from unique dictionary keys
                // in Write, so each appears at most once.
                this._guidsAndObjs.Add(s, gd);
                i++;
            }

            return base.Read(reader);
        }

        internal void BuildObjectTree()
        {
            // Replaces the whole grouped selection each time it is called; earlier groups are not
            // merged in.
            this._guidsAndObjs.Clear();
            var doc = Rhino.RhinoDoc.ActiveDoc;
            IOrderedEnumerable<IGrouping<ObjectType, RhinoObject>> objectss;

            var guids = this._objToSelect.Keys.ToList();
            // ToList never returns null; an empty list means no pick order was recorded, so the
            // live Rhino selection is used instead.
            if (guids == null || guids.Count == 0)
            {
                // Both true arguments include lights and grips in the selected objects; invalid
                // objects are dropped before grouping.
                objectss = doc.Objects.GetSelectedObjects(true, true).Where(o => o.IsValid).GroupBy(i => i.ObjectType).OrderBy(i => i.Key);
            }
            else
            {
                // Sorts the recorded objects by their Index before grouping. GroupBy keeps that
                // order within each group, while the groups themselves are ordered by the
                // ObjectType enum value.
                objectss = this._objToSelect.Values.OrderBy(v => v.Index).Select(o => o.Geos).Where(o => o.IsValid).GroupBy(i => i.ObjectType).OrderBy(i => i.Key);
            }

            foreach (var item in objectss)
            {
                ObjectType Key = item.Key;
                var name = Key.ToString();
                IEnumerable<GH_Guid> guidItem = item.Select(o => new GH_Guid(o.Id));
                GH_Structure<GH_Guid> gh_Goos = new GH_Structure<GH_Guid>();
                gh_Goos.AppendRange(guidItem);

                this._guidsAndObjs.Add(name, gh_Goos);
            }

            var ghDoc = this.OnPingDocument();
            if (ghDoc != null)
            {
                // Schedules a solution 10 ms later; DelSch expires this component during that
                // solution so its outputs pick up the new dictionary.
                ghDoc.ScheduleSolution(10, DelSch);
            }
        }

        /// <summary>
        /// Handles both select and deselect events. It adds newly picked objects with the current
        /// time and removes deselected ones, then asks for a recompute.
        /// </summary>
        private void DesSelection(object sdr, RhinoObjectSelectionEventArgs e)
        {
            var s = e.Selected;

            if (s)
            {
                foreach (var obj in e.RhinoObjects)
                {
                    var guid = obj.Id;
                    if (this._objToSelect.ContainsKey(guid))
                    {
                        continue;
                    }
                    // An object that is already recorded is skipped, so selecting it again keeps
                    // its first entry and time.
                    this._objToSelect.Add(guid, new MyData(DateTime.Now, obj));
                }
            }
            else
            {
                foreach (var obj in e.RhinoObjects) 
                {
                    var guid = obj.Id;
                    if (!this._objToSelect.ContainsKey(guid))
                    {
                        continue;
                    }
                    this._objToSelect.Remove(guid);
                }
            }
            
            this.ExpireSolution(true);
        }

        private void DeselAll(object sdr, RhinoDeselectAllObjectsEventArgs e)
        {
            // Deselecting everything in Rhino drops the whole recorded order.
            this._objToSelect.Clear();
            this.ExpireSolution(true);
        }

        public void AddOrderSelection()
        {
            var o = this.OrderSelected;
            if (!o) return;
            // Removing each handler before adding it means repeated calls leave one subscription,
            // not several.
            RhinoDoc.SelectObjects -= DesSelection;
            RhinoDoc.SelectObjects += DesSelection;
            RhinoDoc.DeselectObjects -= DesSelection;
            RhinoDoc.DeselectObjects += DesSelection;
            RhinoDoc.DeselectAllObjects -= DeselAll;
            RhinoDoc.DeselectAllObjects += DeselAll;
        }

        public void RemoveOrderSelection()
        {
            RhinoDoc.SelectObjects -= DesSelection;
            RhinoDoc.DeselectObjects -= DesSelection;
            RhinoDoc.DeselectAllObjects -= DeselAll;
            // Clearing the record makes the next BuildObjectTree fall back to the current Rhino
            // selection.
            this._objToSelect.Clear();
        }

        private void DelSch(GH_Document doc)
        {
            // Passing false only marks the component as expired; the solution scheduled by
            // BuildObjectTree then recomputes it.
            this.ExpireSolution(false);
        }

        protected override void AfterSolveInstance()
        {
            // SolveInstance only appends to these lists, so clearing them after each solve stops
            // branches from piling up across solutions.
            this._getOutGeoAttri.Clear();
            this._getOutGuid.Clear();
            this._getOutGeom.Clear();
            this._getTypeNames.Clear();
        }

        public override void CreateAttributes()
        {
            this.m_attributes = new CustomComponentAttributes(this);
        }

        public void UpdateParam(List<String> pa) 
        {
            // pa needs at least five entries: index 0 for the component description and 1 to 4 for
            // the outputs in registration order.
            this.Description = pa[0];
            this.Params.Output[0].Description = pa[1];
            this.Params.Output[1].Description = pa[2];
            this.Params.Output[2].Description = pa[3];
            this.Params.Output[3].Description = pa[4];
        }

        /// <summary>
        /// Help text is the current component description followed by entry 5 of the selected
        /// parameter list.
        /// </summary>
        protected override string HelpDescription => this.Description + this._getParam[5];

        protected override Bitmap Icon
            => Properties.Resources.积木_列表_组_分组_plus;

        public override GH_Exposure Exposure => GH_Exposure.primary;

        public override Guid ComponentGuid
            => new Guid("c5aba903-385a-48d9-9c8f-da13b6f21ef1");
    }
}
