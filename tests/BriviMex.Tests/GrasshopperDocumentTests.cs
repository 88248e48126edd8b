using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using Xunit;

namespace BriviMex.Tests
{
    /// <summary>The components that read the Grasshopper document: ComponentInfo and BifocalsPlus.</summary>
    public class GrasshopperDocumentTests
    {
        static GH_Group Group(params IGH_DocumentObject[] objects)
        {
            var group = new GH_Group { NickName = "group" };
            foreach (var o in objects) group.AddObject(o.InstanceGuid);
            Host.Document.AddObject(group, false);
            return group;
        }

        [Fact]
        public void BifocalsPlusNamesSingleObjectGroupsAfterTheirFileAndUndoesItWhenRemoved()
        {
            Host.NewDocuments();
            var pick = Host.Solve("PickNumber", "a1");
            var panel = pick.Params.Input[0].Sources[0];
            GH_Group single = Group(pick), own = Group(panel), pair = Group(pick, panel);

            var bifocals = Host.Solve("BifocalsPlus");
            Assert.Equal("BriviMexGH2.0.gha" + StringTable.Default.p3FUn4AA20(27072) + "PickNumber", single.NickName);
            // Grasshopper's own objects come from no loaded plug-in file: the bare name; groups of two keep theirs.
            Assert.Equal(panel.Name, own.NickName);
            Assert.Equal("group", pair.NickName);

            Host.Document.RemoveObject(bifocals, false);
            Assert.Equal("PickNumber", single.NickName);
        }
    }
}
