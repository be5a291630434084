/*
 * Opens an image-viewing window. LoadImage hands its five arguments to the view model in a single
 * object array and builds the window around that view model. It then loads the images, and finally
 * shows and activates the window.
 */
using System;
using SelveVex.Modules.Views.ContentAndNavigation.ViewModel;

namespace SelveVex
{
    /// <summary>
    /// 图片查看的入口
    /// </summary>
    public static class App
    {
        /// <summary>
        /// 打开图片查看窗口
        /// </summary>
        /// <param name="tempImageDir">系统临时图片存放地址（旋转后的图片存放于此）</param>
        /// <param name="imagePath">选中图片路径</param>
        /// <param name="imageGroup">同组图片的文件名前缀，为空时浏览整个目录</param>
        /// <param name="saveAsDir">上次另存为的目录</param>
        /// <param name="saveAsDirChanged">另存为后收到新选的目录</param>
        public static void LoadImage(string tempImageDir, string imagePath, string imageGroup, string saveAsDir, Action<string> saveAsDirChanged)
        {
            var viewModel = new ContentAndNavigationViewModel(new object[] { tempImageDir, imagePath, imageGroup, saveAsDir, saveAsDirChanged });
            var window = new ImageViewWindow(viewModel);
            // This runs after the window's constructor has set its DataContext and initialised the
            // content view with this view model.
            viewModel.LoadImages();
            window.Show();
            window.Activate();
        }
    }
}
