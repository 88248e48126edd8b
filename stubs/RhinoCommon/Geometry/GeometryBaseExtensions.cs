// Stand-in for RhinoCommon: GeometryBase.GeometryEquals, which Rhino3dm lacks: two geometries are
// equal when they are of the same kind and their geometric data (Rhino3dm's data CRC) is the same.
namespace Rhino.Geometry
{
    public static class GeometryBaseExtensions
    {
        extension(GeometryBase)
        {
            public static bool GeometryEquals(GeometryBase first, GeometryBase second)
            {
                if (ReferenceEquals(first, second)) return true;
                if (first == null || second == null || first.GetType() != second.GetType() || first.ObjectType != second.ObjectType) return false;
                return first.DataCRC(0) == second.DataCRC(0);
            }
        }
    }
}
