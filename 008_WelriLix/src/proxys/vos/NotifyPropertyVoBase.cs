/*
 * Base class for view objects that raise PropertyChanged. The handler is copied to a local first,
 * so an unsubscribe between the null check and the call cannot leave it null.
 */
using System.ComponentModel;

namespace WelriLix.proxys.vos
{
    public class NotifyPropertyVoBase : INotifyPropertyChanged
    {
        #region 属性通知

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
