/*
 * Switches the application skin. Execute stores the chosen name in AppInitProxy and then, on the
 * UI thread, loads the matching XAML dictionary from the theme assembly and swaps it into the
 * application's merged resources. The static _currentSkin remembers the last dictionary this class
 * added, so the next switch can remove it first and only one skin dictionary stays merged.
 */
using System;
using System.Windows;
using System.Windows.Input;
using WelriLix.Common;
using WelriLix.proxys;

namespace WelriLix.ctrol
{
    /// <summary>
    /// 换肤：保存所选皮肤（如 "skin3"），并把皮肤资源字典合并到程序资源中
    /// </summary>
    public class ChangedSkinCommand : ICommand
    {
        private const string DefaultSkin = "skin1";

        private static ResourceDictionary _currentSkin;

        /// <summary>
        /// CanExecute always returns true, so this event never needs to be raised and subscriptions
        /// are discarded.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            // A null, empty or non-string parameter falls back to DefaultSkin.
            string skin = parameter as string;
            if (string.IsNullOrEmpty(skin))
            {
                skin = DefaultSkin;
            }
            if (AppInitProxy.Instance.Skin != skin)
            {
                AppInitProxy.Instance.Skin = skin;
            }
            var app = Application.Current;
            if (app == null)
            {
                return;
            }
            // Invoke waits until the skin is applied, so Execute can be called from any thread.
            app.Dispatcher.Invoke(new Action(() => ApplySkin(app, skin)));
        }

        private static void ApplySkin(Application app, string skin)
        {
            try
            {
                // For example, "skin3" loads Skins/skin3.xaml from the WelriLix.Theme assembly.
                // Setting Source loads the file, so a missing or broken skin throws here, before
                // the old dictionary is removed: the current skin stays in place and _currentSkin
                // is unchanged.
                var dictionary = new ResourceDictionary
                {
                    Source = new Uri(string.Format("pack://application:,,,/WelriLix.Theme;component/Skins/{0}.xaml", skin))
                };
                if (_currentSkin != null)
                {
                    app.Resources.MergedDictionaries.Remove(_currentSkin);
                }
                app.Resources.MergedDictionaries.Add(dictionary);
                _currentSkin = dictionary;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("加载皮肤失败：" + skin, ex);
            }
        }
    }
}
