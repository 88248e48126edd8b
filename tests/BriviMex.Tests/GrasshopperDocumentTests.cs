/*
 * Tests the two components that read the Grasshopper document. ComponentInfo reports the plug-in
 * file, assembly name and component name of the selected object, and BifocalsPlus renames groups
 * that hold a single object. Each test starts from fresh documents through Host, builds groups
 * around solved components with the Group helper, and uses a nested component whose name matches
 * the plug-in file to cover file-backed objects.
 */
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using Xunit;

namespace BriviMex.Tests
{
    /// <summary>The components that read the Grasshopper document: ComponentInfo and BifocalsPlus.</summary>
    public class GrasshopperDocumentTests
    {
        /// <summary>
        /// Adds a group nicknamed 'group' that holds the given objects by instance id, so any
        /// rename shows up as a changed nickname.
        /// </summary>
        static GH_Group Group(params IGH_DocumentObject[] objects)
        {
            var group = new GH_Group { NickName = "group" };
            foreach (var o in objects) group.AddObject(o.InstanceGuid);
            Host.Document.AddObject(group, false);
            return group;
        }

        /// <summary>Stands for a cluster: its type name is one of the file-backed kinds, its name a plug-in file's.</summary>
        public class GH_Cluster : GH_Component
        {
            /// <summary>
            /// Its name is the plug-in file name without extension, which is how ComponentInfo
            /// matches it to the plug-in's file.
            /// </summary>
            public GH_Cluster() : base("BriviMexGH2.0", "Cluster", "", "Params", "Util") { }
            protected override void RegisterInputParams(GH_InputParamManager pManager) { }
            protected override void RegisterOutputParams(GH_OutputParamManager pManager) { }
            protected override void SolveInstance(IGH_DataAccess DA) { }
            public override System.Guid ComponentGuid => new System.Guid("0b5b2c9e-6f0e-4f57-b2a8-3c8f6b0e1d21");
        }

        [Fact]
        public void ComponentInfoDescribesTheSelectionAndFollowsIt()
        {
            Host.NewDocuments();
            var pick = Host.Solve("PickNumber", "a1");
            pick.Attributes.Selected = true;
            var info = Host.Solve("ComponentInfo");
            Assert.Equal(new[] { Host.PlugIn.Location }, Host.Out(info, 0));
            Assert.Equal(new[] { "BriviMex" }, Host.Out(info, 1));
            // Outputs in order: the plug-in file location, the assembly name, and the selected
            // component's name.
            Assert.Equal(new[] { "PickNumber" }, Host.Out(info, 2));

            // While WriteInfo is true it solves again on schedule and follows the selection.
            pick.Attributes.Selected = false;
            info.Attributes.Selected = true;
            Assert.True(Host.Document.RunScheduledSolution());
            // After the scheduled solution, only the newly selected ComponentInfo is described.
            Assert.Equal(new[] { "ComponentInfo" }, Host.Out(info, 2));
        }

        [Fact]
        public void ComponentInfoFindsFileBackedObjectsAmongThePlugInFiles()
        {
            Host.NewDocuments();
            var cluster = new GH_Cluster();
            Host.Document.AddObject(cluster, false);
            cluster.Attributes.Selected = true;
            var info = Host.Solve("ComponentInfo", "false");
            Assert.Equal(new[] { Host.PlugIn.Location }, Host.Out(info, 0));
            // With input false no solution is scheduled, yet the selected object is still found in
            // the plug-in's file.
            Assert.False(Host.Document.HasScheduledSolution);
        }

        [Fact]
        public void ComponentInfoAndBifocalsPlusAllowOneCopyPerDocument()
        {
            Host.NewDocuments();
            foreach (var name in new[] { "ComponentInfo", "BifocalsPlus" })
            {
                Host.Solve(name, "false");
                // Adding a second copy shows exactly one window, a message box, and the copy is
                // not kept in the document.
                var shown = PlugInMenuTests.Answer(() => Host.Solve(name, "false"), s => true);
                Assert.Contains("MessageBox", Assert.Single(shown).GetType().Name);
                Assert.Single(Host.Document.Objects.Where(o => o.GetType().Name == name));
            }
        }

        [Fact]
        public void BifocalsPlusNamesSingleObjectGroupsAfterTheirFileAndUndoesItWhenRemoved()
        {
            Host.NewDocuments();
            var pick = Host.Solve("PickNumber", "a1");
            // Sources[0] of the first input is the panel that Solve connected, a Grasshopper
            // object.
            var panel = pick.Params.Input[0].Sources[0];
            GH_Group single = Group(pick), own = Group(panel), pair = Group(pick, panel);

            var bifocals = Host.Solve("BifocalsPlus");
            // A single-member group is renamed to the file name, then the text at that table
            // number, then the component name.
            Assert.Equal("BriviMexGH2.0.gha" + StringTable.Default.p3FUn4AA20(27072) + "PickNumber", single.NickName);
            // Grasshopper's own objects come from no loaded plug-in file: the bare name; groups of two keep theirs.
            Assert.Equal(panel.Name, own.NickName);
            Assert.Equal("group", pair.NickName);

            Host.Document.RemoveObject(bifocals, false);
            // Removing BifocalsPlus leaves the bare component name, not the earlier 'group'.
            Assert.Equal("PickNumber", single.NickName);
        }

        [Fact]
        public void BifocalsPlusWatchesItselfOnceAndSolvesWhenRenamed()
        {
            Host.NewDocuments();
            var bifocals = Host.Solve("BifocalsPlus", "false");
            Host.Document.NewSolution(true);
            Host.Document.NewSolution(true);
            // Reads the private event field to count its handlers; two solutions must not add a
            // second handler.
            var watchers = (System.Delegate)typeof(GH_DocumentObject).GetField("SolutionExpired", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(bifocals);
            Assert.Single(watchers.GetInvocationList());

            var pick = Host.Solve("PickNumber", "a1");
            GH_Group single = Group(pick);
            bifocals.NickName = "Labels";
            Host.Resolve(bifocals);
            // Renaming triggers a solution without any message, and the group keeps a prefix
            // before PickNumber.
            Assert.Equal(GH_RuntimeMessageLevel.Blank, bifocals.RuntimeMessageLevel);
            Assert.EndsWith("PickNumber", single.NickName);
            Assert.NotEqual("PickNumber", single.NickName);
        }
    }
}
