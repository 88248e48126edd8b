/*
 * Adds two small push buttons below a Grasshopper component's standard box and wires them to the
 * owning LockGuid component. Layout builds the button rectangles under the base layout. Render,
 * RespondToMouseDown and the hover checks in RespondToMouseMove all read those rectangles, so
 * Layout must run before them. Mouse-down on a button calls LockGuids or UnLockGuids, sets a
 * pressed flag and expires the solution. Render draws a pressed button in the Locked palette until
 * mouse-up clears the flag, and hovering swaps the owner's Message and Description.
 */
using BriviMex;
using BriviMex.Properties;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;
using System.Drawing;
using System.Windows.Forms;

namespace LayoutAttributes {
    internal partial class CustomComponentAttributes : GH_ComponentAttributes {
        private RectangleF leftButtonBounds;
        private RectangleF leftButtonSnapshot;
        private RectangleF rightButtonBounds;
        private RectangleF rightButtonSnapshot;
        /// <summary>
        /// Pressed flags are set on mouse-down and cleared on the next mouse-up; Render picks each
        /// button's palette from them.
        /// </summary>
        private bool leftPressed;
        private bool rightPressed;
        /// <summary>
        /// Hover flags make Message and Description change only when the pointer enters or leaves a
        /// button, not on every move.
        /// </summary>
        private bool leftHovered;
        private bool rightHovered;

        public CustomComponentAttributes(GH_Component owner) : base(owner) {
        }

        protected override void Layout() {
            Bounds = RectangleF.Empty;
            base.Layout();

            // Both buttons start at the base layout's bottom edge and are 26 wide by 16 tall: the
            // left spans Left+8 to Left+34 and the right spans Left+37.5 to Left+63.5, leaving a
            // 3.5 gap.
            leftButtonBounds = new RectangleF(Bounds.Left + 8f, Bounds.Bottom, 26f, 16f);
            leftButtonSnapshot = leftButtonBounds;

            rightButtonBounds = new RectangleF(Bounds.Left + 37.5f, Bounds.Bottom, 26f, 16f);
            rightButtonSnapshot = rightButtonBounds;

            // Taking the union makes the component outline enclose both buttons. The 4 units added
            // after it make the box 20 units taller than the base layout: 16 for the buttons plus
            // 4 of padding.
            Bounds = RectangleF.Union(Bounds, leftButtonBounds);
            Bounds = RectangleF.Union(Bounds, rightButtonBounds);
            Bounds = new RectangleF(Bounds.Location.X, Bounds.Location.Y, Bounds.Width, Bounds.Height + 4f);
        }

        protected override void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel) {
            base.Render(canvas, graphics, channel);
            // Buttons are drawn only on the objects channel, after the base has drawn the
            // component body.
            if (channel != GH_CanvasChannel.Objects) {
                return;
            }

            GH_PaletteStyle leftStyle;
            GH_Capsule leftCapsule;
            if (leftPressed) {
                leftStyle = GH_CapsuleRenderEngine.GetImpliedStyle(GH_Palette.Locked, Selected, Owner.Locked, true);
                leftCapsule = GH_Capsule.CreateCapsule(leftButtonBounds, GH_Palette.Locked, 5, 0);
            } else {
                leftStyle = GH_CapsuleRenderEngine.GetImpliedStyle(GH_Palette.Black, Selected, Owner.Locked, true);
                leftCapsule = GH_Capsule.CreateCapsule(leftButtonBounds, GH_Palette.Black, 5, 0);
            }
            leftCapsule.Render(graphics, Resources.qeiHiea6RG(), leftStyle);
            // The highlight is left off while a button is pressed, so a held button looks flat.
            if (!leftPressed) {
                leftCapsule.RenderEngine.RenderHighlight(graphics);
            }
            leftCapsule.RenderEngine.RenderOutlines(graphics, canvas.Viewport.Zoom, leftStyle);
            leftCapsule.Dispose();

            GH_PaletteStyle rightStyle;
            GH_Capsule rightCapsule;
            if (rightPressed) {
                rightStyle = GH_CapsuleRenderEngine.GetImpliedStyle(GH_Palette.Locked, Selected, Owner.Locked, true);
                rightCapsule = GH_Capsule.CreateCapsule(rightButtonBounds, GH_Palette.Locked, 5, 0);
            } else {
                rightStyle = GH_CapsuleRenderEngine.GetImpliedStyle(GH_Palette.Black, Selected, Owner.Locked, true);
                rightCapsule = GH_Capsule.CreateCapsule(rightButtonBounds, GH_Palette.Black, 5, 0);
            }
            rightCapsule.Render(graphics, Resources.Bs35zijHAK(), rightStyle);
            if (!rightPressed) {
                rightCapsule.RenderEngine.RenderHighlight(graphics);
            }
            rightCapsule.RenderEngine.RenderOutlines(graphics, canvas.Viewport.Zoom, rightStyle);
            rightCapsule.Dispose();
        }

