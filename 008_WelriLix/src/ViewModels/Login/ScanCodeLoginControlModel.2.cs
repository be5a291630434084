/*
 * Drives a QR-code login screen. StartLoading cancels any earlier run, creates a new
 * CancellationTokenSource in _loadToken and starts LoadScanCode on a background task. LoadScanCode
 * fetches a code from DataService, shows it, then polls the scan result once a second and hands
 * each result to ScanCodeResult. ScanCodeResult can start the login with the returned tokens, show
 * the scanning user's name and avatar, restart with a fresh code, keep waiting, or stop with an
 * error. _loadToken is the shared stop signal: StartLogin, ChangeLoginWay and UpdateServerAddress
 * cancel it, and the loop checks it around every blocking call.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using WelriLix.Common;
using WelriLix.Common.Common;
using WelriLix.Common.Http;
using WelriLix.Common.QR;
using WelriLix.PlainObject.Common;
using WelriLix.PlainObject.Enum;
using WelriLix.PlainObject.Login;
using WelriLix.PlainObject.MvcModel;
using WelriLix.Services;

namespace WelriLix.ViewModels.Login
{
    /// <summary>
    /// 扫码登录视图模型
    /// </summary>
    public class ScanCodeLoginControlModel : LoginTypeBaseModel
    {
        private System.Windows.Media.ImageSource _scanCodeImg;
        private ScanCodeStatus _status;
        private string _showName;
        private System.Windows.Media.Imaging.BitmapFrame _userHead;
        /// <summary>
        /// Name of the user whose avatar is shown or being downloaded; null means no avatar is
        /// tracked, so the next LoadUserHead call with a URL downloads again.
        /// </summary>
        private string _userHeadId;
        private System.Windows.Media.Imaging.BitmapFrame _errorImg;
        /// <summary>
        /// Cancellation source of the current load-and-poll run; StartLoading replaces it, while
        /// each LoadScanCode run keeps the instance it started with.
        /// </summary>
        private CancellationTokenSource _loadToken;

        /// <summary>
        /// 错误加载图标
        /// </summary>
        public System.Windows.Media.Imaging.BitmapFrame ErrorImg
        {
            get => _errorImg;
            set => Set(() => ErrorImg, ref _errorImg, value);
        }

        /// <summary>
        /// 用户头像
        /// </summary>
        public System.Windows.Media.Imaging.BitmapFrame UserHead
        {
            get => _userHead;
            set => Set(() => UserHead, ref _userHead, value);
        }

        /// <summary>
        /// 用户名称
        /// </summary>
        public string ShowName
        {
            get => _showName;
            set => Set(() => ShowName, ref _showName, value);
        }

        /// <summary>
        /// 当前扫码状态
        /// </summary>
        public ScanCodeStatus Status
        {
            get => _status;
            // Set from the background polling task as well as from the UI thread; the base Set
            // raises the change notification the view binds to.
            set => Set(() => Status, ref _status, value);
        }
        
        /// <summary>
        /// 二维码
        /// </summary>
        public System.Windows.Media.ImageSource ScanCodeImg
        {
            get => _scanCodeImg;
            set => Set(() => ScanCodeImg, ref _scanCodeImg, value);
        }
        
        /// <summary>
        /// 打开手机版
        /// </summary>
        public ICommand OpenPhoneMessengerCommand { get; set; }
        
        /// <summary>
        /// 刷新二维码
        /// </summary>
        public ICommand RefreshScanCodeCommand { get; set; }

        /// <summary>
        /// 页面点击事件
        /// </summary>
        protected override void RegisterEvent()
        {
            base.RegisterEvent();
            // Both commands are created after the base registration, so the view's bindings pick
            // them up together with the inherited ones.
            OpenPhoneMessengerCommand = new RelayCommand(OpenPhoneMessenger);
            RefreshScanCodeCommand = new RelayCommand(RefreshScanCode);
        }

        /// <summary>
        /// 设置是否能变更登录方式标识
        /// </summary>
        /// <param name="loginRule"></param>
        protected override void SetCanChangeLoginWay(LoginRule loginRule)
        {
            // The scan-code screen offers another login way only when account or SMS login is
            // allowed; the rule argument does not enter the result.
            CanChangeLoginWay = CanAccountLogin || CanSmsLogin;
        }

        /// <summary>
        /// 获取登录方式
        /// </summary>
        /// <returns></returns>
        public override LoginWay GetLoginWay()
        {
            return LoginWay.ScanCode;
        }

        /// <summary>
        /// 获取页面类型
        /// </summary>
        /// <returns></returns>
        public override LoginPageType GetPageType()
        {
            return LoginPageType.ScanCode;
        }

        /// <summary>
        /// 打开手机版
        /// </summary>
        private void OpenPhoneMessenger()
        {
            // Builds the download page address from the current server URL and lets the shell open
            // it with its default handler.
            System.Diagnostics.Process.Start( GetFileURL.GetDownloadSoftwareUrl(DataService.Instance.ServerUrl));
        }
        
        /// <summary>
        /// 执行加载成功后操作
        /// </summary>
        /// <param name="isAutoStart"></param>
        public override void Load(bool isAutoStart)
        {
            base.Load(isAutoStart);
            //检查更新
            CheckUpdate(false);
        }

        /// <summary>
        /// 开始加载模块
        /// </summary>
        private void StartLoading()
        {
            ClearErrorHint();
            Status = ScanCodeStatus.Loading;
            IsShowLoading = true;
            LoadingText = "加载中...";
            // The old source is cancelled before a new one is assigned, so a running poll loop
            // exits at its next check instead of running alongside the new one.
            _loadToken?.Cancel();
            _loadToken = new CancellationTokenSource();
            
            // Passing the token lets the task scheduler skip LoadScanCode entirely if this run is
            // cancelled before the task starts.
            Task.Factory.StartNew(LoadScanCode, _loadToken.Token);
        }

        /// <summary>
        /// 获取扫码结果信息
        /// </summary>
        /// <param name="resultInfo"></param>
        private void ScanCodeResult(JsonScanCodeResultInfo resultInfo, CancellationTokenSource cancelToken, string token, string longToken)
        {
            // Server codes map to actions: 200 logs in, 202 means scanned but not yet confirmed,
            // 203 and 205 fetch a new code, 201 keeps polling, and any other value ends the run
            // with an error.
            switch (resultInfo.Status)
            {
                case 200:
                    // StartLogin cancels _loadToken, which is this loop's source unless a newer
                    // run has replaced it, so polling ends after this result.
                    StartLogin(resultInfo, token, longToken);
                    break;
                case 202:
                    // A 202 result arrives again on every poll while the user has not confirmed;
                    // LoadUserHead skips the download when the name has not changed.
                    SetUserShowInfo(resultInfo.Result);
                    break;
                case 203://二维码失效-自动刷新 挂机太久
                case 205://登录失败-自动刷新
                    // Runs on the polling thread: StartLoading cancels the current source and
                    // starts a new task, and this loop returns at the top of its next iteration.
                    // For example, a 203 on the tenth poll ends that loop and shows a new code.
                    StartLoading();
                    break;
                case 201:
                    //继续验证扫中状态
                    break;
                default:
                    Status = ScanCodeStatus.ShowError;
                    // Cancels the loop's own source rather than _loadToken, so this loop stops
                    // even if the field already holds a newer source.
                    cancelToken.Cancel();
                    break;
            }
        }

        /// <summary>
        /// 加载异常
        /// </summary>
        private void LoadingError()
        {
            Status = ScanCodeStatus.Error;
            ShowErrorHint("二维码加载失败，请点击刷新");
            // Passes the fixed data string to ShowScanCode so the code area shows an image built
            // from it instead of the stale code.
            ShowScanCode("data:image/png;base64,iVBORw0KGgoAAAANSUhEUgAAAQQAAAEEAQAAAADmc3enAAABw0lEQVR42u2ZwY6DMAxEnROfwZ8W8qd8Qo+c8HrGLsq2lfY82iBUoeRdrInHdmr+x/O0SUxiEv+WuAzP5sdjOTb3fq7dDywtggS+uH2ue6CnJXpJEoe9liLOR0ZuwakSWDJES1qbCNlCv4h5D27RJXgKsQHlAr2+n1MFgu4QWTS+X/xDgajntBaycY+affq6AHExi8zWHh7HbRg3vFuQQP6s/eUInTGHQYwVSIawNWTbPFcjo+LbPX/1CPh1eAErUMhmt0EIEiuhqkCpGb1bkKAXQD/PRgccnUKPiI12hkMgvKyjGXB3QSJ6ArYFDS9yCa59jhVIidjZ5fTspLlyvUWrQni6tqcjZANakesRWXIq7AdSqxoFQSJaNHo3jdshoW1jBdIhLvgaimi69j12jr6uQ/AIWk04mVftrctRIRa6NsPr7HVQh0Z3UCJobYyZdzRs4MaMkiJ2Btxoc1vNCeOEI0Pkkz2ol2vfkBhxT9FQKz0Cg/THzaYEwduNrWwiJMwJ4WiSxOsGjdcBdQqzpsoS1RywrO6/lVMjaiq4Z+kmSVSj03MwYF7xgkCQSHdgBUrZkFrv91IaxPxvbRKTmMQn8QO5/KniY36V4QAAAABJRU5ErkJggg==");
        }
        
        /// <summary>
        /// 根据扫码结果设置页面的展示信息
        /// </summary>
        /// <param name="info"></param>
        private void SetUserShowInfo(ScanCodeResultInfo info)
        {
            Status = ScanCodeStatus.ConfirmUser;
            //修复人员切换时可能出现名称问题
            ShowName = info?.Name;
            // The name doubles as the key LoadUserHead uses to tell whether the avatar already
            // belongs to this user.
            LoadUserHead(info?.Avatar,info?.Name);
        }
        
        /// <summary>
        /// 开始登录
        /// </summary>
        /// <param name="info"></param>
        /// <param name="token"></param>
        /// <param name="longToken"></param>
        private void StartLogin(JsonScanCodeResultInfo info,string token,string longToken)
        {
            //登录操作
            _loadToken?.Cancel();
            // The flag and both tokens are inherited state. They must be set before LoginOpenfire
            // runs, because the login continues from them.
            _isCancelLogin = false;//执行新一次登录 前状态初始化
            _token = token;
            _longToken = longToken;
            // ShowName holds whatever the last 202 result set; if no 202 came before the 200, it
            // is null or left over from an earlier run.
            AlterLogWriteAddress(ShowName);
            //完成登录
            ShowLoginingText("正在登录请稍候...", true);
            //登陆openfire
            LoginOpenfire();
        }

        /// <summary>
        /// 刷新二维码点击
        /// </summary>
        private void RefreshScanCode()
        {
            StartLoading();
        }
        
        /// <summary>
        /// 展示二维码
        /// </summary>
        /// <param name="codeInfo"></param>
        private void ShowScanCode(string codeInfo)
        {
            // Called from the polling thread; BeginInvoke builds the image on the UI thread
            // without making the poll loop wait for it.
            Application.Current.Dispatcher.BeginInvoke(new System.Action(()=> {
                ScanCodeImg = QRCodeHelper.CreateQR(codeInfo, 50);
            }));
        }

        /// <summary>
        /// 获取有效的Base64字符串
        /// </summary>
        /// <param name="str">内部可能包含数据类型头的完整Base64字符串</param>
        /// <returns></returns>
        private string GetValidBase64Str(string str)
        {
            // The lazy .*? stops at the first ";base64,", Singleline lets the data group span line
            // breaks, and IgnoreCase also accepts an upper-case prefix.
            const string regexStr = "^data:image/.*?;base64,(?<dataStr>.*)";
            var match = System.Text.RegularExpressions.Regex.Match(str, regexStr, System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline);
            if (match.Success)
            {
                // For "data:image/png;base64,AAAA" this returns "AAAA".
                return match.Groups["dataStr"].Value;
            }

            // Input without a data-URI prefix is returned unchanged, on the assumption it is
            // already plain Base64.
            return str;
        }
        
        /// <summary>
        /// 重写切换登录方式方法
        /// </summary>
        /// <param name="loginWay"></param>
        protected override void ChangeLoginWay(LoginWay loginWay)
        {
            _loadToken?.Cancel(); //关闭当前线程
            // The cancel comes first, so polling for this screen has stopped before the base
            // switches the view.
            base.ChangeLoginWay(loginWay);
        }

        /// <summary>
        /// 更新服务器地址处理
        /// </summary>
        protected override void UpdateServerAddress()
        {
            base.UpdateServerAddress();
            // The loop polling the old server stops; a new run starts only when StartLoading is
            // called again.
            _loadToken?.Cancel();
        }

        /// <summary>
        /// 连接 openfire
        /// </summary>
        protected override void ConnectOpenfire()
        {
            // For this screen, connecting means showing a QR code; the actual Openfire login
            // starts later from StartLogin once the scan succeeds.
            StartLoading();//开始二维码加载
        }

        /// <summary>
        /// 保存登录信息到本地
        /// </summary>
        /// <returns>是否保存成功</returns>
        public override bool SaveLoginInfo()
        {
            //扫码登录保存的账号相关的信息
            return base.SaveLoginInfo();
        }
        
        /// <summary>
        /// 获取头像
        /// </summary>
        /// <param name="imgUrl"></param>
        private async void LoadUserHead(string imgUrl,string uName)
        {
            // Without a URL the default avatar is shown and the id is cleared, so a later result
            // with a URL for the same user still triggers a download.
            if (string.IsNullOrEmpty(imgUrl))
            {
                SetDefaultUserHead();
                _userHeadId = null;
                return;
            }

            // Deduplication is by name, not URL: repeated 202 polls for the same user return here,
            // and a changed URL under the same name is not reloaded.
            if(!string.IsNullOrEmpty(_userHeadId)&&_userHeadId.Equals(uName))
                return;

            // The old avatar is cleared and the id is set before the await, so polls that arrive
            // during the download are skipped by the check above.
            UserHead = null;
            _userHeadId = uName;
            await DownloadUserHead(imgUrl);
        }

        /// <summary>
        /// 尝试下载并设置为用户头像
        /// </summary>
        /// <param name="imgUrl"></param>
        /// <returns></returns>
        private async Task<bool> DownloadUserHead(string imgUrl)
        {
            // Creates an empty file under the user's temp folder and returns its path; the
            // download writes into it.
            var tempFilePath = Path.GetTempFileName();

            var downloaded = await HttpHelper.DownloadFile(imgUrl, tempFilePath);
            if (downloaded)
            {
                try
                {
                    // Invoke is synchronous, so an exception from reading or converting the file
                    // reaches the catch below, and true is returned only after UserHead is set.
                    Application.Current.Dispatcher.Invoke(new System.Action(() =>
                    {
                        var imagefffff = ImageConvert.GetBitmap(tempFilePath);
                        var bitmapFrame =
                            System.Windows.Media.Imaging.BitmapFrame.Create(
                                ImageConvert.BitmapToBitmapSource(imagefffff));
                        UserHead = bitmapFrame;
                    }));
                    return true;
                }
                catch (Exception e)
                {
                    LogHelper.Error(e);

                }
            }
            //人为将_userHeadId置空来执行加载默认头像
            _userHeadId = null;
            SetDefaultUserHead();
            // Returns the download flag, so a download that worked but could not be converted
            // still yields true.
            return downloaded;
        }

        /// <summary>
        /// 设置用户头像为默认头像
        /// </summary>
        private void SetDefaultUserHead()
        {
            string base64Img = "data:image/png;base64,iVBORw0KGgoAAAANSUhEUgAAAIIAAACCCAYAAACKAxD9AAAAGXRFWHRTb2Z0d2FyZQBBZG9iZSBJbWFnZVJlYWR5ccllPAAAA1lpVFh0WE1MOmNvbS5hZG9iZS54bXAAAAAAADw/eHBhY2tldCBiZWdpbj0i77u/IiBpZD0iVzVNME1wQ2VoaUh6cmVTek5UY3prYzlkIj8+IDx4OnhtcG1ldGEgeG1sbnM6eD0iYWRvYmU6bnM6bWV0YS8iIHg6eG1wdGs9IkFkb2JlIFhNUCBDb3JlIDUuNS1jMDE0IDc5LjE1MTQ4MSwgMjAxMy8wMy8xMy0xMjowOToxNSAgICAgICAgIj4gPHJkZjpSREYgeG1sbnM6cmRmPSJodHRwOi8vd3d3LnczLm9yZy8xOTk5LzAyLzIyLXJkZi1zeW50YXgtbnMjIj4gPHJkZjpEZXNjcmlwdGlvbiByZGY6YWJvdXQ9IiIgeG1sbnM6eG1wTU09Imh0dHA6Ly9ucy5hZG9iZS5jb20veGFwLzEuMC9tbS8iIHhtbG5zOnN0UmVmPSJodHRwOi8vbnMuYWRvYmUuY29tL3hhcC8xLjAvc1R5cGUvUmVzb3VyY2VSZWYjIiB4bWxuczp4bXA9Imh0dHA6Ly9ucy5hZG9iZS5jb20veGFwLzEuMC8iIHhtcE1NOk9yaWdpbmFsRG9jdW1lbnRJRD0iNEEzQTJGQjc2MDREREE1MTVFQ0VCODAyMDUyNDhDNEQiIHhtcE1NOkRvY3VtZW50SUQ9InhtcC5kaWQ6RENBQTNGMjU0OUQwMTFFN0EzRkU4MTgwNTI4OEQwMEIiIHhtcE1NOkluc3RhbmNlSUQ9InhtcC5paWQ6RENBQTNGMjQ0OUQwMTFFN0EzRkU4MTgwNTI4OEQwMEIiIHhtcDpDcmVhdG9yVG9vbD0iQWRvYmUgUGhvdG9zaG9wIENDIChXaW5kb3dzKSI+IDx4bXBNTTpEZXJpdmVkRnJvbSBzdFJlZjppbnN0YW5jZUlEPSJ4bXAuaWlkOjllN2IwYjUxLTFlOTctNzI0OC1iZGEwLTI5YTNmNDU4MjIzNCIgc3RSZWY6ZG9jdW1lbnRJRD0iNEEzQTJGQjc2MDREREE1MTVFQ0VCODAyMDUyNDhDNEQiLz4gPC9yZGY6RGVzY3JpcHRpb24+IDwvcmRmOlJERj4gPC94OnhtcG1ldGE+IDw/eHBhY2tldCBlbmQ9InIiPz6bP3zHAAAO/klEQVR42uxde5DbVRU+yb6STbKPZttuS7fdlldLwSKFMrQFZ1AetS3O4LOOigqIDxzFEf1D+U//UWZgwBdKZQS1DgIyQgsMIAhIKbalPLpbLWy33QLbZpN9JNkkm03W8/1yg+k2m83jl+Se9Pd1Puhjd3PvOd+999x7z73X1hscpRqEnbmUuYK5jNnN7GLOZXoVHcx6pkd9T5A5yYwy/Yo+5gCzn9nH7GUeYiZrzWD1NVKPxcxLmWuZFzLPYboL/BmejN8vyPF1IWYPczdzJ/MF5hHpBrQJ7RHg5I8yr1bsrnJ50GM8qfisEoslhDLBxdzM/DRzA9OpaTkjShAPMh9jhi0hmAN09TcyP8dsEdbQEHdsY/5ODSWWEIqIXT7F/D5zdY3EMXuYtzMfUkGpdtG1Tmhk3sx8W7WkWhEBqbpsU3VDHZssIWTvAb6mjHQ3cwnVLpaoOh5Uda63hJACov7Xmfeouf6pgi5V59eVDU5ZIWDKt535hJr3n6o4R9lgezWnwfYqfeZ3mW8yP04W0oAt3lK2sde6EKD4F5l3UOErf6cCXMo2sNGyWhXCF9R4uNby96yAjV5jfrGWhIBpEhZUHiB5C0LVBGx1P/PeSkw1yy2ELtXN3WD5tWhcr2zYJVUIWEDZxbzI8mXJgA1fpTIusJVLCJuY/6Tc27kWCkOnsukmKUK4jvmoioAtmD+reFQF3loL4RvM+5h1ls/KBtj2D8ybdBXCN5m/ZNosX1VktvdrZXOthIDh4BeWCCoKm7L5dboI4RrmVksEVRPDVuWDqgrhYkrtsVsxQXVjhm3KF1URwiLmw8xmyxdVB3zwkPJJRYWAJc9HmKdJtl5yaooSzEn1f/xZMBYpnzQW883FZsdgdiBmxXAimaRIIkHjzOOxGPkmYhRLJCk+lTT+Lcn+t/Fo28D/aaqrozkNjbTQ4aD2xkZy8Z/rbGLCH/jkV1TEkn4xQsBixvW6WyTKTh+amKCD4RC9G4lQaDJBsWTCcHw+7b7BbjdEMLepiT7U0kqLnU7j7wQAvnme+ceCos4Cs5hxjGwfabyLGJqcpAOhIPUEgzTMQoglSz+d1sgCWOJspvVeryEMARhjrqLUwRvTe4Q6pTItRYCW/tbYGO0bHSE/C2DK5J+NnmU4HqcN8+fTAodDdyHAR39iXsZMmB0sfps0TSqB43ccG6TnhnzGcFCukG+IY4tnfcdpgIeaIPc8k3oHl2uVz0wdGroplWOoXXrZe9EoPXX8GPk4CKwUMFQ0c/zQzkHlWW43ne5ykbtey/PEOIN5Xj5DRL5CeJy5UbdaIgh8kkWAHqFasPOMArOMC9raaKXHo2NAiezoWbeu8yn1VTqKYJTH62e4m66mCNJrEekhA6JEsKoZNiofliQE9Hd36lazOBv/Bf8QHavgcDAbsCDVyzOVp1kQWK/QDHfONjGYTQhfZS7XrVYHQyGDOgLlepFFGtcrkFyufFmUEDBh/pFuhsZC0d6RYa0j9v08je0Pa3ctwo8pRzZ0LiHgToLFutXmnfGwVkNCNkCkrwwHKKzXENGlfFqQEDCe3KqbgTEO/4fH4YSAzSHsabwfjehWrFtnihVmEsIndewNxibj2vcGmaLtGQvqNoTBp9cWIoQf6GjcwWhMt+42J7DYFdZvOvnDfIWArcwLdDTskci4qJyBSDLBvZh2QoBvL8xHCFoeT8N0LFDlxaOCy5xMGgtfGuLG2YSAAxRbdDVqJCHvwtNAXEvxbqFpB5CmCwHLkR5dhTCRTIgTgj82oeMsBz7enEsIn9XVoMgJiAvMKUScoGlc85mZhIAtZm2vsknQFEnMLYUINC32BspIK8gUwscodWO5loAItDVprnIragiH8vlJQrjSMqj5sJHWR8CuyiYErW84s5PMM3X1NruRvKIpNkwXwhLS/LbTertN0vmC/8/H6+tI4yR4+Lw7UwjrdDdond4ta0a0NTToXu51mUJYr7tBcQqpQaAQWuobdC/iCULQ/hZ0JIXiOJokYCjTNLs5E6vTQgBX6h902cgh48jZCWVu1l+88L1hWVz16pLQulx1st4ic7IIXPr3CPD9MghhuRTDzpNx7vADtHKg6JTRi61Iv48oAjhz2ChoeOiSc4K6207VfyovbyDwahIiBEwZ5zU5pJjWEIKYZ3Mw5gqIwlNlZcFiDUEIlkAIXimlxbAwp7FRRFlx20pLvZjg1gshdEgpLZaTupubRawwnulyS4pn5ooSAoDtaLsAwQpbDjd6BKeU0r4bjdBL/iHdL6gwtst3BvzUPz4uJvxKryxqDzj/1eFhHdPDswInol8JBEy5w6kCqIMIPDIMO2kcI5MEXOM3pmc6+0kzczHRDO5FnEjKSmef5PJGhZQZQgiKKCgHX9I2oW1cZruMQocgBBGSxYpik7DdxwabnRx2EVvnCVg2IqGkmJO76qXtPtqN1VABiEAIfilCkLb7eJrTKSWHwo9S+qQY9my3R8zwgPyJM1xuKQtLPjE9AtDJPcIip4z1L2yZL3SI2X0MQAiHxQRf3Busm+M1bjzVGR6OZS71dkiJD4DDEEK/pHG3k1vZps5OLTd1kGW9tNnF5VtgJKUIwiFxQkh3u5sWLKAz3XpdDX0WxzCfWCBOBEA/hNBLAoHWt8jh1GqRaaFTVipdBnpR6j5mWGLpMUw4NBmHG9Tl3AIB3/elVxb3S6xBKwdlumQBNXM52hsbJJoRvk+m+7E9EmuA3uA0TcZjDFPSzl1k+j4thH+RUKzgAK3a6/lYPDrb4xZ5Wpvxck0IAY9tzXdUd+kZCbWdclLXp+OlTCFgCnlYYi0QpeM5vvoqtsbzWlrEpNlPw5H08kHmXOcJqZJe5nLRQkd1YgUv9wZY3BKKD3yeKYSnpNYGG1Fr2tsrviGFDaXVbe3GGUeheDKbEJ5hRqXWCOcdVrZU9knKpfyZyz1ie4Oo8vlJQsDbODuk1gqt85I5XuPpvUoAuREf6eiQkoE007AQyiYE4K8kGHjL+Yp584wVx/J+Tj1dOW8+dTQ2STbXgyc0pGn/+BgJSWadCW52UrlvKcFMpUXmLCGz938slxCw7rxNcg2NizmnyEJu/Jmm7S9lC7PvlV7Lci8pyFxAzO3jbEL4N/M1q9HULPYqH88qBOBnlr1qFj/POuua4YsfotTyo8w4YUr2zy8jjijf5i0EHDm+XWqwmCzzPe5TIh8MMHC78m3eQgB+yxwQKYQyN9nUYxzipHBU+ZQKFQLOoP9UWm3hpHJfpJGYwklncUL4ifJpwUIAfs88YAlhmhBoSvtbW6bhgPIlFSsE3PJwi6QahxOTFCnza7HGe46TcUlmuUX5smghANiq3C4lPtg3OkqhMl+vg+f79o2MSrkWZztlbDeXIgTgZsrYqdIV74TD1BOszFbJ4cg4vcGi0xwh5TsySwj9zNt0rvFAJELP+Y5TtEKPiCMW2RkI0P7gmM5muY3yPMlm6w3mrWps6b3AXKtbcNgbCtKLQ34aq8K4jXwEZEdd0Nam2yknZCdfZsS2JgsBwNsO2Ido0aGmQY4Fdg0H6K2xsapetGU37kJw0XqvV5ccBXRT5zMP5fsNhW6q96kx5/5q1hKzgl6OBV4bHSG/Bi/Io1f6byhEg9EondvSSqtaW42j8VXEtwoRQTE9QhrYxry+4pEP9wAwOMblY7GYrm8uG5nNyz0eWulpMRJbK7xrvZV5Q6HfVKwQ0P/hYMSF5a4VpmrD8QnqGQvS2+EQBeJxbQUwHbimH0m16CVwEKcCr9TtptSLfbFKCQFYRKl97c5ydf9HoxFj/H+fu9yQkKt3swE3p8xnISDLeomzuVyHYd5nrqHUngJVUgjAxcx/MJvNav0j3OIPBFXr5/E/XkN5ZzgbiV4Ct6pAFBhCTDqhhdu/L2fuKvYHlCoE4BrmI2p6WRSwQvduJEJvcut/j3uBoODWny+QYIts63M5jljMw0cJCbeYHl7L/Hsp5TFDCMCXKbWpUZC8sS9gBH8sAB9av7C7ls0AegQcol3BweUKFkWB2dFTKmi/r9RymCWE9JTl7nzEAAGg9WMKiOlf0ko7NoyG53/OcrvpfJ5+5vGU8JSayv/KlM83UQizigFDwAE1//fx9M9y/8zTT5zwPpfjiBmu6EsqW//GNCGaLIT0MHHv9JgBkf9Lfj8diYwbQaGF2XuIhU4nrZ/jNWII24kxwVeYD5j6eWUQArCZUgdlXFj63cs9wN6REdFTwGpOPbFSuaatHVcF4VDKFpp2SklnIQCrw4nE488P+ToRC1hxQGm9wxlu9+DlHXM3tzY07C7HZ5Rtu2wkHt/zxLHBNTwj2G2JoDSw9XYfDIXWbD82uNtXpueMyiKE0XicWATUFw4jC/pSSq1/WygOW5UNB45GIrSD7To0EdNfCEgMedbnMxJF0n9FqU2QL1Fqe9RCfoCtrlO2++ACE2y2PXPcZ3q8ZaoQMADsGh6md8JZs9oQ5X6Y1HVuFnLiZWWrrNv9mHm9HPCbmkltqhAGkMc3NpprfQD5DMiaQVZt2PL3SYBNvqds1JfrC/dzAN4/HtZPCJgm7goM55NKji+4k3keCb6qpwzYoWxyB+WRXobleDwwOm5SjqbdvN4gYjzZWwCQQbORuYHZcwoLoEfZYCMVmFU0yPHCEZOeHTZFCFgpfJOHhCLzBpFzv4r5dRJ41rIEHFV1XkV5nDvIBkzL3yje7uYLAdvGyNcrAQiB72GeyfxOjQtiQNXxDFXnksJ/9ArDJjw7bIoQ3mMRhM0ZqzBBvot5OqWWUvfUkABQl8+rut1FRaSTzTRdPx6L6iGEwxy9mryRBIn/hVI5kUi/wnHukEDnh1TZ16i6bKNZziAWg0PjpW/klSwERK8j5X0RHXmRN1EqNxK9xN9I7xtio6qMW1SZb6IsdxaZCeR0lBonlJxFiZzC8cocMwurXgLEAZsrmFczr2J2aTDuP6WCvqepwiuoGB6Q61HK84IlCyG9uoU3GSuYvw9DP6wILGWuY17CvIh5DrNcd/FivrZftfKdlFoF7KumCm38q9Q0v5K3oSEEbIJodoEIhjwcz1uhRNKteo25zA6ml1JnM8DmDAfHFPE67hClnktGa+9Xc/xe5XStkivRAJHVVMrZy/8JMADGZR4ilmeWkQAAAABJRU5ErkJggg==";

            // The embedded string carries a data-URI prefix that Convert.FromBase64String would
            // reject, so it is stripped first.
            var striped = GetValidBase64Str(base64Img);
            var imageData= Convert.FromBase64String(striped);
            UserHead = ImageConvert.BytesToBitmapFrame(imageData);
            
        }

        /// <summary>
        /// 加载二维码并轮询扫码结果
        /// </summary>
        private void LoadScanCode(){
            // Captures the source this run was started with, so later replacement of _loadToken
            // does not change which cancellation this loop obeys.
            var cancelToken = _loadToken;
            if (cancelToken.IsCancellationRequested)
                return;
            //获取二维码
            var qrCodeInfo = DataService.Instance.GetQRCode();
            // GetQRCode blocks, so the check is repeated to avoid showing a code for a run that
            // was cancelled in the meantime.
            if (cancelToken.IsCancellationRequested)
                return;

            if (qrCodeInfo == null)
            {
                // No polling starts after a failed fetch; only the refresh command starts a new
                // run.
                LoadingError();
                return;
            }

            Status = ScanCodeStatus.ShowScanCode;
            // ShowScanCode queues the image on the UI thread, so the first poll may start before
            // the image appears.
            ShowScanCode(qrCodeInfo.QRcode);
            //判断是否扫中
            JsonScanCodeResultInfo resultInfo;
            string token;
            string longToken;
            // The loop ends only by cancellation: from StartLogin on 200, from StartLoading on 203
            // or 205, directly on an unknown code, or from outside calls.
            while (true)//根据取消标识进行取消
            {
                if (cancelToken.IsCancellationRequested)
                    return; 
                // Gives one request per second, about 60 polls a minute, for as long as the code
                // stays on screen.
                Thread.Sleep(1000);
                // The operation id from the fetched code ties each poll to this code; both tokens
                // come back as out values and are used only on 200.
                resultInfo = DataService.Instance.GetScanCodeResultInfo(qrCodeInfo.OpsId, out token, out longToken);
                // A result that arrives after cancellation is dropped, so a login or restart is
                // never started for a run that has already been replaced.
                if (cancelToken.IsCancellationRequested)
                    return;
                ScanCodeResult(resultInfo, cancelToken, token, longToken);
            }
        }
    }
}
