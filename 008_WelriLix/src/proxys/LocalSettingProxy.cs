/*
 * Keeps one in-memory SystemSettingData that mirrors the Config section of a config.ini under
 * LoginUserHelper.AppDirectory, read and written through IniHelper. The constructor picks the
 * file. If it is missing, the base-directory copy is copied in. If it is present but its
 * ShowVersion differs from UpdateHelper.ShowVersion, only the base file's ShowVersion is carried
 * into it. Property getters return cached values, and the Save methods update the cache and write
 * the key only when the value changed. The PDCA and SCRPara properties skip the cache and go to
 * the file on every access.
 */
namespace WelriLix.proxys {
    
    
    public class LocalSettingProxy : WelriLix.core.IProxy, ILocalSetting {
        
        private WelriLix.PlainObject.XMPP.SystemSettingData sysSettingData;
        
        private WelriLix.Common.IniHelper iniHelper;
        
        private static LocalSettingProxy Thisobj;
        
        private const string previousVersionKey = "PreviousVersion";
        
        private const string innerVersionKey = "InnerVersion";
        
        private const string showVersionKey = "ShowVersion";
        
        private const string updatePort = "UpdatePort";
        
        private const string thirdServerKey = "ThirdServer";
        
        private const string lastLoginWayKey = "LastLoginWay";
        
        private const string isAutoStartKey = "IsAutoStart";
        
        private const string pdcaShowTipKey = "PDCAShowTip";

        private const string pdcaShowOnPlanTipKey = "PDCAOnPlanTip";

        private const string SCRParaKey = "SCRPara";
        
        /// <summary>
        /// Every key below is read and written in this single INI section.
        /// </summary>
        private string section = "Config";
        
        private string ipItemsKey = "IPItems";
        
        private string ipKey = "IP";
        
        private string portKey = "Port";
        
        private string serverDnsKey = "ServerDNS";
        
        private string cityKey = "City";
        
        private string userNameKey = "UserName";
        
        private string passwordKey = "PassWord";
        
        private string skinKey = "Skin";
        
        private string serverJidKey = "ServerJID";
        
        private string resouceKey = "Resource";
        
        private string serverTimeKey = "ServerTime";
        
        private LocalSettingProxy () {
            string path = string.Format ("{0}config.ini", LoginUserHelper.AppDirectory);
            string baseConfigPath = string.Format ("{0}config.ini", System.AppDomain.CurrentDomain.BaseDirectory);
            // On first run the per-user directory is created and the base config.ini is copied
            // into it, so reads never start from an empty user file.
            if ((System.IO.File.Exists (path) == false)) {
                WelriLix.Common.IoHelper.CreateDir (LoginUserHelper.AppDirectory);
                System.IO.File.Copy (baseConfigPath, path);
                this.iniHelper = new WelriLix.Common.IniHelper (path);
                this.GetSystemSettingData ();
            } else {
                // 程序目录存在配置文件
                this.iniHelper = new WelriLix.Common.IniHelper (path);
                this.GetSystemSettingData ();
                // The user file already carries the current ShowVersion, so nothing needs
                // updating.
                if ((this.ShowVersion == WelriLix.mvc.Common.Update.UpdateHelper.ShowVersion)) {
                    return;
                }
                // 配置文件不是最新的，更新到最新
                this.iniHelper = new WelriLix.Common.IniHelper (baseConfigPath);
                this.GetSystemSettingData ();
                string showVersion = this.ShowVersion;
                // Reopening the user file and reloading discards the base values again, so only
                // ShowVersion carries over.
                this.iniHelper = new WelriLix.Common.IniHelper (path);
                this.GetSystemSettingData ();
                // iniHelper points at the user file by now, so this setter writes the captured
                // ShowVersion there and not into the base file. Swapping this line with the two
                // above would write to the base file instead.
                this.ShowVersion = showVersion;
            }
        }
        
        public object Data {
            get {
                // Reloads from the file when no data has been cached yet.
                if ((this.sysSettingData == null)) {
                    this.GetSystemSettingData ();
                }
                return this.sysSettingData;
            }
        }

        public string Key {
            get {
                return "LocalSettingProxy";
            }
        }
        
        /// <summary>
        /// Creates the instance on the first call, which also picks and loads the config file;
        /// later calls return that same instance.
        /// </summary>
        public static LocalSettingProxy GetInstance () {
            if ((Thisobj == null)) {
                Thisobj = new LocalSettingProxy ();
            }
            return Thisobj;
        }
        
        /// <summary>
        /// Only re-points iniHelper to the AppDirectory file. Cached values stay as they were until
        /// GetSystemSettingData runs again.
        /// </summary>
        public void ChangeCofigFilePath () {
            string path = string.Format ("{0}config.ini", LoginUserHelper.AppDirectory);
            this.iniHelper = new WelriLix.Common.IniHelper (path);
        }
        
