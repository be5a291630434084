/*
 * Backs a device-check screen that lists cameras, microphones and speakers and reacts as the user
 * picks each one. Camera names come from the TRTC cloud stored in TXTRTCHelper, and audio device
 * lists come from VoiceHelpr. Assigning a selection property runs its change handler, which drives
 * CameraHelper, VolumeMeter and VoiceHelpr and updates the texts and visibility flags the view
 * binds to. Toggling IsDisplayVideo restores the audio selections from the devices VoiceHelpr
 * remembers when the screen shows, and shuts camera, capture and meter down when it hides. The
 * microphone test captures for five seconds on a background task and then restores its button.
 */
using GalaSoft.MvvmLight.Command;
using ManageLiteAV;
using Microsoft.DirectX.DirectSound;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using WinInterop = System.Windows.Interop;
using WelriLix.Common;
using WelriLix.Common.Common;
using WelriLix.Common.Common.LiveCommonHelper;
using WelriLix.Common.Common.Meeting;
using WelriLix.DataAccess;
using WelriLix.ViewModels.Common;
using WelriLix.Views;

namespace WelriLix.ViewModels.Facilityc
{
    /// <summary>
    /// The selection setters run their handlers before raising change notification, so handlers
    /// read the new value. The MicrophoneIsWork and VoiceIsWork flags decide whether VoiceHelpr
    /// must be stopped before another device is applied.
    /// </summary>
    public class FacilitycViewModel : CommonModelBase
    {
        /// <summary>
        /// 腾讯
        /// </summary>
        private ITRTCCloud mTRTCCloud;

        /// <summary>
        /// 麦克风辅助类
        /// </summary>
        private VoiceHelpr voiceHelpr;

        /// <summary>
        /// Created in Initialize and exposed through CameraHelper; holds the chosen camera index
        /// and name that the camera handler writes.
        /// </summary>
        private CameraHelper cameraHelper;

        /// <summary>
        /// Created in Initialize; each reading it reports is posted to VolumeMeterValue on the UI
        /// dispatcher.
        /// </summary>
        private VolumeMeter volumeMeter;

        /// <summary>
        /// Filled by a second call to SearchMicrophoneCommand(false) in SearchAudioCommand, made
        /// separately from the one that fills Audios.
        /// </summary>
        private Dictionary<Guid, string> _OnliveAudios;

        private BitmapImage audioImg;

        /// <summary>
        /// 音量值
        /// </summary>
        private Double volumeMeterValue = 0;

        /// <summary>
        /// 检测中的地址
        /// </summary>
        private string fileUrl = "";

        /// <summary>
        /// Camera list keyed by the device's position in the TRTC camera collection; that key is
        /// what CameraHelper receives as its selected index.
        /// </summary>
        private Dictionary<int, string> videos;

        /// <summary>
        /// Microphones keyed by Guid; the key becomes VolumeMeter.VolumeEquipment and, as text,
        /// VoiceHelpr.AudioDeviceID.
        /// </summary>
        private Dictionary<Guid, string> audios;

        /// <summary>
        /// Speakers keyed by a string id that is copied into VoiceHelpr.LoudspeakerDeviceID when
        /// chosen.
        /// </summary>
        private Dictionary<string, string> voices;

        /// <summary>
        /// A default pair, with a null Value, means no camera is chosen, and the setter then skips
        /// the change handler.
        /// </summary>
        private KeyValuePair<int, string> _SelectedVideo;

        private KeyValuePair<Guid, string> selctedAudio;

        private KeyValuePair<string, string> selctedVoices;

        private bool isDisplayPlayUIDom = false;

        private bool isDispalymicrophoneControl = false;

        private bool isDispalyVoiceControl = false;

        private bool isDisplayVideo = false;

        /// <summary>
        /// 是否允许操作音频
        /// </summary>
        private bool audioIsIsEnabled = true;

        /// <summary>
        /// Restored after every microphone test, whether it ends normally or fails to start.
        /// </summary>
        private string audioButText = "麦克风测试";

        private string audioButToolTipText = "如果没有检测到声音输入，可能问题(1.麦克风选择错误; 2.麦克风没有插好)";

        //初始化加载的图标
        private bool isDisplayInitImg = true;

        private bool isDispalymicrophoneinitImg = true;

        private bool isDispalyVoiceImg = true;

        private String audioDispalyText = "已关闭摄像头";

        private String microphoneDisplayText = "没有接入麦克风";

        private String voiceDisplayText = "已关闭扬声器";

