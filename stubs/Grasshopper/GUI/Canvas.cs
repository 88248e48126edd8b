// Stand-in for Grasshopper: the canvas and the capsules drawn on it. GH_Canvas is a WinForms control: it
// draws the document's objects through their attributes with System.Drawing and routes the mouse to them
// (an object that answers Capture gets the following events until it answers Release). It repaints after a
// mouse event that an object answered and after each solution; a right-click opens the context menu of the
// object under the pointer, or on the empty canvas the shortcut menu that plug-ins add items to.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;

namespace Grasshopper.GUI.Canvas
{
    public enum GH_Palette { Normal, Hidden, Locked, Warning, Error, Black, White, Grey, Pink, Brown, Blue, Transparent }

    public class GH_PaletteStyle
    {
        public GH_PaletteStyle(Color fill, Color edge, Color text) { Fill = fill; Edge = edge; Text = text; }
        public Color Fill { get; set; }
        public Color Edge { get; set; }
        public Color Text { get; set; }
    }

    public static class GH_FontServer
    {
        public static Font Standard { get; } = new Font(FontFamily.GenericSansSerif, 8f);
        public static Font Small { get; } = new Font(FontFamily.GenericSansSerif, 6f);
        public static Font Large { get; } = new Font(FontFamily.GenericSansSerif, 12f);
    }

    public static class GH_CapsuleRenderEngine
    {
        public static GH_PaletteStyle GetImpliedStyle(GH_Palette palette, bool selected, bool locked, bool warning)
        {
            Color fill;
            switch (locked ? GH_Palette.Locked : palette)
            {
                case GH_Palette.Black: fill = Color.FromArgb(40, 40, 40); break;
                case GH_Palette.White: fill = Color.White; break;
                case GH_Palette.Grey: fill = Color.FromArgb(170, 170, 170); break;
                case GH_Palette.Locked: fill = Color.FromArgb(120, 120, 120); break;
                case GH_Palette.Warning: fill = Color.FromArgb(255, 140, 20); break;
                case GH_Palette.Error: fill = Color.FromArgb(200, 0, 0); break;
                case GH_Palette.Hidden: fill = Color.FromArgb(140, 140, 140); break;
                default: fill = Color.FromArgb(200, 200, 200); break;
            }
            if (selected) fill = Color.FromArgb(fill.A, Math.Min(255, fill.R / 2 + 60), Math.Min(255, fill.G / 2 + 120), Math.Min(255, fill.B / 2 + 20));
            var text = fill.GetBrightness() < 0.5f ? Color.White : Color.Black;
            return new GH_PaletteStyle(fill, Color.Black, text);
        }
    }

    public class GH_Capsule : IDisposable
    {
        private GH_Capsule() { RenderEngine = new GH_CapsuleRenderEngineInstance(this); }

        public RectangleF Box { get; private set; }
        public RectangleF TextBox { get; private set; }
        public GH_Palette Palette { get; private set; }
        public string Text { get; private set; }
        public Font Font { get; private set; }
        public int Radius { get; private set; }
        public int Highlight { get; private set; }
        public GH_CapsuleRenderEngineInstance RenderEngine { get; }

        public static GH_Capsule CreateCapsule(RectangleF box, GH_Palette palette) => CreateCapsule(box, palette, 6, 0);
        public static GH_Capsule CreateCapsule(RectangleF box, GH_Palette palette, int radius, int highlight) =>
            new GH_Capsule { Box = box, TextBox = box, Palette = palette, Radius = radius, Highlight = highlight };
        public static GH_Capsule CreateTextCapsule(RectangleF box, RectangleF textbox, GH_Palette palette, string text) =>
            CreateTextCapsule(box, textbox, palette, text, GH_FontServer.Standard, 6, 0);
        public static GH_Capsule CreateTextCapsule(RectangleF box, RectangleF textbox, GH_Palette palette, string text, int radius, int highlight) =>
            CreateTextCapsule(box, textbox, palette, text, GH_FontServer.Standard, radius, highlight);
        public static GH_Capsule CreateTextCapsule(RectangleF box, RectangleF textbox, GH_Palette palette, string text, Font font, int radius, int highlight) =>
            new GH_Capsule { Box = box, TextBox = textbox, Palette = palette, Text = text, Font = font, Radius = radius, Highlight = highlight };