        /// <summary>
        /// Rebuilds the whole cache from the file. ThirdServer must be read before ReadIpItems,
        /// which moves it to the front of the list, and ServerDNS before ServerJID is composed from
        /// it. FilePort and FileAddress are not stored in the file, so a reload leaves them empty.
        /// </summary>
        public void GetSystemSettingData () {
            this.sysSettingData = new WelriLix.PlainObject.XMPP.SystemSettingData ();
            this.sysSettingData.ThirdServer = this.GetThirdServer ();
            this.sysSettingData.ServerIpAddressItems = this.ReadIpItems ();
            this.sysSettingData.ServerDNS = this.ReadValue (serverDnsKey);
            this.sysSettingData.City = this.ReadValue (cityKey);
            this.sysSettingData.UserName = this.ReadValue (userNameKey);
            this.sysSettingData.PassWord = this.ReadValue (passwordKey);
            this.sysSettingData.Skin = this.ReadValue (skinKey);
            this.sysSettingData.Resource = this.ReadValue (resouceKey);
            this.sysSettingData.ServerTime = this.ReadValue (serverTimeKey);
            this.sysSettingData.PreviousVersion = this.ReadValue (previousVersionKey);
            this.sysSettingData.InnerVersion = this.ReadValue (innerVersionKey);
            this.sysSettingData.ShowVersion = this.ReadValue (showVersionKey);
            // 防止由于人为原因 serverJID 后拼了级别
            string temp = this.ReadValue (serverJidKey);
            // Only the part before '@' is kept and the stored ServerDNS is appended. For example,
            // a stored "a@b" with ServerDNS "c" becomes "a@c".
            temp = temp.Split ('@') [0];
            this.sysSettingData.ServerJID = string.Format ("{0}@{1}", temp, this.sysSettingData.ServerDNS);
            this.sysSettingData.LastLoginWay = this.GetLastLoginWay ();
            this.sysSettingData.IsAutoLogin = this.GetIsAutoLogin ();
        }
        
        /// <summary>
        /// Matches the stored text against the LoginWay names without regard to case. No match,
        /// including an empty value, gives null.
        /// </summary>
        private WelriLix.PlainObject.Enum.LoginWay? GetLastLoginWay () {
            string str = this.ReadValue (lastLoginWayKey);
            foreach (var item in WelriLix.Common.Extend.EnumEx.GetValues<WelriLix.PlainObject.Enum.LoginWay> ()) {
                // jid,ip地址不区分大小写
                if ((string.Compare (item.ToString (), str, System.StringComparison.OrdinalIgnoreCase) == 0)) {
                    return item;
                }
            }
            return null;
        }
        
        private bool GetIsAutoLogin () {
            // The setter writes bool.ToString(), which is "True" or "False", and the lowercase
            // comparison accepts either.
            return (this.ReadValue (isAutoStartKey).Trim ().ToLower () == "true");
        }
        
        /// <summary>
        /// When ThirdServer is empty, it is built from the IP and Port keys, so IP "h" and Port "p"
        /// give "h:p". If either key is empty, the empty ThirdServer value is returned as read.
        /// </summary>
        private string GetThirdServer () {
            string thirdServer = this.ReadValue (thirdServerKey);
            if (string.IsNullOrEmpty (thirdServer)) {
                string ip = this.ReadValue (ipKey);
                string port = this.ReadValue (portKey);
                if (((string.IsNullOrEmpty (ip) == false)
                            && (string.IsNullOrEmpty (port) == false))) {
                    thirdServer = string.Format ("{0}:{1}", ip, port);
                }
            }
            return thirdServer;
        }
        
        /// <summary>
        /// Splits the comma list and moves ThirdServer to index 0, removing its first existing
        /// copy. For example, items "a,b,c" with ThirdServer "b" give [b, a, c].
        /// </summary>
        private System.Collections.Generic.List<string> ReadIpItems () {
            string items = this.ReadValue (ipItemsKey);
            System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string> ();
            if ((string.IsNullOrEmpty (items) == false)) {
                list = System.Linq.Enumerable.ToList (System.Text.RegularExpressions.Regex.Split (items, ","));
            }
            // 服务器给的ip移到列表最前面
            string ip = this.sysSettingData.ThirdServer;
            if ((string.IsNullOrEmpty (ip) == false)) {
                if (list.Contains (ip)) {
                    list.Remove (ip);
                }
                list.Insert (0, ip);
            }
            return list;
        }
        
        private string ReadValue (string key) {
			// Values are trimmed, so surrounding spaces in the file never reach the cache.
			string iniRV =  this.iniHelper.IniReadValue (this.section, key).Trim ();
			return  iniRV;
        }
        
