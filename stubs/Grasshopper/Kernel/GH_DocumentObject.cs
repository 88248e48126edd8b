// Stand-in for Grasshopper: document objects. They carry their description, attributes, a value table
// (GetValue/SetValue, written and read through GH_IO) and the context-menu helpers, which build real
// ToolStripMenuItems.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GH_IO.Serialization;
using Grasshopper.GUI;
using Grasshopper.Kernel.Attributes;

namespace Grasshopper.Kernel
{
    public interface IGH_InstanceDescription
    {
        string Name { get; set; }
        string NickName { get; set; }
        string Description { get; set; }
        string Category { get; set; }
        string SubCategory { get; set; }
        Guid InstanceGuid { get; }
    }

    public class GH_InstanceDescription : IGH_InstanceDescription
    {
        public GH_InstanceDescription() { }
        public GH_InstanceDescription(string name, string nickname, string description, string category, string subcategory)
        {
            Name = name; NickName = nickname; Description = description; Category = category; SubCategory = subcategory;
        }
        public virtual string Name { get; set; }
        public virtual string NickName { get; set; }
        public virtual string Description { get; set; }
        public virtual string Category { get; set; }
        public virtual string SubCategory { get; set; }
        public Guid InstanceGuid { get; private set; } = Guid.NewGuid();
        public void NewInstanceGuid() => InstanceGuid = Guid.NewGuid();
        public void NewInstanceGuid(Guid id) => InstanceGuid = id;
    }

    public interface IGH_DocumentObject : IGH_InstanceDescription
    {
        Guid ComponentGuid { get; }
        IGH_Attributes Attributes { get; set; }
        GH_Exposure Exposure { get; }
        Bitmap Icon_24x24 { get; }
        GH_Document OnPingDocument();
        void ExpireSolution(bool recompute);
        void CreateAttributes();
        bool AppendMenuItems(ToolStripDropDown menu);
        void AddedToDocument(GH_Document document);
        void RemovedFromDocument(GH_Document document);
        bool Write(GH_IWriter writer);
        bool Read(GH_IReader reader);
        event GH_SolutionExpiredEventHandler SolutionExpired;
    }

    public delegate void GH_SolutionExpiredEventHandler(IGH_DocumentObject sender, GH_SolutionExpiredEventArgs e);

    public abstract class GH_DocumentObject : GH_InstanceDescription, IGH_DocumentObject
    {
        internal GH_Document m_document;
        private readonly SortedDictionary<string, object> m_values = new SortedDictionary<string, object>();
        private IGH_Attributes m_attributes;

        protected GH_DocumentObject() { }
        protected GH_DocumentObject(string name, string nickname, string description, string category, string subcategory)
            : base(name, nickname, description, category, subcategory) { }

        public abstract Guid ComponentGuid { get; }
        public virtual GH_Exposure Exposure => GH_Exposure.primary;
        protected virtual Bitmap Icon => null;
        public Bitmap Icon_24x24 => Icon;
        protected virtual string HelpDescription => Description;
        /// <summary>The component's help text, as its help window would show it.</summary>
        public string HelpText => HelpDescription;

        public IGH_Attributes Attributes
        {
            get { if (m_attributes == null) CreateAttributes(); return m_attributes; }
            set { m_attributes = value; }
        }
        public abstract void CreateAttributes();

        public virtual GH_Document OnPingDocument() => m_document;
        public virtual void AddedToDocument(GH_Document document) { }
        public virtual void RemovedFromDocument(GH_Document document) { }
        public virtual void ExpireSolution(bool recompute)
        {
            ExpireDownStreamObjects();
            if (recompute) OnPingDocument()?.NewSolution(false);
        }
        public virtual void ExpireDownStreamObjects() { }
        public virtual void ExpirePreview(bool redraw) { }
        public GH_UndoRecord RecordUndoEvent(string name) => new GH_UndoRecord(name);
        public event GH_SolutionExpiredEventHandler SolutionExpired;
        internal void RaiseSolutionExpired() => SolutionExpired?.Invoke(this, new GH_SolutionExpiredEventArgs(this));

