/*
 * Grasshopper component that takes any list and reports statistics on the positions of its items,
 * not on their values. The Range output is fixed, and Indices, Medium, Min and Max are optional
 * outputs the user adds with "+". SolveInstance computes every statistic into a per-instance
 * dictionary keyed by output name and writes only those whose outputs currently exist;
 * AfterSolveInstance then empties the dictionary. The variable-parameter methods keep Range at
 * output 0, cap the outputs at five, and return one preallocated parameter per optional name that
 * is not yet present.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using BriviMex.Properties;

namespace BriviMex
{
  public partial class List_Statistics : GH_Component, ILanlalorUpdataInterface, IGH_VariableParameterComponent
  {
    private static List<string> InputWarnings;
    private static List<string> Output_Default_Text;
    private static List<string> HelpTexts = new List<string>()
    {"List_Statistics", "List statistics", "Data", "Range", "Indices", "Max", "Medium",
     "\nZoom in on the outputs and press \"+\" to add Indices, Medium, Min and Max."};

    // Statistics of the current solve by output name; filled in SolveInstance, cleared after it.
    private Dictionary<string, List<int>> _statistics = new Dictionary<string, List<int>>();

    // The optional outputs that CreateParameter hands out, one instance each per component.
    private IGH_Param _mIndicesOut = NewOutput("Indices", Output_Default_Text[4], GH_ParamAccess.list);
    private IGH_Param _mMediumOut = NewOutput("Medium", Output_Default_Text[6], GH_ParamAccess.item);
    private IGH_Param _mMinOut = NewOutput("Min", "The minimum number from this list.", GH_ParamAccess.item);
    private IGH_Param _mMaxOut = NewOutput("Max", Output_Default_Text[5], GH_ParamAccess.item);
    private List<string> _mOutputNames = new List<string>() { "Indices", "Medium", "Min", "Max" };
    /// <summary>
    /// Filled in the constructor and used by CreateParameter's fallback to turn a missing name into
    /// its parameter.
    /// </summary>
    private Dictionary<string, IGH_Param> _mOutputParams;

    public List_Statistics() : base(Output_Default_Text[0], Output_Default_Text[0], Output_Default_Text[1], "Lanlalor", "List")
    {
      _mOutputParams = new Dictionary<string, IGH_Param>()
      {{"Indices", _mIndicesOut}, {"Medium", _mMediumOut}, {"Min", _mMinOut}, {"Max", _mMaxOut}};
    }

    private static IGH_Param NewOutput(string name, string description, GH_ParamAccess access)
    {
      return new Grasshopper.Kernel.Parameters.Param_Integer() { Name = name, NickName = name, Description = description, Access = access };
    }

    /// <summary>
    /// Runs before any instance is built, so the instance field initializers above can index
    /// Output_Default_Text safely.
    /// </summary>
    static List_Statistics()
    {
      InputWarnings = new List<string>()
      {"Data","Min","Max", "Range", "Medium", Dictionary_Keys.Indices, "Numers", "Must be a list of numbers."};
      Output_Default_Text  = new List<string>()
      {"List_Statistics", "Get statistics of an list of numbers, the max number, the min number, the medium number, the range(max_number - min_number)", "The input list of numbers to get statistics from.", "Description", "Indices", "The maximum number from this list.", "The medium number from this list.", "The range of this list."};
    }

    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      pManager.AddGenericParameter(InputWarnings[0], InputWarnings[7], Output_Default_Text[1], GH_ParamAccess.list);
    }

    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
      pManager.AddIntegerParameter("Range", Output_Default_Text[5], Output_Default_Text[3], GH_ParamAccess.item);
      // Range is the only output registered here, so it always sits at index 0, which the insert
      // and remove checks protect.
      VariableParameterMaintenance();
      Params.OnParametersChanged();

      ExpireSolution(true);
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      List<IGH_Goo> Data = new List<IGH_Goo>();
      // A missing or empty list returns early, so no output gets data in that solve.
      if (!DA.GetDataList(0, Data) || Data == null || Data.Count == 0)
      {
        return;
      }

      int l = Data.Count;
      IEnumerable<int> indices = Enumerable.Range(0, l);
      // The middle position, rounded down: 5 items give floor(2.5) = 2, and 4 items give 2.
      int m = (int)(System.Math.Floor(l / 2.0));
      int range = l - 1;

      _statistics["Range"] = new List<int> { range };
      _statistics["Indices"] = indices.ToList();
      _statistics["Medium"] = new List<int> { m };
      _statistics["Min"] = new List<int> { 0 };
      // Max is the last index, so Range is Max - Min: 5 items give Max 4 and Range 4.
      _statistics["Max"] = new List<int> { l - 1 };

      // Only outputs the user has added are written; statistics without a matching output stay in
      // the dictionary until AfterSolveInstance.
      List<string> outs = Params.Output.Select(x => x.Name).ToList();

      foreach (string n in outs)
      {
        if (!_statistics.ContainsKey(n)) continue;
        // Indices is the one list output; every other statistic is a single-element list, so
        // element 0 is sent as an item.
        if (n == "Indices")
        {DA.SetDataList(n, _statistics[n]);} else { DA.SetData(n, _statistics[n][0]); }
      }
    }

    protected override void AfterSolveInstance()
    {
      _statistics.Clear();
    }

    public void UpdateParam(List<string> pa)
    {
      // pa needs at least four entries, and pa[2] is not read.
      Description = pa[0];
      Params.Input[0].Description = pa[1];
      Params.Output[0].Description = pa[3];
    }

    public bool CanInsertParameter(GH_ParameterSide side, int index)
    {
      bool b;
      // Allows insertion only on the output side, never before Range at index 0, and only while
      // fewer than five outputs exist, so the most is Range plus the four optional ones.
      if (side == GH_ParameterSide.Output && Params.Output.Count < 5 && index != 0)
      {
        b = Params.Output.Count <= 5;
      }
      else
      {
        b = false;
      }

      return b;
    }

    public bool CanRemoveParameter(GH_ParameterSide side, int index)
    {
      bool b;
      // Range at index 0 can never be removed, and at least one output always remains.
      if (side == GH_ParameterSide.Output && Params.Output.Count > 1 && index != 0)
      {
        b = Params.Output.Count <= 5;
      }
      else
      {
        b = false;
      }

      return b;
    }

    public IGH_Param CreateParameter(GH_ParameterSide side, int index)
    {
      var p = Params.Output.Select(x => x.Name);
      IGH_Param Param;
      // Each slot index 1 to 4 prefers its own output if that name is absent. For example,
      // inserting at index 2 with only Range present gives Medium.
      if (index == 1 && !p.Any(v => v == "Indices"))
      {
        Param = _mIndicesOut;
      }
      else if (index == 2 && !p.Any(v => v == "Medium"))
      {
        Param = _mMediumOut;
      }
      else if (index == 3 && !p.Any(v => v == "Min"))
      {
        Param = _mMinOut;
      }
      else if (index == 4 && !p.Any(v => v == "Max"))
      {
        Param = _mMaxOut;
      }
      else
      {
        // Otherwise the first of the four names not yet present is used. With Range, Indices and
        // Min present, inserting at index 3 finds Min taken and falls through here to Medium.
        // Because insertion stops at five outputs, one name is still missing.
        int ix = 0;
        foreach (string s in _mOutputNames)
        {
          if (!p.Any(v => v == s)) break;
          ix = ix + 1;
        }

        string name = _mOutputNames[ix];
        Param = _mOutputParams[name];
      }
      return Param;
    }

    public bool DestroyParameter(GH_ParameterSide side, int index)
    {
      // Removal always succeeds. The parameter object stays in the fields, so adding the same name
      // again reuses it.
      bool b = true;
      return b;
    }

    public void VariableParameterMaintenance()
    {
      
    }

    protected override System.Drawing.Bitmap Icon => Resources.ListStatisticsIcon();

    /// <summary>
    /// Appends the "+" usage hint to the component description.
    /// </summary>
    protected override string HelpDescription => Description + HelpTexts[7];

    public override GH_Exposure Exposure =>  GH_Exposure.primary;

    public override Guid ComponentGuid => new Guid("5b0c7e2a-3d41-4f86-9a17-c2e8d4f60b39");
  }

  /// <summary>Keys of List_Statistics' statistics that are also output names.</summary>
  public static class Dictionary_Keys
  {
    public const string Indices = "Indices";
  }
}
