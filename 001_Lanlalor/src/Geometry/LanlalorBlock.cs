/*
 * Works with blocks in the active Rhino document: it tests whether an object is a block instance,
 * finds the instances of named definitions, and turns loose geometry into a placed block and back.
 * BakeBlock pairs geometry with attributes, builds a definition from them and inserts one instance
 * using the transform from GetTransform. ExplodeBlock goes the other way and returns an instance's
 * pieces at their model position, with their attributes and transforms. CheckBlockValid deletes a
 * definition by name. Every method reads RhinoDoc.ActiveDoc, so results follow whichever document
 * is active at call time.
 */
using Rhino;
using Rhino.DocObjects;
using Rhino.FileIO;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.UI;

namespace Lanlalor.Geometry
{
    public static class LanlalorBlock
    {
        public static bool IsBlock(Guid id)
        {
            // An id that is not in the document gives null here, which leads to the exception
            // below instead of a false result.
            RhinoObject rhObj = RhinoDoc.ActiveDoc.Objects.Find(id);

            if (rhObj != null)
            {
                return (rhObj.Geometry.ObjectType == ObjectType.InstanceReference) ? true : false;
            }
            else
            {
                throw new Exception("PlugIn.RhinoError_InvalidGuidOrId");
            }
        }

        public static bool IsBlock(GeometryBase geo)
        {
            return geo.ObjectType == ObjectType.InstanceReference ? true : false;
        }

        public static InstanceObject[] FindBlockByName(String blockName)
        {
            InstanceObject[] blocks;
            InstanceDefinition blockDef;
            if (blockName != null)
            {
                // When no definition has this name, the method returns null, not an empty array;
                // only a null name throws.
                blockDef = RhinoDoc.ActiveDoc.InstanceDefinitions.Find(blockName);
                if (blockDef != null)
                {
                    // The 0 is passed to GetReferences as is, and the returned instances are
                    // handed straight back.
                    blocks = blockDef.GetReferences(0);
                    return blocks;
                }
            }
            else
            {
                throw new Exception("PlugIn.RhinoError_NullValues");
            }
            return null;
        }

        public static List<Guid> FindBlockByName(List<String> blockNames)
        {
            List<Guid> ids = new List<Guid>();
            // Null names and names without a definition are skipped, so the result merges the ids
            // of all matching instances in list order and may be empty.
            foreach (string blockName in blockNames)
            {
                if (blockName != null)
                {
                    InstanceObject[] blocks = FindBlockByName(blockName);
                    if (blocks == null)
                    {
                        continue;
                    }
                    foreach (InstanceObject block in blocks)
                    {
                        ids.Add(block.Id);
                    }
                }
            }
            return ids;
        }

