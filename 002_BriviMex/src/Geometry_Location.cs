/*
 * Looks up a Rhino document object by its Guid and outputs the centre of its world-aligned
 * bounding box as a point. The static constructor fills two parallel text lists. The instance
 * initializer picks the active list from them, and UpdateParam copies it onto the component and
 * parameter descriptions. SolveInstance reads the id, finds the object in the active document, and
 * writes the box centre.
 */
using System;
using System.Collections.Generic;

using Grasshopper.Kernel;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Parameters;


namespace BriviMex
{
    public partial class Geometry_Location : GH_Component ,ILanlalorUpdataInterface
    {
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // The single input is one Guid naming a Rhino object. Its description starts from
            // alternateTexts[1] and is overwritten by UpdateParam in the constructor.
            pManager.AddParameter(new Param_Guid(), "ID", "ID", alternateTexts[1], GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddPointParameter("Point", "P", alternateTexts[2], GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
             
            // the id of the object
            Guid id = Guid.Empty;

            // the object found in the document
            RhinoObject obj;

            GeometryBase geo;

            // Every branch either breaks or returns, so the body runs once per solve. A missing or
            // empty id, an id not found, or a deleted object all leave the output unset.
            while (true)
            {
                if (!DA.GetData(0, ref id))
                    return;

                if (id == Guid.Empty)
                    return;

                // find the object by its id
                if ((obj = RhinoDoc.ActiveDoc.Objects.FindId(id)) != null)
                {
                    // skip deleted objects
                    if (obj.IsDeleted == false)
                    {
                        // get the object bounding box
                        geo = obj.Geometry;
                        // The box is aligned to world XY rather than to the object, so for rotated
                        // or irregular geometry its centre is only a rough location, not a
                        // centroid.
                        var bbox = geo.GetBoundingBox(Plane.WorldXY);
                        // output it
                        var p = bbox.PointAt(0.5, 0.5, 0.5);
                        // Parameters (0.5, 0.5, 0.5) give the box centre. For a box from (0,0,2)
                        // to (4,6,10) this is (2,3,6).
                        DA.SetData(0, new GH_Point(p));
                        break;
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                    return;
                }
            }
        }
        protected override string HelpDescription
        {
            get
            {
                // Index 3 of the active list is appended to the base description; both lists
                // shipped here hold an empty string there.
                return (base.Description + activeTexts[3]);
            }
        }


        /// <summary>
        /// The list must hold at least three entries: index 0 is the component description, 1 the
        /// ID input and 2 the point output.
        /// </summary>
        public void UpdateParam(List<string> pa)
        {
            Description = pa[0];

            Params.Input[0].Description = pa[1];
            Params.Output[0].Description = pa[2];
        }

        private static List<string> defaultTexts;
        private static List<string> alternateTexts;

        /// <summary>
        /// Field initializers run before the base constructor call, and the static constructor has
        /// already filled both lists, so this is set before the base call and UpdateParam use it.
        /// </summary>
        private List<string> activeTexts = DataInteractionClass.DisplayChinese(defaultTexts, alternateTexts);

        /// <summary>
        /// The base description starts as defaultTexts[0] and is then replaced by activeTexts[0] in
        /// UpdateParam.
        /// </summary>
        public Geometry_Location() : base("Geometry_Location", "Geometry_Location", defaultTexts[0], "Lanlalor", "Document")
        {
            UpdateParam(activeTexts);
        }

        /// <summary>
        /// Both lists use the same index layout (0 description, 1 input, 2 output, 3 help suffix),
        /// which the indexing above depends on.
        /// </summary>
        static Geometry_Location()
        {
            List<string> defaults = new List<string>();
            defaults.Add("指定したオブジェクトの、中心位置を取りだす（大まかに求める）");
            defaults.Add("ID : オブジェクトの ID");
            defaults.Add("P : 点の出力");
            defaults.Add(string.Empty);
            defaultTexts = defaults;

            List<string> alternates = new List<string>();
            alternates.Add("入力 IDで指定したオブジェクトの中点の座標を割り出す。");
            alternates.Add("ID :オブジェクトのID");
            alternates.Add("P :  中点（バウンディングボックスのセンター）");
            alternates.Add(string.Empty);
            alternateTexts = alternates;
        }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.primary;
            }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.location;
            }
        }

        public override Guid ComponentGuid
        {
            // This fixed Guid identifies the component in saved Grasshopper definitions, so
            // changing it stops old files from finding it.
            get { return new Guid("6252c85f-6aa8-45ce-b44c-ec92c16cd8cc"); }
        }
    }
}
