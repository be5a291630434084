// Stand-in for DotNetBar's bars (SubItemsCollection, Bar, MetroShell, MetroToolbar, MetroStatusBar, MetroTabPanel, MetroAppForm): stock ToolStrips, Panels and a Form that show the items they hold.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevComponents.DotNetBar
{
    /// <summary>
    /// The items of a bar, shown in its ToolStrip.
    /// </summary>
    public class SubItemsCollection : IEnumerable<BaseItem>
    {
        private readonly ToolStrip _strip;
        private readonly List<BaseItem> _items = new List<BaseItem>();

        internal SubItemsCollection(ToolStrip strip)
        {
            _strip = strip;
        }

        public int Count
        {
            get { return _items.Count; }
        }

        public BaseItem this[int index]
        {
            get { return _items[index]; }
        }

        public void Add(BaseItem item)
        {
            _items.Add(item);
            item.Host.Tag = item;
            if (item.Host.Alignment == ToolStripItemAlignment.Right)
            {
                // A strip lays right-aligned items out from the right edge, the first at the edge;
                // inserting each before the earlier ones keeps them in the order given.
                _strip.Items.Insert(RightAlignedIndex(_strip.Items), item.Host);
                return;
            }
            _strip.Items.Add(item.Host);
        }

        /// <summary>
        /// Where the right-aligned items of a strip begin.
        /// </summary>
        internal static int RightAlignedIndex(ToolStripItemCollection items)
        {
            int index = 0;
            while (index < items.Count && items[index].Alignment != ToolStripItemAlignment.Right)
            {
                index++;
            }
            return index;
        }

        public void AddRange(BaseItem[] items)
        {
            foreach (var item in items)
            {
                Add(item);
            }
        }

        public IEnumerator<BaseItem> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class Bar : ToolStrip, ISupportInitialize
    {
        public Bar()
        {
            Items = new SubItemsCollection(this);
            GripStyle = ToolStripGripStyle.Hidden;
        }

        public new SubItemsCollection Items { get; private set; }
        public eBarType BarType { get; set; }
        public bool IsMaximized { get; set; }
        /// <summary>
        /// BarType, IsMaximized and Stretch are only stored in this stub, so the bar keeps the
        /// stock strip's layout, whereas in the library a stretched bar fills its container's
        /// width.
        /// </summary>
        public bool Stretch { get; set; }
        public eDotNetBarStyle Style { get; set; }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }

    public class PanelEx : Panel
    {
        public PanelEx()
        {
            Style = new ItemStyle();
        }

        public Color CanvasColor { get; set; }
        public eDotNetBarStyle ColorSchemeStyle { get; set; }
        public Color DisabledBackColor { get; set; }
        public ItemStyle Style { get; private set; }
    }

    public class ButtonX : Button
    {
        public eButtonColor ColorTable { get; set; }
        public eDotNetBarStyle Style { get; set; }
    }

    public class LabelX : Label
    {
        public LabelX()
        {
            BackgroundStyle = new ElementStyle();
        }

        public ElementStyle BackgroundStyle { get; private set; }
        public Color SingleLineColor { get; set; }
        public eDotNetBarStyle Style { get; set; }
        public Color SymbolColor { get; set; }
    }

    /// <summary>
    /// Message boxes, shown by the stock MessageBox.
    /// </summary>
    public static class MessageBoxEx
    {
        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons)
        {
            return MessageBox.Show(owner, text, caption, buttons);
        }

        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return MessageBox.Show(owner, text, caption, buttons, icon);
        }
    }
}

namespace DevComponents.DotNetBar.Metro
{
    /// <summary>
    /// A stock Form with the system frame, whereas the library's Metro form paints its own
    /// Metro-styled border and caption.
    /// </summary>
    public class MetroAppForm : Form
    {
    }

    public class MetroTabPanel : Panel
    {
        public MetroTabPanel()
        {
            Style = new ElementStyle();
            StyleMouseDown = new ElementStyle();
            StyleMouseOver = new ElementStyle();
        }

