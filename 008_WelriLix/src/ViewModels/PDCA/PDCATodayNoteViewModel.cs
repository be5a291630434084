/*
 * Shows the tasks for the current day as a list of display rows. The constructor subscribes to the
 * RefreshTodayPDCAData message, so any sender of that token triggers LoadToday. A successful
 * submit of today's plan is one such sender. LoadToday queries the service by today's date,
 * filters the records and rebuilds the bound collection in place.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using WelriLix.Common;
using WelriLix.PlainObject.Enum;
using WelriLix.PlainObject.MvcModel.PDCA;
using WelriLix.PlainObject.MvcModel.PDCA.Models;
using WelriLix.Services.PDCA;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace WelriLix.ViewModels.PDCA
{
    /// <summary>
    /// 功能:[PDCAViewModel]
    /// </summary>
    public class PDCATodayNoteViewModel : ViewModelBase
    {
        private bool _hasTask;
        private ObservableCollection<PDCAPlanItemEntity> _taskDataSource = new ObservableCollection<PDCAPlanItemEntity>();
        /// <summary>
        /// 数据源
        /// </summary>
        public ObservableCollection<PDCAPlanItemEntity> TaskDataSource
        {
            get { return _taskDataSource; }
            set { Set(ref _taskDataSource, value); }
        }
        /// <summary>
        /// 是否有任务
        /// </summary>
        public bool HasTask
        {
            get { return _hasTask; }
            set { Set(ref _hasTask, value); }
        }
        //跳转到总结
        public ICommand OpenToSummeryCommand { get; set; }
        public PDCATodayNoteViewModel()
        {
            Messenger.Default.Register<string>(this, MessengerTokenEnum.RefreshTodayPDCAData, c =>
            {
                LoadToday();
            });
        }
        /// <summary>
        /// 加载文本任务
        /// </summary>
        public void LoadToday()
        {
            // Clearing and refilling the same collection instance keeps existing bindings attached
            // instead of replacing TaskDataSource.
            _taskDataSource.Clear();
            string showDate = DateTime.Now.ToString("yyyy-MM-dd");
            bool success = false;
            List<JSTXJObRecordDetailDTO> taskList = PDCAService.Instance.FindJSTXJObRecordDetailDTOByShowDateAndGet(showDate,ref success);
            // A reported failure is only logged, and the method still goes on with whatever list
            // the service returned.
            if(success == false)
            {
                Console.WriteLine("ERROR:LoadToday方法返回异常######################行92！");
            }
            if (taskList == null || taskList.Count < 1)
            {
                HasTask = false;
                return;
            }
            // HasTask depends on the raw record count, so it is true even when the filter below
            // adds no rows.
            HasTask = true;
            int index = 1;
            foreach (var task in taskList)
            {
                // Records with CompleteState 3 or marked deleted are skipped; Index counts only
                // the kept rows, so they are numbered 1, 2, 3 without gaps.
                if(task.CompleteState != 3 && task.Del != true)
                {
                    _taskDataSource.Add(new PDCAPlanItemEntity()
                    {
                        Index = index++,
                        IsImportant = task.IsImportant,
                        IsUrgent = task.IsUrgent,
                        TaskName = task.TaskName,
                        CompleteState = task.CompleteState ?? 2,
                    });
                }
            }
            TaskDataSource.Sort();
        }
    }
}
