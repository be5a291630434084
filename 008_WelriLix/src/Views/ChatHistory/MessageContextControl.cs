/*
 * Shows the chat history around one message found by search. The control builds a read-only
 * rich-text view with a return button, and its model loads the surrounding messages and writes
 * them into that view. ShowContextModel reads up to ContextCount messages on each side on a worker
 * task and joins them, earlier block first. It then switches to the UI thread to redraw the
 * document and make the control visible. The return button only collapses the control, so the last
 * content stays until the next call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using WelriLix.Common;
using WelriLix.mvc.Common.ProcessProcotol;
using WelriLix.PlainObject.Sqlite;
using WelriLix.proxys;

namespace WelriLix.Views.ChatHistory
{
    /// <summary>
    /// 搜索结果的上下文：选中一条搜索到的消息时，显示它前后的聊天记录
    /// </summary>
    public class MessageContextControl : UserControl
    {
        private readonly MessageContextControlModel _controlModel;

        public MessageContextControl()
        {
            // IsDocumentEnabled lets hyperlinks and embedded elements inside the read-only
            // document still respond to the user.
            RichTextBox box = new RichTextBox()
            {
                IsReadOnly = true,
                IsDocumentEnabled = true,
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto
            };
            // 返回：收起上下文，回到它盖住的搜索结果
            Button btnReturn = new Button() { Content = "返回", HorizontalAlignment = HorizontalAlignment.Left, Margin = new Thickness(2) };
            btnReturn.Click += (sender, e) => Visibility = Visibility.Collapsed;
            // DockPanel lets its last child fill the remaining space, so the box takes everything
            // below the top-docked button.
            DockPanel.SetDock(btnReturn, Dock.Top);
            DockPanel panel = new DockPanel();
            panel.Children.Add(btnReturn);
            panel.Children.Add(box);
            Content = panel;
            // The model gets the box to write into and the control itself, which it shows and
            // whose Dispatcher it uses.
            _controlModel = new MessageContextControlModel(this, box);
        }

        public MessageContextControlModel GetControlModel()
        {
            return _controlModel;
        }
    }

    /// <summary>
    /// 上下文的数据：选中消息前后各若干条
    /// </summary>
    public class MessageContextControlModel
    {
        /// <summary>
        /// 前后各显示的条数
        /// </summary>
        private const int ContextCount = 10;

        private readonly UserControl _control;
        private readonly RichTextBox _box;
        /// <summary>
        /// One random key per model instance, passed to HistoryMessageHelper on every render.
        /// </summary>
        private readonly string _fileReceiveKey = Guid.NewGuid().ToString("N");

        public MessageContextControlModel(UserControl control, RichTextBox box)
        {
            _control = control;
            _box = box;
        }

        /// <summary>
        /// 显示消息的上下文
        /// </summary>
        public void ShowContextModel(IChatMessageModel model)
        {
            if (model == null)
            {
                return;
            }
            // The message type is read on the calling thread and captured for both queries on the
            // worker task.
            var msgType = MessageCatcheProxy.GetMessageType(model);
            Task.Factory.StartNew(() =>
            {
                // 之前的（含选中的这条）和之后的
                IEnumerable<IChatMessageModel> before = ChatHistoryHelper.Instance.GetList(model.TargetId, model.Mtime, ContextCount, msgType, true) ?? new List<IChatMessageModel>();
                IEnumerable<IChatMessageModel> after = ChatHistoryHelper.Instance.GetList(model.TargetId, model.Mtime, -ContextCount, msgType, false) ?? new List<IChatMessageModel>();
                // A null result from either query has already become an empty list, so Concat
                // never sees null; ToList does the joining on the worker thread.
                return before.Concat(after).ToList();
            }).ContinueWith(task =>
            {
                // A failed read is only logged; the control keeps its old content and is not
                // shown.
                if (task.Exception != null)
                {
                    LogHelper.WriteLog(GetType(), "读取消息上下文失败：" + task.Exception);
                    return;
                }
                // The document and visibility are changed through the control's Dispatcher because
                // this continuation may run off the UI thread.
                _control.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // The earlier context is removed first, so each call shows only one message's
                    // surroundings.
                    _box.Document.Blocks.Clear();
                    new HistoryMessageHelper().AppendMessage(task.Result, _box, _fileReceiveKey);
                    _control.Visibility = Visibility.Visible;
                }));
            });
        }
    }
}
