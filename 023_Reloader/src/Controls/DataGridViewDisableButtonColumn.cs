/*
 * Button column whose new cells are cloned from a DataGridViewDisableButtonCell template.
 */
using System.Windows.Forms;

namespace Reloader.Controls
{
    public class DataGridViewDisableButtonColumn : DataGridViewButtonColumn
    {
        public DataGridViewDisableButtonColumn()
        {
            this.CellTemplate = new DataGridViewDisableButtonCell();
        }
    }
}
