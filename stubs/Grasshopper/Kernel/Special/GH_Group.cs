// Stand-in for Grasshopper: a group on the canvas, holding the ids of the objects in it.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel.Attributes;

namespace Grasshopper.Kernel.Special
{
    public class GH_Group : GH_DocumentObject
    {
        public GH_Group() : base("Group", "Group", "A group of objects", "Params", "Util") { }

        public List<Guid> ObjectIDs { get; } = new List<Guid>();
        public Color Colour { get; set; } = Color.FromArgb(150, 170, 135, 255);
        public override Guid ComponentGuid => new Guid("c552a431-af5b-46a9-a8a4-0fcbc27ef596");
        public override void CreateAttributes() => Attributes = new GH_GroupAttributes(this);

        public void AddObject(Guid id) { if (!ObjectIDs.Contains(id)) ObjectIDs.Add(id); }
        public void RemoveObject(Guid id) => ObjectIDs.Remove(id);

        /// <summary>The document objects in this group.</summary>
        public List<IGH_DocumentObject> Objects()
        {
            var doc = OnPingDocument();
            if (doc == null) return new List<IGH_DocumentObject>();
            return ObjectIDs.Select(id => doc.FindObject(id, true)).Where(o => o != null).ToList();
        }
    }
}
