/*
 * Wraps an analytics client so a WPF desktop app can send tracking events under one user id. The
 * constructor loads or creates an anonymous id that persists in the config file and registers
 * common properties. The fluent Register methods add more super properties, hook app start, exit,
 * window-load and button-click handlers, or switch to a signed-in id. Every event goes through
 * Track, which stamps it with the current _userId, so RegisterUserId and Logout decide which id
 * later events carry. ShutDown sends the end event and then stops the client, and a flag makes it
 * do so once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;

namespace AlreRa
{
    public class GarmeNix
    {
        /// <summary>
        /// Anonymous id that persists across runs; it is also the id events fall back to whenever
        /// no user is signed in.
        /// </summary>
        private string _tempUserId; //临时USERID
        /// <summary>
        /// Id attached to every tracked event; it equals _tempUserId until RegisterUserId sets
        /// another one.
        /// </summary>
        private string _userId;//最终U

        /// <summary>
        /// Set only by TrackApplicationStart; TrackApplicationEnd measures the session length from
        /// it.
        /// </summary>
        private DateTime _startTime;
        private SensorsAnalytics _sensorsAnalytics;
        /// <summary>
        /// Lets ShutDown run its body once; volatile keeps the flag's latest value visible to the
        /// Exit handler and to any other calling thread.
        /// </summary>
        private volatile bool _isShutDown = false;

        internal GarmeNix(SensorsAnalytics sensorsAnalytics)
        {
            _sensorsAnalytics = sensorsAnalytics;

            // Both ids start equal, which marks the user as not signed in; RegisterUserId checks
            // for exactly this before calling TrackSignUp.
            _tempUserId = InitTempUserId();
            _userId = _tempUserId;

            //注册神策默认的平台属性
            RegisterWinCommonProperties(_tempUserId);
        }


        #region IMEI加界面启动最早时间
        /// <summary>
        /// 初始化临时ID
        /// </summary>
        private string InitTempUserId()
        {
            try
            {
                // Reads the id stored under section Config, key TempUserId; if it is absent or
                // empty, a GUID in format "N" (32 hex digits, no hyphens) is created and written
                // back so later runs reuse it.
                var configFilePath = GarmeNixExtensions.GetConfigFilePath();

                var tempUerId = IniHelper.ReadValue(configFilePath, "Config", "TempUserId");
                if (!string.IsNullOrEmpty(tempUerId))
                {
                    return tempUerId;
                }

                //应该只第一次启动时才需要执行
                tempUerId = Guid.NewGuid().ToString("N");

                IniHelper.WriteValue(configFilePath, "Config", "TempUserId", tempUerId);

                return tempUerId;
            }
            catch (Exception ex)
            {
                // On any read or write failure the error is logged and a fresh GUID is returned,
                // so the anonymous id then lasts only for this run.
                LogHelper.Log(ex.ToString());
                return Guid.NewGuid().ToString("N");
            }


        }
        #endregion

        #region 桌面端的初始化参数
        /// <summary>
        /// 注册桌面端的公共属性
        /// </summary>
        private void RegisterWinCommonProperties(string tempUserId)
        {
            // GetCommonParams builds the platform properties from the anonymous id; if it returns
            // an empty dictionary, RegisterSuperPropperties skips it.
            RegisterSuperPropperties(GarmeNixExtensions.GetCommonParams(tempUserId));
        }

        #endregion

        #region 自动采集启动类型的事件：第一次进去进去界面，同时记录是否是第一次打开应用程序，第一天等
        /// <summary>
        /// 记录启动时间
        /// </summary>
        private void TrackApplicationStart()
        {
            // Recorded before the start event so TrackApplicationEnd has a base time.
            _startTime = System.DateTime.Now;
            Track("$ClientStart", GetAppStartParam());
        }

       

        /// <summary>
        /// 获取程序启动的一些来访参数
        /// </summary>
        /// <returns></returns>
        private Dictionary<string, object> GetAppStartParam()
        {
            var properties = new Dictionary<string, object>();

            try
            {
                // A stored first start time means this is not the first run; when none exists, the
                // current time is taken and saved, and it is sent as $first_visit_time only on
                // that first run.
                var bFirstStartTime = GarmeNixExtensions.TryGetFirstStartTime(out var firstStartTime);
                if (bFirstStartTime == false)
                {
                    firstStartTime = System.DateTime.Now;
                    properties["$first_visit_time"] = firstStartTime;
                    GarmeNixExtensions.SaveFirstStartTime(firstStartTime);
                }

                properties["$is_first_time"] = !bFirstStartTime;
                // Compares calendar dates only: a first start at 23:50 yesterday gives false
                // today, while a first start earlier today gives true.
                properties["$is_first_day"] = firstStartTime.Date == DateTime.Now.Date;

                return properties;
            }
            catch (Exception ex)
            {
                // If reading or saving fails partway through, the properties added so far are
                // still returned, so the start event may lack some keys.
                LogHelper.Log(ex?.ToString());
                return properties;
            }
        }
        #endregion

        #region 外部可调用的来源于神策的一些功能
        /// <summary>
        /// 注册组织编号
        /// </summary>
        /// <param name="orgCode">组织编号</param>
        public GarmeNix RegisterOrgCode(string orgCode)
        {
            RegisterSuperPropperties(new Dictionary<string, object>
            {
                { "orgCode", orgCode },
            });
            return this;
        }

        /// <summary>
        /// 注册组织编号
        /// </summary>
        /// <param name="orgCode">组织编号</param>
        /// <param name="orgName">组织名称</param>
        public GarmeNix RegisterOrgCode(string orgCode, string orgName)
        {

            // Registered as two separate calls, so orgCode is stored first and orgName follows
            // even when it is null.
            RegisterOrgCode(orgCode);

            RegisterSuperPropperties(new Dictionary<string, object>
            {
                { "orgName", orgName }, 
            });

            return this;
        }

        /// <summary>
        /// 注册身份类型 培训还是考试
        /// </summary>
        /// <param name="identiType"></param>
        /// <returns></returns>
        public GarmeNix RegisterIdentiType(IdentiType identiType)
        {
            RegisterSuperPropperties(new Dictionary<string, object>
            {
                { "identiType", identiType.GetValue().ToString() }, 
            });
            return this;
        }

        /// <summary>
        /// 退出登录时设置的东西
        /// </summary>
        public void Logout()
        {
            // Goes back to the anonymous id, so the next RegisterUserId counts as a fresh sign-in
            // and calls TrackSignUp again.
            _userId = _tempUserId;
        }

        /// <summary>
        /// 注册登录账号
        /// </summary>
        /// <param name="userId">登录账号</param>
        public GarmeNix RegisterUserId(string userId)
        {
            // Registering the id that is already current does nothing.
            if (userId == _userId) return this;

            //只有之前是未登录状态时才需要执行
            if (_userId == _tempUserId)
            {
                // TrackSignUp links the anonymous id to the new id only when leaving the anonymous
                // state. Example: with temp id T, RegisterUserId("A") signs up A with T, and a
                // later RegisterUserId("B") only sets _userId to B.
                _sensorsAnalytics.TrackSignUp(userId, _tempUserId);
            }

            _userId = userId;

            return this;
        }

        /// <summary>
        /// 注册运行方式 独立模式还是登录模式
        /// </summary>
        /// <param name="isCloud"></param>
        /// <returns></returns>
        public GarmeNix RegisterRunType(bool isCloud)
        {
            RegisterSuperPropperties(new Dictionary<string, object>
            {
                { "runType", isCloud ? "Cloud" : "Alone" }, 
            });

            return this;
        }

        /// <summary>
        /// 注册超级属性，该属性会跟在所有属性的后面
        /// </summary>
        /// <param name="properties"></param>
        /// <returns></returns>
        public GarmeNix RegisterSuperPropperties(Dictionary<string, object> properties)
        {
            // Null or empty dictionaries return early without reaching the client; every other
            // register method passes through here.
            if (properties?.Any() != true) return this;
            _sensorsAnalytics.RegisterSuperPropperties(properties);
            return this;
        }

        /// <summary>
        /// 初始化产品线、产品代码、产品版本号
        /// </summary>
        /// <param name="productLine"></param>
        /// <param name="productCode"></param>
        /// <param name="productVersion"></param>
        /// <returns></returns>
        internal GarmeNix Init(string productLine, string productCode, string productVersion)
        {
            RegisterSuperPropperties(new Dictionary<string, object>
            { 
                { "pdLine", productLine }, 
                { "pdCode", productCode }, 
                { "version", productVersion }
            });
            return this;
        }


        /// <summary>
        /// 结束
        /// </summary>
        internal GarmeNix RegisterApplicationEndTrack()
        {
            // Application.Current must exist when this is called. The Exit handler calls ShutDown,
            // and its flag stops a second run if ShutDown was already called by hand.
            Application.Current.Exit += (sender, args) => { ShutDown(); };
            return this;
        }

        /// <summary>
        /// 停止进程的所有操作
        /// </summary>
        public void ShutDown()
        {
            // Only the first call tracks the end event and stops the client; later calls return
            // here.
            if (_isShutDown) return;
            _isShutDown = true;
            // Tracked before _sensorsAnalytics.Shutdown so the end event reaches the client before
            // it is stopped.
            TrackApplicationEnd();
            _sensorsAnalytics.Shutdown();
        }

        /// <summary>
        /// Sets _startTime and sends the start event, then starts the background crash upload; call
        /// it once at startup so the end event's duration is measured from here.
        /// </summary>
        internal GarmeNix RegisterApplicationStartTrack()
        {
            TrackApplicationStart();
            RegisterCrashData();
            return this;
        }
        #endregion

        #region 外部扩展的方法
        /// <summary>
        /// 记录埋点信息
        /// </summary>
        /// <param name="eventName"></param>
        /// <param name="properties"></param>
        public void Track(string eventName, Dictionary<string, object> properties)
        {
            // Every event carries the current _userId, so events sent before RegisterUserId use
            // the anonymous id.
            _sensorsAnalytics.Track(_userId, eventName, properties);
        }

        /// <summary>
        /// 记录专属事件：按钮点击事件
        /// </summary>
        /// <param name="viewName">界面名称</param>
        /// <param name="viewTitle">界面标题</param>
        /// <param name="buttonName">按钮名称</param>
        /// <param name="buttonContent">按钮内容</param>
        public void TrackButtonClick(string viewName, string viewTitle, string buttonName, string buttonContent)
        {
            // Null arguments become empty strings, so all four keys are always present.
            var properties = new Dictionary<string, object>
            {
                {"$screen_name", viewName??string.Empty}, 
                {"$title", viewTitle??string.Empty}, 
                {"$element_path", buttonName??string.Empty}, 
                {"$element_content", buttonContent??string.Empty}, 
            };
            Track("$ClientClick", properties);
        }

        /// <summary>
        /// 记录专属事件：界面展示事件
        /// </summary>
        /// <param name="viewName">界面名称</param>
        /// <param name="viewTitle">界面标题</param>
        public void TrackViewShow(string viewName, string viewTitle)
        {
            var properties = new Dictionary<string, object>
            {
                {"$screen_name", viewName??string.Empty}, 
                {"$title", viewTitle??string.Empty}, 
            };
            Track("$ClientViewScreen", properties);
        }

        /// <summary>
        /// 记录专属事件：程序停止事件
        /// </summary>
        private void TrackApplicationEnd()
        {
            // Duration in fractional seconds since _startTime; for example, a start at 10:00:00
            // and an exit at 10:02:30 give 150.
            var totalSeconds = DateTime.Now.Subtract(_startTime).TotalSeconds;
            var properties = new Dictionary<string, object>
            {
                {"$event_duration", totalSeconds}, 
            };

            Track("$ClientEnd", properties);
        }

        /// <summary>
        /// 专属事件：客户端崩溃事件
        /// </summary>
        /// <param name="ex"></param>
        public void TrackException(Exception ex)
        {
            TrackException(ex?.ToString());
        }
        /// <summary>
        /// 专属事件：客户端崩溃事件
        /// </summary>
        /// <param name="exMsg"></param>
        public void TrackException(string exMsg)
        {
            var properties = new Dictionary<string, object>
            {
                {"client_crashed_reason", exMsg ?? string.Empty}
            };

            // The event name is the enum member name ClientCrash. Flush runs after every crash
            // event, including each one replayed by RegisterCrashData.
            Track(nameof(ClientEvents.ClientCrash), properties);
            _sensorsAnalytics.Flush();
        }


        public GarmeNix RegisterViewShowTrack()
        {
            // A class handler on Window fires for the Loaded event of every Window instance, so
            // each window is tracked when it loads without wiring each one. Each call adds another
            // handler, so call it once.
            EventManager.RegisterClassHandler(typeof(Window), FrameworkElement.LoadedEvent, new RoutedEventHandler(OnLoad));
            return this;
        }

        public GarmeNix RegisterButtonClickTrack()
        {
            // Only Button and its subclasses are hooked, not other ButtonBase types such as
            // ToggleButton.
            EventManager.RegisterClassHandler(typeof(Button), ButtonBase.ClickEvent, new RoutedEventHandler(OnClick));
            return this;
        }
        #endregion

        #region 自动捕捉崩溃错误日志
        /// <summary>
        /// 注册检测崩溃日志数据
        /// </summary>
        private void RegisterCrashData()
        {
            try
            {
                // Crash data is collected on a thread-pool task so startup is not held up; each
                // returned entry becomes its own crash event through TrackException.
                System.Threading.Tasks.Task.Factory.StartNew(() =>
                {
                    var result = new CrashDataCollect().GetCrashData();
                    foreach (var s in result)
                    {
                        TrackException(s);
                    }
                });
            }
            catch (Exception)
            {
                // ignored
            }
        }
        #endregion

        #region 界面处理的方法
        /// <summary>
        /// 界面打开时绑定的事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnLoad(object sender, RoutedEventArgs e)
        {
            // Sends the window's Name and Title, which are empty strings when never set.
            if (!(sender is Window window)) return;

            TrackViewShow(window.Name, window.Title);
        }

        /// <summary>
        /// 按钮点击时绑定的事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnClick(object sender, RoutedEventArgs e)
        {
            if (!(sender is Button button)) return;

            // GetWindow returns null when the button is not in a window; TrackButtonClick then
            // turns the null name and title into empty strings. Content that is not a string is
            // sent through ToString.
            var window = Window.GetWindow(button);
            TrackButtonClick(window?.Name, window?.Title, button.Name, button.Content?.ToString());
        }
        #endregion
    }
}
