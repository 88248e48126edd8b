// Stand-in for Grasshopper: transformation goo. GH_Transform holds a list of transforms whose product is
// its Value; the Transforms namespace has the kinds the plug-in builds.
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;
using Grasshopper.Kernel.Types.Transforms;

namespace Grasshopper.Kernel.Types.Transforms
{
    public interface ITransform
    {
        Transform ToMatrix();
        ITransform Duplicate();
    }

    public class Generic : ITransform
    {
        public Transform Matrix;
        public Generic(Transform matrix) { Matrix = matrix; }
        public Transform ToMatrix() => Matrix;
        public ITransform Duplicate() => new Generic(Matrix);
    }

    public class Orientation : ITransform
    {
        public Plane PlaneA, PlaneB;
        public Orientation(Plane a, Plane b) { PlaneA = a; PlaneB = b; }
        public Transform ToMatrix() => Transform.PlaneToPlane(PlaneA, PlaneB);
        public ITransform Duplicate() => new Orientation(PlaneA, PlaneB);
    }

    public class Scale : ITransform
    {
        public Plane Plane; public double X, Y, Z;
        public Scale(Plane plane, double factor) : this(plane, factor, factor, factor) { }
        public Scale(Plane plane, double x, double y, double z) { Plane = plane; X = x; Y = y; Z = z; }
        public Transform ToMatrix() => Transform.Scale(Plane, X, Y, Z);
        public ITransform Duplicate() => new Scale(Plane, X, Y, Z);
    }

    /// <summary>Rotation by an angle in radians about an axis through a centre.</summary>
    public class Rotation : ITransform
    {
        public Point3d Center; public Vector3d Axis; public double Angle;
        public Rotation(Point3d center, Vector3d axis, double angle) { Center = center; Axis = axis; Angle = angle; }
        public Transform ToMatrix() => Transform.Rotation(Angle, Axis, Center);
        public ITransform Duplicate() => new Rotation(Center, Axis, Angle);
    }

    public class Translation : ITransform
    {
        public Vector3d Motion;
        public Translation(Vector3d motion) { Motion = motion; }
        public Transform ToMatrix() => Transform.Translation(Motion);
        public ITransform Duplicate() => new Translation(Motion);
    }
}

namespace Grasshopper.Kernel.Types
{
    public class GH_Transform : GH_Goo<Transform>
    {
        private bool m_cached;

        public GH_Transform() { m_value = Transform.Identity; }
        public GH_Transform(Transform value) { CompoundTransforms.Add(new Generic(value)); }
        public GH_Transform(ITransform transform) { CompoundTransforms.Add(transform); }

        /// <summary>Applied in list order: the first transform acts first.</summary>
        public List<ITransform> CompoundTransforms { get; } = new List<ITransform>();

        public override Transform Value
        {
            get
            {
                if (!m_cached)
                {
                    m_value = CompoundTransforms.Aggregate(Transform.Identity, (acc, t) => t.ToMatrix() * acc);
                    m_cached = true;
                }
                return m_value;
            }
            set { CompoundTransforms.Clear(); CompoundTransforms.Add(new Generic(value)); ClearCaches(); }
        }

        public void ClearCaches() => m_cached = false;
        public override bool IsValid => Value.IsValid;
        public override object ScriptVariable() => Value;
        public override string ToString() => "Transform (" + CompoundTransforms.Count + ")";
        public override IGH_Goo Duplicate()
        {
            var copy = new GH_Transform();
            copy.CompoundTransforms.AddRange(CompoundTransforms.Select(t => t.Duplicate()));
            return copy;
        }
        public override bool CastFrom(object source)
        {
            var u = GH_Format.Unwrap(source);
            if (u is Transform x) { Value = x; return true; }
            return false;
        }
        public override bool CastTo<Q>(out Q target)
        {
            if (typeof(Q) == typeof(Transform)) { target = (Q)(object)Value; return true; }
            return base.CastTo(out target);
        }
    }
}
