/*
 * Grasshopper component that turns each branch of a geometry tree into a Rhino block definition in
 * the active document and outputs the baked ids and result texts. When the boolean input is true,
 * the name, base point, transform and attribute trees are matched to the geometry tree. Each
 * branch then goes to LanlalorBlock.BakeBlock, and any existing definition with the same name is
 * deleted first. The results and blockIds fields keep their values between solutions, so a false
 * toggle re-emits the last baked outputs without touching the document.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

using Rhino;
using Rhino.Geometry;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;

using Lanlalor.Data;
using Lanlalor.Geometry;
using System.Windows;

namespace BriviMex
{
    public partial class Bake_Block : Grasshopper.Kernel.GH_Component, ILanlalorUpdataInterface
    {
        /// <summary>
        /// Passed with InputNames to DisplayChinese to build HelpTexts.
        /// </summary>
        public static List<string> OutputNames = new List<string>
        {
            ResolveText(19022),
            ResolveText(19054),
            ResolveText(19102),
            ResolveText(19124),
            ResolveText(19140),
            ResolveText(19154),
            ResolveText(19172),
            ResolveText(19192),
            ResolveText(19210),
            ResolveText(19140)
        };

        /// <summary>
        /// Entries 1 to 6 describe the inputs, and entries 7 and 9 describe the two outputs.
        /// </summary>
        public static List<string> InputNames = new List<string>
        {
            ResolveText(19276),
            ResolveText(19394),
            ResolveText(19454),
            ResolveText(19524),
            ResolveText(19558),
            ResolveText(19584),
            ResolveText(19670),
            ResolveText(19750),
            ResolveText(19774),
            ResolveText(19936)
        };

        /// <summary>
        /// UpdateParam reads index 9 and HelpDescription reads index 8, so this list needs at least
        /// ten entries.
        /// </summary>
        public static List<string> HelpTexts = DataInteractionClass.DisplayChinese(OutputNames, InputNames);

        public Bake_Block() : base("Bake_Block", "Bake_Block", HelpTexts[0], "Lanlalor", "Block")
        {
            // UpdateParam sets descriptions on Input[0..5] and Output[0..1], so it relies on the
            // parameters registered by RegisterInputParams and RegisterOutputParams.
            HelpTexts = DataInteractionClass.DisplayChinese(OutputNames, InputNames);
            UpdateParam(HelpTexts);
        }

        /// <summary>
        /// Kept in step with blockIds: each successful bake adds one single-item list to both, so
        /// index i of each refers to the same block.
        /// </summary>
        private List<List<string>> results = new List<List<string>>();
        private List<List<Guid>> blockIds = new List<List<Guid>>();

        private static string ResolveText(int id)
        {
            return (string)StringTable.Default.Get(id);
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // Defaults to false, so nothing is baked until the toggle is set.
            pManager.AddBooleanParameter(ResolveText(18744), ResolveText(18744), InputNames[1], GH_ParamAccess.item, false);
            pManager.AddGeometryParameter("Geometries","G",InputNames[2],GH_ParamAccess.tree);
            pManager.AddPointParameter("Base Point", "Bp", InputNames[3], GH_ParamAccess.tree);
            pManager.AddTextParameter("Block Name", "B", InputNames[4], GH_ParamAccess.tree, "");
            pManager.AddTransformParameter("Transforms", "X", InputNames[5], GH_ParamAccess.tree);
            pManager.AddGenericParameter("User Objects", "O", InputNames[6], GH_ParamAccess.tree);

            // SolveInstance puts a null placeholder in these two trees when they carry no data.
            pManager[4].Optional = true;
            pManager[5].Optional = true;
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddParameter(new Grasshopper.Kernel.Parameters.Param_Guid(), "BlockId", "Id", InputNames[7], GH_ParamAccess.tree);
            pManager.AddTextParameter("Result", "R", InputNames[9], GH_ParamAccess.tree);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            bool reset = false;
            GH_Structure<IGH_GeometricGoo> gH_GeometricGoos = new GH_Structure<IGH_GeometricGoo>();
            GH_Structure<GH_Point> gH_Points = new GH_Structure<GH_Point>();
            GH_Structure<GH_String> gH_StringS = new GH_Structure<GH_String>();
            // Inputs 0 to 3 are required; if any read fails, the method returns without setting
            // either output.
            if (!DA.GetData(0, ref reset))
                return;
            if (!DA.GetDataTree(1, out gH_GeometricGoos))
                return;
            if (!DA.GetDataTree(2, out gH_Points))
                return;
            if (!DA.GetDataTree(3, out gH_StringS))
                return;
            if (gH_GeometricGoos == null || gH_GeometricGoos.DataCount == 0)
                return;

            // Only a true toggle rebuilds the document blocks; otherwise execution falls through
            // and re-emits the stored lists.
            if (reset)
            {
                GH_Structure<GH_Transform> gH_Transforms = new GH_Structure<GH_Transform>();
                GH_Structure<IGH_Goo> gH_Goos = new GH_Structure<IGH_Goo>();
                // Cleared so this run's outputs replace the previous run's instead of adding to
                // them.
                this.results = new List<List<string>>();
                this.blockIds = new List<List<Guid>>();
                DA.GetDataTree(4, out gH_Transforms);
                DA.GetDataTree(5, out gH_Goos);

                // The single null item appended here makes each matched branch's first transform
                // null, which selects the default Transform below.
                if (gH_Transforms.IsEmpty || Lanlalor_GH_Structure.TreeAllData<GH_Transform>(gH_Transforms, true) == 0 || Lanlalor_GH_Structure.TreeAllData<IGH_Goo>(gH_Goos, false) == 0)
                    gH_Transforms.Append((GH_Transform)null);
                if (gH_Goos.IsEmpty || Lanlalor_GH_Structure.TreeAllData<IGH_Goo>(gH_Goos, true) == 0 || Lanlalor_GH_Structure.TreeAllData<IGH_Goo>(gH_Goos, false) == 0)
                    gH_Goos.Append((IGH_Goo)null);

                // Matching aligns every secondary tree to the geometry tree's branches, so all of
                // them are read below with the same index1.
                GH_Structure<GH_Point> matchedPoints = Lanlalor_GH_Structure.MatchDataTree<IGH_GeometricGoo, GH_Point>(gH_GeometricGoos, gH_Points);
                GH_Structure<GH_String> matchedNames = Lanlalor_GH_Structure.MatchDataTree<IGH_GeometricGoo, GH_String>(gH_GeometricGoos, gH_StringS);
                GH_Structure<GH_Transform> matchedTransforms = Lanlalor_GH_Structure.MatchDataTree<IGH_GeometricGoo, GH_Transform>(gH_GeometricGoos, gH_Transforms);
                GH_Structure<IGH_Goo> matchedAttributes = Lanlalor_GH_Structure.MatchDataTree<IGH_GeometricGoo, IGH_Goo>(gH_GeometricGoos, gH_Goos);

                IList<GH_Path> paths = gH_GeometricGoos.Paths;
                IList<List<IGH_GeometricGoo>> geometryBranches = gH_GeometricGoos.Branches;
                IList<List<GH_Point>> pointBranches = matchedPoints.Branches;
                IList<List<GH_String>> branchesNames = matchedNames.Branches;
                IList<List<GH_Transform>> transformBranches = matchedTransforms.Branches;
                IList<List<IGH_Goo>> attributeBranches = matchedAttributes.Branches;
                int index1 = 0;
                foreach (GH_Path path in paths)
                {
                    List<IGH_GeometricGoo> branch = geometryBranches[index1];
                    // Items that GH_Convert cannot turn into GeometryBase are dropped from the
                    // block.
                    List<GeometryBase> geometries = branch.Select(g => GH_Convert.ToGeometryBase(g)).Where(g => g != null).ToList();

                    // With name "Wall" on branch 2 the block is "Wall" plus the separator text
                    // plus "2"; with no name it is just "2". The index suffix keeps branches that
                    // share a name apart.
                    string name = branchesNames[index1] != null && branchesNames[index1].Count != 0
                        ? branchesNames[index1][0].ToString() + ResolveText(18940) + index1.ToString()
                        : index1.ToString();
                    InstanceDefinition instanceDefinition = RhinoDoc.ActiveDoc.InstanceDefinitions.Find(name);
                    if (instanceDefinition != null)
                    {
                        // The definition is removed so the name can be reused; deleteReferences is
                        // false, so existing instances are not deleted here.
                        RhinoDoc.ActiveDoc.InstanceDefinitions.Delete(instanceDefinition.Index, false, true);
                    }

                    Point3d point3d;
                    // Only the first point of the branch is used; otherwise the base point is the
                    // point at parameters (0.5, 0.5, 0) of the branch's bounding box in world XY.
                    if (pointBranches[index1] != null && pointBranches[index1].Count != 0)
                    {
                        point3d = pointBranches[index1][0].Value;
                    }
                    else
                    {
                        point3d = Lanlalor.Geometry.LanlalorBoundingBox.GetBoundingBox(geometryBranches[index1], Plane.WorldXY).PointAt(0.5, 0.5, 0.0);
                    }

                    Transform xform;
                    // Only the first transform of each branch is applied.
                    if (transformBranches[index1][0] != null)
                    {
                        xform = transformBranches[index1][0].Value;
                    }
                    else
                    {
                        xform = new Transform();
                    }

                    // When the first attribute item is null, no attributes are passed; otherwise
                    // each item is cast to ObjectAttributes, and the cast result is not checked.
                    List<ObjectAttributes> objectAttributesList = attributeBranches[index1][0] == null ? new List<ObjectAttributes>() : attributeBranches[index1].Select(o =>
                    {
                        ObjectAttributes objectAttributes;
                        o.CastTo(out objectAttributes);
                        return objectAttributes;
                    }).ToList();
                    List<object> userObjects = objectAttributesList.Select(o => (object)o).ToList();

                    Guid guid = Guid.Empty;
                    // BakeBlock returns its result text and reports the new definition's id
                    // through the out parameter.
                    string result = LanlalorBlock.BakeBlock(geometries, name, point3d, userObjects, xform, out guid);
                    // Branches that produced no id are skipped, so the outputs can hold fewer
                    // branches than the geometry tree.
                    if (guid != Guid.Empty)
                    {
                        this.results.Add(new List<string> { result });
                        this.blockIds.Add(new List<Guid> { guid });
                    }
                    ++index1;
                }
            }

            DA.SetDataTree(0, Lanlalor.Data.LanlalorDataTree.ListToTree<Guid>(this.blockIds));
            DA.SetDataTree(1, Lanlalor.Data.LanlalorDataTree.ListToTree<string>(this.results));
        }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.tertiary;
            }
        }

        /// <summary>
        /// Appends HelpTexts[8], which UpdateParam does not use, to the component description.
        /// </summary>
        protected override string HelpDescription
        {
            get
            {
                return this.Description + HelpTexts[8];
            }
        }

        /// <summary>
        /// pa[0] is the component description, pa[1..6] are the six inputs, and pa[7] and pa[9] are
        /// the two outputs.
        /// </summary>
        public void UpdateParam(List<string> pa)
        {
            this.Description = pa[0];
            this.Params.Input[0].Description = pa[1];
            this.Params.Input[1].Description = pa[2];
            this.Params.Input[2].Description = pa[3];
            this.Params.Input[3].Description = pa[4];
            this.Params.Input[4].Description = pa[5];
            this.Params.Input[5].Description = pa[6];
            this.Params.Output[0].Description = pa[7];
            this.Params.Output[1].Description = pa[9];
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return BriviMex.Properties.Resources.Bake;
            }
        }

        public override Guid ComponentGuid
        {
            // Grasshopper identifies this component in saved definitions by this fixed id, so
            // changing it breaks existing files.
            get { return new Guid("E697411D-D2E7-4382-A3D9-7535A07E7ACC"); }
        }
    }
}
