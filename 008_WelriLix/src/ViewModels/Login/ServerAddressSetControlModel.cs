/*
 * Keeps the list of login server addresses stored in addressConfig.xml and lets the user pick,
 * type, test and save one. Load sets the login way, then Init reads the file, lists entries newest
 * first and fills Address from the entry flagged as last login, falling back to setupConfig.xml
 * when that entry has no login rule. SaveSet cleans up the typed address, queries the server on a
 * background task, then on the synchronization context records the outcome in the file and in
 * AddressItems and raises ServerAddressSetCompleted. Every save except SetTodayCancelUpdate
 * rebuilds the whole file from the in-memory list through JSON, so that list and the
 * todayCancelUpdate value must be current before saving.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;

using System.Linq;

using System.Threading.Tasks;

namespace WelriLix.ViewModels.Login
{
    using GalaSoft.MvvmLight.Command;

    using Newtonsoft.Json;

    using System.Windows.Input;
    using System.Xml;

    using WelriLix.Common;

    using WelriLix.PlainObject;
    using WelriLix.PlainObject.Enum;
    using WelriLix.PlainObject.Login;
    using WelriLix.PlainObject.MvcModel;
    using WelriLix.Services;
    using WelriLix.ViewModels.Common;
    public class ServerAddressSetControlModel : CommonModelBase
    {
        /// <summary>
        /// Set by Init when the last-login entry has a login rule, and by a successful
        /// SaveServerAddressInfo; null until one of these happens, and GetCurrentAddressInfo
        /// returns it as is.
        /// </summary>
        private ServerAddressInfo _currentAddressInfo;

        private bool _CancelVisible;

        /// <summary>
        /// Used to prefill the input when no entry is flagged as last login; SaveSet rejects an
        /// input that, once trimmed, equals this prefix.
        /// </summary>
        private const string _defalutAddress = @"http://";

        private ObservableCollection<ServerAddressInfoModel> _addressItems;
       
        private string _address;

        /// <summary>
        /// Null when Load was given no login way; handed back unchanged with the completion event.
        /// </summary>
        private LoginWay? _loginWay;

        /// <summary>
        /// Sits under LoginUserHelper.AppDirectory, while setupConfig.xml is read from the
        /// application base directory.
        /// </summary>
        private string _configPath = Path.Combine(LoginUserHelper.AppDirectory, "addressConfig.xml");

        private ServerAddressInfoModel _selectAddress;

        /// <summary>
        /// Raw todayCancelUpdate text read from the config file, kept so that whole-file rewrites
        /// carry it over.
        /// </summary>
        private string _todayCancelUpdtae;

        /// <summary>
        /// Receives whether an address was set, plus the login way passed to Load.
        /// </summary>
        public event ServerAddressSetCompletedHandel ServerAddressSetCompleted;

        public string Address
        {
            get
            {
                return this._address;
            }

            set
            {
                this.Set<string>(()=>this.Address, ref this._address, value);
            }
        }

        public bool CancelVisible
        {
            get
            {
                return this._CancelVisible;
            }

            set
            {
                this.Set<bool>(()=>this.CancelVisible, ref this._CancelVisible, value);
            }
        }
        public ServerAddressInfoModel SelectAddress
        {
            get
            {
                return _selectAddress;
            }

            set
            {
                this.Set<ServerAddressInfoModel>(()=>this.SelectAddress, ref this._selectAddress, value);
            }
        }

        public ObservableCollection<ServerAddressInfoModel> AddressItems
        {
            get
            {
                return this._addressItems;
            }

            set
            {
                this.Set<ObservableCollection<ServerAddressInfoModel>>(()=>this.AddressItems, ref this._addressItems, value);
            }
        }


        public ICommand SaveSetCommand { get; set; }

        public ICommand CancelCommand { get; set; }


        public ICommand SearchAddressHintCommand { get; set; }

        public ICommand RemoveAddressCommand { get; set; }

        public ICommand ServerAddressSelectCommand { get; set; }

        protected override void Initialize()
        {
            base.Initialize();
            // Assigned to the field, so no property change is raised; Init and the save methods
            // fill this same instance, and bound views see the changes through collection
            // notifications.
            this._addressItems = new ObservableCollection<ServerAddressInfoModel>();
        }

        protected override void RegisterEvent()
        {
            base.RegisterEvent();
                
            this.SaveSetCommand = new RelayCommand(SaveSet);
            this.CancelCommand = new RelayCommand(Cancel);
          
            this.SearchAddressHintCommand = new RelayCommand(SearchAddressHint);
            // The clicked entry arrives as the command parameter.
            this.RemoveAddressCommand = new RelayCommand<ServerAddressInfoModel>(RemoveAddress);
            this.ServerAddressSelectCommand = new RelayCommand(ServerAddressSelect);
        }

        private void ServerAddressSelect()
        {
            // Does nothing when no entry is selected; otherwise copies that entry's address into
            // the input.
            var selectAddress = this._selectAddress;
            if (selectAddress == null)
            {
                return;
            }

            this.Address = selectAddress.AddressInfo.Address;
        }

        private void SearchAddressHint()
        {
        }

        private void Cancel()
        {
            // Reports completion with false, so the listener knows no new address was set.
            OnServerAddressSetCompleted(false);
        }

        public void Load(LoginWay? loginWay)
        {
            this._loginWay = loginWay;
            // The Cancel button is shown only when a login way was given.
            this.CancelVisible = loginWay.HasValue;
        }

        public bool Init()
        {
            var addressItems = this.GetServerAddressInfo();


            // Cleared before refilling, so calling Init more than once does not duplicate entries.
            this._addressItems.Clear();
            var lastInfo = this.GetLastAddressInfo(addressItems);

            // Ordered by LastSetTime, newest first; the entry flagged as last login is not
            // necessarily at the top.
            foreach (var item in addressItems.OrderByDescending(m => m.LastSetTime))
            {
                this._addressItems.Add(new ServerAddressInfoModel(item));
            }

            this.Address = lastInfo == null ? _defalutAddress : lastInfo.Address;

            // Only checks that the last-login entry exists and has a LoginRule; the server is not
            // contacted. On failure the prefilled text is replaced by the setupConfig value, which
            // can be null or empty.
            var isValid = this.CheckLastAddressValid(lastInfo);

            if (isValid)
            {
                this._currentAddressInfo = lastInfo;
                return isValid;
            }

            //根据 指定的 SetUpConfig 来路径
            this.Address = GetServiceAddressFromSetupConfig();

            return isValid;
        }

        /// <summary>
        /// 根据安装包SetupConfig文件配置，获取客户端配置的连接地址
        /// 如果返回值不为空，请设置文本框值为该值
        /// </summary>
        /// <returns></returns>
        private string GetServiceAddressFromSetupConfig()
        {
            // Returns null when the file or its configuration root is missing or reading fails.
            // Returns an empty string when the serviceAddress node is missing, blank, or still
            // holds the literal placeholder. Otherwise returns the node's text untouched.
            try
            {
                String filePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "setupConfig.xml");

                //如果指定文件不存在则退出
                if (!File.Exists(filePath))
                {
                    return null;
                }

                XmlDocument xd = new XmlDocument();
                // With no resolver, Load fetches no external resources referenced by the document.
                xd.XmlResolver = null;
                xd.Load(filePath);

                XmlNode configuration = xd.SelectSingleNode("configuration");
                //如果xml文件中没有找到根节点则退出
                if (configuration == null)
                {
                    return null;
                }

                //如果没有找到此节点则退出
                XmlNode serviceAddress_node = configuration.SelectSingleNode("serviceAddress");

                string serviceAddress = serviceAddress_node?.InnerText;
                if (String.IsNullOrWhiteSpace(serviceAddress))
                {
                    //如果serviceAddress的值为空则返回空字符串。
                    return String.Empty;
                }
                else if (serviceAddress == "%serviceAddress%")
                {
                    //如果serviceAddress的值未初始化的占位符则返回空字符串。
                    return String.Empty;
                }
                else
                {
                    //否则返回serviceAddress的值。
                    return serviceAddress;
                }
            }
            catch (Exception e)
            {
                LogHelper.Error("通过安装包配置文件获取服务器地址失败", e);
                return null;
            }
        }

        private bool CheckLastAddressValid(ServerAddressInfo lastInfo)
        {
            // A stored entry counts as usable only when it carries a login rule.
            if (lastInfo == null || lastInfo.LoginRule == null)
            {
                return false;
            }

            return true;
        }

        private JsonCompanyCodeInfo GetCompanyCodeInfo(string address)
        {
            // Points DataService.Instance at the given address before asking it for company code
            // info. Callers treat a null result, or one missing CompanyCodeInfo or LoginRule, as a
            // failed connection.
            var dataService = DataService.Instance;
            dataService.Init(address);
            var info = dataService.GetCompanyCodeInfo();
            return info;
        }

        public ServerAddressInfo GetCurrentAddressInfo()
        {
            return this._currentAddressInfo;
        }


        private ServerAddressInfo GetLastAddressInfo(IEnumerable<ServerAddressInfo> items)
        {
            // Returns the first entry flagged IsLastLogin, or null when the list is null, empty or
            // has no flagged entry.
            if (items == null || !items.Any())
            {
                return null;
            }

            return items.FirstOrDefault(m => m.IsLastLogin);
        }

        private List<ServerAddressInfo> GetServerAddressInfo()
        {
            List<ServerAddressInfo> result=null;
            try
            {
                if (File.Exists(_configPath))
                {
                    var doc = new XmlDocument();
                    doc.XmlResolver = null;
                    doc.Load(this._configPath);
                    // The XML is turned into JSON and deserialized into XmlRootInfo, so the
                    // element layout must match that type's JSON shape.
                    var xmlRootInfo=JsonConvert.DeserializeObject<XmlRootInfo>(JsonConvert.SerializeXmlNode(doc));
                    result = xmlRootInfo.Root.Address;
                    this._todayCancelUpdtae = xmlRootInfo.Root.TodayCancelUpdate;
                }
                else
                {
                    LogHelper.WriteLog("服务器地址配置文件不存在：" + _configPath);
                }
            }
            catch (Exception ex)
            {
                // A missing file or any read failure yields an empty list and leaves
                // _todayCancelUpdtae as it was; the method never returns null.
                LogHelper.WriteLog(this.GetType(), "获取服务器地址信息失败" + ex);
            }
            result = result ?? new List<ServerAddressInfo>();
            return result;
        }

        public string GetTodayCancelUpdtae()
        {
            return this._todayCancelUpdtae;
        }

        public bool SetTodayCancelUpdate(string vdata)
        {
            if (string.IsNullOrEmpty(vdata))
                return false;
            // The in-memory value changes before the file is written, so it stays updated even
            // when saving fails and false is returned.
            this._todayCancelUpdtae = vdata;
            try
            {
                var doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(this._configPath);
                // Only the existing root/todayCancelUpdate node is edited in place; a missing file
                // or node throws and ends in false.
                var tocv=(XmlElement)doc.SelectSingleNode("root/todayCancelUpdate");
                tocv.InnerText = vdata;
                doc.Save(this._configPath);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private void SaveSet()
        {
            // Checked before UpdateAddress runs, so the comparison uses the text as typed, trimmed
            // only.
            if (string.IsNullOrWhiteSpace(this._address) || this._address.Trim() == _defalutAddress)
            {
                this.ShowErrorHint("请输入登录地址");
                return;
            }

            this.UpdateAddress();
            // Captured after normalization, so the background task and the saved entry use the
            // cleaned-up address.
            var address = this._address;

            this.ClearErrorHint();

            this.LoadingText = "正在获取配置...";
            this.IsShowLoading = true;

            // The server query runs off the UI thread; results are applied back through
            // SyncContextPost.
            Task.Factory.StartNew(() =>
            {
                var info = this.GetCompanyCodeInfo(address);

                // A snapshot of the stored entries, taken before the server answer is handled.
                var addressInfos = this._addressItems.Select(m => m.AddressInfo).ToList();

                this.SyncContextPost(() =>
                {
                    // A failed connection still records a new address in the file and the list,
                    // unflagged and with no rule, but the dialog stays open.
                    if (info == null || info.CompanyCodeInfo == null || info.CompanyCodeInfo.LoginRule == null)
                    {
                        this.IsShowLoading = false;
                        this.ShowErrorHint("连接失败，请检查登录地址是否正确");

                        this.SaveServerAddressInfo(address, null, addressInfos, false);
                        return;
                    }

                    this.SaveServerAddressInfo(address, info.CompanyCodeInfo.LoginRule, addressInfos, true);

                   
                    this.IsShowLoading = false;
                    // Completion is raised only after the entry is saved and flagged as current.
                    this.OnServerAddressSetCompleted(true);
                });
            });
        }

        private void UpdateAddress()
        {
            if (string.IsNullOrWhiteSpace(this._address))
            {
                return;
            }

            var address = this._address;
            address = address.Trim().ToLower().Replace("：", ":");

            this.Address = address;
        }
        /// <summary>
        /// fast refresh config
        /// </summary>
        /// <param name="address"></param>
        public void RefreshLoginRuleBack(string address)
        { 
             if(string.IsNullOrEmpty(address))
                 return;
            // Runs in the background and only updates the login rule of an address already stored;
            // failures are just logged, and no flags, list entries or events change.
            Task.Factory.StartNew(() =>
            {
                var info = this.GetCompanyCodeInfo(address);

                if (info == null || info.CompanyCodeInfo == null || info.CompanyCodeInfo.LoginRule == null)
                {
                    LogHelper.WriteLog(this.GetType(), "后台下载配置信息失败");
                    return;
                }

                var addressInfos = this._addressItems.Select(m => m.AddressInfo).ToList();
                this.UpdateServerAddressInfo(address, info.CompanyCodeInfo.LoginRule, addressInfos);
            });
        }
        /// <summary>
        /// fast save
        /// </summary>
        /// <param name="address"></param>
        /// <param name="loginRule"></param>
        /// <param name="addressInfos"></param>
        private void UpdateServerAddressInfo(string address, LoginRule loginRule, List<ServerAddressInfo> addressInfos)
        {
            // Exact, case-sensitive match, so the address must be passed in the same form it was
            // stored in; unknown addresses are ignored.
            var addressInfo = addressInfos.FirstOrDefault(m => m.Address == address);
            if (addressInfo == null)
            {
                return;
            }

            addressInfo.LoginRule = loginRule;
            
                // Rewrites the whole file from the given list, writing the todayCancelUpdate value
                // as currently held.
                var json = JsonConvert.SerializeObject(new XmlRootInfo { Root = new XmlAddressInfo { Address = addressInfos,TodayCancelUpdate = this._todayCancelUpdtae} });
                var doc = JsonConvert.DeserializeXmlNode(json);
                doc.Save(this._configPath);
         
        }

        public  void SaveServerAddressInfo()
        {
            // Does nothing when there is no current address or when that address is already
            // stored; otherwise saves it as a successful login.
            var info = this.GetCurrentAddressInfo();
            if (info == null)
            {
                return;
            }

            var addressInfos = this._addressItems.Select(m => m.AddressInfo).ToList();

            if (addressInfos.Exists(m => m.Address == info.Address))
            {
                return;
            }
             
            this.SaveServerAddressInfo(info.Address, info.LoginRule, addressInfos, true);
        }

        /// <summary>
        /// 将配置文件存入字符串XML配置文件中
        /// </summary>
        /// <param name="address"></param>
        /// <param name="loginRule"></param>
        /// <param name="addressInfos"></param>
        /// <param name="isSuccess"></param>
        private void SaveServerAddressInfo(string address, LoginRule loginRule, List<ServerAddressInfo> addressInfos, bool isSuccess)
        {
            try
            {
                // A copy of the list, so inserting a new entry does not change the caller's list;
                // the entries themselves are the same objects.
                var addressInfosOther = addressInfos.ToList();
                var addressInfo = addressInfosOther.FirstOrDefault(m => m.Address == address);
                var model = this.AddressItems.FirstOrDefault(m => m.AddressInfo.Address == address);
                // On success, every entry loses the last-login flag and this one gets the flag,
                // the current time and the rule, being inserted first if new. On failure only a
                // new address is added; an existing one is left untouched.
                if (isSuccess)
                {
                    foreach (var item in addressInfosOther)
                    {
                        item.IsLastLogin = false;
                    }

                    if (addressInfo == null)
                    {
                        addressInfo = new ServerAddressInfo { Address = address };
                        addressInfosOther.Insert(0, addressInfo);
                    }
                    addressInfo.IsLastLogin = true;
                    addressInfo.LastSetTime = DateTime.Now;
                    addressInfo.LoginRule = loginRule;

                    this._currentAddressInfo = addressInfo;
                }
                else if (addressInfo == null)
                {
                    addressInfo = new ServerAddressInfo { Address = address, IsLastLogin = false };
                    addressInfosOther.Insert(0, addressInfo);

                    addressInfo.LastSetTime = DateTime.Now;
                    addressInfo.LoginRule = loginRule;
                }

                {
                    // "0,0,0" is written when no todayCancelUpdate value was read.
                    var json = JsonConvert.SerializeObject(new XmlRootInfo { Root = new XmlAddressInfo { Address = addressInfosOther, TodayCancelUpdate = this._todayCancelUpdtae ?? "0,0,0" } });
                    var doc = JsonConvert.DeserializeXmlNode(json);
                    doc.Save(this._configPath);
                }


                // Mirrors the outcome onto the view models found before saving: on success this
                // entry alone becomes current, added at the top if missing. On failure a missing
                // entry is added at the top as not current.
                if (isSuccess)
                {
                    foreach (var item in this._addressItems)
                    {
                        item.IsCurrent = false;
                    }

                    if (model == null)
                    {
                        model = new ServerAddressInfoModel(addressInfo);
                        this._addressItems.Insert(0, model);
                    }


                    model.IsCurrent = true;
                }
                else if (model == null)
                {
                    model = new ServerAddressInfoModel(addressInfo);
                    model.IsCurrent = false;
                    this._addressItems.Insert(0, model);
                }

            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(this.GetType(), "保存服务器配置文件失败" + ex);
            }
        }



        private void OnServerAddressSetCompleted(bool isSet)
        {
            // With no subscribers nothing is posted; otherwise the event is raised on the
            // synchronization context.
            if (this.ServerAddressSetCompleted == null)
            {
                return;
            }

            this.SyncContextPost(() =>
            {
                this.ServerAddressSetCompleted.Invoke(isSet, this._loginWay);
            });
        }


        private void RemoveAddress(ServerAddressInfoModel model)
        {
            // The file is rebuilt from the entries that remain, even when the given model was not
            // in the list.
            this._addressItems.Remove(model);

            var addressInfos = this._addressItems.Select(m => m.AddressInfo).ToList();



            var json = JsonConvert.SerializeObject(new XmlRootInfo { Root = new XmlAddressInfo { Address = addressInfos ,TodayCancelUpdate = this._todayCancelUpdtae} });
            var doc = JsonConvert.DeserializeXmlNode(json);
            doc.Save(this._configPath);
        }

    }
}
