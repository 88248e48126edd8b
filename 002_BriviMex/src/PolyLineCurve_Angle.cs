/*
 * Reads a curve and an angle threshold, converts the curve to a polyline and hands it to
 * LanlalorPolyLineCurve.TryGetPolyLineCurveAngle. That helper returns the angles and also fills
 * point and plane lists passed in by reference. The three results go to the component's three list
 * outputs. UpdateParam can replace the component and parameter descriptions from a six-entry
 * string list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using Rhino;
using Rhino.Collections;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;

using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;

using Lanlalor.Geometry;

namespace BriviMex
{ 
    public class PolyLineCurve_Angle : GH_Component, ILanlalorUpdataInterface
    {
        /// <summary>
        /// Sets the display name, nickname and description, and files the component under the
        /// "Lanlalor" tab in its "Curve" panel.
        /// </summary>
        public PolyLineCurve_Angle() : base("PolyLineCurve_Angle", "PolyLineCurve_Angle", "Angles between the segments of a polyline curve", "Lanlalor", "Curve")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Input Polyline Curve", "Curve", "Polyline curve to construct from:", GH_ParamAccess.item);
            // The default is 1.0, and SolveInstance raises any smaller value to 1.0, so the helper
            // never receives a threshold below 1.
            pManager.AddNumberParameter("Angle to test between lines", "Angle", "", GH_ParamAccess.item, 1.0);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddNumberParameter("Angles", "Angles", "Angles between lines in normalized polyline construction.", GH_ParamAccess.list);
            pManager.AddPlaneParameter("Planes", "Planes", "Planes with transformation to coordinate system.", GH_ParamAccess.list);
            pManager.AddPointParameter("Points", "Points", "Points where lines are leaning from", GH_ParamAccess.list);
            // Turns off the viewport preview of the plane and point outputs (indices 1 and 2), so
            // only their data is passed on.
            pManager.HideParameter(1);
            pManager.HideParameter(2);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Curve inputCurve = null;
            double inputAngleDif = 1.0;

            List<Point3d> destinationPoints;
            List<Plane> resultPlanes;
            List<double> resultAngles;

            Polyline polyLineToWorkWith;

            // Every check is nested, so a missing input, an invalid curve or a linear curve ends
            // the solve silently with all outputs empty.
            if (DA.GetData(0, ref inputCurve))
                if (DA.GetData(1, ref inputAngleDif))
                {
                    if (inputCurve.IsValid && !inputCurve.IsLinear())
                    {
                        if (inputCurve.IsPolyline())
                        {
                            // For example, an input of 0.5 becomes 1.0, while 3.0 passes through
                            // unchanged.
                            if (inputAngleDif < 1.0)
                            {
                                inputAngleDif = 1.0;
                            }

                            if (inputCurve.TryGetPolyline(out polyLineToWorkWith))
                            {
                                // Fresh lists are created on each solve and passed by ref so the
                                // helper can add points and planes alongside the angles it
                                // returns.
                                destinationPoints = new List<Point3d>();
                                resultPlanes = new List<Plane>();

                                resultAngles = LanlalorPolyLineCurve.TryGetPolyLineCurveAngle(polyLineToWorkWith, inputAngleDif, ref destinationPoints, ref resultPlanes);

                                // If the helper returns null, none of the three outputs is set, so
                                // any points or planes already added to the lists are dropped.
                                if (resultAngles != null) 
                                {
                                    DA.SetDataList(0, resultAngles);
                                    DA.SetDataList(1, resultPlanes);
                                    DA.SetDataList(2, destinationPoints);
                                }
                            }
                        }
                        else
                        {
                            // Reached only for a valid, non-linear curve that is not a polyline.
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Input curve is not linear (polyline).");
                        }
                    }
                }
        }

        /// <summary>
        /// For Lanlalor multi-component updating.
        /// </summary>
        /// <param name="pa"></param>
        public void UpdateParam(List<String> pa)
        {
            // Expects the entries in this order: component description, inputs 0 and 1, then
            // outputs 0, 1 and 2. A list shorter than six entries throws
            // ArgumentOutOfRangeException.
            Description = pa[0];
            Params.Input[0].Description = pa[1];
            Params.Input[1].Description = pa[2];
            Params.Output[0].Description = pa[3];
            Params.Output[1].Description = pa[4];
            Params.Output[2].Description = pa[5];
        }

        protected override Bitmap Icon
        {
            get
            {
                return Properties.Resources.fD65IbFgXX();
            }
        }

        public override GH_Exposure Exposure
        {
            get
            {
                // Places the component in the third exposure group of its panel.
                return GH_Exposure.tertiary;
            }
        }

        /// <summary>
        /// Grasshopper identifies saved instances of the component by this GUID, so the value must
        /// stay the same from one build to the next.
        /// </summary>
        public override Guid ComponentGuid
        {
            get
            {
                return new Guid(StringTable.Default.p3FUn4AA20(4150));
            }
        }
    }
}
