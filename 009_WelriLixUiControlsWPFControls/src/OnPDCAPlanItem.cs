/*
 * Shows one PDCA plan task entity and lets the user edit it, switching between a compact summary
 * row and an edit panel. When the template is applied, the control finds its named template parts
 * by walking the visual tree, attaches click handlers to them, and pushes the bound entity into
 * them through SetSource. SetSource sets up two-way bindings and the starting states of the
 * widgets. Check-box clicks and the entity's PropertyChanged notifications both lead back to
 * SetPlanCondit and RereshPlanStatus, which rebuild the summary texts. Save, cancel, edit and
 * delete are not handled here; they are reported outward as bubbling routed events whose source is
 * this control.
 */
using DropDownMenu.EventArgs;
using GalaSoft.MvvmLight.Messaging;
using OnPDCAPlanItem.Menu;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using WelriLix.Ui.Controls.WPF.Controls.TextBox;
using WelriLix.PlainObject.MvcModel.PDCA.Models;
using WelriLix.Services;

namespace WelriLix.Ui.Controls.WPF.Controls
{ 
    /// <summary>
    /// OnPDCAPlanItem任务控件
    /// </summary>
    public class OnPDCAPlanItem : Control
    {
      #region  依赖属性  定义 
        /// <summary>
        /// 计划列表数据源
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty =
              DependencyProperty.Register("ItemsSource", typeof(PDCAPlanItemEntity), typeof(OnPDCAPlanItem),
                       new PropertyMetadata(new PDCAPlanItemEntity(), OnItemsSourceChanged));

        #region  路由事件  定义 
        /// <summary>
        /// 控件保存按钮事件
        /// </summary>
        public static readonly RoutedEvent SaveCommandEvent = EventManager.RegisterRoutedEvent("SaveCommand",
            RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventArgs<Object>), typeof(OnPDCAPlanItem));
        /// <summary>
        /// Wrapper for DeleteCommandEvent. It is raised when the drop-down menu reports a selected
        /// entry whose display name is anything other than the edit label.
        /// </summary>
        public event RoutedEventHandler DeleteCommand
        {
            add { AddHandler(DeleteCommandEvent, value); }
            remove { RemoveHandler(DeleteCommandEvent, value); }
        }
        /// <summary>
        /// Wrapper for SaveCommandEvent, raised by the save button. The control saves nothing
        /// itself; the listener reads the edits from ItemsSource, which the two-way bindings have
        /// already updated.
        /// </summary>
        public event RoutedEventHandler SaveCommand
        {
            add { AddHandler(SaveCommandEvent, value); }
            remove { RemoveHandler(SaveCommandEvent, value); }
        }

