/*
 * Drives the QR-code login view by requesting a code from DataService, showing it as a bitmap, and
 * then polling its scan result once a second on a background task. A single
 * CancellationTokenSource in _loadToken owns the current request-and-poll cycle. Starting a new
 * cycle, starting login, switching login way or changing the server address cancels it, and the
 * loop checks it after every blocking call so a stale cycle stops. When the scan result reports a
 * confirmed login, the returned credentials are copied into base-class fields and the base login
 * flow continues through CheckUpdate.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using WelriLix.ViewModels.Login;
using WelriLix.Common;
using WelriLix.PlainObject.Enum;
using WelriLix.PlainObject.Login;
using WelriLix.Service;
using WelriLix.PlainObject.MvcModel;
using WelriLix.PlainObject.Common;
using WelriLix.mvc.Common.Update;
using WelriLix.Common.Common;

namespace WelriLix.ViewModels.Login
{
    /// <summary>
    /// Login page for scan-code login, plugged into the shared login flow through the
    /// LoginTypeBaseModel overrides below.
    /// </summary>
    public class ScanCodeLoginControlModel : LoginTypeBaseModel
    {
        #region Binding

        /// <summary>
        /// QR image bound to the view; replaced by each new code and by the fallback image when
        /// loading fails.
        /// </summary>
        private BitmapFrame _scanCodeImg;

        private ScanCodeStatus _status;
        private string _showName;
        private BitmapFrame _userHead;
        /// <summary>
        /// Head id whose image is shown or being downloaded, used by LoadUserHead to skip repeated
        /// downloads of the same head while polling keeps reporting a scan.
        /// </summary>
        private string _userHeadId;
        private BitmapFrame _errorImg;

        /// <summary>
        /// Token source of the active load-and-poll cycle; each new cycle cancels the previous one
        /// before replacing it, so at most one loop keeps running.
        /// </summary>
        private CancellationTokenSource _loadToken;

        public BitmapFrame ErrorImg
        {
            get { return _errorImg; }
            set
            {
                // MVVM Light Set stores the value and raises PropertyChanged only when it differs,
                // so repeated polling with the same value does not refresh the view.
                Set(() => ErrorImg, ref _errorImg, value);
            }
        }

        public BitmapFrame UserHead
        {
            get { return _userHead; }
            set
            {
                Set(() => UserHead, ref _userHead, value);
            }
        }

        public string ShowName
        {
            get { return _showName; }
            set
            {
                Set(() => ShowName, ref _showName, value);
            }
        }

        public ScanCodeStatus Status
        {
            get { return _status; }
            set
            {
                // Assigned from the background polling task as well as from the UI thread.
                Set(() => Status, ref _status, value);
            }
        }

        public BitmapFrame ScanCodeImg
        {
            get { return _scanCodeImg; }
            set
            {
                Set(() => ScanCodeImg, ref _scanCodeImg, value);
            }
        }

        #endregion

        #region Command

        public System.Windows.Input.ICommand OpenPhoneMessengerCommand { get; set; }

        public System.Windows.Input.ICommand RefreshScanCodeCommand { get; set; }

        #endregion

        protected override void RegisterEvent()
        {
            base.RegisterEvent();

            // Commands are created here rather than in a constructor, so they are null until
            // RegisterEvent has run.
            OpenPhoneMessengerCommand = new GalaSoft.MvvmLight.Command.RelayCommand(OpenPhoneMessenger);
            RefreshScanCodeCommand = new GalaSoft.MvvmLight.Command.RelayCommand(RefreshScanCode);
        }

        protected override void SetCanChangeLoginWay(LoginRule loginRule)
        {
            // The loginRule argument is not read; switching away is allowed only when account or
            // SMS login is enabled.
            CanChangeLoginWay = CanAccountLogin || CanSmsLogin;
        }

        /// <summary>
        /// 获取登录方式
        /// </summary>
        /// <returns>登录方式</returns>
        public override LoginWay GetLoginWay()
        {
            return LoginWay.ScanCode;
        }

        /// <summary>
        /// 获取该登录方式的页面类型
        /// </summary>
        /// <returns>页面类型</returns>
        public override LoginPageType GetPageType()
        {
            return LoginPageType.ScanCodeLogin;
        }

        /// <summary>
        /// 打开手机端软件下载地址
        /// </summary>
        private void OpenPhoneMessenger()
        {
            // Process.Start opens the download URL built from the current server address with the
            // system's default handler.
            System.Diagnostics.Process.Start(GetFileURL.GetDownloadSoftwareUrl(DataService.Instance.ServerUrl));
        }

        /// <summary>
        /// 加载执行
        /// </summary>
        /// <param name="isAutoStart">是否开机启动</param>
        public override void Load(bool isAutoStart)
        {
            // The base load runs first, and then a QR cycle starts right away, so the page fetches
            // a code each time it is loaded.
            base.Load(isAutoStart);

            StartLoading();
        }

        /// <summary>
        /// 开始加载
        /// </summary>
        private void StartLoading()
        {
            // UI state is reset before the old cycle is cancelled, so the view shows loading even
            // while an earlier request is still returning.
            ClearErrorHint();
            Status = ScanCodeStatus.Loading;
            IsShowLoading = true;
            LoadingText = "加载中...";

            // Cancelling first stops any earlier loop at its next cancellation check, because each
            // loop keeps its own token source.
            _loadToken?.Cancel();
            _loadToken = new CancellationTokenSource();
            Task.Factory.StartNew(() =>
            {
                // The token source is taken once at the start, and every later check in this loop
                // tests that same instance, so cancelling it, even from ScanCodeResult, ends this
                // loop.
                var cancelToken = _loadToken;
                if (cancelToken.IsCancellationRequested)
                {
                    return;
                }

                JsonScanCodeInfo scanCode = DataService.Instance.GetScanCodeInfo();
                // Checked again after the blocking request, so a cycle cancelled while waiting
                // does not overwrite the status or image of a newer cycle.
                if (cancelToken.IsCancellationRequested)
                {
                    return;
                }
                // A non-zero Status or a missing Result counts as failure, and the loop never
                // starts; the user must refresh to try again.
                if (scanCode.Status != 0 || scanCode.Result == null)
                {
                    LoadingError();
                    return;
                }

                Status = ScanCodeStatus.LoadingSuccess;
                ShowScanCode(scanCode.Result.Base64Data);

                // The loop has no exit of its own and ends only by cancellation, which comes from
                // a new StartLoading, StartLogin, a rejected result, ChangeLoginWay or
                // UpdateServerAddress.
                while (true)
                {
                    if (cancelToken.IsCancellationRequested)
                    {
                        return;
                    }

                    // Polls at most once per second, plus the time the result request itself
                    // takes.
                    Thread.Sleep(1000);

                    JsonScanCodeResultInfo result = DataService.Instance.GetScanCodeResultInfo(scanCode.Result.QrCode);
                    if (cancelToken.IsCancellationRequested)
                    {
                        return;
                    }

                    // The same token source is passed on, so a rejected result can cancel the loop
                    // that delivered it.
                    ScanCodeResult(result, cancelToken);
                }
            }, _loadToken.Token);
        }

        /// <summary>
        /// 扫描二维码结果处理
        /// </summary>
        /// <param name="resultInfo">结果</param>
        /// <param name="cancelToken">取消标识</param>
        private void ScanCodeResult(JsonScanCodeResultInfo resultInfo, CancellationTokenSource cancelToken)
        {
            // The server status code picks the action, and statuses not listed fall to default and
            // end polling as rejected.
            switch (resultInfo.Status)
            {
                case 1:
                    // Status 1 only updates the shown user; polling continues and may report the
                    // same user again, which LoadUserHead ignores when the head id is unchanged.
                    SetUserShowInfo(resultInfo.Result);
                    break;
                case 2:
                    // Status 2 starts login, and StartLogin cancels the token, so this loop
                    // returns on its next check.
                    StartLogin(resultInfo.Result);
                    break;
                case -4:
                case 3:
                case 4:
                    // StartLoading cancels the current token and starts a fresh task, so this loop
                    // exits at its next check while the new one fetches a new code.
                    StartLoading();//重新申请二维码
                    break;
                case 0:
                    // Status 0 changes nothing, and the loop polls again after the next one-second
                    // sleep.
                    break;
                default:
                    Status = ScanCodeStatus.RejectedLogin;
                    cancelToken.Cancel();
                    break;
            }
        }

        /// <summary>
        /// 加载二维码失败
        /// </summary>
        private void LoadingError()
        {
            // Status is set before the image, so the view shows the error state even if decoding
            // the fallback image throws.
            Status = ScanCodeStatus.LoadingError;
            ShowErrorHint("二维码加载失败，请点击刷新");

            //加载失败显示的二维码
            ShowScanCode("data:image/png;base64,iVBORw0KGgoAAAANSUhEUgAAAQQAAAEEAQAAAADmc3enAAABw0lEQVR42u2ZwY6DMAxEnROfwZ8W8qd8Qo+c8HrGLsq2lfY82iBUoeRdrInHdmr+x/O0SUxiEv+WuAzP5sdjOTb3fq7dDywtggS+uH2ue6CnJXpJEoe9liLOR0ZuwakSWDJES1qbCNlCv4h5D27RJXgKsQHlAr2+n1MFgu4QWTS+X/xDgajntBaycY+affq6AHExi8zWHh7HbRg3vFuQQP6s/eUInTGHQYwVSIawNWTbPFcjo+LbPX/1CPh1eAErUMhmt0EIEiuhqkCpGb1bkKAXQD/PRgccnUKPiI12hkMgvKyjGXB3QSJ6ArYFDS9yCa59jhVIidjZ5fTspLlyvUWrQni6tqcjZANakesRWXIq7AdSqxoFQSJaNHo3jdshoW1jBdIhLvgaimi69j12jr6uQ/AIWk04mVftrctRIRa6NsPr7HVQh0Z3UCJobYyZdzRs4MaMkiJ2Btxoc1vNCeOEI0Pkkz2ol2vfkBhxT9FQKz0Cg/THzaYEwduNrWwiJMwJ4WiSxOsGjdcBdQqzpsoS1RywrO6/lVMjaiq4Z+kmSVSj03MwYF7xgkCQSHdgBUrZkFrv91IaxPxvbRKTmMQn8QO5/KniY36V4QAAAABJRU5ErkJggg==");
        }

        /// <summary>
        /// 设置用户显示信息
        /// </summary>
        /// <param name="info">登录信息</param>
        private void SetUserShowInfo(ScanCodeResultInfo info)
        {
            Status = ScanCodeStatus.ScanSuccess;

            // Null info leaves ShowName null and passes a null head id, which makes LoadUserHead
            // fall back to the default head.
            ShowName = info?.ShowName;

            LoadUserHead(info?.HeadFsId);
        }

        /// <summary>
        /// 开始登录
        /// </summary>
        /// <param name="info">登录信息</param>
        private void StartLogin(ScanCodeResultInfo info)
        {
            // Polling is stopped before the null check, so a confirmation without data still ends
            // the cycle and the user must refresh.
            _loadToken?.Cancel();

            if (info == null)
            {
                return;
            }

            _loginUserName = info.LoginName;
            _loginUserNo = info.UserId;
            _loginPassword = info.Pwd;
            // A missing user type defaults to 1.
            _userType = info.UserType ?? 1;
            _smeUserId = info.UserId;
            // The cancel flag is cleared so the base login flow started below is not treated as
            // cancelled by an earlier attempt.
            _isCancelLogin = false;

            AlterLogWriteAddress(info.LoginName);

            ShowLoginingText("正在登录请稍后...", true);
            // Login proceeds through the base update check with false passed in; the credentials
            // set above must be in place before this call.
            CheckUpdate(false);
        }

        /// <summary>
        /// 更新二维码
        /// </summary>
        private void RefreshScanCode()
        {
            // Bound to RefreshScanCodeCommand; it restarts the whole cycle, cancelling any current
            // polling.
            StartLoading();
        }

        /// <summary>
        /// 显示二维码图片
        /// </summary>
        /// <param name="base64Data">二维码base64图片数据</param>
        private void ShowScanCode(string base64Data)
        {
            #region 转换成bitmapFrame显示二维码
            // Convert.FromBase64String throws FormatException on invalid data, and on this path it
            // is not caught here.
            byte[] imageBytes = Convert.FromBase64String(GetValidBase64Str(base64Data));
            ScanCodeImg = imageBytes.BytesToBitmapFrame();
            #endregion
        }

        /// <summary>
        /// 获取有效的base64数据
        /// </summary>
        private string GetValidBase64Str(string str)
        {
            // Example: "data:image/png;base64,AAAA" yields "AAAA". The lazy .*? stops at the first
            // ";base64,", and Singleline lets the payload span line breaks.
            string re = "^data:image/.*?;base64,(?<dataStr>.*)";
            var mat = Regex.Match(str, re, RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (mat.Success)
            {
                return mat.Groups["dataStr"].Value;
            }
            // Input without the data-URI prefix is returned unchanged, so raw base64 is also
            // accepted.
            return str;
        }

        /// <summary>
        /// 改变登录方式
        /// </summary>
        protected override void ChangeLoginWay(LoginWay loginWay)
        {
            // Polling stops before the base switch so the loop does not keep updating this page's
            // status after it is left.
            _loadToken?.Cancel();
            base.ChangeLoginWay(loginWay);
        }

        /// <summary>
        /// 更新服务器地址
        /// </summary>
        protected override void UpdateServerAddress()
        {
            base.UpdateServerAddress();

            // The running cycle is cancelled after the address changes, so it stops polling with
            // the code it obtained before the change.
            _loadToken?.Cancel();
        }

        /// <summary>
        /// 连接openfire
        /// </summary>
        protected override void ConnectOpenfire()
        {
            // The check runs on a background task that is not awaited, so LoginOpenfire runs
            // without waiting for it and its result is not used here.
            Task.Factory.StartNew(() =>
            {
                //执行一次扫码完成的判断
                DataService.Instance.ValidAutoLoginPwd(_loginUserName, _loginPassword, LoginWay.ScanCode, UpdateHelper.ShowVersion, false);
            });

            LoginOpenfire();
        }

        /// <summary>
        /// 保存登录信息
        /// </summary>
        public override bool SaveLoginInfo()
        {
            // Saves exactly as the base does, with no scan-code-specific data.
            return base.SaveLoginInfo();
        }

        /// <summary>
        /// 加载用户头像
        /// </summary>
        /// <param name="headId">头像id</param>
        private void LoadUserHead(string headId)
        {
            // A null or empty id shows the default head and clears the cached id, so a later real
            // id always downloads.
            if (string.IsNullOrEmpty(headId))
            {
                SetDefaultUserHead();
                _userHeadId = null;
                return;
            }
            // The same id as the last download request returns at once; this stops a repeated
            // status-1 poll from downloading the head every second.
            if (_userHeadId == headId)
            {
                return;
            }
            // The old head is cleared and the id recorded before the download starts, so a poll
            // arriving during the download is skipped.
            UserHead = null;
            _userHeadId = headId;
            Task.Factory.StartNew(() => DownloadUserHead(headId)).ContinueWith(task =>
            {
                #region 头像下载异常或者失败时，显示默认头像
                if (task.IsFaulted || !task.Result)
                {
                    // The cached id is reset on failure so the next poll with the same id retries
                    // the download.
                    _userHeadId = null;
                    LogHelper.Error(task.Exception);
                    SetDefaultUserHead();
                }
                #endregion
            });
        }

        /// <summary>
        /// 下载用户头像
        /// </summary>
        /// <param name="headId">头像id</param>
        /// <returns></returns>
        private bool DownloadUserHead(string headId)
        {
            byte[] headData = DataService.Instance.DownloadFile(headId);
            // An empty response means failure, and the caller then shows the default head.
            if (!headData.Any())
            {
                return false;
            }

            UserHead = headData.BytesToBitmapFrame();
            // The downloaded bytes are zeroed after the bitmap is built from them.
            Array.Clear(headData, 0, headData.Length);
            return true;
        }

        /// <summary>
        /// 设置默认用户头像
        /// </summary>
        private void SetDefaultUserHead()
        {
            string headImageStr = @"data:image/png;base64,iVBORw0KGgoAAAANSUhEUgAAAIIAAACCCAYAAACKAxD9AAAAGXRFWHRTb2Z0d2FyZQBBZG9iZSBJbWFnZVJlYWR5ccllPAAAA1lpVFh0WE1MOmNvbS5hZG9iZS54bXAAAAAAADw/eHBhY2tldCBiZWdpbj0i77u/IiBpZD0iVzVNME1wQ2VoaUh6cmVTek5UY3prYzlkIj8+IDx4OnhtcG1ldGEgeG1sbnM6eD0iYWRvYmU6bnM6bWV0YS8iIHg6eG1wdGs9IkFkb2JlIFhNUCBDb3JlIDUuNS1jMDE0IDc5LjE1MTQ4MSwgMjAxMy8wMy8xMy0xMjowOToxNSAgICAgICAgIj4gPHJkZjpSREYgeG1sbnM6cmRmPSJodHRwOi8vd3d3LnczLm9yZy8xOTk5LzAyLzIyLXJkZi1zeW50YXgtbnMjIj4gPHJkZjpEZXNjcmlwdGlvbiByZGY6YWJvdXQ9IiIgeG1sbnM6eG1wTU09Imh0dHA6Ly9ucy5hZG9iZS5jb20veGFwLzEuMC9tbS8iIHhtbG5zOnN0UmVmPSJodHRwOi8vbnMuYWRvYmUuY29tL3hhcC8xLjAvc1R5cGUvUmVzb3VyY2VSZWYjIiB4bWxuczp4bXA9Imh0dHA6Ly9ucy5hZG9iZS5jb20veGFwLzEuMC8iIHhtcE1NOk9yaWdpbmFsRG9jdW1lbnRJRD0iNEEzQTJGQjc2MDREREE1MTVFQ0VCODAyMDUyNDhDNEQiIHhtcE1NOkRvY3VtZW50SUQ9InhtcC5kaWQ6RENBQTNGMjU0OUQwMTFFN0EzRkU4MTgwNTI4OEQwMEIiIHhtcE1NOkluc3RhbmNlSUQ9InhtcC5paWQ6RENBQTNGMjQ0OUQwMTFFN0EzRkU4MTgwNTI4OEQwMEIiIHhtcDpDcmVhdG9yVG9vbD0iQWRvYmUgUGhvdG9zaG9wIENDIChXaW5kb3dzKSI+IDx4bXBNTTpEZXJpdmVkRnJvbSBzdFJlZjppbnN0YW5jZUlEPSJ4bXAuaWlkOjllN2IwYjUxLTFlOTctNzI0OC1iZGEwLTI5YTNmNDU4MjIzNCIgc3RSZWY6ZG9jdW1lbnRJRD0iNEEzQTJGQjc2MDREREE1MTVFQ0VCODAyMDUyNDhDNEQiLz4gPC9yZGY6RGVzY3JpcHRpb24+IDwvcmRmOlJERj4gPC94OnhtcG1ldGE+IDw/eHBhY2tldCBlbmQ9InIiPz6bP3zHAAAO/klEQVR42uxde5DbVRU+yb6STbKPZttuS7fdlldLwSKFMrQFZ1AetS3O4LOOigqIDxzFEf1D+U//UWZgwBdKZQS1DgIyQgsMIAhIKbalPLpbLWy33QLbZpN9JNkkm03W8/1yg+k2m83jl+Se9Pd1Puhjd3PvOd+999x7z73X1hscpRqEnbmUuYK5jNnN7GLOZXoVHcx6pkd9T5A5yYwy/Yo+5gCzn9nH7GUeYiZrzWD1NVKPxcxLmWuZFzLPYboL/BmejN8vyPF1IWYPczdzJ/MF5hHpBrQJ7RHg5I8yr1bsrnJ50GM8qfisEoslhDLBxdzM/DRzA9OpaTkjShAPMh9jhi0hmAN09TcyP8dsEdbQEHdsY/5ODSWWEIqIXT7F/D5zdY3EMXuYtzMfUkGpdtG1Tmhk3sx8W7WkWhEBqbpsU3VDHZssIWTvAb6mjHQ3cwnVLpaoOh5Uda63hJACov7Xmfeouf6pgi5V59eVDU5ZIWDKt535hJr3n6o4R9lgezWnwfYqfeZ3mW8yP04W0oAt3lK2sde6EKD4F5l3UOErf6cCXMo2sNGyWhXCF9R4uNby96yAjV5jfrGWhIBpEhZUHiB5C0LVBGx1P/PeSkw1yy2ELtXN3WD5tWhcr2zYJVUIWEDZxbzI8mXJgA1fpTIusJVLCJuY/6Tc27kWCkOnsukmKUK4jvmoioAtmD+reFQF3loL4RvM+5h1ls/KBtj2D8ybdBXCN5m/ZNosX1VktvdrZXOthIDh4BeWCCoKm7L5dboI4RrmVksEVRPDVuWDqgrhYkrtsVsxQXVjhm3KF1URwiLmw8xmyxdVB3zwkPJJRYWAJc9HmKdJtl5yaooSzEn1f/xZMBYpnzQW883FZsdgdiBmxXAimaRIIkHjzOOxGPkmYhRLJCk+lTT+Lcn+t/Fo28D/aaqrozkNjbTQ4aD2xkZy8Z/rbGLCH/jkV1TEkn4xQsBixvW6WyTKTh+amKCD4RC9G4lQaDJBsWTCcHw+7b7BbjdEMLepiT7U0kqLnU7j7wQAvnme+ceCos4Cs5hxjGwfabyLGJqcpAOhIPUEgzTMQoglSz+d1sgCWOJspvVeryEMARhjrqLUwRvTe4Q6pTItRYCW/tbYGO0bHSE/C2DK5J+NnmU4HqcN8+fTAodDdyHAR39iXsZMmB0sfps0TSqB43ccG6TnhnzGcFCukG+IY4tnfcdpgIeaIPc8k3oHl2uVz0wdGroplWOoXXrZe9EoPXX8GPk4CKwUMFQ0c/zQzkHlWW43ne5ykbtey/PEOIN5Xj5DRL5CeJy5UbdaIgh8kkWAHqFasPOMArOMC9raaKXHo2NAiezoWbeu8yn1VTqKYJTH62e4m66mCNJrEekhA6JEsKoZNiofliQE9Hd36lazOBv/Bf8QHavgcDAbsCDVyzOVp1kQWK/QDHfONjGYTQhfZS7XrVYHQyGDOgLlepFFGtcrkFyufFmUEDBh/pFuhsZC0d6RYa0j9v08je0Pa3ctwo8pRzZ0LiHgToLFutXmnfGwVkNCNkCkrwwHKKzXENGlfFqQEDCe3KqbgTEO/4fH4YSAzSHsabwfjehWrFtnihVmEsIndewNxibj2vcGmaLtGQvqNoTBp9cWIoQf6GjcwWhMt+42J7DYFdZvOvnDfIWArcwLdDTskci4qJyBSDLBvZh2QoBvL8xHCFoeT8N0LFDlxaOCy5xMGgtfGuLG2YSAAxRbdDVqJCHvwtNAXEvxbqFpB5CmCwHLkR5dhTCRTIgTgj82oeMsBz7enEsIn9XVoMgJiAvMKUScoGlc85mZhIAtZm2vsknQFEnMLYUINC32BspIK8gUwscodWO5loAItDVprnIragiH8vlJQrjSMqj5sJHWR8CuyiYErW84s5PMM3X1NruRvKIpNkwXwhLS/LbTertN0vmC/8/H6+tI4yR4+Lw7UwjrdDdond4ta0a0NTToXu51mUJYr7tBcQqpQaAQWuobdC/iCULQ/hZ0JIXiOJokYCjTNLs5E6vTQgBX6h902cgh48jZCWVu1l+88L1hWVz16pLQulx1st4ic7IIXPr3CPD9MghhuRTDzpNx7vADtHKg6JTRi61Iv48oAjhz2ChoeOiSc4K6207VfyovbyDwahIiBEwZ5zU5pJjWEIKYZ3Mw5gqIwlNlZcFiDUEIlkAIXimlxbAwp7FRRFlx20pLvZjg1gshdEgpLZaTupubRawwnulyS4pn5ooSAoDtaLsAwQpbDjd6BKeU0r4bjdBL/iHdL6gwtst3BvzUPz4uJvxKryxqDzj/1eFhHdPDswInol8JBEy5w6kCqIMIPDIMO2kcI5MEXOM3pmc6+0kzczHRDO5FnEjKSmef5PJGhZQZQgiKKCgHX9I2oW1cZruMQocgBBGSxYpik7DdxwabnRx2EVvnCVg2IqGkmJO76qXtPtqN1VABiEAIfilCkLb7eJrTKSWHwo9S+qQY9my3R8zwgPyJM1xuKQtLPjE9AtDJPcIip4z1L2yZL3SI2X0MQAiHxQRf3Busm+M1bjzVGR6OZS71dkiJD4DDEEK/pHG3k1vZps5OLTd1kGW9tNnF5VtgJKUIwiFxQkh3u5sWLKAz3XpdDX0WxzCfWCBOBEA/hNBLAoHWt8jh1GqRaaFTVipdBnpR6j5mWGLpMUw4NBmHG9Tl3AIB3/elVxb3S6xBKwdlumQBNXM52hsbJJoRvk+m+7E9EmuA3uA0TcZjDFPSzl1k+j4thH+RUKzgAK3a6/lYPDrb4xZ5Wpvxck0IAY9tzXdUd+kZCbWdclLXp+OlTCFgCnlYYi0QpeM5vvoqtsbzWlrEpNlPw5H08kHmXOcJqZJe5nLRQkd1YgUv9wZY3BKKD3yeKYSnpNYGG1Fr2tsrviGFDaXVbe3GGUeheDKbEJ5hRqXWCOcdVrZU9knKpfyZyz1ie4Oo8vlJQsDbODuk1gqt85I5XuPpvUoAuREf6eiQkoE007AQyiYE4K8kGHjL+Yp584wVx/J+Tj1dOW8+dTQ2STbXgyc0pGn/+BgJSWadCW52UrlvKcFMpUXmLCGz938slxCw7rxNcg2NizmnyEJu/Jmm7S9lC7PvlV7Lci8pyFxAzO3jbEL4N/M1q9HULPYqH88qBOBnlr1qFj/POuua4YsfotTyo8w4YUr2zy8jjijf5i0EHDm+XWqwmCzzPe5TIh8MMHC78m3eQgB+yxwQKYQyN9nUYxzipHBU+ZQKFQLOoP9UWm3hpHJfpJGYwklncUL4ifJpwUIAfs88YAlhmhBoSvtbW6bhgPIlFSsE3PJwi6QahxOTFCnza7HGe46TcUlmuUX5smghANiq3C4lPtg3OkqhMl+vg+f79o2MSrkWZztlbDeXIgTgZsrYqdIV74TD1BOszFbJ4cg4vcGi0xwh5TsySwj9zNt0rvFAJELP+Y5TtEKPiCMW2RkI0P7gmM5muY3yPMlm6w3mrWps6b3AXKtbcNgbCtKLQ34aq8K4jXwEZEdd0Nam2yknZCdfZsS2JgsBwNsO2Ido0aGmQY4Fdg0H6K2xsapetGU37kJw0XqvV5ccBXRT5zMP5fsNhW6q96kx5/5q1hKzgl6OBV4bHSG/Bi/Io1f6byhEg9EondvSSqtaW42j8VXEtwoRQTE9QhrYxry+4pEP9wAwOMblY7GYrm8uG5nNyz0eWulpMRJbK7xrvZV5Q6HfVKwQ0P/hYMSF5a4VpmrD8QnqGQvS2+EQBeJxbQUwHbimH0m16CVwEKcCr9TtptSLfbFKCQFYRKl97c5ydf9HoxFj/H+fu9yQkKt3swE3p8xnISDLeomzuVyHYd5nrqHUngJVUgjAxcx/MJvNav0j3OIPBFXr5/E/XkN5ZzgbiV4Ct6pAFBhCTDqhhdu/L2fuKvYHlCoE4BrmI2p6WRSwQvduJEJvcut/j3uBoODWny+QYIts63M5jljMw0cJCbeYHl7L/Hsp5TFDCMCXKbWpUZC8sS9gBH8sAB9av7C7ls0AegQcol3BweUKFkWB2dFTKmi/r9RymCWE9JTl7nzEAAGg9WMKiOlf0ko7NoyG53/OcrvpfJ5+5vGU8JSayv/KlM83UQizigFDwAE1//fx9M9y/8zTT5zwPpfjiBmu6EsqW//GNCGaLIT0MHHv9JgBkf9Lfj8diYwbQaGF2XuIhU4nrZ/jNWII24kxwVeYD5j6eWUQArCZUgdlXFj63cs9wN6REdFTwGpOPbFSuaatHVcF4VDKFpp2SklnIQCrw4nE488P+ToRC1hxQGm9wxlu9+DlHXM3tzY07C7HZ5Rtu2wkHt/zxLHBNTwj2G2JoDSw9XYfDIXWbD82uNtXpueMyiKE0XicWATUFw4jC/pSSq1/WygOW5UNB45GIrSD7To0EdNfCEgMedbnMxJF0n9FqU2QL1Fqe9RCfoCtrlO2++ACE2y2PXPcZ3q8ZaoQMADsGh6md8JZs9oQ5X6Y1HVuFnLiZWWrrNv9mHm9HPCbmkltqhAGkMc3NpprfQD5DMiaQVZt2PL3SYBNvqds1JfrC/dzAN4/HtZPCJgm7goM55NKji+4k3keCb6qpwzYoWxyB+WRXobleDwwOm5SjqbdvN4gYjzZWwCQQbORuYHZcwoLoEfZYCMVmFU0yPHCEZOeHTZFCFgpfJOHhCLzBpFzv4r5dRJ41rIEHFV1XkV5nDvIBkzL3yje7uYLAdvGyNcrAQiB72GeyfxOjQtiQNXxDFXnksJ/9ArDJjw7bIoQ3mMRhM0ZqzBBvot5OqWWUvfUkABQl8+rut1FRaSTzTRdPx6L6iGEwxy9mryRBIn/hVI5kUi/wnHukEDnh1TZ16i6bKNZziAWg0PjpW/klSwERK8j5X0RHXmRN1EqNxK9xN9I7xtio6qMW1SZb6IsdxaZCeR0lBonlJxFiZzC8cocMwurXgLEAZsrmFczr2J2aTDuP6WCvqepwiuoGB6Q61HK84IlCyG9uoU3GSuYvw9DP6wILGWuY17CvIh5DrNcd/FivrZftfKdlFoF7KumCm38q9Q0v5K3oSEEbIJodoEIhjwcz1uhRNKteo25zA6ml1JnM8DmDAfHFPE67hClnktGa+9Xc/xe5XStkivRAJHVVMrZy/8JMADGZR4ilmeWkQAAAABJRU5ErkJggg==";
            // Decoded the same way as a QR image, by stripping the data-URI prefix and then
            // converting from base64.
            byte[] bytes = Convert.FromBase64String(GetValidBase64Str(headImageStr));
            UserHead = bytes.BytesToBitmapFrame();
        }

    }
}
