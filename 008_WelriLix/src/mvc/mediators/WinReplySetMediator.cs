/*
 * Drives the dialog for editing auto-reply or quick-reply messages, and the ReplyType given to the
 * constructor chooses which facade proxy loads and stores them. The list's selected row is the
 * stored default reply: selecting a row makes it the default, and SetIsDefault selects whichever
 * row the proxy reports as default. Edit and Add put a row into edit mode. Enter, focus loss, a
 * selection change or Delete ends editing, and SetAllEditFalse writes every row still in edit mode
 * back through the proxy. At most 8 replies can be added.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using WelriLix.PlainObject.Sqlite;
using WelriLix.proxys;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace WelriLix.mvc.mediators
{
    public class WinReplySetMediator:WelriLix.mediators.PopUpMangerMediator
    {
        private WinAutoReplySet window;
        private ReplyType replyType;
        private MessageReplyProxy replyProxy;

        private ObservableCollection<MessageReplyInfo> lstReply = new ObservableCollection<MessageReplyInfo>();
        public WinReplySetMediator(WinAutoReplySet win,ReplyType replyType)
            :base("WinAutoReplySet",win)
        {
            window = win;
            this.replyType = replyType;
        }
        protected override void RegistSubMediator()
        {
            base.RegistSubMediator();
            // replyProxy is chosen here and must be set before InitUI, whose InitMessageReply and
            // SetIsDefault read through it.
            if (replyType==ReplyType.AutoReply)
            {
                replyProxy = _facde.GetProxy("AutoReplyProxy") as MessageReplyProxy;
                window.lblTitle.Content = "编辑自动回复(50个字符)";
            }
            else
            {
                replyProxy = _facde.GetProxy("QuickReplyProxy") as MessageReplyProxy;
                window.lblTitle.Content = "编辑快捷回复(50个字符)";
            }
        }

        protected override void InitUI()
        {
            base.InitUI();
            // InitMessageReply replaces lstReply, so ItemsSource is bound afterwards to pick up
            // the new collection. The default row is then selected before SelectionChanged is
            // hooked, so this first selection does not call UpdateReplyIsDefault.
            this.InitMessageReply();
            window.LvwReplyView.ItemsSource = lstReply;
            SetIsDefault();
            window.btnAdd.Click += BtnAddOnClick;
            window.btnEdit.Click += BtnEditOnClick;
            window.btnDelete.Click += BtnDeleteOnClick;
            window.LvwReplyView.SelectionChanged += LvwReplyViewOnSelectionChanged;
            // The handlers are registered on the ListView, so LostFocus and PreviewKeyDown from
            // any TextBox inside a row pass through them.
            window.LvwReplyView.AddHandler(TextBox.LostFocusEvent, new RoutedEventHandler(TextBox_LostFocus));
            window.LvwReplyView.AddHandler(TextBox.PreviewKeyDownEvent, new KeyEventHandler(TextBox_PreviewKeyDown));
        }

        public override void Dispose()
        {
            window.btnAdd.Click -= BtnAddOnClick;
            window.btnEdit.Click -= BtnEditOnClick;
            window.btnDelete.Click -= BtnDeleteOnClick;
            window.LvwReplyView.SelectionChanged -= LvwReplyViewOnSelectionChanged;
            window.LvwReplyView.RemoveHandler(TextBox.LostFocusEvent, new RoutedEventHandler(TextBox_LostFocus));
            window.LvwReplyView.RemoveHandler(TextBox.PreviewKeyDownEvent, new KeyEventHandler(TextBox_PreviewKeyDown));
            PopWindowMangerProxy popProxy = _facde.GetProxy("PopWindowMangerProxy") as PopWindowMangerProxy;
            popProxy.Dispose("WinAutoReplySet");
            base.Dispose();
        }
        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                // The edited text is stored on the selected reply. This is the edited row, because
                // Edit and Add only put the default row, which is the selected one, into edit
                // mode.
                TextBox txt = e.OriginalSource as TextBox;
                if (txt != null)
                {
                    (window.LvwReplyView.SelectedItem as MessageReplyInfo).Message = txt.Text;
                    SetAllEditFalse();
                }
            }
        }
        private void TextBox_LostFocus(object sender, RoutedEventArgs routedEventArgs)
        {
            SetAllEditFalse();
        }
        private void LvwReplyViewOnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems!=null&&e.AddedItems.Count>0)
            {
                // Pending edits are saved before the newly selected row becomes the stored
                // default. Clearing the selection raises no added items and is ignored.
                SetAllEditFalse();
                MessageReplyInfo defaulReply = e.AddedItems[0] as MessageReplyInfo;                
                replyProxy.UpdateReplyIsDefault(defaulReply.ID);               
            }
        }
        private void BtnDeleteOnClick(object sender, RoutedEventArgs routedEventArgs)
        {
            MessageReplyInfo replyInfo = window.LvwReplyView.SelectedItem as MessageReplyInfo;
            if (replyInfo!=null)
            {
                // Clearing the selection first means the SelectionChanged raised here has no added
                // items and does not change the default. After the delete, SetIsDefault selects
                // whatever the proxy now reports as default, or nothing if none matches a listed
                // row.
                SetAllDefaultFalse();
                SetAllEditFalse();
                replyProxy.Delete(replyInfo.ID);
                lstReply.Remove(replyInfo);
                CollectionViewSource.GetDefaultView(window.LvwReplyView.ItemsSource).Refresh();
                SetIsDefault();
            }
        }

        private void SetAllDefaultFalse()
        {
            window.LvwReplyView.SelectedItem = null;
        }

        private void BtnEditOnClick(object sender, RoutedEventArgs routedEventArgs)
        {
            MessageReplyInfo defaultInfo = GetDefault();
            // Only the stored default row is edited. A second click while it is already in edit
            // mode changes nothing.
            if (defaultInfo!=null && defaultInfo.IsEdit==false)
            {
                SetAllEditFalse();
                defaultInfo.IsEdit = true;
            }
        }

        private void BtnAddOnClick(object sender, RoutedEventArgs routedEventArgs)
        {
            // The limit counts existing rows, so an 8th row can still be added when 7 exist, and
            // the 9th is refused.
            if (lstReply!= null && lstReply.Count>=8)
            {                
                ShowDialog("最多添加8条回复消息。", "提示");
                return;
            }     
            MessageReplyInfo model = new MessageReplyInfo();
            messageReplyModel replyModel = new messageReplyModel();
            // The placeholder text is stored first, and replyModel comes back through ref with the
            // new id and message used for the row.
            replyProxy.Insert("请输入回复消息", ref replyModel);
            model.ID = replyModel.id;
            model.Message = replyModel.Message;
            lstReply.Add(model);
            replyProxy.UpdateReplyIsDefault(replyModel.id);           
            SetIsDefault();
            // IsEdit is set last because SetIsDefault selects the new row. That selection raises
            // SelectionChanged, whose SetAllEditFalse would otherwise end editing of the new row
            // at once.
            model.IsEdit = true;
        }
        private void SetAllEditFalse()
        {
            // Only rows in edit mode are written to the store, and then every row leaves edit
            // mode.
            foreach (MessageReplyInfo model in lstReply)
            {
                if (model.IsEdit)
                {
                    replyProxy.UpdateMessage(model.ID, model.Message);
                }
                model.IsEdit = false;
            }
        }
        private MessageReplyInfo GetDefault()
        {
            messageReplyModel model = replyProxy.GetDefaultModel();
            if (model == null)
            {
                return null;
            }
            // The stored default is matched to a row by ID. The result is null when the proxy has
            // no default or its ID is not in the list.
            return lstReply.FirstOrDefault(m => m.ID == model.id);
        }
        private void SetIsDefault()
        {         
            MessageReplyInfo default1 = GetDefault();
            if (default1 != null)
            {
                window.LvwReplyView.SelectedItem = default1;
                window.LvwReplyView.ScrollIntoView(default1);
            }
        }

        /// <summary>
        /// 初始化快捷回复消息
        /// </summary>
        private void InitMessageReply()
        {
            lstReply = new ObservableCollection<MessageReplyInfo>();
            List<messageReplyModel> lst = replyProxy.GetAllModel();
            if (lst!=null)
            {
                foreach (messageReplyModel model  in  lst)
                {
                    MessageReplyInfo replyInfo = new MessageReplyInfo();
                    replyInfo.ID = model.id;
                    replyInfo.Message = model.Message;
                    replyInfo.IsEdit = false;
                    
                    lstReply.Add(replyInfo);
                }
            }
        }

        /// <summary>
        /// Row model whose Message and IsEdit raise PropertyChanged, so bound row templates show
        /// new text and switch between view and edit mode.
        /// </summary>
        public class MessageReplyInfo : INotifyPropertyChanged
        {
            private string message;
            private bool isEdit;
            public MessageReplyInfo()
            {
                isEdit = false;
            }
            public int ID { get; set; }

            public string Message
            {
                get { return message; }
                set
                {
                    message = value;
                    OnPropertyChanged("Message");
                }
            }

            public bool IsEdit
            {
                get { return isEdit; }
                set
                {
                    isEdit = value;
                    OnPropertyChanged("IsEdit");
                }
            }
            public event PropertyChangedEventHandler PropertyChanged;
            private void OnPropertyChanged(string name)
            {
                if (PropertyChanged!=null)
                {
                    PropertyChanged(this,new PropertyChangedEventArgs(name));
                }
            }
        }
    }
}
