/*
 * Adds two clickable bands to a Grasshopper component: one drawn below the standard body and one
 * above it. Layout sizes both bands and grows the component bounds to include them. Render draws
 * the bands as text capsules whose colours follow the current state. The mouse handlers change
 * that state. A click on the bottom band asks the owner to build its object tree, and a click on
 * the top band toggles the owner's order selection and recomputes it. Hovering either band swaps
 * the owner's description text.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;

using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;

namespace ComponentAttributesUi
{
    internal partial class CustomComponentAttributes :
        Grasshopper.Kernel.Attributes.GH_ComponentAttributes
    {
        /// <summary>
        /// Canvas rectangle of the lower band, rebuilt by each Layout pass and used for both
        /// drawing and hit testing.
        /// </summary>
        private RectangleF bottomBand;
        private RectangleF savedBottomBand;
        /// <summary>
        /// Canvas rectangle of the upper band, built after the lower band has already been merged
        /// into Bounds.
        /// </summary>
        private RectangleF topBand;
        private RectangleF savedTopBand;
        /// <summary>
        /// True from a left click on the bottom band until the next mouse up; while true, the
        /// bottom band draws in the black, pressed style.
        /// </summary>
        private bool mousePressed;
        /// <summary>
        /// Hover flags for the bottom and top bands, so the description is only swapped and the
        /// canvas only redrawn on entering or leaving a band.
        /// </summary>
        private bool bottomHovered;
        private bool hovered;
        private bool clickArmed;

        public CustomComponentAttributes(GH_Component owner) : base(owner)
        {
        }

        /// <summary>
        /// Example: if base.Layout gives Bounds (0,0,100,60), the bottom band is (5,60,88,16) and
        /// the union becomes (0,0,100,76). The top band's Y is 76−76−16 = −16, so it is
        /// (5,−16,88,16), giving (0,−16,100,92). The final 4-unit padding then yields
        /// (0,−20,100,100).
        /// </summary>
        protected override void Layout()
        {
            // Bounds is cleared first, so the unions below start from the base layout rather than
            // from last pass's enlarged rectangle.
            this.Bounds = RectangleF.Empty;
            base.Layout();

            this.bottomBand = new RectangleF(
                this.Bounds.Left + 5f,
                this.Bounds.Bottom,
                this.Bounds.Width - 12f,
                16f);
            savedBottomBand = bottomBand;
            this.Bounds = RectangleF.Union(this.Bounds, bottomBand);

            // Bottom minus Height equals the current Top, so this places the band 16 units above
            // the body plus the bottom band.
            this.topBand = new RectangleF(
                this.Bounds.Left + 5f,
                this.Bounds.Bottom - this.Bounds.Height - 16f,
                this.Bounds.Width - 12f,
                16f);
            savedTopBand = topBand;
            this.Bounds = RectangleF.Union(this.Bounds, topBand);

            // Adds 4 units of margin above the top band and below the bottom band.
            this.Bounds = new RectangleF(
                this.Bounds.Location.X,
                this.Bounds.Location.Y - 4f,
                this.Bounds.Width,
                this.Bounds.Height + 8f);
        }

        /// <summary>
        /// Draws the standard component first, then draws both bands only on the Objects channel,
        /// so the other channels remain untouched.
        /// </summary>
        protected override void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel)
        {
            BriviMex.GetGuid owner = base.Owner as BriviMex.GetGuid;

            base.Render(canvas, graphics, channel);
            if (channel != GH_CanvasChannel.Objects)
            {
                return;
            }

            GH_PaletteStyle bottomStyle;
            GH_Capsule bottomCapsule;
            // The pressed state inverts the bottom band to a black background with white text.
            if (mousePressed)
            {
                bottomStyle = GH_CapsuleRenderEngine.GetImpliedStyle(GH_Palette.Black, Selected, Owner.Locked, true);
                bottomCapsule = GH_Capsule.CreateTextCapsule(
                    this.bottomBand, this.bottomBand, GH_Palette.Black,
                    StringTable.Default.GetString(29464),
                    GH_FontServer.Small, 3, 0);
                bottomCapsule.RenderEngine.RenderBackground(graphics, canvas.Viewport.Zoom, bottomStyle);
                bottomCapsule.RenderEngine.RenderText(graphics, Color.White);
            }
            else
            {
                bottomStyle = GH_CapsuleRenderEngine.GetImpliedStyle(GH_Palette.White, Selected, Owner.Locked, true);
                bottomCapsule = GH_Capsule.CreateTextCapsule(
                    this.bottomBand, this.bottomBand, GH_Palette.White,
                    StringTable.Default.GetString(29464),
                    GH_FontServer.Small, 3, 0);
                bottomCapsule.RenderEngine.RenderBackground(graphics, canvas.Viewport.Zoom, bottomStyle);
                bottomCapsule.RenderEngine.RenderText(graphics, Color.Black);
            }

            // The highlight sheen is only drawn on the unpressed band, so a pressed band looks
            // flat.
            if (!mousePressed)
            {
                bottomCapsule.RenderEngine.RenderHighlight(graphics);
            }
            bottomCapsule.RenderEngine.RenderOutlines(graphics, canvas.Viewport.Zoom, bottomStyle);

            // The hover tint is a semi-transparent blue overlay drawn on top of the finished
            // capsule.
            if (bottomHovered)
            {
                bottomCapsule.RenderEngine.RenderBackground_Alternative(graphics, Color.FromArgb(50, Color.Blue), false);
            }
            // Each capsule is created per frame and disposed right after drawing.
            bottomCapsule.Dispose();

            GH_PaletteStyle topStyle;
            GH_Capsule topCapsule;
            // The top band works as a toggle: its style and label come from owner.OrderSelected
            // instead of a transient mouse state, and each state shows a different label.
            if (owner.OrderSelected)
            {
                topStyle = GH_CapsuleRenderEngine.GetImpliedStyle(GH_Palette.Black, Selected, Owner.Locked, true);
                topCapsule = GH_Capsule.CreateTextCapsule(
                    topBand, topBand, GH_Palette.Black,
                    StringTable.Default.GetString(29480),
                    GH_FontServer.Small, 3, 0);
                topCapsule.RenderEngine.RenderBackground(graphics, canvas.Viewport.Zoom, topStyle);
                topCapsule.RenderEngine.RenderText(graphics, Color.White);
            }
            else
            {
                topStyle = GH_CapsuleRenderEngine.GetImpliedStyle(GH_Palette.White, Selected, Owner.Locked, true);
                topCapsule = GH_Capsule.CreateTextCapsule(
                    topBand, topBand, GH_Palette.White,
                    StringTable.Default.GetString(29494),
                    GH_FontServer.Small, 3, 0);
                topCapsule.RenderEngine.RenderBackground(graphics, canvas.Viewport.Zoom, topStyle);
                topCapsule.RenderEngine.RenderText(graphics, Color.Black);
            }

            if (!owner.OrderSelected)
            {
                topCapsule.RenderEngine.RenderHighlight(graphics);
            }
            topCapsule.RenderEngine.RenderOutlines(graphics, canvas.Viewport.Zoom, topStyle);
            topCapsule.Dispose();
        }

        /// <summary>
        /// Both band clicks require the left button and a zoom of at least 0.5. The bottom band is
        /// tested first, but the layout keeps the two bands apart.
        /// </summary>
        public override GH_ObjectResponse RespondToMouseDown(GH_Canvas sender, GH_CanvasMouseEvent e)
        {
            BriviMex.GetGuid owner = base.Owner as BriviMex.GetGuid;

            if (e.Button == MouseButtons.Left && sender.Viewport.Zoom >= 0.5f
                && bottomBand.Contains(e.CanvasLocation))
            {
                mousePressed = true;
                owner.BuildObjectTree();
                // Capturing routes the matching mouse up back to this object, which clears
                // mousePressed and releases the capture.
                return GH_ObjectResponse.Capture;
            }

            if (e.Button == MouseButtons.Left && sender.Viewport.Zoom >= 0.5f
                && topBand.Contains(e.CanvasLocation))
            {
                // The flag is flipped before choosing between adding and removing, so the branch
                // acts on the new state. ExpireSolution(true) then recomputes the owner.
                owner.OrderSelected = !owner.OrderSelected;
                if (owner.OrderSelected)
                {
                    owner.AddOrderSelection();
                }
                else
                {
                    owner.RemoveOrderSelection();
                }
                owner.ExpireSolution(true);
                return GH_ObjectResponse.Handled;
            }

            return base.RespondToMouseDown(sender, e);
        }

        /// <summary>
        /// The hover flags are cleared only when the release point lies outside the matching band.
        /// </summary>
        public override GH_ObjectResponse RespondToMouseUp(GH_Canvas sender, GH_CanvasMouseEvent e)
        {
            if (!bottomBand.Contains(e.CanvasLocation))
            {
                bottomHovered = false;
            }

            if (mousePressed)
            {
                mousePressed = false;
                sender.Invalidate();
                return GH_ObjectResponse.Release;
            }

            if (!topBand.Contains(e.CanvasLocation))
            {
                hovered = false;
            }

            if (clickArmed)
            {
                clickArmed = false;
                sender.Invalidate();
                return GH_ObjectResponse.Release;
            }

            return base.RespondToMouseUp(sender, e);
        }

        /// <summary>
        /// Hover tracking runs only when no button is held; drags fall through to the base
        /// behaviour.
        /// </summary>
        public override GH_ObjectResponse RespondToMouseMove(GH_Canvas sender, GH_CanvasMouseEvent e)
        {
            BriviMex.GetGuid owner = base.Owner as BriviMex.GetGuid;
            Point location = GH_Convert.ToPoint(e.CanvasLocation);

            if (e.Button != MouseButtons.None)
            {
                return base.RespondToMouseMove(sender, e);
            }

            // Entering the bottom band shows GetParam[7] as the description; leaving it restores
            // GetParam[0]. The top band does the same with GetParam[8].
            if (bottomBand.Contains(location))
            {
                if (!bottomHovered)
                {
                    bottomHovered = true;
                    owner.Description = owner.GetParam[7];
                    sender.Invalidate();
                }
                return GH_ObjectResponse.Handled;
            }

            if (bottomHovered)
            {
                bottomHovered = false;
                owner.Description = owner.GetParam[0];
                sender.Invalidate();
            }

            if (topBand.Contains(location))
            {
                if (!hovered)
                {
                    hovered = true;
                    owner.Description = owner.GetParam[8];
                    sender.Invalidate();
                }
                return GH_ObjectResponse.Handled;
            }

            if (hovered)
            {
                hovered = false;
                owner.Description = owner.GetParam[0];
                sender.Invalidate();
            }

            // When the pointer is over neither band, Release is returned after any hover state has
            // been reset.
            return GH_ObjectResponse.Release;
        }
    }
}
