using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using WelriLix.Common;
using WelriLix.PlainObject.MvcModel.Message;
using WelriLix.PlainObject.Sqlite;
using WelriLix.proxys;
using WelriLix.ViewModels;
using WelriLix.Views;

namespace WelriLix
{
    /// <summary>
    /// 消息中的文件和在线文件的显示
    /// </summary>
    public partial class RichTextboxDecoder
    {
        /// <summary>
        /// 文件消息 对象
        /// </summary>
        public FileRecordItem FileRecordItem { get; set; }

        partial void AppendFileRecord(Paragraph para, Filevo filevo, string sendTime, bool isSendMsg, string fromNo,
            string toUserNO, string fileReceiveKey,bool isPcSend,bool isGroup)
        {
            if (filevo == null) return;
            FileRecordItem fileRecordItem = new FileRecordItem();
            fileRecordItem.Filevo = filevo;
            fileRecordItem.FromNo = fromNo;
            fileRecordItem.ToUserNo = toUserNO;
            fileRecordItem.FileReceiveKey = fileReceiveKey;
            List<fileInfoModel> filelist = FileProxy.GetInstance().GetFileInfo(filevo.FileId);
            fileInfoModel model = null;
            if (filelist != null)
            {
                model = filelist.FirstOrDefault();
            }
            if (model == null)
            {
                model = new fileInfoModel();
                model.fileId = filevo.FileId;
                model.fileType = filevo.FileType;
                model.mtime = sendTime;
                model.name = filevo.Name;
                model.size = filevo.Size;
                model.status = ((int)FileStatusEnum.Prepare).ToString();
                FileProxy.GetInstance().Insert(model);
            }
            else
            {
                if ((isSendMsg && isPcSend))
                {
                    model.status = filevo.Status;
                }
                
            }

            if (string.IsNullOrEmpty(model.sourceUrl))
            {
                model.sourceUrl = ChatProcess2.FileSaveDir + filevo.Name;
            }

            fileRecordItem.SetFileInfo(model, !isPcSend && isSendMsg,isGroup);
            fileRecordItem.HorizontalAlignment = HorizontalAlignment.Left;
            fileRecordItem.Width = _width - para.Margin.Left - para.Margin.Right - para.Padding.Left - para.Padding.Right-30;
            para.Inlines.Add(fileRecordItem);
            FileRecordItem = fileRecordItem;
        }

        partial void AppendOnLineFileRecord(Paragraph para, OnLineFileVo filevo, string sendTime, bool isSendMsg, string targetId, string fileReceiveKey,bool isGroup)
        {
            if (filevo == null) return;
            if (filevo.SendInfo == null) return;
            var fileControl=new FileRecordControl();
            var fileControlModel=new FileRecordControlModel(filevo, isSendMsg, targetId, fileReceiveKey, isGroup);
            fileControl.Unloaded+= (sender, args) =>
            {
                fileControlModel.Cleanup();
            };
            fileControl.DataContext = fileControlModel;
            fileControl.HorizontalAlignment = HorizontalAlignment.Left;
            fileControl.Width = _width - para.Margin.Left - para.Margin.Right - para.Padding.Left - para.Padding.Right - 30;
            para.Inlines.Add(fileControl);
        }
    }
}
