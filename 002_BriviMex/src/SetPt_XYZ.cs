/*
 * A Grasshopper component that takes a point and replaces any of its X, Y and Z coordinates with
 * the numbers wired to the optional inputs. For each input left empty, it keeps the point's own
 * value. A context-menu text box lets the user enter a precision. The click handler stores that
 * text as a component value, updates the Message and expires the solution. SolveInstance then
 * reads the stored text and rounds every coordinate through a numeric format before output.
 * Parameter descriptions come from paramTexts, which UpdateParam applies once the base constructor
 * has registered the parameters.
 */
using System;
using System.Collections.Generic;
using Rhino;
using Grasshopper;
using Grasshopper.Kernel;
using Rhino.Geometry;

using System.Windows.Forms;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Data;
using Rhino.Geometry.Intersect;
using System.Drawing;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;

using BriviMex.Properties;

namespace BriviMex
{
    public partial class SetPt_XYZ : GH_Component, ILanlalorUpdataInterface
    {

        //###############################################################################################################################################
        // CONSTRUCTORS:
        //###############################################################################################################################################
        #region constructors
        private static List<String> defaultTexts;
        private static List<String> alternateTexts;
        /// <summary>
        /// Built per instance from both static lists, which the static constructor has already
        /// filled. UpdateParam reads entries 0 to 5 and the menu tooltip reads entry 6, so the list
        /// must hold at least seven entries.
        /// </summary>
        private List<String> paramTexts = DataInteractionClass.DisplayChinese(defaultTexts, alternateTexts);
        // Text typed in the menu box, applied when the item is clicked; the precision last applied
        // (NaN while none is applied).
        private string formatText;
        /// <summary>
        /// Kept only in memory, where it lets a repeated entry be skipped; SolveInstance reads the
        /// stored text, not this field.
        /// </summary>
        private double precision = double.NaN;

        //Static constructor to fill the name and description lists
        static SetPt_XYZ()
        {
            // The instance constructor reads entry 0 as the nickname, entry 5 as the description
            // and entry 3 as the subcategory.
            defaultTexts = new List<String>() {
                "1",
                "Point to operate",
                "X coordinate",
                "Y coordinate",
                "Z coordinate",
                "0",
                "Operationed Point",
            };


            // Entries 1 to 5 are the parameter descriptions, taken by position in
            // RegisterInputParams and RegisterOutputParams, so their order must match the order of
            // the parameters.
            alternateTexts = new List<String>() {
                //[0]
                "Bu.set pt xyz",
                //[1]
                "Point",
                "X_0",
                "Y_0",
                "Z_0",
                //[5]
                "Point",
                GetResourceString(8370),
            };


        }

        //Default public constructor to initialize the name, description, tab and subcategory
        public SetPt_XYZ() : base(
            alternateTexts[0],
            (defaultTexts[0]),
            (defaultTexts[5]),
            "Lanlalor",
            (defaultTexts[3]))
        {
            // Runs after the base constructor has registered the parameters, so the Params indices
            // used by UpdateParam exist. It replaces the description passed to base with
            // paramTexts[0].
            UpdateParam(paramTexts);
        }
        #endregion

        //###############################################################################################################################################
        // COMPONENT PROPERTIES:
        //###############################################################################################################################################
        #region properties
        public override GH_Exposure Exposure
        {
            get
            {
                // Places the component in the fifth exposure group of its subcategory panel.
                return GH_Exposure.quinary;
            }
        }
        protected override Bitmap Icon
        {
            get
            {
                return Resources.xUO5V0m48l();
            }
        } 
        
        public override Guid ComponentGuid
        {
            get
            {
                // The id is parsed from the string table on each call and must stay the same, or
                // saved definitions will not match this component.
                return new Guid(GetResourceString(7838));
            }
        
        } 
        #endregion