        /// <summary>
        /// Starts at 88, matching the volume Initialize gives VoiceHelpr, so slider and helper
        /// agree before the user moves the slider.
        /// </summary>
        private double voiceValue=88;
        /// <summary>
        /// SearchDevice clears and refills Videos, Audios and Voices and assigns selections that
        /// reach the helpers, so those objects from Initialize must already exist when this body
        /// runs.
        /// </summary>
        public FacilitycViewModel(ITRTCCloud cloud)
        {
            // The cloud goes into the shared static slot that SearchVideos reads; a null cloud
            // turns the camera search into an early return.
            TXTRTCHelper.mTRTCCloud = cloud;
            //开播的声音
            fileUrl = AppDomain.CurrentDomain.BaseDirectory + @"WAV\ring.wav";
            // Enumerates cameras, microphones and speakers in that order, selecting a default
            // device in each list.
            SearchDevice();
        }

        /// <summary>
        /// 摄像头视频列表
        /// </summary>
        public Dictionary<int, string> VideoSource { get; private set; }

        /// <summary>
        /// 打开摄像头的时间(用来判断打开后,用户手抖,又打开,相机状态不好,打开延时)
        /// </summary>
        private string OpenVideoTime { get; set; }


        /// <summary>
        /// Gate for hardware work: the camera handler only records the choice while this is false,
        /// and IsDisplayVideo does nothing either way until it is true.
        /// </summary>
        public bool Isinit { get; set; }

        /// <summary>
        /// 视频控件句柄
        /// </summary>
        public IntPtr ControlHandle { get; set; }

        /// <summary>
        /// Only read by the camera handler, where true shows a loading text while the camera
        /// restarts; the close paths reset it to false.
        /// </summary>
        private bool AudiosIsPlay { get; set; }

        /// <summary>
        /// Set when a real microphone is selected; together with VoiceIsWork it decides whether
        /// VoiceHelpr is stopped before a device change.
        /// </summary>
        private bool MicrophoneIsWork { get; set; }

        private bool VoiceIsWork { get; set; }


        /// <summary>
        /// 音量值的组件
        /// </summary>
        public WelriLix.Common.Common.LiveCommonHelper.VolumeMeter VolumeMeter
        {
            get { return volumeMeter; }
            set
            {
                volumeMeter = value;
                RaisePropertyChanged(() => VolumeMeter);
            }
        }

        /// <summary>
        /// 麦克风辅助组件
        /// </summary>
        public WelriLix.Common.Common.LiveCommonHelper.VoiceHelpr VoiceHelpr
        {
            get { return voiceHelpr; }
            set
            {
                voiceHelpr = value;
                RaisePropertyChanged(() => VoiceHelpr);
            }
        }
        /// <summary>
        /// 视频组件
        /// </summary>
        public WelriLix.Common.Common.LiveCommonHelper.CameraHelper CameraHelper
        {
            get { return cameraHelper; }
            set
            {
                cameraHelper = value;
                RaisePropertyChanged(() => CameraHelper);
            }
        }

        /// <summary>
        /// 视频
        /// </summary>
        public Dictionary<int, string> Videos
        {
            get { return videos; }
            set
            {
                videos = value;
                RaisePropertyChanged(() => Videos);
            }
        }
        /// <summary>
        /// 音频
        /// </summary>
        public Dictionary<Guid, string> Audios
        {
            get { return audios; }
            set
            {
                audios = value;
                RaisePropertyChanged(() => Audios);
            }
        }
        /// <summary>
        /// 扬声器
        /// </summary>
        public Dictionary<string, string> Voices
        {
            get { return voices; }
            set
            {
                voices = value;
                RaisePropertyChanged(() => Voices);
            }
        }


        /// <summary>
        /// 摄像头的选择
        /// </summary>
        public KeyValuePair<int, string> SelectedVideo
        {
            get { return _SelectedVideo; }
            set
            {
                _SelectedVideo = value;
                // Runs the camera handler only for a pair that names a device, so resetting to a
                // default pair just clears the choice without touching the camera.
                if (value.Value!=null && !String.IsNullOrEmpty(value.Value.ToString()))
                {
                    VideoSelectChangeCommand();
                }
                RaisePropertyChanged(() => SelectedVideo);
            }
        }

        public bool IsDisplayPlayUIDom
        {
            get { return isDisplayPlayUIDom; }
            set
            {
                isDisplayPlayUIDom = value;
                RaisePropertyChanged(() => IsDisplayPlayUIDom);
            }
        }

