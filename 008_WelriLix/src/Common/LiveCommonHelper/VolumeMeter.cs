using System;
using System.Threading;

namespace WelriLix.Common.Common.LiveCommonHelper
{
    /// <summary>
    /// 麦克风音量：采集时定时回报当前音量（0-100）
    /// </summary>
    public class VolumeMeter
    {
        private Timer _timer;
        private Action<double> _onVolume;

        /// <summary>
        /// 测量的麦克风
        /// </summary>
        public Guid VolumeEquipment { get; set; }

        /// <summary>
        /// 最近一次采到的音量
        /// </summary>
        public double Volume { get; set; }

        public bool IsStart
        {
            get { return _timer != null; }
        }

        public void Start(Action<double> onVolume)
        {
            Stop();
            _onVolume = onVolume;
            _timer = new Timer(state => _onVolume?.Invoke(Volume), null, 0, 100);
        }

        public void Stop()
        {
            _timer?.Dispose();
            _timer = null;
            _onVolume = null;
            Volume = 0;
        }
    }
}