        //###############################################################################################################################################
        // INPUTS AND OUTPUTS:
        //###############################################################################################################################################
        #region inputs & outputs
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Index order here is what UpdateParam and SolveInstance rely on: 0 is the point, and
            // 1 to 3 are X, Y and Z.
            pManager.AddPointParameter(GetResourceString(7702), GetResourceString(7716), alternateTexts[1], GH_ParamAccess.item);
            pManager.AddNumberParameter(GetResourceString(7724), GetResourceString(7754), alternateTexts[2], GH_ParamAccess.item);
            pManager.AddNumberParameter(GetResourceString(7760), GetResourceString(7790), alternateTexts[3], GH_ParamAccess.item);
            pManager.AddNumberParameter(GetResourceString(7796), GetResourceString(7826), alternateTexts[4], GH_ParamAccess.item);
            // Optional, so an unconnected coordinate input lets SolveInstance keep the point's own
            // value for that axis.
            pManager[1].Optional = true;
            pManager[2].Optional = true;
            pManager[3].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // Output 0 receives the modified point, or the unchanged input point if formatting
            // fails.
            pManager.AddPointParameter(GetResourceString(7702), GetResourceString(7716), alternateTexts[5], GH_ParamAccess.item);
        }

        public override void AppendAdditionalMenuItems(ToolStripDropDown menu)
        {
            base.AppendAdditionalComponentMenuItems(menu);

            ToolStripMenuItem formatItem = Menu_AppendItem(menu, GetResourceString(2754));
            // Prefills the text box with the stored precision text, or with null when none is
            // stored; FormatTextChanged records each edit.
            Menu_AppendTextItem(formatItem.DropDown, GetValue(GetResourceString(2754), (string)null), null, FormatTextChanged, true);
            // Index 0 is the text box that Menu_AppendTextItem adds to the dropdown, so the click
            // handler only applies the text after the user confirms it.
            formatItem.DropDownItems[0].Click += FormatItemClicked;
            formatItem.ToolTipText = paramTexts[6];
        }

        private void FormatTextChanged(GH_MenuTextBox sender, string text)
        {
            // Only records the text; nothing is applied until FormatItemClicked runs.
            formatText = text;
        }

        private void FormatItemClicked(object sender, EventArgs e)
        {
            // Empty text clears the stored value and resets precision to NaN, then re-solves so
            // coordinates are no longer rounded.
            bool txt_pre_is_null_or_empty = formatText == null || formatText == string.Empty;
            if (txt_pre_is_null_or_empty)
            {
                SetValue(GetResourceString(2754), string.Empty);
                precision = double.NaN;
                ExpireSolution(true);
                return;
            }

            // Precision is compared as an absolute value with tolerance double.Epsilon, so only an
            // exact repeat of the stored value returns early; a negative entry such as "-2" counts
            // the same as "2" and changes nothing. Text that does not parse as a number changes
            // nothing either.
            double pre;
            if (!double.TryParse(formatText, out pre) || RhinoMath.EpsilonEquals(Math.Abs(pre), precision, double.Epsilon))
                return;

            // For example, entering "3" stores "3", and SolveInstance appends that to the format
            // prefix on the next solve.
            precision = Math.Abs(pre);
            SetValue(GetResourceString(2754), precision.ToString());
            // Refreshes the Message before the solution is expired.
            ValuesChanged();
            ExpireSolution(true);
        }
        #endregion

        //###############################################################################################################################################
        // SOLVE:
        //###############################################################################################################################################
        #region solve
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // If the point is missing or invalid, the method returns early and the output stays
            // empty for this iteration.
            GH_Point point = new GH_Point();
            if (!DA.GetData(0, ref point))
                return;
            if (point == null || !point.IsValid)
                return;

            // The stored text decides whether rounding applies; an empty or missing value means
            // the coordinates pass through as given.
            String val_pre = GetValue(GetResourceString(2754), (string)null);
            bool txt_pre_is_empty_or_null = val_pre == null || val_pre == string.Empty;

