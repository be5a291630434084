using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using GalaSoft.MvvmLight.Messaging;
using WelriLix.Common;
using WelriLix.facd;
using WelriLix.mvc.Common.Header;
using WelriLix.PlainObject.Enum;
using WelriLix.proxys;
using ImageSize = WelriLix.PlainObject.Enum.ImageSize;

namespace WelriLix.mvc.proxys
{
    /// <summary>
    /// 用户头像：已下载的头像文件，没有时用默认头像；离线时显示灰色
    /// </summary>
    public class UserIconProxy
    {
        private static UserIconProxy _instance;

        private readonly ConcurrentDictionary<string, string> _iconFiles = new ConcurrentDictionary<string, string>();

        private BitmapFrame _defaultFrame;
        private BitmapFrame _defaultGirlFrame;
        private BitmapFrame _organFrame;

        public static UserIconProxy Instance
        {
            get { return _instance ?? (_instance = new UserIconProxy()); }
        }

        private UserIconProxy()
        {
        }

        /// <summary>
        /// 记录下载好的头像文件（用户号 → 文件）
        /// </summary>
        public void UpdateIcon(Dictionary<string, string> userIcons)
        {
            foreach (var item in userIcons)
            {
                _iconFiles[item.Key] = item.Value;
                AppFacde.GetInstance().SendNotification(NotificationName.UserHeaderChanged, item.Key);
                Messenger.Default.Send(item.Key, MessengerTokenEnum.UserHeaderChanged);
            }
        }

        /// <summary>
        /// 用户头像
        /// </summary>
        public BitmapFrame GetUserFrame(string userNo, UserState state, ImageSize size = ImageSize.Size40, bool isPhone = false)
        {
            BitmapFrame frame = LoadUserFile(userNo) ?? GetUserDefaultFrame(() => IsGirl(userNo));
            if (state == UserState.Offline || state == UserState.Hidden)
            {
                frame = ToGray(frame);
            }
            return frame;
        }

        /// <summary>
        /// 用户头像；没有头像文件时按 isGirl 取默认头像（会议人员的性别由调用方给出）
        /// </summary>
        public BitmapFrame GetUserFrame(string userNo, UserState state, ImageSize size, bool isPhone, Func<bool> isGirl)
        {
            BitmapFrame frame = LoadUserFile(userNo) ?? GetUserDefaultFrame(isGirl);
            if (state == UserState.Offline || state == UserState.Hidden)
            {
                frame = ToGray(frame);
            }
            return frame;
        }

        /// <summary>
        /// 默认头像
        /// </summary>
        public BitmapFrame GetUserDefaultFrame(Func<bool> isGirl)
        {
            if (isGirl())
            {
                return _defaultGirlFrame ?? (_defaultGirlFrame = CreateFrame(Color.FromRgb(0xE8, 0x7A, 0x90)));
            }
            return _defaultFrame ?? (_defaultFrame = CreateFrame(Color.FromRgb(0x4A, 0x90, 0xE2)));
        }

        /// <summary>
        /// 机构图标
        /// </summary>
        public ImageSource GetOrganImageSource()
        {
            return _organFrame ?? (_organFrame = CreateFrame(Color.FromRgb(0xF5, 0xA6, 0x23)));
        }

        private BitmapFrame LoadUserFile(string userNo)
        {
            string file;
            if (!_iconFiles.TryGetValue(userNo ?? string.Empty, out file))
            {
                var user = UserProxy.Instance.GetUserBy(userNo);
                if (user == null || string.IsNullOrEmpty(user.HeadUrl) || string.IsNullOrEmpty(HeaderManage.Size100Dir))
                {
                    return null;
                }
                file = HeaderDownloadHelper.GetUserHeadFileName(user);
            }
            if (!File.Exists(file))
            {
                return null;
            }
            try
            {
                using (var stream = new MemoryStream(File.ReadAllBytes(file)))
                {
                    return BitmapFrame.Create(stream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("读取头像失败：" + file, ex);
                return null;
            }
        }

        private static bool IsGirl(string userNo)
        {
            var user = UserProxy.Instance.GetUserBy(userNo);
            return user != null && UserProxy.GetIsGirl(user.Gender);
        }

        private static BitmapFrame ToGray(BitmapFrame frame)
        {
            var gray = new FormatConvertedBitmap(frame, PixelFormats.Gray8, null, 0);
            var result = BitmapFrame.Create(gray);
            result.Freeze();
            return result;
        }

        /// <summary>
        /// 纯色圆形图片
        /// </summary>
        private static BitmapFrame CreateFrame(Color color)
        {
            const int size = 40;
            var visual = new DrawingVisual();
            using (var context = visual.RenderOpen())
            {
                context.DrawEllipse(new SolidColorBrush(color), null, new System.Windows.Point(size / 2d, size / 2d), size / 2d, size / 2d);
            }
            var bitmap = new RenderTargetBitmap(size, size, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(visual);
            var frame = BitmapFrame.Create(bitmap);
            frame.Freeze();
            return frame;
        }
    }
}
