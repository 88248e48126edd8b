/*
 * Grasshopper component that takes a list of Rhino object Guids and hides or shows those objects
 * in the active Rhino document. It has no outputs. The Guid list is cleared in
 * BeforeSolveInstance, filled in SolveInstance, and read later by HideGuids or ShowGuids. For 2000
 * or more ids, those two methods close the Object Properties panel while they loop, reopen it
 * afterwards if it was open, and then redraw the views once. The static constructor builds the
 * text lists that the instance field initializer and the base constructor call depend on, so it
 * must run first, and C# guarantees that it does.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Rhino;
using Rhino.DocObjects.Tables;
using Rhino.UI;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace BriviMex
{
    public partial class HideGuid : GH_Component, ILanlalorUpdataInterface
    {
        /// <summary>
        /// Setting this property does not call UpdateParam, so a new list changes the descriptions
        /// only when UpdateParam is called again; HelpDescription, though, reads entry 2 every time
        /// it is evaluated.
        /// </summary>
        public List<string> GetParam
        {
            get
            {
                return paramTexts;
            }
            set
            {
                paramTexts = value;
            }
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // Registers the only input, a list-access Guid parameter at index 0, which
            // SolveInstance and UpdateParam both address. Its name and nickname are the same
            // looked-up string.
            HideGuid.AddInputParam(pManager, new Param_Guid(), HideGuid.LookupString(20654), HideGuid.LookupString(20654), HideGuid.inputTexts[1], GH_ParamAccess.list);
        }

        /// <summary>
        /// No outputs are registered; the component acts only through side effects on the document.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
        }

        public override void CreateAttributes()
        {
            // Replaces the default attributes with ToggleButtonAttributes, which receives this
            // component.
            m_attributes = new ComponentButtonUi.ToggleButtonAttributes(this);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // The list is filled into the guids field, so the ids are kept past this call for
            // HideGuids and ShowGuids; nothing else happens in this method.
            if (!DA.GetDataList<Guid>(0, guids))
            {
                return;
            }
        }

        protected override void BeforeSolveInstance()
        {
            // Empties the list before each solution so ids from an earlier run are not hidden or
            // shown again.
            HideGuid.ClearGuids(guids);
        }

        protected override string HelpDescription
        {
            get
            {
                // Appends paramTexts[2] to the current Description (paramTexts[0] after
                // UpdateParam), so paramTexts needs at least three entries.
                return (string)HideGuid.ConcatStrings(HideGuid.GetDescription(this), paramTexts[2]);
            }
        }

        /// <summary>
        /// Five looked-up strings; entry 0 is passed to the base constructor as the component
        /// description.
        /// </summary>
        private static List<string> componentInfo;

        /// <summary>
        /// Five looked-up strings; entry 1 becomes the input's initial description.
        /// </summary>
        private static List<string> inputTexts;

        /// <summary>
        /// Instance initializers run after the static constructor, so both lists are already
        /// populated here.
        /// </summary>
        private List<string> paramTexts = DataInteractionClass.DisplayChinese(HideGuid.componentInfo, HideGuid.inputTexts);

        private List<Guid> guids = new List<Guid>();

        /// <summary>
        /// Category "Lanlalor", subcategory "Document". UpdateParam indexes Params.Input[0], which
        /// exists because the base constructor has already registered the inputs.
        /// </summary>
        public HideGuid() : base("HideGuid", "HideGuid", HideGuid.componentInfo[0], "Lanlalor", "Document")
        {
            UpdateParam(paramTexts);
        }

        static HideGuid()
        {
            // Must run before any LookupString call below.
            HideGuid.RunStartup();
            List<string> list2 = new List<string>();
            list2.Add((string)HideGuid.LookupString(41384));
            list2.Add((string)HideGuid.LookupString(41410));
            list2.Add((string)HideGuid.LookupString(41434));
            list2.Add((string)HideGuid.LookupString(41476));
            list2.Add((string)HideGuid.LookupString(41498));
            HideGuid.componentInfo = list2;
            List<string> list = new List<string>();
            list.Add((string)HideGuid.LookupString(41520));
            list.Add((string)HideGuid.LookupString(41032));
            list.Add((string)HideGuid.LookupString(41566));
            list.Add((string)HideGuid.LookupString(41696));
            list.Add((string)HideGuid.LookupString(41754));
            HideGuid.inputTexts = list;
        }

        /// <summary>
        /// The bool returned by Hide is discarded, so ids missing from the document are skipped
        /// without error.
        /// </summary>
        public void HideGuids()
        {
            if (guids == null)
            {
                return;
            }
            RhinoDoc activeDoc = (RhinoDoc)HideGuid.GetActiveDoc();
            ObjectTable objectTable = (ObjectTable)HideGuid.GetObjectTable(activeDoc);
            // The threshold is strict: 1999 ids use the plain loop, 2000 take the panel-closing
            // branch.
            if (HideGuid.GetCount(guids) < 2000)
            {
                foreach (Guid current in guids)
                {
                    HideGuid.HideObject(objectTable, current, false);
                }
            }
            else
            {
                Guid panelId = HideGuid.GetObjectPropertiesPanelId();
                // The visibility is saved first so the panel is reopened only if the user had it
                // open.
                bool isPanelVisible = HideGuid.IsPropertiesPanelVisible(panelId);
                if (isPanelVisible)
                {
                    HideGuid.ClosePropertiesPanel(panelId);
                }
                foreach (Guid current in guids)
                {
                    HideGuid.HideObject(objectTable, current, false);
                }
                if (isPanelVisible)
                {
                    HideGuid.OpenPropertiesPanel(HideGuid.GetObjectPropertiesPanelId());
                }
            }
            // One redraw after all changes rather than one per object.
            HideGuid.RedrawViews(HideGuid.GetViewTable(activeDoc));
        }

        /// <summary>
        /// Mirrors HideGuids step for step, calling Show instead of Hide.
        /// </summary>
        public void ShowGuids()
        {
            if (guids == null)
            {
                return;
            }
            RhinoDoc activeDoc = (RhinoDoc)HideGuid.GetActiveDoc();
            ObjectTable objectTable = (ObjectTable)HideGuid.GetObjectTable(activeDoc);
            if (HideGuid.GetCount(guids) < 2000)
            {
                foreach (Guid current in guids)
                {
                    HideGuid.ShowObject(objectTable, current, false);
                }
            }
            else
            {
                Guid panelId = HideGuid.GetObjectPropertiesPanelId();
                bool isPanelVisible = HideGuid.IsPropertiesPanelVisible(panelId);
                if (isPanelVisible)
                {
                    HideGuid.ClosePropertiesPanel(panelId);
                }
                foreach (Guid current in guids)
                {
                    HideGuid.ShowObject(objectTable, current, false);
                }
                if (isPanelVisible)
                {
                    HideGuid.OpenPropertiesPanel(HideGuid.GetObjectPropertiesPanelId());
                }
            }
            HideGuid.RedrawViews(HideGuid.GetViewTable(activeDoc));
        }

        /// <summary>
        /// Needs pa to have at least two entries and the input to be registered already.
        /// </summary>
        public void UpdateParam(List<string> pa)
        {
            base.Description = pa[0];
            base.Params.Input[0].Description = pa[1];
        }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.primary;
            }
        }

        protected override Bitmap Icon
        {
            get
            {
                return (Bitmap)HideGuid.GetIconResource();
            }
        }

        public override Guid ComponentGuid
        {
            get
            {
                // The looked-up string must parse as a Guid, or the Guid constructor throws a
                // FormatException; this id identifies the component in saved definitions, so it
                // must stay constant.
                return new Guid((string)HideGuid.LookupString(41308));
            }
        }

        internal static void RunStartup()
        {
            global::RuntimeBootstrap.Instance.ztpYUp5zhj1Lk();
        }

        /// <summary>
        /// Returns object; every caller casts the result to string.
        /// </summary>
        internal static object LookupString(int id)
        {
            return global::StringTable.Default.p3FUn4AA20(id);
        }

        /// <summary>
        /// These helpers take object arguments and cast them back to concrete types, so a wrong
        /// argument type throws an InvalidCastException at the cast.
        /// </summary>
        internal static int AddInputParam(object pManager, object param, object name, object nickname, object description, GH_ParamAccess access)
        {
            return ((GH_Component.GH_InputParamManager)pManager).AddParameter((IGH_Param)param, (string)name, (string)nickname, (string)description, access);
        }

        internal static void ClearGuids(object guids)
        {
            ((List<Guid>)guids).Clear();
        }

        internal static object GetDescription(object component)
        {
            return ((GH_InstanceDescription)component).Description;
        }

        internal static object ConcatStrings(object first, object second)
        {
            return (string)first + (string)second;
        }

        internal static object GetActiveDoc()
        {
            return RhinoDoc.ActiveDoc;
        }

        internal static object GetObjectTable(object doc)
        {
            return ((RhinoDoc)doc).Objects;
        }

        internal static int GetCount(object guids)
        {
            return ((List<Guid>)guids).Count;
        }

        /// <summary>
        /// The false passed in by HideGuids and ShowGuids forwards ignoreLayerMode as false to
        /// ObjectTable.Hide and Show.
        /// </summary>
        internal static bool HideObject(object objectTable, Guid objectId, bool ignoreLayerMode)
        {
            return ((ObjectTable)objectTable).Hide(objectId, ignoreLayerMode);
        }

        internal static Guid GetObjectPropertiesPanelId()
        {
            return PanelIds.ObjectProperties;
        }

        /// <summary>
        /// Uses the static Rhino.UI Panels API, so no document is needed.
        /// </summary>
        internal static bool IsPropertiesPanelVisible(Guid panelId)
        {
            return Panels.IsPanelVisible(panelId);
        }

        internal static void ClosePropertiesPanel(Guid panelId)
        {
            Panels.ClosePanel(panelId);
        }

        internal static void OpenPropertiesPanel(Guid panelId)
        {
            Panels.OpenPanel(panelId);
        }

        internal static object GetViewTable(object doc)
        {
            return ((RhinoDoc)doc).Views;
        }

        internal static void RedrawViews(object viewTable)
        {
            ((ViewTable)viewTable).Redraw();
        }

        /// <summary>
        /// Counterpart of HideObject, used by ShowGuids.
        /// </summary>
        internal static bool ShowObject(object objectTable, Guid objectId, bool ignoreLayerMode)
        {
            return ((ObjectTable)objectTable).Show(objectId, ignoreLayerMode);
        }

        internal static object GetIconResource()
        {
            // Called on every Icon read; no bitmap is cached here.
            return Properties.Resources.TXaHDvwGqP();
        }
    }
}
