/*
 * Starts reading offline messages when _readOfflineMessage arrives. It marks reading as started,
 * prepares the offline cache, and then asks the server for offline messages. Each successful reply
 * is converted on a background task. A positive result asks the server again, and any other result
 * shows the messages and marks reading done. A failed reply marks reading done at once, so
 * IsReadMessage ends up true on both paths.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using WelriLix.agsXMPPNet.EventArg;
using WelriLix.Common;
using WelriLix.Common.Receive;
using WelriLix.mediators;
using WelriLix.PlainObject.Enum;
using WelriLix.proxys;

namespace WelriLix.mvc.mediators
{
    public class MainOffLineMessageMediator : MediatorBase
    {
        public MainOffLineMessageMediator(MainWindow1 main)
            : base("MainOffLineMessageMediator", main)
        {

        }

        public override System.Collections.Generic.List<string> LstNotification()
        {
            return new System.Collections.Generic.List<string>()
            {   
                "_readOfflineMessage" 
            };
        }

        public override void RefreshUI(WelriLix.core.INotification action)
        {
            base.RefreshUI(action);
            switch (action.GetNotificationType())
            {
                case "_readOfflineMessage":
                    XMPPServerProxy.Instance.IsStartRead = true;
                    MessageCatcheProxy.Instance.InitOffLineMessage();
                    LoadOfflineMessageOnline();
                    break;
                default:
                    break;
            }
        }

        private void LoadOfflineMessageOnline()
        {
            // The callback can run again through the recursive call below, so one notification may
            // fetch several replies in turn.
            XMPPServerProxy.Instance.GetOffLineMessage(arg =>
            {
                switch (arg.Status)
                {
                    case IqReceiveStatus.Success:     //数据接收OK
                        // arg.UserState is passed as the task state; if it is not a
                        // JsonOfflineMessage the cast gives null.
                        System.Threading.Tasks.Task.Factory.StartNew((obj) =>
                        {
                            int res = MessageCatcheProxy.Instance.OfflineMessageToOnLine(obj as JsonOfflineMessage);
                            // A positive count from the conversion triggers another request; zero
                            // or less ends the loop.
                            if (res > 0)
                            {
                                LoadOfflineMessageOnline();
                            }
                            else
                            {
                                MessageCatcheProxy.Instance.ShowOffLineMessage();
                                XMPPServerProxy.Instance.IsReadMessage = true;
                            }
                        }, arg.UserState);
                        break;
                    default:      //网络错误或其他消息
                        // Network or other failures end reading without showing cached offline
                        // messages.
                        XMPPServerProxy.Instance.IsReadMessage = true;
                        break;
                }
            });
        }
    }
}
