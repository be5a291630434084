/*
 * Holds the local device side of a video meeting: the camera list, device-presence flags, on/off
 * switches for video, microphone and speaker, local preview and device tests. All device work goes
 * through the shared TXTRTCHelper.mTRTCCloud instance, and most calls use null-conditional access,
 * so they do nothing while that instance is null. The overridden RegisterEvent builds the three
 * toggle commands, and each command first stores the new switch state and then mutes or unmutes
 * the matching stream. Derived meeting models call the protected helpers to load devices, react to
 * hot-plug events, start or stop previews and run tests.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using ManageLiteAV;
using WelriLix.Common.Common.Meeting;
using WelriLix.ViewModels.Common;

namespace WelriLix.ViewModels.Meeting.VideoMeeting
{
    /// <summary>
    /// 视频会议的设备：摄像头、麦克风、扬声器的列表与开关，本地预览与设备检测
    /// </summary>
    public class DeviceListsVModel : CommonModelBase
    {
        #region 设备

        /// <summary>
        /// 摄像头列表（设备名）
        /// </summary>
        public ObservableCollection<string> VideoItems { get; } = new ObservableCollection<string>();

        /// <summary>
        /// 选中的摄像头
        /// </summary>
        public string SelectVideoItem
        {
            get { return _selectVideoItem; }
            set
            {
                // Set returns true only when the value actually changes, so re-selecting the same
                // camera name does not fire the callback.
                if (Set(() => SelectVideoItem, ref _selectVideoItem, value))
                {
                    // A direct assignment to this property is the only path that invokes the
                    // callback; InitAllEquipment writes the backing field instead.
                    SelectVideoItemChangeAction?.Invoke(value);
                }
            }
        }
        private string _selectVideoItem;

        /// <summary>
        /// 选中摄像头变化时
        /// </summary>
        public Action<string> SelectVideoItemChangeAction { get; set; }

        /// <summary>
        /// 设备状态
        /// </summary>
        public DeviceStautsInfo DeviceStauts { get; } = new DeviceStautsInfo();

        /// <summary>
        /// 麦克风测试音量
        /// </summary>
        public int TestMicVolume
        {
            get { return _testMicVolume; }
            set { Set(() => TestMicVolume, ref _testMicVolume, value); }
        }
        private int _testMicVolume;

        public bool IsVideoOpen
        {
            get { return _isVideoOpen; }
            set { Set(() => IsVideoOpen, ref _isVideoOpen, value); }
        }
        /// <summary>
        /// Video starts as switched on; VerifyDevice turns it off when no camera was found, and the
        /// command path can turn it off too.
        /// </summary>
        private bool _isVideoOpen = true;

        public bool IsMicrophoneOpen
        {
            get { return _isMicrophoneOpen; }
            set { Set(() => IsMicrophoneOpen, ref _isMicrophoneOpen, value); }
        }
        private bool _isMicrophoneOpen = true;

        public bool IsLoudspeakerOpen
        {
            get { return _isLoudspeakerOpen; }
            set { Set(() => IsLoudspeakerOpen, ref _isLoudspeakerOpen, value); }
        }
        private bool _isLoudspeakerOpen = true;

        /// <summary>
        /// 本地预览的窗口
        /// </summary>
        protected IntPtr PreviewHandle { get; private set; }

        public ICommand MicrophoneStatusChangeICommand { get; private set; }

        public ICommand LoudspeakerStatusChangeICommand { get; private set; }

        public ICommand VideoStatusChangeICommand { get; private set; }

        #endregion

        protected override void RegisterEvent()
        {
            base.RegisterEvent();
            // These commands are typed on bool, so the bound command parameter must be a bool that
            // gives the new on/off state.
            MicrophoneStatusChangeICommand = new RelayCommand<bool>(MicrophoneStatusChangeCommand);
            LoudspeakerStatusChangeICommand = new RelayCommand<bool>(LoudspeakerStatusChangeCommand);
            VideoStatusChangeICommand = new RelayCommand<bool>(VideoStatusChangeCommand);
        }

        /// <summary>
        /// 读取设备列表，选中当前摄像头
        /// </summary>
        protected void InitAllEquipment()
        {
            var cloud = TXTRTCHelper.mTRTCCloud;
            // When the cloud is not created yet, the previous list and selection are left
            // untouched.
            if (cloud == null)
            {
                return;
            }
            VideoItems.Clear();
            ITRTCDeviceCollection cameras = cloud.getCameraDevicesList();
            // Device indexes are uint because getCount and getDeviceName use unsigned indexes.
            for (uint i = 0; i < cameras.getCount(); i++)
            {
                VideoItems.Add(cameras.getDeviceName(i));
            }
            // Releases the native collection once the names have been copied into VideoItems.
            cameras.release();
            // Only 1 or 0 is written here, so a value of -1 (closed) has to come from elsewhere.
            DeviceStauts.HasVideoDevice = VideoItems.Count > 0 ? 1 : 0;
            ITRTCDeviceInfo current = cloud.getCurrentCameraDevice();
            // The backing field is written directly to skip SelectVideoItemChangeAction, so
            // loading the list never triggers a camera switch; the manual RaisePropertyChanged
            // below still updates bound views. With no current camera the selection becomes null.
            _selectVideoItem = current?.getDeviceName();
            current?.release();
            RaisePropertyChanged(() => SelectVideoItem);
        }

        /// <summary>
        /// 设备插拔：重新读取设备列表
        /// </summary>
        protected void RefreshDeviceChange(string deviceId, TRTCDeviceType type, TRTCDeviceState state)
        {
            // Only camera events cause a reload, and only when the new state is anything other
            // than Active.
            if (type == TRTCDeviceType.TRTCDeviceTypeCamera && state != TRTCDeviceState.TRTCDeviceStateActive)
            {
                // Posted to the captured synchronization context so that VideoItems, which views
                // bind to, is rebuilt there and not on the thread that raised the event.
                SyncContextPost(InitAllEquipment);
            }
        }

        /// <summary>
        /// 检查设备：没有摄像头时关闭本地视频
        /// </summary>
        protected void VerifyDevice()
        {
            // Only the camera flag is checked; HasAudioDevice and HasLoudspeakerDevice do not
            // change any switch here.
            if (DeviceStauts.HasVideoDevice == 0)
            {
                IsVideoOpen = false;
            }
        }

        /// <summary>
        /// 切换摄像头
        /// </summary>
        protected void SetSelectVideo(string deviceName)
        {
            // Restarts the preview on the window handle last given to SetPreviewCamera. This
            // happens only when such a handle exists and video is on, so nothing occurs before the
            // first preview.
            if (PreviewHandle != IntPtr.Zero && IsVideoOpen)
            {
                SetPreviewCamera(PreviewHandle);
            }
        }

        /// <summary>
        /// 在窗口上预览摄像头
        /// </summary>
        public void SetPreviewCamera(IntPtr handle)
        {
            // The handle is remembered before the preview starts, even if the cloud is null, so a
            // later camera switch can reuse it.
            PreviewHandle = handle;
            TXTRTCHelper.mTRTCCloud?.startLocalPreview(handle);
        }

        /// <summary>
        /// 停止预览摄像头
        /// </summary>
        public void StopPreviewCamera()
        {
            TXTRTCHelper.mTRTCCloud?.stopLocalPreview();
        }

        /// <summary>
        /// 停止本地音频
        /// </summary>
        protected void StopLocalAudio()
        {
            TXTRTCHelper.mTRTCCloud?.stopLocalAudio();
        }

        /// <summary>
        /// 停止自定义视频采集
        /// </summary>
        protected void StopCustomCaptureVideo()
        {
            TXTRTCHelper.mTRTCCloud?.enableCustomVideoCapture(false);
        }

        /// <summary>
        /// 扬声器测试（isStop 为 true 时停止）
        /// </summary>
        protected void TestPalyVoice(bool isStop)
        {
            if (isStop)
            {
                TXTRTCHelper.mTRTCCloud?.stopSpeakerDeviceTest();
            }
            else
            {
                TXTRTCHelper.mTRTCCloud?.startSpeakerDeviceTest(string.Empty);
            }
        }

        /// <summary>
        /// 麦克风测试（isStop 为 true 时停止）
        /// </summary>
        protected void TestMicrophone(bool isStop)
        {
            if (isStop)
            {
                TXTRTCHelper.mTRTCCloud?.stopMicDeviceTest();
                // Resets the displayed level so the meter does not keep showing the last reading
                // after the test stops.
                TestMicVolume = 0;
            }
            else
            {
                // 300 is the interval in milliseconds at which TRTC reports microphone volume
                // during the test.
                TXTRTCHelper.mTRTCCloud?.startMicDeviceTest(300);
            }
        }

        protected void SetTestMicVolume(int volume)
        {
            // Feeds a volume reading into the bindable TestMicVolume, which TestMicrophone(true)
            // resets to 0.
            TestMicVolume = volume;
        }

        /// <summary>
        /// 打开或关闭本地视频
        /// </summary>
        protected void VideoStatusChangeCommand(bool isOpen)
        {
            IsVideoOpen = isOpen;
            // The SDK call takes the inverse flag: opening video means muteLocalVideo(false).
            TXTRTCHelper.mTRTCCloud?.muteLocalVideo(!isOpen);
        }

        /// <summary>
        /// 打开或关闭麦克风
        /// </summary>
        protected void MicrophoneStatusChangeCommand(bool isOpen)
        {
            IsMicrophoneOpen = isOpen;
            // Same inversion as for video: isOpen true unmutes local audio.
            TXTRTCHelper.mTRTCCloud?.muteLocalAudio(!isOpen);
        }

        /// <summary>
        /// 打开或关闭扬声器
        /// </summary>
        protected void LoudspeakerStatusChangeCommand(bool isOpen)
        {
            IsLoudspeakerOpen = isOpen;
            // The speaker switch mutes or unmutes the audio of every remote user at once, not one
            // output device.
            TXTRTCHelper.mTRTCCloud?.muteAllRemoteAudio(!isOpen);
        }
    }

    /// <summary>
    /// 设备状态：1 有，0 没有，-1 已关闭
    /// </summary>
    public class DeviceStautsInfo
    {
        /// <summary>
        /// All three flags default to 1 (present) until a device scan changes them; only
        /// HasVideoDevice is written in the code shown here.
        /// </summary>
        public int HasVideoDevice { get; set; } = 1;

        public int HasAudioDevice { get; set; } = 1;

        public int HasLoudspeakerDevice { get; set; } = 1;
    }
}
