// Stand-in for Grasshopper: goo, the wrappers that carry data through parameters. They cast as
// Grasshopper's do: text to number, integer, boolean, point "{x,y,z}", interval "a To b" and Guid; a Guid
// to the geometry of the Rhino document object it refers to.
using System;
using System.Globalization;
using System.Linq;
using GH_IO.Serialization;
using Rhino;
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types
{
    public interface IGH_Goo
    {
        bool IsValid { get; }
        string TypeName { get; }
        string TypeDescription { get; }
        IGH_Goo Duplicate();
        bool CastFrom(object source);
        bool CastTo<Q>(out Q target);
        object ScriptVariable();
        string ToString();
    }

    /// <summary>
    /// Grasshopper's IGH_GeometricGoo also declares members such as LoadGeometry, ClearCaches and
    /// Morph, which this stub interface leaves out.
    /// </summary>
    public interface IGH_GeometricGoo : IGH_Goo
    {
        BoundingBox Boundingbox { get; }
        Guid ReferenceID { get; set; }
        bool IsReferencedGeometry { get; }
        IGH_GeometricGoo DuplicateGeometry();
        IGH_GeometricGoo Transform(Transform xform);
        BoundingBox GetBoundingBox(Transform xform);
    }

    /// <summary>
    /// Grasshopper's own GH_Goo&lt;T&gt; leaves IsValid, TypeName, TypeDescription, Duplicate and
    /// ToString abstract. This stub gives defaults for all of them except Duplicate, so a subclass
    /// builds without overriding those four.
    /// </summary>
    public abstract class GH_Goo<T> : IGH_Goo, GH_ISerializable
    {
        /// <summary>
        /// m_value is public in this stub, whereas Grasshopper's GH_Goo&lt;T&gt; keeps it as a
        /// protected field.
        /// </summary>
        public T m_value;

        protected GH_Goo() { }
        protected GH_Goo(T value) { m_value = value; }

        public virtual T Value { get => m_value; set => m_value = value; }
        public virtual bool IsValid => m_value != null;
        /// <summary>
        /// This default, not found in Grasshopper, takes the class name and strips "GH_". So
        /// GH_Number reports "Number", and GH_ObjectWrapper reports "ObjectWrapper".
        /// </summary>
        public virtual string TypeName => GetType().Name.Replace("GH_", "");
        public virtual string TypeDescription => TypeName;
        public abstract IGH_Goo Duplicate();
        public virtual object ScriptVariable() => m_value;
        public override string ToString() => m_value == null ? "Null" : GH_Format.Text(m_value);

        public virtual bool CastFrom(object source)
        {
            source = GH_Format.Unwrap(source);
            if (source is T t) { m_value = t; return true; }
            return false;
        }

        public virtual bool CastTo<Q>(out Q target)
        {
            object v = m_value;
            if (v is Q q) { target = q; return true; }
            target = default(Q);
            return false;
        }

        public virtual bool Write(GH_IWriter writer) => true;
        public virtual bool Read(GH_IReader reader) => true;
    }

    public abstract class GH_GeometricGoo<T> : GH_Goo<T>, IGH_GeometricGoo
    {
        protected GH_GeometricGoo() { }
        protected GH_GeometricGoo(T value) : base(value) { }

        public Guid ReferenceID { get; set; }
        public bool IsReferencedGeometry => ReferenceID != Guid.Empty;
        public virtual BoundingBox Boundingbox => GetBoundingBox(Rhino.Geometry.Transform.Identity);
        public abstract IGH_GeometricGoo DuplicateGeometry();
        public override IGH_Goo Duplicate() => DuplicateGeometry();
        public abstract IGH_GeometricGoo Transform(Transform xform);
        public abstract BoundingBox GetBoundingBox(Transform xform);

        /// <summary>A Guid casts to the geometry of the document object it names.</summary>
        public override bool CastFrom(object source)
        {
            source = GH_Format.Unwrap(source);
            if (source is string s && Guid.TryParse(s.Trim(), out var sid)) source = sid;
            if (source is Guid id)
            {
                var obj = RhinoDoc.ActiveDoc?.Objects.FindId(id);
                if (obj == null || !CastFrom(obj.Geometry)) return false;
                ReferenceID = id;
                return true;
            }
            return base.CastFrom(source);
        }

        public override bool CastTo<Q>(out Q target)
        {
            if (typeof(Q) == typeof(Guid) && IsReferencedGeometry) { target = (Q)(object)ReferenceID; return true; }
            if (base.CastTo(out target)) return true;
            if (m_value is GeometryBase g && typeof(Q) == typeof(GeometryBase)) { target = (Q)(object)g; return true; }
            return false;
        }
    }

    /// <summary>Geometry goo whose value is a Rhino GeometryBase.</summary>
    public abstract class GH_RhinoGeometryGoo<T> : GH_GeometricGoo<T> where T : GeometryBase
    {
        protected GH_RhinoGeometryGoo() { }
        protected GH_RhinoGeometryGoo(T value) : base(value) { }
        protected abstract GH_RhinoGeometryGoo<T> Make(T value);
        public override IGH_GeometricGoo DuplicateGeometry()
        {
            var copy = Make(m_value == null ? null : (T)m_value.Duplicate());
            copy.ReferenceID = ReferenceID;
            return copy;
        }
        public override IGH_GeometricGoo Transform(Transform xform)
        {
            if (m_value == null) return null;
            var g = (T)m_value.Duplicate();
            g.Transform(xform);
            return Make(g);
        }
        public override BoundingBox GetBoundingBox(Transform xform)
        {
            if (m_value == null) return BoundingBox.Empty;
            var bb = m_value.GetBoundingBox(true);
            bb.Transform(xform);
            return bb;
        }
        public override bool IsValid => m_value != null && m_value.IsValid;
    }

    /// <summary>Text forms of values, as Grasshopper prints and parses them.</summary>
    public static class GH_Format
    {
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        public static object Unwrap(object source)
        {
            while (source is IGH_Goo goo && !(source is GH_ObjectWrapper))
            {
                var v = goo.ScriptVariable();
                if (ReferenceEquals(v, source)) break;
                source = v;
            }
            if (source is GH_ObjectWrapper w) source = w.Value;
            return source;
        }

        public static string Num(double d) => d.ToString("0.######", Inv);
        public static string Point(Point3d p) => "{" + Num(p.X) + ", " + Num(p.Y) + ", " + Num(p.Z) + "}";

        public static string Text(object v)
        {
            switch (v)
            {
                case double d: return Num(d);
                case Point3d p: return Point(p);
                case Vector3d vec: return Point(new Point3d(vec));
                case Interval i: return Num(i.T0) + " To " + Num(i.T1);
                case Plane pl: return "Plane (O:" + Point(pl.Origin) + " Z:" + Point(new Point3d(pl.ZAxis)) + ")";
                case Line l: return "Line (" + Point(l.From) + " - " + Point(l.To) + ")";
                case bool b: return b ? "True" : "False";
                default: return Convert.ToString(v, Inv);
            }
        }

        public static bool TryNumber(string s, out double d) =>
            double.TryParse(s.Trim(), NumberStyles.Float, Inv, out d);

        public static bool TryPoint(string s, out Point3d p)
        {
            p = Point3d.Unset;
            var parts = s.Trim().Trim('{', '}', '(', ')').Split(',');
            if (parts.Length < 2 || parts.Length > 3) return false;
            var v = new double[3];
            for (int i = 0; i < parts.Length; i++) if (!TryNumber(parts[i], out v[i])) return false;
            p = new Point3d(v[0], v[1], v[2]);
            return true;
        }

        public static bool TryInterval(string s, out Interval i)
        {
            i = Interval.Unset;
            var parts = s.Split(new[] { " To ", " to " }, StringSplitOptions.None);
            if (parts.Length == 1)
            {
                if (!TryNumber(parts[0], out var one)) return false;
                i = new Interval(0, one);
                return true;
            }
            if (parts.Length != 2 || !TryNumber(parts[0], out var a) || !TryNumber(parts[1], out var b)) return false;
            i = new Interval(a, b);
            return true;
        }
    }

    public class GH_Number : GH_Goo<double>
    {
        public GH_Number() { }
        public GH_Number(double value) : base(value) { }
        public GH_Number(GH_Number other) : base(other.m_value) { }
        public override bool IsValid => true;
        public override IGH_Goo Duplicate() => new GH_Number(m_value);
        public override bool CastFrom(object source) => GH_Convert.ToDouble(source, out m_value, GH_Conversion.Both);
        public override bool CastTo<Q>(out Q target)
        {
            if (typeof(Q) == typeof(int) || typeof(Q) == typeof(GH_Integer))
            {
                object r = typeof(Q) == typeof(int) ? (object)(int)Math.Round(m_value) : new GH_Integer((int)Math.Round(m_value));
                target = (Q)r; return true;
            }
            if (typeof(Q) == typeof(string)) { target = (Q)(object)ToString(); return true; }
            return base.CastTo(out target);
        }
    }

    public class GH_Integer : GH_Goo<int>
    {
        public GH_Integer() { }
        public GH_Integer(int value) : base(value) { }
        public override bool IsValid => true;
        public override IGH_Goo Duplicate() => new GH_Integer(m_value);
        public override bool Write(GH_IWriter writer) { writer.SetInt32("Integer", m_value); return true; }
        public override bool Read(GH_IReader reader) { m_value = reader.GetInt32("Integer"); return true; }
        public override bool CastFrom(object source) => GH_Convert.ToInt32(source, out m_value, GH_Conversion.Both);
        public override bool CastTo<Q>(out Q target)
        {
            if (typeof(Q) == typeof(double)) { target = (Q)(object)(double)m_value; return true; }
            if (typeof(Q) == typeof(string)) { target = (Q)(object)ToString(); return true; }
            return base.CastTo(out target);
        }
    }

    public class GH_Boolean : GH_Goo<bool>
    {
        public GH_Boolean() { }
        public GH_Boolean(bool value) : base(value) { }
        public override bool IsValid => true;
        public override IGH_Goo Duplicate() => new GH_Boolean(m_value);
        public override bool CastFrom(object source) => GH_Convert.ToBoolean(source, out m_value, GH_Conversion.Both);
    }

    public class GH_String : GH_Goo<string>
    {
        public GH_String() { }
        public GH_String(string value) : base(value) { }
        public override IGH_Goo Duplicate() => new GH_String(m_value);
        public override bool CastFrom(object source) => GH_Convert.ToString(source, out m_value, GH_Conversion.Both);
        public override bool CastTo<Q>(out Q target)
        {
            if (base.CastTo(out target)) return true;
            var goo = GH_Convert.ToGoo(m_value);
            if (typeof(Q) == typeof(double) && GH_Convert.ToDouble(m_value, out var d, GH_Conversion.Both)) { target = (Q)(object)d; return true; }
            if (typeof(Q) == typeof(int) && GH_Convert.ToInt32(m_value, out var i, GH_Conversion.Both)) { target = (Q)(object)i; return true; }
            if (typeof(Q) == typeof(bool) && GH_Convert.ToBoolean(m_value, out var b, GH_Conversion.Both)) { target = (Q)(object)b; return true; }
            if (typeof(Q) == typeof(Guid) && Guid.TryParse(m_value?.Trim(), out var g)) { target = (Q)(object)g; return true; }
            return false;
        }
    }

    public class GH_Guid : GH_Goo<Guid>
    {
        public GH_Guid() { }
        public GH_Guid(Guid value) : base(value) { }
        public override bool IsValid => true;
        public override IGH_Goo Duplicate() => new GH_Guid(m_value);
        public override bool Write(GH_IWriter writer) { writer.SetGuid("Guid", m_value); return true; }
        public override bool Read(GH_IReader reader) { m_value = reader.GetGuid("Guid"); return true; }
        public override string ToString() => m_value.ToString();
        public override bool CastFrom(object source)
        {
            if (source is IGH_GeometricGoo gg && gg.IsReferencedGeometry) { m_value = gg.ReferenceID; return true; }
            source = GH_Format.Unwrap(source);
            if (source is Guid g) { m_value = g; return true; }
            if (source is Rhino.DocObjects.RhinoObject ro) { m_value = ro.Id; return true; }
            return source is string s && Guid.TryParse(s.Trim(), out m_value);
        }
    }

    public class GH_Point : GH_GeometricGoo<Point3d>
    {
        public GH_Point() { }
        public GH_Point(Point3d value) : base(value) { }
        public override bool IsValid => m_value.IsValid;
        public override IGH_GeometricGoo DuplicateGeometry() => new GH_Point(m_value) { ReferenceID = ReferenceID };
        public override IGH_GeometricGoo Transform(Transform xform) { var p = m_value; p.Transform(xform); return new GH_Point(p); }
        public override BoundingBox GetBoundingBox(Transform xform) { var p = m_value; p.Transform(xform); return new BoundingBox(p, p); }
        public override bool CastFrom(object source)
        {
            if (source is string || source is GH_String) return GH_Convert.ToPoint3d(source, ref m_value, GH_Conversion.Both);
            var u = GH_Format.Unwrap(source);
            if (u is Rhino.Geometry.Point pt) { m_value = pt.Location; return true; }
            if (u is Vector3d v) { m_value = new Point3d(v); return true; }
            if (u is Plane pl) { m_value = pl.Origin; return true; }
            return base.CastFrom(source);
        }
        public override bool CastTo<Q>(out Q target)
        {
            if (typeof(Q) == typeof(Vector3d)) { target = (Q)(object)new Vector3d(m_value); return true; }
            if (typeof(Q) == typeof(GeometryBase) || typeof(Q) == typeof(Rhino.Geometry.Point)) { target = (Q)(object)new Rhino.Geometry.Point(m_value); return true; }
            return base.CastTo(out target);
        }
    }

    public class GH_Vector : GH_Goo<Vector3d>
    {
        public GH_Vector() { }
        public GH_Vector(Vector3d value) : base(value) { }
        public override bool IsValid => m_value.IsValid;
        public override IGH_Goo Duplicate() => new GH_Vector(m_value);
        public override bool CastFrom(object source) => GH_Convert.ToVector3d(source, ref m_value, GH_Conversion.Both);
    }

    public class GH_Plane : GH_GeometricGoo<Plane>
    {
        public GH_Plane() { m_value = Plane.WorldXY; }
        public GH_Plane(Plane value) : base(value) { }
        public override bool IsValid => m_value.IsValid;
        public override IGH_GeometricGoo DuplicateGeometry() => new GH_Plane(m_value);
        public override IGH_GeometricGoo Transform(Transform xform) { var p = m_value; p.Transform(xform); return new GH_Plane(p); }
        public override BoundingBox GetBoundingBox(Transform xform) { var p = m_value.Origin; p.Transform(xform); return new BoundingBox(p, p); }
        public override bool CastFrom(object source)
        {
            var u = GH_Format.Unwrap(source);
            if (u is Point3d p) { m_value = new Plane(p, Vector3d.ZAxis); return true; }
            if (u is string s && GH_Format.TryPoint(s, out var sp)) { m_value = new Plane(sp, Vector3d.ZAxis); return true; }
            if (u is Curve c && c.TryGetPlane(out var cp)) { m_value = cp; return true; }
            return base.CastFrom(source);
        }
    }

    public class GH_Line : GH_GeometricGoo<Line>
    {
        public GH_Line() { }
        public GH_Line(Line value) : base(value) { }
        public override bool IsValid => m_value.IsValid;
        public override IGH_GeometricGoo DuplicateGeometry() => new GH_Line(m_value);
        public override IGH_GeometricGoo Transform(Transform xform) { var l = m_value; l.Transform(xform); return new GH_Line(l); }
        public override BoundingBox GetBoundingBox(Transform xform) { var l = m_value; l.Transform(xform); return l.BoundingBox; }
        public override bool CastFrom(object source)
        {
            var u = GH_Format.Unwrap(source);
            if (u is Curve c && c.IsLinear(RhinoMath.ZeroTolerance)) { m_value = new Line(c.PointAtStart, c.PointAtEnd); ReferenceID = (source as IGH_GeometricGoo)?.ReferenceID ?? Guid.Empty; return true; }
            return base.CastFrom(source);
        }
        public override bool CastTo<Q>(out Q target)
        {
            if (typeof(Q) == typeof(Curve) || typeof(Q) == typeof(GeometryBase)) { target = (Q)(object)new LineCurve(m_value); return true; }
            if (typeof(Q) == typeof(GH_Curve)) { target = (Q)(object)new GH_Curve(new LineCurve(m_value)); return true; }
            return base.CastTo(out target);
        }
    }

    public class GH_Rectangle : GH_GeometricGoo<Rectangle3d>
    {
        public GH_Rectangle() { }
        public GH_Rectangle(Rectangle3d value) : base(value) { }
        public override bool IsValid => m_value.IsValid;
        public override IGH_GeometricGoo DuplicateGeometry() => new GH_Rectangle(m_value);
        public override IGH_GeometricGoo Transform(Transform xform) { var c = m_value.ToNurbsCurve(); c.Transform(xform); return new GH_Curve(c); }
        public override BoundingBox GetBoundingBox(Transform xform) { var c = m_value.ToNurbsCurve(); c.Transform(xform); return c.GetBoundingBox(true); }
        public override bool CastTo<Q>(out Q target)
        {
            if (typeof(Q) == typeof(Curve) || typeof(Q) == typeof(GeometryBase)) { target = (Q)(object)m_value.ToNurbsCurve(); return true; }
            return base.CastTo(out target);
        }
    }

    public class GH_Box : GH_GeometricGoo<Box>
    {
        public GH_Box() { }
        public GH_Box(Box value) : base(value) { }
        public override bool IsValid => m_value.IsValid;
        public override IGH_GeometricGoo DuplicateGeometry() => new GH_Box(m_value);
        public override IGH_GeometricGoo Transform(Transform xform) { var b = m_value.ToBrep(); b.Transform(xform); return new GH_Brep(b); }
        public override BoundingBox GetBoundingBox(Transform xform) { var b = m_value.ToBrep(); b.Transform(xform); return b.GetBoundingBox(true); }
        public override bool CastTo<Q>(out Q target)
        {
            if (typeof(Q) == typeof(Brep) || typeof(Q) == typeof(GeometryBase)) { target = (Q)(object)m_value.ToBrep(); return true; }
            return base.CastTo(out target);
        }
    }

    public class GH_Interval : GH_Goo<Interval>
    {
        public GH_Interval() { }
        public GH_Interval(Interval value) : base(value) { }
        public override bool IsValid => m_value.IsValid;
        public override IGH_Goo Duplicate() => new GH_Interval(m_value);
        public override bool CastFrom(object source)
        {
            var u = GH_Format.Unwrap(source);
            if (u is string s) return GH_Format.TryInterval(s, out m_value);
            if (u is double d) { m_value = new Interval(0, d); return true; }
            if (u is int i) { m_value = new Interval(0, i); return true; }
            return base.CastFrom(source);
        }
    }

    public class GH_Colour : GH_Goo<System.Drawing.Color>
    {
        public GH_Colour() { }
        public GH_Colour(System.Drawing.Color value) : base(value) { }
        public override bool IsValid => true;
        public override IGH_Goo Duplicate() => new GH_Colour(m_value);
        public override bool CastFrom(object source)
        {
            var u = GH_Format.Unwrap(source);
            if (u is string s)
            {
                var parts = s.Split(',');
                if (parts.Length >= 3 && parts.All(p => int.TryParse(p.Trim(), out _)))
                {
                    var v = parts.Select(p => int.Parse(p.Trim())).ToArray();
                    m_value = v.Length == 4 ? System.Drawing.Color.FromArgb(v[0], v[1], v[2], v[3]) : System.Drawing.Color.FromArgb(v[0], v[1], v[2]);
                    return true;
                }
                m_value = System.Drawing.Color.FromName(s.Trim());
                return m_value.IsKnownColor;
            }
            return base.CastFrom(source);
        }
    }

    public class GH_Curve : GH_RhinoGeometryGoo<Curve>
    {
        public GH_Curve() { }
        public GH_Curve(Curve value) : base(value) { }
        protected override GH_RhinoGeometryGoo<Curve> Make(Curve value) => new GH_Curve(value);
        public override bool CastFrom(object source)
        {
            var u = GH_Format.Unwrap(source);
            if (u is Line l) { m_value = new LineCurve(l); return true; }
            if (u is Polyline pl) { m_value = new PolylineCurve(pl); return true; }
            if (u is Circle c) { m_value = new ArcCurve(c); return true; }
            if (u is Arc a) { m_value = new ArcCurve(a); return true; }
            if (u is Rectangle3d r) { m_value = r.ToNurbsCurve(); return true; }
            if (u is Brep b && b.Edges.Count == 1) { m_value = b.Edges[0].DuplicateCurve(); return true; }
            return base.CastFrom(source);
        }
    }

    public class GH_Surface : GH_RhinoGeometryGoo<Brep>
    {
        public GH_Surface() { }
        public GH_Surface(Brep value) : base(value) { }
        public GH_Surface(Surface value) : base(value?.ToBrep()) { }
        protected override GH_RhinoGeometryGoo<Brep> Make(Brep value) => new GH_Surface(value);
        public override bool CastFrom(object source)
        {
            var u = GH_Format.Unwrap(source);
            if (u is Surface s) { m_value = s.ToBrep(); return true; }
            if (u is Extrusion e) { m_value = e.ToBrep(); return m_value.Faces.Count == 1 || true; }
            if (u is Brep b && b.Faces.Count == 1) { m_value = b; return true; }
            // A referenced object (its Guid, or the Guid as text) is looked up and cast by the rules above.
            return !(u is GeometryBase) && base.CastFrom(source);
        }
        public override bool CastTo<Q>(out Q target)
        {
            if (typeof(Q) == typeof(Surface) && m_value != null) { target = (Q)(object)m_value.Faces[0]; return true; }
            if (typeof(Q) == typeof(BrepFace) && m_value != null) { target = (Q)(object)m_value.Faces[0]; return true; }
            return base.CastTo(out target);
        }
    }

    public class GH_Brep : GH_RhinoGeometryGoo<Brep>
    {
        public GH_Brep() { }
        public GH_Brep(Brep value) : base(value) { }
        protected override GH_RhinoGeometryGoo<Brep> Make(Brep value) => new GH_Brep(value);
        public override bool CastFrom(object source)
        {
            var u = GH_Format.Unwrap(source);
            if (u is Surface s) { m_value = s.ToBrep(); return true; }
            if (u is Extrusion e) { m_value = e.ToBrep(); return true; }
            if (u is Box bx) { m_value = bx.ToBrep(); return true; }
            return base.CastFrom(source);
        }
        public override bool CastTo<Q>(out Q target)
        {
            if ((typeof(Q) == typeof(Surface) || typeof(Q) == typeof(BrepFace)) && m_value != null && m_value.Faces.Count == 1) { target = (Q)(object)m_value.Faces[0]; return true; }
            return base.CastTo(out target);
        }
    }

    public class GH_Mesh : GH_RhinoGeometryGoo<Mesh>
    {
        public GH_Mesh() { }
        public GH_Mesh(Mesh value) : base(value) { }
        protected override GH_RhinoGeometryGoo<Mesh> Make(Mesh value) => new GH_Mesh(value);
    }

    /// <summary>Any other Rhino geometry (text, dots, extrusions, point clouds ...).</summary>
    public class GH_GeometryGoo : GH_RhinoGeometryGoo<GeometryBase>
    {
        public GH_GeometryGoo() { }
        public GH_GeometryGoo(GeometryBase value) : base(value) { }
        protected override GH_RhinoGeometryGoo<GeometryBase> Make(GeometryBase value) => new GH_GeometryGoo(value);
        public override string TypeName => m_value?.GetType().Name ?? "Geometry";
    }

    public class GH_ObjectWrapper : GH_Goo<object>
    {
        public GH_ObjectWrapper() { }
        public GH_ObjectWrapper(object value) : base(value) { }
        public override IGH_Goo Duplicate() => new GH_ObjectWrapper(m_value);
        public override bool CastFrom(object source) { m_value = source is GH_ObjectWrapper w ? w.Value : source; return true; }
        public override bool CastTo<Q>(out Q target)
        {
            if (m_value is Q q) { target = q; return true; }
            if (m_value is IGH_Goo g) return g.CastTo(out target);
            target = default(Q);
            return false;
        }
    }
}
