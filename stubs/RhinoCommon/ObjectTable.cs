// Stand-in for Rhino's ObjectTable: the document's objects in memory, with Rhino's rules for
// adding, finding, deleting, transforming, duplicating, hiding, locking and selecting them.
// Hidden and locked live in the attributes' Mode, as in a .3dm file. Selection changes raise
// RhinoDoc.SelectObjects / DeselectObjects / DeselectAllObjects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;

namespace Rhino.DocObjects.Tables
{
    public sealed class ObjectTable : IEnumerable<RhinoObject>
    {
        readonly RhinoDoc _doc;
        // Document objects in the order they were added (deleted ones stay, flagged).
        internal readonly List<ObjectRecord> Records = new List<ObjectRecord>();
        // Every findable record: document objects, block definition members and grips.
        readonly Dictionary<Guid, ObjectRecord> _byId = new Dictionary<Guid, ObjectRecord>();

        internal ObjectTable(RhinoDoc doc) { _doc = doc; }

        public RhinoDoc Document => _doc;
        /// <summary>Number of document objects that are not deleted.</summary>
        public int Count => Records.Count(r => !r.Deleted);

        RhinoObject Wrap(ObjectRecord r) => RhinoObject.Wrap(_doc, r);

        #region adding
        public Guid Add(GeometryBase geometry) => Add(geometry, null);
        public Guid Add(GeometryBase geometry, ObjectAttributes attributes)
        {
            if (geometry == null) return Guid.Empty;
            if (geometry is InstanceReferenceGeometry r && _doc.InstanceDefinitions.FindById(r.ParentIdefId)?.IsDeleted != false)
                return Guid.Empty;
            var g = StoredCopy(geometry);
            if (g == null || !(g is AnnotationBase) && !g.IsValid) return Guid.Empty;
            return AddRecord(g, attributes?.Duplicate()).Id;
        }
        public Guid AddCurve(Curve curve) => Add(curve, null);
        public Guid AddCurve(Curve curve, ObjectAttributes attributes) => Add(curve, attributes);
        public Guid AddLine(Line line) => Add(new LineCurve(line), null);
        public Guid AddLine(Line line, ObjectAttributes attributes) => Add(new LineCurve(line), attributes);
        public Guid AddPolyline(IEnumerable<Point3d> points) => Add(new PolylineCurve(points), null);
        public Guid AddPolyline(IEnumerable<Point3d> points, ObjectAttributes attributes) => Add(new PolylineCurve(points), attributes);
        public Guid AddBrep(Brep brep) => Add(brep, null);
        public Guid AddBrep(Brep brep, ObjectAttributes attributes) => Add(brep, attributes);
        public Guid AddExtrusion(Extrusion extrusion) => Add(extrusion, null);
        public Guid AddExtrusion(Extrusion extrusion, ObjectAttributes attributes) => Add(extrusion, attributes);
        public Guid AddSurface(Surface surface) => Add(surface, null);
        public Guid AddSurface(Surface surface, ObjectAttributes attributes) => Add(surface, attributes);
        public Guid AddMesh(Mesh mesh) => Add(mesh, null);
        public Guid AddMesh(Mesh mesh, ObjectAttributes attributes) => Add(mesh, attributes);
        public Guid AddPoint(Point3d point) => Add(new Rhino.Geometry.Point(point), null);
        public Guid AddPoint(Point3d point, ObjectAttributes attributes) => Add(new Rhino.Geometry.Point(point), attributes);
        public Guid AddPointCloud(PointCloud cloud) => Add(cloud, null);
        public Guid AddPointCloud(PointCloud cloud, ObjectAttributes attributes) => Add(cloud, attributes);
        public Guid AddTextDot(TextDot dot) => Add(dot, null);
        public Guid AddTextDot(TextDot dot, ObjectAttributes attributes) => Add(dot, attributes);
        public Guid AddTextDot(string text, Point3d location) => Add(new TextDot(text, location), null);
        public Guid AddTextDot(string text, Point3d location, ObjectAttributes attributes) => Add(new TextDot(text, location), attributes);
        public Guid AddText(TextEntity text) => Add(text, null);
        public Guid AddText(TextEntity text, ObjectAttributes attributes) => Add(text, attributes);

