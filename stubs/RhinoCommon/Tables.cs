// Stand-in for Rhino's LayerTable, GroupTable and InstanceDefinitionTable. Layers and groups are
// kept in the document's internal File3dm (Rhino3dm's Layer.FullPath and Group need a model);
// block definitions are kept as InstanceDefinitions whose members are document records.
// Names are compared ignoring case, as Rhino does. Rhino3dm's Layer cannot carry the deleted state
// (its IsDeleted stays false), so the LayerTable keeps it: a deleted layer keeps its index and
// this[index] still gives it, while enumeration and the lookups by name, path or id skip it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;

namespace Rhino.DocObjects.Tables
{
    public sealed class LayerTable : IEnumerable<Layer>
    {
        readonly RhinoDoc _doc;
        readonly HashSet<Guid> _deleted = new HashSet<Guid>();
        internal LayerTable(RhinoDoc doc) { _doc = doc; }

        public RhinoDoc Document => _doc;
        public int Count => _doc.Model.AllLayers.Count;
        /// <summary>The layer at this index, or null when there is none.</summary>
        public Layer this[int index] => index < 0 || index >= Count ? null : _doc.Model.AllLayers.FindIndex(index);
        public Layer FindIndex(int index) => this[index];
        public int CurrentLayerIndex { get; set; }
        public Layer CurrentLayer => this[CurrentLayerIndex];

        /// <summary>Index of the layer with this full path ("Parent::Child"), else notFoundReturnValue.</summary>
        public int FindByFullPath(string layerPath, int notFoundReturnValue)
        {
            var layer = this.FirstOrDefault(l => !l.IsDeleted && string.Equals(l.FullPath, layerPath, StringComparison.OrdinalIgnoreCase));
            return layer?.Index ?? notFoundReturnValue;
        }

        /// <summary>The first layer with this name (not path), or null.</summary>
        public Layer FindName(string layerName) =>
            this.FirstOrDefault(l => !l.IsDeleted && string.Equals(l.Name, layerName, StringComparison.OrdinalIgnoreCase));

        public Layer FindId(Guid layerId) => this.FirstOrDefault(l => l.Id == layerId);

        /// <summary>Adds a copy of the layer; -1 when a sibling already has its name or the name is not valid.</summary>
        public int Add(Layer layer)
        {
            if (layer == null || !ModelComponent.IsValidComponentName(layer.Name)) return -1;
            if (this.Any(l => l.ParentLayerId == layer.ParentLayerId && string.Equals(l.Name, layer.Name, StringComparison.OrdinalIgnoreCase)))
                return -1;
            _doc.Model.AllLayers.Add(layer);
            return Count - 1;
        }

        public int Add(string layerName, System.Drawing.Color layerColor) =>
            Add(new Layer { Name = layerName, Color = layerColor });

        /// <summary>
        /// Deletes the layer; false when it is the current layer, already deleted, has child layers
        /// or objects (block definition members included) on it.
        /// </summary>
        public bool Delete(int layerIndex, bool quiet)
        {
            var layer = this[layerIndex];
            if (layer == null || _deleted.Contains(layer.Id) || layerIndex == CurrentLayerIndex) return false;
            if (this.Any(l => l.ParentLayerId == layer.Id)) return false;
            if (_doc.Objects.Records.Concat(_doc.InstanceDefinitions.SelectMany(d => d.Members))
                .Any(r => !r.Deleted && r.Attributes.LayerIndex == layerIndex)) return false;
            _deleted.Add(layer.Id);
            return true;
        }

