/*
 * Edits shared properties and the difficulty for a selection of questions. It starts from the
 * values in PropertyChangeParam, using a blank OtherPropertyInfo when none is given. The view
 * edits a wrapper model and a difficulty choice. Save writes both back into the param and passes
 * it to the question service, and only a successful save closes the dialog.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using ExamQueCollect.IService;
using ExamQueCollect.Model.MessageParam;
using ExamQueCollect.ViewModel.Common;
using ExamQueCollect.ViewModel.CommonModels;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;

namespace ExamQueCollect.ViewModel.ViewModels
{
    /// <summary>
    /// 批量设置试题属性
    /// </summary>
    public class PropertyBatchSettingViewModel : ViewModelBase
    {
        private readonly PropertyChangeParam param;
        private DifficultyLevelModel selectDifficultyLevelModel;

        public PropertyBatchSettingViewModel(PropertyChangeParam param)
        {
            this.param = param;
            // A null OtherPropertyInfo is replaced by a new default one, so the wrapper always has
            // data to bind.
            PropertyInfoModel = new OtherPropertyInfoModel(param.OtherPropertyInfo ?? new Model.Common.OtherPropertyInfo());
            DifficultyLevelItems = new ObservableCollection<DifficultyLevelModel>(CommonHelper.GetDifficultyLevelModels());
            // Preselects the level equal to param.DifficultyLevel. If none matches, the selection
            // is null and Save keeps the param's existing level.
            selectDifficultyLevelModel = DifficultyLevelItems.FirstOrDefault(m => m.DifficultyLevel == param.DifficultyLevel);
            SaveCommand = new RelayCommand(Save);
        }

        public OtherPropertyInfoModel PropertyInfoModel { get; private set; }

        /// <summary>
        /// 只选一道题时可以修改难度
        /// </summary>
        public bool IsSelectSingle
        {
            get { return param.IsSelectSingle; }
        }

        public ObservableCollection<DifficultyLevelModel> DifficultyLevelItems { get; private set; }

        public DifficultyLevelModel SelectDifficultyLevelModel
        {
            get { return selectDifficultyLevelModel; }
            set { Set(() => SelectDifficultyLevelModel, ref selectDifficultyLevelModel, value); }
        }

        public ICommand SaveCommand { get; private set; }

        public bool IsSaved { get; private set; }

        public event System.EventHandler RequestClose;

        private void Save()
        {
            param.OtherPropertyInfo = PropertyInfoModel.OtherPropertyInfo;
            if (selectDifficultyLevelModel != null)
            {
                param.DifficultyLevel = selectDifficultyLevelModel.DifficultyLevel;
            }
            // On failure the message goes to the view type given in the param, and the dialog
            // stays open so the user can try again.
            IsSaved = SimpleIoc.Default.GetInstance<IQuestionService>().UpdateQuestionProperty(param);
            if (!IsSaved)
            {
                CommonHelper.ShowBubbleMessage("设置试题属性失败。", param.ViewType);
                return;
            }
            RequestClose?.Invoke(this, System.EventArgs.Empty);
        }
    }
}
