/*
 * Mediator for the skin window. On Dispose it first releases its key from PopWindowMangerProxy and
 * then runs the base disposal.
 */
using System.Windows;
using WelriLix.proxys;

namespace WelriLix.mediators
{
    /// <summary>
    /// 换肤窗口：关闭、最小化，关闭时从弹出窗口管理中移除（换肤本身由窗口执行 ChangedSkinCommand）
    /// </summary>
    public class ChangeSkinMediator : PopUpMangerMediator
    {
        private readonly string _key;

        public ChangeSkinMediator(string key, Window ui)
            : base(key, ui)
        {
            // The key is kept so that Dispose can release exactly this window's entry.
            _key = key;
        }

        public override void Dispose()
        {
            ((PopWindowMangerProxy)_facde.GetProxy(ProxyName.PopWindowMangerProxy)).Dispose(_key);
            base.Dispose();
        }
    }
}
