using System;
using System.Collections.Generic;
using System.Linq;
using WelriLix.Common;
using WelriLix.DataAccess.Sqlite;
using WelriLix.PlainObject.Enum;
using WelriLix.PlainObject.MvcModel;
using WelriLix.PlainObject.Sqlite;
using WelriLix.mvc.Common.HotKey;

namespace WelriLix.proxys
{
    /// <summary>
    /// 登录用户的初始化数据：服务器下发的初始化信息，以及保存在用户数据库 usersetting 表中的设置
    /// </summary>
    public partial class AppInitProxy : ProxyBase
    {
        private static AppInitProxy _instance;

        /// <summary>
        /// 本程序的数据库版本，UpdateHelper.UpdateDb 把用户库升级到此版本
        /// </summary>
        private const int CurrentDbVersion = 7;

        private UserInitDataModel _initData;

        public static AppInitProxy Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new AppInitProxy();
                }
                return _instance;
            }
        }

        private AppInitProxy() : base(null)
        {
            IsFirstLoad = true;
        }

        protected override void Init()
        {
        }

        #region 服务器初始化数据

        /// <summary>
        /// 保存服务器下发的初始化数据
        /// </summary>
        public void LoadServerData(UserInitDataModel initModel)
        {
            _initData = initModel;
        }

        public OrgUpdateType OrgUpdateType
        {
            get { return _initData == null ? OrgUpdateType.FullUpdate : _initData.OrgUpdateType; }
        }

        /// <summary>
        /// 能否创建讨论组
        /// </summary>
        public bool UserCanCreateDiscuss
        {
            get { return _initData != null && _initData.MaxDiscussCanCreate > 0; }
        }

        /// <summary>
        /// 群最大人数
        /// </summary>
        public int GroupMaxUserCount
        {
            get { return _initData == null ? 0 : _initData.GroupMaxUserCount; }
        }

        /// <summary>
        /// 讨论组最大人数
        /// </summary>
        public int DisgroupMaxUserCount
        {
            get { return _initData == null ? 0 : _initData.DisgroupMaxUserCount; }
        }

        /// <summary>
        /// 广播最大接收人数（服务器初始化数据不下发此值，不限）
        /// </summary>
        public int NoticeMaxUserCount { get; set; } = int.MaxValue;

        /// <summary>
        /// 服务器下发的地址，没有时返回空并记录日志
        /// </summary>
        public string GetServer(AddressKeyEnum key, string description)
        {
            var address = _initData?.AddressList?.FirstOrDefault(m => m.Key == (int)key);
            if (address == null)
            {
                LogHelper.WriteLog("未获取到服务器地址：" + description + "(" + (int)key + ")");
                return string.Empty;
            }
            return address.Server;
        }

        #endregion

        #region 登录状态

        /// <summary>
        /// 首次加载（重连后为 false）
        /// </summary>
        public bool IsFirstLoad { get; set; }

        /// <summary>
        /// 是否正在增量更新
        /// </summary>
        public bool IsIncreUpdate { get; set; }

        /// <summary>
        /// 当前程序的数据库版本
        /// </summary>
        public int DbCurVersion
        {
            get { return CurrentDbVersion; }
        }

        #endregion

        #region 用户设置

        /// <summary>
        /// 用户数据库的版本；新建的用户库为 1
        /// </summary>
        public int DbVersion
        {
            get
            {
                int version;
                return int.TryParse(GetParameterValue(SettingParameterName.DBVERSION), out version) ? version : 1;
            }
            set { UpdateParameterValue(SettingParameterName.DBVERSION, value.ToString()); }
        }

        /// <summary>
        /// 数据库数据是否已完整加载
        /// </summary>
        public bool DbUpdateTag
        {
            get { return GetBool(SettingParameterName.DBUPDATETTAG); }
            set { UpdateParameterValue(SettingParameterName.DBUPDATETTAG, value.ToString()); }
        }

        /// <summary>
        /// 机构数据的服务器时间，增量更新时上传
        /// </summary>
        public string ServerTime
        {
            get { return GetParameterValue(SettingParameterName.SERVERTIME); }
            set { UpdateParameterValue(SettingParameterName.SERVERTIME, value); }
        }

        public string Skin
        {
            get { return GetParameterValue(SettingParameterName.SKIN); }
            set { UpdateParameterValue(SettingParameterName.SKIN, value); }
        }

        public bool IsWindowTop
        {
            get { return GetBool(SettingParameterName.ISWINDOWTOP); }
        }

        public bool IsAutoHideWindow
        {
            get { return GetBool(SettingParameterName.AUTOHIDEFORMS); }
        }

        /// <summary>
        /// 关闭主窗口时的操作
        /// </summary>
        public CloseMainAction CloseMainAction
        {
            get
            {
                CloseMainAction action;
                return Enum.TryParse(GetParameterValue(SettingParameterName.CLOSEMAINFORMACTION), true, out action)
                    ? action
                    : CloseMainAction.Default;
            }
        }

        /// <summary>
        /// 热键：阅读消息（默认 Ctrl+Alt+Z）
        /// </summary>
        public HotKeyValue HotKeyValueReadMessage
        {
            get
            {
                return GetHotKey(SettingParameterName.HOTKEYREADMESSAGE, HotKeyType.ReadMessage,
                    new HotKeyValue(true, false, true, System.Windows.Input.Key.Z));
            }
        }

        /// <summary>
        /// 热键：打开消息盒子（默认无）
        /// </summary>
        public HotKeyValue HotkeyOpenMessageBox
        {
            get
            {
                return GetHotKey(SettingParameterName.HOTKEYOPENMESSAGEBOX, HotKeyType.OpenMessageBox,
                    new HotKeyValue { IsNull = true });
            }
        }

        /// <summary>
        /// 热键：截屏（默认 Ctrl+Alt+A）
        /// </summary>
        public HotKeyValue HotKeyScreenShot
        {
            get
            {
                return GetHotKey(SettingParameterName.HOTKEYSCREENSHOT, HotKeyType.ScreenShot,
                    new HotKeyValue(true, false, true, System.Windows.Input.Key.A));
            }
        }

        private HotKeyValue GetHotKey(string parameterName, HotKeyType type, HotKeyValue defaultHotKey)
        {
            return new HotKeyValue(type, defaultHotKey) { KeyDb = GetParameterValue(parameterName) };
        }

        /// <summary>
        /// 保存设置：没有该参数时新增
        /// </summary>
        public void UpdateParameterValue(string parameterName, string parameterValue)
        {
            var dal = new usersettingDAL();
            if (!dal.Update(parameterName, parameterValue))
            {
                dal.Insert(new userSettingModel
                {
                    UserNo = UserProxy.Instance.CurrentUserNo,
                    ParameterName = parameterName,
                    ParameterValue = parameterValue
                });
            }
        }

        /// <summary>
        /// 读取设置，没有时为空
        /// </summary>
        public string GetParameterValue(string parameterName)
        {
            var model = new usersettingDAL().GetModel(parameterName);
            return model == null ? string.Empty : model.ParameterValue;
        }

        private bool GetBool(string parameterName)
        {
            bool value;
            return bool.TryParse(GetParameterValue(parameterName), out value) && value;
        }

        #endregion
    }

    /// <summary>
    /// 关闭主窗口时的操作
    /// </summary>
    public enum CloseMainAction
    {
        /// <summary>
        /// 未设置：询问
        /// </summary>
        Default = 0,
        /// <summary>
        /// 询问
        /// </summary>
        Prompt = 1,
        /// <summary>
        /// 退出
        /// </summary>
        Close = 2,
        /// <summary>
        /// 最小化
        /// </summary>
        Min = 3
    }
}