        /// <summary>Layers that are not deleted, by index.</summary>
        public IEnumerator<Layer> GetEnumerator()
        {
            var list = new List<Layer>();
            for (int i = 0; i < Count; i++) list.Add(_doc.Model.AllLayers.FindIndex(i));
            return list.Where(l => !_deleted.Contains(l.Id)).ToList().GetEnumerator();
        }
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public sealed class GroupTable : IEnumerable<Group>
    {
        readonly RhinoDoc _doc;
        internal GroupTable(RhinoDoc doc) { _doc = doc; }

        public RhinoDoc Document => _doc;
        public int Count => _doc.Model.AllGroups.Count;
        public Group this[int index] => index < 0 || index >= Count ? null : _doc.Model.AllGroups.FindIndex(index);
        public Group FindIndex(int groupIndex) => this[groupIndex];

        /// <summary>The group with this name, or null.</summary>
        public Group FindName(string groupName) =>
            this.FirstOrDefault(g => string.Equals(g.Name, groupName, StringComparison.OrdinalIgnoreCase));

        /// <summary>A new group; -1 when the name is already used. An empty name gets a generated one.</summary>
        public int Add(string groupName)
        {
            if (!string.IsNullOrEmpty(groupName) && FindName(groupName) != null) return -1;
            int index = _doc.Model.AllGroups.AddGroup();
            if (!string.IsNullOrEmpty(groupName)) _doc.Model.AllGroups.FindIndex(index).Name = groupName;
            return index;
        }
        public int Add() => Add((string)null);
        public int Add(IEnumerable<Guid> objectIds) => Add(null, objectIds);
        public int Add(string groupName, IEnumerable<Guid> objectIds)
        {
            int index = Add(groupName);
            if (index >= 0 && objectIds != null) AddToGroup(index, objectIds);
            return index;
        }

        internal void AddRead(string name, Guid id)
        {
            int index = _doc.Model.AllGroups.AddGroup();
            if (!string.IsNullOrEmpty(name)) _doc.Model.AllGroups.FindIndex(index).Name = name;
            _doc.Model.AllGroups.FindIndex(index).Id = id;
        }

        /// <summary>Puts the object in the group (its attributes record the group index).</summary>
        public bool AddToGroup(int groupIndex, Guid objectId)
        {
            if (this[groupIndex] == null) return false;
            var obj = _doc.Objects.Find(objectId);
            if (obj == null || obj.IsInstanceDefinitionGeometry || obj is GripObject) return false;
            obj.R.Attributes.AddToGroup(groupIndex);
            return true;
        }

        /// <summary>True when at least one of the objects was put in the group.</summary>
        public bool AddToGroup(int groupIndex, IEnumerable<Guid> objectIds) =>
            objectIds != null && objectIds.ToList().Count(id => AddToGroup(groupIndex, id)) > 0;

        /// <summary>The document objects in the group, or null when it has none.</summary>
        public RhinoObject[] GroupMembers(int groupIndex)
        {
            var members = _doc.Objects.Where(o => o.R.Attributes.IsInGroup(groupIndex)).ToArray();
            return members.Length == 0 ? null : members;
        }

        public IEnumerator<Group> GetEnumerator()
        {
            var list = new List<Group>();
            for (int i = 0; i < Count; i++) list.Add(_doc.Model.AllGroups.FindIndex(i));
            return list.GetEnumerator();
        }
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public sealed class InstanceDefinitionTable : IEnumerable<InstanceDefinition>
    {
        readonly RhinoDoc _doc;
        readonly List<InstanceDefinition> _defs = new List<InstanceDefinition>();
        internal InstanceDefinitionTable(RhinoDoc doc) { _doc = doc; }

        public RhinoDoc Document => _doc;
        /// <summary>Number of definitions, deleted ones included.</summary>
        public int Count => _defs.Count;
        public int ActiveCount => _defs.Count(d => !d.IsDeleted);
        public InstanceDefinition this[int index] => index < 0 || index >= _defs.Count ? null : _defs[index];

        /// <summary>The definition with this name that is not deleted, or null.</summary>
        public InstanceDefinition Find(string instanceDefinitionName) =>
            _defs.FirstOrDefault(d => !d.IsDeleted && string.Equals(d.Name, instanceDefinitionName, StringComparison.OrdinalIgnoreCase));
        public InstanceDefinition FindId(Guid id) => _defs.FirstOrDefault(d => !d.IsDeleted && d.Id == id);
        internal InstanceDefinition FindById(Guid id) => _defs.FirstOrDefault(d => d.Id == id);

        public int Add(string name, string description, Point3d basePoint, IEnumerable<GeometryBase> geometry) =>
            Add(name, description, basePoint, geometry, null);
        public int Add(string name, string description, Point3d basePoint, GeometryBase geometry, ObjectAttributes attributes) =>
            Add(name, description, basePoint, new[] { geometry }, new[] { attributes });

        /// <summary>
        /// A new definition from copies of the geometry, moved so that basePoint lies at the origin.
        /// Geometry i takes attributes i when there is one, else default ones. Returns its index,
        /// or -1 when the name is empty or used, or there is no geometry.
        /// </summary>
        public int Add(string name, string description, Point3d basePoint, IEnumerable<GeometryBase> geometry, IEnumerable<ObjectAttributes> attributes)
        {
            if (string.IsNullOrEmpty(name) || Find(name) != null || geometry == null) return -1;
            var attrs = attributes?.ToList() ?? new List<ObjectAttributes>();
            var move = Transform.Translation(Point3d.Origin - basePoint);
            var parts = new List<(Guid, GeometryBase, ObjectAttributes)>();
            int i = 0;
            foreach (var g in geometry)
            {
                var a = i < attrs.Count && attrs[i] != null ? attrs[i].Duplicate() : new ObjectAttributes { LayerIndex = _doc.Layers.CurrentLayerIndex };
                i++;
                if (g == null) continue;
                var copy = ObjectTable.StoredCopy(g);
                if (copy == null || !copy.Transform(move)) return -1;
                parts.Add((a.ObjectId, copy, a));
            }
            if (parts.Count == 0) return -1;
            return AddRead(name, description, Guid.NewGuid(), parts).Index;
        }

        internal InstanceDefinition AddRead(string name, string description, Guid id, IEnumerable<(Guid id, GeometryBase geometry, ObjectAttributes attributes)> parts)
        {
            var def = new InstanceDefinition(_doc, _defs.Count, id == Guid.Empty ? Guid.NewGuid() : id, name, description);
            foreach (var (partId, geometry, attributes) in parts)
            {
                var r = new ObjectRecord { Id = partId, Geometry = geometry, Attributes = attributes, Definition = def };
                if (r.Id == Guid.Empty || _doc.Objects.IdInUse(r.Id)) r.Id = Guid.NewGuid();
                r.Attributes.ObjectId = r.Id;
                r.Attributes.Mode = ObjectMode.InstanceDefinitionObject;
                def.Members.Add(r);
                _doc.Objects.Register(r);
            }
            _defs.Add(def);
            return def;
        }

        /// <summary>
        /// Deletes the definition. With deleteReferences its instances in the document are deleted
        /// too; without, it fails while any exist. A definition used inside another one is kept.
        /// </summary>
        public bool Delete(int idefIndex, bool deleteReferences, bool quiet)
        {
            var def = this[idefIndex];
            if (def == null || def.IsDeleted || def.GetReferences(2).Length > 0) return false;
            var refs = def.GetReferences(0);
            if (refs.Length > 0 && !deleteReferences) return false;
            foreach (var r in refs) _doc.Objects.DeleteRecord(r.R, true);
            foreach (var m in def.Members) _doc.Objects.Unregister(m);
            def.IsDeleted = true;
            return true;
        }
        public bool Delete(InstanceDefinition item) => item != null && Delete(item.Index, true, true);

        public IEnumerator<InstanceDefinition> GetEnumerator() => _defs.ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
