// Stand-in for DotNetBar's items (BaseItem, ButtonItem, LabelItem, CheckBoxItem, ProgressBarItem, MetroTabItem): each is shown by a stock ToolStripItem in the bar that holds it.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevComponents.DotNetBar
{
    public abstract class BaseItem : Component
    {
        private bool _visible = true;
        private eItemAlignment _itemAlignment;

        protected BaseItem(ToolStripItem host)
        {
            Host = host;
            Host.Click += (s, e) => OnClick(e);
        }

        internal ToolStripItem Host { get; private set; }

        public event EventHandler Click;

        protected virtual void OnClick(EventArgs e)
        {
            if (Click != null)
            {
                Click(this, e);
            }
        }

        public string Name
        {
            get { return Host.Name; }
            set { Host.Name = value; }
        }

        public virtual string Text
        {
            get { return Host.Text; }
            set { Host.Text = value; }
        }

        /// <summary>
        /// The item's own setting, whether or not its bar is shown.
        /// </summary>
        public bool Visible
        {
            get { return _visible; }
            set
            {
                _visible = value;
                Host.Visible = value;
            }
        }

        public bool Enabled
        {
            get { return Host.Enabled; }
            set { Host.Enabled = value; }
        }

        public Color ForeColor
        {
            get { return Host.ForeColor; }
            set { Host.ForeColor = value; }
        }

        public Image Image
        {
            get { return Host.Image; }
            set { Host.Image = value; }
        }

        /// <summary>
        /// Only stored here: the host item's cursor never changes, whereas the library shows this
        /// cursor while the mouse is over the item.
        /// </summary>
        public Cursor Cursor { get; set; }

        public eItemAlignment ItemAlignment
        {
            get { return _itemAlignment; }
            set
            {
                _itemAlignment = value;
                Host.Alignment = value == eItemAlignment.Far ? ToolStripItemAlignment.Right : ToolStripItemAlignment.Left;
                if (Host.Owner != null && Host.Alignment == ToolStripItemAlignment.Right)
                {
                    var items = Host.Owner.Items;
                    items.Remove(Host);
                    items.Insert(SubItemsCollection.RightAlignedIndex(items), Host);
                }
            }
        }

        public virtual int Width
        {
            get { return Host.Width; }
            set { Host.AutoSize = false; Host.Width = value; }
        }

        public void Refresh()
        {
            Host.Invalidate();
        }
    }

    public class ButtonItem : BaseItem
    {
        public ButtonItem() : base(new ToolStripButton())
        {
        }

        public eButtonStyle ButtonStyle
        {
            get { return ((ToolStripButton)Host).DisplayStyle == ToolStripItemDisplayStyle.ImageAndText ? eButtonStyle.ImageAndText : eButtonStyle.Default; }
            set { Host.DisplayStyle = value == eButtonStyle.ImageAndText ? ToolStripItemDisplayStyle.ImageAndText : ToolStripItemDisplayStyle.Text; }
        }
    }

    public class LabelItem : BaseItem
    {
        public LabelItem() : base(new ToolStripStatusLabel())
        {
        }

        /// <summary>
        /// Takes the room left in a status bar.
        /// </summary>
        public bool Stretch
        {
            get { return ((ToolStripStatusLabel)Host).Spring; }
            set { ((ToolStripStatusLabel)Host).Spring = value; }
        }
    }

    public class CheckBoxItem : BaseItem
    {
        public CheckBoxItem() : base(new ToolStripControlHost(new CheckBox { BackColor = Color.Transparent, AutoSize = true }))
        {
            CheckBox.Click += (s, e) => OnClick(e);
        }

        private CheckBox CheckBox
        {
            get { return (CheckBox)((ToolStripControlHost)Host).Control; }
        }

        public override string Text
        {
            get { return CheckBox.Text; }
            set
            {
                CheckBox.Text = value;
                Host.Size = CheckBox.PreferredSize;
            }
        }

        public bool Checked
        {
            get { return CheckBox.Checked; }
            set { CheckBox.Checked = value; }
        }

        public CheckState CheckState
        {
            get { return CheckBox.CheckState; }
            set { CheckBox.CheckState = value; }
        }
    }

    public class ProgressBarItem : BaseItem
    {
        public ProgressBarItem() : base(new ToolStripProgressBar())
        {
            BackStyle = new ElementStyle();
        }

        private ToolStripProgressBar Bar
        {
            get { return (ToolStripProgressBar)Host; }
        }

        public ElementStyle BackStyle { get; private set; }
        /// <summary>
        /// BackStyle, ChunkGradientAngle, MenuVisibility and RecentlyUsed are only stored, and the
        /// stock progress bar draws in the system style rather than with the chunk gradient and
        /// back style the library applies.
        /// </summary>
        public float ChunkGradientAngle { get; set; }
        public eMenuVisibility MenuVisibility { get; set; }
        public bool RecentlyUsed { get; set; }

        public int Maximum
        {
            get { return Bar.Maximum; }
            set { Bar.Maximum = value; }
        }

        public int Value
        {
            get { return Bar.Value; }
            set { Bar.Value = value; }
        }

        public void PerformStep()
        {
            Bar.PerformStep();
        }
    }
}

namespace DevComponents.DotNetBar.Metro
{
    /// <summary>
    /// A tab of the MetroShell; the checked tab is drawn pressed.
    /// </summary>
    public class MetroTabItem : BaseItem
    {
        public MetroTabItem() : base(new ToolStripButton { CheckOnClick = false })
        {
        }

        public MetroTabPanel Panel { get; set; }

        public bool Checked
        {
            get { return ((ToolStripButton)Host).Checked; }
            set { ((ToolStripButton)Host).Checked = value; }
        }

        /// <summary>
        /// Only the pressed state moves between tabs here. The tab's Panel is not brought up,
        /// whereas selecting a tab in the library shows its panel.
        /// </summary>
        protected override void OnClick(EventArgs e)
        {
            var strip = Host.Owner;
            if (strip != null)
            {
                foreach (ToolStripItem item in strip.Items)
                {
                    var button = item as ToolStripButton;
                    if (button != null && item.Tag is MetroTabItem)
                    {
                        button.Checked = item == Host;
                    }
                }
            }
            base.OnClick(e);
        }
    }
}
