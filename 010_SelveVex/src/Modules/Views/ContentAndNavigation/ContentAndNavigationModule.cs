namespace SelveVex.Modules.Views.ContentAndNavigation
{
    /// <summary>
    /// 图片查看模块类
    /// </summary>
    public class ContentAndNavigationModule
    {
    }
}
