/*
 * Builds a regular polygon curve in Grasshopper from a base plane, a size and a side count,
 * optionally rounds its corners, and outputs the curve and its length. The texts for the
 * parameters come from two static string lists. The static constructor fills these lists,
 * DataInteractionClass.DisplayChinese combines them, and UpdateParam applies the result. A boolean
 * is stored on the component under a resource-string key and defaults to true. It selects the
 * PolygonType passed to LanlalorPolygon. The context-menu item flips it, records an undo step and
 * re-solves, and ValuesChanged shows the current state in the component message.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Grasshopper.Kernel;
using Rhino.Geometry;

using Lanlalor.Tools;
using BriviMex.Properties;
using Lanlalor.Geometry;

namespace BriviMex
{
    public partial class Polygon : GH_Component, ILanlalorUpdataInterface
    {
        /// <summary>
        /// Read by position: entry 0 is the component description, 1–4 describe the inputs, 5–6 the
        /// outputs and 7 the menu tooltip; the matching paramTexts entries 8 and 9 are used as
        /// warning texts.
        /// </summary>
        private static List<string> paramDescriptions;
        /// <summary>
        /// Entries 1–6 are passed as the description argument when parameters are registered, and
        /// UpdateParam later overwrites those descriptions.
        /// </summary>
        private static List<string> paramNames;
        /// <summary>
        /// The static constructor has filled both lists before any instance exists. This
        /// initializer runs before the base constructor, so paramTexts is ready when the
        /// constructor body calls UpdateParam.
        /// </summary>
        private List<string> paramTexts = DataInteractionClass.DisplayChinese(paramNames, paramDescriptions);

        /// <summary>
        /// The base constructor registers the parameters, so Params already holds the four inputs
        /// and two outputs that UpdateParam indexes.
        /// </summary>
        public Polygon() : base("Polygon", "Polygon", paramDescriptions[0], "Lanlalor", "Curve")
        {
            UpdateParam(paramTexts);
        }

        /// <summary>
        /// Runs once, before the first instance is created. Both lists must keep ten entries in
        /// this order because later code reads them by index up to 9.
        /// </summary>
        static Polygon()
        {
            {
                List<string> p1 = new List<string>();
                p1.Add("Crée un polygone");
                p1.Add("Plan sur lequel le polygone sera créé");
                p1.Add("Longeur du cote du polygone");
                p1.Add("Nombre de coté du polygone");
                p1.Add("Aucune raison d'être");
                p1.Add("Le polygone");
                p1.Add("A déterminer");
                p1.Add("Doit toujours être sur false");
                p1.Add("Plan sur lequel le polygone sera créé");
                p1.Add("Longeur du cote du polygone");
                paramDescriptions = p1;
            }

            {
                List<string> p2 = new List<string>();
                p2.Add("UpdatePolygon");
                p2.Add("BasePlane");
                p2.Add("Size");
                p2.Add("Count");
                p2.Add("Filet");
                p2.Add("Polygon");
                p2.Add("Info");
                p2.Add("Creates a new PolygonObj");
                p2.Add("Force actualization");
                p2.Add("plane/Slider");
                paramNames = p2;
            }
        }

        /// <summary>
        /// Returns a display string by numeric id from the default StringTable. Parameter names,
        /// the toggle key, undo labels and messages all come through here.
        /// </summary>
        private static string GetResourceString(int id)
        {
            return StringTable.Default.p3FUn4AA20(id);
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // The inputs are registered in the order plane, size, count and fillet radius, with
            // defaults WorldXY, 3, 6 and 0.0. SolveInstance reads them by these indices 0–3.
            pManager.AddPlaneParameter(GetResourceString(134), GetResourceString(148), paramNames[1], GH_ParamAccess.item, Plane.WorldXY);
            pManager.AddNumberParameter(GetResourceString(5780), GetResourceString(4918), paramNames[2], GH_ParamAccess.item, 3);
            pManager.AddIntegerParameter(GetResourceString(31616), GetResourceString(2234), paramNames[3], GH_ParamAccess.item, 6);
            pManager.AddNumberParameter(GetResourceString(31636), GetResourceString(31666), paramNames[4], GH_ParamAccess.item, 0.0);

            // Hides the plane input's preview in the viewport.
            pManager.HideParameter(0);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // Output 0 is the curve and output 1 is its length.
            pManager.AddCurveParameter(GetResourceString(31598), GetResourceString(148), paramNames[5], GH_ParamAccess.item);
            pManager.AddNumberParameter(GetResourceString(98), GetResourceString(114), paramNames[6], GH_ParamAccess.item);
        }
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            ToolStripMenuItem tt;
            base.AppendAdditionalComponentMenuItems(menu);
            // The check mark shows the stored toggle, read with a default of true, so an unset
            // value appears checked.
            tt = Menu_AppendItem(menu, "Update geometry", new EventHandler(this.Actualize), true, base.GetValue(GetResourceString(31598), true));
            tt.ToolTipText = paramTexts[7];
        }

        private void Actualize(Object sender, EventArgs e)
        {
            // Both branches negate the value and re-solve, differing only in the undo label. The
            // undo event is recorded before SetValue so that undo can restore the previous state.
            if (base.GetValue(GetResourceString(31598), true) == false)
            {
                RecordUndoEvent(GetResourceString(31734));
                base.SetValue(GetResourceString(31598), !base.GetValue(GetResourceString(31598), true));
                ExpireSolution(true);
            }
            else
            {
                RecordUndoEvent(GetResourceString(31704));
                base.SetValue(GetResourceString(31598), !base.GetValue(GetResourceString(31598), true));
                ExpireSolution(true);
            }
        }
        protected override void ValuesChanged()
        {
            // Because the default is true, a new component shows the first message until it is
            // toggled.
            if (base.GetValue(GetResourceString(31598), true) == true)
            {
                Message = GetResourceString(31704);
            }
            else
            {
                Message = GetResourceString(31734);
            }
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object can be used to retrieve data from input parameters and 
        /// to store data in output parameters.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Plane _BasePlane = Plane.WorldXY;
            // Each read returns early if its input has no usable data, leaving both outputs empty.
            if (!DA.GetData<Plane>(0, ref _BasePlane)) return;
            double _Size = 3;
            if (!DA.GetData<double>(1, ref _Size)) return;
            int _Count = 6;
            if (!DA.GetData<int>(2, ref _Count)) return;
            double _FilletRadius = 0.0;
            if (!DA.GetData<double>(3, ref _FilletRadius)) return;

            // Fewer than three sides cannot form a polygon, so the method warns and outputs
            // nothing. A size of zero or less is rejected the same way below.
            if (_Count < 3)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, paramTexts[9]);
                return;
            }
            if (_Size <= 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, paramTexts[8]);
                return;
            }

            // True, which is the default, selects TheoretCircumscribed, and false selects Medium.
            bool _Update = base.GetValue(GetResourceString(31598), true);

            PolygonType _Type;
            if (_Update)
            {
                _Type = PolygonType.TheoretCircumscribed;
            }
            else
            {
                _Type = PolygonType.Medium;
            }

            LanlalorPolygon _Polygon = new LanlalorPolygon(_BasePlane, _Size, _Count, _Type);

            // The cast requires Create to return a PolylineCurve; any other type throws
            // InvalidCastException.
            PolylineCurve _Polyline = (PolylineCurve)_Polygon.Create();

            // Only a positive radius rounds the corners, and zero or a negative value keeps the
            // sharp polyline. For example, the default inputs (6 sides, radius 0) output a hexagon
            // polyline and its perimeter.
            if (_FilletRadius > 0)
            {
                PolyCurve _FilletPolygon = LanlalorCurve.FilletPolylineCorners(_Polyline.ToPolyline(), _FilletRadius);
                // The length is taken from the filleted curve so that it matches the curve written
                // to output 0.
                DA.SetData(1, _FilletPolygon.GetLength());

                DA.SetData(0, _FilletPolygon);
            }
            else
            {
                DA.SetData(0, _Polyline);
                DA.SetData(1, _Polyline.GetLength());
            }
        }

        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.oXA5QouIv9();
            }
        }

        /// <summary>
        /// Each component must have a unique Guid to identify it. 
        /// It is vital this Guid doesn't change otherwise old ghx files 
        /// that use the old ID will partially fail during loading.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("{ab60bb05-2e19-4e79-9b86-554b45f5f2cc}"); }
        }

        public override GH_Exposure Exposure
        {
            // Places the component in the sixth exposure section of its panel tab.
            get { return GH_Exposure.senary; }
        }
        /// <summary>
        /// Expects at least seven entries, mapped in order to the component description, the four
        /// input descriptions and the two output descriptions.
        /// </summary>
        public void UpdateParam(List<string> pa)
        {
            Description = pa[0];
            Params.Input[0].Description = pa[1];
            Params.Input[1].Description = pa[2];
            Params.Input[2].Description = pa[3];
            Params.Input[3].Description = pa[4];
            Params.Output[0].Description = pa[5];
            Params.Output[1].Description = pa[6];

        }
    }
}