            try
            {
                Point3d pt = point.Value;

                // double.MaxValue marks an input that supplied no value, since GetData leaves the
                // variable unchanged in that case. An input actually equal to double.MaxValue is
                // therefore treated as absent too.
                double pt_x_pre = double.MaxValue;
                double pt_y_pre = double.MaxValue;
                double pt_z_pre = double.MaxValue;
                DA.GetData(1, ref pt_x_pre);
                DA.GetData(2, ref pt_y_pre);
                DA.GetData(3, ref pt_z_pre);

                if (!txt_pre_is_empty_or_null)
                {
                    // The stored text is appended to a prefix from the string table to form a
                    // numeric format string. Each coordinate is formatted with it and parsed back,
                    // so it takes the value the format prints. If the result cannot be parsed, the
                    // exception is caught below.
                    String strfrm = GetResourceString(7832) + val_pre;

                    double target_x;
                    // Each axis takes the input value when one was given, else the point's own
                    // coordinate; either one goes through the format.
                    if (pt_x_pre != double.MaxValue)
                        target_x = double.Parse(pt_x_pre.ToString(strfrm));
                    else
                        target_x = double.Parse(pt.X.ToString(strfrm));
                    pt.X = target_x;

                    double target_y;
                    if (pt_y_pre != double.MaxValue)
                        target_y = double.Parse(pt_y_pre.ToString(strfrm));
                    else
                        target_y = double.Parse(pt.Y.ToString(strfrm));
                    pt.Y = target_y;

                    double target_z;
                    if (pt_z_pre != double.MaxValue)
                        target_z = double.Parse(pt_z_pre.ToString(strfrm));
                    else
                        target_z = double.Parse(pt.Z.ToString(strfrm));
                    pt.Z = target_z;
                }
                else
                {
                    // Without precision text, the chosen values are used exactly as they are.
                    double pt_x;
                    
                    if(pt_x_pre!=double.MaxValue
                    )
                        pt_x = pt_x_pre;
                    else
                        pt_x = pt.X;
                    
                    pt.X = pt_x;

                    double pt_y;
                    
                    if(pt_y_pre!=double.MaxValue
                    )
                        pt_y = pt_y_pre;
                    else
                        pt_y = pt.Y;
                    
                    pt.Y = pt_y;

                    double pt_z;
                    
                    if(pt_z_pre!=double.MaxValue
                    )
                        pt_z = pt_z_pre;
                    else
                        pt_z = pt.Z;
                    
                    pt.Z = pt_z;
                }

                // A point with a non-finite coordinate fails IsValid, and the output is left empty
                // for this iteration.
                bool passed_pretest = pt.IsValid;
                if (passed_pretest)
                    DA.SetData(0, new Grasshopper.Kernel.Types.GH_Point(pt));
            }
            catch(Exception)
            {
                // Any exception during formatting or parsing falls back to the unmodified input
                // point.
                DA.SetData(0, point);
            }
        }
        #endregion

        //###############################################################################################################################################
        // UPDATES PARAMS:
        //###############################################################################################################################################
        #region updates params

        protected override void ValuesChanged()
        {
            // The Message shows the label from resource 2754 only while a non-empty precision text
            // is stored, and is cleared otherwise.
            string txt_pre = GetValue(GetResourceString(2754), (string)null);

            bool txt_pre_is_null=(txt_pre==null);
            bool txt_pre_is_empty= txt_pre_is_null || txt_pre == string.Empty;
            
            bool txt_pre_is_empty_or_null= txt_pre_is_null || txt_pre_is_empty;
            
            bool txt_pre_is_not_empty_or_null = !(txt_pre_is_empty_or_null);

            if (!txt_pre_is_not_empty_or_null)
                Message = "";
            else
                Message = GetResourceString(2754);
        }
        
        #endregion

        //###############################################################################################################################################
        // MENU AND CUSTOM ITEMS:
        //###############################################################################################################################################
        #region menu and custom items
        public void UpdateParam(List<string> param)
        {
            // Indices must match the registration order in RegisterInputParams and
            // RegisterOutputParams.
            Description = param[0];
            Params.Input[0].Description = param[1];
            Params.Input[1].Description = param[2];
            Params.Input[2].Description = param[3];
            Params.Input[3].Description = param[4];
            Params.Output[0].Description = param[5];
        }
        #endregion

        //###############################################################################################################################################
        //METHODS:
        //###############################################################################################################################################
        #region methods
        internal static string GetResourceString(int id)
        {
            // Names, descriptions, the menu key, the format prefix and the component id are all
            // looked up here by number.
            return StringTable.Default.p3FUn4AA20(id);
        }
        #endregion
    }
}
