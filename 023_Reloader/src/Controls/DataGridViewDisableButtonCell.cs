/*
 * Provides a DataGridView button cell with an Enabled switch. While Enabled is true it paints as a
 * normal button cell. Otherwise it fills the background and draws the border, a disabled push
 * button and grey text itself.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Reloader.Controls
{
    /// <summary>
    /// Button cell that draws itself greyed out and inactive when Enabled is false.
    /// </summary>
    public class DataGridViewDisableButtonCell : DataGridViewButtonCell
    {
        public DataGridViewDisableButtonCell()
        {
            this.Enabled = true;
        }

        public bool Enabled { get; set; }

        public override object Clone()
        {
            // The grid copies cells, for example from a column's template, and a copy made by the
            // base class would lose the Enabled setting.
            DataGridViewDisableButtonCell cell = (DataGridViewDisableButtonCell)base.Clone();
            cell.Enabled = this.Enabled;
            return cell;
        }

        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates elementState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            if (this.Enabled)
            {
                base.Paint(graphics, clipBounds, cellBounds, rowIndex, elementState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);
                return;
            }
            using (SolidBrush back = new SolidBrush(cellStyle.BackColor))
            {
                graphics.FillRectangle(back, cellBounds);
            }
            PaintBorder(graphics, clipBounds, cellBounds, cellStyle, advancedBorderStyle);
            // The button is inset 2 pixels on each side, so a 100 by 22 cell gets a 96 by 18
            // button.
            Rectangle buttonArea = Rectangle.Inflate(cellBounds, -2, -2);
            ButtonRenderer.DrawButton(graphics, buttonArea, System.Windows.Forms.VisualStyles.PushButtonState.Disabled);
            // Text is drawn only when the formatted value is a string; any other value leaves the
            // button blank.
            if (formattedValue is string)
            {
                TextRenderer.DrawText(graphics, (string)formattedValue, cellStyle.Font, buttonArea, SystemColors.GrayText);
            }
        }
    }
}
