/*
 * Runs an emoticon picker: a toggle control opens a popup holding two list boxes, and picking an
 * entry raises selectImageHandler with that entry's fields. Loaded fills FaceSource through
 * LoadFace and hooks the host window's Deactivated event so the popup closes when the window loses
 * focus. The list boxes are bound only on the first toggle click. Dispose undoes the Loaded and
 * Deactivated hooks and clears the lists and subscribers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace WelriLix
{
    /// <summary>
    /// ImageExt.xaml 的交互逻辑
    /// </summary>
    public partial class ImageExt : UserControl, IDisposable
    {
        /// <summary>
        /// Face类集合
        /// </summary>
        private List<ImageClass> _FaceSource;
        /// <summary>
        /// Face类集合
        /// </summary>
        public List<ImageClass> FaceSource
        {
            get { return _FaceSource; }
            set { _FaceSource = value; }
        }
 
        /// <summary>
        /// 所在窗口
        /// </summary>
        private Window hostWindow;
       
        /// <summary>
        /// Holds whether the popup was open when the toggle press began, so faceSelect_Click can
        /// tell whether it should open the popup.
        /// </summary>
        private bool isOpen = false;
        /// <summary>
        /// Set on the first toggle click so the list boxes are bound only once.
        /// </summary>
        private bool isLoad;

        /// <summary>
        /// Clears the shared face list in place and detaches the handlers added by the constructor
        /// and Loaded, so the control no longer holds the window or event subscribers.
        /// </summary>
        public void Dispose()
        {
            if (_FaceSource != null)
            {
                _FaceSource.Clear();
            }
            if (hostWindow != null)
            {
                hostWindow.Deactivated -= new EventHandler(hostWindow_Deactivated);
            }
            listbox_Face.ItemsSource = null;
            listbox_qqFace.ItemsSource = null;
            this.Loaded -= new RoutedEventHandler(ImageExt_Loaded);
            selectImageHandler = null;
            hostWindow = null;

        }

        public delegate void SelectImageHandler(object sender, SelectImageEventArgs e);
        /// <summary>
        /// 图片选择委托
        /// </summary>
        public event SelectImageHandler selectImageHandler;

        public ImageExt()
        {

            
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(ImageExt_Loaded);
            // PreviewMouseDown runs before the button's Click, so isOpen holds the popup state
            // from the start of the press when faceSelect_Click reads it.
            faceSelect.PreviewMouseDown += new MouseButtonEventHandler(FaceSelectOnMouseEnter);
            Pop_Face.Closed += new EventHandler(PopFaceOnClosed);
            Pop_Face.Opened += new EventHandler(PopFaceOnOpened);
           
        }

        private void PopFaceOnOpened(object sender, EventArgs eventArgs)
        {
           
            isOpen = true;
            // The toggle's DataContext is set to "1" while the popup is open and to "0" after it
            // closes.
            this.faceSelect.DataContext = "1";
        }

        private void FaceSelectOnMouseEnter(object sender, MouseEventArgs mouseEventArgs)
        {
            isOpen = this.Pop_Face.IsOpen;
        }

        private void PopFaceOnClosed(object sender, EventArgs eventArgs)
        {
           
            this.faceSelect.DataContext = "0";
        }

        void ImageExt_Loaded(object sender, RoutedEventArgs e)
        {
            // A new LoadFace loads both XML files in its constructor unless a shared instance
            // already exists; the LoadFaceImage call then returns that instance's list.
            LoadFace faceload = new LoadFace();
            _FaceSource = faceload.LoadFaceImage();


            hostWindow = Window.GetWindow(this);
            if (hostWindow != null)
            {
                hostWindow.Deactivated += new EventHandler(hostWindow_Deactivated);
            }

        }


        void hostWindow_Deactivated(object sender, EventArgs e)
        {
            Pop_Face.IsOpen = false;
        }

        /// <summary>
        /// After raising the event, SelectedIndex is reset to -1 so the same face can be picked
        /// again. That reset raises SelectionChanged once more with no selected item, which the
        /// null check skips.
        /// </summary>
        private void listbox_Face_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var lsImg = sender as ListBox;
            var img = lsImg.SelectedItem as ImageClass;
            if (img != null)
            {
                var args = new SelectImageEventArgs(img.FacePath, img.tip, img.Id, img.shortcut, img.frame);
                if (selectImageHandler != null)
                {
                    selectImageHandler(this, args);
                }
            }
            lsImg.SelectedIndex = -1;
        }

        /// <summary>
        /// Same path as the selection handler: if an item is already selected, it is reported and
        /// the selection is cleared.
        /// </summary>
        private void listbox_Face_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ListBox lsImg = sender as ListBox;
            ImageClass img = lsImg.SelectedItem as ImageClass;
            if (img != null)
            {
                var args = new SelectImageEventArgs(img.FacePath, img.tip, img.Id, img.shortcut, img.frame);
                if (selectImageHandler != null)
                {
                    selectImageHandler(this, args);
                }
            }
            lsImg.SelectedIndex = -1;
        }

        /// <summary>
        /// Needs Loaded to have run first, because FaceSource is still unset before then. Type 0
        /// entries go to listbox_Face and type 1 entries go to listbox_qqFace. The Where queries
        /// are deferred, so each list box enumerates FaceSource when it reads its items.
        /// </summary>
        private void faceSelect_Click(object sender, RoutedEventArgs e)
        {
            if (!isOpen)
                Pop_Face.IsOpen = true;

            if (!isLoad)
            {
                isLoad = true;
                listbox_Face.ItemsSource = FaceSource.Where(m => m.Type == 0);
                listbox_qqFace.ItemsSource = FaceSource.Where(m => m.Type == 1);
            }
        }


        private List<ImageClass> Search(string text)
        {
            return FaceSource;
        }

    }
}
