using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Rhino.DocObjects;
using Grasshopper.Kernel.Types;
using Lanlalor;

namespace BriviMex
{
  /// <summary>
  /// ObjectTypeFilters
  /// </summary>
  public partial class ObjectTypeFilters : GH_Component, ILanlalorUpdataInterface
  {
    /// <summary>
    /// Parameter names: 0 component, 1 input, 2 output (also the dialog title).
    /// </summary>
    private static List<string> displayNames = new List<string> { "Object Type Filters", "Clear", "Object Types" };

    /// <summary>
    /// Nicknames and short texts: 0 component, 1 input, 2 output, 3 unused, 4 menu item, 5 and 6 the
    /// messages for names and codes, 7 the dialog message.
    /// </summary>
    private static List<string> shortTexts = new List<string> { "TypeFilter", "C", "T", "", "Output Codes", "Names", "Codes", "Check the object types to output." };

    /// <summary>
    /// Help texts: 0 component, 1 input, 2 output, 3 menu tooltip, 4 appended to the help.
    /// </summary>
    private static List<string> helpTexts = new List<string>
    {
      "Outputs the object types checked in its dialog, as numeric codes or as names.",
      "Set to True to clear the checked types.",
      "The checked object types.",
      "Checked: numeric type codes; unchecked: type names.",
      "\nDouble-click the component to check the object types."
    };

    private static List<string> paramNames;

    private static List<string> paramDescriptions;

    /// <summary>
    /// The object types offered in the dialog; objectTypeNames holds their names, used as value keys.
    /// </summary>
    private List<ObjectType> objectTypes = new List<ObjectType>
    {
      ObjectType.Point, ObjectType.PointSet, ObjectType.Curve, ObjectType.Surface, ObjectType.Brep, ObjectType.Extrusion,
      ObjectType.Mesh, ObjectType.SubD, ObjectType.Light, ObjectType.Annotation, ObjectType.InstanceReference,
      ObjectType.TextDot, ObjectType.Grip, ObjectType.Detail, ObjectType.Hatch, ObjectType.ClipPlane
    };

    private List<string> objectTypeNames;

    private List<bool> checkedStates;

    private bool[] checkedArray;

    private IEnumerable<object> outputValues;

    public ObjectTypeFilters() : base(displayNames[0], shortTexts[0], helpTexts[0], "Lanlalor", "Document")
    {
      objectTypeNames = objectTypes.Select(t => t.ToString()).ToList();
      checkedStates = objectTypes.Select(t => false).ToList();
    }

    /// <summary>
    /// Registers all the input parameters for this component.
    /// </summary>
    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {

      pManager.AddBooleanParameter(displayNames[1], shortTexts[1], paramNames[1], GH_ParamAccess.item /*we use 'item' when the parameter takes a single value only*/, false);

    }

    /// <summary>
    /// Registers all the output parameters for this component.
    /// </summary>
    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {

      pManager.AddGenericParameter(displayNames[2], shortTexts[2], paramNames[2], GH_ParamAccess.list );

    }

    /// <summary>
    /// Toggles the output mode setting.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnOutputModeClicked(object sender, EventArgs e)
    {

      bool outputCodes = GetValue("instantd", false);

      // The undo event is recorded before the value changes, so undo brings back the mode that was
      // active before this click.
      if (outputCodes)
        RecordUndoEvent(shortTexts[4]);
      else
        RecordUndoEvent("BriviMexChanged");

      // Flip the stored mode. When the key is not yet stored this reads true, so the first toggle
      // turns numeric output off.
      SetValue("instantd", !GetValue("instantd", true));

      // Recompute at once so the output switches between codes and names right away.
      ExpireSolution(true);

    }

    /// <summary>
    /// Append specific menu items for this component.
    /// </summary>
    protected override void AppendAdditionalComponentMenuItems(System.Windows.Forms.ToolStripDropDown menu)
    {

      base.AppendAdditionalComponentMenuItems(menu);

      var outputCodesItem = Menu_AppendItem(menu, shortTexts[4], OnOutputModeClicked, true, GetValue("instantd", true));

      outputCodesItem.ToolTipText = helpTexts[3];

    }

    /// <summary>
    /// Update component message and menu item when value changes
    /// </summary>
    protected override void ValuesChanged()

    {

      // The component message shows the current mode, with shortTexts[6] for numeric codes and
      // shortTexts[5] for names.
      Message = GetValue("instantd", true) ? shortTexts[6] : shortTexts[5];

    }

    /// <summary>
    /// Customize attributes
    /// </summary>
    public override void CreateAttributes()

    {

      m_attributes = new LanlalorComponentAttributes(this);

    }

    /// <summary>
    /// Save instanceSetting to archive.
    /// </summary>
    public override bool Write(GH_IO.Serialization.GH_IWriter writer)

    {

      // Persist the mode so it survives saving and reopening. The key must match the one read back
      // in Read.
      writer.SetBoolean("instantd", GetValue("instantd", true));

      return base.Write(writer);

    }

    /// <summary>
    /// Read instanceSetting from archive.
    /// </summary>
    public override bool Read(GH_IO.Serialization.GH_IReader reader)

