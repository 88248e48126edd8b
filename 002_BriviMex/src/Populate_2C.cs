/*
 * Scatters random points over a planar region bounded by a closed curve, topping up any points
 * already supplied until a requested total is reached. SolveInstance reads the outer curve,
 * optional hole curves, the total count and the seed. It builds a planar Brep from the curves and
 * passes its first face to GetRandomPointsOnBrep for rejection sampling. The static constructor
 * fills both text lists before any instance exists, so the field initializer and the base
 * constructor can read them; UpdateParam then copies the derived texts onto the registered
 * parameters.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BriviMex
{
    public partial class Populate_2C : GH_Component, ILanlalorUpdataInterface
    {
        private static List<string> Instance_names;
        private static List<string> UserDescription;
        /// <summary>
        /// Built per instance from the two static lists once the static constructor has filled
        /// them. UpdateParam, the runtime messages and HelpDescription index into it up to 9, so it
        /// must hold at least ten entries.
        /// </summary>
        private List<string> ActiveTexts = DataInteractionClass.DisplayChinese(UserDescription, Instance_names);

        public Populate_2C() : base("Populate_2C", "Populate_2C", Instance_names[0], "Lanlalor", "Point")
        {
            UpdateParam(ActiveTexts);
        }

        static Populate_2C()
        {
            Instance_names = new List<string> { "主細胞集団として周囲に配置されるエージェント",
            "散布される面として平面曲線もしくは閉曲線を与えてください",
            "散布される総数を与えてください",
            "乱数の種を調整できます。種を変えることで、異なるランダム配置を得ることができます",
            "必要に応じて散布点を参照できます",
            "各点ごとに、エージェントが生成できる個体数を与えてください","各点ごとに生成したエージェント数を出力します","エージェント生成時に、生成点から初期変位を与えます","エージェント生成時に、生成点からの水平面上で、初期変位を与えるのとランダムに回転させます","互いにビット演算で、条件を決定します（例：u=1, v=2, w=3のとき、6ならuとv、7ならすべての細胞を完全に与えます。"};

            UserDescription = new List<string> { "Target Surface to populate",
            "Total number of Point to populate",
            "Seed number for reproductivity",
            "Point in the target region, if there is growth and condensation",
            "Agent to populate",
            "Nb_agent_per_point","Nb_agent_each_point","Init_deviation_from_point","Random_deviation_from_point","The result from bit collapse of U, V, W (e.g.The value of U = 1, V = 2, W = 3. Populate all cell if the value is 6. Populate only V if 4"};
        }

        private static string LookupString(int id)
        {
            // Input and output names come from this lookup by numeric id; the point input and the
            // point output use the same id pair.
            return StringTable.Default.p3FUn4AA20(id);
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter(LookupString(21870), LookupString(21886), UserDescription[1], GH_ParamAccess.item);
            pManager.AddCurveParameter(LookupString(21894), LookupString(21910), UserDescription[2], GH_ParamAccess.list);
            // Defaults apply when nothing is connected: 10 points in total and seed 5.
            pManager.AddIntegerParameter(LookupString(120), LookupString(7022), UserDescription[3], GH_ParamAccess.item, 10);
            pManager.AddIntegerParameter(LookupString(13654), LookupString(2234), UserDescription[4], GH_ParamAccess.item, 5);
            pManager.AddPointParameter(LookupString(4134), LookupString(148), UserDescription[5], GH_ParamAccess.list);
            // Hole curves and existing points may be left empty; SolveInstance then samples only
            // the outer region, or starts from zero points.
            pManager[1].Optional = true;
            pManager[4].Optional = true;
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddPointParameter(LookupString(4134), LookupString(148), UserDescription[6], GH_ParamAccess.list);
        }
            
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Curve crv = null;
            List<Curve> List_crv = new List<Curve>();
            int K = 10, R = 5;
            List<GH_Point> pts = new List<GH_Point>();
            double TOLE = RhinoDoc.ActiveDoc.ModelAbsoluteTolerance;

            if (!DA.GetData(0, ref crv)) return;
            if (!DA.GetData(2, ref K)) return;
            if (!DA.GetData(3, ref R)) return;

            DA.GetDataList(1, List_crv);
            DA.GetDataList(4, pts);
            // The seed fixes the random sequence, so identical inputs give identical points.
            var random = new Random(R);

            if (K <= 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, ActiveTexts[9]);
                DA.SetDataList(0, pts);
                return;
            }

            // Supplied points count toward the total. With K = 10 and 3 given points, 7 more are
            // generated; with 12 given, they are passed through unchanged.
            int k = pts.Count;
            if (k >= K)
            {
                DA.SetDataList(0, pts);
                return;
            }

            if (crv == null) return;

            var plane = Plane.WorldXY;
            if (!crv.IsClosed)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, ActiveTexts[7]);
                DA.SetDataList(0, pts);
                return;
            }

            // A planar curve keeps its own plane; otherwise it is flattened onto world XY, and
            // that plane is also used for the hole curves below.
            if (crv.IsPlanar())
            {
                crv.TryGetPlane(out plane);
            }
            else
            {
                crv = Curve.ProjectToPlane(crv, plane);
            }

            Brep[] b_pre;
            if (List_crv.Count == 0)
            {
                b_pre = Brep.CreatePlanarBreps(crv, TOLE);
            }
            else
            {
                // Open or null hole curves are dropped; if none remain, the region is the outer
                // curve alone.
                Curve[] TEMP = List_crv.Where(o => o != null && o.IsClosed).ToArray();
                if (TEMP.Length == 0)
                {
                    b_pre = Brep.CreatePlanarBreps(crv, TOLE);
                }
                else
                {
                    List<Curve> loops = TEMP.Select(o => Curve.ProjectToPlane(o, plane)).ToList();
                    // The outer boundary goes first in the loop list, followed by the projected
                    // holes.
                    loops.Insert(0, crv);
                    b_pre = Brep.CreatePlanarBreps(loops, TOLE);
                }
            }

            // Only the first resulting Brep is sampled, for exactly the missing count.
            List<Point3d> ptsPre = GetRandomPointsOnBrep(random, K - k, b_pre[0]);
            pts.AddRange(ptsPre.Select(o => new GH_Point(o)));

            DA.SetDataList(0, pts);
        }
        

        private List<Point3d> GetRandomPointsOnBrep(Random random, int numPoints, Brep BB)
        {
            // The keys act as a set: a point already drawn is not added twice, so the loop runs
            // until numPoints distinct points exist.
            var chosenPoints = new Dictionary<Point3d, Point3d>(numPoints);
            var sciFace = BB.Faces[0];
            var interval = new Interval(0d, 1d);
            sciFace.SetDomain(0, interval); // set domain for u parameter of surface to [0..1]
            sciFace.SetDomain(1, interval); // set domain for v parameter of surface to [0..1]
            // The loop counts attempts in i but stops only on the number of accepted points.
            for (var i = 0; chosenPoints.Count < numPoints; ++i)
            {

                double u = random.NextDouble();
                double v = random.NextDouble();
                Point3d point = sciFace.PointAt(u, v); 
                // A uniform (u, v) over the untrimmed domain may fall in a hole or outside the
                // boundary; only points classified Interior are kept, so points on the edges are
                // also rejected.
                var pointFaceSate = sciFace.IsPointOnFace(u, v);
                // inside-face test
                if (pointFaceSate == PointFaceRelation.Interior && !chosenPoints.ContainsKey(point)) {
                    chosenPoints.Add(point, point);
                }
            }
            var points = chosenPoints.Keys.ToList();
            return points;
        }

        public void UpdateParam(List<string> pa)
        {
            // pa must hold at least seven entries: index 0 is the component text, 1 to 5 are the
            // inputs in registration order, and 6 is the output.
            Description = pa[0];
            Params.Input[0].Description = pa[1];
            Params.Input[1].Description = pa[2];
            Params.Input[2].Description = pa[3];
            Params.Input[3].Description = pa[4];
            Params.Input[4].Description = pa[5];
            Params.Output[0].Description = pa[6];
        }

        /// <summary>
        /// The help text is the component description followed by one further entry of ActiveTexts.
        /// </summary>
        protected override string HelpDescription => Description + ActiveTexts[8];

        protected override System.Drawing.Bitmap Icon => BriviMex.Properties.Resources.Population1;
        public override GH_Exposure Exposure => GH_Exposure.quinary;
        /// <summary>
        /// A fixed value, so the component keeps the same identity across sessions.
        /// </summary>
        public override Guid ComponentGuid => new Guid("6297FBAC-01ED-4DE2-8055-EEA2C2419E08");
    }
}
