/*
 * Checks that loading the plug-in leaves a settings file next to the assembly and adds a five-item
 * menu and five shortcut items.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Grasshopper;
using Grasshopper.GUI;
using Xunit;

namespace BriviMex.Tests
{
    public class PlugInTests
    {
        [Fact]
        public void LoadingWritesTheSettingsFileAndAddsTheMenu()
        {
            var info = Host.PlugIn;
            // Path.GetFileName(info.Location) must be 17 characters long, so cutting 17 characters
            // from the end leaves the folder with its trailing separator and the lookup can be
            // appended directly.
            Assert.Equal(17, Path.GetFileName(info.Location).Length);
            var folder = info.Location.Substring(0, info.Location.Length - 17);
            var settings = folder + StringTable.Default.p3FUn4AA20(46818);
            Assert.True(File.Exists(settings));

            var menu = Instances.DocumentEditor.MainMenuStrip.Items.OfType<ToolStripMenuItem>()
                .Single(i => i.Text == StringTable.Default.p3FUn4AA20(48));
            Assert.Equal(5, menu.DropDownItems.Count);
            // Restart in the menu tests removes its priority's handler, so this count stays at
            // five after those tests run.
            Assert.Equal(5, GH_DocumentEditor.CollectShortcutMenuItems().Count);
        }
    }
}
