namespace DropDownMenu.EventArgs
{
    /// <summary>
    /// Raised by DropDownMenuControl when an item of its menu is chosen.
    /// </summary>
    public class DropDownMenuEventArgs : System.EventArgs
    {
        public DropDownMenuEventArgs(object selectedItem)
        {
            SelectedItem = selectedItem;
        }

        public object SelectedItem { get; private set; }
    }
}
