// Stand-in for Rhino's document objects: RhinoObject and its kinds (CurveObject, BrepObject,
// InstanceObject, TextObject, PointCloudObject, GripObject...) and InstanceDefinition (a block).
// A RhinoObject is a view of one record of the in-memory document, made anew by each lookup as
// Rhino does; its Geometry and Attributes are copies, so changing them leaves the document as it
// is until the ObjectTable is asked to change it. State (hidden, locked, selected, deleted) is
// read from the record.
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;

namespace Rhino.DocObjects
{
    /// <summary>One object of the document: a doc object, a block definition member or a grip.</summary>
    internal sealed class ObjectRecord
    {
        static uint s_serial;
        internal readonly uint Serial = ++s_serial;
        internal Guid Id;
        internal GeometryBase Geometry;
        internal ObjectAttributes Attributes;
        internal bool Deleted;
        internal int Selected;                 // 0 not, 1 selected, 2 selected persistently
        internal InstanceDefinition Definition; // set for block definition members
        internal List<ObjectRecord> Grips;      // set while grips are on
        internal ObjectRecord GripOwner;        // set for grips
        internal int GripIndex;
    }

    public class RhinoObject
    {
        internal readonly ObjectRecord R;
        readonly RhinoDoc _doc;
        GeometryBase _geometry;
        ObjectAttributes _attributes;

        internal RhinoObject(RhinoDoc doc, ObjectRecord record)
        {
            _doc = doc;
            R = record;
        }

        internal static RhinoObject Wrap(RhinoDoc doc, ObjectRecord r)
        {
            if (r == null) return null;
            if (r.GripOwner != null) return new GripObject(doc, r);
            switch (r.Geometry)
            {
                case InstanceReferenceGeometry _: return new InstanceObject(doc, r);
                case Curve _: return new CurveObject(doc, r);
                case Brep _: return new BrepObject(doc, r);
                case Extrusion _: return new ExtrusionObject(doc, r);
                case Rhino.Geometry.Point _: return new PointObject(doc, r);
                case PointCloud _: return new PointCloudObject(doc, r);
                case Mesh _: return new MeshObject(doc, r);
                case TextEntity _: return new TextObject(doc, r);
                case TextDot _: return new TextDotObject(doc, r);
                default: return new RhinoObject(doc, r);
            }
        }

        public RhinoDoc Document => _doc;
        public Guid Id => R.Id;
        public uint RuntimeSerialNumber => R.Serial;
        /// <summary>A copy of the object's geometry, kept by this RhinoObject.</summary>
        public GeometryBase Geometry => _geometry ?? (_geometry = R.Geometry.Duplicate());
        /// <summary>A copy of the object's attributes; ObjectTable.ModifyAttributes writes changes back.</summary>
        public ObjectAttributes Attributes => _attributes ?? (_attributes = R.Attributes.Duplicate());
        public virtual ObjectType ObjectType => R.GripOwner != null ? ObjectType.Grip : R.Geometry.ObjectType;
        public string Name => R.Attributes.Name;
        public bool IsValid => R.Geometry != null && R.Geometry.IsValid;
        public bool IsDeleted => R.Deleted;
        public bool IsHidden => R.Attributes.Mode == ObjectMode.Hidden;
        public bool IsLocked => R.Attributes.Mode == ObjectMode.Locked;
        public bool IsNormal => R.Attributes.Mode == ObjectMode.Normal;
        public bool IsInstanceDefinitionGeometry => R.Definition != null;
        public GeometryBase DuplicateGeometry() => R.Geometry.Duplicate();

        /// <summary>0: not selected, 1: selected, 2: selected persistently.</summary>
        public int IsSelected(bool checkSubObjects) => R.Selected;
        public bool IsSelectable() => _doc.Objects.IsSelectable(R);
        /// <summary>Selects or deselects the object; returns its selection state afterwards (0, 1 or 2).</summary>
        public int Select(bool on) => Select(on, true);
        public int Select(bool on, bool syncHighlight)
        {
            _doc.Objects.SetSelected(new[] { R }, on);
            return R.Selected;
        }

