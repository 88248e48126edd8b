// Stand-in for Grasshopper: the document editor window (a Form with a MenuStrip and a canvas), the text
// box that menus can hold, and the shortcut-menu aggregation event.
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using GH_IO.Serialization;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;

namespace Grasshopper.GUI
{
    public class GH_MenuShortcutEventArgs : EventArgs
    {
        public List<ToolStripItem> Items { get; } = new List<ToolStripItem>();
        public void AppendItem(ToolStripItem item) => Items.Add(item);
    }

    public class GH_DocumentEditor : Form
    {
        public static event EventHandler<GH_MenuShortcutEventArgs> AggregateShortcutMenuItems;

        public GH_DocumentEditor()
        {
            Text = "Grasshopper";
            Width = 1000; Height = 700;
            MainMenuStrip = new MenuStrip();
            MainMenuStrip.Items.Add(new ToolStripMenuItem("File"));
            Canvas = new GH_Canvas { Dock = DockStyle.Fill };
            Controls.Add(Canvas);
            Controls.Add(MainMenuStrip);
        }

        public GH_Canvas Canvas { get; }

        /// <summary>The items plug-ins add to the canvas's shortcut menu.</summary>
        public static List<ToolStripItem> CollectShortcutMenuItems()
        {
            var e = new GH_MenuShortcutEventArgs();
            AggregateShortcutMenuItems?.Invoke(null, e);
            return e.Items;
        }

        /// <summary>Saves the canvas's document to a file, in the stand-in's own archive format.</summary>
        public bool ScriptAccess_SaveDocumentAs(string path)
        {
            var doc = Canvas.Document;
            if (doc == null) return false;
            var archive = new GH_Archive();
            if (!archive.AppendObject(doc, "Definition")) return false;
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            File.WriteAllBytes(path, archive.Serialize_Binary());
            doc.FilePath = path;
            return true;
        }

        public GH_Document ScriptAccess_OpenDocument(string path)
        {
            var archive = new GH_Archive();
            if (!archive.Deserialize_Binary(File.ReadAllBytes(path))) return null;
            var doc = Instances.DocumentServer.AddNewDocument();
            if (!archive.ExtractObject(doc, "Definition")) return null;
            doc.FilePath = path;
            Canvas.Document = doc;
            return doc;
        }
    }

    public class GH_MenuTextBox
    {
        public delegate void KeyDownEventHandler(GH_MenuTextBox sender, KeyEventArgs e);
        public delegate void TextChangedEventHandler(GH_MenuTextBox sender, string text);

        public event KeyDownEventHandler KeyDown;
        public event TextChangedEventHandler TextChanged;

        public GH_MenuTextBox(ToolStripDropDown menu, string text, bool lockOnFocus)
        {
            TextBoxItem = new ToolStripTextBox { Text = text ?? "" };
            TextBoxItem.TextChanged += (s, e) => TextChanged?.Invoke(this, TextBoxItem.Text);
            TextBoxItem.KeyDown += (s, e) => KeyDown?.Invoke(this, e);
            menu?.Items.Add(TextBoxItem);
        }

        public ToolStripTextBox TextBoxItem { get; }
        public string Text { get => TextBoxItem.Text; set => TextBoxItem.Text = value; }
    }
}

namespace Grasshopper
{
    public class GH_ExternalFile
    {
        public GH_ExternalFile(string path) { FilePath = path; }
        public string FilePath { get; }
    }
}
