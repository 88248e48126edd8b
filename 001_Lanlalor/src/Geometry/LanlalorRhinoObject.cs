/*
 * Explodes a block instance, nested blocks included, and returns each inner object's geometry
 * placed by the transform Explode reports for it, along with the attributes from the same call.
 * The second overload also returns each inner object's Id and the transform array itself. The
 * geometry and Id lists share indexes, and attributes keep the order Explode gives them.
 */
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Types.Transforms;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using Rhino.UI;
using System;
using System.Collections.Generic;
using GH_IO.Types;
using Rhino.DocObjects;

namespace Lanlalor.Geometry
{
    public static class LanlalorRhinoObject
    {
        public static List<GeometryBase> TryGetGeometry(this InstanceObject block, out List<ObjectAttributes> attrs)
        {
            List<GeometryBase> geos = new List<GeometryBase>();
            List<ObjectAttributes> attrsList = new List<ObjectAttributes>();

            // 执行部分
            // 临时的块数据
            block.Explode(true, out RhinoObject[] innerObjs, out ObjectAttributes[] attrsBuffer, out Transform[] trans);

            // 获取几何和保持块的原始位置
            for (int i = 0; i < innerObjs.Length; i++)
            {
                GeometryBase geo = innerObjs[i].Geometry;

                // Each geometry is moved by the transform at the same index, relying on Explode's
                // object and transform arrays lining up; no duplicate is made here before
                // transforming.
                geo.Transform(trans[i]);

                geos.Add(geo);
            }

            // 获取属性
            for (int j = 0; j < attrsBuffer.Length; j++)
            {
                // Attributes are copied over one by one in the order Explode returned them.
                var attrF = attrsBuffer[j];
                attrsList.Add(attrF);
            }

            attrs = attrsList;

            return geos;
        }

        /// <summary>
        /// Works like the overload above, but also reports each inner object's Id and hands the
        /// caller Explode's transform array directly.
        /// </summary>
        public static List<GeometryBase> TryGetGeometry(this InstanceObject block, out List<ObjectAttributes> attrs, out List<Guid> guids, out Transform[] trans)
        {
            List<GeometryBase> geos = new List<GeometryBase>();
            List<ObjectAttributes> attrsList = new List<ObjectAttributes>();
            List<Guid> guidsList = new List<Guid>();

            // 执行部分
            // 临时的块数据
            block.Explode(true, out RhinoObject[] innerObjs, out ObjectAttributes[] attrsBuffer, out trans);

            // 获取几何和保持块的原始位置
            for (int i = 0; i < innerObjs.Length; i++)
            {
                var oi = innerObjs[i];
                GeometryBase geo = oi.Geometry;

                geo.Transform(trans[i]);

                geos.Add(geo);
                // The Id is added in the same step as the geometry, so geos[i] and guids[i] refer
                // to the same inner object.
                guidsList.Add(oi.Id);
            }

            // 获取属性
            for (int j = 0; j < attrsBuffer.Length; j++)
            {
                var attrF = attrsBuffer[j];
                attrsList.Add(attrF);
            }

            attrs = attrsList;
            guids = guidsList;

            return geos;
        }
    }
}
