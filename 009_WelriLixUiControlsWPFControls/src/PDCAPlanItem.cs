/*
 * Renders one PDCA plan task as a templated control that switches between a collapsed summary row
 * and an expanded editor. OnApplyTemplate finds the named template parts by walking the visual
 * tree and wires their events. SetSource then fills the labels and binds the task text,
 * consumption time and reminder time two-way to the PDCAPlanItemEntity. Checkbox clicks and the
 * delete button write straight into that entity, and the control raises the bubbling DeleteCommand
 * and WordTextGotFocusCommand events so a container can react. IsShowPlanInfo picks which panel is
 * visible, and changes to the entity's Index and IsDeleted are copied back onto the labels and the
 * control's visibility. ItemsSource and IsShowPlanInfo may be set before the template exists, so
 * their callbacks do nothing until the template parts have been found.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using WelriLix.PlainObject.MvcModel.PDCA.Models;
using WelriLix.Ui.Controls.WPF.Controls.TextBox;

namespace WelriLix.Ui.Controls.WPF.Controls
{
    public class PDCAPlanItem : Control
    {
        /// <summary>
        /// Holds a single task entity, not a collection; its change callback hands the new value to
        /// SetSource.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty
         = DependencyProperty.Register("ItemsSource", typeof(PDCAPlanItemEntity), typeof(PDCAPlanItem), new PropertyMetadata(null, OnItemsSourceChanged));

        /// <summary>
        /// Raised by DeleteBut_Click with this control as the source; it bubbles, so an ancestor
        /// such as a list container can remove the item.
        /// </summary>
        public static readonly RoutedEvent DeleteCommandEvent =
            EventManager.RegisterRoutedEvent("DeleteCommand",
                                 RoutingStrategy.Bubble,
                                 typeof(RoutedPropertyChangedEventArgs<object>),
                                 typeof(PDCAPlanItem));

        /// <summary>
        /// Raised each time the task text box gains focus, before the heading and the text layout
        /// switch to edit mode.
        /// </summary>
        public static readonly RoutedEvent WordTextGotFocusCommandEvent =
            EventManager.RegisterRoutedEvent("WordTextGotFocusCommand",
                                 RoutingStrategy.Bubble,
                                 typeof(RoutedPropertyChangedEventArgs<object>),
                                 typeof(PDCAPlanItem));

        /// <summary>
        /// Nullable flag: only true expands the editor; both null and false show the collapsed
        /// summary (see SetControlDisplay).
        /// </summary>
        public static readonly DependencyProperty IsShowPlanInfoProperty
    = DependencyProperty.Register("IsShowPlanInfo", typeof(bool?), typeof(PDCAPlanItem), new PropertyMetadata(null, OnIsShowPlanInfoChanged));

        static void OnIsShowPlanInfoChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue)
            {
                return;
            }
            (d as PDCAPlanItem).SetControlDisplay(e.NewValue as bool?);
        }

        static PDCAPlanItem()
        {
            // Binds the control to its default theme style, whose template must supply the named
            // parts that RegisterControl looks up.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PDCAPlanItem), new FrameworkPropertyMetadata(typeof(PDCAPlanItem)));
        }

        public PDCAPlanItemEntity ItemsSource
        {
            get { return (PDCAPlanItemEntity)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public bool? IsShowPlanInfo
        {
            get { return (bool?)GetValue(IsShowPlanInfoProperty); }
            set { SetValue(IsShowPlanInfoProperty, value); }
        }

        public event RoutedEventHandler DeleteCommand
        {
            add { this.AddHandler(DeleteCommandEvent, value); }
            remove { this.RemoveHandler(DeleteCommandEvent, value); }
        }

        public event RoutedEventHandler WordTextGotFocusCommand
        {
            add { this.AddHandler(WordTextGotFocusCommandEvent, value); }
            remove { this.RemoveHandler(WordTextGotFocusCommandEvent, value); }
        }

        static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue)
            {
                return;
            }
            (d as PDCAPlanItem).SetSource(e.NewValue as PDCAPlanItemEntity);
        }

        void DeviceItemEntity1_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {

        }

        /// <summary>
        /// These template parts are filled by RegisterControl, so they stay null until
        /// OnApplyTemplate has run.
        /// </summary>
        Border ControlParentBr;
        Grid GridParent;

        Grid InitGirdControl;
        Label PlanInitIndexLabel;
        Button DeleteBut;

        StackPanel PlanStackPanel;
        Label PlanIndexLabel;
        StackPanel PlanConditionPanel;
        CheckBox IsUrgentCbox;
        CheckBox IsImportantCbox;
        CheckBox IsCompleteStateCbox;

        SearchTextBox WordText;

        Grid PlanConditionGrid;
        StackPanel PlanConditionTimeStackPanel;
        Label ConsumeTimeText;
        StackPanel ConsumeSeltceSp;
        StackPanel TimeToolTipSp;
        CheckBox CbIsToolTip;
        TimeSpanPicker TimeImportText;
        NumberSelectedControl NumberSetControl;
        /// <summary>
        /// The order matters: parts must be found before their events are wired. SetSource runs
        /// again here because an ItemsSource assigned before the template existed was skipped by
        /// its ControlParentBr check.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            RegisterControl();

            RegisterEvent();

            SetSource(ItemsSource);
        }

        void RegisterEvent()
        {
            if (DeleteBut != null)
            {
                DeleteBut.Click += new RoutedEventHandler(DeleteBut_Click);
            }

            // The three condition checkboxes share one handler, which tells them apart by their
            // Content text.
            if (IsUrgentCbox != null && IsImportantCbox != null && IsCompleteStateCbox != null)
            {
                IsImportantCbox.Click += new RoutedEventHandler(Chebox_Click);
                IsCompleteStateCbox.Click += new RoutedEventHandler(Chebox_Click);
                IsUrgentCbox.Click += new RoutedEventHandler(Chebox_Click);
            }

            if (WordText != null)
            {
                WordText.GotFocus += new RoutedEventHandler(WordText_GotFocus);
                WordText.PreviewKeyDown += new KeyEventHandler(WordText_PreviewKeyDown);
                // Caps typed input at 50 characters; PreviewKeyDown adds a second check on the
                // current length.
                WordText.MaxLength = 50;
            }

            if (CbIsToolTip!=null)
            {
                CbIsToolTip.Click += new RoutedEventHandler(CbIsToolTip_Click);
            }
        }

        /// <summary>
        /// Runs before the key reaches the text box. A key is swallowed only when the text is
        /// already longer than 50 characters, for example a longer TaskName that arrived through
        /// the binding. At 50 characters or fewer every key passes through and MaxLength does the
        /// limiting.
        /// </summary>
        void WordText_PreviewKeyDown(object sender, KeyEventArgs e)
        {

            if (WordText.Text.Count() > 50)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Keeps the time picker's enabled state and the entity's IsTooltip flag in step with the
        /// reminder checkbox; both unchecked and indeterminate (null) count as off.
        /// </summary>
        void CbIsToolTip_Click(object sender, RoutedEventArgs e)
        {
            var checkBox = sender as CheckBox;
            if (checkBox != null)
            {
                if (checkBox.IsChecked != null && (bool)checkBox.IsChecked)
                {
                    TimeImportText.IsEnabled = true;
                    ItemsSource.IsTooltip = true;
                }
                else
                {
                    TimeImportText.IsEnabled = false;
                    ItemsSource.IsTooltip = false;
                }
            }
        }

        void TimeImportText_TextChanged(object sender, TextChangedEventArgs e)
        {
            System.Windows.Controls.TextBox text = sender as System.Windows.Controls.TextBox;

            if (text != null && text.Text.Contains(":"))
            {
                var adasd = text.Text.Split(':').ToArray();

                if (adasd[1].Length >= 3)
                {
                    text.Text = text.Text.Remove(adasd[0].Length+3,  adasd[1].Length - 2);

                    text.Select(adasd[0].Length + 2, 0);
                    return;
                }
            }


            var OP = new TextChange[e.Changes.Count];
            e.Changes.CopyTo(OP, 0);

            var o = OP[0].Offset;
            if (OP[0].AddedLength > 0)
            {
                decimal c=0;
                if (!decimal.TryParse(text.Text, out c))
                {
                    text.Text =text.Text.Remove(o,OP[0].AddedLength);
                    text.Select(o, 0);
                }
            }
        }

        /// <summary>
        /// Chooses between two layouts for the task text. The default (false) gives a 30-high
        /// single line centred vertically. True gives a 60-high wrapping box aligned to the top for
        /// editing.
        /// </summary>
        public void InitWordTextStyle(bool IsFocus=false)
        {
             if (!IsFocus)
            {
                WordText.Height = 30;
                WordText.TextWrapping = TextWrapping.NoWrap;
                WordText.HorizontalContentAlignment = HorizontalAlignment.Left;
                WordText.VerticalContentAlignment = VerticalAlignment.Center; 
            }
            else
            {
                 WordText.Height = 60;
                 WordText.TextWrapping = TextWrapping.Wrap;
                      WordText.HorizontalContentAlignment = HorizontalAlignment.Left;
                WordText.VerticalContentAlignment = VerticalAlignment.Top; 
            }
        }

        /// <summary>
        /// The event is raised first so a container can expand this item and collapse the others.
        /// The heading format then depends on TaskName: empty gets the add wording, anything else
        /// the modify wording, with the index filled into {0}. If the entity's IsModify is false,
        /// the text box is disabled right after it gains focus; SetControlDisplay(false) enables it
        /// again.
        /// </summary>
        void WordText_GotFocus(object sender, RoutedEventArgs e)
        {
            RoutedEventArgs newEventArgs = new RoutedEventArgs(PDCAPlanItem.WordTextGotFocusCommandEvent, this);
            RaiseEvent(newEventArgs);

            if (string.IsNullOrEmpty(ItemsSource.TaskName))
            {
                PlanIndexLabel.ContentStringFormat = "添加第{0}项任务";
            }
            else
            {
                PlanIndexLabel.ContentStringFormat = "修改第{0}项任务";
            }

            if (!ItemsSource.IsModify)
            {
                WordText.IsEnabled = false;
            }

            InitWordTextStyle(true);
 
        }

        /// <summary>
        /// Dispatches on the clicked checkbox's Content. The case labels must match exactly the
        /// texts that SetSource assigns, otherwise the click falls to the default case and the
        /// entity is not updated.
        /// </summary>
        void Chebox_Click(object sender, RoutedEventArgs e)
        {
            var CurrentSender = sender as CheckBox;
            var  ck = CurrentSender.Content.ToString();
            if (ck != null)
            {

                switch (ck)
                {
                    case "紧急":

                        if (CurrentSender.IsChecked != null && (bool)CurrentSender.IsChecked)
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

                        if (CurrentSender.IsChecked != null && (bool)CurrentSender.IsChecked)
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
                    // Completion sets both the boolean flag and the numeric CompleteState: 2 when
                    // checked, 1 when not.
                    case "已完成":
                        if (CurrentSender.IsChecked != null && (bool)CurrentSender.IsChecked)
                        {
                            IsCompleteStateCbox.IsChecked = true;
                            ItemsSource.IsCompleteState = true;
                            ItemsSource.CompleteState=2;
                        }
                        else
                        {
                            IsCompleteStateCbox.IsChecked = false;
                            ItemsSource.IsCompleteState = false;
                            ItemsSource.CompleteState = 1;
                        }
                        break;
                    default:
                        break;
                }



            }
        }

        /// <summary>
        /// Only an entity with a non-empty Id is marked deleted and hidden here. DeleteCommand is
        /// raised in both cases so the container can drop the item and renumber the rest.
        /// </summary>
        void DeleteBut_Click(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty (ItemsSource.Id))
            {
                ItemsSource.IsDeleted = true;
                this.Visibility = Visibility.Collapsed;
            }

            RoutedEventArgs newEventArgs = new RoutedEventArgs(PDCAPlanItem.DeleteCommandEvent, this);
            RaiseEvent(newEventArgs);

        }

        /// <summary>
        /// Each lookup searches beneath the part found before it, so the template must nest them
        /// the same way. For example, txt_planIndex must sit inside sp_Plan, inside grd_Parent,
        /// inside bor_ControlParentBr, and timePicker must sit inside sp_Tip within
        /// grd_PlanCondition.
        /// </summary>
        void RegisterControl()
        {
            ControlParentBr = GetChildObject<Border>(this, "bor_ControlParentBr");
            GridParent = GetChildObject<Grid>(ControlParentBr, "grd_Parent");

            InitGirdControl = GetChildObject<Grid>(GridParent, "grd_Init");
            PlanInitIndexLabel = GetChildObject<Label>(InitGirdControl, "txt_planInitIndex");
            DeleteBut = GetChildObject<Button>(InitGirdControl, "but_DeleteBut");

            PlanStackPanel = GetChildObject<StackPanel>(GridParent, "sp_Plan");
            PlanIndexLabel = GetChildObject<Label>(PlanStackPanel, "txt_planIndex");
            PlanConditionPanel = GetChildObject<StackPanel>(PlanStackPanel, "sp_condition");
            IsUrgentCbox = GetChildObject<CheckBox>(PlanStackPanel, "cb_IsUrgent");
            IsImportantCbox = GetChildObject<CheckBox>(PlanStackPanel, "cb_IsImportant");
            IsCompleteStateCbox = GetChildObject<CheckBox>(PlanStackPanel, "cb_CompleteState");

            WordText = GetChildObject<SearchTextBox>(GridParent, "txt_WordText");

            PlanConditionGrid = GetChildObject<Grid>(GridParent, "grd_PlanCondition");
            PlanConditionTimeStackPanel = GetChildObject<StackPanel>(PlanConditionGrid, "sp_PlanConditionTime");
            ConsumeTimeText = GetChildObject<Label>(PlanConditionTimeStackPanel, "text_ConsumeTime");
            ConsumeSeltceSp = GetChildObject<StackPanel>(PlanConditionTimeStackPanel, "txt_ConsumeSeltce");
            NumberSetControl = GetChildObject<NumberSelectedControl>(PlanConditionTimeStackPanel, "numberSet");


            TimeToolTipSp = GetChildObject<StackPanel>(PlanConditionGrid, "sp_Tip");
            CbIsToolTip = GetChildObject<CheckBox>(TimeToolTipSp, "cb_IsToolTip");
            TimeImportText = GetChildObject<TimeSpanPicker>(TimeToolTipSp,"timePicker");
        }

        /// <summary>
        /// Does nothing until the template parts exist and an entity is set. Labels and bindings
        /// read ItemsSource, while PropertyChanged is subscribed on the parameter; both callers
        /// pass that same entity.
        /// </summary>
        void SetSource(PDCAPlanItemEntity deviceItemEntity1)
        {
            if (ControlParentBr != null && ItemsSource != null)
            {
                PlanInitIndexLabel.ContentStringFormat = "第{0}项任务";
                PlanInitIndexLabel.HorizontalAlignment = HorizontalAlignment.Left;
                PlanInitIndexLabel.Content = ItemsSource.Index;
                DeleteBut.Content = "删除";

                PlanIndexLabel.Content = ItemsSource.Index;

                PlanIndexLabel.HorizontalAlignment = HorizontalAlignment.Left;
                PlanConditionPanel.HorizontalAlignment = HorizontalAlignment.Right;
                IsUrgentCbox.Content = "紧急";

                IsImportantCbox.Margin = new Thickness(5, 0, 0, 0);
                IsImportantCbox.Content = "重要";

                IsCompleteStateCbox.Margin = new Thickness(5, 0, 0, 0);
                IsCompleteStateCbox.Content = "已完成";

                WordText.Tag = "与何人(Who)、在何地(Where)、做何事(What)";
                // The bindings name the entity as their explicit Source, so edits flow back into
                // TaskName, ConsumptionTime and ToolTipTime whatever the DataContext is. The
                // tooltip repeats the task name.
                WordText.SetBinding(System.Windows.Controls.TextBox.TextProperty, new Binding("TaskName") { Source = ItemsSource, Mode=BindingMode.TwoWay  });
                WordText.SetBinding(FrameworkElement.ToolTipProperty, new Binding("TaskName") { Source = ItemsSource, Mode = BindingMode.TwoWay });

                NumberSetControl.SetBinding(NumberSelectedControl.ItemsSourceProperty, new Binding("ConsumptionTime") { Source = ItemsSource, Mode = BindingMode.TwoWay });
                TimeImportText.SetBinding(TimeSpanPicker.TimeSpanProperty, new Binding("ToolTipTime") { Source = ItemsSource, Mode = BindingMode.TwoWay });

                ConsumeTimeText.Content = "计划耗用工时";

                CbIsToolTip.Content = "到时提醒我";

                // A null IsTooltip is shown as unchecked, matching CbIsToolTip_Click's treatment
                // of null.
                if (ItemsSource.IsTooltip != null && (bool)ItemsSource.IsTooltip)
                {
                    CbIsToolTip.IsChecked = true;
                }
                else
                {
                    CbIsToolTip.IsChecked = false;
                }

                // Reapplies the current display mode, since the callback for IsShowPlanInfo may
                // have run before the parts were found.
                SetControlDisplay(IsShowPlanInfo);

                deviceItemEntity1.PropertyChanged += new PropertyChangedEventHandler(DeviceItemEntity1_PropertyChanged1);
            }
        }

        private void NumberSetControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {

        }


        /// <summary>
        /// Mirrors entity changes onto the view: a new Index, for instance from the container's
        /// RefreshTaskIndex, updates both labels, and IsDeleted collapses or restores the whole
        /// control.
        /// </summary>
        void DeviceItemEntity1_PropertyChanged1(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Index")
            {
                PlanInitIndexLabel.Content = ItemsSource.Index; 
                PlanIndexLabel.Content = ItemsSource.Index;
            }

            if (e.PropertyName == "IsDeleted")
            {
                if (ItemsSource.IsDeleted)
                {
                    this.Visibility = Visibility.Collapsed;
                }
                else
                {
                    this.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// True hides the summary grid, shows the editor panels, picks the heading as
        /// WordText_GotFocus does and uses the tall text layout. Null or false shows the summary,
        /// hides the editor, re-enables the text box and returns to the single-line layout.
        /// </summary>
        void SetControlDisplay(bool? obj)
        {
            if (ControlParentBr == null)
            {
                return;
            }
            if (obj != null && (bool)obj)
            {
                if (string.IsNullOrEmpty(ItemsSource.TaskName))
                {
                    PlanIndexLabel.ContentStringFormat = "添加第{0}项任务";
                }
                else
                {
                    PlanIndexLabel.ContentStringFormat = "修改第{0}项任务";
                }

                InitGirdControl.Visibility = Visibility.Collapsed;
                PlanStackPanel.Visibility = Visibility.Visible;
                PlanConditionGrid.Visibility = Visibility.Visible;
                InitWordTextStyle(true);
            }
            else
            {
                InitGirdControl.Visibility = Visibility.Visible;
                PlanStackPanel.Visibility = Visibility.Collapsed;
                PlanConditionGrid.Visibility = Visibility.Collapsed;
                WordText.IsEnabled = true;
                InitWordTextStyle(false);
            }
        }

        /// <summary>
        /// Depth-first search of the visual tree. Each child is tested before its own descendants,
        /// and the first element of type T whose Name matches is returned. A null or empty name
        /// matches the first element of that type. Returns null if nothing matches.
        /// </summary>
        public T GetChildObject<T>(System.Windows.DependencyObject obj, string name) where T : FrameworkElement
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
                    {
                        return grandChild;
                    }
                }
            }
            return null;
        }

        public void Dispose()
        {

        }


    }
}
