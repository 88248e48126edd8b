/*
 * Turns a Rhino block instance, given by its object Guid, into Grasshopper data. SolveInstance
 * looks the id up in the active Rhino document, explodes the instance including nested blocks, and
 * moves each part into world space with its own transform. The geometry, attribute and transform
 * outputs all come from that one explode call and stay index-aligned, with null standing in for
 * skipped kinds of part. While the boolean input is true, each solution schedules the next, so the
 * outputs keep following the block. UpdateParam lets outside code replace the descriptions of the
 * component and its parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Rhino.Collections;
using Rhino.Display;
using Rhino.DocObjects;

namespace BriviMex
{
    /// <summary>
    /// Implementing ILanlalorUpdataInterface is what gives outside code access to UpdateParam.
    /// </summary>
    public class Explode_Block : GH_Component, ILanlalorUpdataInterface
    {
        /// <summary>
        /// The base call passes the name, the nickname, a long description joined from many
        /// strings, then the category and subcategory.
        /// </summary>
        public Explode_Block()
            : base(Strings.symbol.ToString() + Strings.df("Explode_Block"), Strings.df("Explode_Block_5"),

                            Strings.df("Explode the unique block instance into geoemtry and datas.000") + Strings.symbol + Strings.symbol +

                            Strings.df("In Lanlalor Explode_Block(000") + Strings.symbol
                            + Strings.df("Block : Explode from the unique block instance into geoemtry and datas.000") + Strings.symbol
                            + Strings.df("Curve : Convert the exploded geometry to the nurbs curve.000") + Strings.symbol
                            + Strings.df("Surface : Convert the exploded geometry to the nurbs surface.000") + Strings.symbol
                            + Strings.df("PolySurface : Convert the exploded geometry to the nurbs polysurface.000") + Strings.symbol + Strings.symbol

                            + Strings.df("-- Output1 Geometry(000") + Strings.symbol
                            + Strings.df("This parameter is the re-generated geometry.000") + Strings.symbol + Strings.symbol

                            + Strings.df("-- Output2 InstanceName(000") + Strings.symbol
                            + Strings.df("This parameter is the name of the block definition.000") + Strings.symbol + Strings.symbol

                            + Strings.df("-- Output3 Transform(000") + Strings.symbol
                            + Strings.df("This parameter is the transformation matrix when generating block instances.000") + Strings.symbol + Strings.symbol

                    , Strings.primitiveLanlalor, Strings.subLanlalor5)
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Takes a Guid rather than geometry, so the block is read live from the Rhino document
            // and not from Grasshopper data.
            pManager.AddParameter(new Param_Guid(), Strings.df("Block"), Strings.df("Block"), Strings.df("Block to Explode."), GH_ParamAccess.item);
            // Defaults to false, so the component only re-solves on its own when this is switched
            // on.
            pManager.AddBooleanParameter(Strings.df("Explode"), Strings.df("Explode"), Strings.df("Set True to Explode."), GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter(Strings.df("Geometry"), Strings.df("Geometry"), Strings.df("Geometry"), GH_ParamAccess.list);
            pManager.AddTextParameter(Strings.df("InstanceName"), Strings.df("InstanceName"), Strings.df("InstanceName"), GH_ParamAccess.list);
            pManager.AddPointParameter(Strings.df("Position"), Strings.df("Position"), Strings.df("Position"), GH_ParamAccess.list);
            pManager.AddTransformParameter(Strings.df("Transform"), Strings.df("Transform"), Strings.df("Transform set when generating the block"), GH_ParamAccess.list);
            pManager.AddGenericParameter(Strings.df("PolySurface"), Strings.df("PolySurface"), Strings.df("PolySurface"), GH_ParamAccess.list);

            // Index 2 is Position; hiding it keeps the insertion point out of the viewport
            // preview.
            pManager.HideParameter(2);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Guid ins = Guid.Empty;
            bool InputBool = false;

            // An empty Guid can never match a document object, so the component stops early and
            // leaves its outputs empty.
            if (!DA.GetData(0, ref ins) || ins == Guid.Empty) return;
            if (!DA.GetData(1, ref InputBool)) return;

            List<GeometryBase> diva = new List<GeometryBase>();
            List<string> InstanceName = new List<string>();
            List<Point3d> Point = new List<Point3d>();
            List<ObjectAttributes> Att = new List<ObjectAttributes>();

            //Instance
            Transform[] t = null;

            // The as-cast gives null when the id is missing or belongs to an object that is not a
            // block instance; both cases end the solve.
            InstanceObject BlockRhc = Rhino.RhinoDoc.ActiveDoc.Objects.FindId(ins) as InstanceObject;
            if (BlockRhc == null) return;

            InstanceName.Add(BlockRhc.InstanceDefinition.Name);

            RhinoObject[] obj = null;
            ObjectAttributes[] attr = null;

            // Passing true also explodes nested blocks, so obj, attr and t are parallel arrays of
            // leaf parts, one entry per part.
            BlockRhc.Explode(true, out obj, out attr, out t);

            //Position glabal
            Point3d one = Point3d.Origin;
            // The instance's own transform gives the insertion point: the origin is mapped through
            // it, so an identity transform yields (0,0,0) and a translation by (5,2,0) yields
            // (5,2,0). The parts' transforms in t also hold those of nested blocks.
            one.Transform(BlockRhc.InstanceXform);
            Point.Add(one);

            for (int i = 0; i < obj.Length; i++)
            {
                GeometryBase div = obj[i].Geometry;

                // These kinds of part get a null placeholder rather than being dropped, so index i
                // of the geometry output still lines up with t[i] and attr[i].
                if (div.ObjectType == Rhino.DocObjects.ObjectType.MorphControl
                    || div.ObjectType == Rhino.DocObjects.ObjectType.Annotation
                    || div.ObjectType == Rhino.DocObjects.ObjectType.TextDot
                    || div.ObjectType == Rhino.DocObjects.ObjectType.Cage
                    || div.ObjectType == Rhino.DocObjects.ObjectType.Hatch)
                {
                    diva.Add(null);
                }
                else
                {
                    // Applies the part's transform in place so the geometry lands where the block
                    // shows it in the model.
                    div.Transform(t[i]);
                    diva.Add(div);
                }
            }

            foreach (ObjectAttributes aa in attr) Att.Add(aa);

            DA.SetDataList(0, diva.Select(o => Grasshopper.Kernel.GH_Convert.ToGeometricGoo(o)));
            DA.SetDataList(1, InstanceName);
            DA.SetDataList(2, Point.Select(p => new GH_Point(p)));
            DA.SetDataList(3, t);
            // Sends out the attribute object of each part, in the same order as the geometry list.
            DA.SetDataList(4, Att);

            // Re-queues a solution 10 ms ahead, so the block is re-read about every 10 ms for as
            // long as the toggle stays true.
            if (InputBool == true)
            {
                GH_Document doc = OnPingDocument();
                if (doc != null) doc.ScheduleSolution(10, OnScheduledSolution);
            }
        }

        /// <summary>
        /// Passing false marks the component expired without starting a new solution right away;
        /// the scheduled solution does the recompute.
        /// </summary>
        void OnScheduledSolution(GH_Document sender) => ExpireSolution(false);

        /// <summary>
        /// pa must hold at least eight entries, in this order: the component description, two
        /// inputs, then five outputs in their registered order.
        /// </summary>
        public void UpdateParam(List<String> pa)
        {
            Description = pa[0];

            Params.Input[0].Description = pa[1];
            Params.Input[1].Description = pa[2];
            Params.Output[0].Description = pa[3];
            Params.Output[1].Description = pa[4];
            Params.Output[2].Description = pa[5];
            Params.Output[3].Description = pa[6];
            Params.Output[4].Description = pa[7];
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return BriviMex.Properties.Resources.Explode_Block;
            }
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.quarternary; }
        }

        /// <summary>
        /// This id must stay fixed, or saved definitions can no longer find the component.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("7afb632c-22c7-4167-8745-09a4120ef4fd"); }
        }
    }
}