        public bool IsDisplayInitImg
        {
            get { return isDisplayInitImg; }
            set
            {
                isDisplayInitImg = value;
                RaisePropertyChanged(() => IsDisplayInitImg);
            }
        }

        public String AudioDispalyText
        {
            get { return audioDispalyText; }
            set
            {
                audioDispalyText = value;
                RaisePropertyChanged(() => AudioDispalyText);
            }
        }

        public String MicrophoneDisplayText
        {
            get { return microphoneDisplayText; }
            set
            {
                microphoneDisplayText = value;
                RaisePropertyChanged(() => MicrophoneDisplayText);
            }
        }



        /// <summary>
        /// 音频录查控件显示
        /// </summary>
        public bool IsDispalymicrophoneControl
        {
            get { return isDispalymicrophoneControl; }
            set
            {
                isDispalymicrophoneControl = value;
                RaisePropertyChanged(() => IsDispalymicrophoneControl);
            }
        }

        public bool IsDispalymicrophoneinitImg
        {
            get { return isDispalymicrophoneinitImg; }
            set
            {
                isDispalymicrophoneinitImg = value;
                RaisePropertyChanged(() => IsDispalymicrophoneinitImg);
            }
        }

        public bool IsDispalyVoiceControl
        {
            get { return isDispalyVoiceControl; }
            set
            {
                isDispalyVoiceControl = value;
                RaisePropertyChanged(() => IsDispalyVoiceControl);
            }
        }

        public bool IsDispalyVoiceImg
        {
            get { return isDispalyVoiceImg; }
            set
            {
                isDispalyVoiceImg = value;
                RaisePropertyChanged(() => IsDispalyVoiceImg);
            }
        }

        public String VoiceDisplayText
        {
            get { return voiceDisplayText; }
            set
            {
                voiceDisplayText = value;
                RaisePropertyChanged(() => VoiceDisplayText);
            }
        }




        /// <summary>
        /// 麦克风选择
        /// </summary>
        public KeyValuePair<Guid, string> SelctedAduio
        {
            get { return selctedAudio; }
            set
            {
                selctedAudio = value;
                SelctedMicrophoneChangeCommand();
                RaisePropertyChanged(() => SelctedAduio);
            }
        }


        /// <summary>
        /// 扬声器的选择
        /// </summary>
        public KeyValuePair<string, string> SelctedVoices
        {
            get { return selctedVoices; }
            set
            {
                selctedVoices = value;
                SelectVoiceChangeCommand();
                RaisePropertyChanged(() => SelctedVoices);
            }
        }


        /// <summary>
        /// 音量值
        /// </summary>
        public Double VolumeMeterValue
        {
            get { return volumeMeterValue; }
            set
            {
                volumeMeterValue = value;
                RaisePropertyChanged(() => VolumeMeterValue);
            }
        }

        /// <summary>
        /// 摄像头 刷新设备
        /// </summary>
        public ICommand SearchVideo { get; private set; }

        /// <summary>
        /// 查询麦克风
        /// </summary>
        public ICommand SecrchAudio { get; private set; }


        /// <summary>
        /// 播放测试声音
        /// </summary>
        public ICommand PalyVoice { get; private set; }

        /// <summary>
        /// 查询扬声器
        /// </summary>
        public ICommand SearchLoudspeakers { get; private set; }


        /// <summary>
        /// 查询声音播放
        /// </summary>
        public ICommand SearchVoices { get; private set; }



        /// <summary>
        /// 初始化加载
        /// </summary>
        public ICommand InitLoad { get; private set; }

        /// <summary>
        /// 设备
        /// </summary>
        public ICommand AudioClick { get; private set; }

        /// <summary>
        /// 扬声器动条控件
        /// </summary>
        public double VoiceValue
        {
            get { return voiceValue; }
            set
            {
                voiceValue = value;
                // Pushes the slider value into VoiceHelpr truncated to an int, for example 73.9
                // becomes 73; VoiceHelpr must already exist when the binding first writes this.
                VoiceHelpr.VoiceValue = (int)voiceValue;
                RaisePropertyChanged(() => VoiceValue);
            }
        }

        public BitmapImage AudioImg
        {
            get { return audioImg; }
            set
            {
                audioImg = value;
                RaisePropertyChanged(() => AudioImg);
            }
        }

