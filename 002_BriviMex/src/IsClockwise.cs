using Rhino.Geometry;

namespace BriviMex
{
    public partial class IsClockwise : Grasshopper.Kernel.GH_Component, ILanlalorUpdataInterface
    {
        /// <summary>
        /// 各入力出力の説明文
        /// </summary>
        internal static System.Collections.Generic.List<string> ParamNames;

        /// <summary>
        /// 各入力出力の説明文
        /// </summary>
        internal static System.Collections.Generic.List<string> ParamDescriptions;

        private System.Collections.Generic.List<string> Messages = DataInteractionClass.DisplayChinese(ParamNames, ParamDescriptions);

        public IsClockwise() : base("IsClockwise", "IsClockwise", ParamNames[0], "Lanlalor", "Curve")
        {
            UpdateParam(Messages);
        }

        private static string p_crv { get { return LookupString(78); } }
        private static string p_nick { get { return LookupString(92); } }
        private static string p_pln { get { return LookupString(134); } }
        private static string p_plnNick { get { return LookupString(148); } }
        private static string k_run { get { return LookupString(670); } }
        private static string uRecTsmiMove2D { get { return LookupString(692); } }
        private static string start { get { return LookupString(728); } }
        private static string stop { get { return LookupString(758); } }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(Grasshopper.Kernel.GH_Component.GH_InputParamManager pManager)
        {
            // ParamNames is indexed from 1 here because entry 0 belongs to the component itself,
            // matching the order UpdateParam uses.
            pManager.AddCurveParameter(p_crv, p_nick, ParamNames[1], Grasshopper.Kernel.GH_ParamAccess.item);
            pManager.AddPlaneParameter(p_pln, p_plnNick, ParamNames[2], Grasshopper.Kernel.GH_ParamAccess.item, Plane.WorldXY);
            // Hides the plane input so it is not drawn in the viewport.
            pManager.HideParameter(1);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(Grasshopper.Kernel.GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddBooleanParameter(k_run, p_nick, ParamNames[3], Grasshopper.Kernel.GH_ParamAccess.item);
            pManager.AddCurveParameter(p_crv, p_nick, ParamNames[4], Grasshopper.Kernel.GH_ParamAccess.item);
        }

        /// <summary>
        /// Adds an additional option to the context menu for this component.
        /// </summary>
        /// <param name="menu"></param>
        protected override void AppendAdditionalComponentMenuItems(System.Windows.Forms.ToolStripDropDown menu)
        {
            base.AppendAdditionalComponentMenuItems(menu);

            System.Windows.Forms.ToolStripMenuItem tsmi;
            // The check mark mirrors the stored value, using the same default of true as
            // SolveInstance.
            tsmi = Grasshopper.Kernel.GH_DocumentObject.Menu_AppendItem(menu, k_run, TsmiMove2D, true, this.GetValue(k_run, true));
            tsmi.ToolTipText = Messages[7];
        }

        /// <summary>
        /// 出力するカーブの向きを切り替える
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TsmiMove2D(object sender, System.EventArgs e)
        {
            // The undo record is named after the state being left, so undoing the switch from on
            // and from off shows different labels.
            if (this.GetValue(k_run, true))
            {
                this.RecordUndoEvent(k_run);
            }
            else
            {
                this.RecordUndoEvent(uRecTsmiMove2D);
            }

            // The stored value flips on every click. ValuesChanged then refreshes the on-component
            // message and ExpireSolution recomputes, so the output direction follows the new
            // setting at once.
            this.SetValue(k_run, !this.GetValue(k_run, true));
            this.ValuesChanged();
            this.ExpireSolution(true);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(Grasshopper.Kernel.IGH_DataAccess DA)
        {
            Curve crv = null;
            Plane pln = Plane.WorldXY;
            CurveOrientation curveDirection;
            bool clockwise = false;
            bool run;

            if (!DA.GetData(0, ref crv))
            {
                return;
            }

            // The plane input has WorldXY as its default, so this read fails only when the input
            // holds no usable plane; the same plane decides the orientation below.
            if (!DA.GetData(1, ref pln))
            {
                return;
            }

            // Orientation is judged as seen on the given plane, so the same curve can report
            // opposite results for planes facing opposite ways.
            curveDirection = Lanlalor.Geometry.LanlalorCurve.MyCurveOrientation(crv, pln);

            if (curveDirection == CurveOrientation.Clockwise)
            {
                clockwise = true;
                DA.SetData(0, true);
            }
            else if (curveDirection == CurveOrientation.CounterClockwise)
            {
                DA.SetData(0, false);
            }
            else
            {
                // An orientation that is neither clockwise nor counterclockwise yields an error
                // message and leaves both outputs unset, so nothing downstream gets a curve it
                // cannot rely on.
                AddRuntimeMessage(Grasshopper.Kernel.GH_RuntimeMessageLevel.Error, Messages[6]);
                return;
            }

            // Both this read and the menu check use true as the default, so a component with no
            // stored value behaves as if the switch were on.
            run = this.GetValue(k_run, true);

            // Reverse flips the curve it is called on, so it works on a copy and hands that back;
            // the input curve, which upstream components still hold, is left as it was.
            System.Func<Curve, Curve> curveOpe = c =>
            {
                c = c.DuplicateCurve();
                c.Reverse();
                return c;
            };

            // When the switch is on, the output always runs clockwise: a clockwise input passes
            // through and a counterclockwise one is reversed. When it is off, the output always
            // runs counterclockwise.
            if (run == true)
            {
                DA.SetData(1, (clockwise ? crv : curveOpe(crv)));
            }
            else
            {
                DA.SetData(1, (clockwise ? curveOpe(crv) : crv));
            }
        }

        /// <summary>
        /// 設定に応じてメッセージを表示する
        /// </summary>
        protected override void ValuesChanged()
        {
            // The message shown on the component follows the same stored value that picks the
            // output direction.
            bool run = this.GetValue(k_run, true);
            if (run == true)
            {
                this.Message = start;
            }
            else
            {
                this.Message = stop;
            }
        }

        /// <summary>
        /// The list must hold at least five entries, in the order component, input 0, input 1,
        /// output 0, output 1; a shorter list throws.
        /// </summary>
        public void UpdateParam(System.Collections.Generic.List<string> pa)
        {
            this.Description = pa[0];
            this.Params.Input[0].Description = pa[1];
            this.Params.Input[1].Description = pa[2];
            this.Params.Output[0].Description = pa[3];
            this.Params.Output[1].Description = pa[4];
        }

        /// <summary>
        /// The Exposure property controls where in the panel a component icon 
        /// will appear. There are seven possible locations (primary to septenary), 
        /// each of which can be combined with the GH_Exposure.obscure flag, which 
        /// ensures the component will only be visible on panel dropdowns.
        /// </summary>
        public override Grasshopper.Kernel.GH_Exposure Exposure
        {
            get { return Grasshopper.Kernel.GH_Exposure.tertiary; }
        }

        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get { return BriviMex.Properties.Resources.CLOCKWISE_; }
        }

        /// <summary>
        /// change Help Description
        /// </summary>
        protected override string HelpDescription
        {
            // Appends extra help text from Messages to the component description.
            get { return this.Description + Messages[5]; }
        }

        /// <summary>
        /// Each component must have a unique Guid to identify it. 
        /// It is vital this Guid doesn't change otherwise old ghx files 
        /// that use the old ID will partially fail during loading.
        /// </summary>
        public override System.Guid ComponentGuid
        {
            get { return new System.Guid("{97B1C7D4-C099-4A44-A924-03105ECEBC36}"); }
        }

        /// <summary>
        /// 各入力出力の説明文
        /// </summary>
        static IsClockwise()
        {
            ParamDescriptions = new System.Collections.Generic.List<string>
            {
                LookupString(878),
                LookupString(946),
                LookupString(962),
                LookupString(984),
                LookupString(1028),
                LookupString(1044),
                LookupString(1110),
                LookupString(1132),
            };

            ParamNames = new System.Collections.Generic.List<string>
            {
                LookupString(1158),
                LookupString(1364),
                LookupString(1394),
                LookupString(1458),
                LookupString(1542),
                LookupString(1572),
                LookupString(2010),
                LookupString(2086),
            };
        }

        private static string LookupString(int index)
        {
            return StringTable.Default.GetString(index);
        }
    }
}