        /// <summary>
        /// Wrapper for WordTextEditCommandEvent, raised when the edit entry of the drop-down menu
        /// is chosen.
        /// </summary>
        public event RoutedEventHandler WordTextEditCommand
        {
            add { AddHandler(WordTextEditCommandEvent, value); }
            remove { RemoveHandler(WordTextEditCommandEvent, value); }
        }
        /// <summary>
        /// 控件关闭按钮事件
        /// </summary>
        public static readonly RoutedEvent CancelCommandEvent
            = EventManager.RegisterRoutedEvent(
              "CancelCommand", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventArgs<Object>), typeof(OnPDCAPlanItem));

        /// <summary>
        /// Wrapper for CancelCommandEvent. Both the cancel button and the close button raise it,
        /// after the task name has been put back to its saved value.
        /// </summary>
        public event RoutedEventHandler CancelCommand
        {
            add { AddHandler(CancelCommandEvent, value); }
            remove { RemoveHandler(CancelCommandEvent, value); }
        }
        #endregion
        /// <summary>
        /// Calls SetSource with the new entity. The reference check skips the call when the same
        /// instance is assigned again. This callback can run before the template exists, and
        /// SetSource then returns early; that is why OnApplyTemplate repeats the call.
        /// </summary>
        private static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue)
            {
                return;
            }
            (d as OnPDCAPlanItem).SetSource(e.NewValue as PDCAPlanItemEntity);
        }

        /// <summary>
        /// 控件删除按钮事件
        /// </summary>
        public static readonly RoutedEvent DeleteCommandEvent
            = EventManager.RegisterRoutedEvent(
              "DeleteCommand", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventArgs<Object>), typeof(OnPDCAPlanItem));

        /// <summary>
        /// 控件修改菜单事件
        /// </summary>
        public static readonly RoutedEvent WordTextEditCommandEvent
            = EventManager.RegisterRoutedEvent(
              "WordTextEditCommand", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventArgs<Object>), typeof(OnPDCAPlanItem));
        #endregion
        /// <summary>
        ///  计划列表数据源 属性
        /// </summary>
        public PDCAPlanItemEntity ItemsSource
        {
            // Until an entity is assigned, this returns the default value from the property
            // metadata. WPF shares that default object among every instance that has no entity of
            // its own, so anything written through ItemsSource before assignment goes into that
            // shared object.
            get { return (PDCAPlanItemEntity)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }


        /// <summary>
        /// 编辑状态栏显示状态
        /// </summary>
        public static readonly DependencyProperty IsShowPlanInfoProperty =
            DependencyProperty.Register("IsShowPlanInfo", typeof(bool?), typeof(OnPDCAPlanItem),
                                               new PropertyMetadata(OnIsShowPlanInfoChanged));
        /// <summary>
        /// 编辑状态栏显示状态
        /// </summary>
        public bool? IsShowPlanInfo
        {
            // Only true opens the edit panel in SetControlDisplay; false and null both show the
            // summary row. The change callback and entity notifications named "IsShowPlanInfo"
            // both read this value.
            get { return (bool?)GetValue(IsShowPlanInfoProperty); }
            set { SetValue(IsShowPlanInfoProperty, value); }
        }

        /// <summary>
        /// 可用状态依赖属性
        /// </summary>
        public static readonly DependencyProperty IsEnabledProperty
            = DependencyProperty.Register(
                  "IsEnabled", typeof(bool), typeof(OnPDCAPlanItem), new PropertyMetadata(true, IsEnabledChanerCommand));
        /// <summary>
        /// 可用状态
        /// </summary>
        public bool IsEnabled
        {
            // The property is registered under the name IsEnabled with this type as owner, so it
            // is a separate dependency property from the inherited UIElement one. Its default is
            // true, and a change goes to IsEnabledChanerCommand.
            get { return (bool)GetValue(IsEnabledProperty); }
            set { SetValue(IsEnabledProperty, value); }
        }


        /// <summary>
        /// Makes WPF look for a default style keyed by this type. The named parts that
        /// RegisterControl searches for come from that style's template.
        /// </summary>
        static OnPDCAPlanItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(OnPDCAPlanItem), new FrameworkPropertyMetadata(typeof(OnPDCAPlanItem)));
        }
        #region 业务逻辑处理
        /// <summary>
        /// The boxed values are compared by reference. WPF already calls this callback only when
        /// the value really changes, so the guard adds little. The bool is passed on as a bool?.
        /// </summary>
        private static void IsEnabledChanerCommand(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue)
            {
                return;
            }
            (d as OnPDCAPlanItem).SetThisControlIsEnabled(e.NewValue as System.Nullable<bool>);
        }

        /// <summary>
        /// Once the template has produced the menu button, any value hides it. SetSource later sets
        /// the same button visible again when IsOverTime is false, so whichever of the two runs
        /// last decides the menu's visibility.
        /// </summary>
        private void SetThisControlIsEnabled(bool? v)
        {
            if (ButEdit != null)
            {
                ButEdit.Visibility = Visibility.Hidden;
                return;
            }
            // Before the template is applied there is no button to change, so the value is only
            // written to the console.
            Console.WriteLine("#edit对象null SetThisControlIsEnabled #99#" + v);
        }

        /// <summary>
        /// Passes the new IsShowPlanInfo value to SetControlDisplay; a null value arrives there as
        /// null.
        /// </summary>
        private static void OnIsShowPlanInfoChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue)
            {
                return;
            }
            (d as OnPDCAPlanItem).SetControlDisplay(e.NewValue as System.Nullable<bool>);
        }
        private void DeviceItemEntity1_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {

        }
        /// <summary>
        /// 重写
        /// </summary>
        public override void OnApplyTemplate()
        {
            // The order matters. RegisterControl must fill the part fields before RegisterEvent
            // null-checks them, and SetSource is run again because an earlier ItemsSource change
            // may have found no template.
            base.OnApplyTemplate();
            RegisterControl();
            RegisterEvent();
            SetSource(ItemsSource);
        }
        /// <summary>
        /// 注册事件
        /// </summary>
        private void RegisterEvent()
        {
            // All three priority boxes share one handler, which tells them apart by their Content
            // text. The handler is attached only when all three boxes were found.
            if (IsUrgentCbox != null && IsImportantCbox != null && IsCompleteStateCbox != null)
            {
                IsImportantCbox.Click += Cbobox_Click;
                IsCompleteStateCbox.Click += Cbobox_Click;
                IsUrgentCbox.Click += Cbobox_Click;
            }
            if (null != CbIsToolTip)
            {
                CbIsToolTip.Click += CbIsToolTip_Click;
            }
            if (null != ButSave)
            {
                ButSave.Click += ButSave_Click;

            }
            if (null != ButCancel)
            {
                ButCancel.Click += ButCancel_Click;
            }
            if (null != CloseBut)
            {
                // The close button uses the same handler as cancel, so both restore the task name
                // and raise CancelCommand.
                CloseBut.Click += ButCancel_Click;
            }
            if (null != WordText)
            {
                // Limits typed task text to 50 characters. MaxLength applies to user input, not to
                // text that arrives through the TaskName binding.
                WordText.MaxLength = 50;
            }
        }


        /// <summary>
        /// 取消按钮事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButCancel_Click(object sender, RoutedEventArgs e)
        {
            // Writes back WordTextStrValue, the name saved by SetSource or by the last switch to
            // the summary row. Because WordText is two-way bound to TaskName, this undoes the
            // typing before listeners get the event.
            ItemsSource.TaskName = WordTextStrValue;
            RoutedEventArgs routedEventArgs = new RoutedEventArgs(CancelCommandEvent, this);
            RaiseEvent(routedEventArgs);
        }
        /// <summary>
        /// 保存按钮事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButSave_Click(object sender, RoutedEventArgs e)
        {
            RoutedEventArgs routedEventArgs = new RoutedEventArgs(SaveCommandEvent, this);
            RaiseEvent(routedEventArgs);
        }
        /// <summary>
        /// 时间提醒选择点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CbIsToolTip_Click(object sender, RoutedEventArgs e)
        {
            // Keeps the reminder widgets in step with the box: the picker is enabled and its panel
            // shown only when checked. IsTooltip is written directly, even though the box is also
            // two-way bound to it.
            var cb = sender as CheckBox;
            if (null != cb)
            {
                if (cb.IsChecked == true)
                {
                    TimeImportText.IsEnabled = true;
                    spTiptimeSet.Visibility = Visibility.Visible;
                }
                else
                {
                    TimeImportText.IsEnabled = false;
                    spTiptimeSet.Visibility = Visibility.Hidden;
                }
                ItemsSource.IsTooltip = cb.IsChecked;
                if (cb.IsChecked == true)
                {
                    // Seeds the reminder with the current time. Hours and minutes are joined
                    // without padding, so 09:05 becomes "9:5". That string goes into ToolTipTime
                    // and is also pushed straight into the picker.
                    DateTime _dateTime = DateTime.Now;
                    TimeSpan _time = new TimeSpan(_dateTime.Hour, _dateTime.Minute, 0);
                    ItemsSource.ToolTipTime = _time.Hours + ":" + _time.Minutes;
                    this.TimeImportText.SetSource(ItemsSource.ToolTipTime);
                }
            }
        }
        /// <summary>
        /// 时间提醒文字监听
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TimeImportText_TextChanged(object sender, TextChangedEventArgs e)
        {
            // When the text has a colon and the part after the first colon has three or more
            // characters, that part is cut back to two. For "8:5971", s[0] is "8" and s[1] is
            // "5971", so Remove(4, 2) leaves "8:59" and the caret is put at index 3.
            System.Windows.Controls.TextBox txtText = sender as System.Windows.Controls.TextBox;
            if ((null != txtText) && txtText.Text.Contains(":"))
            {
                String[] s = txtText.Text.Split(':').ToArray();
                if (s[1].Length >= 3)
                {
                    txtText.Text = txtText.Text.Remove(s[0].Length + 3, s[1].Length - 2);
                    txtText.Select(s[0].Length + 2, 0);
                    return;
                }
            }
            // Otherwise only the first recorded change is checked. If characters were added and
            // the whole text no longer parses as a decimal, the added run is removed and the caret
            // goes back to its start. For example, typing "a" after "12" gives "12a", and
            // Remove(2, 1) turns it back into "12".
            TextChange[] changes = new TextChange[e.Changes.Count];
            e.Changes.CopyTo(changes, 0);
            int offset = changes[0].Offset;
            if (changes[0].AddedLength > 0)
            {
                decimal num = 0;
                //纯数字提醒时间
                if (!decimal.TryParse(txtText.Text, out num))
                {
                    txtText.Text = txtText.Text.Remove(offset, changes[0].AddedLength);
                    txtText.Select(offset, 0);
                }
            }
        }

        /// <summary>
        /// Blocks every key while Shift is held. Otherwise it lets through only top-row and numpad
        /// digits plus Delete, Backspace, Tab, Enter, Left and Right. Marking the key as handled
        /// here stops it before it becomes text input.
        /// </summary>
        private void TimeImportText_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if ((Keyboard.Modifiers & ModifierKeys.Shift) != 0)
            {
                e.Handled = true;
            }
            else
            {
                if (((e.Key < Key.D0) || (e.Key > Key.D9)) && ((e.Key < Key.NumPad0) || (e.Key > Key.NumPad9)))
                {
                    if (((e.Key != Key.Delete) && (e.Key != Key.Back)) &&
                        ((e.Key != Key.Tab) && (e.Key != Key.Enter)) && ((e.Key != Key.Left) && (e.Key != Key.Right)))
                    {
                        e.Handled = true;
                    }
                }
            }
        }


        /// <summary>
        /// Identifies the box by the Content string that SetSource assigns, so those labels and
        /// these case strings must stay the same. Each branch copies the box state into the
        /// matching entity flag, then the summary is rebuilt.
        /// </summary>
        private void Cbobox_Click(object sender, RoutedEventArgs e)
        {
            CheckBox cb = sender as CheckBox;
            string cbtext = cb.Content.ToString();

            switch (cbtext)
            {
                case "紧急":
                    if (cb.IsChecked == true)
                    {
                        IsUrgentCbox.IsChecked = true;
                        ItemsSource.IsUrgent = true;
                    }
                    else
                    {
                        IsUrgentCbox.IsChecked = false;
                        ItemsSource.IsUrgent = false;
                    }
                    break;
                case "重要":
                    if (cb.IsChecked == true)
                    {
                        IsImportantCbox.IsChecked = true;
                        ItemsSource.IsImportant = true;
                    }
                    else
                    {
                        ItemsSource.IsImportant = false;
                        IsImportantCbox.IsChecked = false;
                    }
                    break;
                case "已完成":
                    if (cb.IsChecked == true)
                    {
                        IsCompleteStateCbox.IsChecked = true;
                        ItemsSource.IsCompleteState = true;
                        // The completion box also sets CompleteState: 2 when checked and 1 when
                        // cleared. These are the codes SetPlanCondit maps to the done and not-done
                        // texts. Code 3, task cancelled, is shown if the entity holds it, but it
                        // is never set here.
                        ItemsSource.CompleteState = 2;
                    }
                    else
                    {
                        IsCompleteStateCbox.IsChecked = false;
                        ItemsSource.IsCompleteState = false;
                        ItemsSource.CompleteState = 1;
                    }
                    break;
            }
            // SetPlanCondit already calls RereshPlanStatus, so the status line is built twice on
            // each click.
            SetPlanCondit();
            RereshPlanStatus();
        }

        #region 私有函数逻辑处理
        /// <summary>
        /// 注册重写控件内部模板化对象
        /// </summary>
        private void RegisterControl()
        {
            // Each lookup searches below the container found just before it, so the chain follows
            // the template's nesting, and a parent must be assigned before its children are looked
            // up. The name strings must match the element names in the template.
            ControlParentBr = this.GetChildObject<Border>(this, "bor_ControlParentBr");
            GridParent = this.GetChildObject<Grid>(ControlParentBr, "grd_Parent");
            InitGirdControl = this.GetChildObject<Grid>(GridParent, "grd_Init");
            GridWrod = this.GetChildObject<Grid>(InitGirdControl, "grd_WordText");
            GridIndexControl = this.GetChildObject<Grid>(GridWrod, "grd_IndexControl");
            ElpBackdrop = this.GetChildObject<System.Windows.Shapes.Ellipse>(GridIndexControl, "elp_index");
            PlanInitIndexLabel = this.GetChildObject<System.Windows.Controls.Label>(InitGirdControl, "txt_planInitIndex");
            TxtWrodText = this.GetChildObject<System.Windows.Controls.TextBox>(GridWrod, "txt_WordPlanText");
            ButEdit = this.GetChildObject<DropDownMenuControl>(GridWrod, "but_EditBut");
            GridPlanInfo = this.GetChildObject<Grid>(InitGirdControl, "grd_PlanWordInfo");
            TxtPlanStatus = this.GetChildObject<System.Windows.Controls.TextBox>(GridPlanInfo, "txt_PlanStatus");
            ImgTimeToolTip = this.GetChildObject<System.Windows.Controls.Image>(GridPlanInfo, "img_TimeTip");
            TxtIsAchieve = this.GetChildObject<System.Windows.Controls.TextBox>(GridPlanInfo, "txt_IsAchieve");
            PlanStackPanel = this.GetChildObject<Grid>(GridParent, "grid_Plan");
            PlanIndexLabel = this.GetChildObject<Label>(PlanStackPanel, "txt_planIndex");
            PlanConditionPanel = this.GetChildObject<StackPanel>(GridParent, "sp_condition");
            CloseBut = this.GetChildObject<Button>(PlanConditionPanel, "WMbtClose");
            projectGrid = this.GetChildObject<Grid>(GridParent, "grd_prjectType");
            spcheck = this.GetChildObject<StackPanel>(projectGrid, "sp_check");
            IsUrgentCbox = this.GetChildObject<CheckBox>(spcheck, "cb_IsUrgent");
            IsImportantCbox = this.GetChildObject<CheckBox>(spcheck, "cb_IsImportant");
            IsCompleteStateCbox = this.GetChildObject<CheckBox>(spcheck, "cb_CompleteState");
            WordText = this.GetChildObject<SearchTextBox>(GridParent, "txt_WordText");
            PlanConditionGrid = this.GetChildObject<Grid>(GridParent, "grd_PlanCondition");
            ConsumeSeltceSp = this.GetChildObject<StackPanel>(PlanConditionGrid, "txt_ConsumeSeltce");
            NumberSetControl = this.GetChildObject<NumberSelectedControl>(ConsumeSeltceSp, "numberSet");
            // The reminder check box is searched in the same panel as the three priority boxes.
            // The picker and its panel are found in the task-type grid.
            CbIsToolTip = this.GetChildObject<CheckBox>(spcheck, "cb_IsToolTip");
            TimeImportText = this.GetChildObject<TimeSpanPicker>(projectGrid, "timePicker");
            GridEdit = this.GetChildObject<Grid>(GridParent, "grd_edit");
            ButSave = this.GetChildObject<Button>(GridEdit, "but_Save");
            ButCancel = this.GetChildObject<Button>(GridEdit, "but_Cancel");
            spTiptimeSet = this.GetChildObject<StackPanel>(projectGrid, "sp_TipTimeSet");
        }

        /// <summary>
        /// The parameter is used only to subscribe to PropertyChanged; every other read goes
        /// through ItemsSource. From both callers the two are the same object. ControlParentBr is
        /// the only template part checked here; the others are used as if they were found.
        /// </summary>
        private void SetSource(PDCAPlanItemEntity deviceItemEntity1)
        {
            if ((null != ControlParentBr) && (ItemsSource != null))
            {
                if (ItemsSource.IsDeleted)
                {
                    // Hidden, not Collapsed, so a deleted task's row still takes up its layout
                    // space.
                    this.Visibility = Visibility.Hidden;
                }
                PlanInitIndexLabel.Content = ItemsSource.Index;
                SetIndex();
                TxtWrodText.Width = 250;
                TxtWrodText.TextWrapping = TextWrapping.Wrap;
                TxtWrodText.HorizontalContentAlignment = HorizontalAlignment.Left;
                TxtWrodText.VerticalContentAlignment = VerticalAlignment.Center;
                // The summary text box and the editor below are both bound two-way to TaskName on
                // the same entity, so the summary shows what is typed once the binding passes it
                // to the source.
                TxtWrodText.SetBinding(System.Windows.Controls.TextBox.TextProperty, new Binding("TaskName") { Source = ItemsSource, Mode = BindingMode.TwoWay });
                SetPlanCondit();
                // A null or empty Id selects the "add item N" wording, otherwise "modify item N".
                // Index fills {0}; for example, Index 3 with no Id gives "添加第3项任务".
                if (string.IsNullOrEmpty(ItemsSource.Id))
                {
                    PlanIndexLabel.ContentStringFormat = "添加第{0}项任务";
                }
                else
                {
                    PlanIndexLabel.ContentStringFormat = "修改第{0}项任务";
                }
                PlanIndexLabel.Content = ItemsSource.Index;
                PlanIndexLabel.HorizontalAlignment = HorizontalAlignment.Left;
                PlanConditionPanel.HorizontalAlignment = HorizontalAlignment.Right;
                // These Content strings are the keys that Cbobox_Click switches on.
                IsUrgentCbox.Content = "紧急";
                IsUrgentCbox.IsChecked = ItemsSource.IsUrgent;
                IsImportantCbox.Margin = new Thickness(10, 0, 0, 0);
                IsImportantCbox.Content = "重要";
                IsImportantCbox.IsChecked = ItemsSource.IsImportant;
                IsCompleteStateCbox.Margin = new Thickness(10, 0, 0, 0);
                IsCompleteStateCbox.Content = "已完成";
                IsCompleteStateCbox.IsChecked = ItemsSource.IsCompleteState;
                WordText.Tag = "与何人(Who)、在何地(Where)、做何事(What)";
                WordText.SetBinding(System.Windows.Controls.TextBox.TextProperty, new Binding("TaskName") { Source = ItemsSource, Mode = BindingMode.TwoWay });
              
                // IsModify gates editing the task text. SetControlDisplay and
                // ButEdit_SelectedItemChanged also set WordText.IsEnabled, so whichever runs last
                // decides.
                if (ItemsSource.IsModify)
                {
                    WordText.IsEnabled = true; ;
                }
                else
                {
                    WordText.IsEnabled = false;
                }
                //当实际消耗时间为null的情况下，设置初始化值 
                double oldActual = ItemsSource.ActualConsumptionTime ?? -1;
                // A null actual time is read as -1 so it counts as unset. Only then, and only when
                // the planned time is above 0, the actual time is copied from the plan. Null
                // actual with planned 1.5 becomes 1.5; an actual of 0 stays 0; null with a null
                // plan stays null.
                double consumptionTime = ItemsSource.ConsumptionTime ?? 0;
                if (oldActual < 0 && consumptionTime > 0)
                {
                    ItemsSource.ActualConsumptionTime = consumptionTime;
                }
                // Bound after the seeding above, so the number picker starts with the copied
                // value.
                NumberSetControl.SetBinding(WelriLix.Ui.Controls.WPF.Controls.NumberSelectedControl.ItemsSourceProperty,
                                        new Binding("ActualConsumptionTime") { Source = ItemsSource, Mode = BindingMode.TwoWay });

                TimeImportText.SetBinding(WelriLix.Ui.Controls.WPF.Controls.TimeSpanPicker.TimeSpanProperty,
                                        new Binding("ToolTipTime") { Source = ItemsSource, Mode = BindingMode.TwoWay });
                // Besides the two-way binding, the current reminder string is also pushed into the
                // picker directly, the same way CbIsToolTip_Click does.
                TimeImportText.SetSource(ItemsSource.ToolTipTime);
                CbIsToolTip.Content = "任务开始时提醒";
                CbIsToolTip.Margin = new Thickness(10, 0, 0, 0);
                // A null reminder flag becomes false before the check box is bound, so the box
                // starts unchecked rather than indeterminate.
                if (ItemsSource.IsTooltip == null)
                {
                    ItemsSource.IsTooltip = false;
                }
                CbIsToolTip.SetBinding(CheckBox.IsCheckedProperty, new Binding("IsTooltip") { Source = ItemsSource, Mode = BindingMode.TwoWay });


                // Reads the box right after it is bound and sets up the picker and its panel just
                // as CbIsToolTip_Click does. The block below then sets the picker's enabled state
                // again from the entity.
                if (CbIsToolTip.IsChecked == true)
                {
                    TimeImportText.IsEnabled = true;
                    spTiptimeSet.Visibility = Visibility.Visible;
                }
                else
                {
                    TimeImportText.IsEnabled = false;
                    spTiptimeSet.Visibility = Visibility.Hidden;
                }
                if (null != TimeImportText)
                {
                    TimeImportText.IsEnabled = ItemsSource.IsTooltip == null ? false : ItemsSource.IsTooltip.Value;
                }
                // Applies the current display mode so a newly assigned entity appears in the right
                // layout. In summary mode this also saves TaskName as the value cancel restores.
                SetControlDisplay(this.IsShowPlanInfo);
                  // Only an explicit false shows the menu; null or true hides it. Removing and
                  // then adding each handler keeps exactly one subscription when SetSource runs
                  // again for the same entity and button.
                  if (ItemsSource.IsOverTime == false)
                  {
                      ButEdit.Visibility = Visibility.Visible;
                      // The DisplayName strings here are what ButEdit_SelectedItemChanged
                      // compares. Any entry other than the edit label is treated as delete.
                      List<KeyValueEntity> listMenu = new List<KeyValueEntity>();
                      KeyValueEntity keyValue = null;
                      keyValue = new KeyValueEntity();
                      keyValue.DisplayName = "修改";
                      keyValue.IsEnabled = true;
                      listMenu.Add(keyValue);
                      keyValue = new KeyValueEntity();
                      keyValue.DisplayName = "删除";
                      keyValue.IsEnabled = true;
                      listMenu.Add(keyValue);
                      ButEdit.ItemSource = listMenu;
                      ButEdit.SelectedItemChanged -= ButEdit_SelectedItemChanged;
                      ButEdit.SelectedItemChanged += ButEdit_SelectedItemChanged;
                      deviceItemEntity1.PropertyChanged -= DeviceItemEntity1_PropertyChanged1;
                      deviceItemEntity1.PropertyChanged += DeviceItemEntity1_PropertyChanged1;
                  }
                  else
                  {
                      ButEdit.Visibility = Visibility.Hidden;
                  }

                  // Saves the task name as it was when the entity was applied, so cancel can write
                  // it back.
                  WordTextStrValue = ItemsSource.TaskName;
            }
        }

        /// <summary>
        /// When the entity has either an external project Id or an external assignment Id, the
        /// task-text editor is disabled before the event is raised. The chosen entry is read from
        /// ButEdit.SelectedItem, not from the event args.
        /// </summary>
        private void ButEdit_SelectedItemChanged(object sender, DropDownMenuEventArgs e)
        {
            KeyValueEntity menuModel = ButEdit.SelectedItem as KeyValueEntity;
            if (!string.IsNullOrEmpty(ItemsSource.XtbgProjectId) || !string.IsNullOrEmpty(ItemsSource.XtgbAssId))
            {
                WordText.IsEnabled = false;
            }
            switch (menuModel.DisplayName)
            {
                case "修改":
                    RoutedEventArgs routedEventArgsall = new RoutedEventArgs(WordTextEditCommandEvent, this);
                    RaiseEvent(routedEventArgsall);
                    break;
                default:
                    RoutedEventArgs routedEventArgs = new RoutedEventArgs(DeleteCommandEvent, this);
                    RaiseEvent(routedEventArgs);
                    break;
            }

        }

        private void NumberSetControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }
        /// <summary>
        /// 更新UI控件显示
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DeviceItemEntity1_PropertyChanged1(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Maps entity change notifications to the refresh they need: index labels, display
            // mode, status line, or completion and reminder state. The "IsShowPlanInfo" case uses
            // the control's own property, not a value from the entity.
            switch (e.PropertyName)
            {
                case "Index":
                    PlanInitIndexLabel.Content = ItemsSource.Index;
                    PlanIndexLabel.Content = ItemsSource.Index;
                    break;
                case "IsShowPlanInfo":
                    SetControlDisplay(this.IsShowPlanInfo);
                    break;
                case "ActualConsumptionTime":
                case "IsUrgent":
                case "IsImportant":
                    RereshPlanStatus();
                    break;
                case "IsCompleteState":
                case "IsTooltip":
                case "ToolTipTime":
                    SetPlanCondit();
                    break;
                default: break;
            }

        }


        /// <summary>
        /// 设置控件显示状态 
        /// </summary>
        /// <param name="obj"></param>
        private void SetControlDisplay(bool? obj)
        {
            // Does nothing before the template is applied. True shows the edit panel and collapses
            // the summary row; false or null shows the summary and hides the editing parts.
            if (null == ControlParentBr)
            {
                return;
            }
            if (obj != null && (bool)obj == true)
            {
                // In edit mode the text editor is disabled only when IsModify is false; it is not
                // re-enabled here when IsModify is true.
                if (ItemsSource.IsModify == false)
                {
                    WordText.IsEnabled = false;
                }
                InitGirdControl.Visibility = Visibility.Collapsed;
                GridEdit.Visibility = Visibility.Visible;
                WordText.Visibility = Visibility.Visible;
                PlanStackPanel.Visibility = Visibility.Visible;
                PlanConditionGrid.Visibility = Visibility.Visible;
                PlanConditionPanel.Visibility = Visibility.Visible;
                projectGrid.Visibility = Visibility.Visible;
            }
            else
            {
                WordText.IsEnabled = true;
                // Going back to the summary re-enables the editor and saves the current TaskName,
                // so a later cancel restores the name as it was when the edit panel was opened.
                WordTextStrValue = ItemsSource.TaskName;
                InitGirdControl.Visibility = Visibility.Visible;
                WordText.Visibility = Visibility.Hidden;
                PlanStackPanel.Visibility = Visibility.Hidden;
                GridEdit.Visibility = Visibility.Hidden;
                PlanConditionGrid.Visibility = Visibility.Hidden;
                projectGrid.Visibility = Visibility.Hidden;
                PlanConditionPanel.Visibility = Visibility.Hidden;
            }
        }
        /// <summary>
        /// 设置指示器
        /// </summary>
        private void SetIndex()
        {
            if ((null != ItemsSource) && (ElpBackdrop != null))
            {
                // IsOnPlanschedule picks one of two fixed fill colours and the matching tooltip.
                ElpBackdrop.Fill = ItemsSource.IsOnPlanschedule ? new SolidColorBrush((Color)ColorConverter.ConvertFromString("#3d85d7")) : new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFA54F"));
                // Also writes Planning into the entity: "1" for a planned task, "2" otherwise. So
                // every SetSource call updates that field.
                if (ItemsSource.IsOnPlanschedule)
                {
                    ItemsSource.Planning = "1";
                    GridIndexControl.ToolTip = "此任务属于事先计划";
                }
                else
                {
                    ItemsSource.Planning = "2";
                    GridIndexControl.ToolTip = "此任务属于延后登记";
                }
            }
        }


        #region 新增加
        private void RereshPlanStatus()
        {
            // Builds the status line from the urgent and important prefixes, followed by the
            // actual hours or "0", and then "h". Urgent, not important, 2.5 hours gives "紧急 2.5h";
            // no flags and a null time give "0h". The number uses current-culture formatting.
            string labelFit = "0";
            if (ItemsSource.ActualConsumptionTime.HasValue)
            {
                labelFit = ItemsSource.ActualConsumptionTime.ToString();
            }
            StringBuilder sbText = new StringBuilder();
            if (ItemsSource.IsUrgent == true)
            {
                sbText.Append("紧急 ");
            }
            if (ItemsSource.IsImportant == true)
            {
                sbText.Append("重要 ");
            }
            sbText.Append(labelFit + "h");
            TxtPlanStatus.Text = sbText.ToString();
        }
        /// <summary>
        /// 如果计划已经完成则置灰
        /// </summary>
        public void SetPlanCondit()
        {
            // The TxtPlanStatus check makes this a no-op before the template exists. It is public,
            // so callers can ask for a refresh. The text comes from CompleteState, but the colour
            // comes from IsCompleteState; Cbobox_Click keeps the two in step.
            if (null != TxtPlanStatus)
            {
                RereshPlanStatus();
                switch (ItemsSource.CompleteState)
                {
                    case 1:
                        TxtIsAchieve.Text = "未完成";
                        break;
                    case 2:
                        TxtIsAchieve.Text = "完成";
                        break;
                    case 3:
                        TxtIsAchieve.Text = "任务取消";
                        break;
                    default:
                        TxtIsAchieve.Text = "--";
                        break;
                }
                if (ItemsSource.IsCompleteState == true)
                {
                    TxtIsAchieve.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#b1d85c"));
                }
                else
                {
                    TxtIsAchieve.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFA54F"));
                }
                //提醒状态设置
                if (ItemsSource.IsTooltip == true)
                {
                    ImgTimeToolTip.Visibility = Visibility.Visible;
                    // string.Format turns a null TipShowTime into an empty string, so the tooltip
                    // then shows only the suffix.
                    string yearMonthDayhour = string.Format("{0}提醒我", ItemsSource.TipShowTime);
                    ImgTimeToolTip.ToolTip = yearMonthDayhour;
                }
                else
                {
                    ImgTimeToolTip.Visibility = Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// 按名称查找可视树中的子控件
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public T GetChildObject<T>(DependencyObject obj, string name) where T : FrameworkElement
        {
            // A depth-first, pre-order search of the visual tree. It returns the first element of
            // type T whose Name equals name, or the first T of any name when name is null or
            // empty. It returns null if nothing matches. Elements outside the visual tree, such as
            // Popup content, are not reached.
            DependencyObject child = null;
            T grandChild = null;
            // Same bound as i < GetChildrenCount(obj), so a node with no children ends the loop at
            // once.
            for (int i = 0; i <= VisualTreeHelper.GetChildrenCount(obj) - 1; i++)
            {
                child = VisualTreeHelper.GetChild(obj, i);
                if (child is T && (((T)child).Name == name | string.IsNullOrEmpty(name)))
                {
                    return (T)child;
                }
                // Searching a child's whole subtree before its next sibling means the first match
                // in document order wins when a name appears more than once.
                grandChild = GetChildObject<T>(child, name);
                if (grandChild != null)
                {
                    return grandChild;
                }
            }
            return null;
        }
        #endregion
        #endregion
        #endregion
        #region  私有成员
        //计划中最外层容器
        private System.Windows.Controls.Border ControlParentBr;
        //计划中第二层容器
        private System.Windows.Controls.Grid GridParent;

        #region 新增部分
        /// <summary>
        /// 计划中最外层容器 right 73外边距
        /// </summary>
        private System.Windows.Controls.Grid InitGirdControl;
        /// <summary>
        /// 计划中初始化状态显示条的Grid索引
        /// </summary>
        private System.Windows.Controls.Label PlanInitIndexLabel;
        /// <summary>
        /// 计划StackPanle容器
        /// </summary>
        private System.Windows.Controls.Grid PlanStackPanel;
        /// <summary>
        /// 计划列表的索引
        /// </summary>
        private System.Windows.Controls.Label PlanIndexLabel;
        /// <summary>
        /// 计划条件面板
        /// </summary>
        private System.Windows.Controls.StackPanel PlanConditionPanel;


        /// <summary>
        /// 紧急选项
        /// </summary>
        private System.Windows.Controls.CheckBox IsUrgentCbox;
        /// <summary>
        /// 是否强制关闭
        /// </summary>
        private Button CloseBut;
        /// <summary>
        /// 任务类型区
        /// </summary>
        private System.Windows.Controls.Grid projectGrid;
        /// <summary>
        /// Holds the urgent, important, completion and reminder check boxes that RegisterControl
        /// searches.
        /// </summary>
        private System.Windows.Controls.StackPanel spcheck;
        /// <summary>
        /// Reminder time panel, shown or hidden together with the reminder check box.
        /// </summary>
        private System.Windows.Controls.StackPanel spTiptimeSet;
        /// <summary>
        /// 重要选项
        /// </summary>
        private System.Windows.Controls.CheckBox IsImportantCbox;
        /// <summary>
        /// 是否完成
        /// </summary>
        private System.Windows.Controls.CheckBox IsCompleteStateCbox;

        #region 编辑模式
        /// <summary>
        /// 输入计划
        /// </summary>
        private WelriLix.Ui.Controls.WPF.Controls.TextBox.SearchTextBox WordText;
        /// <summary>
        /// 计划状态区
        /// </summary>
        private Grid PlanConditionGrid;
        /// <summary>
        /// 预计消耗时间显示区
        /// </summary>
        private StackPanel ConsumeSeltceSp;
        /// <summary>
        /// 时间显示区
        /// </summary>
        private StackPanel TimeToolTipSp;
        /// <summary>
        /// 是否提醒
        /// </summary>
        private CheckBox CbIsToolTip;
        /// <summary>
        /// 提醒时间输入
        /// </summary>
        private TimeSpanPicker TimeImportText;
        /// <summary>
        /// 选择数字框
        /// </summary>
        private NumberSelectedControl NumberSetControl;
        #endregion


        #endregion
        /// <summary>
        /// 保存一个值
        /// </summary>
        private string WordTextStrValue = string.Empty;
        /// <summary>
        /// 用于自定义模板的Grid
        /// </summary>
        private System.Windows.Controls.Grid GridWrod;
        /// <summary>
        /// 指示器标记Grid
        /// </summary>
        private System.Windows.Controls.Grid GridIndexControl;
        /// <summary>
        /// 指示器背景
        /// </summary>
        private System.Windows.Shapes.Ellipse ElpBackdrop;
        /// <summary>
        /// 编辑模式时显示文字
        /// </summary>
        private System.Windows.Controls.TextBox TxtWrodText;
        /// <summary>
        /// 菜单按钮
        /// </summary>
        private DropDownMenuControl ButEdit;
        /// <summary>
        /// 计划状态Grid区
        /// </summary>
        private Grid GridPlanInfo;
        /// <summary>
        /// 计划状态
        /// </summary>
        private System.Windows.Controls.TextBox TxtPlanStatus;
        /// <summary>
        /// 计划条件状态
        /// </summary>
        private System.Windows.Controls.TextBox TxtPlanCondit;
        /// <summary>
        /// 消耗时长显示
        /// </summary>
        private System.Windows.Controls.TextBox TxtConsumption;
        /// <summary>
        /// 完成状态
        /// </summary>
        private System.Windows.Controls.TextBox TxtIsAchieve;
        /// <summary>
        /// 提醒图标
        /// </summary>
        private System.Windows.Controls.Image ImgTimeToolTip;
        /// <summary>
        /// 显示保存和取消区
        /// </summary>
        private Grid GridEdit;
        /// <summary>
        /// Save button inside the edit grid; clicking it raises SaveCommand.
        /// </summary>
        private Button ButSave;
        /// <summary>
        /// Cancel button inside the edit grid; it shares its handler with CloseBut.
        /// </summary>
        private Button ButCancel;
        #endregion
        public void Dispose()
        {

        }
    }
}
