// Stand-in for Rhino's RhinoDoc: an in-memory document with objects, layers, groups, blocks and
// views. RhinoDoc.ActiveDoc always exists; Create/Open/SaveAs make, read and write documents
// through Rhino3dm's File3dm. The static selection events are raised by the ObjectTable.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino.FileIO;
using Rhino.Geometry;

namespace Rhino
{
    public sealed class RhinoDoc
    {
        static readonly List<RhinoDoc> s_docs = new List<RhinoDoc>();
        static RhinoDoc s_active;
        static uint s_serial;

        // Layers and groups live in this model: Rhino3dm's Layer.FullPath and Group need one.
        internal readonly File3dm Model = new File3dm();

        RhinoDoc()
        {
            RuntimeSerialNumber = ++s_serial;
            Objects = new ObjectTable(this);
            Layers = new LayerTable(this);
            Groups = new GroupTable(this);
            InstanceDefinitions = new InstanceDefinitionTable(this);
            Views = new ViewTable(this);
            s_docs.Add(this);
        }

        /// <summary>The active document; an empty one is made when none exists yet.</summary>
        public static RhinoDoc ActiveDoc
        {
            get
            {
                lock (s_docs) return s_active ?? (s_active = NewEmpty());
            }
            set => s_active = value;
        }

        public uint RuntimeSerialNumber { get; }
        public string Name { get; private set; } = "";
        public string Path { get; private set; } = "";
        public double ModelAbsoluteTolerance { get; set; } = 0.001;
        public double ModelAngleToleranceRadians { get; set; } = Math.PI / 180.0;
        public double ModelAngleToleranceDegrees
        {
            get => ModelAngleToleranceRadians * 180.0 / Math.PI;
            set => ModelAngleToleranceRadians = value * Math.PI / 180.0;
        }
        public UnitSystem ModelUnitSystem { get; set; } = UnitSystem.Millimeters;

        public ObjectTable Objects { get; }
        public LayerTable Layers { get; }
        public GroupTable Groups { get; }
        public InstanceDefinitionTable InstanceDefinitions { get; }
        public ViewTable Views { get; }

        public static event EventHandler<RhinoObjectSelectionEventArgs> SelectObjects;
        public static event EventHandler<RhinoObjectSelectionEventArgs> DeselectObjects;
        public static event EventHandler<RhinoDeselectAllObjectsEventArgs> DeselectAllObjects;

        internal void RaiseSelection(bool selected, RhinoObject[] objects)
        {
            if (objects.Length == 0) return;
            var e = new RhinoObjectSelectionEventArgs(this, selected, objects);
            (selected ? SelectObjects : DeselectObjects)?.Invoke(this, e);
        }

        internal void RaiseDeselectAll(int count) =>
            DeselectAllObjects?.Invoke(this, new RhinoDeselectAllObjectsEventArgs(this, count));

        static RhinoDoc NewEmpty()
        {
            var doc = new RhinoDoc();
            doc.Layers.Add(new Layer { Name = "Default" });
            return doc;
        }

        /// <summary>
        /// A new document, made active. A template that is an existing .3dm file gives its content
        /// (untitled); otherwise the document is empty with the layer "Default".
        /// </summary>
        public static RhinoDoc Create(string modelTemplateFileName)
        {
            RhinoDoc doc = null;
            if (!string.IsNullOrEmpty(modelTemplateFileName) && File.Exists(modelTemplateFileName))
                doc = Read(modelTemplateFileName);
            doc = doc ?? NewEmpty();
            s_active = doc;
            return doc;
        }

        /// <summary>Reads a .3dm into a new active document; an open document of that path is reused.</summary>
        public static RhinoDoc Open(string filePath, out bool wasAlreadyOpen)
        {
            wasAlreadyOpen = false;
            if (string.IsNullOrEmpty(filePath)) return null;
            string full = System.IO.Path.GetFullPath(filePath);
            var open = s_docs.FirstOrDefault(d => string.Equals(d.Path, full, StringComparison.OrdinalIgnoreCase));
            if (open != null)
            {
                wasAlreadyOpen = true;
                s_active = open;
                return open;
            }
            var doc = Read(full);
            if (doc == null) return null;
            doc.Path = full;
            doc.Name = System.IO.Path.GetFileName(full);
            s_active = doc;
            return doc;
        }

