/*
 * A Grasshopper component that offsets a curve in a plane by a distance, using a chosen corner
 * style, and outputs the shorter side, the longer side, or both sides with optional end caps. The
 * mode lives in two stored boolean values that the context menu toggles. SolveInstance reads the
 * five inputs and calls MyOffestCurve, which fills only the result list for the active mode.
 * SolveInstance then picks that list using the same flags in the same order. Display texts come
 * from two parallel ten-entry lists built in the static constructor.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Geometry;

namespace BriviMex
{
    public partial class Offset_Curve:GH_Component,ILanlalorUpdataInterface
    {
        private static List<string> defaultTexts;
        private static List<string> alternateTexts;
        /// <summary>
        /// This instance initializer runs after the static constructor, so both lists are already
        /// filled; paramTexts is whichever list DataInteractionClass.DisplayChinese returns.
        /// </summary>
        private List<string> paramTexts = DataInteractionClass.DisplayChinese(defaultTexts, alternateTexts);

        /// <summary>
        /// The static constructor has run before any instance exists, so defaultTexts[0] is
        /// available as the component description here.
        /// </summary>
        public Offset_Curve() : base("Offset_Curve", "Offset_Curve", defaultTexts[0], "Lanlalor", "Curve")
        {
            // RegisterInputParams runs inside the base constructor and sets alternateTexts
            // descriptions, so this call then overwrites them with paramTexts.
            UpdateParam(paramTexts);
        }

        static Offset_Curve()
        {
            // Both lists need ten entries in the same order: 0 to 6 feed UpdateParam, 7 is
            // appended to the help text, and 8 and 9 are the menu tooltips.
            defaultTexts=new List<string>
            {
                LookupString(3060),
                LookupString(2338),
                LookupString(3074),
                LookupString(3110),
                LookupString(3132) + Environment.NewLine + Environment.NewLine + LookupString(3146) + Environment.NewLine + LookupString(3162) + Environment.NewLine + LookupString(3178) + Environment.NewLine + LookupString(3194),
                LookupString(3210) + Environment.NewLine + Environment.NewLine + LookupString(3220) + Environment.NewLine + LookupString(3234),
                LookupString(2390),
                LookupString(3250),
                LookupString(3274),
                LookupString(3296)
            };
            alternateTexts=new List<string>
            {
                LookupString(3320),
                LookupString(3406),
                LookupString(3442),
                LookupString(3502),
                LookupString(3558) + Environment.NewLine + Environment.NewLine + LookupString(3630) + Environment.NewLine + LookupString(3652) + Environment.NewLine + LookupString(3674) + Environment.NewLine + LookupString(3698),
                LookupString(3724) + Environment.NewLine + Environment.NewLine + LookupString(3788) + Environment.NewLine + LookupString(3808),
                LookupString(2648),
                LookupString(3832),
                LookupString(3910),
                LookupString(3984)
            };
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter(LookupString(78), LookupString(92), alternateTexts[1], GH_ParamAccess.item);
            pManager.AddNumberParameter(LookupString(2190), LookupString(2210), alternateTexts[2], GH_ParamAccess.item);
            // Defaults to world XY, so the offset plane can be left unconnected.
            pManager.AddPlaneParameter(LookupString(134), LookupString(148), alternateTexts[3], GH_ParamAccess.item, Plane.WorldXY);
            // The values 0 to 3 line up with the corner switch in MyOffestCurve: 1 Round, 2
            // Smooth, 3 Chamfer, and 0 or any other integer Sharp.
            pManager.AddIntegerParameter(LookupString(2714), LookupString(92), alternateTexts[4], GH_ParamAccess.item, 0);
            // Only the value 1 adds end caps; any other value leaves both sides open.
            pManager.AddIntegerParameter(LookupString(2730), LookupString(92), alternateTexts[5], GH_ParamAccess.item, 0);
            // Hides the preview of the plane input.
            pManager.HideParameter(2);
            Param_Integer param = pManager[3] as Param_Integer;
            if (param != null)
            {
                param.AddNamedValue(LookupString(2740), 0);
                param.AddNamedValue(LookupString(2754), 1);
                param.AddNamedValue(LookupString(2768), 2);
                param.AddNamedValue(LookupString(2784), 3);
            }
            Param_Integer param1 = pManager[4] as Param_Integer;
            if (param1 != null)
            {
                param1.AddNamedValue(LookupString(2802), 0);
                param1.AddNamedValue(LookupString(2814), 1);
            }
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager) => pManager.AddCurveParameter(LookupString(78), LookupString(92), alternateTexts[6], GH_ParamAccess.list);

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Curve source_curve = null;
            double distance = 0;
            Plane base_plane = Plane.WorldXY;
            int corner = 0;
            int cap = 0;
            // Any input that cannot be read stops the solve with no output.
            if (!DA.GetData<GH_Curve>(0, ref source_curve))
                return;
            if (!DA.GetData<double>(1, ref distance))
                return;
            if (!DA.GetData<Plane>(2, ref base_plane))
                return;
            if (!DA.GetData<int>(3, ref corner))
                return;
            if (!DA.GetData<int>(4, ref cap) || source_curve == null)
                return;
            SolveResults solveResults = MyOffestCurve(source_curve.Value, distance, base_plane, corner, cap);
            if (solveResults == null)
                return;
            // The both flag is checked before the short flag, matching MyOffestCurve. Each branch
            // reads the one list that MyOffestCurve filled for that mode, while the other lists
            // stay null unless the distance was zero.
            if (GetValue(LookupString(2856), false))
            {
                DA.SetDataList(0, solveResults.BothOffset.Select(c => new GH_Curve(c)));
            }
            else if (GetValue(LookupString(2830), true))
            {
                DA.SetDataList(0, solveResults.ShortOffset.Select(c => new GH_Curve(c)));
            }
            else
            {
                DA.SetDataList(0, solveResults.LongOffset.Select(c => new GH_Curve(c)));
            }
        }

        public SolveResults MyOffestCurve(Curve curve, double distance, Plane plane, int corner, int cap)
        {
            SolveResults solveResults1 = new SolveResults();
            bool shortOffset = GetValue(LookupString(2830), true);
            bool bothOffset = GetValue(LookupString(2856), false);
            // A zero distance skips offsetting and returns the source curve itself in all three
            // lists, so every mode has output.
            if (distance == 0)
            {
                solveResults1.ShortOffset = new List<Curve>()
                {
                    curve
                };
                solveResults1.LongOffset = new List<Curve>()
                {
                    curve
                };
                solveResults1.BothOffset = new List<Curve>()
                {
                    curve
                };
                return solveResults1;
            }

            CurveOffsetCornerStyle cornerStyle;
            switch (corner)
            {
                case 1:
                    cornerStyle = CurveOffsetCornerStyle.Round;
                    break;
                case 2:
                    cornerStyle = CurveOffsetCornerStyle.Smooth;
                    break;
                case 3:
                    cornerStyle = CurveOffsetCornerStyle.Chamfer;
                    break;
                default:
                    cornerStyle = CurveOffsetCornerStyle.Sharp;
                    break;
            }

            // This one tolerance governs the offset, the joining and the simplification.
            double tolerance = RhinoDoc.ActiveDoc.ModelAbsoluteTolerance;

            if (bothOffset)
            {
                // A side whose offset fails (null, as for an inward offset past the curve's size)
                // counts as no curves, so the other side still comes out.
                Curve[] curveArray = curve.Offset(plane, distance, tolerance, cornerStyle) ?? new Curve[0];
                Curve[] curveArray1 = curve.Offset(plane, -distance, tolerance, cornerStyle) ?? new Curve[0];
                Curve[] joined = Curve.JoinCurves(curveArray, tolerance);
                Curve[] joined1 = Curve.JoinCurves(curveArray1, tolerance);
                // Simplifying with RebuildLines and Merge at a 0.1 degree angle tolerance merges
                // collinear pieces, so offsets of polylines stay made of straight segments.
                if (curve.IsPolyline())
                {
                    SimplifyEach(joined, tolerance);
                    SimplifyEach(joined1, tolerance);
                }

                List<Curve> alist = new List<Curve>();
                // The shorter side goes first, measured on the raw offset pieces before joining.
                // For a closed 10 by 10 square offset by 1, the sides measure 32 and 48, so the
                // 32-long side leads.
                if (TotalLength(curveArray) <= TotalLength(curveArray1))
                {
                    alist.AddRange(joined);
                    alist.AddRange(joined1);
                }
                else
                {
                    alist.AddRange(joined1);
                    alist.AddRange(joined);
                }

                if (cap == 1 && !curve.IsClosed && joined.Length > 0 && joined1.Length > 0)
                {
                    // The caps connect the first joined curve of each side, start to start and end
                    // to end, so both sides are expected to share the source direction. The caps
                    // are added only for open source curves, because a closed curve has no ends to
                    // bridge, and only when both sides have a curve.
                    Line startLine = new Line(joined[0].PointAtStart, joined1[0].PointAtStart);
                    Line endLine = new Line(joined[0].PointAtEnd, joined1[0].PointAtEnd);
                    alist.Add(startLine.ToNurbsCurve());
                    alist.Add(endLine.ToNurbsCurve());
                    // Joining the two sides with both caps within tolerance can turn them into a
                    // single closed outline around the source curve.
                    alist = Curve.JoinCurves(alist, tolerance).ToList();
                }

                solveResults1.BothOffset = alist;
                return solveResults1;
            }

            if (shortOffset)
            {
                Curve[] curveArray = curve.Offset(plane, distance, tolerance, cornerStyle) ?? new Curve[0];
                // Curve.Offset gives no guarantee of which side a positive distance lands on, so
                // the side is picked by comparing lengths. For a closed square of side 10 offset
                // by 1, the sides come out at 32 and 48 against 40, so the shorter result is
                // taken. A failed offset counts as no curves, so a shorter side that cannot be
                // made gives an empty output.
                if (TotalLength(curveArray) > curve.GetLength())
                    curveArray = curve.Offset(plane, -distance, tolerance, cornerStyle) ?? new Curve[0];
                Curve[] joined = Curve.JoinCurves(curveArray, tolerance);
                if (curve.IsPolyline())
                    SimplifyEach(joined, tolerance);
                solveResults1.ShortOffset = joined.ToList();
                return solveResults1;
            }

            Curve[] longArray = curve.Offset(plane, distance, tolerance, cornerStyle) ?? new Curve[0];
            // This mirrors the short branch with the comparison reversed. An open straight line
            // offsets to the same length on both sides, so the positive side is kept. A failed
            // offset counts as no curves, so the other side is tried.
            if (TotalLength(longArray) < curve.GetLength())
                longArray = curve.Offset(plane, -distance, tolerance, cornerStyle) ?? new Curve[0];
            Curve[] longJoined = Curve.JoinCurves(longArray, tolerance);
            if (curve.IsPolyline())
                SimplifyEach(longJoined, tolerance);
            solveResults1.LongOffset = longJoined.ToList();
            return solveResults1;
        }

        /// <summary>
        /// Replaces each curve in place within the caller's array. Where Simplify returns null, the
        /// joined curve is kept.
        /// </summary>
        private static void SimplifyEach(Curve[] curves, double tolerance)
        {
            for (int index = 0; index < curves.Length; ++index)
            {
                Curve simplified = curves[index].Simplify(CurveSimplifyOptions.RebuildLines | CurveSimplifyOptions.Merge,
                    tolerance, RhinoMath.ToRadians(0.1));
                if (simplified != null)
                    curves[index] = simplified;
            }
        }

        private double TotalLength(IEnumerable<Curve> curves)
        {
            // An empty sequence sums to 0, which is how a failed offset compares against the
            // source length in MyOffestCurve.
            return curves.Select(c => c.GetLength()).Sum();
        }

        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            base.AppendAdditionalComponentMenuItems(menu);
            // The check marks show the current stored flags, with short on and both off by
            // default.
            ToolStripMenuItem shortItem = Menu_AppendItem(menu, LookupString(2830), OnShortOffsetClicked, true, GetValue(LookupString(2830), true));
            shortItem.ToolTipText = paramTexts[8];
            ToolStripMenuItem bothItem = Menu_AppendItem(menu, LookupString(2856), OnBothOffsetClicked, true, GetValue(LookupString(2856), false));
            bothItem.ToolTipText = paramTexts[9];
        }

        private void OnShortOffsetClicked(object sender, EventArgs e)
        {
            // The undo record is named after the current state before it changes.
            if (GetValue(LookupString(2830), true))
                RecordUndoEvent(LookupString(2830));
            else
                RecordUndoEvent(LookupString(2880));
            // While both mode is on, clicking the short item only clears the short flag, so the
            // component stays in both mode. Otherwise it switches between short and long.
            if (!GetValue(LookupString(2856), false))
                SetValue(LookupString(2830), !GetValue(LookupString(2830), true));
            else
                SetValue(LookupString(2830), false);
            ValuesChanged();
            ExpireSolution(true);
        }

        private void OnBothOffsetClicked(object sender, EventArgs e)
        {
            if (GetValue(LookupString(2856), false))
                RecordUndoEvent(LookupString(2856));
            else
                RecordUndoEvent(LookupString(2830));
            // Turning both on clears short, and turning it off sets short. The reachable states
            // are short only, neither (long), and both only, so short and both are never on
            // together after a click.
            SetValue(LookupString(2856), !GetValue(LookupString(2856), false));
            if (!GetValue(LookupString(2856), false))
                SetValue(LookupString(2830), true);
            else
                SetValue(LookupString(2830), false);
            // Refreshes the message under the component; ExpireSolution(true) then re-solves with
            // the new mode.
            ValuesChanged();
            ExpireSolution(true);
        }

        protected override void ValuesChanged()
        {
            bool shortOffset = GetValue(LookupString(2830), true);
            bool bothOffset = GetValue(LookupString(2856), false);
            // Uses the same precedence as SolveInstance, so the message always names the mode
            // being output.
            if (bothOffset)
                Message = LookupString(2904);
            else if (shortOffset)
                Message = LookupString(2930);
            else
                Message = LookupString(2958);
        }

        /// <summary>
        /// Needs at least seven entries, mapping in order to the component, the five inputs and the
        /// single output.
        /// </summary>
        public void UpdateParam(List<string> pa)
        {
            Description = pa[0];
            Params.Input[0].Description = pa[1];
            Params.Input[1].Description = pa[2];
            Params.Input[2].Description = pa[3];
            Params.Input[3].Description = pa[4];
            Params.Input[4].Description = pa[5];
            Params.Output[0].Description = pa[6];
        }

        protected override Bitmap Icon => Properties.Resources.hxd5O3I96U();

        protected override string HelpDescription => Description + paramTexts[7];

        public override GH_Exposure Exposure => GH_Exposure.senary;

        /// <summary>
        /// Grasshopper identifies the component in saved files by this value, so the looked-up
        /// string has to stay the same.
        /// </summary>
        public override Guid ComponentGuid => new Guid(LookupString(2984));

        internal static string LookupString(int id)
        {
            // Every display name, nickname and text in this class comes through this single lookup
            // on StringTable.Default.
            return StringTable.Default.p3FUn4AA20(id);
        }

        /// <summary>
        /// Holds the three possible outputs. MyOffestCurve fills only the property for the active
        /// mode, except that a zero distance fills all three.
        /// </summary>
        public class SolveResults
        {
            public List<Curve> ShortOffset { get; set; }

            public List<Curve> LongOffset { get; set; }

            public List<Curve> BothOffset { get; set; }
        }
    }
}
