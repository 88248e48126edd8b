// Stand-in for Grasshopper: parameters. An input collects its data from its sources (or its persistent
// data when none is connected), casts each item to its own goo type, then applies reverse, flatten/graft
// and simplify; outputs hold what their component set.
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel
{
    public interface IGH_Param : IGH_ActiveObject
    {
        Type Type { get; }
        string TypeName { get; }
        GH_ParamKind Kind { get; }
        GH_ParamAccess Access { get; set; }
        bool Optional { get; set; }
        GH_DataMapping DataMapping { get; set; }
        bool Reverse { get; set; }
        bool Simplify { get; set; }
        bool Hidden { get; set; }
        bool MutableNickName { get; set; }
        GH_ParamWireDisplay WireDisplay { get; set; }
        IGH_Structure VolatileData { get; }
        int VolatileDataCount { get; }
        IList<IGH_Param> Sources { get; }
        IList<IGH_Param> Recipients { get; }
        int SourceCount { get; }
        void AddSource(IGH_Param source);
        void RemoveSource(IGH_Param source);
        void RemoveAllSources();
        void CollectData();
        IGH_Goo CreateGoo(object data);
        IGH_DocumentObject Owner { get; set; }
        void AddVolatileData(GH_Path path, int index, object data);
        void ExpireDownStreamObjects();
    }

    internal interface IGH_ParamData
    {
        void PostProcess();
        void SetDefaults(object[] values);
        void EnsurePath(GH_Path path);
    }

    public abstract class GH_Param<T> : GH_ActiveObject, IGH_Param, IGH_ParamData where T : class, IGH_Goo
    {
        protected GH_Structure<T> m_data = new GH_Structure<T>();
        private readonly List<IGH_Param> m_sources = new List<IGH_Param>();
        private readonly List<IGH_Param> m_recipients = new List<IGH_Param>();

        protected GH_Param(GH_InstanceDescription tag) : base(tag.Name, tag.NickName, tag.Description, tag.Category, tag.SubCategory) { }
        protected GH_Param(GH_InstanceDescription tag, GH_ParamAccess access) : this(tag) { Access = access; }
        protected GH_Param(string name, string nickname, string description, string category, string subcategory, GH_ParamAccess access)
            : base(name, nickname, description, category, subcategory) { Access = access; }

        public Type Type => typeof(T);
        public virtual string TypeName => typeof(T).Name.Replace("GH_", "");
        public GH_ParamKind Kind => Owner == null ? GH_ParamKind.floating : (Owner is GH_Component c && c.Params.Output.Contains(this) ? GH_ParamKind.output : GH_ParamKind.input);
        public GH_ParamAccess Access { get; set; }
        public bool Optional { get; set; }
        public GH_DataMapping DataMapping { get; set; }
        public bool Reverse { get; set; }
        public bool Simplify { get; set; }
        public bool Hidden { get; set; }
        public bool MutableNickName { get; set; } = true;
        public GH_ParamWireDisplay WireDisplay { get; set; }
        public IGH_DocumentObject Owner { get; set; }

        public GH_Structure<T> VolatileData => m_data;
        IGH_Structure IGH_Param.VolatileData => m_data;
        public int VolatileDataCount => m_data.DataCount;
        public IList<IGH_Param> Sources => m_sources;
        public IList<IGH_Param> Recipients => m_recipients;
        public int SourceCount => m_sources.Count;

        public void AddSource(IGH_Param source)
        {
            if (m_sources.Contains(source)) return;
            m_sources.Add(source);
            source.Recipients.Add(this);
        }
        public void RemoveSource(IGH_Param source) { m_sources.Remove(source); source.Recipients.Remove(this); }
        public void RemoveAllSources() { foreach (var s in m_sources.ToList()) RemoveSource(s); }

        public override void CreateAttributes() => Attributes = new GH_FloatingParamAttributes(this);
        public override GH_Document OnPingDocument() => Owner != null ? Owner.OnPingDocument() : base.OnPingDocument();

        public override void ClearData() { base.ClearData(); m_data.Clear(); }

        /// <summary>Makes a goo of this parameter's type from any data, as Grasshopper's conversion does.</summary>
        public virtual IGH_Goo CreateGoo(object data)
        {
            if (data == null) return null;
            if (data is T t) return t;
            if (typeof(T) == typeof(IGH_Goo)) return GH_Convert.ToGoo(data);
            if (typeof(T) == typeof(IGH_GeometricGoo)) return GH_Convert.ToGeometricGoo(data);
            if (typeof(T).IsAbstract || typeof(T).IsInterface) return null;
            var goo = (T)Activator.CreateInstance(typeof(T));
            return goo.CastFrom(data) ? goo : null;
        }

        protected T Cast(IGH_Goo item)
        {
            if (item == null) return null;
            var goo = CreateGoo(item) as T;
            if (goo == null)
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Data conversion failed from {item.TypeName} to {TypeName}");
            return goo;
        }

        void IGH_ParamData.EnsurePath(GH_Path path) => m_data.EnsurePath(path);
        public void AddVolatileData(GH_Path path, int index, object data) => m_data.Insert(data is T t ? t : (T)CreateGoo(data), path, index);

        public virtual void SetDefaults(object[] values) { }

        /// <summary>The data this parameter holds when nothing is connected.</summary>
        protected virtual IGH_Structure LocalData => null;

        public virtual void CollectData()
        {
            m_data.Clear();
            if (m_sources.Count > 0)
            {
                // Empty branches are kept, as Grasshopper keeps them along a wire.
                foreach (var source in m_sources)
                    foreach (var path in source.VolatileData.Paths)
                    {
                        m_data.EnsurePath(path);
                        foreach (var item in source.VolatileData.get_Branch(path))
                            m_data.Append(Cast(item as IGH_Goo), path);
                    }
            }
            else if (LocalData != null)
            {
                foreach (var path in LocalData.Paths)
                {
                    m_data.EnsurePath(path);
                    foreach (var item in LocalData.get_Branch(path))
                        m_data.Append(Cast(item as IGH_Goo), path);
                }
            }
            PostProcess();
        }

        public void PostProcess()
        {
            if (Reverse)
                foreach (var path in m_data.Paths) m_data[path].Reverse();
            if (DataMapping == GH_DataMapping.Flatten) m_data.Flatten();
            else if (DataMapping == GH_DataMapping.Graft) m_data.Graft(GH_GraftMode.GraftAll);
            if (Simplify) m_data.Simplify(GH_SimplificationMode.CollapseAllOverlaps);
        }

        public override void ComputeData()
        {
            if (Phase == GH_SolutionPhase.Computed) return;
            foreach (var s in m_sources)
                if (s.Owner is IGH_ActiveObject o) o.ComputeData(); else s.ComputeData();
            CollectData();
            Phase = GH_SolutionPhase.Computed;
        }

        public override void ExpireDownStreamObjects()
        {
            foreach (var r in m_recipients)
            {
                var target = (r.Owner as IGH_ActiveObject) ?? r;
                if (target.Phase != GH_SolutionPhase.Blank) target.ExpireSolution(false);
            }
        }
    }

    /// <summary>A parameter that can hold data of its own (set, or a default value).</summary>
    public abstract class GH_PersistentParam<T> : GH_Param<T> where T : class, IGH_Goo
    {
        private readonly GH_Structure<T> m_persistent = new GH_Structure<T>();

        protected GH_PersistentParam(GH_InstanceDescription tag) : base(tag) { }
        protected GH_PersistentParam(GH_InstanceDescription tag, GH_ParamAccess access) : base(tag, access) { }
        protected GH_PersistentParam(string name, string nickname, string description, string category, string subcategory)
            : base(name, nickname, description, category, subcategory, GH_ParamAccess.item) { }

        public GH_Structure<T> PersistentData => m_persistent;
        protected override IGH_Structure LocalData => m_persistent;

        public void SetPersistentData(params object[] values)
        {
            m_persistent.Clear();
            foreach (var v in values) m_persistent.Append((T)CreateGoo(v), new GH_Path(0));
        }
        public void ClearPersistentData() => m_persistent.Clear();
        public override void SetDefaults(object[] values) => SetPersistentData(values);
    }
}

