/*
 * Holds the subject, body and attachment list for composing a broadcast notice. Initialize must
 * run before AddAttach or the upload methods, because it creates the attachment collection, and
 * RegisterEvent creates the two commands. AddAttach picks one file at a time. It rejects the file
 * if the count limit is reached, if the path is already listed, or if it has a .bat or .exe
 * extension, and each model it adds carries a removal callback that keeps AttachCount in step with
 * the collection. UploadNoticeFile returns an unstarted task. It uploads every attachment not yet
 * marked successful in parallel, waits for all of them, and then converts the whole list to Filevo
 * objects.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Command;
using Microsoft.Win32;
using WelriLix.PlainObject.MvcModel.Message;
using WelriLix.Services.FileService;
using WelriLix.ViewModels.Common;
using GalaSoft.MvvmLight.Ioc;
using System;
using System.IO;
using System.Threading;
using WelriLix.Common.Http;
using WelriLix.Common;
using System.Windows.Input;

namespace WelriLix.ViewModels.Notice
{
    public class NoticeSendBodyControlModel : CommonModelBase
    {
        /// <summary>
        /// 附件上传Items
        /// </summary>
        public ObservableCollection<AttachInfoModel> AttachItems
        {
            get
            {
                return _attachItems;
            }
            set
            {
                Set(() => AttachItems, ref _attachItems, value);
            }
        }

        /// <summary>
        /// 广播主题
        /// </summary>
        public string NoticeSubject
        {
            get
            {
                return _noticeSubject;
            }
            set
            {
                Set(() => NoticeSubject, ref _noticeSubject, value);
            }
        }

        /// <summary>
        /// 广播内容
        /// </summary>
        public string NoticeContent
        {
            get
            {
                return _noticeContent;
            }
            set
            {
                Set(() => NoticeContent, ref _noticeContent, value);
            }
        }

        /// <summary>
        /// 剩余可输入正文字数
        /// </summary>
        public int ResidualBodyCount
        {
            get
            {
                return _residualBodyCount;
            }
            set
            {
                Set(() => ResidualBodyCount, ref _residualBodyCount, value);
            }
        }

        /// <summary>
        /// 附件添加数量限制
        /// </summary>
        public int AttachMaxCount
        {
            get
            {
                return _attachMaxCount;
            }
            set
            {
                Set(() => AttachMaxCount, ref _attachMaxCount, value);
            }
        }

        /// <summary>
        /// 已添加附件数量
        /// </summary>
        public int AttachCount
        {
            get
            {
                return _attachCount;
            }
            set
            {
                Set(() => AttachCount, ref _attachCount, value);
            }
        }

        /// <summary>
        /// 正文字数限制
        /// </summary>
        public int MaxBodyLength
        {
            get
            {
                return _maxBodyLength;
            }
            set
            {
                Set(() => MaxBodyLength, ref _maxBodyLength, value);
            }

        }

        #region ICommand

        /// <summary>
        /// 添加附件Command
        /// </summary>
        public ICommand AddAttachCommand { get; set; }

        /// <summary>
        /// Meant to be fired on body edits so that ResidualBodyCount is recomputed.
        /// </summary>
        public ICommand BodyTextChangedCommand { get; set; }

        #endregion

        #region 重写

        protected override void Initialize()
        {
            base.Initialize();

            _attachItems = new ObservableCollection<AttachInfoModel>();
        }

        protected override void RegisterEvent()
        {
            base.RegisterEvent();

            AddAttachCommand = new RelayCommand(AddAttach);
            BodyTextChangedCommand = new RelayCommand(BodyTextChanged);

        }

        private void BodyTextChanged()
        {
            // Subtracts the current content length from the limit. For example, a limit of L with
            // 30 characters typed gives L-30.
            ResidualBodyCount = _maxBodyLength - _noticeContent?.Length ?? 0;
        }

        #endregion

        private void AddAttach()
        {
            // The count limit is checked before the file dialog opens, so a full list never shows
            // the picker.
            if (_attachCount >= _attachMaxCount)
            {
                ShowDialog(string.Format("最多只能添加{0}个文件", _attachMaxCount), "提示");
                return;
            }

            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Title = "选择广播文件";
            openFileDialog.Multiselect = false;
            bool? result = openFileDialog.ShowDialog();

            // A cancelled or closed dialog gives false or null, and both leave the list unchanged.
            if (result == null)
                return;

            if (!result.Value)
                return;

            string fileName = openFileDialog.FileName;

            // Duplicates are found by exact string equality on FilePath, so the same file reached
            // by a path with different letter case is not matched.
            if (CheckFileIsExists(fileName))
            {
                ShowDialog("此文件已经存在", "提示");
                return;
            }

            // A file with no extension is allowed. The comparison lower-cases the extension, so
            // ".EXE" is rejected as well.
            if (!CheckFileExtentValid(fileName))
            {
                ShowDialog("添加失败，发送的文件格式不能是.bat或.exe", "提示");
                return;
            }

            AttachInfoModel model = CreateAttachModel(fileName);

            // A null model from the factory adds nothing and leaves AttachCount unchanged.
            if (model == null)
                return;

            _attachItems.Add(model);
            AttachCount += 1;
        }

        /// <summary>
        /// 检测文件格式是否有效（不能是bat或exe格式）
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        private bool CheckFileExtentValid(string fileName)
        {
            string exten = System.IO.Path.GetExtension(fileName);
            if (string.IsNullOrEmpty(exten))
            {
                return true;
            }
            exten = exten.ToLower();
            if (exten == ".bat" || exten == ".exe")
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 检测文件是否已存在
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        private bool CheckFileIsExists(string fileName)
        {
            List<AttachInfoModel> lst = _attachItems.ToList();
            return lst.Exists(m => m.FilePath == fileName);
        }

        /// <summary>
        /// 创建附件VM
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        private AttachInfoModel CreateAttachModel(string fileName)
        {
            // The callback decrements AttachCount only when Remove actually found the item.
            // Removing the same attachment twice therefore cannot push the count below the number
            // of items.
            return AttachInfoModel.CreateAttachInfoModel(fileName, (obj) =>
            {
                if (_attachItems.Remove(obj))
                {
                    AttachCount -= 1;
                }
            });
        }

        /// <summary>
        /// 判断是否存在错误文件
        /// </summary>
        /// <returns></returns>
        public bool IsExistError()
        {
            // Send checks these IsError flags before any upload starts.
            List<AttachInfoModel> list = _attachItems.ToList();
            return list.Exists(m => m.IsError);
        }

        /// <summary>
        /// 上传文件
        /// </summary>
        /// <returns></returns>
        public Task<KeyValuePair<bool, List<Filevo>>> UploadNoticeFile()
        {
            // The task is created unstarted, so the caller must call Start. An empty list gives
            // (true, null), and a null file list means no attachments.
            return new Task<KeyValuePair<bool, List<Filevo>>>(() =>
            {
                List<AttachInfoModel> list = _attachItems.ToList();
                if (!list.Any())
                {
                    return new KeyValuePair<bool, List<Filevo>>(true, null);
                }

                // Items with status 2 (uploaded successfully) are skipped. A second send after a
                // partial failure therefore uploads only the items that are still pending or
                // failed.
                List<AttachInfoModel> tmpList = list.Where(m => m.UploadStatus != 2).ToList();
                if (tmpList.Any())
                {
                    List<Task> tasks = new List<Task>();
                    tmpList.ForEach(m =>
                    {
                        var task = UpdateNoticeFile(m);
                        tasks.Add(task); task.Start();
                    });
                    // WaitAll blocks the thread running the outer task until every upload task has
                    // ended.
                    Task.WaitAll(tasks.ToArray());

                    // A single item with status 3 (failed) makes the whole result false, and no
                    // file list is returned.
                    if (tmpList.Exists(m => m.UploadStatus == 3))
                    {
                        return new KeyValuePair<bool, List<Filevo>>(false, null);
                    }
                }

                // The result list includes every attachment, including those uploaded in an
                // earlier attempt.
                List<Filevo> lst = new List<Filevo>();
                list.ForEach(m =>
                {
                    lst.Add(m.ConvertFileInfo());
                });

                return new KeyValuePair<bool, List<Filevo>>(true, lst);
            });
        }

        /// <summary>
        /// 上传文件
        /// </summary>
        /// <param name="model"></param>
        private Task UpdateNoticeFile(AttachInfoModel model)
        {
            return new Task(() =>
            {
                // Each upload uses its own FileUploadService instance. The AutoResetEvent turns
                // the service's completion event into a blocking wait, so the task ends only after
                // UploadCompleted has fired.
                AutoResetEvent mEvent = new AutoResetEvent(false);
                FileUploadService fileService = SimpleIoc.Default.GetInstanceWithoutCaching<FileUploadService>();
                fileService.UploadCompleted += (sender, args) => 
                {
                    // Status 2 means success and 3 means failure. FileKey is taken from the event
                    // arguments in both cases.
                    model.UploadStatus = args.Status == UploadStatus.Success ? 2 : 3;
                    model.ProgressStr = args.Status == UploadStatus.Success ? "上传成功" : "上传失败";
                    model.FileKey = args.FileId;
                    mEvent.Set();
                };
                fileService.UploadProgress += (sender, args) => 
                {
                    model.ProgressStr = string.Format("{0}%", args.UploadPercent);
                };

                // Status 1 marks the item as in progress before the upload begins.
                model.UploadStatus = 1;
                fileService.StartUpload(model.FilePath, null, false, true);
                mEvent.WaitOne();
            });
        }

        private int _attachCount;

        /// <summary>
        /// The field is static and shared by every instance. Its initializer runs before instance
        /// fields, so _residualBodyCount starts at the full limit.
        /// </summary>
        private static int _maxBodyLength = MessContentLength.NOTICEMAXLENGTH;

        private string _noticeContent;

        private string _noticeSubject;


        private ObservableCollection<AttachInfoModel> _attachItems;

        /// <summary>
        /// The default limit is 5 attachments. AddAttach compares it against _attachCount.
        /// </summary>
        private int _attachMaxCount = 5;

        private int _residualBodyCount = _maxBodyLength;
    }
}
