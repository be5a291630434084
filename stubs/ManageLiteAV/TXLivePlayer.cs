// Stand-in for the ManageLiteAV video SDK: the live player. It plays nothing; it tells its listener
// that playback began when asked to play, and that it ended when stopped.
using System;
using System.Collections.Generic;

namespace ManageLiteAV
{
    public class TXLivePlayer : IDisposable
    {
        /// <summary>Event code told to the listener when playback begins.</summary>
        public const int PLAY_EVT_PLAY_BEGIN = 2004;

        /// <summary>Event code told to the listener when playback ends.</summary>
        public const int PLAY_EVT_PLAY_END = 2006;

        private ITXLivePlayerListener _listener;
        private IntPtr _userData;

        public string PlayUrl { get; private set; }

        public IntPtr RenderFrame { get; private set; }

        public TXERenderMode RenderMode { get; private set; }

        public void setListener(ITXLivePlayerListener listener, IntPtr userData)
        {
            _listener = listener;
            _userData = userData;
        }

        public int startPlay(string url, TXEPlayType type)
        {
            if (string.IsNullOrEmpty(url))
            {
                return -1;
            }
            PlayUrl = url;
            _listener?.onEventCallback(PLAY_EVT_PLAY_BEGIN, new Dictionary<string, string>(), _userData);
            return 0;
        }

        public void stopPlay()
        {
            if (PlayUrl == null)
            {
                return;
            }
            PlayUrl = null;
            _listener?.onEventCallback(PLAY_EVT_PLAY_END, new Dictionary<string, string>(), _userData);
        }

        public void setRenderFrame(IntPtr hwnd)
        {
            RenderFrame = hwnd;
        }

        public void setRenderMode(TXERenderMode mode)
        {
            RenderMode = mode;
        }

        public void Dispose()
        {
            stopPlay();
            _listener = null;
        }
    }
}