namespace Grasshopper.Kernel.Parameters
{
    using Rhino.Geometry;

    public class Param_Number : GH_PersistentParam<GH_Number> { public Param_Number() : base(new GH_InstanceDescription("Number", "Num", "Contains a collection of floating point numbers", "Params", "Primitive")) { } public override Guid ComponentGuid => new Guid("3e8ca6be-fda8-4aaf-b5c0-3c54c8bb7312"); }
    public class Param_Integer : GH_PersistentParam<GH_Integer>
    {
        public Param_Integer() : base(new GH_InstanceDescription("Integer", "Int", "Contains a collection of integer numbers", "Params", "Primitive")) { } public override Guid ComponentGuid => new Guid("2e3ab970-8545-46bb-836c-1c11e5610bce");
        private readonly List<KeyValuePair<string, int>> m_named = new List<KeyValuePair<string, int>>();
        /// <summary>A value offered by name in the parameter's menu; choosing it makes it the persistent data.</summary>
        public void AddNamedValue(string name, int value) => m_named.Add(new KeyValuePair<string, int>(name, value));
        public override void AppendAdditionalMenuItems(System.Windows.Forms.ToolStripDropDown menu)
        {
            base.AppendAdditionalMenuItems(menu);
            foreach (var nv in m_named)
                Menu_AppendItem(menu, nv.Key, (s, e) => { SetPersistentData(nv.Value); ExpireSolution(true); }, true,
                    PersistentData.AllData(true).OfType<GH_Integer>().Any(g => g.Value == nv.Value));
        }
    }
    public class Param_Boolean : GH_PersistentParam<GH_Boolean> { public Param_Boolean() : base(new GH_InstanceDescription("Boolean", "Bool", "Contains a collection of boolean values", "Params", "Primitive")) { } public override Guid ComponentGuid => new Guid("cb95db89-6165-43b6-9c41-5702bc5bf137"); }
    public class Param_String : GH_PersistentParam<GH_String> { public Param_String() : base(new GH_InstanceDescription("Text", "Txt", "Contains a collection of text fragments", "Params", "Primitive")) { } public override Guid ComponentGuid => new Guid("3ede854e-c753-40eb-84cb-b48008f14fd4"); }
    public class Param_FilePath : GH_PersistentParam<GH_String> { public Param_FilePath() : base(new GH_InstanceDescription("File Path", "File", "Contains a collection of file paths", "Params", "Primitive")) { } public string FileFilter { get; set; } public override Guid ComponentGuid => new Guid("06953bda-1d37-4d58-9b38-4b3c74e54c8f"); }
    public class Param_Guid : GH_PersistentParam<GH_Guid> { public Param_Guid() : base(new GH_InstanceDescription("Guid", "ID", "Contains a collection of Globally Unique Identifiers", "Params", "Primitive")) { } public override Guid ComponentGuid => new Guid("faf6e3bb-4c84-4cbf-bd88-6d6a0db5667a"); }
    public class Param_Interval : GH_PersistentParam<GH_Interval> { public Param_Interval() : base(new GH_InstanceDescription("Domain", "Dom", "Contains a collection of numeric domains", "Params", "Primitive")) { } public override Guid ComponentGuid => new Guid("15b7afe5-d0d0-43e1-b894-34fcfe3be384"); }
    public class Param_Colour : GH_PersistentParam<GH_Colour> { public Param_Colour() : base(new GH_InstanceDescription("Colour", "Col", "Contains a collection of RGB colours", "Params", "Primitive")) { } public override Guid ComponentGuid => new Guid("203a91c3-287a-43b6-a9c5-ebb96240a650"); }
    public class Param_GenericObject : GH_PersistentParam<IGH_Goo> { public Param_GenericObject() : base(new GH_InstanceDescription("Data", "D", "Contains a collection of generic data", "Params", "Primitive")) { } public override Guid ComponentGuid => new Guid("8ec86459-bf01-4409-baee-174d0d2b13d0"); }
    public class Param_Point : GH_PersistentParam<GH_Point> { public Param_Point() : base(new GH_InstanceDescription("Point", "Pt", "Contains a collection of three-dimensional points", "Params", "Geometry")) { } public override Guid ComponentGuid => new Guid("fbac3e32-f100-4292-8692-77240a42fd1a"); }
    public class Param_Vector : GH_PersistentParam<GH_Vector> { public Param_Vector() : base(new GH_InstanceDescription("Vector", "Vec", "Contains a collection of three-dimensional vectors", "Params", "Geometry")) { } public override Guid ComponentGuid => new Guid("16ef3e75-e315-4899-b531-d3166b42dac9"); }
    public class Param_Plane : GH_PersistentParam<GH_Plane> { public Param_Plane() : base(new GH_InstanceDescription("Plane", "Pln", "Contains a collection of three-dimensional axis-systems", "Params", "Geometry")) { } public override Guid ComponentGuid => new Guid("4f8984c4-7c7a-4d69-b0a2-183cbb330d20"); }
    public class Param_Line : GH_PersistentParam<GH_Line> { public Param_Line() : base(new GH_InstanceDescription("Line", "Ln", "Contains a collection of line segments", "Params", "Geometry")) { } public override Guid ComponentGuid => new Guid("8529dbdf-9b6f-42e9-8e1f-c7a2bde56a70"); }
    public class Param_Rectangle : GH_PersistentParam<GH_Rectangle> { public Param_Rectangle() : base(new GH_InstanceDescription("Rectangle", "Rec", "Contains a collection of rectangles", "Params", "Geometry")) { } public override Guid ComponentGuid => new Guid("83da014b-a550-4bf5-89ff-16e54225bd5d"); }
    public class Param_Box : GH_PersistentParam<GH_Box> { public Param_Box() : base(new GH_InstanceDescription("Box", "Box", "Contains a collection of boxes", "Params", "Geometry")) { } public override Guid ComponentGuid => new Guid("c9482db6-bea9-448d-98ff-fed6d69a8efc"); }
    public class Param_Curve : GH_PersistentParam<GH_Curve> { public Param_Curve() : base(new GH_InstanceDescription("Curve", "Crv", "Contains a collection of generic curves", "Params", "Geometry")) { } public override Guid ComponentGuid => new Guid("d5967b9f-e8ee-436b-a8ad-29fdcecf32d5"); }
    public class Param_Surface : GH_PersistentParam<GH_Surface> { public Param_Surface() : base(new GH_InstanceDescription("Surface", "Srf", "Contains a collection of generic surfaces", "Params", "Geometry")) { } public override Guid ComponentGuid => new Guid("deaf8653-5528-4286-807c-3de8b8dad781"); }
    public class Param_Brep : GH_PersistentParam<GH_Brep> { public Param_Brep() : base(new GH_InstanceDescription("Brep", "B", "Contains a collection of Breps (Boundary REPresentations)", "Params", "Geometry")) { } public override Guid ComponentGuid => new Guid("919e146f-30ae-4aae-be34-4d72f555e7da"); }
    public class Param_Geometry : GH_PersistentParam<IGH_GeometricGoo> { public Param_Geometry() : base(new GH_InstanceDescription("Geometry", "Geo", "Contains a collection of generic geometry", "Params", "Geometry")) { } public override Guid ComponentGuid => new Guid("ac2bc2cb-70fb-4dd5-9c78-7e1ea97fe278"); }
    public class Param_Transform : GH_PersistentParam<GH_Transform> { public Param_Transform() : base(new GH_InstanceDescription("Transform", "X", "Contains a collection of transformations", "Params", "Primitive")) { } public override Guid ComponentGuid => new Guid("28f40e48-e739-4211-91bd-f4aefa5965f8"); }
}
