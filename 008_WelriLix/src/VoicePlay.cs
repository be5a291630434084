/*
 * Plays voice messages one at a time through a lazily created singleton, and converts downloaded
 * voice files with an external ffmpeg process. Play stops whatever is playing before it starts, so
 * a second call for the same file acts as a toggle. Every stop, whether from Play, from Stop or
 * from the media ending, goes through StopPlaying. StopPlaying reports the stopped file to the
 * callback given when playback started.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Media;
using WelriLix.Common;

namespace WelriLix
{
    /// <summary>
    /// 语音消息的播放（同一时间只播放一条）和amr到mp3的转换
    /// </summary>
    public class VoicePlay
    {
        /// <summary>
        /// 转换等待的最长时间
        /// </summary>
        private const int ConvertTimeout = 30 * 1000;

        private static VoicePlay _instance;

        private MediaPlayer _player;
        private string _playingFile;
        private Action<string> _playEnded;

        public static VoicePlay Instance
        {
            get { return _instance ?? (_instance = new VoicePlay()); }
        }

        private VoicePlay()
        {
        }

        /// <summary>
        /// 播放语音；正在播放同一条时停止它。返回是否开始了播放，播放结束或停止时回调
        /// </summary>
        public bool Play(string fileName, Action<string> playEnded)
        {
            // Checked before stopping because StopPlaying clears _playingFile. For example,
            // calling Play twice with "a.mp3" starts playback on the first call and stops it,
            // returning false, on the second.
            bool isPlaying = _playingFile == fileName;
            StopPlaying();
            // A missing file also returns false, but only after the previous voice has been
            // stopped and its callback has run.
            if (isPlaying || !File.Exists(fileName))
            {
                return false;
            }
            _player = new MediaPlayer();
            // Playback that reaches its end goes through the same StopPlaying path, so the
            // callback fires once per playback.
            _player.MediaEnded += (sender, e) => StopPlaying();
            _player.Open(new Uri(fileName, UriKind.Absolute));
            _player.Play();
            _playingFile = fileName;
            _playEnded = playEnded;
            return true;
        }

        /// <summary>
        /// 停止播放这条语音
        /// </summary>
        public void Stop(string fileName)
        {
            if (_playingFile == fileName)
            {
                StopPlaying();
            }
        }

        private void StopPlaying()
        {
            if (_player == null)
            {
                return;
            }
            _player.Stop();
            _player.Close();
            // The state is copied and cleared before the callback runs, so a callback that calls
            // Play again starts from a clean state.
            string file = _playingFile;
            Action<string> ended = _playEnded;
            _player = null;
            _playingFile = null;
            _playEnded = null;
            if (ended != null)
            {
                ended(file);
            }
        }

        /// <summary>
        /// 用程序目录下的ffmpeg把下载的语音（amr）转为mp3
        /// </summary>
        public static void ConvertVoice(string toolDir, string sourceFile, string targetFile)
        {
            try
            {
                // -y lets ffmpeg overwrite an existing target file; both paths are quoted so that
                // paths containing spaces still work.
                ProcessStartInfo info = new ProcessStartInfo(Path.Combine(toolDir, "ffmpeg.exe"),
                    string.Format("-y -i \"{0}\" \"{1}\"", sourceFile, targetFile))
                {
                    CreateNoWindow = true,
                    UseShellExecute = false
                };
                // The caller is blocked for up to ConvertTimeout, 30 000 ms, while the process
                // runs.
                using (Process process = Process.Start(info))
                {
                    if (!process.WaitForExit(ConvertTimeout))
                    {
                        // A conversion still running at the timeout is killed, and the method
                        // returns normally.
                        process.Kill();
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures such as a missing ffmpeg.exe are logged and not rethrown.
                LogHelper.WriteLog(typeof(VoicePlay), "语音转换失败：" + ex);
            }
        }
    }
}
