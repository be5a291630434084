/*
 * Gives selectable items an owner, so that their select and remove commands become calls on that
 * owner.
 */
namespace WelriLix.ViewModels.Meeting.ShowItemControlModel
{
    /// <summary>
    /// 选择项的所属选择器：项的选择、移除命令转到这里
    /// </summary>
    public interface IShowItemOperate
    {
        void SelectSpareItemModel(ItemModel item);

        void RemoveItemModel(ItemModel item);
    }
}
