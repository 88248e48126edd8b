/*
 * Turns Rhino text objects into Grasshopper data. For each input GUID, the active document object
 * is looked up, and block instances are exploded to reach the text inside them. Each text object
 * found yields its plane and display text. Two flags add outline curves and a rectangle bounding
 * the text, routed from SolveInstance through Explode into GetTextRectangle. The fields outline_
 * and bounds_ are set from inputs in SolveInstance and read again inside Explode, so the inputs
 * must be read before Explode runs.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Rhino.DocObjects;
using BriviMex.Properties;
using Lanlalor.Data;

namespace BriviMex
{
    /// <summary>
    /// Also implements ILanlalorUpdataInterface, whose UpdateParam below rewrites the component and
    /// parameter descriptions from a list of strings.
    /// </summary>
    public class ExplodeText : GH_Component, ILanlalorUpdataInterface
    {
        /// <summary>
        /// Last values read from inputs 1 and 2, kept as fields so Explode can branch on them
        /// without extra parameters.
        /// </summary>
        private bool outline_;
        private bool bounds_;
        /// <summary>
        /// Parallel description lists filled by the static constructor; DisplayChinese picks
        /// between them to produce HelpTexts.
        /// </summary>
        internal static List<string> AlternateDescriptions;
        internal static List<string> Descriptions;
        internal static List<string> HelpTexts;

        /// <summary>
        /// The static constructor runs before this call, so HelpTexts is already filled when the
        /// base constructor reads HelpTexts[0].
        /// </summary>
        public ExplodeText() : base("ExplodeText", "ExplodeText", HelpTexts[0], "Lanlalor", "Block")
        {
            HelpTexts = DataInteractionClass.DisplayChinese(AlternateDescriptions, Descriptions);
            UpdateParam(HelpTexts);
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // GUID list input; the three boolean inputs after it default to false, so with no
            // flags set only planes and texts come out.
            pManager.AddParameter(new Param_Guid(), LookupString(20654), LookupString(9790), Descriptions[1], GH_ParamAccess.list);
            pManager.AddBooleanParameter(LookupString(39594), LookupString(39628), Descriptions[2], GH_ParamAccess.item, false);
            pManager.AddBooleanParameter(LookupString(39636), LookupString(39686), Descriptions[3], GH_ParamAccess.item, false);
            pManager.AddBooleanParameter(LookupString(26958), LookupString(28212), Descriptions[4], GH_ParamAccess.item, false);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddPlaneParameter(LookupString(39694), LookupString(148), Descriptions[5], GH_ParamAccess.list);
            pManager.AddTextParameter(LookupString(6166), LookupString(6178), Descriptions[6], GH_ParamAccess.list);
            pManager.AddCurveParameter(LookupString(39718), LookupString(39628), Descriptions[7], GH_ParamAccess.tree);
            pManager.AddRectangleParameter(LookupString(39742), LookupString(39686), Descriptions[8], GH_ParamAccess.list);
            // Hides the viewport preview of the plane output.
            pManager.HideParameter(0);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Guid> guids = new List<Guid>();
            bool ok = false;
            int x = 0;
            List<Plane> planes = null;
            List<string> texts = null;
            List<List<GH_Curve>> dtree = null;
            List<Rectangle3d> bounds = null;

            // Any failed read returns before outputs are set, so nothing is emitted for that
            // solve.
            if (!DA.GetDataList(0, guids) || guids == null) return;
            if (!DA.GetData<bool>(1, ref outline_)) return;
            if (!DA.GetData<bool>(2, ref bounds_)) return;
            if (!DA.GetData<bool>(3, ref ok)) return;

            x = guids.Count;
            planes = new List<Plane>(x);
            texts = new List<string>(x);
            dtree = new List<List<GH_Curve>>();
            bounds = new List<Rectangle3d>(x);
            // Outline curves take the GetTextRectangle path only when bounds are also on; with bounds
            // off, a set outline flag is still honoured later in Explode through outline_ alone.
            bool outline = bounds_ ? outline_ : false;
            List<TextObject> textObjects = new List<TextObject>();
            foreach (var guid in guids)
            {
                // GUIDs not found in the active document are skipped silently.
                var obj = Rhino.RhinoDoc.ActiveDoc.Objects.FindId(guid);
                if (obj == null) continue;
                var geo = obj.Geometry;
                if (geo.ObjectType == Rhino.DocObjects.ObjectType.InstanceReference)
                {
                    var reference = obj as InstanceObject;
                    RhinoObject[] objs;
                    ObjectAttributes[] attributes;
                    Transform[] transforms = null;
                    // The object and transform arrays are parallel: transforms[j] belongs to
                    // objs[j].
                    reference.Explode(true, out objs, out attributes, out transforms);
                    int j = 0;
                    foreach (var o in objs)
                    {
                        if (o.Geometry.ObjectType == Rhino.DocObjects.ObjectType.Annotation)
                        {
                            // Applies the instance's placement transform so the extracted text
                            // sits where the block shows it.
                            o.Geometry.Transform(transforms[j]);
                            var text = o as TextObject;
                            if (text != null)
                            {
                                textObjects.Add(text);
                            }
                        }
                        // Incremented for every object, including those skipped, to keep j aligned
                        // with the transforms array.
                        j++;
                    }
                }
                else
                {
                    // Non-block objects count only if they are TextObject; other annotation types
                    // such as dimensions fail the cast and are dropped.
                    var to = obj as TextObject;
                    if (to != null)
                    {
                        textObjects.Add(to);
                    }
                }
            }
            // On an empty text list Explode returns null and leaves the ref lists untouched. All
            // four outputs then fall back to the empty lists made above.
            planes = Explode(textObjects, outline, ref texts, ref dtree, ref bounds) ?? planes;

            DA.SetDataList(0, Enumerable.Select(planes, (p) => new GH_Plane(p)));
            DA.SetDataList(1, texts);
            // Each inner list becomes one branch. Branches exist only for texts that produced
            // outlines, so with outlines off the curve tree is empty.
            DA.SetDataTree(2, LanlalorDataTree.ListToTree<GH_Curve>(dtree));
            DA.SetDataList(3, Enumerable.Select(bounds, (r) => new GH_Rectangle(r)));

            // When set, every solve schedules the next one 10 ms later, so the component keeps
            // polling the document while the flag stays true.
            if (ok)
            {
                GH_Document doc = OnPingDocument();
                if (doc != null)
                {
                    doc.ScheduleSolution(10, new GH_Document.GH_ScheduleDelegate(OnScheduledSolution));
                }
            }
        }

        /// <summary>
        /// Returns one plane per text and replaces the three ref lists with new ones. The plane,
        /// text and rectangle lists share an index when rectangles are produced.
        /// </summary>
        private List<Plane> Explode(IEnumerable<TextObject> texts, bool outline, ref List<string> renderText, ref List<List<GH_Curve>> curvetree, ref List<Rectangle3d> boxes)
        {
            if (texts == null || texts.Count() == 0)
            {
                return null;
            }

            int x = texts.Count();
            List<Plane> textplanes = new List<Plane>(x);
            var rendertext = new List<string>(x);
            var ds = new List<List<GH_Curve>>();
            var bxs = new List<Rectangle3d>(x);

            foreach (var item in texts)
            {
                var t1 = item.TextGeometry;
                Plane tp = t1.Plane;
                textplanes.Add(tp);
                rendertext.Add(item.DisplayText);
                // Here outline means both flags are on: GetTextRectangle supplies the rectangle
                // and the curves in one pass.
                if (outline)
                {
                    Curve[] curves;
                    var cs = GetTextRectangle(item, true, out curves);
                    bxs.Add(cs);
                    // Safe to enumerate because GetTextRectangle only returns null curves when its
                    // outline argument is false.
                    var curvelist = Enumerable.ToList(Enumerable.Select(curves, (i) => new GH_Curve(i)));
                    ds.Add(curvelist);
                }
                else
                {
                    // Bounds only: the rectangle is computed and the null curve array is ignored.
                    if (bounds_)
                    {
                        Curve[] curvts;
                        var cs = GetTextRectangle(item, false, out curvts);
                        bxs.Add(cs);
                    }
                    else
                    {
                        if (outline_)
                        {
                            // With bounds off, outlines come from exploding the text entity as it
                            // stands, without the plane reset used in GetTextRectangle.
                            var curves = t1.Explode();
                            var curvelist = Enumerable.ToList(Enumerable.Select(curves, (i) => new GH_Curve(i)));
                            ds.Add(curvelist);
                        }
                    }
                }

            }
            // Assigning the ref parameters replaces the caller's preallocated lists.
            renderText = rendertext;
            curvetree = ds;
            boxes = bxs;
            return textplanes;
        }
        /// <summary>
        /// Marks the component expired without recomputing here; the scheduled document solution
        /// then runs SolveInstance again.
        /// </summary>
        private void OnScheduledSolution(GH_Document doc)
        {
            ExpireSolution(false);            
        }
        /// <summary>
        /// Measures the text laid flat on WorldXY, then maps the result back through a change of
        /// basis built from the saved text plane.
        /// </summary>
        private Rectangle3d GetTextRectangle(TextObject tobj, bool outline, out Curve[] crvs)
        {
            Box box = new Box(BoundingBox.Empty);
            TextEntity t = tobj.TextGeometry;
            Plane textplane = t.Plane;
            // Moves the text entity onto WorldXY so the bounding box and exploded curves are taken
            // in world coordinates.
            t.Plane = Plane.WorldXY;
            t.GetBoundingBox(Plane.WorldXY, out box);
            if (outline)
            {
                crvs = t.Explode();
                foreach (var cv in crvs)
                {
                    // Curves get the same change of basis as the rectangle, so outlines and bounds
                    // stay aligned.
                    cv.Transform(Transform.ChangeBasis(textplane, Plane.WorldXY));
                }
            }
            else
            {
                crvs = null;
            }
            // Copies the box extents into a BoundingBox. Only the X and Y intervals reach the
            // rectangle, so any Z extent is dropped.
            Interval x = box.X;
            double minX = x.Min;
            x = box.Y;
            double minY = x.Min;
            x = box.Z;
            double minZ = x.Min;
            x = box.X;
            double maxX = x.Max;
            x = box.Y;
            double maxY = x.Max;
            x = box.Z;
            BoundingBox textBox = new BoundingBox(minX, minY, minZ, maxX, maxY, x.Max);                        
            // Example: a box with X [0, 12] and Y [0, 3] gives a 12 by 3 rectangle with its corner
            // at the WorldXY origin, before the transform.
            var rec = new Rectangle3d(Plane.WorldXY, new Interval(textBox.Min.X, textBox.Max.X),new Interval(textBox.Min.Y,textBox.Max.Y));
            rec.Transform(Transform.ChangeBasis(textplane, Plane.WorldXY));

            return rec;            
        }

        /// <summary>
        /// Expects at least nine names: index 0 for the component, 1–4 for the inputs and 5–8 for
        /// the outputs.
        /// </summary>
        public void UpdateParam(List<string> names)
        {
            base.Description = names[0];
            Params.Input[0].Description = names[1];
            Params.Input[1].Description = names[2];
            Params.Input[2].Description = names[3];
            Params.Input[3].Description = names[4];
            Params.Output[0].Description = names[5];
            Params.Output[1].Description = names[6];
            Params.Output[2].Description = names[7];
            Params.Output[3].Description = names[8];
        }

        protected override Bitmap Icon
        {
            get
            {
                return Resources.ExplodeText;
            }
        }
        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.tertiary;
            }
        }
        /// <summary>
        /// The string-table entry must parse as a GUID, or the Guid constructor throws.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid(LookupString(39782)); }
        }
        protected override string HelpDescription
        {
            get
            {
                // HelpTexts holds ten entries, set by the static constructor.
                return Description + HelpTexts[9];
            }
        }
        /// <summary>
        /// Both lists hold ten entries in the same order, so DisplayChinese can pair them by index.
        /// </summary>
        static ExplodeText()
        {
            List<string> sister = new List<string>();
            sister.Add(LookupString(39858));
            sister.Add(LookupString(39886));
            sister.Add(LookupString(39912));
            sister.Add(LookupString(39960));
            sister.Add(LookupString(27234));
            sister.Add(LookupString(40012));
            sister.Add(LookupString(40038));
            sister.Add(LookupString(40060));
            sister.Add(LookupString(40086));
            sister.Add(LookupString(40116));
            AlternateDescriptions = sister;
            List<string> daughter = new List<string>();
            daughter.Add(LookupString(40166));
            daughter.Add(LookupString(40238));
            daughter.Add(LookupString(40280));
            daughter.Add(LookupString(40372));
            daughter.Add(LookupString(27542));
            daughter.Add(LookupString(40480));
            daughter.Add(LookupString(40550));
            daughter.Add(LookupString(40578));
            daughter.Add(LookupString(40612));
            daughter.Add(LookupString(40662));
            Descriptions = daughter;
            HelpTexts = DataInteractionClass.DisplayChinese(AlternateDescriptions, Descriptions);
        }

        /// <summary>
        /// All parameter names, nicknames and descriptions are fetched from the shared string table
        /// by numeric id.
        /// </summary>
        internal static string LookupString(int id)
        {
            return global::StringTable.Default.GetString(id);
        }
    }
}