        public Color CanvasColor { get; set; }
        public eDotNetBarStyle ColorSchemeStyle { get; set; }
        public ElementStyle Style { get; private set; }
        public ElementStyle StyleMouseDown { get; private set; }
        public ElementStyle StyleMouseOver { get; private set; }
    }

    public class MetroToolbar : ToolStrip
    {
        public MetroToolbar()
        {
            Items = new SubItemsCollection(this);
            BackgroundStyle = new ElementStyle();
            GripStyle = ToolStripGripStyle.Hidden;
        }

        public new SubItemsCollection Items { get; private set; }
        public ElementStyle BackgroundStyle { get; private set; }
        public bool ContainerControlProcessDialogKey { get; set; }
        public bool DragDropSupport { get; set; }
        public bool ExpandButtonVisible { get; set; }

        /// <summary>
        /// This stub keeps the spacing as the strip's left padding, so it only moves the items off
        /// the left edge. The library's ItemSpacing puts that space between neighbouring items, and
        /// here the getter gives whatever left padding was last set.
        /// </summary>
        public int ItemSpacing
        {
            get { return Padding.Left; }
            set { Padding = new Padding(value, Padding.Top, Padding.Right, Padding.Bottom); }
        }

        public void RecalcLayout()
        {
            PerformLayout();
            Invalidate();
        }
    }

    public class MetroStatusBar : StatusStrip
    {
        public MetroStatusBar()
        {
            Items = new SubItemsCollection(this);
            BackgroundStyle = new ElementStyle();
        }

        public new SubItemsCollection Items { get; private set; }
        public ElementStyle BackgroundStyle { get; private set; }
        public bool ContainerControlProcessDialogKey { get; set; }
        public bool DragDropSupport { get; set; }

        public void RecalcLayout()
        {
            PerformLayout();
            Invalidate();
        }
    }

    /// <summary>
    /// The texts of the ribbon's system menus.
    /// </summary>
    public class SystemTextCollection
    {
        public string MaximizeRibbonText { get; set; }
        public string MinimizeRibbonText { get; set; }
        public string QatAddItemText { get; set; }
        public string QatCustomizeMenuLabel { get; set; }
        public string QatCustomizeText { get; set; }
        public string QatDialogAddButton { get; set; }
        public string QatDialogCancelButton { get; set; }
        public string QatDialogCaption { get; set; }
        public string QatDialogCategoriesLabel { get; set; }
        public string QatDialogOkButton { get; set; }
        public string QatDialogPlacementCheckbox { get; set; }
        public string QatDialogRemoveButton { get; set; }
        public string QatPlaceAboveRibbonText { get; set; }
        public string QatPlaceBelowRibbonText { get; set; }
        public string QatRemoveItemText { get; set; }
    }

    /// <summary>
    /// The window's top band: its tabs and buttons in a strip; the tab panels it holds stay hidden.
    /// </summary>
    public class MetroShell : Panel
    {
        private readonly ToolStrip _strip;

        public MetroShell()
        {
            _strip = new ToolStrip { Dock = DockStyle.Fill, GripStyle = ToolStripGripStyle.Hidden, ImageScalingSize = new Size(32, 32) };
            Controls.Add(_strip);
            Items = new SubItemsCollection(_strip);
            BackgroundStyle = new ElementStyle();
            SystemText = new SystemTextCollection();
        }

        public SubItemsCollection Items { get; private set; }
        public ElementStyle BackgroundStyle { get; private set; }
        public SystemTextCollection SystemText { get; private set; }
        /// <summary>
        /// The caption, help and settings flags, HelpButtonText, KeyTipsFont and SystemText are
        /// only stored, so this stub's strip shows none of them, while the library's shell draws a
        /// caption and those buttons when they are set visible.
        /// </summary>
        public bool CaptionVisible { get; set; }
        public string HelpButtonText { get; set; }
        public bool HelpButtonVisible { get; set; }
        public Font KeyTipsFont { get; set; }
        public bool SettingsButtonVisible { get; set; }
        public bool ShowIcon { get; set; }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            if (e.Control is MetroTabPanel)
            {
                e.Control.Visible = false;
            }
        }

        public void RecalcLayout()
        {
            _strip.PerformLayout();
            _strip.Invalidate();
        }
    }
}
