/*
 * Hosts a scrolling list of PDCAPlanItem controls built from a PDCAPlanControlEntiy's
 * ThisDayPlanData, together with an add button. SetSource rebuilds every child item from the data
 * and runs again whenever the entity raises PropertyChanged. Adding creates a new entity and item,
 * appends both and expands the new item. Deleting removes the item and its entity, records
 * persisted entities in RemoveData and renumbers the surviving items. The add button is disabled
 * once ten undeleted tasks exist, and the items' focus event keeps only one item's editor open at
 * a time.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using WelriLix.PlainObject.MvcModel.PDCA.Models;

namespace WelriLix.Ui.Controls.WPF.Controls
{
    public class PDCAPlanItemsControl : Control
    {
        /// <summary>
        /// Changing the container entity rebuilds the whole item list through SetSource.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty
         = DependencyProperty.Register("ItemsSource", typeof(PDCAPlanControlEntiy), typeof(PDCAPlanItemsControl), new PropertyMetadata(null, OnItemsSourceChanged));

        static PDCAPlanItemsControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PDCAPlanItemsControl), new FrameworkPropertyMetadata(typeof(PDCAPlanItemsControl)));
        }

        static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue)
            {
                return;
            }
            (d as PDCAPlanItemsControl).SetSource(e.NewValue as PDCAPlanControlEntiy);
        }

        public PDCAPlanControlEntiy ItemsSource
        {
            get { return (PDCAPlanControlEntiy)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        void DeviceItemEntity1_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {

        }

        Grid GridParent;
        Grid GridContent;
        ScrollViewer ScrollViewerParent;
        StackPanel StackPanelParent;
        Button AddButDom;


        /// <summary>
        /// Same sequence as PDCAPlanItem: find the parts, wire the button, then build any
        /// ItemsSource that was set before the template was applied.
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
            if (AddButDom!=null )
            {
                AddButDom.Click += new RoutedEventHandler(AddButDom_Click);
            }
        }

        /// <summary>
        /// The new task's number is the count of undeleted tasks plus one. With 9 live tasks the
        /// index is 10, so the button is disabled after this add, which caps the list at ten. The
        /// handler is called directly to expand the new item, and the view scrolls to the panel's
        /// height to bring the end of the list into view.
        /// </summary>
        void AddButDom_Click(object sender, RoutedEventArgs e)
        {
            if (ItemsSource != null)
            {
                var index = ItemsSource.ThisDayPlanData.Where(M => M.IsDeleted == false).ToList().Count + 1;

                if (index >= 10)
                {
                    AddButDom.IsEnabled = false;
                }

                var newitemsource = new PDCAPlanItemEntity();
                newitemsource.Index = index;

                ItemsSource.ThisDayPlanData.Add(newitemsource);

                var PlanItems = new PDCAPlanItem();
                PlanItems.ItemsSource = newitemsource;
                PlanItems.WordTextGotFocusCommand += new RoutedEventHandler(PlanItem_WordTextGotFocusCommand);
                PlanItems.DeleteCommand += new RoutedEventHandler(PlanItem_DeleteCommand);

                StackPanelParent.Children.Add(PlanItems);

                PlanItem_WordTextGotFocusCommand(PlanItems, new RoutedEventArgs());

                ScrollViewerParent.ScrollToVerticalOffset(StackPanelParent.ActualHeight);
            }
        }

        /// <summary>
        /// Counts undeleted tasks without the plus one: 10 or more disables the add button and
        /// fewer re-enables it.
        /// </summary>
        public void GetIsAddItemControl()
        {
            if (ItemsSource != null)
            {
                var index = ItemsSource.ThisDayPlanData.Where(M => M.IsDeleted == false).ToList().Count;

                if (index >= 10)
                {
                    AddButDom.IsEnabled = false;
                    return;
                }
                else
                {
                    AddButDom.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// Numbers the non-deleted items 1..n in panel order; deleted items keep their old index.
        /// Each item listens for Index changes, so its labels follow the new number when the entity
        /// reports the change.
        /// </summary>
        public void RefreshTaskIndex()
        {
            int Index = 0;
            for (int i = 0; i < StackPanelParent.Children.Count; i++)
            {
                if ((StackPanelParent.Children[i] as PDCAPlanItem).ItemsSource.IsDeleted == false)
                {
                    Index++;
                    (StackPanelParent.Children[i] as PDCAPlanItem).ItemsSource.Index = Index;
                }
            }
        }

        /// <summary>
        /// An entity with any of Id, XtbgProjectId or XtgbAssId set is queued in RemoveData before
        /// it leaves ThisDayPlanData; one with none of them is simply dropped. Renumbering and
        /// re-checking the add limit follow, so the button comes back once the count falls below
        /// ten.
        /// </summary>
        void PlanItem_DeleteCommand(object sender, RoutedEventArgs e)
        {
           var planItem = sender as PDCAPlanItem;

           if (planItem != null)
           {

               if (!string.IsNullOrEmpty(planItem.ItemsSource.Id) || !string.IsNullOrEmpty(planItem.ItemsSource.XtbgProjectId) || !string.IsNullOrEmpty(planItem.ItemsSource.XtgbAssId))
               {
                   ItemsSource.RemoveData.Add(planItem.ItemsSource);

               }
               StackPanelParent.Children.Remove(planItem );
               ItemsSource.ThisDayPlanData.Remove(planItem.ItemsSource);

               RefreshTaskIndex();

           }

           GetIsAddItemControl();
        }

        /// <summary>
        /// The ScrollViewer's Content must be a Grid that contains both sp_Parent for the items and
        /// sp_butContent for the add button.
        /// </summary>
        void RegisterControl()
        {

            GridParent = GetChildObject<Grid>(this, "grd_Parent");
            ScrollViewerParent=GetChildObject<ScrollViewer>(GridParent, "scr_Parent");

            GridContent = ScrollViewerParent.Content as Grid;

            StackPanelParent = GetChildObject<StackPanel>(GridContent, "sp_Parent");

            var but = GetChildObject<StackPanel>(GridContent, "sp_butContent");
            AddButDom = GetChildObject<Button>(but, "but_AddPDCAControl");
        }

        /// <summary>
        /// Needs both template parts; it clears the panel and creates one PDCAPlanItem for every
        /// entry in ThisDayPlanData.
        /// </summary>
        void SetSource(PDCAPlanControlEntiy deviceItemEntity1)
        {
            if (StackPanelParent == null || ScrollViewerParent == null)
            {
                return;
            }
            if (StackPanelParent != null)
            {
                StackPanelParent.Children.Clear();
            }
            if (ItemsSource != null)
            {
                foreach (var item in deviceItemEntity1.ThisDayPlanData)
                {
                    var planItem = new PDCAPlanItem();
                    planItem.ItemsSource = item;
                    planItem.WordTextGotFocusCommand += new RoutedEventHandler(PlanItem_WordTextGotFocusCommand);
                    planItem.DeleteCommand += new RoutedEventHandler(PlanItem_DeleteCommand);
                    StackPanelParent.Children.Add(planItem);
                }

                // Removing before adding keeps exactly one handler on the entity, since SetSource
                // runs on every property change it raises.
                ItemsSource.PropertyChanged -= new PropertyChangedEventHandler(ItemsSource_PropertyChanged);
                ItemsSource.PropertyChanged += new PropertyChangedEventHandler(ItemsSource_PropertyChanged);
            }

            ScrollViewerParent.Height = this.Height-30;

            GetIsAddItemControl();
        }

        /// <summary>
        /// Any property change on the container entity, whatever its name, triggers a full rebuild.
        /// </summary>
        void ItemsSource_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            {
                SetSource(ItemsSource);
            }
        }

        /// <summary>
        /// Gives accordion behaviour: the item that raised the event is expanded and every other
        /// item in the panel is collapsed.
        /// </summary>
        void PlanItem_WordTextGotFocusCommand(object sender, RoutedEventArgs e)
        {
            var PlanItem = sender as PDCAPlanItem;

            if (PlanItem != null)
            {
                foreach (var item in StackPanelParent.Children)
                {
                    if (item is PDCAPlanItem)
                    {
                        if (PlanItem != item)
                        {
                            (item as PDCAPlanItem).IsShowPlanInfo = false;
                        }
                        else
                        {
                            PlanItem.IsShowPlanInfo = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same depth-first, first-match search as PDCAPlanItem.GetChildObject; a null or empty
        /// name matches any element of type T.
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
