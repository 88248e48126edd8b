using System.IO;
using System.Linq;
using System.Windows.Forms;
using Grasshopper;
using Grasshopper.Kernel;
using Xunit;

namespace BriviMex.Tests
{
    /// <summary>Issue 14: the example with the editor, and a typed value.</summary>
    public class ExampleTests
    {
        [Fact]
        public void EditorPrintsWhatWasDoneInItAfterItClosesAndNumbersReachAGenericInput()
        {
            Host.NewDocuments();
            // In the window: switch the component to grouping with its menu item, then close the window.
            var person = new Timer { Interval = 50 };
            person.Tick += (s, e) =>
            {
                person.Stop();
                Example.Program.ClickMenu(Host.Document.Objects.OfType<GH_Component>().Single(), "Delete Duplicates");
                Instances.DocumentEditor.Close();
            };
            person.Start();
            var w = new StringWriter();
            Example.Program.Run(new[] { "--editor", "DeleteDupData", "Number:1;2;1.0000001;3;2" }, w);
            var text = w.ToString();
            Assert.Contains("Message: DupGroup", text);
            // 1 and 1.0000001 are one group only as numbers (rounded to 6 decimals); as text they differ.
            Assert.Contains("    1\n    1\n", text);
        }
    }
}
