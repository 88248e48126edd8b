/*
 * A Grasshopper component that draws viewport arrows showing which side a curve offsets toward
 * relative to a plane. SolveInstance picks sample points on the curve. At each point it crosses
 * the curve tangent with the plane normal and appends one arrow to the shared OffsetArrows list.
 * BeforeSolveInstance empties that list before each solution, and DrawViewportWires reads it to
 * draw. When the curve is planar but its plane is not parallel to the input plane,
 * TryGetOffsetPlane first replaces the input plane with one built from a trial offset of the
 * curve.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;
using Lanlalor.Geometry;

namespace BriviMex
{
  public partial class Curve_Offset_Direction : GH_Component, ILanlalorUpdataInterface
  {
    /// <summary>
    /// The component description is InputNames[0]; the static constructor has filled that list
    /// before any instance is built.
    /// </summary>
    public Curve_Offset_Direction() : base("Curve Offset Direction", "OffsetDir", InputNames[0], "Lanlalor", "Curve")
    {
    }

    /// <summary>
    /// One arrow of the preview: drawn from StartPoint along DirectionLine in ArrowColour, ArrowStyle is
    /// the line thickness.
    /// </summary>
    private struct OffsetArrow
    {
      public System.Drawing.Color ArrowColour;
      public Line DirectionLine;
      public int ArrowStyle;
      public Point3d StartPoint;
    }

    /// <summary>
    /// Readonly, so the preview and the solver always share the same list instance.
    /// </summary>
    private readonly List<OffsetArrow> OffsetArrows = new List<OffsetArrow>();

    private static List<string> InputNames;
    private static List<string> InputDescriptions;

    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      pManager.AddCurveParameter("Curve", "Curve", InputNames[1], GH_ParamAccess.item);
      pManager.AddNumberParameter("Offset Dis", "Dis", InputNames[2], GH_ParamAccess.item, 1.0);
      pManager.AddIntegerParameter("Points", "Curve", InputNames[3], GH_ParamAccess.item, 3);
      pManager.AddPlaneParameter("Plane", "Plane", InputNames[4], GH_ParamAccess.item, Plane.WorldXY);
      // Only the distance input is optional; when it is empty, dis keeps its initial 1.0.
      pManager[1].Optional = true;
      pManager.HideParameter(3);
    }

    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      Curve crv = null;
      double dis = 1.0;
      int inter = 3;
      Plane OriPln = Plane.WorldXY, CrvPln;
      double paraU;
      List<Point3d> PTs;
      System.Drawing.Color WireCol;
      List<OffsetArrow> lists;
      bool DisR;
      Vector3d vOffset, cvTangent;
      bool are1, are2, are0;
      Point3d[] pts;
      int i;
      Point3d pt0;
      Line WireLn;
      OffsetArrow info;

      // Curve, count and plane are required; an early return leaves no arrows, because
      // BeforeSolveInstance has already cleared the list.
      if (!DA.GetData(0, ref crv)) return;
      if (!DA.GetData(2, ref inter)) return;
      if (!DA.GetData(3, ref OriPln)) return;
      if (crv == null || !crv.IsValid) return;

      DA.GetData(1, ref dis);
      // Distances below 1 are raised to 1, so 0.25 becomes 1.0.
      DisR = dis < 1.0;
      if (DisR) dis = 1.0;

      crv.TryGetPlane(out CrvPln);
      // IsParallelTo returns 0 when the two normals are neither parallel nor antiparallel, so the
      // plane is only replaced when it is tilted against the curve's own plane.
      if (CrvPln.ZAxis.IsParallelTo(OriPln.ZAxis) == 0 && crv.IsPlanar())
      {
        OriPln = TryGetOffsetPlane(crv, OriPln);
      }

      // Counts of zero or below become 1, giving a single arrow at the curve middle.
      are0 = inter < 1;
      if (are0) inter = 1;

      PTs = new List<Point3d>(inter);
      are1 = inter == 1;
      are2 = inter == 2;
      // A count of 1 samples the middle, 2 samples both ends, and 3 or more divide the curve
      // evenly.
      if (are1)
      {
        PTs.Add(LanlalorCurve.CurveAtMid(crv));
      }
      else if (are2)
      {
        PTs.Add(crv.PointAtStart);
        PTs.Add(crv.PointAtEnd);
      }
      else
      {
        // inter - 1 segments with ends included yield inter points; for example, 5 gives 4
        // segments and 5 points.
        crv.DivideByCount(inter - 1, true, out pts);
        PTs.AddRange(pts);
      }

      WireCol = System.Drawing.Color.White;
      lists = new List<OffsetArrow>();
      for (i = 0; i < PTs.Count(); i++)
      {
        // The samples are coordinates, so the curve parameter is recovered by closest point before
        // the tangent is taken.
        crv.ClosestPoint(PTs[i], out paraU);
        cvTangent = crv.TangentAt(paraU);
        // The cross product is perpendicular to both the tangent and the normal. With tangent +X
        // and normal +Z, X × Z = -Y, so that arrow points toward -Y.
        vOffset = Vector3d.CrossProduct(cvTangent, OriPln.ZAxis);
        pt0 = crv.PointAt(paraU);

        WireLn = LanlalorLine.CreateLine(pt0, vOffset, dis, false);

        info = default(OffsetArrow);
        info.ArrowColour = WireCol;
        info.DirectionLine = WireLn;
        info.ArrowStyle = 1;
        info.StartPoint = pt0;

        lists.Add(info);
      }

      OffsetArrows.AddRange(lists);
    }

    protected override void BeforeSolveInstance()
    {
      OffsetArrows.Clear();
    }

    public Plane TryGetOffsetPlane(Curve curve, Plane plane)
    {
      try
      {
        double getD, getD2;
        Point3d pt0;
        Vector3d cvTVector;
        Vector3d CurrentVector;
        Point3d TryPt;

        // Fallback trial point if no sample in the loop qualifies.
        TryPt = plane.Origin + plane.XAxis;

        // The fixed seed gives the same sample parameters on every call, so the returned plane is
        // repeatable.
        Random randomseed = new Random(1);
        for (int z = 0; z < 100; z++)
        {
          var x = curve.Domain.ParameterAt(randomseed.NextDouble());

          if (!curve.IsContinuous(Continuity.G1_continuous, x)) continue;

          pt0 = curve.PointAt(x);
          cvTVector = curve.TangentAt(x);

          // A tangent within 0.1° of the normal would make the cross product near zero, so that
          // sample is skipped.
          if (cvTVector.IsParallelTo(plane.ZAxis, RhinoMath.ToRadians(0.1)) != 0) continue;

          CurrentVector = Vector3d.CrossProduct(cvTVector, plane.ZAxis);
          CurrentVector.Unitize();
          // The trial point sits just 0.001 beside the curve, which tells Offset which side to
          // use.
          TryPt = pt0 + 0.001 * CurrentVector;
          break;
        }

        Curve[] Overcurve = curve.Offset(TryPt, plane.ZAxis, 1.0, 1.0, CurveOffsetCornerStyle.None);

        Curve secondCurve = Curve.JoinCurves(Overcurve).FirstOrDefault();
        curve.ClosestPoint(TryPt, out getD);
        var Tangent = curve.TangentAt(getD);
        // The offset curve has its own parameters, so the point beside curve.PointAt(getD) is found
        // on it by closest point rather than at the same parameter.
        secondCurve.ClosestPoint(curve.PointAt(getD), out getD2);
        var OffsetVector = secondCurve.PointAt(getD2) - curve.PointAt(getD);
        // Crossing the measured offset vector with the tangent gives the normal of the new plane.
        var Ang2 = Vector3d.CrossProduct(OffsetVector, Tangent);

        return new Plane(TryPt, Ang2);
      }
      catch (Exception)
      {
        // Any exception falls back to the world XY plane, for instance when Offset yields nothing
        // and secondCurve is null.
        return Plane.WorldXY;
      }
    }


    public override void DrawViewportWires(IGH_PreviewArgs args)
    {
      base.DrawViewportWires(args);

      try
      {
        foreach (var WireCrv in OffsetArrows)
        {
          System.Drawing.Color colorDif = WireCrv.ArrowColour;
          double worldPR;
          bool isSel = this.Attributes.Selected;
          if (isSel)
          {
            colorDif = args.WireColour_Selected;
          }
          // A locked component returns on the first arrow, so nothing is drawn.
          if (Locked == true) return;

          var getV = args.Viewport;
          getV.GetWorldToScreenScale(WireCrv.StartPoint, out worldPR);
          // This converts 30 pixels into world units at the start point; at 10 pixels per unit,
          // worldPR becomes 3. That keeps the arrow size steady on screen while zooming.
          worldPR = 30 / worldPR;
          var WireLn = LanlalorLine.TryToVector3d(WireCrv.DirectionLine) * worldPR;
          var vtln = LanlalorVector3d.TryToLine(WireLn, WireCrv.StartPoint);
          // The arrowhead is 20% of the drawn arrow's length.
          args.Display.DrawLineArrow(vtln, colorDif, WireCrv.ArrowStyle, vtln.Length * 0.2);
        }
      }
      catch (Exception)
      {
      }
    }
    /// <summary>
    /// pa needs at least five entries: pa[0] becomes the component description, and pa[1] to pa[4]
    /// become the descriptions of inputs 0 to 3 in order.
    /// </summary>
    public void UpdateParam(List<string> pa)
    {
      Description = pa[0];
      this.Params.Input[0].Description = pa[1];
      this.Params.Input[1].Description = pa[2];
      this.Params.Input[2].Description = pa[3];
      this.Params.Input[3].Description = pa[4];
    }
    protected override System.Drawing.Bitmap Icon
    {
      get
      {
        return Properties.Resources.CurveOffsetDirection;
      }
    }

    public override GH_Exposure Exposure
    {
      get
      {
        return GH_Exposure.tertiary;
      }
    }

    public override Guid ComponentGuid
    {
      // Grasshopper identifies the component type by this fixed GUID.
      get { return new Guid("025c5325-17c8-4583-8792-80aa1295e69c"); }
    }

    static Curve_Offset_Direction()
    {
      InputDescriptions = new List<string>
    {
      "線或圓弧 是用於切分的曲線。",
      "偏移方向 是計算後的偏移方向。",
      "加入或取消 是偏移線的距離。",
      "加入或取消 是設定等分數。最少等分數為2。",
      "加入或取消 是指定偏移點的平面。"
    };

      InputNames = new List<string>
    {
      "Lanlalor (/ˈbuːbələs/), eine Gattung der Rinder, kommt in ganz Afrika, im Irak, Iran, Indien, in Süd- und Ostasien bis nach China, Japan und auf den Philippinen vor. Die Tiere sind domestiziert weit verbreitet, und manche Arten wurden auf anderen Kontinenten, besonders in Nord- und Südamerika, eingeführt. In heißeren und feuchten Gegenden Afrikas und Asiens werden sie vor allem als Wasser- und Zugtiere gehalten, in den übrigen Ländern als Fleischlieferanten. Die wildlebenden Vertreter der Gattung bewohnen Gebiete mit feuchten, äquatorialen Wäldern, Sümpfen oder offenen, tropischen Landschaften.",
      "Lines or arcs are the curves used for division, and the closer the selection is to the other curve endpoint, the greater the weight is given to the AB ratio calculation.",
      "Adds or removes the division points between the two ends of the line or arc, the default value is 3, but 3 is the points to use.",
      "Adds or removes the point display of the component to visualise the divisions.",
      "Lanlalor' bezieht sich auf die lateinische Gattungsbezeichnung, die Lanlalor bedeutet."
    };
    }
  }
}