    {

      SetValue("instantd", reader.GetBoolean("instantd"));

      return base.Read(reader);

    }

    /// <summary>
    /// Shows a check list of the object types and stores the selection.
    /// </summary>
    public void ToggleActive()

    {

      for (int i = 0; i < objectTypeNames.Count; i++)

      {

        // Prefill the dialog from the stored per-type values. checkedStates needs at least
        // objectTypeNames.Count entries, and index i must refer to the same kind in
        // objectTypeNames, objectTypes and checkedStates.
        checkedStates[i] = GetValue(objectTypeNames[i], false);

      }

      checkedArray = Rhino.UI.Dialogs.ShowCheckListBox(displayNames[2], shortTexts[7], objectTypes, checkedStates);

      // A null result means the dialog was cancelled. The stored selection stays as it was and no
      // recompute is triggered.
      if (checkedArray == null)
        return;

      checkedStates = checkedArray.ToList();

      for (int i = 0; i < objectTypeNames.Count; i++)

      {

        // Each tick is stored under its type name, so SolveInstance and Write see the same
        // selection.
        SetValue(objectTypeNames[i], checkedStates[i]);

      }

      ExpireSolution(true);

    }


    /// <summary>
    /// Expire solution when user changes objects
    /// </summary>
    public void expireThis(GH_Document doc)

    {

      // Expires without scheduling a new solution. The recompute happens on the next solve.
      ExpireSolution(false);

    }

    /// <summary>
    /// This is the method that actually does the work.
    /// </summary>
    protected override void SolveInstance(IGH_DataAccess DA)

    {
      bool inst = false;
      // An unconnected or empty input counts as false, so nothing is cleared.
      if (!DA.GetData(0, ref inst))
      {
        inst = false;
      }

      if (inst == true)
      {
        // Clear the in-memory states and the stored values both. Otherwise the next dialog or
        // solve would bring the old ticks back.
        checkedStates = checkedStates.Select(x => false).ToList();
        checkedArray = checkedStates.ToArray();
        // Nulled so the error fallback below cannot output the cleared selection.
        outputValues = null;

        for (int i = 0; i < objectTypeNames.Count; i++)
        {
          SetValue(objectTypeNames[i], false);
        }

        DA.SetDataList(0, null);
      }
      else
      {
        try
        {
          // True gives numeric type codes, false gives type names. Unset counts as true, matching
          // the menu's default check state.
          if (GetValue("instantd", true))
          {
            var axes = new List<uint>();

            for (int i = 0; i < objectTypeNames.Count; i++)
            {
              bool type = GetValue(objectTypeNames[i], false);

              if (type == true)
              {
                // The enum value is cast to uint, so the output is the raw numeric code.
                axes.Add((uint)objectTypes[i]);
              }

            }

            outputValues = axes.Select(x => (object)x);
            DA.SetDataList(0, axes);
          }
          else
          {
            var lists = new List<string>();

            for (int i = 0; i < objectTypeNames.Count; i++)
            {

              bool type = GetValue(objectTypeNames[i], false);

              if (type == true)
              {
                var t = objectTypes[i];
                lists.Add(t.ToString());
              }

            }

            outputValues = lists.Select(x => (object)x);
            DA.SetDataList(0, lists);
          }
        }
        catch (Exception)
        {
          // On failure, repeat the last successful output. This is null if nothing has succeeded
          // since the last clear.
          DA.SetDataList(0, outputValues);
        }
      }

    }

    /// <summary>
    /// Interface ILanlalorUpdataInterface.
    /// </summary>
    public void UpdateParam(List<string> pa)
    {

      // pa must hold at least three entries, in order: component, input and output descriptions.
      Description = pa[0];

      Params.Input[0].Description = pa[1];
      Params.Output[0].Description = pa[2];

      var activeObject = Params.Output[0] as Grasshopper.Kernel.GH_ActiveObject;
      // The icon override applies only when the output parameter is a GH_ActiveObject.
      if (activeObject != null)
        activeObject.SetIconOverride(BriviMex.Properties.Resources.ovNHKJZMvC());

    }
    /// <summary>
    /// Exposure override for this component.
    /// </summary>
    public override GH_Exposure Exposure { get { return GH_Exposure.secondary; } }

    /// <summary>
    /// Represents the icon from project resources.
    /// </summary>
    protected override System.Drawing.Bitmap Icon { get { return BriviMex.Properties.Resources.Q2RHhp7QK8(); } }

    /// <summary>
    /// Each component must have a unique Guid to identify it.
    /// </summary>
    public override Guid ComponentGuid { get { return new Guid("309f1eef-da02-41cb-95ff-37519d825294"); } }

    protected override string HelpDescription => Description + helpTexts[4];

    static ObjectTypeFilters()
    {

      paramDescriptions = new List<string>() { "PointCloud", "Surface", "PolyCurve", "Hatch", "Mesh" };
      paramNames = new List<string> { "TextDot", "ClipPlane", "Detail", "Text", "Point" };
    }

  }

}