        public override GH_ObjectResponse RespondToMouseDown(GH_Canvas sender, GH_CanvasMouseEvent e) {
            LockGuid lockGuid = Owner as LockGuid;

            // A click counts as a button press only with the left mouse button at zoom 0.5 or
            // more; otherwise the event goes to the base handler.
            if (e.Button == MouseButtons.Left && sender.Viewport.Zoom >= 0.5f && leftButtonBounds.Contains(e.CanvasLocation)) {
                leftPressed = true;
                lockGuid.LockGuids();
                // ExpireSolution(true) makes the owner solve again after the lock call.
                lockGuid.ExpireSolution(true);
                return GH_ObjectResponse.Handled;
            }

            if (e.Button == MouseButtons.Left && sender.Viewport.Zoom >= 0.5f && rightButtonBounds.Contains(e.CanvasLocation)) {
                rightPressed = true;
                lockGuid.UnLockGuids();
                lockGuid.ExpireSolution(true);
                return GH_ObjectResponse.Handled;
            }

            return base.RespondToMouseDown(sender, e);
        }

        public override GH_ObjectResponse RespondToMouseUp(GH_Canvas sender, GH_CanvasMouseEvent e) {
            // A release outside a button clears its hover flag. Returning early after a left
            // release skips the right-button checks for that event.
            if (!leftButtonBounds.Contains(e.CanvasLocation)) {
                leftHovered = false;
            }
            if (leftPressed) {
                leftPressed = false;
                sender.Invalidate();
                return GH_ObjectResponse.Release;
            }

            if (!rightButtonBounds.Contains(e.CanvasLocation)) {
                rightHovered = false;
            }
            if (rightPressed) {
                rightPressed = false;
                sender.Invalidate();
                return GH_ObjectResponse.Release;
            }

            return base.RespondToMouseUp(sender, e);
        }

        public override GH_ObjectResponse RespondToMouseMove(GH_Canvas sender, GH_CanvasMouseEvent e) {
            LockGuid lockGuid = Owner as LockGuid;
            Point point = GH_Convert.ToPoint(e.CanvasLocation);

            // Hover handling runs only while no mouse button is held, so dragging keeps the base
            // behaviour.
            if (e.Button != MouseButtons.None) {
                return base.RespondToMouseMove(sender, e);
            }

            if (leftButtonBounds.Contains(point)) {
                if (!leftHovered) {
                    // On entering the left button, the owner shows a table string as its message
                    // and GetParam[3] as its description. Leaving restores an empty message and
                    // GetParam[0].
                    lockGuid.Message = StringTable.Default.p3FUn4AA20(29416);
                    lockGuid.Description = lockGuid.GetParam[3];
                    leftHovered = true;
                    sender.Invalidate();
                }
                return GH_ObjectResponse.Handled;
            }

            if (leftHovered) {
                lockGuid.Message = "";
                lockGuid.Description = lockGuid.GetParam[0];
                leftHovered = false;
                sender.Invalidate();
            }

            if (rightButtonBounds.Contains(point)) {
                if (!rightHovered) {
                    // The right button follows the same pattern, with its own string and
                    // GetParam[4].
                    lockGuid.Message = StringTable.Default.p3FUn4AA20(29438);
                    lockGuid.Description = lockGuid.GetParam[4];
                    rightHovered = true;
                    sender.Invalidate();
                }
                return GH_ObjectResponse.Handled;
            }

            if (rightHovered) {
                lockGuid.Message = "";
                lockGuid.Description = lockGuid.GetParam[0];
                rightHovered = false;
                sender.Invalidate();
            }

            // When the pointer is over neither button, the move is released rather than passed to
            // the base handler.
            return GH_ObjectResponse.Release;
        }
    }
}
