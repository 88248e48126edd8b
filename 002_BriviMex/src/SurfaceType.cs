/*
 * Classifies a Grasshopper surface input as planar, ruled or double curved, and outputs the result
 * as text. SolveInstance reads the surface and tolerance. It then either queues Init on a
 * background task during the pre-solve pass, or runs Init directly when no task result is
 * available. Init shrinks the face and tests planarity first. If the face is not planar, it
 * normalises the domains through ResetDomains, samples control points and checks both principal
 * curvatures at each one. The static constructor fills the shared description and nickname lists
 * before any instance exists, and UpdateParam can later replace those texts in the same index
 * order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Grasshopper.Kernel;
using Rhino.Geometry;

using Type = Lanlalor.Geometry.SurfaceType;



namespace BriviMex
{
    
    
    public partial class SurfaceType : GH_TaskCapableComponent<SurfaceType.SolveResults>, ILanlalorUpdataInterface
    {
        /// <summary>
        /// Index 0 is the component description, 1 and 2 describe the surface and tolerance inputs,
        /// and 3 describes the type output. UpdateParam uses the same order.
        /// </summary>
        static List<string> initDescription = new List<string>();
        static List<string> nickNames = new List<string>();

        /// <summary>
        /// The static constructor has already filled both lists when this runs, so index 0 exists.
        /// </summary>
        public SurfaceType() : base("SurfaceType", nickNames[0], initDescription[0], "Lanlalor", "Surface")
        {
        }

        // Override the RegisterInputParams method to modify the component's input parameters.
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddSurfaceParameter(
                "Surface", "S", initDescription[1],
                GH_ParamAccess.item);
            // Defaults to the active document's absolute tolerance. Init uses this value both for
            // the planarity test and as the curvature threshold.
            pManager.AddNumberParameter(
                "Tolerance", "t", initDescription[2],
                GH_ParamAccess.item, Rhino.RhinoDoc.ActiveDoc.ModelAbsoluteTolerance);
        }
        
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter(
                "Type", "t", initDescription[3],
                GH_ParamAccess.item);
        }
        
        // This is the method that actually does the work.
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            SolveResults results;
            
            // On the first pass of a task-capable solve, only the inputs are read and Init is
            // started on a task. GetSolveResults collects the result on the following pass.
            if (InPreSolve)
            {
                BrepFace face = null;
                double tol = Rhino.RhinoDoc.ActiveDoc.ModelAbsoluteTolerance;
                
                if (!DA.GetData(0, ref face)) return;
                if (!DA.GetData(1, ref tol)) return;
                if (face == null) return;
                

                //Return Task if no results yet.
                var task = Task.Run(() => Init(face, tol), CancelToken);
                TaskList.Add(task);
                return;
            }
            // When no task result exists, the same input checks run and Init is computed
            // synchronously on this thread.
            if (!GetSolveResults(DA, out results))
            {
                BrepFace face = null;
                double tol = Rhino.RhinoDoc.ActiveDoc.ModelAbsoluteTolerance;

                if (!DA.GetData(0, ref face)) return;
                if (!DA.GetData(1, ref tol)) return;
                if (face == null) return;

                results = Init(face, tol);
            }

            if (results != null)
            {
                DA.SetData(0, results.Value);
            }
            
            
            return;

        }


        // < Method AddtionalMethod >
        static SolveResults Init(object face, double tol)
        {
            SolveResults output = new SolveResults();

            ((BrepFace)face).ShrinkFace(BrepFace.ShrinkDisableSide.ShrinkAllSides);

            // A planar face returns here, before any domain change or sampling.
            if (((Surface)face).IsPlanar(tol))
            {
                output.Value = Type.Planar;
                return output;
            }

            bool flip;
            var srf = ResetDomains(face, out flip);

            IEnumerable<Point3d> controlPoints = srf.ToNurbsSurface().Points.Select(x => x.Location);

            // Sets the sample size. For example, a 3 by 3 grid of 9 points is rebuilt to 16
            // points, a 12 by 12 grid of 144 points is rebuilt to 100, and grids of 16 to 100
            // points are used as they are.
            var minCP = controlPoints.Count() < 16;

            
            if (minCP)
            {
                // Rebuild(3, 3, 4, 4) gives a degree 3 surface with 4 control points in each
                // direction.
                var t = srf.Rebuild(3, 3, 4, 4);
                controlPoints = t.Points.Select(x => x.Location);
            }
            else
            {
                var maxCP = controlPoints.Count() > 100;
                if (maxCP)
                {
                    var surface = srf.Rebuild(3, 3, 10, 10);
                    controlPoints = surface.Points.Select(x => x.Location);
                }
            }

            int n = controlPoints.Count();


            /*    SINGLE curvature criterion    */

            bool[] con = new bool[n];
            bool[] conV = new bool[n];

            int count = 0;
            double u, v;
            SurfaceCurvature sc;

            // Control points can lie off the surface, so each one is projected with ClosestPoint.
            // Curvature is then taken at that parameter on srf, even when the points come from a
            // rebuilt copy.
            foreach (var c in controlPoints)
            {
                srf.ClosestPoint(c, out u, out v);
                sc = srf.CurvatureAt(u, v);

                // Kappa(0) and Kappa(1) are the two principal curvatures. A magnitude below tol
                // counts as flat in that direction at this sample.
                con[count] = Math.Abs(sc.Kappa(0)) < tol;
                conV[count] = Math.Abs(sc.Kappa(1)) < tol;

                count++;
            }
            
            
            int countF = Array.IndexOf(con, false);
            int countV = Array.IndexOf(conV, false);

            // IndexOf returns -1 when an array holds no false entry. For example, if all 16
            // entries of con are true, countF is -1 and the result is Ruled, even when every
            // Kappa(1) is large.
            if (countF == -1 || countV == -1)
            {
                output.Value = Type.Ruled;
                return output;
            }

            output.Value = Type.DoubleCurved;
            return output;
        }


        static Rhino.Geometry.BrepFace ResetDomains(object face, out bool Flip)
        {
            // An invalid face is returned unchanged, with Flip false and its domains untouched.
            if (!((Rhino.Runtime.CommonObject)face).IsValid)
            {
                Flip = false;
                return (Rhino.Geometry.BrepFace)face;
            }

            Interval a = new Interval(0, 1);
            bool isUflip = ((Rhino.Geometry.Surface)face).SetDomain(0, a);
            bool isVflip = ((Rhino.Geometry.Surface)face).SetDomain(1, a);

            // Flip is true only when both SetDomain calls returned true.
            bool isFlip = isUflip & isVflip;

            Flip = isFlip;
            
            return (Rhino.Geometry.BrepFace)face;
            
        }
        

        /// <summary>
        /// Needs at least four entries, ordered as in initDescription.
        /// </summary>
        public void UpdateParam(List<string> pa)
        {
            Description = pa[0];
            Params.Input[0].Description = pa[1];
            Params.Input[1].Description = pa[2];
            Params.Output[0].Description = pa[3];
        }


        // < Icon and Description >
        protected override System.Drawing.Bitmap Icon => Properties.Resources.Icons_16;
        public override GH_Exposure Exposure => GH_Exposure.quarternary;
        public override Guid ComponentGuid => new Guid("4556dd40-0a01-450f-aac2-65337ed296df");


        // Init List
        static SurfaceType() {
            // Runs once, before the first instance is built. The order of these Add calls fixes
            // the indices read by the constructor and the Register methods.
            initDescription.Add("Determine the geometries types with this component.");
            initDescription.Add("Surface to test");
            initDescription.Add("Mesh maximum angle between faces normal\n\n(default Rhino's model absoluteTolerance)");
            initDescription.Add("Type of Surface\n\n1 Spherical\n2 Cylinderical\n3 Conical\n4 Planar\n5 General Nurbs Surface\n6 Extruded Nurbs\n7 Ruled Arc\n8 Ruled Line\n9 Ruled Nurbs\n10 Revolution Nurbs\n11 Surface of Revolution\n12 Torus\n13 Spun Curve\n14 Rotational symetric Arc\n15 Rotational symetric Nurbs\n16 Rotational symetric Line\n17 Linear Extrusion\n18 Pipe\n99 Onsurface Curve\n\nLanlalor geometry scripting inspired by EpsilonSqueared");
            
            nickNames.Add("SrfType");
            nickNames.Add("Bf");
            nickNames.Add("d");
            nickNames.Add("type");
        }


        /// <summary>
        /// Carries the classification from Init, whether it ran on a task or inline, to the output
        /// pass.
        /// </summary>
        public class SolveResults
        {
            public Type Value { get; set; }
        }

    }


}
