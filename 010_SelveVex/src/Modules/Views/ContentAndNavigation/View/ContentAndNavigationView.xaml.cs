/*
 * Code-behind for the picture viewer control: a DataSource dependency property takes a
 * ContentAndNavigationViewModel and makes it the control's DataContext through SetSource and
 * Initialize, so the XAML bindings and the GifImage's Picture DataContext follow from it. The
 * constructor hooks the gifImage load-status callback so the BrLoadError element shows only when
 * an image failed to load.
 */
using System.Windows;
using System.Windows.Controls;
using SelveVex.Modules.Views.ContentAndNavigation.ViewModel;

namespace SelveVex.Modules.Views.ContentAndNavigation.View
{
    /// <summary>
    /// ContentAndNavigationView.xaml 的交互逻辑
    /// </summary>
    public partial class ContentAndNavigationView : UserControl
    {
        /// <summary>
        /// The property is registered under the name "DataSource", so bindings must use that name
        /// and not the field name.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty =
             DependencyProperty.Register("DataSource", typeof(ContentAndNavigationViewModel),
             typeof(ContentAndNavigationView), new PropertyMetadata(null, OnItemsSourceChanged));

        private static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue)
            {
                return;
            }

            var img = d as ContentAndNavigationView;
            img.SetSource(e.NewValue as ContentAndNavigationViewModel);
        }

        private ContentAndNavigationViewModel _contentAndNavigationViewModel;

        private void SetSource(ContentAndNavigationViewModel contentAndNavigationViewModel)
        {
            _contentAndNavigationViewModel = contentAndNavigationViewModel;
            Initialize(_contentAndNavigationViewModel);
        }

        public ContentAndNavigationView()
        {
            InitializeComponent();

            // Must come after InitializeComponent, which creates the gifImage element.
            gifImage.ImageLoadStatusChanged = ImageLoadStatusChanged;
        }

        private void ImageLoadStatusChanged(bool isLoad)
        {
            this.BrLoadError.Visibility = isLoad ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// Public entry that sets the view model directly; SetSource routes dependency-property
        /// changes here as well.
        /// </summary>
        public void Initialize(ContentAndNavigationViewModel contentAndNavigationViewModel)
        {
            _contentAndNavigationViewModel = contentAndNavigationViewModel;
            this.DataContext = _contentAndNavigationViewModel;
        }
    }
}