        #region value table
        public T GetValue<T>(string name, T @default)
        {
            if (m_values.TryGetValue(name, out var v) && v is T t) return t;
            return @default;
        }
        public bool GetValue(string name, bool @default) => GetValue<bool>(name, @default);
        public int GetValue(string name, int @default) => GetValue<int>(name, @default);
        public double GetValue(string name, double @default) => GetValue<double>(name, @default);
        public string GetValue(string name, string @default) => GetValue<string>(name, @default);

        public void SetValue(string name, bool value) => SetAny(name, value);
        public void SetValue(string name, int value) => SetAny(name, value);
        public void SetValue(string name, double value) => SetAny(name, value);
        public void SetValue(string name, string value) => SetAny(name, value);
        private void SetAny(string name, object value)
        {
            if (m_values.TryGetValue(name, out var old) && Equals(old, value)) return;
            m_values[name] = value;
            ValuesChanged();
        }
        protected virtual void ValuesChanged() { }

        public virtual bool Write(GH_IWriter writer)
        {
            writer.SetString("Name", Name);
            writer.SetString("NickName", NickName);
            writer.SetGuid("InstanceGuid", InstanceGuid);
            var values = writer.CreateChunk("ValueTable");
            foreach (var kv in m_values)
            {
                switch (kv.Value)
                {
                    case bool b: values.SetBoolean(kv.Key, b); break;
                    case int i: values.SetInt32(kv.Key, i); break;
                    case double d: values.SetDouble(kv.Key, d); break;
                    case string s: values.SetString(kv.Key, s); break;
                }
            }
            return true;
        }

        public virtual bool Read(GH_IReader reader)
        {
            if (reader.ItemExists("NickName")) NickName = reader.GetString("NickName");
            if (reader.ItemExists("InstanceGuid")) NewInstanceGuid(reader.GetGuid("InstanceGuid"));
            var values = reader.FindChunk("ValueTable");
            if (values != null)
            {
                m_values.Clear();
                foreach (var item in values.Items) m_values[item.Name] = item.Value;
            }
            return true;
        }
        #endregion

        #region menus
        public virtual bool AppendMenuItems(ToolStripDropDown menu)
        {
            AppendAdditionalMenuItems(menu);
            return true;
        }
        public virtual void AppendAdditionalMenuItems(ToolStripDropDown menu) { }

        public static ToolStripMenuItem Menu_AppendItem(ToolStripDropDown menu, string text) => Menu_AppendItem(menu, text, null, null, true, false);
        public static ToolStripMenuItem Menu_AppendItem(ToolStripDropDown menu, string text, EventHandler click) => Menu_AppendItem(menu, text, click, null, true, false);
        public static ToolStripMenuItem Menu_AppendItem(ToolStripDropDown menu, string text, EventHandler click, bool enabled) => Menu_AppendItem(menu, text, click, null, enabled, false);
        public static ToolStripMenuItem Menu_AppendItem(ToolStripDropDown menu, string text, EventHandler click, bool enabled, bool @checked) => Menu_AppendItem(menu, text, click, null, enabled, @checked);
        public static ToolStripMenuItem Menu_AppendItem(ToolStripDropDown menu, string text, EventHandler click, Image icon) => Menu_AppendItem(menu, text, click, icon, true, false);
        public static ToolStripMenuItem Menu_AppendItem(ToolStripDropDown menu, string text, EventHandler click, Image icon, object tag) => Menu_AppendItem(menu, text, click, icon, true, false);
        public static ToolStripMenuItem Menu_AppendItem(ToolStripDropDown menu, string text, EventHandler click, Image icon, bool enabled, bool @checked)
        {
            var item = new ToolStripMenuItem(text) { Image = icon, Enabled = enabled, Checked = @checked };
            if (click != null) item.Click += click;
            menu?.Items.Add(item);
            return item;
        }
        public static ToolStripSeparator Menu_AppendSeparator(ToolStripDropDown menu)
        {
            var sep = new ToolStripSeparator();
            menu.Items.Add(sep);
            return sep;
        }
        public static GH_MenuTextBox Menu_AppendTextItem(ToolStripDropDown menu, string text, GH_MenuTextBox.KeyDownEventHandler keydown, GH_MenuTextBox.TextChangedEventHandler textchanged, bool enabled)
            => Menu_AppendTextItem(menu, text, keydown, textchanged, enabled, -1, true);
        public static GH_MenuTextBox Menu_AppendTextItem(ToolStripDropDown menu, string text, GH_MenuTextBox.KeyDownEventHandler keydown, GH_MenuTextBox.TextChangedEventHandler textchanged, bool enabled, int width, bool lockOnFocus)
        {
            var box = new GH_MenuTextBox(menu, text, lockOnFocus);
            box.TextBoxItem.Enabled = enabled;
            if (keydown != null) box.KeyDown += keydown;
            if (textchanged != null) box.TextChanged += textchanged;
            return box;
        }
        #endregion
    }

