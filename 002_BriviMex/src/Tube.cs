/*
 * Builds a hollow tube in Grasshopper from a base plane, radius, wall value and length, and can
 * bake it as solid extrusions. Each solve clears pipeExtrusions in BeforeSolveInstance, then
 * SolveInstance builds one extrusion, outputs it and stores it for BakeGeometry. Two toggles kept
 * with GetValue/SetValue, "solid" and "Finalize", are flipped from the context menu. "Finalize"
 * centres the tube on the plane, and "solid" chooses between adding the stored extrusions and the
 * default bake.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Linq;

using Grasshopper.Kernel;
using Rhino.Geometry;


namespace BriviMex
{
    public partial class Tube : GH_Component , ILanlalorUpdataInterface
    {
        /// <summary>
        /// Each Tube instance has its own list. Solid baking adds every extrusion this instance
        /// collected since the last clear.
        /// </summary>
        public List<Extrusion> pipeExtrusions = new List<Extrusion>();

        /// <summary>
        /// Passed with paramNames to DataInteractionClass.DisplayChinese to build menuToolTips; it
        /// has eight entries, one for each entry of paramNames.
        /// </summary>
        public static List<string> descriptionNames = new List<string>
        {
            "",
            "",
            "",
            "",
            "",
            "",
            "",
            ""
        };

        /// <summary>
        /// Index 0 is the component description, 1 to 4 are the four inputs, 5 is the output, and 6
        /// and 7 are the menu tooltips. UpdateParam and the menu code rely on this order.
        /// </summary>
        public static List<string> paramNames = new List<string>
        {
            "",
            "Base plane.",
            "Radius for the Tube",
            "Height of Cone.",
            "",
            "Surface of resulting Cone.",
            "",
            ""
        };

        /// <summary>
        /// This field initializer runs before the constructor body, so the list is ready when
        /// UpdateParam uses it.
        /// </summary>
        private List<string> menuToolTips = DataInteractionClass.DisplayChinese(paramNames, descriptionNames);

        public Tube() : base("Tube", "Tube", paramNames[0], "Lanlalor", "Surface")
        {
            // The base constructor has already registered the parameters, so UpdateParam can index
            // Params.Input and Params.Output.
            UpdateParam(menuToolTips);
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddPlaneParameter("Base", "P", paramNames[1], GH_ParamAccess.item, Plane.WorldXY);
            pManager.AddNumberParameter("Radius", "R", paramNames[2], GH_ParamAccess.item, 2);
            pManager.AddNumberParameter("Height", "H", paramNames[3], GH_ParamAccess.item, 1);
            pManager.AddNumberParameter("Length", "L", paramNames[4], GH_ParamAccess.item, 4);
            pManager.HideParameter(0);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("Tube", "T", paramNames[5], GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            double r = 2.0;
            var p = Plane.WorldXY;
            var h = 1.0;
            var length = 2.0;



            // A missing input stops the solve with no output, so the local defaults above are only
            // placeholders until GetData fills them.
            if (!DA.GetData(0, ref p)) { return; }
            if (!DA.GetData(1, ref r)) { return; }
            if (!DA.GetData(2, ref h)) { return; }
            if (!DA.GetData(3, ref length)) { return; }

            // With Finalize on, the origin moves back by length along the plane's Z axis and the
            // length doubles, so the tube reaches equally both ways. For example, length 4 with
            // the origin at z 0 gives a start at z -4 and a length of 8, ending at z 4.
            if (GetValue("Finalize", false))
            {
                var vector = p.ZAxis;
                var origin = p.Origin;

                origin = origin + (-1.0 * vector) * length;
                p.Origin = origin;
                length = 2.0 * length;
            }
            var c = new Circle(p, r);
            var cylind = new Rhino.Geometry.Cylinder(c, length);
             if (!cylind.IsValid) return ;
            // h is the wall value here, passed with both flags true. A null result is still sent
            // to the output but is not stored for baking.
            var handle  = Extrusion.CreatePipeExtrusion(cylind,h,true,true);
            
            if (handle != null) pipeExtrusions.Add(handle);
            DA.SetData(0, handle);
        }

        public override void BakeGeometry(Rhino.RhinoDoc doc, Rhino.DocObjects.ObjectAttributes att, List<Guid> obj_ids)
        {

            var Handle_Solid = this.GetValue("solid", true);

            if (Handle_Solid)
            {


                if (pipeExtrusions == null || pipeExtrusions.Count == 0)
                {
                    return;
                }
                // ToList forces the lazy Select to run, so each stored extrusion is added to the
                // document.
                pipeExtrusions.Select(o => doc.Objects.AddExtrusion(o, att)).ToList();
            }
            else {

                base.BakeGeometry(doc, att, obj_ids);

            }

        }


        protected override void BeforeSolveInstance()
        {
            // Clearing here means a bake only holds the extrusions from the latest solution and
            // not ones from earlier solves.
            pipeExtrusions.Clear();

        }


        protected override void ValuesChanged()
        {
            var Handle_Solid = this.GetValue("solid", true);
            if (Handle_Solid)
            {

                // The text shown on the component depends only on the "solid" toggle.
                this.Message = "Out Of Syn";

            }
            else
            {

                this.Message = "Suriface";

            }
        }


        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {

            base.AppendAdditionalComponentMenuItems(menu);

            // The check mark on each item shows the stored toggle value, with the same defaults
            // used in SolveInstance and BakeGeometry.
            var solidMenu = Menu_AppendItem(menu, "Draw Polygon as Curve", new EventHandler(SolidToItem), true, GetValue("solid", true));

            solidMenu.ToolTipText = menuToolTips[6];

            var exportMenu = Menu_AppendItem(menu, "Finalize", new EventHandler(FinalizeToItem), true, GetValue("Finalize", false));

            exportMenu.ToolTipText = menuToolTips[7];

        }


        private void SolidToItem(object sender, EventArgs e)
        {

            // The undo name is picked from the state before the toggle, and the undo event is
            // recorded before SetValue changes it.
            var solid = GetValue("solid", false);

            if (solid)
            {
                RecordUndoEvent("Draw Polygon as Curve");
            }
            else
            {
                RecordUndoEvent("COne_Finalize");
            }

            SetValue("solid", !GetValue("solid", true));

            // Passing true recomputes the solution, so the output and Message reflect the new
            // mode.
            ExpireSolution(true);

        }
    

        private void FinalizeToItem(object sender, EventArgs e)
        {

            var finalize = GetValue("Finalize", false);

            switch (finalize)
            {
                case true:
                    RecordUndoEvent("Finalize");
                    break;
                case false:
                    RecordUndoEvent("Tune_Finalize");
                    break;
                default:
                    break;
            }

            SetValue("Finalize", !GetValue("Finalize", false));

            ExpireSolution(true);

        }




        /// <summary>
        /// pa needs at least six entries: index 0 is the component description and indices 1 to 5
        /// go to the four inputs and the one output in order.
        /// </summary>
        public void UpdateParam(List<string> pa)
        {

            this.Description = pa[0];

            this.Params.Input[0].Description = pa[1];
            this.Params.Input[1].Description = pa[2];
            this.Params.Input[2].Description = pa[3];
            this.Params.Input[3].Description = pa[4];

            this.Params.Output[0].Description = pa[5];



        }



        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.TUBES;
            }
        }

        public override GH_Exposure Exposure => GH_Exposure.tertiary;
        /// <summary>
        /// This fixed id identifies the component type, so saved definitions depend on it staying
        /// the same.
        /// </summary>
        public override Guid ComponentGuid => new Guid("{43ea2bde-8c9a-48d1-8c50-a27b0bd83fc0}");
    }
}
