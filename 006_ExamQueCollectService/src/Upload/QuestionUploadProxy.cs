/*
 * Uploads exam questions to a web service: it first sends any of a question's files that have not
 * yet succeeded, then posts the question as JSON with local file ids swapped for the server ids.
 * Callers enqueue questions, and one long-running task dequeues them in order, waiting while ten
 * or more question ids are marked as uploading. Files are handed to StartUploadData of the base
 * list, and UploadData, overriding the base, creates one UploadService per file; a shared
 * semaphore lets one transfer run at a time. The last file success for a question triggers the
 * question post, and the first error cancels the question's other transfers. Progress and status
 * go out through events, and a Waiting, Failure or Success status clears the state held for that
 * question.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CommonJson;
using ExamQueCollect.Common.Log;
using ExamQueCollect.Common.Upload;
using ExamQueCollect.Model.Common;
using ExamQueCollect.Model.Enum;
using ExamQueCollect.Model.Upload;
using ExamQueCollect.ServiceClient;
using ExamQueCollect.ServiceClient.Upload;
using GalaSoft.MvvmLight.Ioc;
using Newtonsoft.Json;
using UploadStatus = ExamQueCollect.Model.Upload.UploadStatus;

namespace ExamQueCollect.Service.Upload
{
    /// <summary>
    /// 试题上传列表
    /// </summary>
    public class QuestionUploadProxy : UploadList<UploadFileInfo>
    {
        public delegate void QuestionFileUploadCompletedHandel(UploadFileInfo info);

        public delegate void QuestionUploadProgressHandel(QuestionUploadProgressEventArgs arg);

        public delegate void QuestionUploadStatusChangedHandel(QuestionUploadStatusChangedEventArgs arg);

        /// <summary>
        /// 待上传试题
        /// </summary>
        private List<QuestionInfo> uploadQuestionInfos;
        /// <summary>
        /// 上传的进度
        /// </summary>
        private List<QuestionUploadProgressEventArgs> uploadProgressEventArgses;//试题进度
        /// <summary>
        /// 上传文件信息（题目上传使用）
        /// </summary>
        private Dictionary<string, List<UploadService>> dictFiles;
        /// <summary>
        /// 限制同时上传的图片数
        /// </summary>
        static readonly SemaphoreSlim _slim = new SemaphoreSlim(1,1);

        private object lockProcess = new object();
        /// <summary>
        /// Also creates the queue lists that are declared in the enqueue region below.
        /// </summary>
        public QuestionUploadProxy()
        {
            dictFiles = new Dictionary<string, List<UploadService>>();
            uploadQuestionInfos = new List<QuestionInfo>();
            uploadQuestionList = new List<QuestionInfo>();
            uploadingIdList = new List<string>();
            uploadProgressEventArgses = new List<QuestionUploadProgressEventArgs>();
        }

        #region 单例

        private static QuestionUploadProxy instance;

        /// <summary>
        /// Created lazily on first access and then reused.
        /// </summary>
        public static QuestionUploadProxy Instance
        {
            get
            {
                if (null == instance)
                {
                    instance = new QuestionUploadProxy();
                }
                return instance;
            }
        }

        #endregion

        #region 方法

        //上传试题
        public void QuestionUpload(params QuestionInfo[] questionInfos)
        {
            // Only queues the questions; the upload itself starts later on the background queue
            // task.
            EnqueueQuestionInfo(questionInfos);
        }
        /// <summary>
        /// 上传，获取待上传文件列表，发起上传请求
        /// </summary>
        /// <param name="info">试题上传信息</param>
        private void StartQuestionUpload(QuestionInfo info)
        {
            if (null == info) return;
            // Raising Uploading does not clear any state; only Waiting, Failure and Success do.
            OnQuestionUploadStatusChanged(info.Id, QuestionUploadStatus.Uploading);
            // Marks the id as uploading so QueueTask counts it against maxUploadCount. The return
            // value is ignored here, so a duplicate id is still processed.
            AddUploadCount(info.Id, true);
            // ToList runs the iterator to the end, which is what adds the question's progress
            // entry.
            List<UploadFileInfo> uploadFiles = GetUploadFiles(info).ToList();
            //有图片上传
            if (uploadFiles.Any())
            {
                lock (lockProcess)
                {
                    // Must be stored before the files start, because the last file's success looks
                    // the question up here.
                    uploadQuestionInfos.Add(info);
                }
                UploadFiles(uploadFiles.ToArray());
            }
            else
            {
                //没有图片上传，直接上传试题到服务器
                UploadQuestion(info);
            }
        }
        //有图片需要上传
        private IEnumerable<UploadFileInfo> GetUploadFiles(QuestionInfo info)
        {
            // A null or empty file list yields nothing, so the question is posted straight away.
            if (null != info.UploadFileInfos && info.UploadFileInfos.Any())
            {
                //检查错误
                if (info.UploadFileInfos.All(m => m.UploadStatus == ExamQueCollect.Model.Enum.UploadStatus.Error))
                {
                    // When every file is in Error, nothing is yielded and no progress entry is
                    // made, so the question is posted without retrying its files.
                    yield break;
                }
                long totalSize  = 0 ;
                long uploadSize = 0;
                int totalCount = 0;
                int uploadCount = 0;
                foreach (var fileInfo in info.UploadFileInfos)
                {
                    totalSize += fileInfo.FileSize;
                    totalCount++;
                    if (fileInfo.UploadStatus != ExamQueCollect.Model.Enum.UploadStatus.Success)
                    {
                        // Any status other than Success is sent again. Already-succeeded files
                        // only count toward the totals. For example, three files of 100 bytes with
                        // one succeeded give totals 3/300, uploaded 1/100, and two files yielded.
                        yield return fileInfo;
                        continue;
                    }
                    uploadCount++;
                    uploadSize += fileInfo.FileSize;
                }
                var eventArgs = new QuestionUploadProgressEventArgs();
                eventArgs.FileUploadSize = new Dictionary<string, long>();
                eventArgs.QuestionId = info.Id;
                eventArgs.TotalFileCount = totalCount;
                eventArgs.UploadFileCount = uploadCount;
                eventArgs.TotalFileSize = totalSize;
                eventArgs.UploadFileSize = uploadSize;
                // Runs only after the caller has enumerated every item; a partial enumeration
                // would leave no progress entry.
                uploadProgressEventArgses.Add(eventArgs);
            }
        }
        //上传试题到服务器
        private void UploadQuestion(QuestionInfo info)
        {
            bool uploadIsSuccess = true;
            try
            {
                 // Exceptions from serializing or posting are caught below and count as failure.
                 uploadIsSuccess = UploadQuestionToService(info);
            }
            catch(Exception ex)
            {
                LogHelper.ErrorFormat("上传试题异常：{0}", ex);
                uploadIsSuccess = false;
            }
            // On removal AddUploadCount always returns true, so the status event is raised after
            // every post.
            bool isChange = AddUploadCount(info.Id, false);
            if (isChange)
            {
                QuestionUploadStatus status = uploadIsSuccess ? QuestionUploadStatus.Success : QuestionUploadStatus.Failure;
                OnQuestionUploadStatusChanged(info.Id, status);
            } 
        }

        private bool UploadQuestionToService(QuestionInfo questionInfo)
        {
            // Works on a clone, so the caller's question keeps its local file ids.
            var tempQuestionInfo = ReplaceQuestionFileId(questionInfo);

            var dic = new Dictionary<string, object>();
            dic["questionJson"] = tempQuestionInfo.JsonSerializeObject();
            // The service is resolved from the SimpleIoc container on each call; whatever
            // GetIsSuccess(1) returns becomes the result.
            return SimpleIoc.Default.GetInstance<AbstractService>()
                .QueryStrPostWebService<Json_ResposeResultDefault>("third/renvarix/uploadQuestionByUser.htm", dic, null, null)
                .GetIsSuccess(1);
        }

        private void UploadQuestion(string questionId)
        {
            QuestionInfo info;
            lock (lockProcess)
            {
                // Lookup and removal share one lock, so only one caller gets the question; a
                // question already cleared by a status change returns silently.
                info = uploadQuestionInfos.FirstOrDefault(m => m.Id == questionId);
                if (null == info) return;
                uploadQuestionInfos.Remove(info);
            }
            UploadQuestion(info);
        }
        /// <summary>
        /// 替换题目中图片（答案、解析）
        /// </summary>
        private QuestionInfo ReplaceQuestionFileId(QuestionInfo val)
        {
            QuestionInfo questionInfo = val.Clone();
            if (null != questionInfo.UploadFileInfos)
            {
                //编辑时附件有修改
                if (questionInfo.AttachInfos != null && questionInfo.AttachInfos.Any() && questionInfo.UploadFileInfos != null && questionInfo.UploadFileInfos.Any())
                {
                    // Holds the server ids of attachments in AttachInfos order. An attachment with
                    // no matching upload entry is left out.
                    List<string> fileIdList = new List<string>();
                    foreach (var attachInfo in questionInfo.AttachInfos)
                    {
                        Console.WriteLine(attachInfo.FileName);
                        var uploadInfo =
                            questionInfo.UploadFileInfos.FirstOrDefault(m => m.FileId == attachInfo.FileId);
                        if (uploadInfo != null)
                        {
                            fileIdList.Add(uploadInfo.UploadFileId);
                        }
                    }
                    questionInfo.AttachIds = fileIdList;
                }
                foreach (var uploadFile in questionInfo.UploadFileInfos)
                {
                    // Only non-attachment files are embedded in text, so only their ids are
                    // replaced in the title, answer and analysis of the question and each child.
                    if (!uploadFile.IsAttach)
                    {
                        ReplaceImageId(questionInfo, uploadFile.FileId, uploadFile.UploadFileId);
                        if (null != questionInfo.ChildQuestionInfos)
                        {
                            foreach (var item in questionInfo.ChildQuestionInfos)
                            {
                                ReplaceImageId(item, uploadFile.FileId, uploadFile.UploadFileId);
                            }
                        }
                    }
                }
            }
            if (null != val.ChildQuestionInfos)
            {
                var tempList = new List<ChildQuestion>();

                // Child questions are rebuilt from the clone's, which carry the server ids, with
                // only the listed fields. Any other field keeps the ChildQuestion default.
                foreach (var childQuestion in questionInfo.ChildQuestionInfos)
                {
                    var addChildQuestion = new ChildQuestion();

                    addChildQuestion.Analysis = childQuestion.Analysis;
                    addChildQuestion.Answer = childQuestion.Answer;
                    addChildQuestion.AnswerState = childQuestion.AnswerState;
                    addChildQuestion.OptionNumber = childQuestion.OptionNumber;
                    addChildQuestion.QuestionType = childQuestion.QuestionType;
                    addChildQuestion.Sequence = childQuestion.Sequence;
                    addChildQuestion.Title = childQuestion.Title;
                    tempList.Add(addChildQuestion);
                }
                questionInfo.ChildQuestionInfos = tempList;
            }
            return questionInfo;
        }
        /// <summary>
        /// 替换题目中图片ID
        /// </summary>
        private void ReplaceImageId(ChildQuestion info, string srcStr, string replaceStr)
        {
            if (info.Title != null)
            {
                // Plain string replace: every occurrence of the local id in the text is changed,
                // including any that sits inside a longer string.
                info.Title = info.Title.Replace(srcStr, replaceStr);
            }
            if (info.Answer != null)
            {
                info.Answer = info.Answer.Replace(srcStr, replaceStr);
            }
            if (info.Analysis != null)
            {
                info.Analysis = info.Analysis.Replace(srcStr, replaceStr);
            }
        }
        /// <summary>
        /// 批量上传图片
        /// </summary>
        private void UploadFiles(params UploadFileInfo[] files)
        {
            foreach (var file in files)
            {
                // Each file goes through the base list's StartUploadData; the results come back
                // through HttpUploadOnUploadCompleted.
                StartUploadData(file);
            }
        }


        #endregion

        #region 事件

        /// <summary>
        /// 文件上传单个完成事件
        /// </summary>
        public event QuestionFileUploadCompletedHandel QuestionFileUploadCompleted;
        private void OnQuestionFileUploadCompleted(UploadFileInfo info)
        {
            // The handler is invoked synchronously on the upload's completion thread.
            if (null == QuestionFileUploadCompleted) return;
            QuestionFileUploadCompleted(info);
        }
        /// <summary>
        /// 上传进度事件
        /// </summary>
        public event QuestionUploadProgressHandel QuestionUploadProgress;
        /// <summary>
        /// 上传状态改变
        /// </summary>
        public event QuestionUploadStatusChangedHandel QuestionUploadStatusChanged;

        private void OnQuestionUploadStatusChanged(string questionId, QuestionUploadStatus status)
        {
            switch (status)
            {
                case QuestionUploadStatus.Waiting://恢复等待
                case QuestionUploadStatus.Failure://上传失败
                case QuestionUploadStatus.Success://上传成功
                    lock (lockProcess)
                    {
                        // Clearing here means that if a file succeeds late, UploadQuestion(string)
                        // finds nothing and does not post the question.
                        uploadQuestionInfos.RemoveAll(m => m.Id == questionId);
                    }
                    uploadProgressEventArgses.RemoveAll(m => m.QuestionId == questionId);
                    break;
            }
            if (null == QuestionUploadStatusChanged) return;
            var eventArgs = new QuestionUploadStatusChangedEventArgs();
            eventArgs.QuestionId = questionId;
            eventArgs.QuestionUploadStatus = status;
            QuestionUploadStatusChanged(eventArgs);
        }
        /// <summary>
        /// 上传进度
        /// </summary>
        private void OnQuestionUploadProgress(UploadFileInfo info, long uploadSize, bool isCompleted = false)
        {
            if (null == QuestionUploadProgress) return;
            // Without the question's entry, or without an entry for this file (added in
            // UploadData), the update is dropped.
            var eventArgses = uploadProgressEventArgses.FirstOrDefault(m => m.QuestionId == info.QuestionId);
            if (null == eventArgses)
            {
                return;
            }
            if (!eventArgses.FileUploadSize.ContainsKey(info.FileId)) return;
            lock (lockProcess)
            {
                var tempUploadSize = eventArgses.FileUploadSize[info.FileId];
                // Progress arrives as a running total per file, so only the change since the last
                // report is added. For example, if 300 bytes were recorded and 500 are now
                // reported, 200 is added to UploadFileSize and 500 is stored.
                var progress = uploadSize - tempUploadSize;
                eventArgses.FileUploadSize[info.FileId] = uploadSize;
                eventArgses.UploadFileSize += progress;
            }
            QuestionUploadProgress(eventArgses);
        }
        #endregion

        #region 父类实现

        /// <summary>
        /// 检查图片不重复
        /// </summary>
        protected override bool CheckDataCanUpload(IEnumerable<UploadFileInfo> datas, UploadFileInfo t)
        {
            // Returns false when a file with the same FileName is already in datas, so one path is
            // not queued twice.
            return datas.All(m => m.FileName != t.FileName);
        }
        /// <summary>
        /// 上传文件
        /// </summary>
        protected override async void UploadData(UploadFileInfo t)
        {
            base.UploadData(t);
            lock (lockProcess)
            {
                var eventArgs = uploadProgressEventArgses.FirstOrDefault(m => m.QuestionId == t.QuestionId);
                // Done once per file id: the file's byte count starts at 0, and UploadFileCount is
                // increased as each file starts.
                if (null != eventArgs && !eventArgs.FileUploadSize.ContainsKey(t.FileId))
                {
                    eventArgs.FileUploadSize.Add(t.FileId, 0);
                    eventArgs.UploadFileCount++;
                }
            }
            var httpUpload = new UploadService();
            // Registered before waiting on the semaphore, so a cancel or an error on another file
            // can reach this upload while it waits.
            AddDict(t.QuestionId, httpUpload);

            httpUpload.UploadCompleted += HttpUploadOnUploadCompleted;
            httpUpload.UploadProgress += HttpUploadOnUploadProgress;

            // The blocking Wait runs on a thread-pool thread, so the caller is not held while
            // another transfer runs.
            await Task.Run(() => _slim.Wait());
            try
            {
                await httpUpload.StartUpload(t.FileName, t, t.FileId);
            }
            finally
            {
                // Released even if StartUpload throws, so later uploads are not blocked.
                _slim.Release();
            }
        }
        private void AddDict(string questionId, UploadService httpUpload)
        {
            // Files of one question start on the queue thread while completions of others start
            // further files on upload threads, so dictFiles is only touched under lockProcess.
            lock (lockProcess)
            {
                if (dictFiles.ContainsKey(questionId))
                {
                    dictFiles[questionId].Add(httpUpload);
                    return;
                }
                var listHttpUpload = new List<UploadService>();
                listHttpUpload.Add(httpUpload);
                dictFiles.Add(questionId, listHttpUpload);
            }
        }
        private void HttpUploadOnUploadProgress(object sender, UploadProgressEventArgs arg)
        {
            var info = arg.Argment as UploadFileInfo;
            OnQuestionUploadProgress(info, arg.UploadSize);
        }
        public void CancelUploadQuestion(string questionId)
        {
            try
            {
                // Drops copies of the question that have not yet been dequeued.
                lock (lockQueue)
                {
                    uploadQuestionList.RemoveAll(m => m.Id == questionId);
                }
                UploadCancelNot(m => m.QuestionId == questionId);
                
                lock (lockProcess)
                {
                    // Removing the entry before cancelling makes any later completions of these
                    // uploads find no entry and be ignored.
                    if (dictFiles.ContainsKey(questionId))
                    {
                        var httpUploads = dictFiles[questionId];
                        dictFiles.Remove(questionId);

                        foreach (var item in httpUploads)
                        {
                            item.CancelUpload();
                        }
                    }
                }

                AddUploadCount(questionId, false);
                // Waiting clears the held question and its progress, so the question can be queued
                // again.
                OnQuestionUploadStatusChanged(questionId, QuestionUploadStatus.Waiting);
            }
            catch (Exception)
            {
            }
        }
        private bool UploadFileError(UploadFileInfo info)
        {
            lock (lockProcess)
            {
                // Only the first failing file of a question finds the entry; later failures return
                // false and raise no second Failure.
                if (dictFiles.ContainsKey(info.QuestionId))
                {
                    if (AddUploadCount(info.QuestionId, false))
                    {
                        OnQuestionUploadStatusChanged(info.QuestionId, QuestionUploadStatus.Failure);
                    }

                    var httpUploads = dictFiles[info.QuestionId];
                    dictFiles.Remove(info.QuestionId);
                    foreach (var item in httpUploads)
                    {
                        // The failed upload itself is skipped; every other upload of the question
                        // is cancelled.
                        if (item.Key == info.FileId) continue;
                        item.CancelUpload();
                    }
                    return true;
                }
            }
            return false;
        }
        private void UploadFileSuccess(UploadFileInfo info, long fileSize)
        {
            OnQuestionFileUploadCompleted(info);
            // When the last upload for the question is removed, the question text is sent with
            // server ids. Otherwise the file's full size is reported as its final progress. Both
            // happen outside the lock, so a slow send does not hold up the other uploads.
            bool isLast;
            lock (lockProcess)
            {
                // A missing entry means the question already failed or was cancelled, so this
                // success is ignored.
                if (!dictFiles.ContainsKey(info.QuestionId)) return;
                var httpUploads = dictFiles[info.QuestionId];
                httpUploads.RemoveAll(m => m.Key == info.FileId);
                isLast = !httpUploads.Any();
                if (isLast)
                {
                    dictFiles.Remove(info.QuestionId);
                }
            }
            if (isLast)
            {
                // The last remaining file has succeeded, so the question text can now carry every
                // server id.
                UploadQuestion(info.QuestionId);
            }
            else
            {
                OnQuestionUploadProgress(info, fileSize, true);
            }
        }
        private void HttpUploadOnUploadCompleted(object sender, UploadCompletedEventArgs arg)
        {
            var info = arg.Argment as UploadFileInfo;
            switch (arg.Status)
            {
                // Waiting, Uploading and DataAnalysis arriving as a completion status are all
                // handled like Error.
                case UploadStatus.Waiting:
                case UploadStatus.Uploading:
                case UploadStatus.DataAnalysis:
                case UploadStatus.Error:
                    UploadError(info);
                    UploadFileError(info);
                    break;
                case UploadStatus.Cancel:
                case UploadStatus.Suspend:
                    UploadCancel(info);
                    break;
                case UploadStatus.Success:
                    UploadSuccess(info);
                    // A success with no server file id can't be used in the text. It is turned
                    // into Error and sent through this method again, so it takes the error branch.
                    if (!string.IsNullOrEmpty(arg.FileId))
                    {
                        info.UploadFileId = arg.FileId;
                        UploadFileSuccess(info, arg.FileSize);
                    }
                    else
                    {
                        arg.Status = UploadStatus.Error;
                        HttpUploadOnUploadCompleted(null, arg);
                    }
                    break;
                default:
                    // Thrown for a status outside the handled values.
                    throw new ArgumentOutOfRangeException();
            }
        }

        #endregion

        #region 入队
        //出队入队锁
        private object lockQueue = new object();

        //等待上传队列
        List<QuestionInfo> uploadQuestionList;

        //上传异步任务
        private Task queueTask;

        //锁
        private object lockUpload = new object();

        //正在上传ID
        List<string> uploadingIdList;

        /// <summary>
        /// Upper limit on question ids in uploadingIdList; QueueTask does not dequeue while the
        /// count is at this limit or above it.
        /// </summary>
        private int maxUploadCount = 10;
        //试题上传入队
        private void EnqueueQuestionInfo(params QuestionInfo[] questionInfos)
        {
            lock (lockQueue)
            {
                foreach (var item in questionInfos)
                {
                    // Appended in order, so questions are dequeued first in, first out.
                    uploadQuestionList.Add(item);
                }
            }
            CreateQueueTask();
        }
        //创建队列任务
        private void CreateQueueTask()
        {
            lock (lockUpload)
            {
                // Only one queue task is ever created, since queueTask is set once and never
                // cleared.
                if (null != queueTask) return;
                queueTask = Task.Factory.StartNew(QueueTask, TaskCreationOptions.LongRunning);
            }
        }
        //队列任务
        private void QueueTask()
        {
            while (true)
            {
                QuestionInfo uploadQuestion = null;
                bool task = false;
                // Polls every 200 ms until finishing or cancelled questions are removed from the
                // uploading list.
                while (uploadingIdList.Count >= maxUploadCount)
                {
                    Thread.Sleep(200);
                    continue;
                }
                lock (lockQueue)
                {
                    task = TryDequeue(ref uploadQuestion);
                }

                if (!task)
                {
                    Thread.Sleep(200);
                    continue;
                }

                Thread.Sleep(10);

                // Runs on the queue thread. File uploads start from here, but the question post
                // runs later on an upload thread.
                StartQuestionUpload(uploadQuestion);
            }
        }
        //出队
        private bool TryDequeue(ref QuestionInfo info)
        {
            // The caller holds lockQueue. The first item is taken and then removed at index 0.
            var list = uploadQuestionList.ToList();
            if (list.Any())
            {
                info = list.First();
                uploadQuestionList.RemoveAt(0);
                return true;
            }
            return false;
        }
        private bool AddUploadCount(string questionId, bool isAdd)
        {
            bool isChange = true;
            lock (lockUpload)
            {
                if (isAdd)
                {
                    // Adding an id already present returns false, so callers can tell a duplicate.
                    if (!uploadingIdList.Contains(questionId))
                    {
                        uploadingIdList.Add(questionId);
                    }
                    else
                    {
                        isChange = false; 
                    }
                }
                else
                {
                    // Removing returns true whether or not the id was present.
                    uploadingIdList.Remove(questionId);
                }
            }
            return isChange;
        }
        #endregion
    }
}
