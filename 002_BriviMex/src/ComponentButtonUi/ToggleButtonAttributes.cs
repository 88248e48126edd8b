/*
 * Adds two clickable buttons below a Grasshopper component and ties them to its owner, which must
 * be a HideGuid. Layout places both buttons under the standard component body and grows Bounds to
 * include them. Render draws them on the wires channel, using a pressed look while the mouse is
 * held. Mouse down on the right button calls ShowGuids and on the left calls HideGuids, then
 * re-solves; mouse up clears the pressed flag. Mouse move swaps the owner's Message and
 * Description while the pointer rests on a button.
 */
using System.Drawing;
using System.Windows.Forms;
using BriviMex;
using BriviMex.Properties;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;

namespace ComponentButtonUi
{
    internal partial class ToggleButtonAttributes : GH_ComponentAttributes
    {
        private RectangleF outputButtonBounds;
        private RectangleF cachedOutputBounds;
        private RectangleF inputButtonBounds;
        private RectangleF cachedInputBounds;
        private bool outputPressed;
        private bool inputPressed;
        private bool outputHovered;
        private bool inputHovered;

        public ToggleButtonAttributes(GH_Component owner) : base(owner)
        {
        }

        protected override void Layout()
        {
            // Clearing Bounds first makes base.Layout size the body from scratch, so the unions
            // below do not pile onto the previous layout's extra height on each call.
            Bounds = RectangleF.Empty;
            base.Layout();
            // Both buttons are 26 by 16 and start at the body's bottom edge. The left one spans
            // x+8 to x+34 and this one x+37.5 to x+63.5, leaving a 3.5-unit gap between them.
            outputButtonBounds = new RectangleF(Bounds.Left + 37.5f, Bounds.Bottom, 26f, 16f);
            cachedOutputBounds = outputButtonBounds;
            inputButtonBounds = new RectangleF(Bounds.Left + 8f, Bounds.Bottom, 26f, 16f);
            cachedInputBounds = inputButtonBounds;
            Bounds = RectangleF.Union(Bounds, outputButtonBounds);
            Bounds = RectangleF.Union(Bounds, inputButtonBounds);
            // The union adds the 16-unit button height below the body; the extra 4 units leave a
            // margin under the buttons.
            Bounds = new RectangleF(Bounds.X, Bounds.Y, Bounds.Width, Bounds.Height + 4f);
        }

        protected override void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel)
        {
            base.Render(canvas, graphics, channel);
            // The body is drawn by base.Render on its own channels; the buttons are drawn only in
            // the wires pass.
            if (channel != GH_CanvasChannel.Wires)
            {
                return;
            }

            GH_PaletteStyle showStyle;
            GH_Capsule showCapsule;
            // While held down, the button uses the Locked palette and skips the highlight, so it
            // looks pressed. Otherwise it uses the Black palette with a highlight.
            if (outputPressed)
            {
                showStyle = GH_CapsuleRenderEngine.GetImpliedStyle(GH_Palette.Locked, Selected, Owner.Locked, true);
                showCapsule = GH_Capsule.CreateCapsule(outputButtonBounds, GH_Palette.Locked, 5, 0);
            }
            else
            {
                showStyle = GH_CapsuleRenderEngine.GetImpliedStyle(GH_Palette.Black, Selected, Owner.Locked, true);
                showCapsule = GH_Capsule.CreateCapsule(outputButtonBounds, GH_Palette.Black, 5, 0);
            }
            showCapsule.Render(graphics, Resources.ShowGuidsIcon, showStyle);
            if (!outputPressed)
            {
                showCapsule.RenderEngine.RenderHighlight(graphics);
            }
            showCapsule.RenderEngine.RenderOutlines(graphics, canvas.Viewport.Zoom, showStyle);
            showCapsule.Dispose();

            GH_PaletteStyle hideStyle;
            GH_Capsule hideCapsule;
            if (inputPressed)
            {
                hideStyle = GH_CapsuleRenderEngine.GetImpliedStyle(GH_Palette.Locked, Selected, Owner.Locked, true);
                hideCapsule = GH_Capsule.CreateCapsule(inputButtonBounds, GH_Palette.Locked, 5, 0);
            }
            else
            {
                hideStyle = GH_CapsuleRenderEngine.GetImpliedStyle(GH_Palette.Black, Selected, Owner.Locked, true);
                hideCapsule = GH_Capsule.CreateCapsule(inputButtonBounds, GH_Palette.Black, 5, 0);
            }
            hideCapsule.Render(graphics, Resources.HideGuidsIcon, hideStyle);
            if (!inputPressed)
            {
                hideCapsule.RenderEngine.RenderHighlight(graphics);
            }
            hideCapsule.RenderEngine.RenderOutlines(graphics, canvas.Viewport.Zoom, hideStyle);
            hideCapsule.Dispose();
        }

