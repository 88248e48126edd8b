/*
 * Drives the editor's canvas the way a person does, with clicks, right-clicks, pointer moves and
 * runs of the message loop, and then checks the Rhino document, the components' stored values,
 * their menus and the rendered pixels. Each test gets a document from Host.NewDocuments holding
 * two parallel lines. It places a component at a fixed pivot with Place and finds a button's
 * centre with Middle, which reads a private rectangle field through reflection. Pump lets queued
 * timer and paint work run before the asserts. Dispose closes any shortcut menu still open on the
 * shared canvas.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Grasshopper;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;
using Xunit;

namespace BriviMex.Tests
{
    /// <summary>Issue 13: the editor's canvas as a person uses it, with the mouse and the editor's timer.</summary>
    public class CanvasTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own document from
        /// Host.NewDocuments, holding its own two lines.
        /// </summary>
        readonly RhinoDoc doc = Host.NewDocuments();
        /// <summary>
        /// Ids of the two lines added in the constructor: A runs along y=0 and B along y=5, both
        /// from x=0 to x=10.
        /// </summary>
        readonly Guid A, B;

        public CanvasTests()
        {
            A = doc.Objects.AddLine(new Line(new Point3d(0, 0, 0), new Point3d(10, 0, 0)));
            B = doc.Objects.AddLine(new Line(new Point3d(0, 5, 0), new Point3d(10, 5, 0)));
        }

        /// <summary>
        /// Closes a shortcut menu that a test opened on the shared editor canvas; the
        /// null-conditional covers tests that opened none.
        /// </summary>
        public void Dispose() => Canvas.ContextMenuStrip?.Close();

        /// <summary>
        /// The main editor's canvas, shared by every test in the process, unlike the separate
        /// windows that two tests create.
        /// </summary>
        static GH_Canvas Canvas => Instances.DocumentEditor.Canvas;

        /// <summary>The component on the canvas, away from its panels, as the example places it.</summary>
        static GH_Component Place(string className, params string[] values)
        {
            var c = Host.Solve(className, values);
            // Every placed component gets the same pivot (400,300); PerformLayout then recomputes
            // the button rectangles that Middle reads, so the click points match the new position.
            c.Attributes.Pivot = new PointF(400, 300);
            c.Attributes.PerformLayout();
            return c;
        }

        /// <summary>The middle of one of the attributes' button rectangles.</summary>
        static PointF Middle(GH_Component c, string button)
        {
            // Reads the private RectangleF field by name through reflection; a wrong name makes
            // GetField return null, and the GetValue call then throws.
            var r = (RectangleF)c.Attributes.GetType().GetField(button, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(c.Attributes);
            // Centre of the rectangle, e.g. a rectangle at (10,20) sized 30×8 gives (25,24).
            return new PointF(r.X + r.Width / 2, r.Y + r.Height / 2);
        }

        /// <summary>Lets the editor's message loop run until the condition holds or a second has passed.</summary>
        static bool Pump(Func<bool> until)
        {
            // Wall-clock deadline one second ahead; each pass runs DoEvents so that timers and
            // paints queued on this thread can fire, then sleeps 5 ms.
            var end = DateTime.Now.AddSeconds(1);
            while (!until() && DateTime.Now < end) { Application.DoEvents(); Thread.Sleep(5); }
            // Checked once more after the loop, so a condition met in the last pass still returns
            // true; Pump(() => false) simply runs the loop for the full second.
            return until();
        }

        static Bitmap Screen()
        {
            // Renders the whole canvas into an off-screen bitmap of the canvas's size; the caller
            // owns the bitmap and disposes it.
            var bitmap = new Bitmap(Canvas.Width, Canvas.Height);
            using (var g = Graphics.FromImage(bitmap)) Canvas.Render(g);
            return bitmap;
        }

        [Fact]
        public void DeleteGuidDeletesOnTheEditorsTimerAndRestoresOnce()
        {
            // Both line ids, joined with ';', go in as one input value.
            var c = Place("DeleteGuid", A + ";" + B);
            Canvas.ClickAt(Middle(c, "deleteButtonBounds"));
            // The deletion is expected on the editor's timer, so the document is polled instead of
            // being checked right after the click.
            Assert.True(Pump(() => doc.Objects.Find(A) == null && doc.Objects.Find(B) == null));
            Canvas.ClickAt(Middle(c, "restoreButtonBounds"));
            // Runs the loop for the full second, so any queued restore work lands before the
            // count; exactly two objects means A and B came back once.
            Pump(() => false);
            Assert.Equal(2, doc.Objects.Count);
        }

        [Fact]
        public void ClickingGetGuidsTopBandRepaintsAtOnce()
        {
            var c = Place("GetGuid");
            // A window of its own: under Mono a form once shown and hidden no longer closes from a modal loop,
            // which the example's editor runs in.
            using (var window = new Grasshopper.GUI.GH_DocumentEditor())
            {
                window.Canvas.Document = Host.Document;
                window.Show();
                // Lets the new window finish showing and run its first paints before the counter
                // is attached, so only paints after the click are counted.
                Pump(() => false);
                int paints = 0;
                window.Canvas.Paint += (s, e) => paints++;
                window.Canvas.ClickAt(Middle(c, "topBand"));
                // Passes as soon as a paint arrives within the second.
                Assert.True(Pump(() => paints > 0));
            }
        }

        [Fact]
        public void RightClickOpensTheObjectsMenuOrTheShortcutMenu()
        {
            // Looks up a menu text by number in StringTable.Default.
            string T(int id) => StringTable.Default.p3FUn4AA20(id);
            var c = Place("SetPt_XYZ", "{1,2,3}", "7.5", "-", "-");
            // A right-click on the pivot hits the component, so the object's menu opens instead of
            // the canvas's shortcut menu.
            Canvas.ClickAt(c.Attributes.Pivot, MouseButtons.Right);
            var menu = Canvas.ContextMenuStrip;
            Assert.True(menu.Visible);
            // The item whose text is T(2754) holds a text box as its first drop-down item; Single
            // fails if no item, or more than one, has that text.
            var box = (ToolStripTextBox)menu.Items.OfType<ToolStripMenuItem>().Single(i => i.Text == T(2754)).DropDownItems[0];
            box.Text = "-2";
            box.PerformClick();
            // The test expects the typed "-2" to be stored as "2".
            Assert.Equal("2", c.GetValue(T(2754), (string)null));
            Assert.Equal(T(2754), c.Message);
            // The component is expected to have solved again, leaving exactly one item on output
            // 0.
            Assert.Single(Host.Out(c, 0));
            menu.Close();

            // Removed because the extrusion below is placed at the same pivot, and the next
            // right-click must hit only that component.
            Host.Document.RemoveObject(c, false);
            // A planar disc of radius 10 on world XY, added to the document and passed in by its
            // id.
            var face = Brep.CreateTrimmedPlane(Plane.WorldXY, new Circle(10).ToNurbsCurve());
            var extrusion = Place("Surface_Extrusion", doc.Objects.AddBrep(face).ToString(), "3");
            Canvas.ClickAt(extrusion.Attributes.Pivot, MouseButtons.Right);
            // Exactly two items titled "Preview" are expected in this component's menu.
            Assert.Equal(2, Canvas.ContextMenuStrip.Items.OfType<ToolStripMenuItem>().Count(i => i.Text == "Preview"));
            Canvas.ContextMenuStrip.Close();

            // The main-menu item titled T(48), whose drop-down items the empty-canvas menu is
            // compared against.
            var plugIn = Instances.DocumentEditor.MainMenuStrip.Items.OfType<ToolStripMenuItem>().Single(i => i.Text == T(48));
            var items = plugIn.DropDownItems.OfType<ToolStripMenuItem>().ToList();
            // (600,100) lies away from the pivot at (400,300), so the right-click lands on empty
            // canvas.
            Canvas.ClickAt(new PointF(600, 100), MouseButtons.Right);
            // The shortcut menu holds the very same item objects, in the same order.
            Assert.Equal(items, Canvas.ContextMenuStrip.Items.OfType<ToolStripMenuItem>());
            Canvas.ContextMenuStrip.Close();
            // A ToolStripItem belongs to one strip at a time, so showing the items in the shortcut
            // menu takes them from the main menu; this checks that they are back after the close.
            Assert.Equal(items, plugIn.DropDownItems.OfType<ToolStripMenuItem>());
        }

        [Fact]
        public void ButtonsUnderTheBodyShowAndStayUnderThePointer()
        {
            var hide = Place("HideGuid", A.ToString());
            using (var screen = Screen())
                foreach (var button in new[] { "inputButtonBounds", "outputButtonBounds" })
                {
                    // ProjectPoint turns the canvas point into control pixels, so the bitmap can
                    // be sampled at the button's centre.
                    var p = Canvas.Viewport.ProjectPoint(Middle(hide, button));
                    // A brightness below 0.3 counts as the button being drawn there; the message
                    // names the button that failed.
                    Assert.True(screen.GetPixel((int)p.X, (int)p.Y).GetBrightness() < 0.3f, button + " is covered");
                }
            Host.Document.RemoveObject(hide, false);

            var lockGuid = Place("LockGuid", A + ";" + B);
            var middle = Middle(lockGuid, "leftButtonBounds");
            // Hovering over the button is expected to set the component's message before any
            // click.
            Canvas.MoveTo(middle);
            Assert.False(string.IsNullOrEmpty(lockGuid.Message));
            // Renders once and throws the bitmap away, so a paint happens between the hover and
            // the click, and the click must still hit the button.
            Screen().Dispose();
            Canvas.ClickAt(middle);
            // One click locks both objects named in the input.
            Assert.True(doc.Objects.Find(A).IsLocked);
            Assert.True(doc.Objects.Find(B).IsLocked);
        }

        /// <summary>Issue 18: a plug-in item clicked with the mouse in the canvas's shortcut menu does its job and
        /// the editor stays open; the next right-click shows the item again.</summary>
        [Fact]
        public void ShortcutMenuItemClickedWithTheMouseKeepsTheEditorOpen()
        {
            string T(int id) => StringTable.Default.p3FUn4AA20(id);
            // The item titled T(45986) under the main-menu item T(48); its bounds are read once
            // the shortcut menu has taken it over.
            var language = Instances.DocumentEditor.MainMenuStrip.Items.OfType<ToolStripMenuItem>().Single(i => i.Text == T(48))
                .DropDownItems.OfType<ToolStripMenuItem>().Single(i => i.Text == T(45986));
            // Starting value of DataInteractionClass.Display, put back in the finally block if a
            // click left it changed.
            bool chinese = DataInteractionClass.Display;
            // A window of its own, as in the repaint test.
            using (var window = new Grasshopper.GUI.GH_DocumentEditor())
                try
                {
                    window.Canvas.Document = Host.Document;
                    window.Show();
                    Pump(() => false);
                    // Opens the shortcut menu on empty canvas and clicks the item through a move,
                    // down and up sequence, as a real mouse would.
                    void ClickLanguage()
                    {
                        window.Canvas.ClickAt(new PointF(600, 100), MouseButtons.Right);
                        var menu = window.Canvas.ContextMenuStrip;
                        // The item's bounds are in its owning strip's coordinates, so their centre
                        // is a valid point for mouse events sent to the menu.
                        var r = language.Bounds;
                        var args = new MouseEventArgs(MouseButtons.Left, 1, r.X + r.Width / 2, r.Y + r.Height / 2, 0);
                        // These handlers are protected, so they are called through reflection in
                        // the order that a real click produces.
                        foreach (var name in new[] { "OnMouseMove", "OnMouseDown", "OnMouseUp" })
                            typeof(ToolStripDropDown).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(menu, new object[] { args });
                        Pump(() => false);
                    }
                    ClickLanguage();
                    // The first click flips the flag, and the window must still be shown.
                    Assert.Equal(!chinese, DataInteractionClass.Display);
                    Assert.True(window.Visible);
                    // The second right-click must show the item again, and clicking it flips the
                    // flag back.
                    ClickLanguage();
                    Assert.Equal(chinese, DataInteractionClass.Display);
                }
                finally { if (DataInteractionClass.Display != chinese) language.PerformClick(); }
        }
    }
}