        internal GraphicsPath Outline()
        {
            var path = new GraphicsPath();
            float r = Math.Max(0.5f, Math.Min(Radius, Math.Min(Box.Width, Box.Height) / 2));
            path.AddArc(Box.Left, Box.Top, 2 * r, 2 * r, 180, 90);
            path.AddArc(Box.Right - 2 * r, Box.Top, 2 * r, 2 * r, 270, 90);
            path.AddArc(Box.Right - 2 * r, Box.Bottom - 2 * r, 2 * r, 2 * r, 0, 90);
            path.AddArc(Box.Left, Box.Bottom - 2 * r, 2 * r, 2 * r, 90, 90);
            path.CloseFigure();
            return path;
        }

        public void Render(Graphics graphics, bool selected, bool locked, bool hidden) =>
            Render(graphics, GH_CapsuleRenderEngine.GetImpliedStyle(Palette, selected, locked, hidden));
        public void Render(Graphics graphics, GH_PaletteStyle style)
        {
            RenderEngine.RenderBackground(graphics, 1f, style);
            if (Text != null) RenderEngine.RenderText(graphics, style.Text);
            RenderEngine.RenderOutlines(graphics, 1f, style);
        }
        public void Render(Graphics graphics, Image icon, GH_PaletteStyle style)
        {
            RenderEngine.RenderBackground(graphics, 1f, style);
            if (icon != null)
                graphics.DrawImage(icon, Box.Left + (Box.Width - Math.Min(icon.Width, Box.Width)) / 2, Box.Top + (Box.Height - Math.Min(icon.Height, Box.Height)) / 2,
                    Math.Min(icon.Width, Box.Width), Math.Min(icon.Height, Box.Height));
            RenderEngine.RenderOutlines(graphics, 1f, style);
        }

        /// <summary>
        /// Dispose does nothing in this stub, whereas Grasshopper's capsule releases the drawing
        /// resources it holds, so a capsule left undisposed shows no leak here that it would cause
        /// there.
        /// </summary>
        public void Dispose() { }
    }

    public class GH_CapsuleRenderEngineInstance
    {
        private readonly GH_Capsule m_capsule;
        internal GH_CapsuleRenderEngineInstance(GH_Capsule capsule) { m_capsule = capsule; }

        public void RenderBackground(Graphics graphics, float zoom, GH_PaletteStyle style)
        {
            using (var path = m_capsule.Outline()) using (var brush = new SolidBrush(style.Fill)) graphics.FillPath(brush, path);
        }
        public void RenderBackground_Alternative(Graphics graphics, Color colour, bool drawOutline)
        {
            using (var path = m_capsule.Outline()) using (var brush = new SolidBrush(colour))
            {
                graphics.FillPath(brush, path);
                if (drawOutline) graphics.DrawPath(Pens.Black, path);
            }
        }
        public void RenderOutlines(Graphics graphics, float zoom, GH_PaletteStyle style)
        {
            using (var path = m_capsule.Outline()) using (var pen = new Pen(style.Edge)) graphics.DrawPath(pen, path);
        }
        public void RenderHighlight(Graphics graphics)
        {
            var band = new RectangleF(m_capsule.Box.Left + 1, m_capsule.Box.Top + 1, m_capsule.Box.Width - 2, Math.Max(1, m_capsule.Box.Height / 3));
            using (var brush = new SolidBrush(Color.FromArgb(60, Color.White))) graphics.FillRectangle(brush, band);
        }
        public void RenderText(Graphics graphics, Color colour)
        {
            if (m_capsule.Text == null) return;
            using (var brush = new SolidBrush(colour))
            using (var format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
                graphics.DrawString(m_capsule.Text, m_capsule.Font ?? GH_FontServer.Standard, brush, m_capsule.TextBox, format);
        }
    }