        /// <summary>
        /// A hit on either button runs the owner's action and then ExpireSolution(true), so the
        /// component re-solves with the new state. Returning Capture keeps the mouse with these
        /// attributes until the matching mouse up.
        /// </summary>
        public override GH_ObjectResponse RespondToMouseDown(GH_Canvas sender, GH_CanvasMouseEvent e)
        {
            HideGuid owner = Owner as HideGuid;

            // A press counts only for the left button at zoom 0.5 or higher. Below that zoom,
            // clicks go to the default component handling.
            bool onShowButton = e.Button == MouseButtons.Left
                && sender.Viewport.Zoom >= 0.5f
                && outputButtonBounds.Contains(e.CanvasLocation);
            if (onShowButton)
            {
                outputPressed = true;
                owner.ShowGuids();
                owner.ExpireSolution(true);
                return GH_ObjectResponse.Capture;
            }

            bool onHideButton = e.Button == MouseButtons.Left
                && sender.Viewport.Zoom >= 0.5f
                && inputButtonBounds.Contains(e.CanvasLocation);
            if (onHideButton)
            {
                inputPressed = true;
                owner.HideGuids();
                owner.ExpireSolution(true);
                return GH_ObjectResponse.Capture;
            }

            return base.RespondToMouseDown(sender, e);
        }

        /// <summary>
        /// Only one pressed flag can be set per press, so at most one branch releases. Hover on the
        /// left button is reset here only when the right button was not the one pressed.
        /// </summary>
        public override GH_ObjectResponse RespondToMouseUp(GH_Canvas sender, GH_CanvasMouseEvent e)
        {
            if (!outputButtonBounds.Contains(e.CanvasLocation))
            {
                outputHovered = false;
            }
            if (outputPressed)
            {
                outputPressed = false;
                // The redraw repaints the button in its unpressed palette.
                sender.Invalidate();
                return GH_ObjectResponse.Release;
            }

            if (!inputButtonBounds.Contains(e.CanvasLocation))
            {
                inputHovered = false;
            }
            if (inputPressed)
            {
                inputPressed = false;
                sender.Invalidate();
                return GH_ObjectResponse.Release;
            }

            return base.RespondToMouseUp(sender, e);
        }

        public override GH_ObjectResponse RespondToMouseMove(GH_Canvas sender, GH_CanvasMouseEvent e)
        {
            HideGuid owner = Owner as HideGuid;
            Point point = GH_Convert.ToPoint(e.CanvasLocation);

            // While any mouse button is held, hover tracking is skipped and the default drag
            // handling runs.
            if (e.Button != MouseButtons.None)
            {
                return base.RespondToMouseMove(sender, e);
            }

            if (outputButtonBounds.Contains((PointF)point))
            {
                // The hovered flag makes the Message and Description swap, and the redraw, happen
                // once on entry rather than on every move inside the button.
                if (!outputHovered)
                {
                    owner.Message = StringTable.Default.GetString(17218);
                    owner.Description = owner.GetParam[4];
                    outputHovered = true;
                    sender.Invalidate();
                }
                return GH_ObjectResponse.Capture;
            }

            // On leaving the right button, Message is cleared and Description is set back to
            // GetParam[0]. This happens before the left-button test, so moving straight between
            // buttons restores and then reapplies.
            if (outputHovered)
            {
                owner.Message = "";
                owner.Description = owner.GetParam[0];
                outputHovered = false;
                sender.Invalidate();
            }

            if (inputButtonBounds.Contains((PointF)point))
            {
                if (!inputHovered)
                {
                    owner.Message = StringTable.Default.GetString(17240);
                    owner.Description = owner.GetParam[3];
                    inputHovered = true;
                    sender.Invalidate();
                }
                return GH_ObjectResponse.Capture;
            }

            if (inputHovered)
            {
                owner.Message = "";
                owner.Description = owner.GetParam[0];
                inputHovered = false;
                sender.Invalidate();
            }
            // When the pointer is over neither button, the mouse is released back to the canvas.
            return GH_ObjectResponse.Release;
        }
    }
}
