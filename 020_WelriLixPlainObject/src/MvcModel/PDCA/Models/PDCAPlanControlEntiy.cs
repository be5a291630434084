/*
 * Holds the tasks being entered for the current day and the saved tasks deleted meanwhile, for
 * binding in the plan form. Each setter raises PropertyChanged under its own property name.
 * ClearAllData empties both lists in place and then raises one ThisDayPlanData notice.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace WelriLix.PlainObject.MvcModel.PDCA.Models
{
    /// <summary>
    /// 填写当日计划时的数据：当日的任务和已删除的任务
    /// </summary>
    public class PDCAPlanControlEntiy : INotifyPropertyChanged
    {
        private ObservableCollection<PDCAPlanItemEntity> thisDayPlanData = new ObservableCollection<PDCAPlanItemEntity>();
        private List<PDCAPlanItemEntity> removeData = new List<PDCAPlanItemEntity>();

        public event PropertyChangedEventHandler PropertyChanged;

        public ObservableCollection<PDCAPlanItemEntity> ThisDayPlanData
        {
            get { return thisDayPlanData; }
            set { thisDayPlanData = value; OnPropertyChanged("ThisDayPlanData"); }
        }

        /// <summary>
        /// 删除的已保存任务，提交时一并发给服务端
        /// </summary>
        public List<PDCAPlanItemEntity> RemoveData
        {
            get { return removeData; }
            set { removeData = value; OnPropertyChanged("RemoveData"); }
        }

        /// <summary>
        /// Empties the existing instances instead of replacing them. Bindings to ThisDayPlanData
        /// keep the same collection and get its own change events; RemoveData is a plain List and
        /// is emptied without any event.
        /// </summary>
        public void ClearAllData()
        {
            thisDayPlanData.Clear();
            removeData.Clear();
            OnPropertyChanged("ThisDayPlanData");
        }

        /// <summary>
        /// 通知属性已更改，属性由表达式给出（如 () => OnPlanData）
        /// </summary>
        public void RaisePropertyChanged<T>(System.Linq.Expressions.Expression<System.Func<T>> propertyExpression)
        {
            // A body that is not a member access, such as a method call, yields a null property
            // name.
            var member = propertyExpression.Body as System.Linq.Expressions.MemberExpression;
            OnPropertyChanged(member == null ? null : member.Member.Name);
        }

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
