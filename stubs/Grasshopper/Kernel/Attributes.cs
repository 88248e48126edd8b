// Stand-in for Grasshopper: object attributes. They lay an object out on the canvas (a body with one row
// per parameter), render it with System.Drawing and answer the mouse events the canvas routes to them.
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel.Special;

namespace Grasshopper.Kernel
{
    public enum GH_CanvasChannel { First, Groups, Wires, Objects, Overlay, Last }
}

namespace Grasshopper.Kernel.Attributes
{
    public interface IGH_Attributes
    {
        IGH_DocumentObject DocObject { get; }
        RectangleF Bounds { get; set; }
        PointF Pivot { get; set; }
        bool Selected { get; set; }
        void ExpireLayout();
        void PerformLayout();
        void RenderToCanvas(GH_Canvas canvas, GH_CanvasChannel channel);
        GH_ObjectResponse RespondToMouseDown(GH_Canvas sender, GH_CanvasMouseEvent e);
        GH_ObjectResponse RespondToMouseUp(GH_Canvas sender, GH_CanvasMouseEvent e);
        GH_ObjectResponse RespondToMouseMove(GH_Canvas sender, GH_CanvasMouseEvent e);
        GH_ObjectResponse RespondToMouseDoubleClick(GH_Canvas sender, GH_CanvasMouseEvent e);
    }

    public abstract class GH_Attributes<T> : IGH_Attributes where T : IGH_DocumentObject
    {
        private bool m_layoutExpired = true;

        protected GH_Attributes(T owner) { Owner = owner; }

        public T Owner { get; }
        public IGH_DocumentObject DocObject => Owner;
        public RectangleF Bounds { get; set; }
        public PointF Pivot { get; set; }
        public bool Selected { get; set; }

        public void ExpireLayout() => m_layoutExpired = true;
        public void PerformLayout() { Layout(); m_layoutExpired = false; }
        protected virtual void Layout() { Bounds = new RectangleF(Pivot.X - 50, Pivot.Y - 20, 100, 40); }

        public void RenderToCanvas(GH_Canvas canvas, GH_CanvasChannel channel)
        {
            if (m_layoutExpired) PerformLayout();
            Render(canvas, canvas.Graphics, channel);
        }
        protected virtual void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel)
        {
            if (channel != GH_CanvasChannel.Objects) return;
            using (var capsule = GH_Capsule.CreateTextCapsule(Bounds, Bounds, GH_Palette.Normal, Owner.NickName, GH_FontServer.Standard, 3, 0))
                capsule.Render(graphics, Selected, false, false);
        }

        public virtual GH_ObjectResponse RespondToMouseDown(GH_Canvas sender, GH_CanvasMouseEvent e) => GH_ObjectResponse.Ignore;
        public virtual GH_ObjectResponse RespondToMouseUp(GH_Canvas sender, GH_CanvasMouseEvent e) => GH_ObjectResponse.Ignore;
        public virtual GH_ObjectResponse RespondToMouseMove(GH_Canvas sender, GH_CanvasMouseEvent e) => GH_ObjectResponse.Ignore;
        public virtual GH_ObjectResponse RespondToMouseDoubleClick(GH_Canvas sender, GH_CanvasMouseEvent e) => GH_ObjectResponse.Ignore;
    }

    public class GH_ComponentAttributes : GH_Attributes<IGH_Component>
    {
        public GH_ComponentAttributes(IGH_Component owner) : base(owner) { }

        public RectangleF ContentBox { get; private set; }
        private RectangleF m_capsuleBox;

        /// <summary>Body 80 wide in the middle, input and output rows 20 high on either side. A message adds a
        /// strip at the bottom of the body, which grows upwards, so what lies below the body stays put.</summary>
        protected override void Layout()
        {
            // Widths here are fixed: 80 for the body and 50 for each parameter row. Grasshopper
            // measures the text of the names to size the body and the rows.
            int rows = Math.Max(1, Math.Max(Owner.Params.Input.Count, Owner.Params.Output.Count));
            float height = rows * 20f + (string.IsNullOrEmpty(Owner.Message) ? 0 : 18);
            var body = new RectangleF(Pivot.X - 40, Pivot.Y + rows * 10f - height, 80, height);
            ContentBox = body;
            var bounds = RectangleF.FromLTRB(body.Left - 50, body.Top, body.Right + 50, body.Bottom);
            for (int i = 0; i < Owner.Params.Input.Count; i++)
            {
                var a = Owner.Params.Input[i].Attributes;
                a.Bounds = new RectangleF(bounds.Left, body.Top + i * 20, 50, 20);
                a.Pivot = new PointF(bounds.Left + 25, body.Top + i * 20 + 10);
            }
            for (int i = 0; i < Owner.Params.Output.Count; i++)
            {
                var a = Owner.Params.Output[i].Attributes;
                a.Bounds = new RectangleF(body.Right, body.Top + i * 20, 50, 20);
                a.Pivot = new PointF(body.Right + 25, body.Top + i * 20 + 10);
            }
            Bounds = m_capsuleBox = bounds;
        }

        protected override void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel)
        {
            // This stub draws only the Objects channel, so no incoming wires appear. Grasshopper's
            // component attributes also draw each input's wires in the Wires channel.
            if (channel != GH_CanvasChannel.Objects) return;
            var palette = Owner.RuntimeMessageLevel == GH_RuntimeMessageLevel.Error ? GH_Palette.Error
                : Owner.RuntimeMessageLevel == GH_RuntimeMessageLevel.Warning ? GH_Palette.Warning : GH_Palette.Normal;
            var style = GH_CapsuleRenderEngine.GetImpliedStyle(palette, Selected, Owner.Locked, false);
            // The capsule fills the box this layout made, not Bounds that derived attributes grow.
            using (var capsule = GH_Capsule.CreateTextCapsule(m_capsuleBox, ContentBox, palette, Owner.NickName, GH_FontServer.Standard, 3, 0))
            {
                capsule.RenderEngine.RenderBackground(graphics, canvas.Viewport.Zoom, style);
                capsule.RenderEngine.RenderText(graphics, style.Text);
                capsule.RenderEngine.RenderOutlines(graphics, canvas.Viewport.Zoom, style);
            }
            foreach (var p in Owner.Params)
                graphics.DrawString(p.NickName, GH_FontServer.Small, Brushes.Black, p.Attributes.Bounds);
            if (!string.IsNullOrEmpty(Owner.Message))
                graphics.DrawString(Owner.Message, GH_FontServer.Small, Brushes.Black, new RectangleF(ContentBox.Left, ContentBox.Bottom - 18, ContentBox.Width, 18));
        }
    }

    public class GH_FloatingParamAttributes : GH_Attributes<IGH_Param>
    {
        public GH_FloatingParamAttributes(IGH_Param owner) : base(owner) { }
    }

    public class GH_GroupAttributes : GH_Attributes<GH_Group>
    {
        public GH_GroupAttributes(GH_Group owner) : base(owner) { }
        protected override void Layout()
        {
            var boxes = Owner.Objects().Select(o => o.Attributes.Bounds).ToList();
            Bounds = boxes.Count == 0 ? new RectangleF(Pivot, new SizeF(10, 10)) : boxes.Aggregate(RectangleF.Union);
            Bounds = RectangleF.Inflate(Bounds, 10, 10);
        }
    }
}
