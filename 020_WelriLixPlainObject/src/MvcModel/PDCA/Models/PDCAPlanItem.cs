/*
 * Represents one day cell in the plan's date bar for data binding: the label shown, the server's
 * TaskDateVo for that date, and whether the cell is selected. Each setter stores the value and
 * raises PropertyChanged with the property's own name.
 */
using System.ComponentModel;

namespace WelriLix.PlainObject.MvcModel.PDCA.Models
{
    /// <summary>
    /// 工作计划日期栏中的一天：显示的日期、当天的计划信息和是否选中
    /// </summary>
    public class PDCAPlanItem : INotifyPropertyChanged
    {
        private string dispalyTime;
        private TaskDateVo webPDCAItemData;
        private bool isCheck;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 显示的日期（别名）
        /// </summary>
        public string DispalyTime
        {
            get { return dispalyTime; }
            set { dispalyTime = value; OnPropertyChanged("DispalyTime"); }
        }

        /// <summary>
        /// 当天的计划信息
        /// </summary>
        public TaskDateVo WebPDCAItemData
        {
            get { return webPDCAItemData; }
            set { webPDCAItemData = value; OnPropertyChanged("WebPDCAItemData"); }
        }

        /// <summary>
        /// 是否选中
        /// </summary>
        public bool IsCheck
        {
            get { return isCheck; }
            set { isCheck = value; OnPropertyChanged("IsCheck"); }
        }

        /// <summary>
        /// The handler is copied to a local before the null check, so an unsubscribe between the
        /// check and the call cannot cause a null invocation.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
