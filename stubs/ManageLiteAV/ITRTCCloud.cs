// Stand-in for the ManageLiteAV video SDK: the TRTC cloud. No audio or video is captured or sent;
// room entry and exit, and the remote views, are tracked and told to the callbacks as the SDK tells them.
using System;
using System.Collections.Generic;

namespace ManageLiteAV
{
    public class ITRTCCloud
    {
        private static ITRTCCloud _shareInstance;
        private static readonly object _lock = new object();

        private readonly List<ITRTCCloudCallback> _callbacks = new List<ITRTCCloudCallback>();
        private readonly Dictionary<string, IntPtr> _remoteViews = new Dictionary<string, IntPtr>();
        private readonly Dictionary<string, IntPtr> _remoteSubViews = new Dictionary<string, IntPtr>();
        private ITRTCLogCallback _logCallback;
        private TRTCLogLevel _logLevel = TRTCLogLevel.TRTCLogLevel_Info;
        private DateTime _enterStart;

        protected ITRTCCloud()
        {
        }

        public static ITRTCCloud getTRTCShareInstance()
        {
            lock (_lock)
            {
                if (_shareInstance == null)
                {
                    _shareInstance = new ITRTCCloud();
                }
                return _shareInstance;
            }
        }

        public static void destroyTRTCShareInstance()
        {
            lock (_lock)
            {
                _shareInstance = null;
            }
        }

        /// <summary>The room entered, or null.</summary>
        public TRTCParams CurrentRoom { get; private set; }

        public bool IsLocalPreview { get; private set; }

        public bool IsScreenCapture { get; private set; }

        /// <summary>
        /// Returns a fixed string in this stub, where the SDK reports its own version.
        /// </summary>
        public string getSDKVersion()
        {
            return "0.0.0-stand-in";
        }

        public void addCallback(ITRTCCloudCallback callback)
        {
            lock (_callbacks)
            {
                if (callback != null && !_callbacks.Contains(callback))
                {
                    _callbacks.Add(callback);
                }
            }
        }

        public void removeCallback(ITRTCCloudCallback callback)
        {
            lock (_callbacks)
            {
                _callbacks.Remove(callback);
            }
        }

        public void setLogCallback(ITRTCLogCallback callback)
        {
            _logCallback = callback;
        }

        public void setLogLevel(TRTCLogLevel level)
        {
            _logLevel = level;
        }

        /// <summary>
        /// Empty in this stub; the SDK turns its console log output on or off.
        /// </summary>
        public void setConsoleEnabled(bool enabled)
        {
        }

        /// <summary>
        /// The SDK joins the room over the network and calls back later, but this stub calls back
        /// before returning. A null param or an empty userId gives onError and then
        /// onEnterRoom(-1); otherwise onEnterRoom gets the elapsed milliseconds, raised to at least
        /// 1, because the SDK treats a positive result as success.
        /// </summary>
        public void enterRoom(TRTCParams param, TRTCAppScene scene)
        {
            _enterStart = DateTime.Now;
            if (param == null || string.IsNullOrEmpty(param.userId))
            {
                Raise(c => c.onError(TXLiteAVError.ERR_NULL, "invalid params", IntPtr.Zero));
                Raise(c => c.onEnterRoom(-1));
                return;
            }
            CurrentRoom = param;
            Log("enterRoom " + param.roomId);
            int elapsed = (int)(DateTime.Now - _enterStart).TotalMilliseconds;
            Raise(c => c.onEnterRoom(elapsed < 1 ? 1 : elapsed));
        }

        public void exitRoom()
        {
            if (CurrentRoom == null)
            {
                return;
            }
            Log("exitRoom " + CurrentRoom.roomId);
            CurrentRoom = null;
            _remoteViews.Clear();
            _remoteSubViews.Clear();
            Raise(c => c.onExitRoom(0));
        }

        public void switchRole(TRTCRoleType role)
        {
            if (CurrentRoom != null)
            {
                CurrentRoom.role = role;
            }
            Raise(c => c.onSwitchRole(TXLiteAVError.ERR_NULL, string.Empty));
        }

