/*
 * A Grasshopper component that takes a list of Guids on its one input and keeps them in a field
 * between solutions. Two click handlers then select or deselect the matching objects in the active
 * Rhino document. SolveInstance only fills that list, and BeforeSolveInstance empties it first, so
 * the handlers act on whatever the latest solution stored. The component and input descriptions
 * come from GetParam and are applied by UpdateParam in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using System.Windows.Forms;
using Rhino.UI;


namespace BriviMex
{
    public class SelectGuid : GH_Component, ILanlalorUpdataInterface
    {
        private static readonly List<string> ComponentTexts = new List<string>
        {
            "Text 1",
            "Text 2",
            "Text 3",
            "Text 4",
            "Text 5"
        };

        private static readonly List<string> ParamTexts = new List<string>
        {
            "Text 1",
            "Guids",
            "Text 3",
            "Text 4",
            "Text 5"
        };

        /// <summary>
        /// Shared state: written by SolveInstance through GetDataList and read by both click
        /// handlers, which take no arguments of their own.
        /// </summary>
        private List<Guid> guids = new List<Guid>();

        /// <summary>
        /// Indexed by position: entry 0 becomes the component description, entry 1 the input
        /// description, and entry 2 is appended to the help text.
        /// </summary>
        public List<string> GetParam { get; set; } = DataInteractionClass.DisplayChinese(ComponentTexts, ParamTexts);

        public SelectGuid() : base("SelectGuid", "SelectGuid", ComponentTexts[0], "Lanlalor", "Document")
        {
            // UpdateParam writes Params.Input[0], so the Guids input must already be registered at
            // this point.
            UpdateParam(GetParam);
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddParameter(new Grasshopper.Kernel.Parameters.Param_Guid(), "Guids", "Guids", ParamTexts[1], GH_ParamAccess.list);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // When the input has no data this returns early, and guids stays empty because
            // BeforeSolveInstance already cleared it.
            if (!DA.GetDataList(0, guids))
            {
                return;
            }

        }

        protected override void BeforeSolveInstance()
        {
            // GetDataList adds to the list it is given, so clearing here keeps ids from an earlier
            // solution from piling up.
            guids.Clear();
        }
        protected override string HelpDescription
        {
            get
            {
                // The help text is the component description followed directly by the third
                // GetParam entry.
                return Description + GetParam[2];
            }
        }

        public override void CreateAttributes()
        {
            m_attributes = new ComponentUi.CustomComponentAttributes(this);
        }

        public void UnSelectGuids_Click()
        {
            if (guids != null)
            {
                var doc = Rhino.RhinoDoc.ActiveDoc;
                var objTable = doc.Objects;

                // The threshold is exclusive: 99 ids are selected directly, while 100 or more take
                // the panel branch.
                bool flg = guids.Count < 100;

                if (flg)
                {
                    objTable.Select(guids, false);
                }
                else
                {
                    // The Object Properties panel is closed around the bulk selection and reopened
                    // afterwards only if it was visible before.
                    var Objectpanel = Rhino.UI.PanelIds.ObjectProperties;
                    bool visiable = Rhino.UI.Panels.IsPanelVisible(Objectpanel);
                    if (visiable)
                    {
                        Rhino.UI.Panels.ClosePanel(Objectpanel);

                    }

                    objTable.Select(guids, false);

                    if (visiable)
                    {
                        Rhino.UI.Panels.OpenPanel(Rhino.UI.PanelIds.ObjectProperties);

                    }
                }

                var views = doc.Views;
                // Redrawing the views makes the changed selection state show on screen.
                views.Redraw();
            }
        }

        public void SelectGuids_Click()
        {
            if (guids != null)
            {
                var doc = Rhino.RhinoDoc.ActiveDoc;
                var objTable = doc.Objects;
                bool flg = guids.Count < 100;

                if (flg)
                {
                    // Same flow as UnSelectGuids_Click, but true selects the objects instead of
                    // deselecting them.
                    objTable.Select(guids, true);
                }
                else
                {
                    var Objectpanel = Rhino.UI.PanelIds.ObjectProperties;
                    bool visiable = Rhino.UI.Panels.IsPanelVisible(Objectpanel);
                    if (visiable)
                    {
                        Rhino.UI.Panels.ClosePanel(Objectpanel);

                    }

                    objTable.Select(guids, true);

                    if (visiable)
                    {
                        Rhino.UI.Panels.OpenPanel(Rhino.UI.PanelIds.ObjectProperties);

                    }
                }

                var views = doc.Views;
                views.Redraw();
            }
        }

        public void UpdateParam(List<string> pa)
        {
            this.Description = pa[0];
            // pa must hold at least two entries, and HelpDescription needs a third.
            this.Params.Input[0].Description = pa[1];
        }

        public override GH_Exposure Exposure => GH_Exposure.secondary;

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.SelectGuid;
            }
        }

        public override Guid ComponentGuid
        {
            // A fixed identifier for this component type.
            get { return new Guid("b59ba3fd-d88c-4f88-bc80-86dee896b48e"); }
        }
    }
}
