/*
 * Shows the plan entries of a PDCAOnPlan as a vertical stack of OnPDCAPlanItem controls inside a
 * templated scroll area, with an add button under them. Setting ItemsSource rebuilds the stack
 * through SetSource, but only after OnApplyTemplate has resolved the named template parts; if the
 * source arrives first, OnApplyTemplate replays it. Child edit, save and delete events are handled
 * here and passed on to the host as bubbling routed events, with the entity being edited kept in
 * OnEditItemSource. Saving checks the entry, serializes it to JSON and sends it through
 * PDCAService before telling the host the data changed.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using WelriLix.Ui.Controls;
using WelriLix.PlainObject.MvcModel.PDCA.Models;
using System.Windows.Media;
using WelriLix.PlainObject.MvcModel.Bubble;
using Newtonsoft.Json;
using WelriLix.PlainObject.MvcModel.PDCA;
using WelriLix.Services.PDCA;
using GalaSoft.MvvmLight.Messaging;
using WelriLix.PlainObject.Enum;

using WelriLix.Common.Common.PDCA;
namespace WelriLix.Ui.Controls.WPF.Controls
{
    public class OnPDCAPlanItemsControl : System.Windows.Controls.Control
    {
        /// <summary>
        /// Points the default style key at this type, so the control's look comes from a style
        /// keyed by this type.
        /// </summary>
        static OnPDCAPlanItemsControl()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(OnPDCAPlanItemsControl), new FrameworkPropertyMetadata(typeof(OnPDCAPlanItemsControl)));
        }

        #region 依赖属性

        /// <summary>
        /// Any change of reference runs OnItemsSourceChanged, which rebuilds the child controls
        /// from the new plan.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(PDCAOnPlan), typeof(OnPDCAPlanItemsControl), new PropertyMetadata(null, new PropertyChangedCallback(OnItemsSourceChanged)));

        private static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // This is a reference comparison, so assigning the same plan object again does not
            // rebuild.
            if (e.NewValue != e.OldValue)
            {
                var deviceItemEntity = d as OnPDCAPlanItemsControl;
                // SetSource does nothing while the template parts are still null; OnApplyTemplate
                // catches that case later.
                deviceItemEntity.SetSource(e.NewValue as PDCAOnPlan);
            }
        }


        public PDCAOnPlan ItemsSource
        {
            get { return (PDCAOnPlan)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        #region 路由事件
        /// <summary>
        /// Raised at the end of a save with this control as the source, so the host can reload.
        /// </summary>
        public event RoutedEventHandler DataChangerCommand
        {
            add { this.AddHandler(DataChangerCommandEvent, value); }

            remove { this.RemoveHandler(DataChangerCommandEvent, value); }
        }

        public static readonly RoutedEvent DataChangerCommandEvent =
        EventManager.RegisterRoutedEvent("DataChangerCommand", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventArgs<object>)
        , typeof(OnPDCAPlanItem));
        #endregion

        #endregion

        #region 依赖属性

        /// <summary>
        /// Holds the entry the host should edit: a fresh entity from the add button, or a clone of
        /// a child's entity when editing starts, so changes made by the host do not touch the shown
        /// entity until saved.
        /// </summary>
        public PDCAPlanItemEntity OnEditItemSource
        {
            get { return (PDCAPlanItemEntity)GetValue(OnEditItemSourceProperty); }
            set { SetValue(OnEditItemSourceProperty, value); }
        }

        public static readonly DependencyProperty OnEditItemSourceProperty =
            DependencyProperty.Register("OnEditItemSource", typeof(PDCAPlanItemEntity), typeof(OnPDCAPlanItemsControl), new PropertyMetadata());

        #region 路由事件
        /// <summary>
        /// Raised on add and on edit, with the entity to edit passed as the event source.
        /// </summary>
        public event RoutedEventHandler ItemUpdateCommand
        {
            add { this.AddHandler(ItemUpdateCommandEvent, value); }

            remove { this.RemoveHandler(ItemUpdateCommandEvent, value); }
        }

        public static readonly RoutedEvent ItemUpdateCommandEvent =
        EventManager.RegisterRoutedEvent("ItemUpdateCommand", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventArgs<object>)
        , typeof(OnPDCAPlanItem));
        #endregion

        #region 路由事件
        /// <summary>
        /// Raised on delete with this control as source; the entry to delete is left in
        /// ItemsSource.EditOnPDCAProject.
        /// </summary>
        public event RoutedEventHandler DeletelPlanCommand
        {
            add { this.AddHandler(DeletelPlanCommandEvent, value); }

            remove { this.RemoveHandler(DeletelPlanCommandEvent, value); }
        }

        public static readonly RoutedEvent DeletelPlanCommandEvent =
        EventManager.RegisterRoutedEvent("DeletelPlanCommand", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventArgs<object>)
        , typeof(OnPDCAPlanItem));
        #endregion

        #endregion

        #region 模块化
        /// <summary>
        /// The template parts below stay null until RegisterControl runs in OnApplyTemplate.
        /// </summary>
        private Grid GridParent;

        private Grid GridContent;

        private ScrollViewer ScrollViewerParent;

        private StackPanel StackPanelParent;

        private StackPanel SpAddControl;

        private Button AddButDom;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Parts must be resolved before events are wired and before SetSource, which needs
            // StackPanelParent and SpAddControl.
            RegisterControl();
            RegisterEvent();
            if (ItemsSource != null)
            {
                SetSource(ItemsSource);
            }
        }

        private void RegisterEvent()
        {
            if (AddButDom != null)
            {
                this.AddButDom.Click += AddButDom_Click;
            }
        }

        /// <summary>
        /// Builds a new entry without adding it to PlanDatas; the host gets it through
        /// ItemUpdateCommand. Index is the current count plus one, deleted entries included, e.g. 3
        /// entries give Index 4. A rule result of 1 marks it on schedule and any negative result
        /// marks it overtime.
        /// </summary>
        private void AddButDom_Click(object sender, RoutedEventArgs e)
        {
            if (ItemsSource != null)
            {
                int i = ItemsSource.PlanDatas.Count + 1;
                int tag = PDCAHelper.CheckPlanRule(ItemsSource.ThisDate);
                PDCAPlanItemEntity itemEntity = new PDCAPlanItemEntity
                {
                    Index = i,
                    IsOnPlanschedule = (tag == 1) ? true : false,
                    IsModify = true,
                    IsOverTime = tag < 0 ? true : false
                };
                OnEditItemSource = itemEntity;
                RoutedEventArgs newEventArgs = new RoutedEventArgs(OnPDCAPlanItemsControl.ItemUpdateCommandEvent, itemEntity);
                base.RaiseEvent(newEventArgs);
            }
        }


        /// <summary>
        /// Stores the child's entity on the plan before raising, so the host can read which entry
        /// to delete.
        /// </summary>
        private void PlanItem_DeleteCommand(object sender, RoutedEventArgs e)
        {
            var item = sender as OnPDCAPlanItem;
            if (item != null)
            {
                ItemsSource.EditOnPDCAProject = item.ItemsSource;
                RoutedEventArgs newEventArgs = new RoutedEventArgs(OnPDCAPlanItemsControl.DeletelPlanCommandEvent, this);
                base.RaiseEvent(newEventArgs);
            }
        }

        public void GetThisControlIsEnabled(OnPDCAPlanItem dom)
        {
            if (dom != null)
            {
                Console.WriteLine("##############超时#186");
            }
        }

        /// <summary>
        /// Only a rule result of exactly -1 counts as overtime here.
        /// </summary>
        public void SetIsOvertime()
        {
            ItemsSource.IsOvertime = PDCAHelper.CheckPlanRule(ItemsSource.ThisDate) == -1 ? true : false;
        }

        /// <summary>
        /// The plan date string is parsed and checked against the summary start and end times from
        /// the work-log settings; a positive state allows changes.
        /// </summary>
        public void SetIsAllowAddPdca()
        {
            var workLogSet = PDCAService.Instance.FindWorkLogSet();
            DateTime thisDate = Convert.ToDateTime(ItemsSource.ThisDate);
            ItemsSource.IsAllowAddPdca = PDCAHelper.GetSummaryState(thisDate, workLogSet.SumaryTime, workLogSet.SumaryTimeEnd) > 0 ? true : false;
        }

        /// <summary>
        /// Caps the list at 10 entries; the count includes entries marked deleted, so 8 shown plus
        /// 2 deleted still disables the button.
        /// </summary>
        public void GetIsAddItemControl()
        {
            if (ItemsSource != null)
            {
                if (ItemsSource.PlanDatas.Count >= 10)
                {
                    this.AddButDom.IsEnabled = false;
                }
                else
                {
                    this.AddButDom.IsEnabled = true;
                }
            }

        }

        /// <summary>
        /// Each lookup searches only beneath the part found before it, so the template must nest
        /// these named elements in this order.
        /// </summary>
        private void RegisterControl()
        {
            GridParent = this.GetChildObject<Grid>(this, "grd_Parent");
            ScrollViewerParent = this.GetChildObject<ScrollViewer>(GridParent, "scr_Parent");
            // The grid is taken from the scroll viewer's Content rather than searched for by name.
            GridContent = ScrollViewerParent.Content as Grid;
            StackPanelParent = this.GetChildObject<StackPanel>(GridContent, "sp_Parent");
            SpAddControl = this.GetChildObject<StackPanel>(GridContent, "sp_butContent");
            AddButDom = this.GetChildObject<Button>(SpAddControl, "but_AddPDCAControl");

        }

        /// <summary>
        /// 批量绑定数据
        /// </summary>
        private void SetSource(PDCAOnPlan deviceItemEntity)
        {
            // Needs both the template parts and a plan; otherwise nothing is built.
            if (StackPanelParent != null && ItemsSource != null)
            {
                // Overtime hides the add panel and builds every child disabled.
                SetIsOvertime();
                if (ItemsSource.IsOvertime)
                {
                    SpAddControl.Visibility = Visibility.Collapsed;
                }
                else
                {
                    SpAddControl.Visibility = Visibility.Visible;
                }
                // Deleted entries are skipped; the first child shown gets a top margin of 5 as
                // well as the bottom margin of 5 every child has.
                StackPanelParent.Children.Clear();
                foreach (var item in deviceItemEntity.PlanDatas)
                {
                    if (!item.IsDeleted)
                    {
                        OnPDCAPlanItem controlItem = new OnPDCAPlanItem();
                        controlItem.Margin = new Thickness(0, 0, 0, 5);
                        controlItem.IsEnabled = !ItemsSource.IsOvertime;
                        controlItem.ItemsSource = item;
                        controlItem.WordTextEditCommand += PlanItem_WordTextEditCommand;
                        controlItem.DeleteCommand += PlanItem_DeleteCommand;
                        controlItem.SaveCommand += PlanItem_SaveCommand;
                        if (StackPanelParent.Children.Count == 0)
                        {
                            controlItem.Margin = new Thickness(0, 5, 0, 5);
                        }
                        StackPanelParent.Children.Add(controlItem);
                    }
                }
                // Refreshes the add button state after the rebuild.
                GetIsAddItemControl();
                // Later "OnPlanData" notifications rebuild the list through
                // ItemsSource_PropertyChanged.
                ItemsSource.PropertyChanged += ItemsSource_PropertyChanged;

            }
        }

        #region 触发修改属性

        /// <summary>
        /// Rebuilds the children by the same rules as SetSource, but leaves the add panel's
        /// visibility and the add button state as they were.
        /// </summary>
        private void ItemsSource_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "OnPlanData")
            {
                StackPanelParent.Children.Clear();
                foreach (var item in ItemsSource.PlanDatas)
                {
                    if (item.IsDeleted)
                        continue;
                    OnPDCAPlanItem control = new OnPDCAPlanItem();
                    control.Margin = StackPanelParent.Children.Count == 0 ? new Thickness(0, 5, 0, 5) : new Thickness(0, 0, 0, 5);
                    control.IsEnabled = !ItemsSource.IsOvertime;
                    control.ItemsSource = item;
                    control.WordTextEditCommand += PlanItem_WordTextEditCommand;
                    control.SaveCommand += PlanItem_SaveCommand;
                    control.DeleteCommand += PlanItem_DeleteCommand;
                    StackPanelParent.Children.Add(control);
                }
            }
        }

        /// <summary>
        /// Refreshes the add button, then checks the summary window, the task name and the hours,
        /// each failure showing a bubble message and stopping before any request.
        /// </summary>
        private void PlanItem_SaveCommand(object sender, RoutedEventArgs e)
        {
            GetIsAddItemControl();
            OnPDCAPlanItem current = sender as OnPDCAPlanItem;
            PDCAPlanItemEntity itemEntity = current.ItemsSource;

            if (itemEntity != null)
            {
                // Both flags are recomputed from the plan date on every save rather than reused.
                SetIsOvertime();
                SetIsAllowAddPdca();
                if (!ItemsSource.IsAllowAddPdca)
                {
                    BubbleEx.Show("已超时不允许修改", 3, 2000);
                    return;
                }
                if (string.IsNullOrEmpty(itemEntity.TaskName))
                {
                    BubbleEx.Show("请输入任务名称", 3, 2000);
                    return;
                }

                // Actual hours must be above zero for tasks that are not cancelled; null, 0 and
                // negative values stop the save before any request is built.
                if (itemEntity.CompleteState != 3 && (itemEntity.ActualConsumptionTime == null || itemEntity.ActualConsumptionTime <= 0))
                {
                    BubbleEx.Show("保存失败，非取消状态的任务，工时不能为0", 3, 2000);
                    return;
                }

                #region 保存请求
                // The plan-time window from the work-log settings is passed to the rule check; its
                // result is sent as text, with any negative result sent as "2", e.g. 1 gives "1"
                // and -1 gives "2".
                int tag = PDCAHelper.CheckPlanRule(ItemsSource.ThisDate, PDCAService.Instance.FindWorkLogSet().PlanTime, PDCAService.Instance.FindWorkLogSet().PlanTimeEnd);
                var Planning = tag.ToString();
                if (tag < 0)
                    Planning = "2";
                JSTXJObRecordDetailDTO jsRecord = new JSTXJObRecordDetailDTO
                {
                    IsImportant = itemEntity.IsImportant,
                    TaskName = itemEntity.TaskName,
                    IsUrgent = itemEntity.IsUrgent,
                    XtbgProjectId = itemEntity.XtbgProjectId,
                    XtgbAssId = itemEntity.XtgbAssId,
                    Planning = Planning,
                    Remind = itemEntity.IsTooltip,
                    RemindTime = itemEntity.ToolTipTime,
                    Id = string.IsNullOrEmpty(itemEntity.Id) ? 0 : int.Parse(itemEntity.Id),
                    ConsumptionTime = itemEntity.ConsumptionTime == null ? 0 : Convert.ToDouble(itemEntity.ConsumptionTime),
                    TaskType = itemEntity.TaskType == null ? 0 : itemEntity.TaskType,
                    CompleteState = itemEntity.CompleteState == null ? 0 : itemEntity.CompleteState
                };
                jsRecord.ActualConsumptionTime = Convert.ToDouble(itemEntity.ActualConsumptionTime == null ? 0 : itemEntity.ActualConsumptionTime);
                // A planned time of zero falls back to the actual hours, e.g. null planned and 1.5
                // actual send 1.5 for both.
                if(jsRecord.ConsumptionTime==0)
                {
                    jsRecord.ConsumptionTime = jsRecord.ActualConsumptionTime;
                }
                jsRecord.Modify = itemEntity.IsModify;
                jsRecord.Synchro = itemEntity.Synchro;
                var sendJson = JsonConvert.SerializeObject(jsRecord);
                BubbleEx.Show("正在保存...", 0, 2000);
                // The request runs synchronously, so the saving bubble stays until it returns.
                var responseResult = PDCAService.Instance.AddAndEditOnPlanByModel(ItemsSource.ThisDate, sendJson);
                BubbleEx.Hide();
                // Only status 1 counts as success.
                if (responseResult.Status != 1)
                {
                    BubbleEx.Show("保存失败", 2, 2000);
                    return;
                }
                // Keeps the returned Id on the entity so a later save of the same entry sends it
                // instead of 0, then collapses the child's info panel.
                current.ItemsSource.Id = responseResult.Result.ToString();
                current.IsShowPlanInfo = false;

                #endregion
            }

            // The plan date is compared as a yyyy-MM-dd string, so only today's plan sends the
            // refresh message; this and the event below also run when the child has no entity.
            if (ItemsSource.ThisDate.Equals(DateTime.Now.ToString("yyyy-MM-dd")))
            {
                Messenger.Default.Send<string>("RefreshPDCAData", MessengerTokenEnum.GetOnPDCADataCompleted);
            }
            RoutedEventArgs newEventArgs = new RoutedEventArgs(OnPDCAPlanItemsControl.DataChangerCommandEvent, this);
            base.RaiseEvent(newEventArgs);
        }




        /// <summary>
        /// Refuses to start editing on an overtime plan; otherwise collapses the info panel of
        /// every other child.
        /// </summary>
        private void PlanItem_WordTextEditCommand(object sender, RoutedEventArgs e)
        {
            OnPDCAPlanItem current = sender as OnPDCAPlanItem;
            if (current != null)
            {
                SetIsOvertime();
                if (ItemsSource.IsOvertime)
                {
                    BubbleEx.Show("已超时不允许修改", 3, 2000);
                    return;
                }

                foreach (var item in StackPanelParent.Children)
                {
                    if (item is OnPDCAPlanItem)
                    {
                        if (current != item)
                        {
                            (item as OnPDCAPlanItem).IsShowPlanInfo = false;
                        }
                        else
                        {
                            // The clone goes to the host so its edits stay apart from the shown
                            // entity until a save.
                            OnEditItemSource = (item as OnPDCAPlanItem).ItemsSource.Clone();
                            RoutedEventArgs newEventArgs = new RoutedEventArgs(OnPDCAPlanItemsControl.ItemUpdateCommandEvent, OnEditItemSource);
                            base.RaiseEvent(newEventArgs);
                        }

                    }
                }
            }
        }


        /// <summary>
        /// Depth-first search of the visual tree returning the first T whose Name matches; an empty
        /// name matches any T. A matching element's own children are not searched, and null is
        /// returned when nothing matches.
        /// </summary>
        public T GetChildObject<T>(DependencyObject obj, string name) where T : FrameworkElement
        {
            DependencyObject child = null;
            T grandChild = null;

            for (int i = 0; i <= VisualTreeHelper.GetChildrenCount(obj) - 1; i++)
            {
                child = VisualTreeHelper.GetChild(obj, i);
                if (child is T && (((T)child).Name == name | string.IsNullOrEmpty(name)))
                {
                    return (T)child;
                }
                else
                {
                    grandChild = GetChildObject<T>(child, name);
                    if (grandChild != null)
                        return grandChild;
                }
            }
            return null;
        }


        public void Dispose()
        {

        }



        #endregion

        #endregion
    }
}
