/*
 * Wraps the curve from one solve so that a task can return it and SolveInstance can later write it
 * to the output.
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
        public class SolveResults
        {
            public Curve Value { get; set; }
            public SolveResults()
            {
            }
        }
    }
}