        public Guid AddInstanceObject(int instanceDefinitionIndex, Transform instanceXform) =>
            AddInstanceObject(instanceDefinitionIndex, instanceXform, null);
        public Guid AddInstanceObject(int instanceDefinitionIndex, Transform instanceXform, ObjectAttributes attributes)
        {
            var idef = _doc.InstanceDefinitions[instanceDefinitionIndex];
            if (idef == null || idef.IsDeleted || !instanceXform.IsValid) return Guid.Empty;
            return AddRecord(new InstanceReferenceGeometry(idef.Id, instanceXform), attributes?.Duplicate()).Id;
        }

        /// <summary>A copy to store: surfaces (other than extrusions) are kept as breps, as in Rhino.</summary>
        internal static GeometryBase StoredCopy(GeometryBase g) =>
            g is BrepFace f ? f.DuplicateFace(false) : g is Surface s && !(g is Extrusion) ? Brep.CreateFromSurface(s) : g.Duplicate();

        /// <summary>Stores geometry and attributes as they are (no copy); a used or empty id gets a new one.</summary>
        internal ObjectRecord AddRecord(GeometryBase geometry, ObjectAttributes attributes)
        {
            var r = new ObjectRecord { Geometry = geometry, Attributes = Normalized(attributes) };
            r.Id = r.Attributes.ObjectId;
            if (r.Id == Guid.Empty || _byId.ContainsKey(r.Id)) r.Id = r.Attributes.ObjectId = Guid.NewGuid();
            Records.Add(r);
            _byId[r.Id] = r;
            return r;
        }

        internal void Register(ObjectRecord r) => _byId[r.Id] = r;
        internal void Unregister(ObjectRecord r)
        {
            if (_byId.TryGetValue(r.Id, out var found) && found == r) _byId.Remove(r.Id);
        }
        internal bool IdInUse(Guid id) => _byId.ContainsKey(id);

        ObjectAttributes Normalized(ObjectAttributes a)
        {
            a = a ?? new ObjectAttributes { LayerIndex = _doc.Layers.CurrentLayerIndex };
            if (a.Mode == ObjectMode.InstanceDefinitionObject) a.Mode = ObjectMode.Normal;
            if (_doc.Layers[a.LayerIndex] == null) a.LayerIndex = _doc.Layers.CurrentLayerIndex;
            return a;
        }
        #endregion

        #region finding
        /// <summary>The object with this id (also block definition members and grips); deleted objects are not found.</summary>
        public RhinoObject Find(Guid objectId) =>
            _byId.TryGetValue(objectId, out var r) && !r.Deleted ? Wrap(r) : null;
        public RhinoObject FindId(Guid id) => Find(id);

        /// <summary>Objects on the layer, as an array (empty when there are none); null for a null layer.</summary>
        public RhinoObject[] FindByLayer(Layer layer)
        {
            if (layer == null) return null;
            int index = layer.Index;
            return Records.Where(r => !r.Deleted && r.Attributes.LayerIndex == index).Select(Wrap).ToArray();
        }
        public RhinoObject[] FindByLayer(string layerName) => FindByLayer(_doc.Layers.FindName(layerName));

        public IEnumerable<RhinoObject> GetSelectedObjects(bool includeLights, bool includeGrips)
        {
            var picked = Records.Where(r => !r.Deleted && r.Selected != 0 &&
                (includeLights || r.Geometry.ObjectType != ObjectType.Light)).ToList();
            if (includeGrips)
                picked.AddRange(Records.Where(r => r.Grips != null).SelectMany(r => r.Grips).Where(g => g.Selected != 0));
            return picked.Select(Wrap).ToList();
        }