        /// <summary>Grips (control points) of curves, points, point clouds, meshes and single-face breps.</summary>
        public bool GripsOn
        {
            get => R.Grips != null;
            set => _doc.Objects.SetGrips(R, value);
        }

        /// <summary>The object's grips, or null when its grips are off.</summary>
        public GripObject[] GetGrips() =>
            R.Grips?.Select(g => (GripObject)Wrap(_doc, g)).ToArray();

        public override string ToString() => $"{GetType().Name} {Id}";
    }

    public class CurveObject : RhinoObject
    {
        internal CurveObject(RhinoDoc doc, ObjectRecord r) : base(doc, r) { }
        public Curve CurveGeometry => (Curve)Geometry;
    }

    public class BrepObject : RhinoObject
    {
        internal BrepObject(RhinoDoc doc, ObjectRecord r) : base(doc, r) { }
        public Brep BrepGeometry => (Brep)Geometry;
    }

    public class ExtrusionObject : RhinoObject
    {
        internal ExtrusionObject(RhinoDoc doc, ObjectRecord r) : base(doc, r) { }
        public Extrusion ExtrusionGeometry => (Extrusion)Geometry;
    }

    public class PointObject : RhinoObject
    {
        internal PointObject(RhinoDoc doc, ObjectRecord r) : base(doc, r) { }
        public Rhino.Geometry.Point PointGeometry => (Rhino.Geometry.Point)Geometry;
    }

    public class PointCloudObject : RhinoObject
    {
        internal PointCloudObject(RhinoDoc doc, ObjectRecord r) : base(doc, r) { }
        public PointCloud PointCloudGeometry => (PointCloud)Geometry;
    }

    public class MeshObject : RhinoObject
    {
        internal MeshObject(RhinoDoc doc, ObjectRecord r) : base(doc, r) { }
        public Mesh MeshGeometry => (Mesh)Geometry;
    }

    public class TextObject : RhinoObject
    {
        internal TextObject(RhinoDoc doc, ObjectRecord r) : base(doc, r) { }
        /// <summary>The same TextEntity as Geometry.</summary>
        public TextEntity TextGeometry => (TextEntity)Geometry;
        public string DisplayText => TextGeometry.PlainText;
    }

    public class TextDotObject : RhinoObject
    {
        internal TextDotObject(RhinoDoc doc, ObjectRecord r) : base(doc, r) { }
        public TextDot TextDotGeometry => (TextDot)Geometry;
    }

    public class GripObject : RhinoObject
    {
        internal GripObject(RhinoDoc doc, ObjectRecord r) : base(doc, r) { }
        public Guid OwnerId => R.GripOwner.Id;
        /// <summary>The grip's number among its owner's grips (the control point index).</summary>
        public int Index => R.GripIndex;
        public Point3d CurrentLocation => ((Rhino.Geometry.Point)R.Geometry).Location;
    }

    public class InstanceObject : RhinoObject
    {
        internal InstanceObject(RhinoDoc doc, ObjectRecord r) : base(doc, r) { }

        InstanceReferenceGeometry Reference => (InstanceReferenceGeometry)R.Geometry;
        public InstanceDefinition InstanceDefinition => Document.InstanceDefinitions.FindById(Reference.ParentIdefId);
        public Transform InstanceXform => Reference.Xform;
        public Point3d InsertionPoint
        {
            get
            {
                var p = Point3d.Origin;
                p.Transform(InstanceXform);
                return p;
            }
        }

        /// <summary>
        /// The block's definition objects with the transform that places each one where this
        /// instance shows it, and the attributes each would get when exploded (sources "by parent"
        /// take this instance's values). With explodeNestedInstances, nested blocks are opened in
        /// turn and their transforms composed.
        /// </summary>
        public void Explode(bool explodeNestedInstances, out RhinoObject[] pieces,
            out ObjectAttributes[] pieceAttributes, out Transform[] pieceTransforms)
        {
            var objs = new List<RhinoObject>();
            var attrs = new List<ObjectAttributes>();
            var xforms = new List<Transform>();
            Explode(InstanceDefinition, InstanceXform, R.Attributes, explodeNestedInstances, 0, objs, attrs, xforms);
            pieces = objs.ToArray();
            pieceAttributes = attrs.ToArray();
            pieceTransforms = xforms.ToArray();
        }