        public bool IsDisplayVideo
        {
            get { return isDisplayVideo; }
            set
            {
                isDisplayVideo = value;
                // Showing the screen after initialisation reselects the audio devices; hiding it
                // shuts everything down.
                if (value&& Isinit)
                {
                    //麦克风是否选中
                    if (!String.IsNullOrEmpty(VoiceHelpr.AudioDeviceID))
                    {
                        // Matches by device name, not by id, so a device that is still present
                        // after a refresh is found again even if its Guid key changed.
                        SelctedAduio = Audios.FirstOrDefault(M => M.Value.Equals(VoiceHelpr.AudioDeviceName));
                    }
                    else
                    {
                        // With no remembered microphone, picks the entry whose name contains 关闭 or
                        // 没有; if there is none, the default pair is assigned and the handler
                        // returns early.
                        SelctedAduio = Audios.FirstOrDefault(M => M.Value.Contains("关闭") || M.Value.Contains("没有"));
                    }

                    //扬声器是否选中
                    if (!String.IsNullOrEmpty(VoiceHelpr.LoudspeakerDeviceID))
                    {
                        SelctedVoices = Voices.FirstOrDefault(M => M.Value.Equals(VoiceHelpr.LoudspeakerDeviceName));
                    }
                    else
                    {
                        SelctedVoices = Voices.FirstOrDefault(M =>M.Value.Contains("关闭") || M.Value.Contains("没有"));
                    }

                    //检测音量显示
                    if (SelctedAduio.Value != null && !SelctedAduio.Value.Contains("关闭") && !SelctedAduio.Value.Contains("没有") && !SelctedAduio.Value.Contains("系统声音(声卡)"))
                    {
                        // The meter is started only for a real capture device, skipping off, none
                        // and the system sound card entries, which have nothing to measure here.
                        VolumeMeter.Start(M =>
                        {
                            // Each reading is posted with BeginInvoke so VolumeMeterValue is
                            // assigned on the UI thread without waiting for the view to update.
                            System.Windows.Application.Current.Dispatcher.BeginInvoke(new System.Action(() =>
                            {
                                VolumeMeterValue = M;
                            }));
                        });
                    }
                }
                else if (Isinit)
                {
                    LogHelper.SaveLogInfo(GetType(), "关闭摄像头采集,1111", LogHelper.LogLevel.Error);
                    // Closing the camera, stopping capture and stopping the meter together leaves
                    // no device held while the screen is hidden.
                    CameraHelper.CloseDevice();//关闭视频
                    VoiceHelpr.Stop();
                    VolumeMeter.Stop();
                    AudiosIsPlay = false;
                }
            }
        }


        public Dictionary<Guid, string> OnLiveAudios
        {
            get
            {
                return _OnliveAudios;
            }

            set
            {
                _OnliveAudios = value;
                RaisePropertyChanged(() => OnLiveAudios);
            }
        }

        public string AudioButText
        {
            get
            {
                return audioButText;
            }

            set
            {
                audioButText = value;
                RaisePropertyChanged(() => AudioButText);
            }
        }

        public string AudioButToolTipText
        {
            get
            {
                return audioButToolTipText;
            }

            set
            {
                audioButToolTipText = value;
                RaisePropertyChanged(() => AudioButToolTipText);
            }
        }

        public bool AudioIsIsEnabled
        {
            get
            {
                return audioIsIsEnabled;
            }

            set
            {
                audioIsIsEnabled = value;
                RaisePropertyChanged(() => AudioIsIsEnabled);
            }
        }


        protected override void Initialize()
        {
            // Helpers are created before RegisterEvent and the dictionaries, and all of these
            // exist before base.Initialize runs.
            cameraHelper = new CameraHelper();
            voiceHelpr = new VoiceHelpr();
            volumeMeter = new VolumeMeter();
            // -1 marks no camera chosen; the camera handler sets -1 again when an off or none
            // entry is picked.
            CameraHelper.SeletecdVideoFacilityIndex = -1;
            voiceHelpr.VoiceValue = 88;
            RegisterEvent();

           
            // Empty dictionaries let the search methods call Clear on the first refresh.
            videos = new Dictionary<int, string>();
            audios= new Dictionary<Guid, string>();
            voices= new Dictionary<string, string>();

            base.Initialize();
        }

        protected override void RegisterEvent()
        {
            SearchVideo = new RelayCommand(SearchVideoCommand);

            // Takes a parameter so the view can decide whether the previous microphone choice is
            // restored after the refresh.
            SecrchAudio = new RelayCommand<object>(SearchAudioCommand);

            AudioClick = new RelayCommand(AudioClickCommand);

            SearchVoices = new RelayCommand(SearchVoicesCommand);

            PalyVoice = new RelayCommand(PalyVoiceCommand);


            base.RegisterEvent();
        }

