/*
 * Holds one curve and face pair so that the extension can run as a background task. Compute hands
 * both to CalculateTarget.
 */
using Grasshopper;
using Grasshopper.Kernel;
using Point = Rhino.Geometry.Point;
using Rhino;
using Rhino.Collections;
using Rhino.Geometry;

namespace BriviMex
{
    partial class ExtendCrvOnSrf
    {
        // 生成曲线目标
        private sealed partial class ExtendJob
        {
            public Curve curve;
            public BrepFace surface;
            public ExtendJob() { }
            internal SolveResults Compute() => CalculateTarget(surface, curve);
        }
    }
}
