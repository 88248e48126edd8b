/*
 * Draws two push buttons under a Grasshopper component's body and passes clicks and hovering on
 * them to the owning SelectGuid component. Layout reserves a strip below the standard layout for
 * the buttons. Render paints each button as a capsule whose look depends on a pressed flag. The
 * mouse handlers set and clear that flag and a hover flag. A left press calls the owner's select
 * or unselect routine and expires its solution, and the next release clears the pressed state.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;

using BriviMex;

namespace ComponentUi
{
    class CustomComponentAttributes : GH_ComponentAttributes
    {
        /// <summary>
        /// Rectangles in canvas coordinates for the left and right buttons, recomputed on every
        /// Layout.
        /// </summary>
        private RectangleF butonBounds;
        private RectangleF butonBounds_2;
        private RectangleF nButonBounds;
        private RectangleF nButonBounds_2;

        /// <summary>
        /// Set from a left press on the first button until the next mouse-up; Render then uses the
        /// Locked palette and skips the highlight.
        /// </summary>
        private bool rewolver_1;
        private bool rewolver_2;
        /// <summary>
        /// Set while the pointer rests on the first button, so the owner's text is swapped once on
        /// entry and once on exit rather than on every move.
        /// </summary>
        private bool hover_1;
        private bool hover_2;

        public CustomComponentAttributes(GH_Component owner) : base(owner)
        {
        }

        protected override void Layout()
        {
            // Bounds is reset before the base layout runs, and the buttons are then placed against
            // the Bottom that the base layout produced.
            Bounds = RectangleF.Empty;
            base.Layout();

            // Both buttons are 26 by 16 and start at the body's bottom edge. The first sits 8 in
            // from the left, the second at 37.5, so the gap between them is 37.5 - (8 + 26) = 3.5.
            butonBounds = new RectangleF(Bounds.Left + 8, Bounds.Bottom, 26, 16);
            nButonBounds = butonBounds;

            butonBounds_2 = new RectangleF(Bounds.Left + 37 + 0.5f, Bounds.Bottom, 26, 16);
            nButonBounds_2 = butonBounds_2;

            // The unions grow Bounds downward by 16 so the component's outline encloses the
            // buttons, and the extra 4 adds a margin, making it 20 taller than the base layout.
            Bounds = RectangleF.Union(Bounds, butonBounds);
            Bounds = RectangleF.Union(Bounds, butonBounds_2);

            Bounds = new RectangleF(Bounds.Location.X, Bounds.Location.Y, Bounds.Width, Bounds.Height + 4); // +4  extension for buttons
        }

        protected override void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel)
        {
            // The body is drawn first so the buttons paint over it; every channel other than
            // Objects stops here.
            base.Render(canvas, graphics, channel);

            if (channel != GH_CanvasChannel.Objects)
            {
                return;
            }

            GH_PaletteStyle button_1_StyleLeft;
            GH_Capsule button_1_CapsuleLeft;
            GH_PaletteStyle button_2_StyleLeft;
            GH_Capsule button_2_CapsuleLeft;

            // przycisk ZAZNACZ
            if (rewolver_1)
            {
                button_1_StyleLeft = GH_CapsuleRenderEngine.GetImpliedStyle(GH_Palette.Locked, base.Selected, base.Owner.Locked, true);
                button_1_CapsuleLeft = GH_Capsule.CreateCapsule(butonBounds, GH_Palette.Locked, 5, 0);
            }
            else
            {
                button_1_StyleLeft = GH_CapsuleRenderEngine.GetImpliedStyle(GH_Palette.Grey, base.Selected, base.Owner.Locked, true);
                button_1_CapsuleLeft = GH_Capsule.CreateCapsule(butonBounds, GH_Palette.Grey, 5, 0);
            }
            // Without the highlight a pressed button looks flat, and each capsule is built on
            // every render and disposed after its outline is drawn.
            button_1_CapsuleLeft.Render(graphics, BriviMex.Properties.Resources.oFu5fOd8MN(), button_1_StyleLeft);

            if (!rewolver_1)
            {
                button_1_CapsuleLeft.RenderEngine.RenderHighlight(graphics);
            }
            button_1_CapsuleLeft.RenderEngine.RenderOutlines(graphics, canvas.Viewport.Zoom, button_1_StyleLeft);
            button_1_CapsuleLeft.Dispose();

            if (rewolver_2)
            {
                button_2_StyleLeft = GH_CapsuleRenderEngine.GetImpliedStyle(GH_Palette.Locked, base.Selected, base.Owner.Locked, true);
                button_2_CapsuleLeft = GH_Capsule.CreateCapsule(butonBounds_2, GH_Palette.Locked, 5, 0);
            }
            else
            {
                button_2_StyleLeft = GH_CapsuleRenderEngine.GetImpliedStyle(GH_Palette.Grey, base.Selected, base.Owner.Locked, true);
                button_2_CapsuleLeft = GH_Capsule.CreateCapsule(butonBounds_2, GH_Palette.Grey, 5, 0);
            }
            button_2_CapsuleLeft.Render(graphics, BriviMex.Properties.Resources.WRPUOPfBHq(), button_2_StyleLeft);

            if (!rewolver_2)
            {
                button_2_CapsuleLeft.RenderEngine.RenderHighlight(graphics);
            }
            button_2_CapsuleLeft.RenderEngine.RenderOutlines(graphics, canvas.Viewport.Zoom, button_2_StyleLeft);
            button_2_CapsuleLeft.Dispose();
        }

        public override GH_ObjectResponse RespondToMouseDown(GH_Canvas sender, GH_CanvasMouseEvent e)
        {
            // The cast is needed because the button actions and the Message, Description and
            // GetParam members used here belong to SelectGuid.
            SelectGuid owner = base.Owner as SelectGuid;

            // A press counts only with the left button at zoom 0.5 or more. Capture makes the
            // following mouse-up come to this object, which clears the pressed flag.
            if (e.Button == MouseButtons.Left && sender.Viewport.Zoom >= 0.5f && butonBounds.Contains(e.CanvasLocation))
            {
                rewolver_1 = true;
                owner.SelectGuids_Click();
                owner.ExpireSolution(true);
                return GH_ObjectResponse.Capture;
            }

            if (e.Button == MouseButtons.Left && sender.Viewport.Zoom >= 0.5f && butonBounds_2.Contains(e.CanvasLocation))
            {
                rewolver_2 = true;
                owner.UnSelectGuids_Click();
                owner.ExpireSolution(true);
                return GH_ObjectResponse.Capture;
            }

            return base.RespondToMouseDown(sender, e);
        }

        public override GH_ObjectResponse RespondToMouseUp(GH_Canvas sender, GH_CanvasMouseEvent e)
        {
            // Only the first pressed flag found is cleared and repainted before Release ends the
            // capture.
            if (!butonBounds.Contains(e.CanvasLocation))
            {
                hover_1 = false;
            }
            if (rewolver_1)
            {
                rewolver_1 = false;
                sender.Invalidate();
                return GH_ObjectResponse.Release;
            }

            if (!butonBounds_2.Contains(e.CanvasLocation))
            {
                hover_2 = false;
            }
            if (rewolver_2)
            {
                rewolver_2 = false;
                sender.Invalidate();
                return GH_ObjectResponse.Release;
            }

            return base.RespondToMouseUp(sender, e);
        }

        public override GH_ObjectResponse RespondToMouseMove(GH_Canvas sender, GH_CanvasMouseEvent e)
        {
            SelectGuid owner = base.Owner as SelectGuid;
            System.Drawing.Point point = GH_Convert.ToPoint(e.CanvasLocation);

            // The hover text changes only when no mouse button is held; drags go to the base
            // handling.
            if (e.Button != MouseButtons.None)
            {
                return base.RespondToMouseMove(sender, e);
            }

            // Entering the first button shows a table string and GetParam entry 3, and leaving
            // restores an empty message and entry 0; the second button does the same with entry 4.
            if (butonBounds.Contains(point))
            {
                if (!hover_1)
                {
                    owner.Message = StringTable.Default.p3FUn4AA20(42374);
                    owner.Description = owner.GetParam[3];
                    hover_1 = true;
                    sender.Invalidate();
                }
                return GH_ObjectResponse.Capture;
            }

            if (hover_1)
            {
                owner.Message = "";
                owner.Description = owner.GetParam[0];
                hover_1 = false;
                sender.Invalidate();
            }

            if (butonBounds_2.Contains(point))
            {
                if (!hover_2)
                {
                    owner.Message = StringTable.Default.p3FUn4AA20(42400);
                    owner.Description = owner.GetParam[4];
                    hover_2 = true;
                    sender.Invalidate();
                }
                return GH_ObjectResponse.Capture;
            }

            if (hover_2)
            {
                owner.Message = "";
                owner.Description = owner.GetParam[0];
                hover_2 = false;
                sender.Invalidate();
            }

            // With the pointer over neither button, Release lets other objects receive later
            // moves.
            return GH_ObjectResponse.Release;
        }
    }
}
