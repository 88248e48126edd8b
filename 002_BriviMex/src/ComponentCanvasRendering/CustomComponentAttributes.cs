/*
 * Adds a clickable strip below a Grasshopper component's normal body. A left click on the strip
 * calls SaveGuids on the owning SaveGuid component. Layout reserves the strip, and Render paints
 * it as a text capsule. The three mouse handlers share the WasClicked and IsHovered flags, which
 * drive the highlight and the blue hover tint. While the pointer is over the strip, the owner's
 * Description is set to GetParam[11], and it is set to GetParam[0] when the pointer leaves.
 */
using System.Drawing;
using System.Windows.Forms;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using BriviMex;

namespace ComponentCanvasRendering
{
    class CustomComponentAttributes : GH_ComponentAttributes
    {
        /// <summary>
        /// Set in Layout and read by Render and by every mouse hit test, in canvas coordinates.
        /// </summary>
        RectangleF buttonBounds;
        bool WasClicked;
        bool IsHovered;

        public CustomComponentAttributes(IGH_Component owner) : base(owner)
        {
        }

        protected override void Layout()
        {
            this.Bounds = RectangleF.Empty;
            base.Layout();

            // set up rectangles etc, just possible to do here
            RectangleF Rec0 = this.Bounds;
            // The strip is inset 5 px on each side and is 16 px tall, just under the body. For
            // example, a body at X=100 with width 120 and bottom 200 gives a strip from X=105 to
            // 215 and Y=200 to 216.
            RectangleF rec1 = new RectangleF(Rec0.Left + 5, Rec0.Bottom, Rec0.Width - 10, 16);
            buttonBounds = rec1;

            this.Bounds = RectangleF.Union(this.Bounds, buttonBounds);
            // The union stretches the bounds down to the strip's bottom, and the extra 4 px leaves
            // a margin. In the example the bottom becomes 220.
            this.Bounds = new RectangleF(this.Bounds.X, this.Bounds.Y, this.Bounds.Width, this.Bounds.Height + 4);
        }

        protected override void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel)
        {
            base.Render(canvas, graphics, channel);
            // The capsule is drawn only on the Objects channel, and it is rebuilt and disposed on
            // every render pass.
            if (channel == GH_CanvasChannel.Objects)
            {
                GH_PaletteStyle style = GH_CapsuleRenderEngine.GetImpliedStyle(GH_Palette.Black, this.Selected, this.Owner.Locked, true);
                GH_Capsule Capsule1 = GH_Capsule.CreateTextCapsule(buttonBounds, buttonBounds, GH_Palette.Black, "LanlalorNotes", GH_FontServer.Small, 3, 0);
                Capsule1.RenderEngine.RenderBackground(graphics, canvas.Viewport.Zoom, style);
                Capsule1.RenderEngine.RenderText(graphics, Color.White);

                // The highlight is left off between mouse down and mouse up, so the button looks
                // pressed.
                if (!WasClicked)
                {
                    Capsule1.RenderEngine.RenderHighlight(graphics);
                }

                Capsule1.RenderEngine.RenderOutlines(graphics, canvas.Viewport.Zoom, style);

                if (IsHovered)
                {
                    // The translucent blue overlay is drawn after the outlines, tinting the whole
                    // button while the pointer is over it.
                    Capsule1.RenderEngine.RenderBackground_Alternative(graphics, Color.FromArgb(50, Color.Blue), false);
                }

                Capsule1.Dispose();
            }
        }

        /// <summary>
        /// Virtual method inherited from the GH_ComponentAttributes Class.
        /// </summary>
        /// <param name="canvas">the Grasshopper canvas</param>
        /// <param name="e">mouse status at time of mousedown</param>
        public override GH_ObjectResponse RespondToMouseDown(GH_Canvas canvas, GH_CanvasMouseEvent e)
        {
            // Only left clicks inside the strip at zoom 0.5 or more count as a press. Other clicks
            // go to the base handler.
            if (e.Button == MouseButtons.Left && canvas.Viewport.Zoom >= 0.5f && buttonBounds.Contains(e.CanvasLocation))
            { // Store click if it is on the button
                WasClicked = true;
                SaveGuid caller = base.Owner as SaveGuid;
                caller.SaveGuids();
                // Capture routes the matching mouse up back here so WasClicked gets cleared.
                return GH_ObjectResponse.Capture;
            }
            return base.RespondToMouseDown(canvas, e);
        }

        /// <summary>
        /// Virtual method inherited from the GH_ComponentAttributes Class.
        /// </summary>
        /// <param name="canvas">the Grasshopper canvas</param>
        /// <param name="e">mouse status at time of mouseup</param>
        public override GH_ObjectResponse RespondToMouseUp(GH_Canvas canvas, GH_CanvasMouseEvent e)
        {
            // Hover is cleared here because the move handler skips hover tracking while a button
            // is held.
            if (!buttonBounds.Contains(e.CanvasLocation))
            {
                IsHovered = false;
            }

            if (WasClicked)
            {
                // clear flag
                WasClicked = false;
                // Redraws so the highlight returns.
                canvas.Invalidate();
                return GH_ObjectResponse.Release;
            }
            return base.RespondToMouseUp(canvas, e);
        }

        /// <summary>
        /// Virtual method inherited from the GH_ComponentAttributes Class.
        /// </summary>
        /// <param name="canvas">the Grasshopper canvas</param>
        /// <param name="e">mouse status at time of mousemove</param>
        public override GH_ObjectResponse RespondToMouseMove(GH_Canvas canvas, GH_CanvasMouseEvent e)
        {
            SaveGuid caller = base.Owner as SaveGuid;
            Point point = GH_Convert.ToPoint(e.CanvasLocation);

            // Defers to the base while any button is down, leaving hover state unchanged.
            if (e.Button != MouseButtons.None)
            {
                return base.RespondToMouseMove(canvas, e);
            }

            if (this.buttonBounds.Contains(point))
            {
                // Updates the description and redraws only when the pointer enters the strip, not
                // on every move inside it.
                if (!IsHovered)
                {
                    IsHovered = true;
                    caller.Description = caller.GetParam[11];
                    canvas.Invalidate();
                }
                return GH_ObjectResponse.Capture;
            }

            if (IsHovered)
            {
                IsHovered = false;
                caller.Description = caller.GetParam[0];
                canvas.Invalidate();
            }
            // Once the pointer is off the strip, the capture is released.
            return GH_ObjectResponse.Release;
        }
    }
}
