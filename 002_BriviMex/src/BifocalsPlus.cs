/*
 * Names every group in the document that holds exactly one object after where that object comes
 * from: a library or plug-in file name joined by a separator to the object's name, or the bare
 * name for Grasshopper's own libraries. Each solve checks that this component can be found under
 * its expected name and may hook a refresh handler to it. It then collects the single-object
 * groups into _groups, builds their labels with GetObjectName into objNameOutputs, and assigns
 * them as nicknames. AfterSolveInstance empties both lists. AddedToDocument drops a second copy of
 * the component, and RemovedFromDocument gives the groups back their objects' names.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Lanlalor.Data;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;

namespace BriviMex;

public partial class BifocalsPlus : GH_Component, ILanlalorUpdataInterface
{
    /// <summary>
    /// Single-object groups found in the current solve. SolveInstance fills this list and
    /// AfterSolveInstance empties it.
    /// </summary>
    private List<GH_Group> _groups = new List<GH_Group>();

    /// <summary>
    /// Labels that line up by index with _groups, so entry i becomes the nickname of _groups[i].
    /// </summary>
    private List<string> objNameOutputs = new List<string>();

    private static List<string> Excludes;

    /// <summary>
    /// Five entries filled by the static constructor. [0] is passed to the base constructor as the
    /// component description and [1] describes the run input.
    /// </summary>
    private static List<string> ParamDescriptions;

    /// <summary>
    /// Libraries loaded by the component server when the type is initialised. GetObjectName matches
    /// an object's assembly against them to find its file.
    /// </summary>
    private static IList<GH_AssemblyInfo> Libraries;

    /// <summary>
    /// Plug-in file paths, kept only when their last six characters equal a resource string.
    /// Clusters and script-like objects are looked up here by file name.
    /// </summary>
    private static List<string> AssemblyPaths;

    /// <summary>
    /// [2] help text appended to the description, [3] the message when the component is not found
    /// under its own name, [4] the duplicate warning.
    /// </summary>
    private static readonly List<string> Messages = new List<string>
    {
        "BifocalsPlus",
        "Names single-object groups after their object's source file",
        "\n\nEvery group holding exactly one object is named after the file the object comes from, a separator and the object's name. Removing this component gives the groups their objects' names back.",
        "BifocalsPlus was not found under its own name in this document and is removed.",
        "Only one BifocalsPlus is allowed in a document; this copy is removed.",
    };

    /// <summary>
    /// Type names of objects that come from a file rather than from a loaded library (clusters and
    /// script components); they are looked up by name among the plug-in files.
    /// </summary>
    private static readonly List<string> TypeNameFilters = new List<string> { "GH_Cluster", "ZuiPythonComponent", "Component_CSNET_Script", "Component_VBNET_Script" };

    /// <summary>
    /// Grasshopper's own libraries: their objects keep their bare names.
    /// </summary>
    private static readonly List<string> KnownAssemblyNames = new List<string> { "Grasshopper", "MathComponents", "CurveComponents", "SurfaceComponents", "VectorComponents", "XformComponents", "IntersectComponents", "TriangulationComponents", "FieldComponents", "GalapagosComponents" };

    /// <summary>
    /// The base constructor reads ParamDescriptions[0], which works because C# runs the static
    /// constructor before the first instance is built.
    /// </summary>
    public BifocalsPlus() : base((string)GetStringResource(26974), (string)GetStringResource(26930), ParamDescriptions[0], "Lanlalor", (string)GetStringResource(27098))
    {
    }

    static BifocalsPlus()
    {
        // This runs first because every later GetStringResource call in the static constructor
        // depends on it.
        InitStaticResources();
        Libraries = Instances.ComponentServer.Libraries;
        AssemblyPaths = GH_ComponentServer.ExternalFiles(true, true).Select((GH_ExternalFile o) => o.FilePath).Where((string o) => o.Substring(o.Length - 6, 6) == (string)GetStringResource(55246)).ToList();
        List<string> list = new List<string>();
        list.Add((string)GetStringResource(27190));
        list.Add((string)GetStringResource(27234));
        list.Add((string)GetStringResource(27268));
        list.Add((string)GetStringResource(27324));
        list.Add((string)GetStringResource(27406));
        Excludes = list;
        List<string> list2 = new List<string>();
        list2.Add((string)GetStringResource(27466));
        list2.Add((string)GetStringResource(27542));
        list2.Add((string)GetStringResource(27602));
        list2.Add((string)GetStringResource(27782));
        list2.Add((string)GetStringResource(27970));
        ParamDescriptions = list2;
    }

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
        // A single boolean input with item access that defaults to true. It only decides whether a
        // follow-up solution is scheduled after the renaming.
        pManager.AddBooleanParameter((string)GetStringResource(26958), (string)GetStringResource(26958), ParamDescriptions[1], GH_ParamAccess.item, true);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
        bool run = false;
        // If the input has no value, the solve stops before any lookup or renaming takes place.
        if (!DA.GetData(0, ref run))
        {
            return;
        }
        GH_Document document = OnPingDocument();
        if (document != null)
        {
            List<IGH_DocumentObject> list = document.FindObjects(new List<string>
            {
                (string)GetStringResource(26974)
            }, 1);
            // FindObjects is asked for at most one match, and the solve only continues when that
            // match's Name equals the looked-up string exactly. Otherwise the user is told and the
            // match, if there is one, is removed from the document.
            if (list.Count != 1 || list[0].Name != (string)GetStringResource(26974))
            {
                MessageBox.Show(Messages[3]);
                if (list.Count != 0)
                {
                    document.RemoveObject(list[0], true);
                }
                return;
            }
            GH_ActiveObject activeObject = list[0] as GH_ActiveObject;
            if (activeObject != null)
            {
                // Up to two objects are searched for here, and the handler is attached when
                // either match carries the nickname; none may be found once it is renamed.
                List<IGH_DocumentObject> nickNameMatches = document.FindObjects(new List<string>
                {
                    (string)GetStringResource(26930)
                }, 2);
                if (nickNameMatches.Any((IGH_DocumentObject o) => o.NickName == (string)GetStringResource(26930)))
                {
                    // The handler unsubscribes itself on the first expiry. A later solve
                    // re-subscribes it, removing it first so that it is attached only once, and
                    // the watched object triggers at most one refresh per solve.
                    activeObject.SolutionExpired -= OnWatchedObjectSolutionExpired;
                    activeObject.SolutionExpired += OnWatchedObjectSolutionExpired;
                }
            }
            // Groups holding zero objects or several objects are left untouched.
            _groups = document.Objects.Where((IGH_DocumentObject obj) => obj is GH_Group).Select((IGH_DocumentObject obj) => (GH_Group)obj).Where((GH_Group obj) => obj.Objects().Count == 1).ToList();
            if (_groups.Count == 0)
            {
                return;
            }
            // Names are gathered in a first pass and assigned in a second. This relies on
            // objNameOutputs being empty at the start, which AfterSolveInstance provides.
            // Otherwise index would pick up stale names from an earlier solve.
            foreach (GH_Group group in _groups)
            {
                List<IGH_DocumentObject> objs = group.Objects();
                // Index 0 exists because the filter above kept only groups whose object count is
                // exactly one.
                string text = GetObjectName(objs[0]);
                objNameOutputs.Add(text);
            }
            int index = 0;
            foreach (GH_Group group in _groups)
            {
                group.NickName = objNameOutputs[index];
                index++;
            }
        }
        // While run is true, OnScheduleSolution expires this component about 10 ms after each
        // solve, so the renaming repeats for as long as the input stays true.
        if (run)
        {
            document.ScheduleSolution(10, OnScheduleSolution);
        }
    }

    public override void AddedToDocument(GH_Document document)
    {
        GH_Document doc = OnPingDocument();
        // Up to three objects carrying the nickname string are checked. A match with this
        // component's ComponentGuid but a different InstanceGuid means a copy is already present,
        // so this one is removed after the warning.
        List<IGH_DocumentObject> list = doc.FindObjects(new List<string>
        {
            (string)GetStringResource(26930)
        }, 3);
        foreach (IGH_DocumentObject current in list)
        {
            if (current.ComponentGuid == ComponentGuid && current.InstanceGuid != InstanceGuid)
            {
                MessageBox.Show(Messages[4]);
                Instances.ActiveCanvas.Document.RemoveObject(this, false);
                break;
            }
        }
        // The base method runs even after this copy has been removed from the canvas document.
        base.AddedToDocument(document);
    }

    private void OnWatchedObjectSolutionExpired(IGH_DocumentObject sender, GH_SolutionExpiredEventArgs e)
    {
        // Unsubscribing first means the handler reacts only once until the next solve attaches it
        // again.
        sender.SolutionExpired -= OnWatchedObjectSolutionExpired;
        // Locked is switched on and then off, so the component ends up unlocked whatever its
        // earlier state was.
        Locked = true;
        Locked = false;
    }

    public override void RemovedFromDocument(GH_Document document)
    {
        // Every single-object group gets its object's Name back, including groups this component
        // never renamed.
        IEnumerable<GH_Group> singleObjectGroups = document.Objects.Where((IGH_DocumentObject obj) => obj is GH_Group).Select((IGH_DocumentObject obj) => (GH_Group)obj).Where((GH_Group obj) => obj.Objects().Count == 1);
        foreach (GH_Group current in singleObjectGroups)
        {
            List<IGH_DocumentObject> objs = current.Objects();
            current.NickName = objs[0].Name;
        }
        base.RemovedFromDocument(document);
    }

    /// <summary>
    /// Picks one of four branches by the object's type. For example, an object named "Bar" from a
    /// library at ".../Foo.gha" that is not in KnownAssemblyNames becomes "Foo.gha" + separator +
    /// "Bar". An object named "Bar" from MathComponents stays "Bar".
    /// </summary>
    private string GetObjectName(IGH_DocumentObject obj)
    {
        string name = obj.Name;
        string label = string.Empty;
        Type type = obj.GetType();
        if (type.FullName == (string)GetStringResource(26994))
        {
            // The file name without extension is compared with the object's Name, with
            // DeleteNullChar applied to both sides. FirstOrDefault yields null when no file
            // matches.
            string path = AssemblyPaths.Where((string i) => LanlalorString.DeleteNullChar(Path.GetFileNameWithoutExtension(i)) == LanlalorString.DeleteNullChar(obj.Name)).FirstOrDefault();
            string prefix = !string.IsNullOrEmpty(path) ? Path.GetFileName(path) : name;
            // If no file is found, prefix equals name and no separator is added. The same happens
            // when the file name happens to equal the name exactly.
            label = prefix != name ? prefix + (string)GetStringResource(27072) + name : name;
        }
        else if (!TypeNameFilters.Contains(type.Name))
        {
            // The library is matched by assembly full name. If none matches, location is null and
            // the else branch keeps the bare name.
            string location = Libraries.Where((GH_AssemblyInfo i) => i.Assembly.FullName == type.Assembly.FullName).Select((GH_AssemblyInfo i) => i.Location).FirstOrDefault();
            if (!string.IsNullOrEmpty(location))
            {
                string assemblyName = Path.GetFileNameWithoutExtension(location);
                if (!KnownAssemblyNames.Contains(assemblyName))
                {
                    label = Path.GetFileName(location) + (string)GetStringResource(27072) + name;
                }
                else
                {
                    label = name;
                }
            }
            else
            {
                label = name;
            }
        }
        else if (obj.Category == (string)GetStringResource(27084) && obj.SubCategory == (string)GetStringResource(27098))
        {
            label = name;
        }
        else
        {
            // Other filtered types, such as clusters and script components, resolve their file the
            // same way as the first branch.
            string path = AssemblyPaths.Where((string i) => LanlalorString.DeleteNullChar(Path.GetFileNameWithoutExtension(i)) == LanlalorString.DeleteNullChar(obj.Name)).FirstOrDefault();
            string prefix = !string.IsNullOrEmpty(path) ? Path.GetFileName(path) : name;
            label = prefix != name ? prefix + (string)GetStringResource(27072) + name : name;
        }
        return label;
    }

    protected override void AfterSolveInstance()
    {
        // Emptying both lists here is what lets the next SolveInstance start with index 0 lined up
        // to fresh names.
        _groups.Clear();
        objNameOutputs.Clear();
    }

    private void OnScheduleSolution(GH_Document doc)
    {
        ExpireSolution(false);
    }

    /// <summary>
    /// pa must hold at least two entries. pa[0] replaces the component description and pa[1]
    /// replaces the run input's description.
    /// </summary>
    public void UpdateParam(List<string> pa)
    {
        base.Description = pa[0];
        base.Params.Input[0].Description = pa[1];
    }

    protected override Bitmap Icon => BriviMex.Properties.Resources.Utewtglm8V();

    /// <summary>
    /// The help text is the current description with the explanation in Messages[2] appended.
    /// </summary>
    protected override string HelpDescription => base.Description + Messages[2];

    public override GH_Exposure Exposure => GH_Exposure.senary;

    /// <summary>
    /// The Guid is parsed from a resource string on every access. AddedToDocument compares against
    /// this same value to detect copies.
    /// </summary>
    public override Guid ComponentGuid => new Guid((string)GetStringResource(27114));

    internal static void InitStaticResources()
    {
        RuntimeBootstrap.Instance.ztpYUp5zhj1Lk();
    }

    /// <summary>
    /// Returns the entry for the given token from StringTable.Default. Callers cast the result to
    /// string.
    /// </summary>
    internal static object GetStringResource(int token)
    {
        return StringTable.Default.p3FUn4AA20(token);
    }
}
