/*
 * Collects a list of object guids on each Grasshopper solve but deletes nothing during the solve
 * itself. DeleteClick snapshots the matching Rhino objects and schedules ScheduleDelete to remove
 * them from the active Rhino document. UndoClick rebuilds objects from that snapshot. The guids
 * list and the deletedObjects snapshot are the state these methods share, so a restore only covers
 * the most recent DeleteClick.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using Grasshopper.Kernel.Parameters;
using Lanlalor;
using System.Windows.Forms;
using BriviMex.Properties;
using Rhino;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino.UI;
using CustomComponents;

namespace BriviMex
{
    public partial class DeleteGuid : GH_Component, ILanlalorUpdataInterface
    {
        public List<string> GetParam
        {
            get
            {
                return this.paramTexts;
            }
            set
            {
                this.paramTexts = value;
            }
        }

        private static List<string> componentTexts;
        private static List<string> inputTexts;

        /// <summary>
        /// The static constructor has already filled componentTexts and inputTexts before this
        /// initializer runs, because it runs before the first instance is created.
        /// </summary>
        private List<string> paramTexts = DataInteractionClass.DisplayChinese(componentTexts, inputTexts);
        private List<Guid> guids = new List<Guid>();
        /// <summary>
        /// Holds the objects found by the last DeleteClick. A guid with no matching object leaves a
        /// null entry here.
        /// </summary>
        private List<RhinoObject> deletedObjects = new List<RhinoObject>();

        public DeleteGuid() : base("DeleteGuid", "DeleteGuid", componentTexts[0], "Lanlalor", "Document")
        {
            // Input 0 already exists here, because the base constructor has registered the
            // parameters before this body runs.
            UpdateParam(paramTexts);
        }

        static DeleteGuid()
        {
            componentTexts = new List<string> { "GH: Delete", "Instance guid to be deleted", "_lanlalor: delete guid", "22,Component,Grasshopper,bb,demo",
    @"Delete from the Objects table any objects in Rhino that correspond to the list of guids supplied.
When deleted it will register as an 'Undo' step in the Rhino command history." };
            inputTexts = new List<string> { "GH: Delete", "Instance guid to be deleted", "_lanlalor: delete guid", "22,Component,Grasshopper,bb,demo",
    @"Delete from the Objects table any objects in Rhino that correspond to the list of guids supplied.
When deleted it will register as an 'Undo' step in the Rhino command history." };
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddParameter(new Param_Guid(), "guids", "guids", inputTexts[1], GH_ParamAccess.list);
        }


        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // GetDataList appends to the list, and BeforeSolveInstance empties it first, so after
            // each solve guids holds only the current input.
            if (!DA.GetDataList(0, this.guids))
            {
                return;
            }
        }

        /// <summary>
        /// Instance references are rebuilt from their definition index and transform. Any other
        /// object is re-added from its geometry and attributes. Null entries from guids that were
        /// not found are skipped.
        /// </summary>
        public void UndoClick()
        {
            RhinoDoc activeDoc = RhinoDoc.ActiveDoc;
            ObjectTable objects = activeDoc.Objects;
            for (int i = 0; i < this.deletedObjects.Count; i++)
            {
                if (this.deletedObjects[i] == null)
                {
                    continue;
                }
                if (this.deletedObjects[i].ObjectType == ObjectType.InstanceReference)
                {
                    InstanceObject instanceObject = (InstanceObject)this.deletedObjects[i];
                    objects.AddInstanceObject(instanceObject.InstanceDefinition.Index, instanceObject.InstanceXform, instanceObject.Attributes);
                }
                else
                {
                    objects.Add(this.deletedObjects[i].Geometry, this.deletedObjects[i].Attributes);
                }
            }
            // Clearing the snapshot makes a second UndoClick do nothing instead of adding the same
            // objects again.
            this.deletedObjects.Clear();
            activeDoc.Views.Redraw();
        }

        public void DeleteClick()
        {
            if (this.guids == null)
            {
                return;
            }
            RhinoDoc activeDoc = RhinoDoc.ActiveDoc;
            GH_Document document = OnPingDocument();
            if (document == null)
            {
                return;
            }
            // The snapshot is taken now, before the deletion runs, so the objects' geometry and
            // attributes are still available for UndoClick.
            this.deletedObjects = this.GetObjectList(activeDoc, this.guids);
            // The deletion runs from the scheduled callback about 5 ms later rather than inside
            // this call.
            document.ScheduleSolution(5, new GH_Document.GH_ScheduleDelegate(this.ScheduleDelete));
        }

        private List<RhinoObject> GetObjectList(RhinoDoc doc, List<Guid> guids)
        {
            if (guids == null)
            {
                return null;
            }
            ObjectTable docObjs = doc.Objects;
            // FindId gives null for a missing guid, so result has the same count and order as
            // guids.
            List<RhinoObject> result = (from guid in guids
                                        select docObjs.FindId(guid)).ToList<RhinoObject>();
            return result;
        }

        protected override void BeforeSolveInstance()
        {
            this.guids.Clear();
        }

        private void ScheduleDelete(GH_Document doc)
        {
            if (this.guids == null)
            {
                return;
            }
            // Smaller batches are deleted directly. For example, 1999 guids return here, while
            // 2000 take the path that closes the Object Properties panel during the deletion.
            if (this.guids.Count < 2000)
            {
                RhinoDoc.ActiveDoc.Objects.Delete(this.guids, false);
                return;
            }
            Guid panelId = PanelIds.ObjectProperties;
            bool panelVisible = Panels.IsPanelVisible(panelId);
            if (panelVisible)
            {
                Panels.ClosePanel(panelId);
            }
            RhinoDoc.ActiveDoc.Objects.Delete(this.guids, false);
            // The panel is reopened only if it was visible before, so a closed panel stays closed.
            if (panelVisible)
            {
                Panels.OpenPanel(PanelIds.ObjectProperties);
            }
        }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.primary;
            }
        }

        protected override string HelpDescription
        {
            get
            {
                // The help text is the current description followed by the third localized string.
                return base.Description + this.paramTexts[2];
            }
        }

        public override void CreateAttributes()
        {
            m_attributes = new CustomComponentAttributes(this);
        }

        /// <summary>
        /// pa[0] becomes the component description and pa[1] the description of the guids input, so
        /// pa needs at least two entries.
        /// </summary>
        public void UpdateParam(List<string> pa)
        {
            base.Description = pa[0];
            base.Params.Input[0].Description = pa[1];
        }

        protected override Bitmap Icon
        {
            get
            {
                return Resources.Delete_guid3;
            }
        }

        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("b7595159-5c8a-4d8f-8fd2-ec9e6be28427");
            }
        }
    }
}
