/*
 * Backs the image captcha popup: it holds a ValidCodeBaseModel and tells its owner through
 * ValidCodeCompleted when a code is submitted.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System.Windows.Input;
using WelriLix.ViewModels.Common;

namespace WelriLix.ViewModels.Login
{
    public class ValidCodeControlModel : CommonModelBase
    {
        private ValidCodeBaseModel _validCodeBaseModel;
        public ValidCodeBaseModel ValidCodeModel
        {
            get { return _validCodeBaseModel; }
            set { Set(() => ValidCodeModel, ref _validCodeBaseModel, value); }
        }

        /// <summary>
        /// Raised only with true and the typed code; cancelling hides the popup without raising it.
        /// </summary>
        public event ValidCodeCompletedHandel ValidCodeCompleted;
        public ICommand CancelCommand { get; set; }

        public ICommand SubmitValidCodeCommand { get; set; }

        protected override void Initialize()
        {
            base.Initialize();
            ValidCodeModel = new ValidCodeBaseModel();
        }

        protected override void RegisterEvent()
        {
            base.RegisterEvent();
            CancelCommand = new RelayCommand(Cancel);
            SubmitValidCodeCommand = new RelayCommand(SubmitValidCode);
        }

        /// <summary>
        /// When no code can be read, the error is shown on the popup and the owner is not notified.
        /// </summary>
        private void SubmitValidCode()
        {
            if (!_validCodeBaseModel.TryGetValidCode(out var validCode))
            {
                ShowError("请输入验证码！");
                return;
            }
            ValidCodeCompleted?.Invoke(true, validCode);
        }

        /// <summary>
        /// Sets the hint text and switches the error state on together.
        /// </summary>
        public void ShowError(string str)
        {
            Hint = str;
            IsError = true;
        }


        private void Cancel()
        {
            ValidCodeModel.IsShow = false;
        }
    }
}