        /// <summary>
        /// The scale is 1 on every axis and the rotation is 0 radians, so placement reduces to a
        /// pure move to pt, e.g. pt (5,0,0) gives a shift of 5 along X.
        /// </summary>
        public static Transform GetTransform(Transform transform, Point3d pt)
        {
            Transform move = Rhino.Geometry.Transform.Translation(pt.X, pt.Y, pt.Z);
            Transform scale = Rhino.Geometry.Transform.Scale(Rhino.Geometry.Plane.WorldXY, 1, 1, 1);
            Transform rotation = Rhino.Geometry.Transform.Rotation(0, Vector3d.ZAxis, Point3d.Origin);
            Transform placement = Transform.Multiply(Transform.Multiply(move, scale), rotation);
            // A default Transform argument counts as no caller transform, so only the placement is
            // returned.
            if (transform != default(Transform))
            {
                // transform * placement applies the move first, then the caller's transform to the
                // moved result.
                return transform * placement;
            }
            else
            {
                return placement;
            }
        }
        public static String BakeBlock(List<GeometryBase> geometrys, String blockName, Point3d location, List<object> atts, Transform transform, out Guid g)
        {

            Transform tran = GetTransform(transform, location);
            List<ObjectAttributes> objAttributes = new List<ObjectAttributes>();

            // When atts is empty, nothing is added and objAttributes stays empty.
            if (atts.Count > 0)
            {
                // When there are at least as many geometries as attributes, geometry i takes
                // atts[i] and any extra geometry reuses the last entry; for example, 3 geometries
                // and 1 attribute give three references to that one attribute.
                if (geometrys.Count >= atts.Count)
                {
                    for (int i = 0; i < geometrys.Count; i++)
                    {
                        if (i < atts.Count)
                        {
                            // Entries that are not ObjectAttributes are skipped without a
                            // placeholder, so later attributes move up one slot relative to the
                            // geometry.
                            if (atts[i] is ObjectAttributes)
                            {

                                objAttributes.Add(atts[i] as ObjectAttributes);

                            }
                        }
                        else
                        {

                            if (atts[atts.Count - 1] is ObjectAttributes)
                            {
                                objAttributes.Add(atts[atts.Count - 1] as ObjectAttributes);

                            }
                        }

                    }

                }
                else
                {
                    // When there are more attributes than geometries, only the first
                    // geometrys.Count entries are read; for example, 2 geometries and 4 attributes
                    // use atts[0] and atts[1].
                    for (int i = 0; i < geometrys.Count; i++)
                    {
                        if (atts[i] is ObjectAttributes)
                        {
                            objAttributes.Add(atts[i] as ObjectAttributes);
                        }
                    }
                }
            }

            int block;
            if (objAttributes == null)
            {
                block = RhinoDoc.ActiveDoc.InstanceDefinitions.Add(blockName, ResourceStrings.CreateBlockDescription, location, geometrys);
            }
            else
            {
                // location is both the definition's base point and the translation inside tran, so
                // with no caller transform the instance lands back where the geometry was given.
                block = RhinoDoc.ActiveDoc.InstanceDefinitions.Add(blockName, ResourceStrings.CreateBlockDescription, location, geometrys, objAttributes);

            }
            // The new instance's id leaves through g; the method returns the name it was given,
            // not one read back from the document.
            g = RhinoDoc.ActiveDoc.Objects.AddInstanceObject(block, tran);
            return blockName;

        }

        public static void CheckBlockValid(String name)
        {

            InstanceDefinition idef;
            int index;
            if (name != null)
            {
                // Null names and unknown names do nothing; a matching definition is deleted
                // through its index, with the two flags passed as is.
                idef = RhinoDoc.ActiveDoc.InstanceDefinitions.Find(name);
                if (idef != null)
                {
                    index = idef.Index;
                    RhinoDoc.ActiveDoc.InstanceDefinitions.Delete(index, false, true);
                }
            }
        }

        public static List<GeometryBase> ExplodeBlock(Guid guid, out List<String> name, out List<Point3d> location, out List<ObjectAttributes> atts, out Transform[] xform)
        {
            List<GeometryBase> blockGeometry = new List<GeometryBase>();
            List<String> blockNames = new List<string>();
            List<Point3d> locations = new List<Point3d>();
            List<ObjectAttributes> attributes = new List<ObjectAttributes>();
            Transform[] transforms = null;
            // An id that is missing or not an instance leaves every output list empty and xform
            // null.
            InstanceObject instance = (RhinoDoc.ActiveDoc.Objects.Find(guid) as InstanceObject);
            if (instance != null)
            {
                blockNames.Add(instance.InstanceDefinition.Name);

                RhinoObject[] objects;
                ObjectAttributes[] objAtts;

                // The true argument asks for nested instances to be exploded as well; objects,
                // objAtts and transforms come back as parallel arrays.
                instance.Explode(true, out objects, out objAtts, out transforms);

                // The reported location is the origin moved by the first piece's transform; for
                // example, a translation of (5,0,0) gives the point (5,0,0).
                Point3d p = Point3d.Origin;
                p.Transform(transforms[0]);
                locations.Add(p);

                for (int i = 0; i < objects.Length; i++)
                {
                    GeometryBase BlockGeometry = objects[i].Geometry;
                    // Each piece is moved by its own transform, so the returned geometry sits at
                    // its model position rather than in definition space.
                    BlockGeometry.Transform(transforms[i]);
                    blockGeometry.Add(BlockGeometry);
                }

                for (int i = 0; i < objAtts.Length; i++)
                {
                    ObjectAttributes objAttributes = objAtts[i];
                    attributes.Add(objAttributes);
                }
            }
            name = blockNames;
            location = locations;
            xform = transforms;
            atts = attributes;
            return blockGeometry;

        }
    }
}