        static RhinoDoc Read(string path)
        {
            File3dm file;
            try { file = File3dm.Read(path); }
            catch (Exception) { return null; }
            if (file == null) return null;
            using (file)
            {
                var doc = new RhinoDoc();
                if (file.Settings.ModelAbsoluteTolerance > 0) doc.ModelAbsoluteTolerance = file.Settings.ModelAbsoluteTolerance;
                if (file.Settings.ModelAngleToleranceRadians > 0) doc.ModelAngleToleranceRadians = file.Settings.ModelAngleToleranceRadians;
                doc.ModelUnitSystem = file.Settings.ModelUnitSystem;

                foreach (var layer in file.AllLayers.OrderBy(l => l.Index)) doc.Model.AllLayers.Add(layer);
                if (doc.Layers.Count == 0) doc.Layers.Add(new Layer { Name = "Default" });
                foreach (var group in file.AllGroups.OrderBy(g => g.Index)) doc.Groups.AddRead(group.Name, group.Id);

                var objects = new Dictionary<Guid, File3dmObject>();
                foreach (var o in file.Objects) if (o.Geometry != null) objects[o.Id] = o;
                var members = new HashSet<Guid>();
                foreach (var idef in file.AllInstanceDefinitions.OrderBy(d => d.Index))
                {
                    var ids = idef.GetObjectIds() ?? new Guid[0];
                    members.UnionWith(ids);
                    var parts = ids.Where(objects.ContainsKey).Select(id => objects[id]).ToList();
                    doc.InstanceDefinitions.AddRead(idef.Name, idef.Description, idef.Id,
                        parts.Select(p => (p.Id, p.Geometry.Duplicate(), p.Attributes.Duplicate())));
                }
                foreach (var o in file.Objects)
                {
                    if (o.Geometry == null || members.Contains(o.Id) || o.Attributes.IsInstanceDefinitionObject) continue;
                    var attrs = o.Attributes.Duplicate();
                    attrs.ObjectId = o.Id;
                    doc.Objects.AddRecord(o.Geometry.Duplicate(), attrs);
                }
                foreach (var view in file.AllViews)
                {
                    var target = doc.Views.Find(view.Name, false);
                    if (target != null) target.MainViewport.CopyCamera(view.Viewport);
                }
                return doc;
            }
        }

        /// <summary>Writes the document to a .3dm through File3dm (version 8).</summary>
        public bool SaveAs(string path)
        {
            if (string.IsNullOrEmpty(path)) return false;
            using (var file = new File3dm())
            {
                file.Settings.ModelAbsoluteTolerance = ModelAbsoluteTolerance;
                file.Settings.ModelAngleToleranceRadians = ModelAngleToleranceRadians;
                file.Settings.ModelUnitSystem = ModelUnitSystem;
                // Deleted layers are left out; the others are numbered anew in order, objects follow.
                var layerIndex = new Dictionary<int, int>();
                foreach (var layer in Layers) { layerIndex[layer.Index] = file.AllLayers.Count; file.AllLayers.Add(layer); }
                ObjectAttributes Saved(ObjectAttributes a)
                {
                    var copy = a.Duplicate();
                    if (layerIndex.TryGetValue(a.LayerIndex, out int i)) copy.LayerIndex = i;
                    return copy;
                }
                foreach (var group in Groups)
                {
                    int gi = file.AllGroups.AddGroup();
                    file.AllGroups.FindIndex(gi).Name = group.Name;
                    file.AllGroups.FindIndex(gi).Id = group.Id;
                }
                // Definitions go in so that a nested one is written before those that use it; each
                // keeps its id, so nested references and block instances still point to it.
                var pending = InstanceDefinitions.Where(d => !d.IsDeleted).ToList();
                var written = new HashSet<Guid>();
                while (pending.Count > 0)
                {
                    var next = pending.FirstOrDefault(d => d.Members.All(m =>
                        !(m.Geometry is InstanceReferenceGeometry r) || written.Contains(r.ParentIdefId) ||
                        !pending.Any(p => p.Id == r.ParentIdefId))) ?? pending[0];
                    pending.Remove(next);
                    var live = next.Members.Where(m => !m.Deleted).ToList();
                    if (live.Count == 0) continue;
                    int index = file.AllInstanceDefinitions.Add(next.Name, next.Description ?? "", Point3d.Origin,
                        live.Select(m => m.Geometry), live.Select(m => Saved(m.Attributes)));
                    if (index < 0) continue;
                    file.InstanceDefinitions[index].Id = next.Id;
                    written.Add(next.Id);
                }
                foreach (var o in Objects.Records.Where(r => !r.Deleted))
                {
                    if (o.Geometry is InstanceReferenceGeometry r && !written.Contains(r.ParentIdefId)) continue;
                    // File3dm's Objects.Add takes no TextEntity: texts go in through AddText.
                    if (o.Geometry is TextEntity t)
                        file.Objects.AddText(t.PlainText, t.Plane, t.TextHeight, t.Font?.FamilyName ?? "Arial", t.Font?.Bold == true,
                            t.Font?.Italic == true, t.Justification, Saved(o.Attributes));
                    else file.Objects.Add(o.Geometry, Saved(o.Attributes));
                }
                foreach (var view in Views)
                {
                    var info = new ViewInfo { Name = view.MainViewport.Name };
                    view.MainViewport.CopyCameraTo(info.Viewport);
                    file.AllViews.Add(info);
                }
                string full = System.IO.Path.GetFullPath(path);
                if (!file.Write(full, 8)) return false;
                Path = full;
                Name = System.IO.Path.GetFileName(full);
                return true;
            }
        }

        public override string ToString() => string.IsNullOrEmpty(Name) ? "Untitled" : Name;
    }
}

namespace Rhino.DocObjects
{
    public class RhinoObjectSelectionEventArgs : EventArgs
    {
        internal RhinoObjectSelectionEventArgs(RhinoDoc doc, bool selected, RhinoObject[] objects)
        {
            Document = doc;
            Selected = selected;
            RhinoObjects = objects;
        }
        public RhinoDoc Document { get; }
        /// <summary>True when the objects were selected, false when they were deselected.</summary>
        public bool Selected { get; }
        public RhinoObject[] RhinoObjects { get; }
    }

    public class RhinoDeselectAllObjectsEventArgs : EventArgs
    {
        internal RhinoDeselectAllObjectsEventArgs(RhinoDoc doc, int count)
        {
            Document = doc;
            ObjectCount = count;
        }
        public RhinoDoc Document { get; }
        public int ObjectCount { get; }
    }
}
