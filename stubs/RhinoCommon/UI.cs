// Stand-in for Rhino's Rhino.UI: panels are only an open/closed state per panel id (the object
// properties panel starts open); Dialogs.ShowCheckListBox shows a plain WinForms dialog with a
// CheckedListBox and returns the checked states, or null when it is cancelled.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Rhino.UI
{
    public static class PanelIds
    {
        // The stand-in's own fixed id for the object properties panel.
        public static Guid ObjectProperties => new Guid("a1b2c3d4-0000-4000-8000-0000000000a1");
    }

    public static class Panels
    {
        static readonly HashSet<Guid> s_open = new HashSet<Guid> { PanelIds.ObjectProperties };

        public static bool IsPanelVisible(Guid panelId) => s_open.Contains(panelId);
        public static void OpenPanel(Guid panelId) => s_open.Add(panelId);
        public static void ClosePanel(Guid panelId) => s_open.Remove(panelId);
    }

    public static class Dialogs
    {
        /// <summary>One check box per item (its ToString), prefilled from checkState; null on Cancel.</summary>
        public static bool[] ShowCheckListBox(string title, string message, IList items, IList<bool> checkState)
        {
            if (items == null) return null;
            using (var form = new Form())
            using (var list = new CheckedListBox())
            {
                form.Text = title ?? "";
                form.FormBorderStyle = FormBorderStyle.FixedDialog;
                form.StartPosition = FormStartPosition.CenterScreen;
                form.MinimizeBox = form.MaximizeBox = false;
                form.ClientSize = new Size(320, 360);
                var label = new Label { Text = message ?? "", Dock = DockStyle.Top, Height = 36, Padding = new Padding(6) };
                list.Dock = DockStyle.Fill;
                list.CheckOnClick = true;
                for (int i = 0; i < items.Count; i++)
                    list.Items.Add(items[i]?.ToString() ?? "", checkState != null && i < checkState.Count && checkState[i]);
                var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Width = 80 };
                var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Width = 80 };
                var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36, FlowDirection = FlowDirection.RightToLeft };
                buttons.Controls.Add(cancel);
                buttons.Controls.Add(ok);
                form.Controls.Add(list);
                form.Controls.Add(label);
                form.Controls.Add(buttons);
                form.AcceptButton = ok;
                form.CancelButton = cancel;
                if (form.ShowDialog() != DialogResult.OK) return null;
                return Enumerable.Range(0, list.Items.Count).Select(list.GetItemChecked).ToArray();
            }
        }
    }
}
