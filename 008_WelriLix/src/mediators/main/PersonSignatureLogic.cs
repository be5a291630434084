using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WelriLix.Common;
using WelriLix.PlainObject.Enum;
using WelriLix.proxys;

namespace WelriLix.mediators.main
{
    /// <summary>
    /// 主窗口的个性签名：点击编辑，回车或失去焦点时保存到服务器
    /// </summary>
    public class PersonSignatureLogic
    {
        private static PersonSignatureLogic _instance;

        private TextBox _textBox;
        private string _signature = string.Empty;

        public static PersonSignatureLogic Instance
        {
            get { return _instance ?? (_instance = new PersonSignatureLogic()); }
        }

        private PersonSignatureLogic()
        {
        }

        public void SetUI(TextBox textBox, Border border)
        {
            _textBox = textBox;
            _textBox.Text = _signature;
            _textBox.KeyDown += (sender, e) =>
            {
                if (e.Key == Key.Enter)
                {
                    Keyboard.ClearFocus();
                    Save();
                }
            };
            _textBox.LostFocus += (sender, e) => Save();
        }

        /// <summary>
        /// 显示服务器上的签名
        /// </summary>
        public void SetSignature(string signature)
        {
            _signature = signature ?? string.Empty;
            if (_textBox != null)
            {
                _textBox.Dispatcher.BeginInvoke(new System.Action(() => _textBox.Text = _signature));
            }
        }

        private void Save()
        {
            string text = _textBox.Text ?? string.Empty;
            if (text == _signature)
            {
                return;
            }
            string previous = _signature;
            _signature = text;
            XMPPServerProxy.Instance.UpdateUserSigature(UserProxy.Instance.CurrentUserNo, text, arg =>
            {
                if (arg.Status != IqReceiveStatus.Success)
                {
                    LogHelper.WriteLog("修改个性签名失败:" + arg.Status);
                    SetSignature(previous);
                }
            });
        }
    }
}
