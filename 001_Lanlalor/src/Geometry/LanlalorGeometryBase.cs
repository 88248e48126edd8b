/*
 * Converts Rhino geometry into a Brep or into one Mesh, branching on the object type and handling
 * only Brep, Mesh and Extrusion inputs. In both methods an unsupported type, or any exception
 * raised while converting, gives null. They differ for null or invalid input: TryToBrep returns
 * null, while TryToMesh returns a new empty mesh, so callers of TryToMesh must check for both.
 */
using Grasshopper.Kernel.Data;
using Rhino;
using Rhino.Collections;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino.Geometry;
using Rhino.Geometry.Collections;
using Rhino.Geometry.Intersect;
using System;
using System.CodeDom;
using System.Linq;

using RMA = Rhino.Geometry;

namespace Lanlalor.Geometry
{
    public static class LanlalorGeometryBase
    {
        public static Brep TryToBrep(this GeometryBase geo)
        {
            // Brep is a reference type, so default here is null, and null or invalid input returns
            // null before any conversion is tried.
            Brep b = default;

            if (geo is null)
                return b;

            if (!geo.IsValid)
                return b;

            try
            {
                if (geo.ObjectType is ObjectType.Brep)
                {
                    Brep brep = geo as Brep;
                    // A Brep input is returned as the same instance, not converted.
                    if (brep != null)
                        b = brep;
                }
                else if (geo.ObjectType is ObjectType.Mesh)
                {
                    Mesh mesh = geo as Mesh;
                    if (mesh != null)
                        b = Rhino.Geometry.Brep.CreateFromMesh(mesh, false);
                }
                else if (geo.ObjectType is ObjectType.Extrusion)
                {
                    Extrusion extrusion = geo as Extrusion;
                    if (extrusion != null)
                        b = ((Surface)extrusion).ToBrep();
                }
                else
                {
                    // Any other object type lands here; the throw is caught just below, so the
                    // caller gets null rather than an exception.
                    throw new Exception("No Conditions Available");
                }
            }
            catch (Exception)
            {
                b = null;
            }

            return b;
        }


        public static Mesh TryToMesh(this GeometryBase geo, MeshingParameters param)
        {
            // Starting from an empty mesh means a null or invalid input, or a Brep that meshes to
            // nothing, yields an empty mesh rather than null.
            Mesh result = new Mesh();
            Brep Brepdown = null;
            Mesh[] meshArr = null;
            Extrusion extrusion;
            Mesh[] meshArr_Explode;
            Mesh meshFromGeo;

            // A null settings argument falls back to the fast render-mesh preset.
            if (param is null)
                param = MeshingParameters.FastRenderMesh;

            if (geo is null)
                return result;

            if (!geo.IsValid)
                return result;

            try
            {
                if (geo.ObjectType is ObjectType.Brep)
                {
                    Brepdown = geo as Brep;
                    if (Brepdown != null)
                    {
                        // CreateFromBrep can return several meshes; they are appended into the one
                        // result mesh, and a null or empty array leaves it empty.
                        meshArr = Rhino.Geometry.Mesh.CreateFromBrep(Brepdown, param);
                        if (meshArr != null && meshArr.Length != 0)
                            result.Append(meshArr);
                    }
                }
                else if (geo.ObjectType is ObjectType.Extrusion)
                {
                    extrusion = geo as Extrusion;
                    if (extrusion != null)
                    {
                        meshArr_Explode = Rhino.Geometry.Mesh.CreateFromBrep(((Surface)extrusion).ToBrep(), param);
                        if (meshArr_Explode != null && meshArr_Explode.Length != 0)
                            result.Append(meshArr_Explode);
                    }
                }
                else if (geo.ObjectType is ObjectType.Mesh)
                {
                    meshFromGeo = geo as Mesh;
                    if (meshFromGeo != null)
                        result = meshFromGeo;
                }
                else
                {
                    throw new Exception("No Conditions Available");
                }
            }
            catch (Exception)
            {
                result = null;
            }

            return result;
        }
    }
}
