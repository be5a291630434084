using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Media;
using Microsoft.DirectX.DirectSound;

namespace WelriLix.Common.Common.LiveCommonHelper
{
    /// <summary>
    /// 麦克风与扬声器：设备列表、麦克风采集、播放测试声音
    /// </summary>
    public class VoiceHelpr
    {
        /// <summary>
        /// 系统声音（声卡）的麦克风项
        /// </summary>
        public static readonly Guid SystemVoiceId = new Guid("8a6c5d0e-3f0b-4a57-9d7e-5b0f6a1c2e01");

        private SoundPlayer _player;

        public string AudioDeviceID { get; set; }

        public string AudioDeviceName { get; set; }

        public string LoudspeakerDeviceID { get; set; }

        public string LoudspeakerDeviceName { get; set; }

        /// <summary>
        /// 扬声器音量（0-100）
        /// </summary>
        public int VoiceValue { get; set; } = 50;

        /// <summary>
        /// 采集的麦克风
        /// </summary>
        public DeviceInformation DeviceInfo { get; set; }

        /// <summary>
        /// 播放的扬声器
        /// </summary>
        public DeviceInformation loudspeaker { get; set; }

        /// <summary>
        /// 采集缓冲的通知个数
        /// </summary>
        public int NotifyNum { get; set; }

        /// <summary>
        /// 播放设备所属窗口的句柄
        /// </summary>
        public IntPtr Intptr { get; set; }

        public bool IsInitPlayDev
        {
            get { return Intptr != IntPtr.Zero; }
        }

        /// <summary>
        /// 是否在采集麦克风
        /// </summary>
        public bool IsCapturing { get; private set; }

        private bool _isInitVoice;

        public void InitVoiceObj()
        {
            Stop();
            _isInitVoice = false;
        }

        public void InitVoice()
        {
            if (string.IsNullOrEmpty(DeviceInfo.Description))
            {
                throw new UnsupportedException("没有选中麦克风");
            }
            if (NotifyNum <= 0)
            {
                NotifyNum = 16;
            }
            _isInitVoice = true;
        }

        public void StartVoiceCapture()
        {
            if (!_isInitVoice)
            {
                throw new UnsupportedException("麦克风未初始化");
            }
            IsCapturing = true;
        }

        public void Stop()
        {
            IsCapturing = false;
            _player?.Stop();
        }

        /// <summary>
        /// 播放测试声音
        /// </summary>
        public void PalyFile(string fileUrl)
        {
            if (!File.Exists(fileUrl))
            {
                return;
            }
            _player?.Stop();
            _player = new SoundPlayer(fileUrl);
            _player.Play();
        }

        /// <summary>
        /// 麦克风列表：有麦克风时第一项为“关闭麦克风”；isAddSystemVoice 时加上系统声音
        /// </summary>
        public Dictionary<Guid, string> SearchMicrophoneCommand(bool isAddSystemVoice)
        {
            var devices = new CaptureDevicesCollection().Where(d => !string.IsNullOrEmpty(d.Description)).ToList();
            var result = new Dictionary<Guid, string>();
            if (devices.Count == 0 && !isAddSystemVoice)
            {
                return result;
            }
            result[Guid.Empty] = "关闭麦克风";
            foreach (var device in devices)
            {
                result[device.DriverGuid] = device.Description;
            }
            if (isAddSystemVoice)
            {
                result[SystemVoiceId] = "系统声音(声卡)";
            }
            return result;
        }

        /// <summary>
        /// 扬声器列表：第一项为“关闭扬声器”
        /// </summary>
        public Dictionary<string, string> SearchVoicesCommand()
        {
            var result = new Dictionary<string, string> { { string.Empty, "关闭扬声器" } };
            foreach (var device in new DevicesCollection().Where(d => !string.IsNullOrEmpty(d.Description)))
            {
                result[device.DriverGuid.ToString()] = device.Description;
            }
            return result;
        }
    }
}
