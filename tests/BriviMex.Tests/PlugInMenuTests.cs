/*
 * Tests for the plug-in's main-menu items, which click the items on a live editor as a person
 * would and check what each click leaves behind. The test for the item whose check state follows
 * DataInteractionClass.Display flips it, then uses Restart to load a fresh priority into a new
 * editor, to show that the choice survives a new start. Answer keeps modal windows from blocking a
 * click: it closes each one it finds and returns them, so a test can count or inspect them.
 * PriorityAnswering builds a priority whose save-path step returns a path chosen by the test.
 * Every test that changes global editor or language state restores it in a finally block, so tests
 * that run later see the state they expect.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Reflection.Emit;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Grasshopper;
using Grasshopper.GUI;
using Grasshopper.Kernel;
using Xunit;

namespace BriviMex.Tests
{
    /// <summary>The plug-in menu's five items, clicked on the editor's main menu as a person would.</summary>
    public class PlugInMenuTests
    {
        /// <summary>
        /// Fetches text by its number from StringTable.Default, so menu texts are matched against
        /// the same lookups the plug-in uses rather than against literal text.
        /// </summary>
        static string T(int id) => StringTable.Default.p3FUn4AA20(id);

        /// <summary>The plug-in menu item with this text id on the editor's main menu strip.</summary>
        static ToolStripMenuItem Item(GH_DocumentEditor editor, int textId) =>
            editor.MainMenuStrip.Items.OfType<ToolStripMenuItem>().Single(i => i.Text == T(48))
                .DropDownItems.OfType<ToolStripMenuItem>().Single(i => i.Text == T(textId));

        /// <summary>A new start of the plug-in: this priority is loaded and a new editor's canvas is created, so
        /// its CanvasCreated handlers read the settings file and add the menu. Afterwards the first editor is back.</summary>
        static void Restart(GH_AssemblyPriority priority, Action<GH_DocumentEditor> check)
        {
            var old = Instances.DocumentEditor;
            var editor = new GH_DocumentEditor();
            // The new editor shows the document the test prepared, so actions clicked inside check
            // work on those objects; the Package test relies on this to find its two components in
            // the saved file.
            editor.Canvas.Document = old.Canvas.Document;
            Instances.DocumentEditor = editor;
            try
            {
                // PriorityLoad comes before the canvas event so that its CanvasCreated handlers
                // are registered by the time the event fires.
                priority.PriorityLoad();
                Instances.OnCanvasCreated(editor.Canvas);
                check(editor);
            }
            finally
            {
                var handler = typeof(BriviMexAssemblyPriority).GetMethod("OnAggregateShortcutMenuItems", BindingFlags.NonPublic | BindingFlags.Instance);
                // Delegate removal matches on target and method, so this removes only the
                // subscription made by this priority instance and leaves the handler of the first
                // load in place.
                GH_DocumentEditor.AggregateShortcutMenuItems -= (EventHandler<GH_MenuShortcutEventArgs>)Delegate.CreateDelegate(typeof(EventHandler<GH_MenuShortcutEventArgs>), priority, handler);
                // Restoring the first editor and its canvas means later tests that read
                // Instances.DocumentEditor or ActiveCanvas find the original ones, not the
                // disposed editor.
                Instances.DocumentEditor = old;
                Instances.ActiveCanvas = old.Canvas;
                editor.Dispose();
            }
        }

        /// <summary>The plug-in's priority with its save-path step (SelectSavePath, protected virtual) answered
        /// by the test. Built at run time: a compiled subclass of a .gha type would make xunit's discovery load
        /// the .gha by name before the host has loaded it, and Mono keeps that failed reference.</summary>
        static GH_AssemblyPriority PriorityAnswering(string savePath)
        {
            var type = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("Answers"), AssemblyBuilderAccess.Run)
                .DefineDynamicModule("Answers").DefineType("PriorityAnswering", TypeAttributes.Public, typeof(BriviMexAssemblyPriority));
            // Family, Virtual and HideBySig without NewSlot make this an override of the base
            // SelectSavePath, so the base code calls the emitted body.
            var il = type.DefineMethod("SelectSavePath", MethodAttributes.Family | MethodAttributes.Virtual | MethodAttributes.HideBySig, typeof(string), Type.EmptyTypes).GetILGenerator();
            // The emitted body loads the constant path and returns it, so the priority never opens
            // a file dialog.
            il.Emit(OpCodes.Ldstr, savePath);
            il.Emit(OpCodes.Ret);
            // The type declares no constructor, so it gets a public parameterless one that calls
            // the base constructor, and that is what Activator needs.
            return (GH_AssemblyPriority)Activator.CreateInstance(type.CreateType());
        }

        /// <summary>Runs the action and answers the modal windows it opens: a timer ticking in their modal loop
        /// notes each one and closes it, as a person clicking it away would. Waits until done holds.</summary>
        internal static List<Form> Answer(Action action, Func<List<Form>, bool> done)
        {
            var shown = new List<Form>();
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            // A Windows Forms timer ticks on the UI thread, and a modal dialog's own message loop
            // keeps that thread pumping, so it still fires while action is blocked inside
            // ShowDialog.
            timer.Tick += (s, e) =>
            {
                // ToList takes a copy first because Close changes Application.OpenForms during the
                // loop; the shown check keeps a form that has not finished closing from being
                // counted twice.
                foreach (var f in Application.OpenForms.Cast<Form>().Where(f => f.Modal && !shown.Contains(f)).ToList())
                {
                    shown.Add(f);
                    f.Close();
                }
            };
            timer.Start();
            action();
            // The loop pumps messages until done holds or twenty seconds pass, whichever comes
            // first; on timeout it returns whatever was noted, and the caller's assertions decide
            // the outcome.
            for (var until = DateTime.Now.AddSeconds(20); !done(shown) && DateTime.Now < until; Thread.Sleep(10))
                Application.DoEvents();
            timer.Stop();
            return shown;
        }

        /// <summary>A component joined to the language as DESIGN.md says: the active list comes from DisplayChinese
        /// and the constructor hands it to UpdateParam.</summary>
        public class LanguageJoined : GH_Component
        {
            static readonly List<string> English = new List<string> { "Joined", "Text" }, Chinese = new List<string> { "连接", "文字" };
            /// <summary>
            /// Field initialisers run before the constructor body, so active already holds the list
            /// picked under the setting in force when the component is created.
            /// </summary>
            readonly List<string> active = DataInteractionClass.DisplayChinese(English, Chinese);
            public LanguageJoined() : base("LanguageJoined", "LJ", "", "Lanlalor", "Text") { UpdateParam(active); }
            protected override void RegisterInputParams(GH_InputParamManager pManager) => pManager.AddTextParameter("T", "T", "", GH_ParamAccess.item);
            protected override void RegisterOutputParams(GH_OutputParamManager pManager) { }
            protected override void SolveInstance(IGH_DataAccess DA) { }
            /// <summary>
            /// pa[0] goes to the component's description and pa[1] to its single input's
            /// description; the input exists by then because the constructor completed without
            /// throwing in the test.
            /// </summary>
            public void UpdateParam(List<string> pa) { Description = pa[0]; Params.Input[0].Description = pa[1]; }
            /// <summary>
            /// A fixed guid gives every instance of this test component the same identity.
            /// </summary>
            public override Guid ComponentGuid => new Guid("5d0c7d4e-2a41-4c55-9a57-7f6f39b3e0a1");
        }

        [Fact]
        public void LanguageClickIsWrittenAndReadAtTheNextStart()
        {
            var item = Item(Instances.DocumentEditor, 45986);
            // The expected state after one click is the opposite of the current one, so the test
            // works whichever way the setting was left.
            bool chinese = !item.Checked;
            item.PerformClick();
            try
            {
                Assert.Equal(chinese, item.Checked);
                Assert.Equal(chinese, DataInteractionClass.Display);
                Assert.Equal(T(chinese ? 46020 : 46038), item.ToolTipText);
                // The other item's tooltip has to follow the same click, which shows the choice
                // reaches items beyond the one clicked.
                Assert.Equal(T(chinese ? 46704 : 46662), Item(Instances.DocumentEditor, 46662).ToolTipText);

                // Setting the in-memory value back to the opposite means the restart check passes
                // only if the new start reads the choice from the settings file.
                DataInteractionClass.DisChin(!chinese);
                Restart(new BriviMexAssemblyPriority(), editor =>
                {
                    Assert.Equal(chinese, Item(editor, 45986).Checked);
                    // A component created after the restart picks its description from the
                    // restored choice, for example "连接" when the choice is the Chinese one.
                    Assert.Equal(chinese ? "连接" : "Joined", new LanguageJoined().Description);
                });
            }
            finally { item.PerformClick(); }
            Assert.Equal(!chinese, DataInteractionClass.Display);
        }

        /// <summary>Issue 15: the five components whose active lists are static take the language when they are built.</summary>
        [Fact]
        public void LanguageReachesTheComponentsWithStaticLists()
        {
            var names = new[] { "AddGeometrys", "Bake_Block", "DeleteDupGeometry", "ExplodeText", "GetLayerObjects" };
            // Each call creates fresh components, so the descriptions show the setting in force at
            // that moment.
            string[] Descriptions() => names.Select(n => Example.Program.CreateComponent(Host.PlugIn, n).Description).ToArray();
            var before = Descriptions();
            var item = Item(Instances.DocumentEditor, 45986);
            item.PerformClick();
            // Zip pairs each new description with the old one by position; every one of the five
            // has to change, because a single unchanged component would fail.
            try { Assert.All(Descriptions().Zip(before, (now, then) => now != then), Assert.True); }
            finally { item.PerformClick(); }
        }

        [Fact]
        public void PackageSavesTheDocumentInItsFolderAndCopiesTheLibraries()
        {
            Host.NewDocuments();
            Host.Solve("PickNumber", "a1");
            Host.Solve("IsNumber", "2");
            // A fresh guid-named folder under the temp path keeps runs from colliding.
            var dir = Path.Combine(Path.GetTempPath(), "package-" + Guid.NewGuid().ToString("N"));
            var libraries = Path.Combine(dir, "model", T(55364));
            // The save path handed in is dir/model.gh, yet the document is opened later from
            // dir/model/model.gh, so the package step saves into a folder named after the file.
            Restart(PriorityAnswering(Path.Combine(dir, "model.gh")), editor =>
                Assert.Empty(Answer(() => Item(editor, 46170).PerformClick(), shown => shown.Count > 0 ||
                    File.Exists(Path.Combine(libraries, "BriviMexGH2.0.gha")) && File.Exists(Path.Combine(libraries, "Lanlalor.dll")))));
            // A short pause after the files appear, before the saved document is read from disk.
            Thread.Sleep(200);
            var saved = Instances.DocumentEditor.ScriptAccess_OpenDocument(Path.Combine(dir, "model", "model.gh"));
            // The names are sorted so the assertion does not depend on object order in the file;
            // both components solved before the restart must be in it.
            Assert.Equal(new[] { "Lanlalor-IsNumber", "PickNumber" }, saved.Objects.OfType<GH_Component>().Select(o => o.Name).OrderBy(n => n));
            Directory.Delete(dir, true);
        }

        [Fact]
        public void TemplateReadsItsHiddenArchiveIntoANewDocument()
        {
            Host.NewDocuments();
            var before = Instances.ActiveCanvas.Document;
            int count = Instances.DocumentServer.DocumentCount;
            Item(Instances.DocumentEditor, 46430).PerformClick();
            // The click has to add exactly one document and make it the active one.
            Assert.NotSame(before, Instances.ActiveCanvas.Document);
            Assert.Equal(count + 1, Instances.DocumentServer.DocumentCount);
            // The hidden template archives are placeholders: the new document stays empty.
            Assert.Empty(Instances.ActiveCanvas.Document.Objects);
            Assert.Equal(T(47216), Instances.DocumentEditor.Text);
        }

        [Fact]
        public void CheckUpdateClickEndsInItsErrorBoxForTheHiddenAddress()
        {
            // The wait ends at the first modal window, and the test expects exactly one.
            var shown = Answer(() => Item(Instances.DocumentEditor, 46540).PerformClick(), s => s.Count > 0);
            // The type's name is checked, so the test does not depend on the message box's exact
            // class.
            Assert.Contains("MessageBox", Assert.Single(shown).GetType().Name);
        }

        [Fact]
        public void CheckUpdateReadsThePageItsVersionAndLinks()
        {
            // Listening on port 0 lets the OS pick a free port; the listener is stopped again so
            // HttpListener can bind that port.
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            var url = $"http://127.0.0.1:{port}/";
            var listener = new HttpListener();
            listener.Prefixes.Add(url);
            listener.Start();
            var page = "<p>BriviMex 2.1.3</p><a href=\"http://127.0.0.1/BriviMex-2.1.3.zip\">zip</a><a href=\"http://127.0.0.1/BriviMex-2.1.3.rhi\">rhi</a>";
            // The background task answers one request with the page and then closes the response,
            // which is all GetHtmlData needs.
            Task.Run(() =>
            {
                var context = listener.GetContext();
                var bytes = Encoding.UTF8.GetBytes(page);
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            });
            try
            {
                var html = LanlalorCheckUpdate.GetHtmlData(url);
                Assert.Equal(page, html);
                // The pattern takes the first dotted triple in the page, here "2.1.3", which has
                // to be newer than the plug-in's own version.
                var version = LanlalorCheckUpdate.GetVersion(html, @"\d+\.\d+\.\d+");
                Assert.True(new Version(Host.PlugIn.Version).CompareTo(new Version(version)) < 0);
                Assert.Equal(new[] { "http://127.0.0.1/BriviMex-2.1.3.zip", "http://127.0.0.1/BriviMex-2.1.3.rhi" },
                    LanlalorCheckUpdate.GetDownloadLink(html, "http://[^\"]+"));
                // A page with no match gives an empty string rather than an exception.
                Assert.Equal("", LanlalorCheckUpdate.GetVersion("no version", @"\d+\.\d+\.\d+"));
            }
            finally { listener.Stop(); }
        }

        [Fact]
        public void AboutShowsTheLayoutOfTheChosenLanguage()
        {
            bool chinese = Item(Instances.DocumentEditor, 45986).Checked;
            var about = Assert.Single(Answer(() => Item(Instances.DocumentEditor, 46662).PerformClick(), s => s.Count > 0));
            Assert.Equal(T(48772), about.Text);
            // The chosen language decides the layout: one picture and two labels in one case, no
            // picture and one label in the other.
            Assert.Equal(chinese ? 1 : 0, about.Controls.OfType<PictureBox>().Count());
            Assert.Equal(chinese ? 2 : 1, about.Controls.OfType<System.Windows.Forms.Label>().Count());
        }
    }
}