        /// <summary>Document objects that are not deleted (normal, locked and hidden ones).</summary>
        public IEnumerator<RhinoObject> GetEnumerator() =>
            Records.Where(r => !r.Deleted).ToList().Select(Wrap).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        ObjectRecord Active(Guid id) =>
            _byId.TryGetValue(id, out var r) && !r.Deleted && r.Definition == null && r.GripOwner == null ? r : null;
        #endregion

        #region changing
        /// <summary>Deletes an object; locked or hidden ones, or those on a locked or hidden layer, are kept.</summary>
        public bool Delete(Guid objectId, bool quiet) => DeleteRecord(Active(objectId), false);
        /// <summary>
        /// The quiet argument of these Delete overloads is ignored, so a refused delete only
        /// returns false or is left out of the count; in Rhino, quiet set to false lets Rhino
        /// report an object that cannot be deleted.
        /// </summary>
        public bool Delete(RhinoObject obj, bool quiet) => DeleteRecord(obj == null ? null : Active(obj.Id), false);
        public bool Delete(RhinoObject obj, bool quiet, bool ignoreModes) => DeleteRecord(obj == null ? null : Active(obj.Id), ignoreModes);
        public int Delete(IEnumerable<Guid> objectIds, bool quiet) =>
            objectIds == null ? 0 : objectIds.ToList().Count(id => DeleteRecord(Active(id), false));

        internal bool DeleteRecord(ObjectRecord r, bool ignoreModes)
        {
            if (r == null || !ignoreModes && (r.Attributes.Mode != ObjectMode.Normal || !LayerAllows(r))) return false;
            SetGrips(r, false);
            if (r.Selected != 0) SetSelected(new[] { r }, false);
            r.Deleted = true;
            return true;
        }

        /// <summary>
        /// A transformed copy of the object. With deleteOriginal the copy replaces the object and
        /// keeps its id. Locked objects, and objects on a locked layer, cannot be transformed.
        /// </summary>
        public Guid Transform(Guid objectId, Transform xform, bool deleteOriginal) =>
            TransformRecord(Active(objectId), xform, deleteOriginal);
        public Guid Transform(RhinoObject obj, Transform xform, bool deleteOriginal) =>
            obj == null ? Guid.Empty : Transform(obj.Id, xform, deleteOriginal);

        Guid TransformRecord(ObjectRecord r, Transform xform, bool deleteOriginal)
        {
            if (r == null || r.Attributes.Mode == ObjectMode.Locked || IsLayerLocked(r)) return Guid.Empty;
            var g = r.Geometry.Duplicate();
            if (!g.Transform(xform))
            {
                // An extrusion that cannot take the transform becomes a brep, as in Rhino.
                if (!(g is Extrusion e) || (g = e.ToBrep(false)) == null || !g.Transform(xform)) return Guid.Empty;
            }
            var attrs = r.Attributes.Duplicate();
            if (!deleteOriginal)
            {
                attrs.ObjectId = Guid.Empty;
                return AddRecord(g, attrs).Id;
            }
            return Replace(r, g, attrs).Id;
        }

        /// <summary>The replacement takes the old object's place and id; the old one counts as deleted.</summary>
        ObjectRecord Replace(ObjectRecord old, GeometryBase geometry, ObjectAttributes attributes)
        {
            SetGrips(old, false);
            var r = new ObjectRecord { Id = old.Id, Geometry = geometry, Attributes = attributes, Selected = old.Selected };
            r.Attributes.ObjectId = old.Id;
            old.Deleted = true;
            old.Selected = 0;
            Records[Records.IndexOf(old)] = r;
            _byId[r.Id] = r;
            return r;
        }