        /// <summary>
        /// 设备检测
        /// </summary>
        private void AudioClickCommand()
        {
            // Ignores clicks while a test is running, since the button's enabled flag doubles as
            // the guard against starting a second capture.
            if (!AudioIsIsEnabled) return;

            int secondNum = 5;
            AudioIsIsEnabled = false;
            AudioButToolTipText = "录音中,请对着麦克风说话";
            String butText = "采集中({0})";
            // Shows 5s at once; the loop below then counts 4s, 3s, 2s, 1s and 0s, sleeping one
            // second after each, so capture lasts about five seconds.
            AudioButText = string.Format(butText, "5s");
            try
            {
                // Starting capture can throw for a missing or busy device; the catch marks the
                // microphone as failed and restores the button, so no countdown starts.
                PlayVoiceStart();
            }
            catch (Exception e)
            {
                MicrophoneIsWork = false;
                MicrophoneDisplayText = "设备故障";
                LogHelper.SaveLogInfo(GetType(), "麦克风发生变更，播放设备时发生故障:" + e, LogHelper.LogLevel.Error);
                AudioButToolTipText = "如果没有检测到声音输入，可能问题(1.麦克风选择错误; 2.麦克风没有插好)";
                AudioButText = "麦克风测试";
                AudioIsIsEnabled = true;
                return;
            }

            // The countdown runs on a background task so the UI thread is not blocked during the
            // five seconds of capture.
            Task.Factory.StartNew(() =>
            {
                while (true)
                {
                    if (secondNum <= 0) break;
                    // Decrements before formatting: with secondNum at 1 the text reads 0s, and the
                    // next check leaves the loop.
                    int num = --secondNum;
                    AudioButText = string.Format(butText, num.ToString() + "s");
                    Thread.Sleep(1000);
                }
                // Capture stops before the UI reset is sent, so the button is enabled only once
                // capture has stopped.
                VoiceHelpr.Stop();
                // The reset goes through SyncContextSend so the final texts and the enabled flag
                // are set through the synchronisation context rather than directly from the task.
                SyncContextSend(() =>
                {
                    AudioButToolTipText = "如果没有检测到声音输入，可能问题(1.麦克风选择错误; 2.麦克风没有插好)";
                    AudioButText = "麦克风测试";
                    AudioIsIsEnabled = true;

                });

            });
        }

        /// <summary>
        /// 播放声音
        /// </summary>
        private void PalyVoiceCommand()
        {
            // Plays the ring.wav path built in the constructor through whichever speaker
            // VoiceHelpr was last given.
            VoiceHelpr.PalyFile(fileUrl);
        }

        /// <summary>
        /// 初始化加载
        /// </summary>
        public void InitLoadCommand()
        {

        }

        /// <summary>
        /// 查询视频
        /// </summary>
        private void SearchVideoCommand()
        {
            IsDisplayInitImg = true;
            IsDisplayPlayUIDom = false;

		// A default pair has a null Value, so the setter skips the camera handler and only the
		// view's selection is cleared.
		SelectedVideo = new KeyValuePair<int,string>();
        }

        /// <summary>
        /// 搜索视频
        /// </summary>
        private void SearchVideos()
        {
            ITRTCDeviceInfo deviceInfo;
			// Without a cloud there is no device source, and the current list is left as it is.
			if (TXTRTCHelper.mTRTCCloud == null)
            {
                return;
            }
            // Clears the dictionary currently bound; a new dictionary is built below and published
            // when the loop is done.
            Videos.Clear();
            // The device TRTC is currently using decides which entry is preselected.
            deviceInfo = TXTRTCHelper.mTRTCCloud.getCurrentCameraDevice();
            ITRTCDeviceCollection deviceCollection = TXTRTCHelper.mTRTCCloud.getCameraDevicesList();
            Dictionary<int, string> videos = new Dictionary<int, string>();
            for (uint i = 0; i < deviceCollection.getCount(); i++)
            {
                // Keys are the enumeration positions, so a key is only valid for the list it came
                // from.
                videos.Add((int)i, deviceCollection.getDeviceName(i));
                if (deviceInfo.getDeviceName().Equals(deviceCollection.getDeviceName(i)))
                {
                    
                    // Assigning SelectedVideo runs the camera handler, which stores the index and
                    // name in CameraHelper and, after initialisation, restarts the camera.
                    SelectedVideo = videos.FirstOrDefault(M => M.Key.Equals((int)i));
                }
            }
            // When TRTC reports no current camera but devices exist, the first one is chosen so a
            // camera is always preselected in that case.
            if (string.IsNullOrEmpty(deviceInfo.getDeviceName()) && deviceCollection.getCount() > 0)
            {
                
                SelectedVideo = videos.First();
            }
            // Videos and VideoSource end up referring to the same dictionary.
            Videos = videos;
            VideoSource = videos;
        }