        private void WriteValue (string key, string value) {
            this.iniHelper.IniWriteValue (this.section, key, value);
        }
        
        /// <summary>
        /// Does nothing for an unknown address. Otherwise it removes the address from the cached
        /// list and rewrites the key from at most its first 100 entries; the cached list itself is
        /// not shortened.
        /// </summary>
        public void RemoveAddressAndPort (string ipaddress) {
            string item = ipaddress;
            if ((this.sysSettingData.ServerIpAddressItems.Contains (item) == false)) {
                return;
            }
            this.sysSettingData.ServerIpAddressItems.Remove (item);
            System.Collections.Generic.List<string> list = System.Linq.Enumerable.ToList (this.sysSettingData.ServerIpAddressItems);
            int maxLength = 100;
            if ((list.Count > maxLength)) {
                list = list.GetRange (0, maxLength);
            }
            item = string.Join (",", list);
            this.WriteValue (ipItemsKey, item);
        }
        
        /// <summary>
        /// A new address goes to the front, and a known one keeps its position with nothing
        /// written. The file gets at most the first 100 entries, while the cache keeps all of them.
        /// </summary>
        public void SaveAddressAndPort (string ipaddress) {
            string item = ipaddress;
            if ((this.sysSettingData.ServerIpAddressItems.Contains (item) == false)) {
                this.sysSettingData.ServerIpAddressItems.Insert (0, item);
                System.Collections.Generic.List<string> list = System.Linq.Enumerable.ToList (this.sysSettingData.ServerIpAddressItems);
                int maxLength = 100;
                if ((list.Count > maxLength)) {
                    list = list.GetRange (0, maxLength);
                }
                item = string.Join (",", list);
                this.WriteValue (ipItemsKey, item);
            }
        }
        
        public void SaveThirdServer (string thirdServer) {
            // A single trailing backslash is dropped.
            if ((thirdServer.Length > 0) && (System.Linq.Enumerable.Last (thirdServer) == '\\')) {
                thirdServer = thirdServer.Substring (0, (thirdServer.Length - 1));
            }
            // An unchanged value writes nothing. A changed one updates the cache, writes the
            // ThirdServer key and adds the address to the front of the address list if it is new.
            if ((this.sysSettingData.ThirdServer != thirdServer)) {
                this.sysSettingData.ThirdServer = thirdServer;
                this.WriteValue (thirdServerKey, thirdServer);
                this.SaveAddressAndPort (thirdServer);
            }
        }
        
        /// <summary>
        /// This and the Save methods that follow write to the file only when the cached value
        /// differs, so repeated assignments of the same value leave the file alone.
        /// </summary>
        private void SaveResource (string resource) {
            if ((this.sysSettingData.Resource != resource)) {
                this.sysSettingData.Resource = resource;
                this.WriteValue (this.resouceKey, resource);
            }
        }
        
        private void SaveServerDns (string serverDns) {
            if ((this.sysSettingData.ServerDNS != serverDns)) {
                this.sysSettingData.ServerDNS = serverDns;
                this.WriteValue (this.serverDnsKey, serverDns);
            }
        }
        
        private void SaveCity (string city) {
            if ((this.sysSettingData.City != city)) {
                this.sysSettingData.City = city;
                this.WriteValue (this.cityKey, city);
            }
        }
        
        private void SaveUserName (string userName) {
            // Compares trimmed values and caches the trimmed name, but writes the value as given.
            // With "x" cached, " x " writes nothing, while " y " caches "y" and writes " y ".
            if ((this.sysSettingData.UserName.Trim () != userName.Trim ())) {
                this.sysSettingData.UserName = userName.Trim ();
                this.WriteValue (this.userNameKey, userName);
            }
        }
        
        private void SaveUserPassword (string password) {
            if ((this.sysSettingData.PassWord != password)) {
                this.sysSettingData.PassWord = password;
                this.WriteValue (this.passwordKey, password);
            }
        }
        
        private void SaveServerJID (string serverJid) {
            if ((this.sysSettingData.ServerJID != serverJid)) {
                this.sysSettingData.ServerJID = serverJid;
                this.WriteValue (this.serverJidKey, serverJid);
            }
        }
        
        private void SaveServerTime (string serverTime) {
            if ((this.sysSettingData.ServerTime != serverTime)) {
                this.sysSettingData.ServerTime = serverTime;
                this.WriteValue (this.serverTimeKey, serverTime);
            }
        }
        
        private void SaveSkin (string skin) {
            if ((this.sysSettingData.Skin != skin)) {
                this.sysSettingData.Skin = skin;
                this.WriteValue (this.skinKey, skin);
            }
        }
        
        private void SavePreviousVersion (string previousVersion) {
            if ((this.sysSettingData.PreviousVersion != previousVersion)) {
                this.sysSettingData.PreviousVersion = previousVersion;
                this.WriteValue (previousVersionKey, previousVersion);
            }
        }
        