        /// <summary>A copy of the object under a new id.</summary>
        public Guid Duplicate(Guid objectId)
        {
            var r = Active(objectId);
            if (r == null) return Guid.Empty;
            var attrs = r.Attributes.Duplicate();
            attrs.ObjectId = Guid.Empty;
            return AddRecord(r.Geometry.Duplicate(), attrs).Id;
        }
        public Guid Duplicate(RhinoObject obj) => obj == null ? Guid.Empty : Duplicate(obj.Id);

        /// <summary>
        /// The quiet argument is ignored here too, so a refused change only gives false; in Rhino,
        /// quiet set to false lets it report why the attributes could not be modified.
        /// </summary>
        public bool ModifyAttributes(Guid objectId, ObjectAttributes newAttributes, bool quiet)
        {
            var r = Active(objectId);
            if (r == null || newAttributes == null) return false;
            var a = newAttributes.Duplicate();
            a.ObjectId = r.Id;
            if (a.Mode == ObjectMode.InstanceDefinitionObject) a.Mode = r.Attributes.Mode;
            if (_doc.Layers[a.LayerIndex] == null) a.LayerIndex = r.Attributes.LayerIndex;
            r.Attributes = a;
            if (a.Mode != ObjectMode.Normal && r.Selected != 0) SetSelected(new[] { r }, false);
            return true;
        }
        public bool ModifyAttributes(RhinoObject obj, ObjectAttributes newAttributes, bool quiet) =>
            obj != null && ModifyAttributes(obj.Id, newAttributes, quiet);

        /// <summary>Hides the object (and deselects it); without ignoreLayerMode a locked or hidden layer refuses.</summary>
        public bool Hide(Guid objectId, bool ignoreLayerMode) => SetMode(Active(objectId), ObjectMode.Hidden, ignoreLayerMode, ObjectMode.Normal, ObjectMode.Locked, ObjectMode.Hidden);
        public bool Hide(RhinoObject obj, bool ignoreLayerMode) => obj != null && Hide(obj.Id, ignoreLayerMode);
        public bool Show(Guid objectId, bool ignoreLayerMode) => SetMode(Active(objectId), ObjectMode.Normal, ignoreLayerMode, ObjectMode.Hidden, ObjectMode.Normal);
        public bool Show(RhinoObject obj, bool ignoreLayerMode) => obj != null && Show(obj.Id, ignoreLayerMode);
        public bool Lock(Guid objectId, bool ignoreLayerMode) => SetMode(Active(objectId), ObjectMode.Locked, ignoreLayerMode, ObjectMode.Normal, ObjectMode.Locked);
        public bool Lock(RhinoObject obj, bool ignoreLayerMode) => obj != null && Lock(obj.Id, ignoreLayerMode);
        public bool Unlock(Guid objectId, bool ignoreLayerMode) => SetMode(Active(objectId), ObjectMode.Normal, ignoreLayerMode, ObjectMode.Locked, ObjectMode.Normal);
        public bool Unlock(RhinoObject obj, bool ignoreLayerMode) => obj != null && Unlock(obj.Id, ignoreLayerMode);

        bool SetMode(ObjectRecord r, ObjectMode mode, bool ignoreLayerMode, params ObjectMode[] from)
        {
            if (r == null || !from.Contains(r.Attributes.Mode) || !ignoreLayerMode && !LayerAllows(r)) return false;
            if (mode != ObjectMode.Normal)
            {
                SetGrips(r, false);
                if (r.Selected != 0) SetSelected(new[] { r }, false);
            }
            r.Attributes.Mode = mode;
            return true;
        }
        #endregion

        #region selection
        public bool Select(Guid objectId) => Select(objectId, true);
        public bool Select(Guid objectId, bool select)
        {
            var r = Selectable(objectId, select);
            return r != null && SetSelected(new[] { r }, select) == 1;
        }
        /// <summary>Returns how many objects changed their selection.</summary>
        public int Select(IEnumerable<Guid> objectIds, bool select) =>
            objectIds == null ? 0 : SetSelected(objectIds.Select(id => Selectable(id, select)).Where(r => r != null).Distinct().ToList(), select);