    public class GH_Viewport
    {
        public float Zoom { get; set; } = 1f;
        public PointF Tx { get; set; }
        public PointF UnprojectPoint(PointF control) => new PointF(control.X / Zoom - Tx.X, control.Y / Zoom - Tx.Y);
        public PointF ProjectPoint(PointF canvas) => new PointF((canvas.X + Tx.X) * Zoom, (canvas.Y + Tx.Y) * Zoom);
    }

    public class GH_Canvas : Control
    {
        private IGH_Attributes m_captured;

        public GH_Canvas() { DoubleBuffered = true; Size = new Size(800, 600); }

        public GH_Viewport Viewport { get; } = new GH_Viewport();
        private GH_Document m_document;
        public GH_Document Document
        {
            get => m_document;
            set
            {
                if (m_document != null) m_document.SolutionEnd -= OnSolutionEnd;
                m_document = value;
                if (m_document != null) m_document.SolutionEnd += OnSolutionEnd;
                Invalidate();
            }
        }
        private void OnSolutionEnd(object sender, EventArgs e) => Invalidate();
        public Graphics Graphics { get; private set; }

        /// <summary>Draws the document on a graphics surface, channel by channel.</summary>
        public void Render(Graphics graphics)
        {
            Graphics = graphics;
            graphics.Clear(Color.FromArgb(212, 208, 200));
            graphics.TranslateTransform(Viewport.Tx.X * Viewport.Zoom, Viewport.Tx.Y * Viewport.Zoom);
            graphics.ScaleTransform(Viewport.Zoom, Viewport.Zoom);
            if (Document == null) return;
            foreach (GH_CanvasChannel channel in new[] { GH_CanvasChannel.Groups, GH_CanvasChannel.Wires, GH_CanvasChannel.Objects, GH_CanvasChannel.Overlay })
                foreach (var o in Document.Objects)
                    o.Attributes.RenderToCanvas(this, channel);
        }

        protected override void OnPaint(PaintEventArgs e) { base.OnPaint(e); Render(e.Graphics); }

        private IEnumerable<IGH_Attributes> HitObjects(PointF canvasPoint) =>
            Document == null ? Enumerable.Empty<IGH_Attributes>() :
            Document.Objects.Reverse().Select(o => o.Attributes).Where(a => a.Bounds.Contains(canvasPoint));

        private GH_CanvasMouseEvent Event(MouseEventArgs e) => new GH_CanvasMouseEvent(e, Viewport);

        /// <summary>Gives the event to the captured object, else to the objects under the pointer; returns
        /// whether one answered it.</summary>
        private bool Route(MouseEventArgs e, Func<IGH_Attributes, GH_CanvasMouseEvent, GH_ObjectResponse> call, bool select)
        {
            var ev = Event(e);
            if (m_captured != null)
            {
                var r = call(m_captured, ev);
                if (r == GH_ObjectResponse.Release) m_captured = null;
                return Answered(r);
            }
            foreach (var a in HitObjects(ev.CanvasLocation).ToList())
            {
                var r = call(a, ev);
                if (r == GH_ObjectResponse.Capture) m_captured = a;
                if (r != GH_ObjectResponse.Ignore) return Answered(r);
                if (select)
                {
                    foreach (var o in Document.Objects) o.Attributes.Selected = false;
                    a.Selected = true;
                    Invalidate();
                    return false;
                }
            }
            return false;
        }

        private bool Answered(GH_ObjectResponse r)
        {
            if (r == GH_ObjectResponse.Ignore) return false;
            Invalidate();
            return true;
        }

