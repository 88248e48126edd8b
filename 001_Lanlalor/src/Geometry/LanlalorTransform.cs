/*
 * Combines any number of transforms, in the order given, into one compound Grasshopper transform.
 * Each is duplicated first, so the result does not share the caller's transform objects, and
 * cached data is cleared after the list is filled directly.
 */
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Types.Transforms;
using Rhino;
using Rhino.Collections;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino.Geometry;
using Rhino.Geometry.Collections;
using Rhino.Geometry.Intersect;

namespace Lanlalor.Geometry
{
    public static class LanlalorTransform
    {
        public static GH_Transform TransformCompound(params ITransform[] trans)
        {
            var gf = new GH_Transform();
            var xrr = gf.CompoundTransforms;

            foreach (var tr in trans)
            {
                xrr.Add(tr.Duplicate());
            }

            gf.ClearCaches();

            return gf;
        }
    }
}
