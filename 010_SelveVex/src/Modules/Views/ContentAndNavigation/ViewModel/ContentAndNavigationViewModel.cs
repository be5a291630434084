/*
 * View model for a single-picture viewer. It keeps the current file, the rotation angle and the
 * list of paths in the same group, and exposes commands to step left and right, rotate, copy, save
 * as and show actual size. The constructor stores the parameter array and wires commands, the
 * scale message and the hide timer; LoadImages must be called next to show the chosen image and
 * fill the list in the background. SetImage is the single place that changes the current file,
 * resets the angle and updates the title. Rotation shows a cached rotated copy from the temp
 * folder while _curFileName stays on the original.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Microsoft.Win32;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using SelveVex.Modules.Common.Params;
using SelveVex.Modules.Common.CommonEnum;
using WelriLix.Common.Http;
using System.Drawing;
using SelveVex.Services.ImageProviders;

namespace SelveVex.Modules.Views.ContentAndNavigation.ViewModel
{
    public class ContentAndNavigationViewModel : ViewModelBase
    {
        private Timer _hideScaleTimer;//匿名控件关闭
        private string _curFileName;//当前图片路径
        private int _curAngle;//当前旋转角度
        private IImageProvider _imageProvider;
        private Picture _selectedImage;//选中图片
        private string _tempImageDir;
        private string _scaleStr;
        private bool _isShowScale;
        private string _title;

        private List<string> _imageLst = new List<string>();
        /// <summary>
        /// Besides indexes 0 to 3, SaveAs reads index 4 as an Action&lt;string&gt; that receives
        /// the chosen save folder; LoadImages reads indexes 0 to 2 and SaveAs uses index 3 as the
        /// dialog's start folder.
        /// </summary>
        private object[] para;//para[0]:系统临时图片存放地址，para[1]载入街、拖动缠入图片的路径，para[2]载入街、拖动缠入文件所在组路径集合，para[3]为上次选中文件路径

        public ContentAndNavigationViewModel(object[] strs = null)
        {
            para = strs;
            Initialize();
        }
        /// <summary>
        /// 初始化
        /// </summary>
        public void Initialize()
        {
            //采用本地存储
            _imageProvider = new LocalImageProvider();

            ImageLeftCommand = new RelayCommand(ImageLeftExecuted);
            ImageRightCommand = new RelayCommand(ImageRightExecuted);
            RotateRightCommand = new RelayCommand(RotateRight);
            RotateLeftCommand = new RelayCommand(RotateLeft);
            ActualSizeCommand = new RelayCommand(ActualSize);

            this.CopyCommand = new RelayCommand(Copy);
            this.SaveAsCommand = new RelayCommand(SaveAs);

            Messenger.Default.Register<ScaleMessageParam>(this, MessengerTokenEnum.ScaleMessageParam, ScaleHandel);

            // Created stopped (infinite due time and period); ScaleHandel arms it once for one
            // second and Callback hides the scale text and disarms it.
            _hideScaleTimer = new Timer(Callback, null, Timeout.Infinite, Timeout.Infinite);//匿名控件关闭
        }

        #region "图片操作"

        private void SaveAs()
        {
            try
            {
                SaveFileDialog sfd = new SaveFileDialog();
                string fileExtent = Path.GetExtension(_curFileName).ToLower();
                var filterLst = new List<string>()
                                {
                                    "PNG 文件(.png)|*.png",
                                    "JPG 文件(*.jpg;*.jpeg)|*.jpg",
                                    "BMP 文件(*.bmp)|*.bmp",
                                };
                // The GIF filter is offered only when the current file is itself a GIF.
                if (fileExtent.Contains(".gif"))
                {
                    filterLst.Add("GIF 文件(*.gif)|*.gif");
                }

                sfd.Filter = string.Join("|", filterLst);
                sfd.DefaultExt = fileExtent;
                sfd.OverwritePrompt = true;

                // FilterIndex is 1-based while FindIndex is 0-based, so one is added; for ".bmp"
                // the match is at 2 and the dialog starts on filter 3, and an extension with no
                // match falls back to filter 1, PNG.
                var index = filterLst.FindIndex((filter) => { return filter.Contains(fileExtent); });
                sfd.FilterIndex = (index < 0 ? 0 : index) + 1;
                // The default name is "Messenger_" followed by a yyyyMMddHHmmss timestamp and the
                // current extension.
                sfd.FileName = GetDefaultSaveImageName(fileExtent);
                sfd.InitialDirectory = para[3].ToString();

                var result = sfd.ShowDialog();
                if (result == true)
                {
                    ((para[4]) as Action<string>)?.Invoke(Path.GetDirectoryName(sfd.FileName));
                    // The folder callback runs before the copy. The file's bytes are copied
                    // unchanged, so the chosen filter affects only the name, and an existing
                    // target is overwritten.
                    File.Copy(_curFileName, sfd.FileName, true);
                }
            }
            catch (Exception)
            {
            }
        }

        private string GetDefaultSaveImageName(string extents)
        {
            return string.Format("Messenger_{0}{1}", DateTime.Now.ToString("yyyyMMddHHmmss"), extents);
        }

        private void Copy()
        {
            try
            {
                Image image = Image.FromFile(_curFileName);//右击复制图片 
                // Passing true asks the clipboard to keep the image after the application exits,
                // which is why the Image can be disposed right after.
                Clipboard.SetDataObject(new DataObject(image), true);
                image.Dispose();
            }
            catch (Exception)
            {
            }
        }

        private void ActualSize()
        {
            // Any recipient registered on the ImageActualSize token handles this; the view model
            // only sends the request.
            Messenger.Default.Send<bool>(true, MessengerTokenEnum.ImageActualSize);//实际大小
        }

        private void RotateLeft()
        {
            // Adding 360 keeps the value non-negative before the modulo: from 0, (0 - 90 + 360) %
            // 360 = 270; from 270, turning right gives (270 + 90 + 360) % 360 = 0.
            _curAngle = ((_curAngle - 90) + 360) % 360;
            Rotate(_curAngle);
        }

        private void RotateRight()
        {
            _curAngle = ((_curAngle + 90) + 360) % 360;
            Rotate(_curAngle);
        }

        /// <summary>
        /// 图片按指定角度旋转
        /// </summary>
        private void Rotate(int angle)
        {
            if (SelectedImage == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(_curFileName))
            {
                return;
            }

            // GIFs are never rotated, so their animation is left intact.
            if (Path.GetExtension(_curFileName).ToLower() == ".gif")
            {
                return;
            }

            // At angle 0 the original file is shown again without writing anything.
            string saveName = _curFileName;
            if (angle != 0)
            {
                try
                {
                    // Rotated copies are cached per angle in the temp folder, for example
                    // photo.jpg at 90 becomes photo90.jpg there, and an existing copy is reused
                    // instead of being written again.
                    saveName = Path.Combine(_tempImageDir, Path.GetFileNameWithoutExtension(_curFileName) + angle + Path.GetExtension(_curFileName));
                    if (!File.Exists(saveName))
                    {
                        using (System.Drawing.Image image = new Bitmap(_curFileName))
                        {
                            RotateFlipType rotateningType = System.Drawing.RotateFlipType.RotateNoneFlipNone;
                            switch (angle)
                            {
                                case 90:
                                    rotateningType = System.Drawing.RotateFlipType.Rotate90FlipNone; ;
                                    break;
                                case 180:
                                    rotateningType = System.Drawing.RotateFlipType.Rotate180FlipNone;
                                    break;
                                case 270:
                                    rotateningType = System.Drawing.RotateFlipType.Rotate270FlipNone;
                                    break;
                            }

                            image.RotateFlip(rotateningType);
                            image.Save(saveName);
                        }
                    }
                }
                catch (Exception)
                {
                    // If reading, rotating or saving fails, the unrotated original is shown.
                    saveName = _curFileName;
                }
            }

            // Assigned directly rather than through SetImage, so _curFileName, the angle and the
            // title stay on the original file and the next rotation builds on the same source.
            SelectedImage = GetPicture(saveName);
        }

        private void Callback(object state)
        {
            this.IsShowScale = false;
            _hideScaleTimer.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
        }

        private void ScaleHandel(ScaleMessageParam param)
        {
            this.ScaleStr = param.ScaleStr;
            this.IsShowScale = param.IsShowScale;
            // Each scale message restarts the one-second countdown, so the text stays visible
            // while messages keep arriving.
            _hideScaleTimer.Change(1000, System.Threading.Timeout.Infinite);
        }

        private void ImageRightExecuted()
        {
            // Works on a snapshot because the background load in LoadImages may replace _imageLst
            // while stepping.
            var tempLst = _imageLst.ToList();
            int index = tempLst.IndexOf(_curFileName);
            // Returns at the last entry. A path that is not found gives -1, so the loop starts
            // from the first entry.
            if (index >= tempLst.Count - 1)
            {
                return;
            }

            for (int i = index + 1; i < tempLst.Count; i++)
            {
                // Files that no longer exist are skipped; stepping stops at the first path
                // SetImage accepts.
                if (SetImage(tempLst[i]))
                {
                    break;
                }
            }

            tempLst.Clear();
        }

        private void ImageLeftExecuted()
        {
            var tempLst = _imageLst.ToList();

            int index = tempLst.IndexOf(_curFileName);
            // Returns at the first entry or when the current path is not in the list.
            if (index <= 0)
            {
                return;
            }

            for (int i = index - 1; i >= 0; i--)
            {
                if (SetImage(tempLst[i]))
                {
                    break;
                }
            }

            tempLst.Clear();
        }
        #endregion
        public Picture SelectedImage
        {
            get { return _selectedImage; }
            set { Set(() => SelectedImage, ref _selectedImage, value); }
        }

        public string ScaleStr
        {
            get { return _scaleStr; }
            set { Set(() => ScaleStr, ref _scaleStr, value); }
        }

        public bool IsShowScale
        {
            get { return _isShowScale; }
            set { Set(() => IsShowScale, ref _isShowScale, value); }
        }

        public string Title
        {
            get { return _title; }
            set { Set(() => Title, ref _title, value); }
        }

        public ICommand ImageLeftCommand { get; set; }

        public ICommand ImageRightCommand { get; set; }

        public ICommand RotateRightCommand { get; set; }

        public ICommand RotateLeftCommand { get; set; }

        public ICommand ActualSizeCommand { get; set; }

        public ICommand CopyCommand { get; set; }

        public ICommand SaveAsCommand { get; set; }

        /// <summary>
        /// Must be called after construction; a null or too-short array throws inside the try of
        /// the overload and is swallowed, leaving the list empty.
        /// </summary>
        public void LoadImages()
        {
            LoadImages(para);
        }

        private void LoadImages(object[] imageinfo)
        {
            string imagePath;//选中图片路径
            string imageGroup;//选中图片所在文件组的路径集合
            try
            {

                imageGroup = string.Empty;
                imagePath = string.Empty;
                _tempImageDir = imageinfo[0].ToString().Trim();//系统临时图片存放地址
                imagePath = imageinfo[1].ToString().Trim();//当前图片路径
                if (imageinfo[2] != null)
                {
                    imageGroup = imageinfo[2].ToString().Trim();//当前图片所在文件组的路径集合
                }

                // The chosen path goes into the list at once so the viewer works before the group
                // finishes loading.
                _imageLst.Add(imagePath);
                SetImage(imagePath);

                // The task is not awaited. If the provider's list contains the current path, the
                // placeholder entry is cleared to avoid a duplicate; otherwise the path stays
                // after the inserted entries, for example [a, b, c] without the current path gives
                // [a, b, c, current].
                var opTask = Task.Factory.StartNew(() =>
                {
                    Stopwatch sw = new Stopwatch();
                    sw.Start();


                    var willAddImgLst = _imageProvider.LoadImagesAsync(Path.GetDirectoryName(imagePath), imageGroup);

                    sw.Stop();

                    if (willAddImgLst.Contains(imagePath))
                    {
                        _imageLst.Clear();
                    }
                    _imageLst.InsertRange(0, willAddImgLst);
                });

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns false for a missing file so the navigation loops can skip it; on success it sets
        /// IsStop on the outgoing Picture, shows a new Picture, resets the angle to 0 and refreshes
        /// the title.
        /// </summary>
        private bool SetImage(string imagePath)
        {
            if (!File.Exists(imagePath))
            {
                return false;
            }

            if (SelectedImage != null)
            {
                SelectedImage.IsStop = true;
            }
            SelectedImage = GetPicture(imagePath);
            _curFileName = imagePath;
            _curAngle = 0;
            SetTitle(_curFileName);

            return true;
        }

        /// <summary>
        /// 设置标题：图像像素+图片大小
        /// </summary>
        /// <param name="fileName"></param>
        private void SetTitle(string fileName)
        {
            try
            {
                //文件大小
                long fl = (new FileInfo(fileName)).Length;

                //像素
                using (Image image = new Bitmap(fileName))
                {
                    // If reading the file or the bitmap throws, the previous title stays.
                    Title = string.Format("图片查看 ({0}×{1}像素,{2})", image.Width, image.Height, HttpHelper.GetByteSizeStr(fl));
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 实例化图片
        /// </summary>
        /// <param name="imagePath"></param>
        /// <returns></returns>
        private Picture GetPicture(string imagePath)
        {
            // A new Picture is created on every call, so its IsStop starts false and Angle starts
            // at 0.
            return new Picture()
            {
                ImageUri = imagePath,
                FileName = Path.GetFileName(imagePath),
            };
        }
    }
}
