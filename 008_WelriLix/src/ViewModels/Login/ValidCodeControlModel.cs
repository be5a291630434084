/*
 * Backs the captcha dialog shown before an SMS code request. GetValidCode creates a random
 * four-character code, clears the input and shows the dialog. Each change to the input is checked
 * as a case-insensitive prefix of the code, and a full match raises ValidCodeCompleted with true;
 * Cancel raises it with false. The event is posted to the synchronization context after the dialog
 * is hidden.
 */
using System;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using WelriLix.PlainObject.Enum;
using WelriLix.ViewModels.Common;

namespace WelriLix.ViewModels.Login
{
    public class ValidCodeControlModel : CommonModelBase
    {
        private bool _isShow;
        private string _validCode;
        private string _inputValidCode;

        public string InputValidCode
        {
            get { return _inputValidCode; }
            set
            {
                Set(() => InputValidCode, ref _inputValidCode, value);
            }
        }
        public string ValidCode
        {
            get { return _validCode; }
            set
            {
                Set(() => ValidCode, ref _validCode, value);
            }
        }
        public bool IsShow
        {
            get { return _isShow; }
            set
            {
                Set(() => IsShow, ref _isShow, value);
            }
        }

        /// <summary>
        /// Raised with true after a full match and with false after a cancel.
        /// </summary>
        public event ValidCodeCompletedHandel ValidCodeCompleted;


        public ICommand InputValidCodeChangedCommand { get; set; }
        public ICommand CancelCommand{ get; set; }
        public ICommand UpdateValidCodeCommand { get; set; }

        protected override void RegisterEvent()
        {
            base.RegisterEvent();
            InputValidCodeChangedCommand = new RelayCommand(InputValidCodeChanged);
            CancelCommand = new RelayCommand(Cancel);
            UpdateValidCodeCommand = new RelayCommand(UpdateValidCode);
        }


        public void GetValidCode()
        {
            GenerateValidCode();
            InputValidCode = string.Empty;
            IsShow = true;
            // Asks listeners to show the mask behind the dialog.
            Messenger.Default.Send(true, MessengerTokenEnum.IsShowMask);
        }

        private void UpdateValidCode()
        {
            GenerateValidCode();
        }

        private void InputValidCodeChanged()
        {
            var curInputValidCode = _inputValidCode;
            if (string.IsNullOrEmpty(curInputValidCode))
            {
                ClearErrorHint();
                return;
            }
            // Each prefix of the code is accepted as typed, without regard to case. With code
            // "A1BC", input "a1" clears the hint, "a1bc" completes, "a2" shows the error, and any
            // fifth character is rejected.
            if (curInputValidCode.Length <= 4)
            {
                if (_validCode.ToLower().Substring(0, curInputValidCode.Length) == curInputValidCode.ToLower())
                {
                    ClearErrorHint();
                    if (curInputValidCode.Length == 4)
                    {
                        OnValidCodeCompleted(true);
                    }
                }
                else
                {
                    ShowErrorHint("输入错误，请重新输入!");
                }
            }
            else
            {
                ShowErrorHint("输入错误，请重新输入!");
            }
        }

        private void GenerateValidCode()
        {
            const string code = "ab1cd5ef0ghig2k3lmn4op6qr7stu8vw9xyz";
            // Uses a new Random for each code; Next(0, 36) returns an index from 0 to 35, so any
            // of the 36 characters can be picked.
            Random rnd = new Random();
            string result = string.Empty;

            for (int i = 0; i < 4; i++)
            {
                result += code.Substring(rnd.Next(0, 36), 1);
            }

            // Shown in upper case; the comparison lowers both sides, so the case the user types
            // does not matter.
            ValidCode = result.ToUpper();
        }
        private void Cancel()
        {
            OnValidCodeCompleted(false);
        }

        private void OnValidCodeCompleted(bool isCompleted)
        {
            // The dialog is hidden first, even when no handler is attached.
            IsShow = false;
            if (ValidCodeCompleted == null)
            {
                return;
            }
            SyncContextPost(() =>
            {
                ValidCodeCompleted(isCompleted);
            });
        }
    }
}
