/*
 * Pairs a Brep data tree with an int data tree; both properties stay null until assigned.
 */
using Grasshopper;
using Rhino.Geometry;

namespace Lanlalor.Geometry
{
    public class SurfaceTypeSolveResults
    {
        public DataTree<Brep> Value { get; set; }
        public DataTree<int> Indexs { get; set; }
        public SurfaceTypeSolveResults()
        {
        }
    }
}
