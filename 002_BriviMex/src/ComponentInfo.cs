/*
 * Reports, for each object selected on the Grasshopper canvas, where its code comes from. The
 * lookup has two routes. External files, and filtered cluster or script types outside the
 * "Lanlalor"/"Command" category, are matched by file name against the .gha files known at load
 * time. Every other object is matched by assembly to a loaded library, and its namespace and type
 * name are added. SolveInstance writes three index-aligned trees, one entry per selected object.
 * While the boolean input is true it reschedules itself, so the outputs follow later selection
 * changes. AddedToDocument lets only one copy stay in a document.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Lanlalor;
using Lanlalor.Data;
using BriviMex.Properties;
using System.Windows.Forms;

namespace BriviMex
{
    public partial class ComponentInfo : GH_Component, ILanlalorUpdataInterface
    {
        /// <summary>
        /// The component description comes from ParamDescriptions[0]; UpdateParam can replace it
        /// later.
        /// </summary>
        public ComponentInfo() : base("ComponentInfo", "Info", ParamDescriptions[0], "Lanlalor", "Command")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {            
            // Defaults to true, so a freshly placed component starts its refresh loop without any
            // wired input.
            pManager.AddBooleanParameter("WriteInfo",
                "Write", ParamDescriptions[1], GH_ParamAccess.item, true);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Names", "Name", ParamDescriptions[2], GH_ParamAccess.tree);
            pManager.AddTextParameter("Descriptions", "Description", ParamDescriptions[3], GH_ParamAccess.tree);
            pManager.AddTextParameter("Identity", "ID", ParamDescriptions[4], GH_ParamAccess.tree);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // If reading the input fails, the method returns before the rescheduling at the end,
            // which stops the refresh loop.
            bool run = true;

            if (!DA.GetData(0, ref run))
            {
                return;
            }

            GH_Document doc = OnPingDocument();
            if (doc is not null)
            {
                List<IGH_DocumentObject> selected = doc.SelectedObjects();
                int objCount = selected.Count;

                if (objCount > 0)
                {
                    // Capacity equals the selection count; every branch below adds exactly one
                    // single-element list to each of the three lists, so entry i of every output
                    // belongs to selected object i.
                    List<List<string>> names = new List<List<string>>(objCount);
                    List<List<string>> descriptions = new List<List<string>>(objCount);
                    List<List<string>> idPath = new List<List<string>>(objCount);

                    try
                    {
                        foreach (IGH_DocumentObject obj in selected)
                        {
                            Type type = obj.GetType();
                            string location = string.Empty;

                            // External-file objects are recognised by their full type name string
                            // rather than by a compile-time type.
                            if (type.FullName == "Grasshopper.GH_ExternalFile")
                            {//get the file's location
                                // Null characters are stripped from both the .gha file name and
                                // the object name before comparing; FirstOrDefault yields null
                                // when no file matches, and that null becomes the entry.
                                location = GhaFiles.Where(i =>
                                    LanlalorString.DeleteNullChar(Path.GetFileNameWithoutExtension(i)) ==
                                        LanlalorString.DeleteNullChar(obj.Name)).FirstOrDefault();

                                names.Add(new List<string> { location });
                                descriptions.Add(new List<string> { null });
                                idPath.Add(new List<string> { null });
                                continue;
                            }

                            // A match here is by short type name only, so any type with one of
                            // these names is treated the same, whatever its namespace.
                            bool customObj = TypeNameFilters.Contains(type.Name);

                            if (customObj)
                            {
                                // Objects of type names in TypeNameFilters in the "Lanlalor" / "Command"
                                // category fall through to the assembly lookup below instead of
                                // the file-name lookup.
                                bool ownCategory = obj.Category == "Lanlalor" && obj.SubCategory == "Command";

                                if (!ownCategory)
                                {//get the gha's location
                                    location = GhaFiles.Where(i =>
                                        LanlalorString.DeleteNullChar(Path.GetFileNameWithoutExtension(i)) ==
                                            LanlalorString.DeleteNullChar(obj.Name)).FirstOrDefault();

                                    names.Add(new List<string> { location });
                                    descriptions.Add(new List<string> { null });
                                    idPath.Add(new List<string> { null });
                                    continue;
                                }
                            }

                            //get the dll's location
                            location = Libraries
                                .Where(i => i.Assembly.FullName == type.Assembly.FullName)
                                .Select(i => i.Location)
                                .FirstOrDefault();

                            // Here location holds the path of the loaded library whose assembly
                            // full name equals that of the object's type, or null when no library
                            // matches.
                            names.Add(new List<string> { location });
                            descriptions.Add(new List<string> { type.Namespace });
                            idPath.Add(new List<string> { type.Name });
                        }

                        DA.SetDataTree(0, LanlalorDataTree.ListToTree(names));
                        DA.SetDataTree(1, LanlalorDataTree.ListToTree(descriptions));
                        DA.SetDataTree(2, LanlalorDataTree.ListToTree(idPath));
                    }
                    catch (Exception)
                    {
                        // Any exception inside the loop or during tree conversion discards all
                        // partial results, and all three outputs are set to empty structures
                        // together.
                        DA.SetDataTree(0, new GH_Structure<IGH_Goo>());
                        DA.SetDataTree(1, new GH_Structure<IGH_Goo>());
                        DA.SetDataTree(2, new GH_Structure<IGH_Goo>());
                    }
                }
            }

            if (run && doc is not null)
            {                    
                // The callback runs before the scheduled solution, about 10 ms later, and expires
                // this component so that it is solved again.
                doc.ScheduleSolution(10, OnSolutionScheduled);
            }
        }

        private void OnSolutionScheduled(GH_Document doc)
        {
            // Passing false only marks the component expired, because the already scheduled
            // solution will recompute it.
            ExpireSolution(false);
        }

        public override void AddedToDocument(GH_Document document)
        {
            // Searches the document by this component's Name, then confirms a true duplicate by
            // ComponentGuid, because other objects may share the name.
            List<IGH_DocumentObject> comp = OnPingDocument().FindObjects(new List<string> { Name }, 2);
            foreach (IGH_DocumentObject obj in comp)
            {
                // A different InstanceGuid with the same ComponentGuid means another copy is
                // already present, so the newly added one is removed.
                if (obj.ComponentGuid == this.ComponentGuid && obj.InstanceGuid != this.InstanceGuid)
                {
                    MessageBox.Show(Messages[5]);
                    Grasshopper.Instances.ActiveCanvas.Document.RemoveObject(this, false);
                    break;
                }
            }
            base.AddedToDocument(document);
        }

        public void UpdateParam(List<string> pa)
        {
            // The list pa must hold at least five strings, in the same index order as
            // ParamDescriptions: component, input, then the three outputs.
            Description = pa[0];

            Params.Input[0].Description = pa[1];

            Params.Output[0].Description = pa[2];

            Params.Output[1].Description = pa[3];

            Params.Output[2].Description = pa[4];
        }

        #region getter-setter methods

        /// <summary>
        /// The senary exposure places the component in the sixth group of its toolbar panel.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.senary;


        protected override Bitmap Icon => BriviMex.Properties.Resources.info;

        /// <summary>
        /// This fixed GUID identifies the component type in saved documents and in the duplicate
        /// check in AddedToDocument.
        /// </summary>
        public override Guid ComponentGuid => new Guid("1cefb225-d3d1-438d-9ce6-72c341b11600");
        #endregion

        #region class
        /// <summary>
        /// Static fields are initialised once per type load; this field holds the component
        /// server's own list object, not a copy.
        /// </summary>
        static public List<GH_AssemblyInfo> Libraries = Grasshopper.Instances.ComponentServer.Libraries;

        static public List<string> FileExtensions = new List<string> { ".cs", ".cmp", ".txt", ".gaa", ".ghdoc", ".properties" };

        /// <summary>
        /// The .gha paths are gathered once at type initialisation; the suffix test compares the
        /// last four characters exactly, so a path ending in ".GHA" is not included.
        /// </summary>
        static public List<string> GhaFiles =
                GH_ComponentServer.ExternalFiles(true, true).Select(o => o.FilePath).Where(o => o.Substring(o.Length - 4, 4) == ".gha").ToList();


        static public List<string> ParamDescriptions = new List<string> { "再版说明", "The link of Video tutorial", "Set command", "Set command", "Run Console", "图标辨析" };

        /// <summary>
        /// Type names of objects that come from a file rather than from a loaded library (clusters and
        /// script components); their location is looked up by name among the .gha files.
        /// </summary>
        static public List<string> TypeNameFilters = new List<string> { "GH_Cluster", "ZuiPythonComponent", "Component_CSNET_Script", "Component_VBNET_Script" };

        /// <summary>
        /// Same layout as ParamDescriptions; [5] is the warning shown when a second copy is added.
        /// </summary>
        static public List<string> Messages = new List<string>
        {
            "Outputs the library location, namespace and type name of the selected canvas objects",
            "Keep refreshing while true",
            "Library location of each selected object",
            "Namespace of each selected object",
            "Type name of each selected object",
            "Only one ComponentInfo is allowed in a document; this copy is removed.",
        };

        #endregion
    }
}