        private void SaveShowVersion (string showVersion) {
            if ((this.sysSettingData.ShowVersion != showVersion)) {
                this.sysSettingData.ShowVersion = showVersion;
                this.WriteValue (showVersionKey, showVersion);
            }
        }
        
        private void SaveInnerVersion (string innerVersion) {
            if ((this.sysSettingData.InnerVersion != innerVersion)) {
                this.sysSettingData.InnerVersion = innerVersion;
                this.WriteValue (innerVersionKey, innerVersion);
            }
        }
        
        public string ThirdServer {
            get {
                return this.sysSettingData.ThirdServer;
            }
            set {
                this.SaveThirdServer (value);
            }
        }
        
        public string ShowVersion {
            get {
                return this.sysSettingData.ShowVersion;
            }
            set {
                this.SaveShowVersion (value);
            }
        }
        
        public string InnerVersion {
            get {
                return this.sysSettingData.InnerVersion;
            }
            set {
                this.SaveInnerVersion (value);
            }
        }
        
        public string PreviousVersion {
            get {
                return this.sysSettingData.PreviousVersion;
            }
            set {
                this.SavePreviousVersion (value);
            }
        }
        
        public string Resource {
            get {
                return this.sysSettingData.Resource.Trim ();
            }
        }
        
        public System.Collections.Generic.List<string> ServerIpAddressItems {
            get {
                return this.sysSettingData.ServerIpAddressItems;
            }
        }
        
        /// <summary>
        /// Port and address live only in memory. Before any assignment the getter gives "80", while
        /// assigning an empty value stores "9090".
        /// </summary>
        public string FileTranslatePort {
            get {
                if (string.IsNullOrEmpty (this.sysSettingData.FilePort)) {
                    return "80";
                }
                return this.sysSettingData.FilePort;
            }
            set {
                if (string.IsNullOrEmpty (value)) {
                    value = "9090";
                }
                this.sysSettingData.FilePort = value;
            }
        }
        
        public string FileTranslateAddress {
            get {
                return this.sysSettingData.FileAddress;
            }
            set {
                this.sysSettingData.FileAddress = value;
            }
        }
        
        public string ServerDNS {
            get {
                return this.sysSettingData.ServerDNS;
            }
            set {
                this.SaveServerDns (value);
            }
        }
        
        public string City {
            get {
                return this.sysSettingData.City;
            }
            set {
                this.SaveCity (value);
            }
        }
        
        public string LastLoginUserName {
            get {
                return this.sysSettingData.UserName;
            }
            set {
                this.SaveUserName (value);
            }
        }
        
        public bool IsAutoLogin {
            get {
                return this.sysSettingData.IsAutoLogin;
            }
            // Writes on every assignment, even when the value is unchanged.
            set {
                this.sysSettingData.IsAutoLogin = value;
                this.WriteValue (isAutoStartKey, value.ToString ());
            }
        }
        
        public WelriLix.PlainObject.Enum.LoginWay? LastLoginWay {
            get {
                return this.sysSettingData.LastLoginWay;
            }
            set {
                this.sysSettingData.LastLoginWay = value;
                // A null value is written as an empty string, which GetLastLoginWay reads back as
                // null.
                this.WriteValue (lastLoginWayKey, (!value.HasValue? string.Empty : value.ToString ()));
            }
        }

        /// <summary>
        /// These three properties read and write the file directly on each access, so they reflect
        /// file changes without a reload.
        /// </summary>
        public string PDCAShowTip
        {
            get
            {
                return ReadValue(pdcaShowTipKey);
            }
            set
            {
                WriteValue(pdcaShowTipKey, value);
            }
        }
        
        public string PDCAShowOnPlanTip
        {
            get
            {
                return ReadValue(pdcaShowOnPlanTipKey);
            }
            set
            {
                WriteValue(pdcaShowOnPlanTipKey, value);
            }
        }

        public string SCRPara
        {
            get
            {
                return ReadValue(SCRParaKey);
            }
            set
            {
                WriteValue(SCRParaKey, value);
            }
        }


        public string ServerJID {
            // Rebuilt from the current ServerDNS on each read, so changing ServerDNS changes the
            // returned JID even though the stored ServerJID stays the same.
            get {
                string serverJid = this.sysSettingData.ServerJID;
                serverJid = serverJid.Split ('@') [0];
                return string.Format ("{0}@{1}", serverJid, this.sysSettingData.ServerDNS);
            }
            set {
                this.SaveServerJID (value);
            }
        }
        
        public string ServerTime {
            get {
                return this.sysSettingData.ServerTime;
            }
            set {
                this.SaveServerTime (value);
            }
        }

        public WelriLix.core.IFacde facde
        {
            get;
            set;
        }
    }
}
