/*
 * A bindable record for one displayed image: its path, file name, a stop flag and an angle.
 * ImageUri and IsStop raise PropertyChanged, while FileName and Angle do not notify. IsGifImage is
 * computed on each read from whether the path contains ".gif" anywhere, ignoring case, so "a.GIF"
 * and "x.gif.png" both count.
 */
using System.ComponentModel;

namespace SelveVex.Modules.Views.ContentAndNavigation.ViewModel
{
    public class Picture : INotifyPropertyChanged
    {
        private string _imageUri;
        public string ImageUri
        {
            get { return _imageUri; }
            set
            {
                _imageUri = value;
                // No name is passed and the parameter carries no caller-name attribute, so the
                // event goes out with a null name, which WPF treats as every property changing,
                // IsGifImage included.
                OnPropertyChanged();
            }
        }

        public bool IsGifImage
        {
            get
            {
                if (!string.IsNullOrEmpty(ImageUri) && ImageUri.ToString().ToLower().Contains(".gif"))
                {
                    return true;
                }

                return false;
            }
        }

        private bool _isStop;
        public bool IsStop
        {
            get { return _isStop; }
            set
            {
                _isStop = value;
                OnPropertyChanged("IsStop");
            }
        }

        public double Angle { get; set; }

        private string _fileName;
        public string FileName
        {
            get { return _fileName; }
            set { _fileName = value; }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName = null)
        {
            // Copies the handler to a local first so a handler removed between the null check and
            // the call cannot cause a null call.
            var propertychanged = PropertyChanged;
            if (propertychanged != null)
                propertychanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