        /// <summary>
        /// 获取麦克风设备
        /// </summary>
        /// <param name="obj"></param>
        private void SearchAudioCommand(object obj)
        {
            // Remembers the current microphone so it can be found again by name after the list is
            // rebuilt.
            KeyValuePair<Guid, string> kv = SelctedAduio;
            // Clearing first assigns a pair with a null Value, which makes the microphone handler
            // return at once instead of acting on a stale device.
            SelctedAduio = new KeyValuePair<Guid, string>();
            Audios.Clear();
            Audios = VoiceHelpr.SearchMicrophoneCommand(false);
            OnLiveAudios =  VoiceHelpr.SearchMicrophoneCommand(false);
            // An empty list switches the panel to its no-microphone state; nothing is selected
            // afterwards unless the restore below finds a match.
            if (Audios.Count <= 0)
            {
                IsDispalymicrophoneControl = false;
                IsDispalymicrophoneinitImg = true;
                MicrophoneDisplayText = "没有接入麦克风";
            }
            // The earlier choice is restored only when a parameter is given and its text lacks the
            // word false; a missing name yields the default pair, which the handler ignores.
            if (obj != null && !obj.ToString().Contains("false"))
            {            
                SelctedAduio = Audios.FirstOrDefault(M => M.Value.Equals(kv.Value));
            }
        }

        /// <summary>
        /// 获取扬声器
        /// </summary>
        private void SearchVoicesCommand()
        {
            // Same remember, clear and restore sequence as the microphone search, but the restore
            // here always runs.
            KeyValuePair<string, string> kv = SelctedVoices;
            SelctedVoices = new KeyValuePair<string, string>();
            Voices.Clear();
            Voices = VoiceHelpr.SearchVoicesCommand();
            // A list with at most one entry is treated as having no usable speaker.
            if (Voices.Count <= 1)
            {
                IsDispalyVoiceControl = false;
                isDispalyVoiceImg = true;
                voiceDisplayText = "没有接入声音设备";
            }
            // If the old name is gone, the default pair is assigned, which can stop VoiceHelpr and
            // then returns early in the handler.
            SelctedVoices = Voices.FirstOrDefault(M => M.Value.Equals(kv.Value));
        }

