/*
 * Holds a submitted day's plan for data binding: the date, the bindable task list, the tasks taken
 * out of it, and flags for whether tasks may still be added and whether the fill-in time has
 * passed. Each setter stores its value and then raises PropertyChanged. ClearAllData empties both
 * lists in place and raises one notice.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace WelriLix.PlainObject.MvcModel.PDCA.Models
{
    /// <summary>
    /// 已提交的当日计划：任务列表、已删除的任务和当日状态
    /// </summary>
    public class PDCAOnPlan : INotifyPropertyChanged
    {
        private string thisDate;
        private ObservableCollection<PDCAPlanItemEntity> planDatas = new ObservableCollection<PDCAPlanItemEntity>();
        /// <summary>
        /// Tasks taken out of the day's list. It is a plain List, so adding to it or clearing it
        /// raises no change event.
        /// </summary>
        private List<PDCAPlanItemEntity> removePlanData = new List<PDCAPlanItemEntity>();
        private bool isAllowAddPdca;
        private bool isOvertime;
        private PDCAPlanItemEntity editOnPDCAProject;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 计划日期（yyyy-MM-dd）
        /// </summary>
        public string ThisDate
        {
            get { return thisDate; }
            set { thisDate = value; OnPropertyChanged("ThisDate"); }
        }

        /// <summary>
        /// 当日的任务；更换或清空时通知 OnPlanData
        /// </summary>
        public ObservableCollection<PDCAPlanItemEntity> PlanDatas
        {
            get { return planDatas; }
            set { planDatas = value; OnPropertyChanged("OnPlanData"); }
        }

        public List<PDCAPlanItemEntity> RemovePlanData
        {
            get { return removePlanData; }
            set { removePlanData = value; OnPropertyChanged("RemovePlanData"); }
        }

        /// <summary>
        /// 是否还可以添加和修改任务
        /// </summary>
        public bool IsAllowAddPdca
        {
            get { return isAllowAddPdca; }
            set { isAllowAddPdca = value; OnPropertyChanged("IsAllowAddPdca"); }
        }

        /// <summary>
        /// 是否已过填写计划的时间
        /// </summary>
        public bool IsOvertime
        {
            get { return isOvertime; }
            set { isOvertime = value; OnPropertyChanged("IsOvertime"); }
        }

        /// <summary>
        /// 正在修改或删除的任务
        /// </summary>
        public PDCAPlanItemEntity EditOnPDCAProject
        {
            get { return editOnPDCAProject; }
            set { editOnPDCAProject = value; OnPropertyChanged("EditOnPDCAProject"); }
        }

        /// <summary>
        /// Clears the existing instances instead of assigning new ones, so anyone holding these
        /// collections sees them emptied. The ObservableCollection raises its own collection
        /// events; the List of removed tasks changes silently.
        /// </summary>
        public void ClearAllData()
        {
            planDatas.Clear();
            removePlanData.Clear();
            OnPropertyChanged("OnPlanData");
        }

        /// <summary>
        /// 通知属性已更改，属性由表达式给出（如 () => OnPlanData）
        /// </summary>
        public void RaisePropertyChanged<T>(System.Linq.Expressions.Expression<System.Func<T>> propertyExpression)
        {
            // If the lambda body is not a plain member access, member is null and the notice
            // carries a null name, which the INotifyPropertyChanged convention reads as all
            // properties changed.
            var member = propertyExpression.Body as System.Linq.Expressions.MemberExpression;
            OnPropertyChanged(member == null ? null : member.Member.Name);
        }

        protected void OnPropertyChanged(string propertyName)
        {
            // The delegate is copied to a local first, so a handler removed between the null check
            // and the call cannot leave a null to invoke.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
