/*
 * Copies one Rhino object into the active document once per input point when the Paste input is
 * true, placing each copy on a plane with a per-point scale and Z rotation. SolveInstance reads
 * the inputs and works out the values for every copy. It builds one transform per point,
 * duplicates the source and applies the transform, then may group the new objects. The ids of the
 * new objects stay in a field between solutions. They are output again while Paste is false, as
 * long as at least one of those objects still exists. A persistent "Sw" value, toggled from the
 * context menu, decides whether the copies are grouped.
 */
using Lanlalor.Tools;
using BriviMex.Properties;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace BriviMex
{
    public class AddGeometry : GH_Component, ILanlalorUpdataInterface
    {
        /// <summary>
        /// Texts are picked by position: 0 is the component, 1 to 7 the inputs, 8 the output, 9 the
        /// help suffix, 10 the menu tooltip and 11 the iteration warning.
        /// </summary>
        internal static List<string> pDescription;
        internal static List<string> pDescriptionSub;
        internal static List<string> pMessage;

        /// <summary>
        /// Ids from the last paste. The list is replaced only when Paste is true, so the output
        /// survives later solutions in which Paste is false.
        /// </summary>
        private List<Guid> outputIds;

        static AddGeometry()
        {
            pDescriptionSub = new List<string>
            {
                "Pastes copies of a Rhino object onto points.",
                "Set to True to paste the copies.",
                "Guid of the source object.",
                "Insertion points.",
                "Scale range of the copies.",
                "Rotation range around the Z axis of the placement plane.",
                "Placement planes.",
                "Random seed.",
                "Guids of the pasted objects.",
                "\nThe copies are grouped while the switch is on.",
                "Group the pasted objects.",
                "Only the first iteration is solved."
            };
            pDescription = new List<string>
            {
                "Pastes copies of a Rhino object onto points.",
                "Set to True to paste the copies.",
                "Guid of the source object.",
                "Insertion points.",
                "Scale range of the copies.",
                "Rotation range around the Z axis of the placement plane.",
                "Placement planes.",
                "Random seed.",
                "Guids of the pasted objects.",
                "\nThe copies are grouped while the switch is on.",
                "Group the pasted objects.",
                "Only the first iteration is solved."
            };
            // The list built here is the one UpdateParam, the warnings and the tooltip read. It
            // must keep at least twelve entries in the same order.
            pMessage = DataInteractionClass.DisplayChinese(pDescription, pDescriptionSub);
        }

        public AddGeometry() : base("AddGeometry", "AddGeometry", pDescription[0], "Lanlalor", "Document")
        {
            UpdateParam(pMessage);
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddBooleanParameter("Paste", "Paste", pDescription[1], GH_ParamAccess.item, false);
            pManager.AddParameter(new Grasshopper.Kernel.Parameters.Param_Guid(), "Geometry", "G", pDescription[2], GH_ParamAccess.item);
            pManager.AddPointParameter("Points", "pts", pDescription[3], GH_ParamAccess.list);
            pManager.AddIntervalParameter("Scale", "S", pDescription[4], GH_ParamAccess.item, new Rhino.Geometry.Interval(0.9, 1.0));
            pManager.AddIntervalParameter("RotationZ (degree)", "R", pDescription[5], GH_ParamAccess.item, new Rhino.Geometry.Interval(0, 360));
            pManager.AddPlaneParameter("Planes", "pts", pDescription[6], GH_ParamAccess.list, Rhino.Geometry.Plane.WorldXY);
            pManager.AddIntegerParameter("Count", "n", pDescription[7], GH_ParamAccess.item, 2);
            // Flattening the Geometry, Points and Planes inputs turns any tree into one branch, so
            // a whole tree is handled in one solution. RunCount then stays at 1.
            pManager[1].DataMapping = GH_DataMapping.Flatten;
            pManager[2].DataMapping = GH_DataMapping.Flatten;
            pManager[5].DataMapping = GH_DataMapping.Flatten;
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddParameter(new Grasshopper.Kernel.Parameters.Param_Guid(), "G", "G", pDescription[8], GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var otb = Rhino.RhinoDoc.ActiveDoc.Objects;
            var doc = Rhino.RhinoDoc.ActiveDoc;

            // RunCount is 1 on the first iteration. Any later iteration warns and returns, so
            // objects are added to the document at most once per solution.
            if (RunCount != 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, pMessage[11]);
            }
            if (RunCount > 1) return;

            bool paste = false;
            if (!DA.GetData(0, ref paste)) return;

            // 出力制御
            if (paste)
            {
                // A fresh list on every paste means ids from an earlier paste are no longer output
                // or grouped.
                outputIds = new List<Guid>();
                Guid guid = Guid.Empty;
                var pts = new List<Rhino.Geometry.Point3d>();
                var scale = new Rhino.Geometry.Interval(0.9, 1.0);
                var rot = new Rhino.Geometry.Interval(0, 360);
                var planes = new List<Rhino.Geometry.Plane>();
                int n = 2;

                if (!DA.GetData(1, ref guid)) return;
                if (!DA.GetDataList(2, pts)) return;
                if (!DA.GetData(3, ref scale)) return;
                if (!DA.GetData(4, ref rot)) return;
                if (!DA.GetDataList(5, planes)) return;
                if (!DA.GetData(6, ref n)) return;
                // An empty Guid, which the source id still holds if no valid value was read, stops
                // the paste before any lookup.
                if (guid == Guid.Empty) return;

                var rhinoObj = otb.FindId(guid);

                // 追加ジオメトリ
                if (rhinoObj != null && !rhinoObj.IsDeleted)
                {
                    Rhino.Geometry.BoundingBox bbox = rhinoObj.Geometry.GetBoundingBox(Rhino.Geometry.Plane.WorldXY);
                    // The anchor is the centre of the bottom face of the world-aligned bounding
                    // box. Copies therefore sit on their plane by the base of the source and not
                    // by its middle.
                    Rhino.Geometry.Point3d basePoint = bbox.PointAt(0.5, 0.5, 0);
                    var gPlane = new Rhino.Geometry.Plane(basePoint, Rhino.Geometry.Plane.WorldXY.XAxis, Rhino.Geometry.Plane.WorldXY.YAxis);
                    int count = pts.Count;

                    // create random double list or same double
                    List<double> randScale;
                    // Mid equals Max only when both ends of the interval are equal. For example,
                    // 1.0 to 1.0 gives Mid 1.0, so every point gets 1.0, while the default 0.9 to
                    // 1.0 gives Mid 0.95 and takes the CreateRandomCount path with n passed along.
                    if (scale.Mid != scale.Max)
                    {
                        // The list is indexed by point below, so it needs at least count entries.
                        randScale = Lanlalor.Tools.LanlalorTools.CreateRandomCount<double>(scale, count, n);
                    }
                    else
                    {
                        randScale = Lanlalor.Tools.LanlalorTools.CopyDataByCount<double>(scale.Mid, count);
                    }

                    List<double> randRot;
                    if (rot.Mid != rot.Max)
                    {
                        randRot = Lanlalor.Tools.LanlalorTools.CreateRandomCount<double>(rot, count, n);
                    }
                    else
                    {
                        randRot = Lanlalor.Tools.LanlalorTools.CopyDataByCount<double>(rot.Mid, count);
                    }

                    // An empty plane list would leave the lookup in the loop with no fallback.
                    // WorldXY is therefore added as the single plane.
                    if (planes.Count == 0)
                    {
                        planes.Add(Rhino.Geometry.Plane.WorldXY);
                    }

                    // This stays the group name only when there are no points. Otherwise each
                    // iteration overwrites it.
                    string objectName = "renkin//";

                    // 配置
                    for (int i = 0; i < count; ++i)
                    {
                        // 配置平面
                        var np = (i < planes.Count) ? planes[i] : planes[planes.Count - 1];
                        // Only the origin is replaced, so the orientation of the matching plane is
                        // kept. With 5 points and 2 planes, points 2 to 4 reuse the axes of plane
                        // 1.
                        np.Origin = pts[i];

                        // Orientation moves the copy from the bounding-box anchor plane onto the
                        // placement plane. Scale and rotation then both use the placement plane's
                        // origin, so the copy grows and turns about its insertion point.
                        var tNewZero = new Grasshopper.Kernel.Types.Transforms.Orientation(gPlane, np);
                        var tScale = new Grasshopper.Kernel.Types.Transforms.Scale(np, randScale[i]);
                        var tRot = new Grasshopper.Kernel.Types.Transforms.Rotation(np.Origin, np.ZAxis, Rhino.RhinoMath.ToRadians(randRot[i]));

                        var tMat = Lanlalor.Geometry.LanlalorTransform.TransformCompound(new Grasshopper.Kernel.Types.Transforms.ITransform[] { tNewZero, tScale, tRot }).Value;

                        // The source object itself is renamed to "renkin//i" on every pass, before
                        // it is duplicated. After the loop it carries the last index, and
                        // objectName matches that name.
                        objectName = NameSourceObject(otb, guid, i);

                        // 複製
                        Guid newGuid = CreateDuplicateAndTransform(otb, guid, tMat);
                        // A failed duplicate comes back as Guid.Empty and is left out of the
                        // output and the group.
                        if (newGuid != Guid.Empty)
                        {
                            outputIds.Add(newGuid);
                        }
                    }

                    // The default of true means grouping is on for a component whose "Sw" value
                    // was never set.
                    bool sw = GetValue("Sw", true);
                    if (sw)
                    {
                        // A name that already exists is passed to Add unchanged. Otherwise the
                        // current time is appended to the name.
                        string groupName = (doc.Groups.FindName(objectName) != null) ? objectName : objectName + DateTime.Now.ToString();
                        int groupIndex = doc.Groups.Add(groupName);
                        doc.Groups.AddToGroup(groupIndex, outputIds);
                    }
                }
            }

            // The output is set only if at least one stored id still resolves to a live object.
            // When it is set, the whole list is sent, deleted ids included.
            if (outputIds != null && outputIds.Any(id =>
            {
                var obj = doc.Objects.FindId(id);
                return obj != null && !obj.IsDeleted;
            }))
            {
                DA.SetDataList(0, outputIds);
            }
        }

        protected override Bitmap Icon
        {
            get
            {
                return Resources.RbuwxkmMke();
            }
        }

        public override Guid ComponentGuid
        {
            get
            {
                // Grasshopper matches saved components by this id, so it must not change.
                return new Guid("{6c5da64b-7d3f-41eb-8ed0-2e8c8f7ca52f}");
            }
        }

        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            base.AppendAdditionalComponentMenuItems(menu);
            // The check mark shows the "Sw" value, with the same default of true that
            // SolveInstance uses.
            var ts = Menu_AppendItem(menu, "Switch", SwitchChanged, true, GetValue("Sw", true));
            ts.ToolTipText = pMessage[10];
        }

        private void SwitchChanged(object sender, EventArgs e)
        {
            // Reading with a default of false chooses only the undo label. The label records the
            // state the switch is about to take.
            bool sw = GetValue("Sw", false);
            if (sw)
            {
                RecordUndoEvent("Sw:False");
            }
            else
            {
                RecordUndoEvent("Sw:True");
            }
            // The value is flipped and then the solution is expired. The next solve then groups or
            // skips grouping according to the new value.
            SetValue("Sw", !GetValue("Sw", true));
            ExpireSolution(true);
        }

        /// <summary>
        /// Sets the name attribute of the source object, not of a copy, to "renkin//" plus the
        /// index, and returns that name. The name is still returned when the id is empty or not
        /// found.
        /// </summary>
        private string NameSourceObject(Rhino.DocObjects.Tables.ObjectTable objectTable, Guid sourceObject, int index)
        {
            string gName = string.Format("renkin//{0}", index);

            if (sourceObject != Guid.Empty)
            {
                var rhinoObj = objectTable.FindId(sourceObject);
                if (rhinoObj != null)
                {
                    var attrs = rhinoObj.Attributes;
                    attrs.Name = gName;
                    objectTable.ModifyAttributes(rhinoObj, attrs, true);
                }
            }

            return gName;
        }

        /// <summary>
        /// Returns the new id even if the transform step does not succeed. Only an empty id from
        /// Duplicate is filtered by the caller.
        /// </summary>
        private Guid CreateDuplicateAndTransform(Rhino.DocObjects.Tables.ObjectTable objectTable, Guid guid, Rhino.Geometry.Transform t)
        {
            Guid newGuid = objectTable.Duplicate(guid);
            objectTable.Transform(newGuid, t, true);
            return newGuid;
        }

        protected override void ValuesChanged()
        {
            // Keeps the label under the component in line with the "Sw" value, showing "Sw" while
            // grouping is on.
            bool swValue = GetValue("Sw", true);

            if (swValue)
            {
                Message = "Sw";
            }
            else
            {
                Message = "";
            }
        }
        
        #region ILanlalorUpdataInterface

        /// <summary>
        /// Needs at least nine entries. Entries 1 to 7 go to the inputs in the order they were
        /// registered, and entry 8 goes to the single output.
        /// </summary>
        public void UpdateParam(List<string> pa)
        {
            Description = pa[0];
            Params.Input[0].Description = pa[1];
            Params.Input[1].Description = pa[2];
            Params.Input[2].Description = pa[3];
            Params.Input[3].Description = pa[4];
            Params.Input[4].Description = pa[5];
            Params.Input[5].Description = pa[6];
            Params.Input[6].Description = pa[7];
            Params.Output[0].Description = pa[8];
        }

        /// <summary>
        /// Adds the grouping note at index 9 to the component description on the help page.
        /// </summary>
        protected override string HelpDescription => string.Concat(this.Description, pMessage[9]);

        public override GH_Exposure Exposure => GH_Exposure.primary;

        #endregion
    }
}
