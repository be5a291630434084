using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using WelriLix.PlainObject.Sqlite;
using WelriLix.proxys;

namespace WelriLix.mvc.Common.ProcessProcotol
{
    /// <summary>
    /// 历史消息：显示到历史消息框，按内容搜索
    /// </summary>
    public class HistoryMessageHelper
    {
        /// <summary>
        /// 把消息追加显示到富文本框，返回显示出的消息
        /// </summary>
        public List<RichTextboxDecoder> AppendMessage(IEnumerable<IChatMessageModel> models, RichTextBox box, string fileReceiveKey)
        {
            return ChatProcess2.Decode(models.ToList(), box, fileReceiveKey).OfType<RichTextboxDecoder>().ToList();
        }

        /// <summary>
        /// 聊天记录中包含搜索内容的消息
        /// </summary>
        public List<IChatMessageModel> Search(MessageRecordProxy record, userHistoryModel model, string searchContent)
        {
            return record.GetList(model).Where(m => CheckChatMessageIsSearch(searchContent, m)).ToList();
        }

        /// <summary>
        /// 消息的文本是否包含搜索内容（撤回的消息不参与搜索）
        /// </summary>
        public bool CheckChatMessageIsSearch(string searchContent, IChatMessageModel model)
        {
            if (model == null || model.IsRevoke || string.IsNullOrEmpty(searchContent))
            {
                return false;
            }
            return ChatProcess2.GetSearchStr(model.Message)
                .Any(text => text != null && text.IndexOf(searchContent, StringComparison.OrdinalIgnoreCase) >= 0);
        }
    }
}
