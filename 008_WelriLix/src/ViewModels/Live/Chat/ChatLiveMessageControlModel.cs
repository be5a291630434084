/*
 * Decides which incoming chat messages a chat window displays and forwards them through the
 * Messenger. The token is ShowChatMessageToWindow followed by MessageKey, so only the receiver
 * registered under that key gets them. Non-live messages always pass. Live messages pass only when
 * they carry a Video whose action type is in the first case group. SetGroupId separately
 * broadcasts the group and meeting ids on the SetGroupTargetId token.
 */
using GalaSoft.MvvmLight.Messaging;
using WelriLix.PlainObject.Enum;
using WelriLix.PlainObject.MessageParam;
using WelriLix.PlainObject.MvcModel.Message;
using WelriLix.PlainObject.Sqlite;
using WelriLix.Services;
using WelriLix.ViewModels.Common;

namespace WelriLix.ViewModels.Live.Chat
{
    public class ChatLiveMessageControlModel : CommonModelBase
    {
        private bool _isShowFontSet;

        /// <summary>
        /// 是否显示聊天设置菜单
        /// </summary>
        public bool IsShowFontSet
        {
            get { return _isShowFontSet; }
            set { Set("IsShowFontSet", ref _isShowFontSet, value); }
        }

        public System.Windows.Input.ICommand ShowFontSetCommand { get; set; }

        /// <summary>
        /// 接收转发消息的窗口的键（与 ShowChatMessageToWindow 拼成消息令牌）
        /// </summary>
        public string MessageKey { get; set; }

        /// <summary>
        /// 设置主窗口的targetId
        /// </summary>
        /// <param name="groupId"></param>
        /// <param name="mettingId"></param>
        public void SetGroupId(string groupId, string mettingId)
        {
            Messenger.Default.Send<LiveMessageParam>(new LiveMessageParam() { GroupId = groupId, MettingId = mettingId }, MessengerTokenEnum.SetGroupTargetId);
        }

        public void ShowMessage(IChatMessageModel model, WelriLix.Common.Receive.ClientMessageData data)
        {
            // MsgType is text, so it is compared with the Live enum's integer value written as a
            // decimal string.
            if (data.MsgType == ((int)ChatType.Live).ToString())
            {
                // A live message without Video data is dropped and never shown.
                if (data.Video == null)
                {
                    return;
                }
                switch (data.Video.ActionType)
                {
                    case LiveActionType.Create://新建会议
                    case LiveActionType.Edit://会议变更
                    case LiveActionType.Cancel://会议取消
                    case LiveActionType.Start://开始发言
                    case LiveActionType.Stop://结束会议
                    case LiveActionType.AddDispatch://任务下发
                    case LiveActionType.EditDispatch://任务变更
                    case LiveActionType.CancelDispatch://任务取消
                    case LiveActionType.BellVoice://呼叫成员发言|摁铃
                    case LiveActionType.BellAVideo://呼叫成员发言，开启音视频
                    case LiveActionType.BellSVideo://呼叫成员发言，开启屏幕共享
                        ShowChatMessage(model);//聊天记录显示
                        break;
                    // These action types, and any type not listed, end in the default branch and
                    // are not forwarded to the window.
                    case LiveActionType.NoticeStart://会议即将开始通知
                    case LiveActionType.BellVoiceRsp://呼叫成员发言|摁铃---响应
                    case LiveActionType.BellAVideoRsp://呼叫成员发言，开启音视频---响应
                    case LiveActionType.BellSVideoRsp://呼叫成员发言，开启屏幕共享---响应
                    case LiveActionType.StopSVideo://停止屏幕共享
                    case LiveActionType.StopAVideo://停止音视频
                    case LiveActionType.StopVoice://结束发言
                    case LiveActionType.RemoveDispatch://任务取消提醒
                    default:
                        break;
                }
            }
            else
            {
                ShowChatMessage(model);
            }
        }

        /// <summary>
        /// 聊天消息转发
        /// </summary>
        /// <param name="model"></param>
        private void ShowChatMessage(IChatMessageModel model)
        {
            SyncContextSend(() =>
            {
                // MessageKey should be set before any message arrives; if it is null, the
                // concatenation yields only the enum name, which is a different token.
                Messenger.Default.Send<IChatMessageModel>(model, MessengerTokenEnum.ShowChatMessageToWindow.ToString() + MessageKey);
            });
        }
    }
}
