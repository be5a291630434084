/*
 * Runs the countdown shown before a meeting starts. Start makes it visible and starts a one-second
 * timer, and each tick lowers the displayed number. After the number passes zero, the timer is
 * disposed, the text resets to 3, the view hides and TimeOverCommand is raised with true. From
 * Start that takes four ticks: 2, 1, 0, then the finish.
 */
using WelriLix.ViewModels.Common;
using GalaSoft.MvvmLight.Command;

namespace WelriLix.ViewModels.Live
{
    public class MettingPrestartCountDownViewModel : CommonModelBase
    {
        protected override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// 倒计时界面是否显示
        /// </summary>
        public bool IsCountDownVisible
        {
            get { return isCountDownVisible; }
            set { Set("IsCountDownVisible", ref isCountDownVisible, value); }
        }

        /// <summary>
        /// 时间文本
        /// </summary>
        public string TimeTxt
        {
            get { return this._timeTxt; }
            set { Set("TimeTxt", ref this._timeTxt, value); }
        }

        /// <summary>
        /// A timer is created for each countdown and ticks every 1000 ms.
        /// </summary>
        public void Start()
        {
            IsCountDownVisible = true;
            // Calling Start while a countdown is running restarts the same timer and keeps the
            // current count.
            if (aTimer == null)
            {
                aTimer = new System.Timers.Timer();
                aTimer.Elapsed += new System.Timers.ElapsedEventHandler(this.onTimerElapse);
                aTimer.Interval = 1000;
            }
            aTimer.Start();
        }

        //定义委托类型
        public delegate void TimeOver(bool isOver);
        //定义事件对象
        public event TimeOver TimeOverCommand;

        private System.Timers.Timer aTimer = null;

        private bool isCountDownVisible = false;

        /// <summary>
        /// _count and _timeTxt start at 3 and are reset to 3 when a countdown finishes, so the next
        /// Start counts down from 3 again.
        /// </summary>
        private int _count = 3;

        private string _timeTxt = "3";

        /// <summary>
        /// Runs on a System.Timers thread, so the property changes and the event are raised off the
        /// UI thread.
        /// </summary>
        private void onTimerElapse(object sender, System.Timers.ElapsedEventArgs e)
        {
            _count--;
            if (_count < 0)
            {
                aTimer.Stop();
                aTimer.Dispose();
                aTimer = null;
                _count = 3;
                TimeTxt = this._count.ToString();
                IsCountDownVisible = false;
                if (TimeOverCommand != null)
                {
                    TimeOverCommand(true);
                }
            }
            else
            {
                TimeTxt = this._count.ToString();
            }
        }
    }
}
