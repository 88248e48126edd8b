/*
 * Collects layer names and per-layer geometry, either from the active Rhino document or from a
 * .3dm file read from disk, and returns the geometry as nested lists with one inner list per
 * layer. The document methods resolve each name by full path first and fall back to a plain name
 * lookup, while the file methods match layers whose full path exactly equals a requested name. The
 * methods with ref parameters build three parallel outer lists of geometry, attributes and ids,
 * and assign them to the ref parameters only after every layer is processed, so an early null
 * return leaves the caller's lists as passed in. The methods that take a list of layer names treat
 * a Brep whose IsSurface is true as Surface when filtering, and the Explode variants turn point
 * clouds into single points and block references into member geometry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lanlalor.Geometry;
using Rhino.DocObjects;

namespace Lanlalor.LanlalorDoc
{
    /// <summary>
    /// Holds no state; each method reads either the active document or a file it opens itself, so
    /// results reflect that source at the moment of the call.
    /// </summary>
    public static class LanlalorLayer
    {
        /// <summary>
        /// Reads the file only to list the full paths of its layers. A null read result gives an
        /// empty list, and any exception thrown while reading is replaced by a plain exception with
        /// the message "Filetype Incorrect!", so the original cause is not passed on.
        /// </summary>
        public static List<string> TryGetRhino3dModelLayers(string modelPath)
        {
            var name = new List<string>();
            try
            {
                // The names are copied into a managed list inside the using block, so they stay
                // usable after the File3dm is disposed.
                using (var _3dmfile = Rhino.FileIO.File3dm.Read(modelPath))
                if (_3dmfile != null)
                {
                    var layers = _3dmfile.AllLayers;
                    name = new List<string>(from layer in layers select layer.FullPath);
                }
            }
            catch (System.Exception)
            {
                throw new System.Exception("Filetype Incorrect!");
            }
            return name;
        }

        /// <summary>
        /// Lists full paths of layers in the open document, skipping layers flagged as deleted,
        /// which can still appear when enumerating the layer table.
        /// </summary>
        public static List<string> tryGetRhino3dModelLayers()
        {
            var layers = Rhino.RhinoDoc.ActiveDoc.Layers.Where(layer => !layer.IsDeleted);
            return new List<string>(from layer in layers select layer.FullPath);
        }

        /// <summary>
        /// Returns the geometry of objects on one layer of the active document, optionally
        /// selecting them. An invalid name or a null object array gives null. With filters null
        /// every object is taken; otherwise only objects whose ObjectType equals a filter entry, so
        /// an empty filter list yields an empty result. Unlike the list overload, a Brep whose
        /// IsSurface is true is matched here as Brep, not Surface.
        /// </summary>
        public static List<Rhino.Geometry.GeometryBase> FindObjectsByLayer(string layerName, bool select,
            List<Rhino.DocObjects.ObjectType> filters)
        {
            // IsValidName rejects a malformed name before any lookup, so such input returns null
            // rather than an empty list.
            if (!Rhino.DocObjects.Layer.IsValidName(layerName)) return null;
            var doc = Rhino.RhinoDoc.ActiveDoc;
            // RhinoMath.UnsetIntIndex is the value FindByFullPath returns when nothing is found, and
            // the check below compares against the same value.
            int index = doc.Layers.FindByFullPath(layerName, Rhino.RhinoMath.UnsetIntIndex);
            Rhino.DocObjects.Layer layer;
            // Full-path lookup comes first so a nested name such as "Building::Walls" finds that
            // exact layer.
            if (index != Rhino.RhinoMath.UnsetIntIndex)
            {
                layer = doc.Layers[index];
            }
            else
            {
                // Fallback for a name given without its parent path, for example "Walls", matched
                // by FindName on the layer's own name.
                layer = doc.Layers.FindName(layerName);
            }

            // The same array feeds both the selection and the returned list, so the selected
            // objects and the returned geometry are the same set, in FindByLayer's order.
            var objs = doc.Objects.FindByLayer(layer);
            if (objs == null) return null;
            if (filters == null)
            {
                if (select)
                {
                    foreach (var obj in objs)
                    {
                        obj.Select(true);
                    }
                    // Redraw makes the new selection visible; it runs even when the layer has no
                    // objects.
                    doc.Views.Redraw();
                }
                return new List<Rhino.Geometry.GeometryBase>(from obj in objs select obj.Geometry);
            }

            var thisobjs = new List<Rhino.DocObjects.RhinoObject>();
            foreach (var obj in objs)
            {
                // Exact enum equality: a filter entry that combines flags, such as Curve |
                // Surface, matches no object whose type is a single flag.
                if (filters.Any(type => type == obj.ObjectType))
                {
                    thisobjs.Add(obj);
                }
            }
            if (thisobjs == null) return null;
            if (select)
            {
                foreach (var obj in thisobjs)
                {
                    obj.Select(true);
                }
                doc.Views.Redraw();
            }
            return new List<Rhino.Geometry.GeometryBase>(from obj in thisobjs select obj.Geometry);
        }
        
        /// <summary>
        /// Multi-layer version that also fills attrs and guids. Names failing IsValidName are
        /// skipped without adding an entry, so the outer index follows valid names only: for three
        /// names whose second is invalid, the result holds two inner lists. A null object array for
        /// any layer aborts the whole call with null.
        /// </summary>
        public static List<List<Rhino.Geometry.GeometryBase>> FindObjectsByLayer(List<string> layerNames,
            List<Rhino.DocObjects.ObjectType> filters, ref List<List<Rhino.DocObjects.ObjectAttributes>> attrs, ref List<List<System.Guid>> guids)
        {
            if (layerNames == null) return null;
            var doc = Rhino.RhinoDoc.ActiveDoc;
            var geometrys = new List<List<Rhino.Geometry.GeometryBase>>();
            var attributes = new List<List<Rhino.DocObjects.ObjectAttributes>>();
            var Guids = new List<List<System.Guid>>();
            foreach (var layerName in layerNames)
            {
                if (!Rhino.DocObjects.Layer.IsValidName(layerName)) continue;
                // Same full-path-then-name lookup as the single-layer overload.
                int index = doc.Layers.FindByFullPath(layerName, Rhino.RhinoMath.UnsetIntIndex);
                Rhino.DocObjects.Layer layer;
                if (index != Rhino.RhinoMath.UnsetIntIndex)
                {
                    layer = doc.Layers[index];
                }
                else
                {
                    layer = doc.Layers.FindName(layerName);
                }

                var objs = doc.Objects.FindByLayer(layer);
                // Returning here discards the lists already built for earlier layers.
                if (objs == null) return null;
                if (filters == null)
                {
                    // The three projections run over the same array in the same order, which keeps
                    // index j aligned across geometry, attributes and ids for each layer.
                    geometrys.Add(new List<Rhino.Geometry.GeometryBase>(from obj in objs select obj.Geometry));
                    attributes.Add(new List<Rhino.DocObjects.ObjectAttributes>(from obj in objs select obj.Attributes));
                    Guids.Add(new List<System.Guid>(from obj in objs select obj.Id));
                }
                else
                {
                    var thisobjs = new List<Rhino.DocObjects.RhinoObject>();
            
                    foreach (var obj in objs)
                    {
                        // A Brep whose IsSurface is true is treated as a Surface: kept only when
                        // Surface is in filters, and skipped otherwise even if Brep is listed.
                        // Every other object is matched on its own ObjectType.
                        if (obj.ObjectType == Rhino.DocObjects.ObjectType.Brep && (obj.Geometry as Rhino.Geometry.Brep).IsSurface)
                        {
                            if (filters.Any(type => type == Rhino.DocObjects.ObjectType.Surface))
                            {
                                thisobjs.Add(obj);
                            }
                            // The continue stops a surface-like Brep from being matched a second
                            // time against Brep below.
                            continue;
                        }
                        
                        if (filters.Any(type => type == obj.ObjectType))
                        {
                            thisobjs.Add(obj);
                        }
                    }
                    
                    if (thisobjs == null) return null;
                    geometrys.Add(new List<Rhino.Geometry.GeometryBase>(from obj in thisobjs select obj.Geometry));
                    attributes.Add(new List<Rhino.DocObjects.ObjectAttributes>(from obj in thisobjs select obj.Attributes));
                    Guids.Add(new List<System.Guid>(from obj in thisobjs select obj.Id));
                }
            }
            attrs = attributes;
            guids = Guids;
            return geometrys;
        }
        
        /// <summary>
        /// Multi-layer lookup that also expands block instances and point clouds. An instance adds
        /// every piece returned by LanlalorRhinoObject.TryGetGeometry with the attributes it
        /// returns but only one id, and a point cloud adds one geometry per point but one attribute
        /// and one id, so inner lists can differ in length: a 100-point cloud adds 100 geometries,
        /// 1 attribute and 1 id. The six types listed below keep a slot with null geometry.
        /// </summary>
        public static List<List<Rhino.Geometry.GeometryBase>> FindObjectsByLayerExplode(List<string> layerNames,
            List<Rhino.DocObjects.ObjectType> filters, ref List<List<Rhino.DocObjects.ObjectAttributes>> attrs, ref List<List<System.Guid>> guids)
        {
            if (layerNames == null) return null;
            var doc = Rhino.RhinoDoc.ActiveDoc;
            var geometrys = new List<List<Rhino.Geometry.GeometryBase>>();
            var attributes = new List<List<Rhino.DocObjects.ObjectAttributes>>();
            var Guids = new List<List<System.Guid>>();
            foreach (var layerName in layerNames)
            {
                if (!Rhino.DocObjects.Layer.IsValidName(layerName)) continue;
                int index = doc.Layers.FindByFullPath(layerName, Rhino.RhinoMath.UnsetIntIndex);
                Rhino.DocObjects.Layer layer;
                if (index != Rhino.RhinoMath.UnsetIntIndex)
                {
                    layer = doc.Layers[index];
                }
                else
                {
                    layer = doc.Layers.FindName(layerName);
                }
                
                var objs = doc.Objects.FindByLayer(layer);
                // As in the non-exploding overload, a null array for any layer aborts the whole
                // call with null.
                if (objs == null) return null;

                var geoms = new List<Rhino.Geometry.GeometryBase>();
                var layerAttrs = new List<Rhino.DocObjects.ObjectAttributes>();
                var guis = new List<System.Guid>();
                
                // With no filters every object on the layer goes through the branches below, which
                // decide how many entries each object adds.
                if (filters == null)
                {
                    foreach (var obj in objs)
                    {
                        //块&引用爆炸
                        if (obj.ObjectType == Rhino.DocObjects.ObjectType.InstanceReference)
                        {
                            // The cast relies on objects reporting InstanceReference being
                            // InstanceObject instances in the document.
                            Rhino.DocObjects.InstanceObject tem = (Rhino.DocObjects.InstanceObject)obj;
                            List<Rhino.DocObjects.ObjectAttributes> tem_attrs = new List<Rhino.DocObjects.ObjectAttributes>();
                            // TryGetGeometry supplies both the member geometry and its attributes;
                            // only the instance's own id is recorded, so member ids are not
                            // reported.
                            var tem_geo = LanlalorRhinoObject.TryGetGeometry(tem, out tem_attrs);
                            geoms.AddRange(tem_geo);
                            layerAttrs.AddRange(tem_attrs);
                            guis.Add(tem.Id);
                        }else if (obj.ObjectType == Rhino.DocObjects.ObjectType.PointSet) //爆炸点云为点元素
                        {
                            Rhino.DocObjects.PointCloudObject tem = (Rhino.DocObjects.PointCloudObject)obj;
                            IReadOnlyList<Rhino.Geometry.Point3d> list = tem.PointCloudGeometry.AsReadOnlyListOfPoints();
                            // Each Point3d is wrapped through Grasshopper's
                            // GH_Convert.ToGeometryBase so it fits the GeometryBase list; the
                            // whole cloud then contributes a single attribute and id.
                            List<Rhino.Geometry.GeometryBase> tem_geo = new List<Rhino.Geometry.GeometryBase>(from p in list select Grasshopper.Kernel.GH_Convert.ToGeometryBase(p));
                            geoms.AddRange(tem_geo);
                            layerAttrs.Add(tem.Attributes);
                            guis.Add(tem.Id);
                        }else if (
                            obj.ObjectType == Rhino.DocObjects.ObjectType.Annotation ||
                            obj.ObjectType == Rhino.DocObjects.ObjectType.Light ||
                            obj.ObjectType == Rhino.DocObjects.ObjectType.Hatch ||
                            obj.ObjectType == Rhino.DocObjects.ObjectType.TextDot ||
                            obj.ObjectType == Rhino.DocObjects.ObjectType.Phantom ||
                            obj.ObjectType == Rhino.DocObjects.ObjectType.Cage
                        )
                        {
                            //不爆炸的元素
                            geoms.Add(null);
                            // Together with the null geometry added above, these types keep
                            // exactly one entry in each of the three lists, so callers must expect
                            // null items in the geometry list.
                            layerAttrs.Add(obj.Attributes);
                            guis.Add(obj.Id);
                            continue;
                        }
                        else
                        {
                            // Any other type passes through unexpanded with one entry per list.
                            geoms.Add(obj.Geometry);
                            layerAttrs.Add(obj.Attributes);
                            guis.Add(obj.Id);
                        }
                    }
                    geometrys.Add(geoms);
                    attributes.Add(layerAttrs);
                    Guids.Add(guis);
                }
                else
                {
                    var thisobjs = new List<Rhino.DocObjects.RhinoObject>();
            
                    foreach (var obj in objs)
                    {
                        // Same surface-as-Surface rule as the non-exploding overload. Filtering
                        // runs before expansion, so InstanceReference or PointSet must be in
                        // filters for blocks or clouds to be expanded at all.
                        if (obj.ObjectType == Rhino.DocObjects.ObjectType.Brep && (obj.Geometry as Rhino.Geometry.Brep).IsSurface)
                        {
                            if (filters.Any(type => type == Rhino.DocObjects.ObjectType.Surface))
                            {
                                thisobjs.Add(obj);
                            }
                            continue;
                        }
                        
                        if (filters.Any(type => type == obj.ObjectType))
                        {
                            thisobjs.Add(obj);
                        }
                    }
                    
                    if (thisobjs == null) return null;
                    // Expansion repeats the unfiltered branch; the pieces TryGetGeometry returns
                    // from inside a block are not checked against filters.
                    foreach (var obj in thisobjs)
                    {
                        if (obj.ObjectType == Rhino.DocObjects.ObjectType.InstanceReference)
                        {
                            Rhino.DocObjects.InstanceObject tem = (Rhino.DocObjects.InstanceObject)obj;
                            List<Rhino.DocObjects.ObjectAttributes> tem_attrs = new List<Rhino.DocObjects.ObjectAttributes>();
                            var tem_geo = LanlalorRhinoObject.TryGetGeometry(tem, out tem_attrs);
                            geoms.AddRange(tem_geo);
                            layerAttrs.AddRange(tem_attrs);
                            guis.Add(tem.Id);
                        }else if (obj.ObjectType == Rhino.DocObjects.ObjectType.PointSet) //爆炸点云为点元素
                        {
                            Rhino.DocObjects.PointCloudObject tem = (Rhino.DocObjects.PointCloudObject)obj;
                            IReadOnlyList<Rhino.Geometry.Point3d> list = tem.PointCloudGeometry.AsReadOnlyListOfPoints();
                            List<Rhino.Geometry.GeometryBase> tem_geo = new List<Rhino.Geometry.GeometryBase>(from p in list select Grasshopper.Kernel.GH_Convert.ToGeometryBase(p));
                            geoms.AddRange(tem_geo);
                            layerAttrs.Add(tem.Attributes);
                            guis.Add(tem.Id);
                        }else if (
                            obj.ObjectType == Rhino.DocObjects.ObjectType.Annotation ||
                            obj.ObjectType == Rhino.DocObjects.ObjectType.Light ||
                            obj.ObjectType == Rhino.DocObjects.ObjectType.Hatch ||
                            obj.ObjectType == Rhino.DocObjects.ObjectType.TextDot ||
                            obj.ObjectType == Rhino.DocObjects.ObjectType.Phantom ||
                            obj.ObjectType == Rhino.DocObjects.ObjectType.Cage
                        )
                        {
                            //不爆炸的元素
                            geoms.Add(null);
                            layerAttrs.Add(obj.Attributes);
                            guis.Add(obj.Id);
                            continue;
                        }
                        else
                        {
                            geoms.Add(obj.Geometry);
                            layerAttrs.Add(obj.Attributes);
                            guis.Add(obj.Id);
                        }
                    }
                    geometrys.Add(geoms);
                    attributes.Add(layerAttrs);
                    Guids.Add(guis);
                }
           
            }

            attrs = attributes;
            guids = Guids;
            return geometrys;
        }

        /// <summary>
        /// Reads a file and returns geometry grouped by layer, with no attributes or ids. Layers
        /// without objects are skipped, so the outer index does not correspond to a layer's
        /// position in the table. Filters compare against the geometry's ObjectType with no
        /// surface-as-Surface rule, and any exception is replaced by the "Filetype Incorrect!"
        /// exception.
        /// </summary>
        public static List<List<Rhino.Geometry.GeometryBase>> TryGetRhino3dModelObjects(string modelPath,
            List<Rhino.DocObjects.ObjectType> filters)
        {
            var geometrys = new List<List<Rhino.Geometry.GeometryBase>>();
            try {
                var _3dmfile = Rhino.FileIO.File3dm.Read(modelPath);
                if (_3dmfile != null)
                {
                    // Walks the file's layer table in its stored order; each layer's objects come
                    // from the file's object table via FindByLayer.
                    var enu_layer = _3dmfile.AllLayers.GetEnumerator();
                    while (enu_layer.MoveNext())
                    {
                        var current_Layer = enu_layer.Current;

                        //iterae objects by selected layer
                        var objs = _3dmfile.Objects.FindByLayer(current_Layer);
                        // Because only empty layers are skipped here, a layer whose objects are
                        // all filtered out still adds an empty list while a layer with no objects
                        // adds nothing.
                        if (objs.Length == 0) continue;
                        if (filters == null)
                        {
                            var objts = new List<Rhino.Geometry.GeometryBase>(from obj in objs select obj.Geometry);
                            geometrys.Add(objts);
                        }

                        //iterate objects by selected layer and object types
                        else
                        {
                            var thisobjs = new List<Rhino.Geometry.GeometryBase>();
                            foreach (var obj in objs)
                            {
                                if (filters.Any(type => type == obj.Geometry.ObjectType))
                                {
                                    thisobjs.Add(obj.Geometry);
                                }
                            }

                            geometrys.Add(thisobjs);
                        }
                    }
                }
            }
            catch (System.Exception)
            {
                throw new System.Exception("Filetype Incorrect!");
            }

            return geometrys;
        }

        /// <summary>
        /// Returns geometry, attributes and ids for file layers whose full path exactly equals an
        /// entry of layersName, so a plain name matches only a top-level layer. Output order
        /// follows the file's layer table, not layersName, and a name listed twice still yields one
        /// entry. Objects whose id appears in an instance definition are left out. Returns null
        /// when no layer matches.
        /// </summary>
        public static List<List<Rhino.Geometry.GeometryBase>> TryGetRhino3dModelObjectsByLayer(string modelPath,
            List<Rhino.DocObjects.ObjectType> filters, List<string> layersName, ref List<List<Rhino.DocObjects.ObjectAttributes>> attrs, ref List<List<System.Guid>> guids)
        {

            var geometrys = new List<List<Rhino.Geometry.GeometryBase>>();
            var attributes = new List<List<Rhino.DocObjects.ObjectAttributes>>();
            var Guids = new List<List<System.Guid>>();
            // The read loads only point, curve, surface, Brep, mesh and extrusion objects; other
            // types such as block references, annotations or point clouds are absent from the
            // File3dm, so filters naming them match nothing.
            Rhino.FileIO.File3dm.ObjectTypeFilter objs_filter =
                Rhino.FileIO.File3dm.ObjectTypeFilter.Point |
                Rhino.FileIO.File3dm.ObjectTypeFilter.Curve |
                Rhino.FileIO.File3dm.ObjectTypeFilter.Surface |
                Rhino.FileIO.File3dm.ObjectTypeFilter.Brep |
                Rhino.FileIO.File3dm.ObjectTypeFilter.Mesh |
                Rhino.FileIO.File3dm.ObjectTypeFilter.Extrusion;
            // Read is called before the try block, so an exception thrown by Read itself is not
            // rewrapped by the catch below.
            var _3dmfile = Rhino.FileIO.File3dm.Read(modelPath, Rhino.FileIO.File3dm.TableTypeFilter.None, objs_filter);
            try
            {
                if (_3dmfile != null)
                {
                    // Deferred query: it is evaluated by Count and again by the foreach, and a
                    // null layersName throws inside it, which the catch rewraps.
                    var chkd_layers = _3dmfile.AllLayers.Where(la => layersName.Any(x => x == la.FullPath));

                    if (chkd_layers.Count() == 0) return null;

                    var ids = _3dmfile.AllInstanceDefinitions;
                    var instids = new List<Guid>();
                    // Gathers the ids of every object listed by any instance definition; objects
                    // with these ids are skipped below so block member geometry is not returned
                    // alongside free geometry.
                    foreach (var item in ids)
                    {
                        instids.AddRange(item.GetObjectIds().ToList());
                    }

                    foreach (var item in chkd_layers)
                    {
                        var geoms = new List<Rhino.Geometry.GeometryBase>();
                        var layerAttrs = new List<Rhino.DocObjects.ObjectAttributes>();
                        var layerGuids = new List<System.Guid>();
                        var objs = _3dmfile.Objects.FindByLayer(item);
                        // Empty layers still get three empty lists, keeping the outer index equal
                        // to the layer's position among the matched layers.
                        if (objs.Length == 0)
                        {
                            geometrys.Add(new List<Rhino.Geometry.GeometryBase>());
                            attributes.Add(new List<Rhino.DocObjects.ObjectAttributes>());
                            Guids.Add(new List<System.Guid>());
                            continue;
                        }

                        if (filters == null)
                        {
                            foreach(var obj in objs)
                            {
                                bool type = instids.Any(i => i == obj.Id); //判断是否为块属性
                                if (type) continue;
                                // Each kept object adds one entry to each list, so the three inner
                                // lists stay index-aligned.
                                geoms.Add(obj.Geometry);
                                layerAttrs.Add(obj.Attributes);
                                layerGuids.Add(obj.Id);
                            }
                            geometrys.Add(geoms);
                            attributes.Add(layerAttrs);
                            Guids.Add(layerGuids);
                        }
                        else
                        {
                            foreach (var obj in objs)
                            {
                                // Surface-like Breps follow the Surface rule, with the
                                // block-member check applied only after the filter passes.
                                if (obj.Geometry.ObjectType == Rhino.DocObjects.ObjectType.Brep && ((Rhino.Geometry.Brep)obj.Geometry).IsSurface)
                                {
                                    if (filters.Any(type => type == Rhino.DocObjects.ObjectType.Surface))
                                    {
                                        bool type = instids.Any(i => i == obj.Id);
                                        if (type) continue;
                                        geoms.Add(obj.Geometry);
                                        layerAttrs.Add(obj.Attributes);
                                        layerGuids.Add(obj.Id);
                                        continue;
                                    }
                                    continue;
                                }

                                if (filters.Any(type => type == obj.Geometry.ObjectType))
                                {
                                    bool type = instids.Any(i => i == obj.Id);
                                    if (type) continue;
                                    geoms.Add(obj.Geometry);
                                    layerAttrs.Add(obj.Attributes);
                                    layerGuids.Add(obj.Id);
                                }
                            }
                            geometrys.Add(geoms);
                            attributes.Add(layerAttrs);
                            Guids.Add(layerGuids);
                        }

                    }

                }
            }
            catch (System.Exception e)
            {
                // Only the message is carried over; the original exception type and stack trace
                // are not kept.
                throw new System.Exception(e.Message);
            }
            attrs = attributes;
            guids = Guids;
            return geometrys;
        }
        
        /// <summary>
        /// Like TryGetRhino3dModelObjectsByLayer but reads every object type, turns point clouds
        /// into points and replaces each block reference with copies of its members. The first pass
        /// builds per-layer lists while setting aside block members in all_objs and references in
        /// all_objs_refs; the second pass appends each reference's transformed member copies to the
        /// lists of the layer holding the reference. Only members that sit on a matched layer are
        /// found, since all_objs is filled from matched layers alone.
        /// </summary>
        public static List<List<Rhino.Geometry.GeometryBase>> TryGetRhino3dModelObjectsByLayerExplode(string modelPath,
            List<Rhino.DocObjects.ObjectType> filters, List<string> layersName, ref List<List<Rhino.DocObjects.ObjectAttributes>> attrs, ref List<List<System.Guid>> guids)
        {

            var geometrys = new List<List<Rhino.Geometry.GeometryBase>>();
            var attributes = new List<List<Rhino.DocObjects.ObjectAttributes>>();
            var Guids = new List<List<System.Guid>>();
            
            try
            {
                var filearchive = Rhino.FileIO.File3dm.Read(modelPath);
                // Shared across all layers: a reference on one matched layer can draw members that
                // sit on another matched layer.
                Dictionary<Guid, Rhino.FileIO.File3dmObject> all_objs = new Dictionary<Guid, Rhino.FileIO.File3dmObject>();
                // Keyed by the layer's index in the output lists, so the second pass can append
                // directly to geometrys[key], attributes[key] and Guids[key].
                Dictionary<int, List<Rhino.Geometry.InstanceReferenceGeometry>> all_objs_refs = new Dictionary<int, List<Rhino.Geometry.InstanceReferenceGeometry>>();
                if (filearchive != null)
                {
                    var chkd_layers = filearchive.AllLayers.Where(la => layersName.Any(x => x == la.FullPath));

                    if (chkd_layers.Count() == 0) return null;

                    var ids = filearchive.AllInstanceDefinitions;
                    var instids = new List<Guid>();
                    foreach (var item in ids)
                    {
                        instids.AddRange(item.GetObjectIds().ToList());
                    }
                    // Counts every matched layer, empty ones included, so it stays equal to the
                    // index of that layer's lists in the three outer lists.
                    int layerindex = 0;
                    
                    //对每个图层进行遍历
                    foreach (var item in chkd_layers)
                    {
                        var objs_reference = new List<Rhino.Geometry.InstanceReferenceGeometry>();
                        var geoms = new List<Rhino.Geometry.GeometryBase>();
                        var layerAttrs = new List<Rhino.DocObjects.ObjectAttributes>();
                        var layerGuids = new List<System.Guid>();
                        var objs = filearchive.Objects.FindByLayer(item);
                        if (objs.Length == 0)
                        {
                            geometrys.Add(new List<Rhino.Geometry.GeometryBase>());
                            attributes.Add(new List<Rhino.DocObjects.ObjectAttributes>());
                            Guids.Add(new List<System.Guid>());
                            // Incremented before continue because the increment at the end of the
                            // loop body is skipped; without it later references would be appended
                            // to the wrong layer's lists.
                            layerindex += 1;
                            continue;
                        }

                        //图层上存在元素
                        if (filters == null)
                        {
                            foreach(var obj in objs)
                            {
                                bool type = instids.Any(i => i == obj.Id); //判断是否为块属性
                                if (type)
                                {
                                    // Block members are held back rather than emitted; they appear
                                    // only through a reference in the second pass.
                                    all_objs.Add(obj.Id, obj);
                                    continue;
                                }else if (obj.Geometry.ObjectType == Rhino.DocObjects.ObjectType.InstanceReference)
                                {
                                    var tem = obj.Geometry as Rhino.Geometry.InstanceReferenceGeometry;
                                    // A reference adds no geometry, attribute or id of its own;
                                    // its place is taken by the member copies added later.
                                    objs_reference.Add(tem);
                                }else if (obj.Geometry.ObjectType == Rhino.DocObjects.ObjectType.PointSet)
                                {
                                    var tem_ptcloud = obj.Geometry as Rhino.Geometry.PointCloud;
                                    // Each point becomes one geometry, while the cloud adds one
                                    // attribute and one id, so the inner lists can differ in
                                    // length.
                                    geoms.AddRange(tem_ptcloud.GetPoints().Select(point => Grasshopper.Kernel.GH_Convert.ToGeometryBase(point)));
                                    layerAttrs.Add(obj.Attributes);
                                    layerGuids.Add(obj.Id);
                                }else if (
                                    obj.Geometry.ObjectType == Rhino.DocObjects.ObjectType.Annotation ||
                                    obj.Geometry.ObjectType == Rhino.DocObjects.ObjectType.Light ||
                                    obj.Geometry.ObjectType == Rhino.DocObjects.ObjectType.Hatch ||
                                    obj.Geometry.ObjectType == Rhino.DocObjects.ObjectType.TextDot ||
                                    obj.Geometry.ObjectType == Rhino.DocObjects.ObjectType.Phantom ||
                                    obj.Geometry.ObjectType == Rhino.DocObjects.ObjectType.Cage
                                )
                                {
                                    //不爆炸的元素
                                    geoms.Add(null);
                                    layerAttrs.Add(obj.Attributes);
                                    layerGuids.Add(obj.Id);
                                }
                                else
                                {
                                    geoms.Add(obj.Geometry);
                                    layerAttrs.Add(obj.Attributes);
                                    layerGuids.Add(obj.Id);
                                }
                            }
                            geometrys.Add(geoms);
                            attributes.Add(layerAttrs);
                            Guids.Add(layerGuids);
                            // Added for every non-empty layer even when no references were found,
                            // so the second pass iterates an empty list for it.
                            all_objs_refs.Add(layerindex, objs_reference);
                        }
                        else
                        {
                            foreach (var obj in objs)
                            {
                                // With Surface in filters, a surface-like Brep that is not a block
                                // member is kept here; one that is a block member falls through
                                // and is stored for expansion only if Brep is also in filters.
                                // Without Surface it is skipped.
                                if (obj.Geometry.ObjectType == Rhino.DocObjects.ObjectType.Brep && ((Rhino.Geometry.Brep)obj.Geometry).IsSurface)
                                {
                                    if (filters.Any(type => type == Rhino.DocObjects.ObjectType.Surface))
                                    {
                                        bool type = instids.Any(i => i == obj.Id);
                                        if (!type)
                                        {
                                            geoms.Add(obj.Geometry);
                                            layerAttrs.Add(obj.Attributes);
                                            layerGuids.Add(obj.Id);
                                            continue;
                                        }
                                    }
                                    else
                                    {
                                        continue;
                                    }
                                }

                                // Matching uses the object's own type, so block members are set
                                // aside only when their type is in filters, and a reference is
                                // collected only when InstanceReference is in filters.
                                if (filters.Any(type => type == obj.Geometry.ObjectType))
                                {
                                    bool type = instids.Any(i => i == obj.Id);
                                    if (type)
                                    {
                                        all_objs.Add(obj.Id, obj);
                                    }
                                    else if (obj.Geometry.ObjectType == Rhino.DocObjects.ObjectType.InstanceReference)
                                    {
                                        var tem = obj.Geometry as Rhino.Geometry.InstanceReferenceGeometry;
                                        objs_reference.Add(tem);
                                    }else if (obj.Geometry.ObjectType == Rhino.DocObjects.ObjectType.PointSet)
                                    {
                                        var tem_ptcloud = obj.Geometry as Rhino.Geometry.PointCloud;
                                        geoms.AddRange(tem_ptcloud.GetPoints().Select(point => Grasshopper.Kernel.GH_Convert.ToGeometryBase(point)));
                                        layerAttrs.Add(obj.Attributes);
                                        layerGuids.Add(obj.Id);
                                    }else if (
                                        obj.Geometry.ObjectType == Rhino.DocObjects.ObjectType.Annotation ||
                                        obj.Geometry.ObjectType == Rhino.DocObjects.ObjectType.Light ||
                                        obj.Geometry.ObjectType == Rhino.DocObjects.ObjectType.Hatch ||
                                        obj.Geometry.ObjectType == Rhino.DocObjects.ObjectType.TextDot ||
                                        obj.Geometry.ObjectType == Rhino.DocObjects.ObjectType.Phantom ||
                                        obj.Geometry.ObjectType == Rhino.DocObjects.ObjectType.Cage
                                    )
                                    {
                                        //不爆炸的元素
                                        geoms.Add(null);
                                        layerAttrs.Add(obj.Attributes);
                                        layerGuids.Add(obj.Id);
                                    }
                                    else
                                    {
                                        geoms.Add(obj.Geometry);
                                        layerAttrs.Add(obj.Attributes);
                                        layerGuids.Add(obj.Id);
                                    }
                                }
                            }
                            geometrys.Add(geoms);
                            attributes.Add(layerAttrs);
                            Guids.Add(layerGuids);
                            all_objs_refs.Add(layerindex, objs_reference);
                        }

                        layerindex += 1;
                    }

                    // Runs after every layer is built, because a reference may point to members
                    // found on a layer visited later.
                    foreach (var item in all_objs_refs.Keys)
                    {
                        foreach (var item2 in all_objs_refs[item])
                        {
                            // Xform is the reference's placement transform, applied to each member
                            // copy.
                            var t = item2.Xform;
                            // FindId looks up the definition by the reference's ParentIdefId, and
                            // GetObjectIds lists the ids of its members.
                            var t_guid = ids.FindId(item2.ParentIdefId).GetObjectIds();
                            for (int i = 0; i < t_guid.Length; ++i)
                            {
                                var current_t_id = t_guid[i];
                                // Members missing from all_objs, such as ones on an unmatched
                                // layer or ones excluded by filters, are skipped.
                                if (all_objs.ContainsKey(current_t_id))
                                {
                                    // Duplicate leaves the stored member untouched, so the same
                                    // member can be placed by several references with different
                                    // transforms. A nested reference among the members is copied
                                    // and transformed as reference geometry, not expanded further.
                                    var tem_geo_transform = all_objs[current_t_id].Geometry.Duplicate();
                                    tem_geo_transform.Transform(t);
                                    geometrys[item].Add(tem_geo_transform);
                                    // The id recorded is the member's, so one member id appears
                                    // once per reference that places it; the attributes are also
                                    // the member's, not the reference's.
                                    Guids[item].Add(current_t_id);
                                    attributes[item].Add(all_objs[current_t_id].Attributes);
                                }
                            }
                        }
                    }

                }
            }
            catch (System.Exception e)
            {
                // As above, only the message of the original exception is carried over.
                throw new System.Exception(e.Message);
            }
            attrs = attributes;
            guids = Guids;
            return geometrys;
        }

    }
}
