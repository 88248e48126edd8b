/*
 * Gives Grasshopper components custom canvas behaviour: double-clicking a component whose owner is
 * an ObjectTypeFilters calls its ToggleActive instead of the default action, while any other owner
 * keeps the base double-click response.
 */
using Grasshopper.GUI.Canvas;
using Grasshopper.GUI;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;


#pragma warning disable CS1574 // XML コメント内の cref 属性が解決できませんでした

namespace BriviMex
{
    #region コンポーネントの拡張設定

    /** コンポーネントの新しいスタイル設定：参考資料 **/
    /* https://discourse.mcneel.com/t/anyone-know-how-to-change-the-background-color-of-a-single-grasshopper-component/54372 */

    // 新しいコンポーネントスタイルを作った場合　ComponentAttributes: だけ書き換えればOK => スタイル設定onlyのコンポーネント
    public class LanlalorComponentAttributes : GH_ComponentAttributes
    {
        public LanlalorComponentAttributes(IGH_Component owner) : base(owner)
        {
        }

        public override GH_ObjectResponse RespondToMouseDoubleClick(GH_Canvas sender, GH_CanvasMouseEvent e)
        {
            if (base.Owner is ObjectTypeFilters)
            {
                (base.Owner as ObjectTypeFilters).ToggleActive();
                // Returning Handled stops the base double-click handling from also running for
                // this owner.
                return GH_ObjectResponse.Handled;
            }
            return base.RespondToMouseDoubleClick(sender, e);
        }
    }

    #endregion
}