        /// <summary>
        /// Only sets IsLocalPreview in this stub; the SDK opens the camera and draws into rendHwnd.
        /// </summary>
        public void startLocalPreview(IntPtr rendHwnd)
        {
            IsLocalPreview = true;
        }

        public void stopLocalPreview()
        {
            IsLocalPreview = false;
        }

        public void startRemoteView(string userId, IntPtr rendHwnd)
        {
            _remoteViews[userId ?? string.Empty] = rendHwnd;
        }

        public void stopRemoteView(string userId)
        {
            _remoteViews.Remove(userId ?? string.Empty);
        }

        public bool IsRemoteViewShown(string userId)
        {
            return _remoteViews.ContainsKey(userId ?? string.Empty);
        }

        public void startRemoteSubStreamView(string userId, IntPtr rendHwnd)
        {
            _remoteSubViews[userId ?? string.Empty] = rendHwnd;
        }

        public void stopRemoteSubStreamView(string userId)
        {
            _remoteSubViews.Remove(userId ?? string.Empty);
        }

        public void setRemoteViewFillMode(string userId, TRTCVideoFillMode mode)
        {
        }

        public void setRemoteSubStreamViewFillMode(string userId, TRTCVideoFillMode mode)
        {
        }

        public void muteRemoteAudio(string userId, bool mute)
        {
        }

        /// <summary>Whether the local microphone is capturing.</summary>
        public bool IsLocalAudio { get; private set; }

        public void startLocalAudio()
        {
            IsLocalAudio = true;
        }

        public void stopLocalAudio()
        {
            IsLocalAudio = false;
        }

        public void muteLocalAudio(bool mute)
        {
        }

        public void muteLocalVideo(bool mute)
        {
        }

        public void muteAllRemoteAudio(bool mute)
        {
        }

        public void enableCustomVideoCapture(bool enable)
        {
        }

        public void startSpeakerDeviceTest(string testAudioFilePath)
        {
        }

        public void stopSpeakerDeviceTest()
        {
        }

        public void startMicDeviceTest(uint interval)
        {
        }

        public void stopMicDeviceTest()
        {
        }

        public void selectScreenCaptureTarget(TRTCScreenCaptureSourceInfo source, RECT captureRect, bool captureMouse, bool highlightWindow)
        {
        }

        public void startScreenCapture(IntPtr rendHwnd)
        {
            IsScreenCapture = true;
            Raise(c => c.onScreenCaptureStarted());
        }

        public void stopScreenCapture()
        {
            if (IsScreenCapture)
            {
                IsScreenCapture = false;
                Raise(c => c.onScreenCaptureStoped(0));
            }
        }

        /// <summary>
        /// Ignores both sizes and returns one screen with no thumbnail, icon or sourceId, whereas
        /// the SDK lists the real windows and screens.
        /// </summary>
        public ITRTCScreenCaptureSourceList getScreenCaptureSources(ref SIZE thumbSize, ref SIZE iconSize)
        {
            // One source: the primary screen.
            return new TRTCScreenCaptureSourceList(new[]
            {
                new TRTCScreenCaptureSourceInfo { type = TRTCScreenCaptureSourceType.Screen, sourceName = "Screen" }
            });
        }

        public void stopSpeedTest()
        {
        }

        public void setMixTranscodingConfig(TRTCTranscodingConfig config)
        {
            if (CurrentRoom != null)
            {
                Raise(c => c.onSetMixTranscodingConfig(0, string.Empty));
            }
        }

        public void callExperimentalAPI(string jsonStr)
        {
            Log("callExperimentalAPI " + jsonStr);
        }

        public ITRTCDeviceInfo getCurrentCameraDevice()
        {
            return new TRTCDeviceInfo();
        }

        public ITRTCDeviceCollection getCameraDevicesList()
        {
            return new TRTCDeviceCollection();
        }

        private void Log(string text)
        {
            _logCallback?.onLog(text, TRTCLogLevel.TRTCLogLevel_Info, "TRTCCloud");
        }

        private void Raise(Action<ITRTCCloudCallback> call)
        {
            ITRTCCloudCallback[] callbacks;
            lock (_callbacks)
            {
                callbacks = _callbacks.ToArray();
            }
            foreach (var callback in callbacks)
            {
                call(callback);
            }
        }
    }
}
