/*
 * Holds one drop-down entry: the text shown and whether it can be picked.
 */
namespace WelriLix.PlainObject.MvcModel.PDCA.Models
{
    /// <summary>
    /// 下拉菜单的一项
    /// </summary>
    public class KeyValueEntity
    {
        public string DisplayName { get; set; }

        public bool IsEnabled { get; set; }
    }
}