        void Explode(InstanceDefinition def, Transform xform, ObjectAttributes parent, bool nested, int depth,
            List<RhinoObject> objs, List<ObjectAttributes> attrs, List<Transform> xforms)
        {
            if (def == null || depth > 32) return;
            foreach (var member in def.Members.Where(m => !m.Deleted))
            {
                var a = ByParent(member.Attributes.Duplicate(), parent);
                var inner = member.Geometry as InstanceReferenceGeometry;
                if (nested && inner != null)
                {
                    Explode(Document.InstanceDefinitions.FindById(inner.ParentIdefId), xform * inner.Xform, a,
                        true, depth + 1, objs, attrs, xforms);
                    continue;
                }
                objs.Add(Wrap(Document, member));
                attrs.Add(a);
                xforms.Add(xform);
            }
        }

        static ObjectAttributes ByParent(ObjectAttributes a, ObjectAttributes parent)
        {
            a.Mode = ObjectMode.Normal;
            if (a.ColorSource == ObjectColorSource.ColorFromParent)
            {
                a.ColorSource = parent.ColorSource;
                a.ObjectColor = parent.ObjectColor;
            }
            if (a.LinetypeSource == ObjectLinetypeSource.LinetypeFromParent)
            {
                a.LinetypeSource = parent.LinetypeSource;
                a.LinetypeIndex = parent.LinetypeIndex;
            }
            if (a.MaterialSource == ObjectMaterialSource.MaterialFromParent)
            {
                a.MaterialSource = parent.MaterialSource;
                a.MaterialIndex = parent.MaterialIndex;
            }
            if (a.PlotColorSource == ObjectPlotColorSource.PlotColorFromParent)
            {
                a.PlotColorSource = parent.PlotColorSource;
                a.PlotColor = parent.PlotColor;
            }
            if (a.PlotWeightSource == ObjectPlotWeightSource.PlotWeightFromParent)
            {
                a.PlotWeightSource = parent.PlotWeightSource;
                a.PlotWeight = parent.PlotWeight;
            }
            return a;
        }
    }

    /// <summary>A block definition: named geometry stored around the origin, placed by InstanceObjects.</summary>
    public class InstanceDefinition
    {
        readonly RhinoDoc _doc;
        internal readonly List<ObjectRecord> Members = new List<ObjectRecord>();

        internal InstanceDefinition(RhinoDoc doc, int index, Guid id, string name, string description)
        {
            _doc = doc;
            Index = index;
            Id = id;
            Name = name;
            Description = description;
        }

        public Guid Id { get; }
        public int Index { get; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool IsDeleted { get; internal set; }
        public int ObjectCount => Members.Count(m => !m.Deleted);
        public RhinoObject Object(int index) => RhinoObject.Wrap(_doc, Members.Where(m => !m.Deleted).ElementAtOrDefault(index));
        public RhinoObject[] GetObjects() => Members.Where(m => !m.Deleted).Select(m => RhinoObject.Wrap(_doc, m)).ToArray();

        /// <summary>
        /// Instances of this block. wheretoLook: 0 placed in the document, 1 those and the ones
        /// nested in other definitions, 2 only the nested ones.
        /// </summary>
        public InstanceObject[] GetReferences(int wheretoLook)
        {
            var found = new List<ObjectRecord>();
            if (wheretoLook != 2)
                found.AddRange(_doc.Objects.Records.Where(r => !r.Deleted && IsMine(r)));
            if (wheretoLook != 0)
                found.AddRange(_doc.InstanceDefinitions.Where(d => !d.IsDeleted && d != this)
                    .SelectMany(d => d.Members).Where(r => !r.Deleted && IsMine(r)));
            return found.Select(r => (InstanceObject)RhinoObject.Wrap(_doc, r)).ToArray();
        }

        public bool InUse(int wheretoLook) => GetReferences(wheretoLook).Length > 0;

        bool IsMine(ObjectRecord r) => r.Geometry is InstanceReferenceGeometry g && g.ParentIdefId == Id;

        public override string ToString() => Name;
    }
}