    public class GH_UndoRecord
    {
        public GH_UndoRecord(string name) { Name = name; }
        public string Name { get; }
    }

    public class GH_SolutionExpiredEventArgs : EventArgs
    {
        public GH_SolutionExpiredEventArgs(IGH_DocumentObject sender) { Sender = sender; }
        public IGH_DocumentObject Sender { get; }
    }

    public class GH_RuntimeMessage
    {
        public GH_RuntimeMessage(GH_RuntimeMessageLevel level, string text) { Level = level; Text = text; }
        public GH_RuntimeMessageLevel Level { get; }
        public string Text { get; }
        public override string ToString() => Level + ": " + Text;
    }

    public interface IGH_ActiveObject : IGH_DocumentObject
    {
        bool Locked { get; set; }
        GH_SolutionPhase Phase { get; set; }
        GH_RuntimeMessageLevel RuntimeMessageLevel { get; }
        IList<string> RuntimeMessages(GH_RuntimeMessageLevel level);
        void AddRuntimeMessage(GH_RuntimeMessageLevel level, string text);
        void ClearData();
        void ComputeData();
    }

    /// <summary>Objects that take part in solutions: parameters and components.</summary>
    public abstract class GH_ActiveObject : GH_DocumentObject, IGH_ActiveObject
    {
        private readonly List<GH_RuntimeMessage> m_messages = new List<GH_RuntimeMessage>();

        protected GH_ActiveObject() { }
        protected GH_ActiveObject(string name, string nickname, string description, string category, string subcategory)
            : base(name, nickname, description, category, subcategory) { }

        public bool Locked { get; set; }
        public GH_SolutionPhase Phase { get; set; } = GH_SolutionPhase.Blank;
        public GH_IconDisplayMode IconDisplayMode { get; set; }
        internal Bitmap m_iconOverride;
        public void SetIconOverride(Bitmap icon) => m_iconOverride = icon;

        public IList<GH_RuntimeMessage> Messages => m_messages;
        public GH_RuntimeMessageLevel RuntimeMessageLevel => m_messages.Count == 0 ? GH_RuntimeMessageLevel.Blank : m_messages.Max(m => m.Level);
        public IList<string> RuntimeMessages(GH_RuntimeMessageLevel level) => m_messages.Where(m => m.Level == level).Select(m => m.Text).ToList();
        public virtual void AddRuntimeMessage(GH_RuntimeMessageLevel level, string text) => m_messages.Add(new GH_RuntimeMessage(level, text));
        public virtual void ClearRuntimeMessages() => m_messages.Clear();
        public virtual void ClearData() { ClearRuntimeMessages(); Phase = GH_SolutionPhase.Blank; }
        public abstract void ComputeData();

        public override void ExpireSolution(bool recompute)
        {
            ClearData();
            RaiseSolutionExpired();
            base.ExpireSolution(recompute);
        }
    }
}
