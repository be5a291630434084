/*
 * Lists the node kinds of the user selection tree and the group kinds, and each group kind is
 * tagged with the labels shown for it in the tree and in search results.
 */
namespace WelriLix.ViewModels.UserSelectNew.NodeItem
{
    /// <summary>
    /// 选择树节点类型
    /// </summary>
    public enum NodeItemType
    {
        OrganRoot,
        Organ,
        UserRoot,
        User,
        GroupRoot,
        Group,
        Campus,
        Grade,
        AdminClassRoot,
        AdminClass,
        Student
    }

    /// <summary>
    /// 群节点类型
    /// </summary>
    public enum GroupNodeType
    {
        /// <summary>
        /// RootName labels the group's root node in the tree, and SearchName labels matches in
        /// search results.
        /// </summary>
        [NodeItem(RootName = "我的群组", SearchName = "群组")]
        Group,
        [NodeItem(RootName = "我的讨论组", SearchName = "讨论组")]
        Discuss,
        [NodeItem(RootName = "我的项目组", SearchName = "项目组")]
        Project
    }
}