        /// <summary>Deselects every object; returns how many were selected.</summary>
        public int UnselectAll() => UnselectAll(false);
        public int UnselectAll(bool ignorePersistentSelections)
        {
            var all = Records.Where(r => r.Grips != null).SelectMany(r => r.Grips).Concat(Records)
                .Where(r => r.Selected != 0 && (!ignorePersistentSelections || r.Selected != 2)).ToList();
            foreach (var r in all) r.Selected = 0;
            _doc.RaiseDeselectAll(all.Count);
            return all.Count;
        }

        ObjectRecord Selectable(Guid id, bool select)
        {
            if (!_byId.TryGetValue(id, out var r) || r.Deleted || r.Definition != null) return null;
            return !select || IsSelectable(r) ? r : null;
        }

        internal bool IsSelectable(ObjectRecord r) =>
            !r.Deleted && r.Definition == null &&
            (r.GripOwner != null ? r.GripOwner.Grips != null : r.Attributes.Mode == ObjectMode.Normal && LayerAllows(r));

        /// <summary>Changes the state of those not yet in it, raises one event for them, returns their count.</summary>
        internal int SetSelected(IList<ObjectRecord> records, bool select)
        {
            var changed = records.Where(r => (r.Selected != 0) != select && (!select || IsSelectable(r))).ToList();
            foreach (var r in changed) r.Selected = select ? 2 : 0;
            _doc.RaiseSelection(select, changed.Select(Wrap).ToArray());
            return changed.Count;
        }
        #endregion

        #region grips and layers
        internal void SetGrips(ObjectRecord r, bool on)
        {
            if (r.GripOwner != null || r.Definition != null || (r.Grips != null) == on) return;
            if (!on)
            {
                var selected = r.Grips.Where(g => g.Selected != 0).ToList();
                if (selected.Count > 0) SetSelected(selected, false);
                foreach (var g in r.Grips) { g.Deleted = true; Unregister(g); }
                r.Grips = null;
                return;
            }
            if (r.Deleted) return;
            var points = GripPoints(r.Geometry);
            if (points == null) return;
            r.Grips = points.Select((p, i) => new ObjectRecord
            {
                Id = Guid.NewGuid(), Geometry = new Rhino.Geometry.Point(p), GripOwner = r, GripIndex = i,
                Attributes = new ObjectAttributes { LayerIndex = r.Attributes.LayerIndex },
            }).ToList();
            foreach (var g in r.Grips) Register(g);
        }

        static List<Point3d> GripPoints(GeometryBase g)
        {
            switch (g)
            {
                case Curve c:
                    var nc = c.ToNurbsCurve();
                    return nc == null ? null : Enumerable.Range(0, nc.Points.Count).Select(i => nc.Points[i].Location).ToList();
                case Rhino.Geometry.Point p: return new List<Point3d> { p.Location };
                case PointCloud pc: return pc.GetPoints().ToList();
                case Mesh m: return Enumerable.Range(0, m.Vertices.Count).Select(i => (Point3d)m.Vertices[i]).ToList();
                case Brep b when b.Faces.Count == 1:
                    var ns = b.Faces[0].ToNurbsSurface();
                    if (ns == null) return null;
                    var list = new List<Point3d>();
                    for (int u = 0; u < ns.Points.CountU; u++)
                        for (int v = 0; v < ns.Points.CountV; v++)
                            list.Add(ns.Points.GetControlPoint(u, v).Location);
                    return list;
                default: return null;
            }
        }

        bool LayerAllows(ObjectRecord r)
        {
            var layer = _doc.Layers[r.Attributes.LayerIndex];
            return layer == null || layer.IsVisible && !layer.IsLocked;
        }

        bool IsLayerLocked(ObjectRecord r) => _doc.Layers[r.Attributes.LayerIndex]?.IsLocked == true;
        #endregion
    }
}