        /// <summary>The menu a right-click opens: the context menu of the object under the pointer, else the
        /// canvas's shortcut menu. It becomes the control's ContextMenuStrip, which WinForms shows.</summary>
        private void SetContextMenu(PointF canvasPoint)
        {
            var menu = new ContextMenuStrip();
            var hit = HitObjects(canvasPoint).FirstOrDefault();
            if (hit != null) hit.DocObject.AppendMenuItems(menu);
            else
            {
                // An item stands in one menu at a time: the plug-ins' items are lent to this menu and go
                // back to their own menus when it closes; after a click, only once the click has been handled,
                // since the clicked item's mouse-up is still running when the menu closes.
                var items = GH_DocumentEditor.CollectShortcutMenuItems();
                var homes = items.Select(i => (item: i, owner: i.Owner, index: i.Owner?.Items.IndexOf(i) ?? -1)).ToList();
                foreach (var h in homes) h.owner?.Items.Remove(h.item);
                menu.Items.AddRange(items.ToArray());
                Action giveBack = () => { foreach (var h in homes.Where(h => h.owner != null)) h.owner.Items.Insert(h.index, h.item); };
                menu.Closed += (s, e) => { if (e.CloseReason == ToolStripDropDownCloseReason.ItemClicked) BeginInvoke(giveBack); else giveBack(); };
            }
            ContextMenuStrip = menu;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (!Route(e, (a, ev) => a.RespondToMouseDown(this, ev), true) && e.Button == MouseButtons.Right)
                SetContextMenu(Viewport.UnprojectPoint(e.Location));
        }
        protected override void OnMouseUp(MouseEventArgs e) { base.OnMouseUp(e); Route(e, (a, ev) => a.RespondToMouseUp(this, ev), false); }
        protected override void OnMouseMove(MouseEventArgs e) { base.OnMouseMove(e); Route(e, (a, ev) => a.RespondToMouseMove(this, ev), false); }
        protected override void OnMouseDoubleClick(MouseEventArgs e) { base.OnMouseDoubleClick(e); Route(e, (a, ev) => a.RespondToMouseDoubleClick(this, ev), false); }

        /// <summary>What a person's click does: mouse down then up at a canvas point.</summary>
        public void ClickAt(PointF canvasPoint, MouseButtons button = MouseButtons.Left)
        {
            var p = Viewport.ProjectPoint(canvasPoint);
            var args = new MouseEventArgs(button, 1, (int)Math.Round(p.X), (int)Math.Round(p.Y), 0);
            OnMouseDown(args);
            OnMouseUp(args);
            // The window system shows the ContextMenuStrip on a real right-click.
            if (button == MouseButtons.Right) ContextMenuStrip?.Show(this, args.Location);
        }

        /// <summary>What a person's pointer does when it moves to a canvas point with no button down.</summary>
        public void MoveTo(PointF canvasPoint)
        {
            var p = Viewport.ProjectPoint(canvasPoint);
            OnMouseMove(new MouseEventArgs(MouseButtons.None, 0, (int)Math.Round(p.X), (int)Math.Round(p.Y), 0));
        }

        public void DoubleClickAt(PointF canvasPoint)
        {
            var p = Viewport.ProjectPoint(canvasPoint);
            OnMouseDoubleClick(new MouseEventArgs(MouseButtons.Left, 2, (int)Math.Round(p.X), (int)Math.Round(p.Y), 0));
        }
    }

    public class GH_CanvasMouseEvent
    {
        public GH_CanvasMouseEvent(MouseEventArgs e, GH_Viewport viewport)
        {
            Button = e.Button;
            ControlLocation = e.Location;
            CanvasLocation = viewport.UnprojectPoint(e.Location);
        }
        public MouseButtons Button { get; }
        public Point ControlLocation { get; }
        public PointF CanvasLocation { get; }
        public float CanvasX => CanvasLocation.X;
        public float CanvasY => CanvasLocation.Y;
    }
}

