// Stand-in for RhinoCommon: Mesh.GetNakedEdges, which Rhino3dm lacks, as an extension member. It joins the
// mesh's topology edges that have a single face into polylines (closed loops end on their first point).
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
    public static class MeshNakedEdges
    {
        extension(Mesh mesh)
        {
            /// <summary>The naked edges joined into polylines, or null when the mesh has none.</summary>
            public Polyline[] GetNakedEdges()
            {
                var edges = mesh.TopologyEdges;
                var open = new List<IndexPair>();
                for (int i = 0; i < edges.Count; i++)
                    if (edges.GetConnectedFaces(i).Length == 1) open.Add(edges.GetTopologyVertices(i));
                if (open.Count == 0) return null;
                var loops = new List<Polyline>();
                while (open.Count > 0)
                {
                    var chain = new List<int> { open[0].I, open[0].J };
                    open.RemoveAt(0);
                    for (int k = 0; k < open.Count && chain[0] != chain[chain.Count - 1]; k++)
                    {
                        int first = chain[0], last = chain[chain.Count - 1];
                        var e = open[k];
                        if (e.I == last) chain.Add(e.J);
                        else if (e.J == last) chain.Add(e.I);
                        else if (e.I == first) chain.Insert(0, e.J);
                        else if (e.J == first) chain.Insert(0, e.I);
                        else continue;
                        open.RemoveAt(k);
                        k = -1;
                    }
                    loops.Add(new Polyline(chain.Select(v => (Point3d)mesh.TopologyVertices[v])));
                }
                return loops.ToArray();
            }
        }
    }
}
