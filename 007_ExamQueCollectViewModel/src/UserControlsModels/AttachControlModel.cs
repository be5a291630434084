/*
 * Keeps the list of file attachments for the current question and the count shown alongside it.
 * UpdateAttach replaces the list from stored data and records the question id, which files added
 * later through AddAttach are stamped with. Adding and opening files are delegated by sending
 * messages through the default messenger, so the file picking and viewing are done by whoever
 * handles those messages. AddAttach and RemoveAttach keep AttachCount in step with the list, and
 * ClearTitleCommand raises ClearQuestionTitle for the owning view.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Input;
using ExamQueCollect.Model.Common;
using ExamQueCollect.Model.Enum;
using ExamQueCollect.Model.MessageParam;
using ExamQueCollect.ViewModel.CommonModels;
using GalaSoft.MvvmLight.Command;
using System.Diagnostics;
using GalaSoft.MvvmLight.Messaging;

namespace ExamQueCollect.ViewModel.UserControlsModels {
    /// <summary>
    /// Signature of the ClearQuestionTitle event; the sender is the attachment model and the event
    /// arguments are passed as null.
    /// </summary>
    public delegate void ClearQuestionTitleHandel(object sender, System.EventArgs e);

    /// <summary>
    /// 附件控件模型
    /// </summary>
	  public class AttachControlModel : CommonModelBase{
        #region 事件
        /// <summary>
        /// 清除标题
        /// </summary>
        public event ClearQuestionTitleHandel ClearQuestionTitle;
        #endregion

        #region 属性 - ViewModel

        /// <summary>
        /// Id set by UpdateAttach and copied into every attachment that AddAttach creates.
        /// </summary>
        private string questionId;
        private int attachCount;
        private QuestionType _questionType;

        public QuestionType QuestionType {
            get { return _questionType; }
            set { Set(() => QuestionType, ref _questionType, value); }
        }
        public ObservableCollection<AttachInfoModel> AttachInfoItems {
            get { return attachInfoItems; }
            set { Set(() => AttachInfoItems, ref attachInfoItems, value); }
        }
        public int AttachCount {
            get { return attachCount; }
            set { Set(() => AttachCount, ref attachCount, value); }
        }
        #endregion 属性

        #region 命令

        public ICommand ClearTitleCommand { get; set; }
        public ICommand AddAttachCommand { get; set; }
        public ICommand OpenFileCommand { get; set; }
        public ICommand RemoveAttachCommand { get; set; }

        #endregion

        #region 重写事件

        protected override void Initialize() {
            base.Initialize();

            attachInfoItems = new ObservableCollection<AttachInfoModel>();
            attachCount = 0;
        }

        protected override void RegisterEvent() {
            base.RegisterEvent();

            ClearTitleCommand = new RelayCommand(ClearTitle);
            AddAttachCommand = new RelayCommand(AddAttach);
            OpenFileCommand = new RelayCommand<string>(OpenFile);
            RemoveAttachCommand = new RelayCommand<string>(RemoveAttach);
        }

        protected override void RegisterMessenger() {
            base.RegisterMessenger();

        }

        /// <summary>
        /// 移除附件
        /// </summary>
        /// <param name="fileId"></param>
        private void RemoveAttach(string fileId) {
            var items = attachInfoItems.ToList();
            // Loops over a copy so items can be removed from the observable collection during the
            // loop; every item with the given id is removed.
            foreach (var item in items.Where(m => m.FileId == fileId)) {
                attachInfoItems.Remove(item);
            }
            UpdateAttachCount();
        }

        /// <summary>
        /// 打开文件
        /// </summary>
        /// <param name="fileName"></param>
        private void OpenFile(string fileName) {
            Debug.WriteLine(string.Format("打开文件：{0}", fileName));
            // Only the file name is sent; opening is done by whoever receives the MsgExamFileOpen
            // message.
            Messenger.Default.Send(fileName, MessageTokenEnum.MsgExamFileOpen);
        }
        #endregion 事件

        #region 私有成员

        /// <summary>
        /// 添加附件
        /// </summary>
        private void AddAttach() {
            var param = new AddAttachParam();
            // The receiver fills the parameter object during Send by setting IsAdd and FileNames;
            // nothing is added when IsAdd is false.
            Messenger.Default.Send(param, MessageTokenEnum.ExamStudentAddAttach);
            if (!param.IsAdd) return;
            foreach (var fileName in param.FileNames) {
                attachInfoItems.Add(CreateAttachModel(fileName));
            }
            UpdateAttachCount();
        }

        private AttachInfoModel CreateAttachModel(string fileName) {
            var info = new AttachInfo();
            // Each new attachment gets a fresh random id, which RemoveAttach later matches on.
            info.FileId = System.Guid.NewGuid().ToString();
            info.FileName = fileName;
            info.QuesitonId = questionId;
            var fileInfo = new FileInfo(fileName);
            // The size is read from disk at the moment the file is added.
            info.FileSize = fileInfo.Length;
            return new AttachInfoModel(info);
        }

        private void UpdateAttachCount() {
            AttachCount = attachInfoItems.Count;
        }

        /// <summary>
        /// 去掉左上角题目标题
        /// </summary>
        private void ClearTitle() {
            // With no subscribers there is nothing to post.
            if (null == ClearQuestionTitle) return;
            SyncContextPost(() => ClearQuestionTitle(this,null));
        }
        #endregion 私有成员

        #region 公共成员
        public void UpdateAttach(string questionId,
                                                  IEnumerable<AttachInfo> attachInfos) {
            
            // The existing list is cleared first, so the result holds only the given attachments;
            // a null sequence leaves it empty.
            attachInfoItems.Clear();
            this.questionId = questionId;
            foreach (var info in attachInfos ?? new List<AttachInfo>()) {
                var model = new AttachInfoModel(info);
                // Marks each loaded attachment by whether its file still exists at the stored
                // path.
                model.IsExist = File.Exists(info.FileName);
                attachInfoItems.Add(model);
            }
            UpdateAttachCount();
        }

        public void UpdateQuestionType(QuestionType questionType) {
            QuestionType = questionType;
        }
        #endregion 公共成员

        /// <summary>
        /// Backing field of AttachInfoItems; UpdateAttach, AddAttach and RemoveAttach change its
        /// contents in place, so views bound to it see each addition and removal.
        /// </summary>
        private ObservableCollection<AttachInfoModel> attachInfoItems = new ObservableCollection<AttachInfoModel>();
    }
}