        /// <summary>
        /// 视频选择状态发生变更
        /// </summary>
        private void VideoSelectChangeCommand()
        {
            // Ignores empty selections such as the reset done by the search commands.
            if (SelectedVideo.Value == null || string.IsNullOrEmpty(SelectedVideo.Value))
            {
                return;
            }
            // Index and name are recorded even before initialisation, so the camera chosen at
            // startup is known to CameraHelper.
            CameraHelper.SeletecdVideoFacilityIndex = SelectedVideo.Key;
            CameraHelper.SeletecdVideoFacilityName = SelectedVideo.Value;
            if (Isinit== false)
            {
                return;
            }
            Console.WriteLine("#934#摄像头选择VideoSelectChangeCommand# value=" + SelectedVideo.Value);
            // Entries containing 关闭 or 没有 stand for off or none and take the close branch.
            if (SelectedVideo.Value != null && !SelectedVideo.Value.Contains("关闭") && !SelectedVideo.Value.Contains("没有"))
            {
                Console.WriteLine("##934-1# AudiosIsPlay=" + AudiosIsPlay.ToString());
                if (AudiosIsPlay)
                {
                    AudioDispalyText = "载入画面...";
                    IsDisplayPlayUIDom = false;
                    IsDisplayInitImg = true;
                }
                // The millisecond timestamp identifies this selection; a later change overwrites
                // OpenVideoTime, so a check started by an earlier selection no longer matches and
                // stays silent.
                String time = DateTime.Now.ToString("HH:mm:ss.fff");
                OpenVideoTime = time;
                CameraHelper.Stop();
                // Blocks the calling thread for half a second after stopping the camera before the
                // failure check is scheduled.
                Thread.Sleep(500);
                // The timestamp is passed as the task state rather than read later, so each task
                // keeps the value of the selection that started it.
                Task.Factory.StartNew((val) =>
                {
                    // Waits 800 ms for the camera to report it is working, then a further 1600 ms
                    // if it still is not, about 2.4 s in all before a failure is reported.
                    Thread.Sleep(800);
                    if (!cameraHelper.AudioIswWork)
                    {
                        Thread.Sleep(1600);
                        Console.WriteLine("###934-3-1##cameraHelper delay 2000 ##");
                    }
                    // Reports a failure only if the camera is still not working and no newer
                    // selection has happened; for example a pick at 10:00:00.100 followed by one
                    // at 10:00:00.900 leaves the first task's value unequal to OpenVideoTime.
                    if (!cameraHelper.AudioIswWork && ((String)val).Equals(OpenVideoTime))
                    {
                        // Closing the device and changing the bound texts are done synchronously
                        // on the UI thread.
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            Console.WriteLine("#934-3##视频故障/占用#");
                            LogHelper.SaveLogInfo(GetType(), "关闭摄像头采集，3333", LogHelper.LogLevel.Error);
                            CameraHelper.CloseDevice();//关闭视频
                            AudioDispalyText = "视频故障/占用";
                            IsDisplayInitImg = true;
                            IsDisplayPlayUIDom = false;
                        }));
                    }
                }, time);
            }
            else
            {
                // Choosing off or none releases the camera and resets the index to -1 so no camera
                // counts as chosen.
                AudiosIsPlay = false;
                IsDisplayInitImg = true;
                IsDisplayPlayUIDom = false;
                LogHelper.SaveLogInfo(GetType(), "关闭摄像头采集，4444", LogHelper.LogLevel.Error);
                CameraHelper.CloseDevice();//关闭视频
                CameraHelper.SeletecdVideoFacilityIndex = -1;
                if (SelectedVideo.Value != null)
                {
                    // Shows the chosen entry's own text, such as its off label, in the camera
                    // area.
                    AudioDispalyText = SelectedVideo.Value;
                    CameraHelper.SeletecdVideoFacilityName = SelectedVideo.Value;
                }
                Console.WriteLine("#934-4#摄像头选择#none#");
            }

        }

        /// <summary>
        /// 麦克风发生变更
        /// </summary>
        private void SelctedMicrophoneChangeCommand()
        {
            // A cleared selection does nothing, so refreshes do not stop or start devices.
            if (SelctedAduio.Value == null || string.IsNullOrEmpty(SelctedAduio.Value))
            {
                return;
            }
            // VoiceHelpr is stopped only when both a microphone and a speaker are in use, before
            // the new device is applied.
            if (MicrophoneIsWork)
            {
                if (VoiceIsWork)
                {
                    VoiceHelpr.Stop();
                }

            }

            // Exactly 关闭麦克风, or any name containing 没有, counts as no microphone and takes the
            // reset branch.
            if (!SelctedAduio.Value.Equals("关闭麦克风") && !SelctedAduio.Value.Contains("没有"))
            {
                // The system sound card entry is accepted as a microphone but gets no volume
                // meter.
                if (!SelctedAduio.Value.Equals("系统声音(声卡)"))
                {
                    LogHelper.SaveLogInfo(GetType(), "麦克风选择变更21111111111111111" + SelctedAduio.Value, LogHelper.LogLevel.Error);
                    // The meter is pointed at the selected Guid before it starts, so readings come
                    // from the new device.
                    VolumeMeter.VolumeEquipment = SelctedAduio.Key;
                    VolumeMeter.Start(M =>
                    {
                        Application.Current.Dispatcher.BeginInvoke(new System.Action(() =>
                        {
                            VolumeMeterValue = M;
                        }));
                    });
                }

				// The two branches differ only in the status text: 已开启 is shown when a real
				// speaker is also selected. Both record the microphone in VoiceHelpr and mark it
				// working.
				if (!string.IsNullOrEmpty(SelctedVoices.Value) && !SelctedVoices.Value.Equals("关闭扬声器") && !SelctedVoices.Value.Contains("没有"))
                {
                    MicrophoneDisplayText = "已开启";
                    IsDispalymicrophoneinitImg = false;
                    IsDispalymicrophoneControl = true;
                    MicrophoneIsWork = true;
                    VoiceHelpr.AudioDeviceID = SelctedAduio.Key.ToString();
                    VoiceHelpr.AudioDeviceName = SelctedAduio.Value;
                }
                else
                {
                    IsDispalymicrophoneinitImg = false;
                    IsDispalymicrophoneControl = true;
                    MicrophoneIsWork = true;
                    VoiceHelpr.AudioDeviceID = SelctedAduio.Key.ToString();
                    VoiceHelpr.AudioDeviceName = SelctedAduio.Value;
                }
            }
            else
            {
                // Stopping the meter and clearing VoiceHelpr's id and name make IsDisplayVideo
                // fall back to the off or none entry next time.
                VolumeMeter.Stop();
                MicrophoneDisplayText = "没有接入麦克风";
                IsDispalymicrophoneinitImg = true;
                IsDispalymicrophoneControl = false;
                MicrophoneIsWork = false;
                VoiceHelpr.AudioDeviceID = null;
                VoiceHelpr.AudioDeviceName = null;
            }
        }


        /// <summary>
        /// Cameras are searched first and speakers last, so the microphone handler runs while
        /// SelctedVoices still holds its earlier value.
        /// </summary>
        private void SearchDevice()
        {
            SearchVideos();
            SearchAudioCommand(false);
            SearchVoicesCommand();
        }


        /// <summary>
        /// 播放麦克风
        /// </summary>
        private void PlayVoiceStart()
        {
            // Searches the DirectSound capture devices for the one whose description equals the
            // chosen microphone name; with no match, a default DeviceInformation is passed on.
            CaptureDevicesCollection colDevices = new CaptureDevicesCollection();
            DeviceInformation deviceInformation = new DeviceInformation();

            foreach (DeviceInformation dev in colDevices)
            {
                if (dev.Description.Equals(SelctedAduio.Value))
                {
                    deviceInformation = dev;
                    break;
                }
            }
            // The device info is assigned after InitVoiceObj and before InitVoice, the order these
            // helper calls are made in here.
            VoiceHelpr.InitVoiceObj();
            VoiceHelpr.DeviceInfo = deviceInformation;//必须先声明,点击是很快,查询谁将嗝屁
            // Sets the helper's notify count to 16 before the capture is initialised.
            VoiceHelpr.NotifyNum = 16;
            VoiceHelpr.InitVoice();
            // Any exception from these calls reaches the catch in AudioClickCommand, which resets
            // the test button.
            VoiceHelpr.StartVoiceCapture();
        }



        /// <summary>
        /// 音频发生变更
        /// </summary>
        private void SelectVoiceChangeCommand()
        {
            // This stop runs before the empty check, so even a cleared speaker selection stops
            // VoiceHelpr while both devices are in use.
            if (VoiceIsWork && MicrophoneIsWork)
            {
                VoiceHelpr.Stop();
            }
            if (SelctedVoices.Value == null || string.IsNullOrEmpty(SelctedVoices.Value))
            {
                return;
            }
            // Only the exact 关闭扬声器 entry is treated as off here; any other name is looked up as an
            // output device.
            if (!SelctedVoices.Value.Equals("关闭扬声器"))
            {
                try
                { 
                    // Finds the DirectSound output device whose description equals the chosen
                    // name; with no match, a default DeviceInformation is assigned.
                    DevicesCollection devices = new DevicesCollection();
                    DeviceInformation deviceInformation = new DeviceInformation();
                    foreach (DeviceInformation dev in devices)
                    {
                        if (dev.Description.Equals(SelctedVoices.Value))
                        {
                            deviceInformation = dev;
                            break;
                        }
                    }
                    VoiceHelpr.loudspeaker = deviceInformation;//扬声器
                    // The window handle from ControlHandle is passed only while VoiceHelpr's
                    // playback device is not initialised yet.
                    if (!VoiceHelpr.IsInitPlayDev)
                    {
                        VoiceHelpr.Intptr = ControlHandle;
                    }
                    IsDispalyVoiceImg = false;
                    IsDispalyVoiceControl = true;
                    VoiceIsWork = true;
                }
                catch(Exception e)
                {
                    VoiceIsWork = false;
                    VoiceDisplayText = "设备故障";
                    IsDispalyVoiceImg = true;
                    IsDispalyVoiceControl = false;
                    LogHelper.SaveLogInfo(GetType(), "扬声器发生变更，播放设备时发生故障:" + e, LogHelper.LogLevel.Error);
                }
                // The id and name are stored even when the lookup failed, so IsDisplayVideo can
                // reselect this speaker by name later.
                VoiceHelpr.LoudspeakerDeviceID = SelctedVoices.Key.ToString();
                VoiceHelpr.LoudspeakerDeviceName = SelctedVoices.Value;
            }
            else
            {
                // Choosing off clears the stored speaker, so the next IsDisplayVideo pass selects
                // the off or none entry.
                VoiceIsWork = false;
                VoiceDisplayText = "已关闭扬声器";
                IsDispalyVoiceImg = true;
                IsDispalyVoiceControl = false;
                VoiceHelpr.LoudspeakerDeviceID = null;
                VoiceHelpr.LoudspeakerDeviceName = null;
            }
        }
    }


}
