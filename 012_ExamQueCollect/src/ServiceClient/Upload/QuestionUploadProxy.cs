/*
 * Queues questions for upload and runs them on one background worker that keeps at most ten
 * questions in progress at a time. For each question it takes from the queue, it starts an HTTP
 * upload for every file still marked UnUpload. It tracks the running helpers per question in
 * dictFiles and keeps byte and file counts in a per-question progress record. When the last
 * registered helper of a question succeeds, the question is cloned, local file ids in its text are
 * replaced by server ids, and it is posted as JSON to the service. A failed file cancels the
 * question's other uploads; finishing, failing or cancelling a question frees its slot and is
 * reported through QuestionUploadStatusChanged.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ExamQueCollect.Common.Log;
using ExamQueCollect.Common.Upload;
using ExamQueCollect.Model.Common;
using ExamQueCollect.Model.Enum;
using ExamQueCollect.Model.JsonModel;
using ExamQueCollect.Model.Upload;
using Newtonsoft.Json;

namespace ExamQueCollect.ServiceClient.Upload
{
    /// <summary>
    /// 上传试题附件代理类
    /// </summary>
    public class QuestionUploadProxy:UploadList<UploadFileInfo>
    {
        /// <summary>
        /// 正在上传的试题列表
        /// </summary>
        private List<QuestionInfo> uploadQuestionInfos;
        /// <summary>
        /// 试题中文件上传进度的信息（保存的为了显示给用户）
        /// </summary>
        private List<QuestionUploadProgressEventArgs> uploadProgressEventArgses;
        /// <summary>
        /// 文件上传对应的httpUploader
        /// </summary>
        private readonly Dictionary<string, List<HttpUploadHelper>> dictFiles;
        /// <summary>
        /// 单实例
        /// </summary>
        private static QuestionUploadProxy instance;
        /// <summary>
        /// Handlers receive the question's shared progress record, so a subscriber sees the same
        /// object each time with its counters updated in place.
        /// </summary>
        public delegate void QuestionUploadProgressHandel(QuestionUploadProgressEventArgs arg);

        public delegate void QuestionUploadStatusChangedHandel(QuestionUploadStatusChangedEventArgs arg);
        public delegate void QuestionFileUploadCompletedHandel(UploadFileInfo info);
        /// <summary>
        /// 试题上传进度改变触发的事件
        /// </summary>
        public event QuestionUploadProgressHandel QuestionUploadProgress;
        /// <summary>
        /// 试题上传状态改变触发的事件
        /// </summary>
        public event QuestionUploadStatusChangedHandel QuestionUploadStatusChanged;

        /// <summary>
        /// Raised for each file whose upload succeeded and whose server id was parsed, before the
        /// question itself is submitted; info.UploadFileId already holds the server id by then.
        /// </summary>
        public event QuestionFileUploadCompletedHandel QuestionFileUploadCompleted;

        /// <summary>
        /// Fills all five lists, including the queue and in-progress lists declared in the thread
        /// section further down; the lock objects and maxUploadCount come from their field
        /// initializers.
        /// </summary>
        public QuestionUploadProxy()
        {
            dictFiles = new Dictionary<string, List<HttpUploadHelper>>();
            uploadQuestionInfos = new List<QuestionInfo>();
            uploadQuestionList = new List<QuestionInfo>();
            uploadingIdList = new List<string>();
            uploadProgressEventArgses = new List<QuestionUploadProgressEventArgs>();
        }
        /// <summary>
        /// 单实例
        /// </summary>
        public static QuestionUploadProxy Instance
        {
            // Created on first access; callers that go through Instance share one queue, one
            // worker task and one set of progress records.
            get { return instance ?? (instance = new QuestionUploadProxy()); }
        }

        private void OnQuestionFileUploadCompleted(UploadFileInfo info)
        {
            if (QuestionFileUploadCompleted == null)
                return;
            QuestionFileUploadCompleted(info);
        }

        /// <summary>
        /// 通知试题上传状态已经发生变化
        /// </summary>
        /// <param name="questionId"></param>
        /// <param name="status"></param>
        private void OnQuestionUploadStatusChanged(string questionId, QuestionUploadStatus status)
        {
            // Finishing states (None on cancel, UploadError, UploadSuccess) drop the question from
            // uploadQuestionInfos and remove its progress record, while Uploading leaves both in
            // place. Dropping it from uploadQuestionInfos is what makes a later
            // UploadQuestion(string) for a cancelled question return without submitting.
            switch (status)
            {
                case QuestionUploadStatus.None:
                case QuestionUploadStatus.UploadError:
                case QuestionUploadStatus.UploadSuccess:
                    lock (lockProcess)
                    {
                        uploadQuestionInfos.RemoveAll(m => m.Id == questionId);
                    }
                    uploadProgressEventArgses.RemoveAll(m => m.QuestionId == questionId);
                    break;
            }
            if (QuestionUploadStatusChanged == null)
                return;
            QuestionUploadStatusChangedEventArgs args = new QuestionUploadStatusChangedEventArgs();
            args.QuestionId = questionId;
            args.QuestionUploadStatus = status;
            QuestionUploadStatusChanged(args);
        }

        #region 处理附件上传事件

        /// <summary>
        /// 通知某个文件上传进度已经发生了变化
        /// </summary>
        /// <param name="info"></param>
        /// <param name="uploadSize"></param>
        /// <param name="isCompleted"></param>
        private void OnQuestionUploadProgress(UploadFileInfo info, long uploadSize, bool isCompleted = false)
        {
            // Nothing is recorded while no handler is attached, so byte counts only advance from
            // callbacks seen while QuestionUploadProgress has a subscriber.
            if (QuestionUploadProgress == null)
                return;
            var arg = uploadProgressEventArgses.FirstOrDefault(m => m.QuestionId == info.QuestionId);
            if (arg == null)
                return;
            // The file must have been registered with 0 bytes by UploadData; callbacks for
            // unregistered files or for questions without a progress record are ignored.
            if (!arg.FileUploadSize.ContainsKey(info.FileId))
                return;
            
            lock (lockProcess)
            {
                // Callers pass the cumulative bytes sent for the file, so only the difference is
                // added to the question total. Example: the file had 400 recorded and a callback
                // reports 1000, so incSize is 600, the file entry becomes 1000 and UploadFileSize
                // grows by 600; a final call with the full size adds just the remainder.
                long uploadedSize = arg.FileUploadSize[info.FileId];
                long incSize = uploadSize - uploadedSize;
                arg.FileUploadSize[info.FileId] = uploadSize;
                arg.UploadFileSize += incSize;
            }
            QuestionUploadProgress(arg);

        }

        #endregion

        #region 试题上传相关



        /// <summary>
        /// 上传试题
        /// </summary>
        /// <param name="questionInfos">试题列表</param>
        public void QuestionUpload(params QuestionInfo[] questionInfos)
        {
           
            // Only queues the questions; the upload itself starts later on the worker thread once
            // a slot is free.
            EnqueueQuestionInfo(questionInfos);
        }


        /// <summary>
        /// 开始上传试题
        /// </summary>
        /// <param name="info"></param>
        private void StartQuestionUpload(QuestionInfo info)
        {
            if (info == null)
                return;
            // Reports Uploading before any file starts, then claims a slot in uploadingIdList that
            // UploadQuestion, UploadFileError or CancelUploadQuestion later release.
            OnQuestionUploadStatusChanged(info.Id,QuestionUploadStatus.Uploading);
            AddUploadCount(info.Id, true);
            // ToList runs the iterator to its end, which is when GetUploadFiles adds the progress
            // record, so the record exists before UploadData looks for it.
            var files = GetUploadFiles(info).ToList();

            // The question is parked in uploadQuestionInfos so the last successful file can find
            // and submit it; with nothing to send, it is submitted at once on this thread.
            if (files.Any())
            {
                lock (lockProcess)
                {
                    uploadQuestionInfos.Add(info);
                }
                UploadFiles(files.ToArray());
            }
            else
            {
                UploadQuestion(info);
               
            }

        }

        /// <summary>
        /// 获取上传的文件列表
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        private  IEnumerable<UploadFileInfo> GetUploadFiles(QuestionInfo info)
        {
            // Nothing is yielded and no progress record is made when there are no files or all are
            // already UploadSuccess. Every file adds to the totals, but only UnUpload files are
            // yielded, and any other status counts as already uploaded. Example: sizes 100
            // (UploadSuccess), 200 and 300 (UnUpload) yield two files and give TotalFileCount 3,
            // UploadFileCount 1, TotalFileSize 600, UploadFileSize 100.
            if (info.UploadFileInfos!=null&&info.UploadFileInfos.Any()&&!info.UploadFileInfos.All(m => m.UploadStatus == ExamQueCollect.Model.Enum.UploadStatus.UploadSuccess))
            {
                long totalSize = 0;
                long uploadedSize = 0;
                int totalCount = 0;
                int uploadedCount = 0;
                foreach (var uploadFileInfo in info.UploadFileInfos)
                {
                    //总文件大小累加
                    totalSize += uploadFileInfo.FileSize;
                    //总文件数加1
                    totalCount += 1;
                    if (uploadFileInfo.UploadStatus == ExamQueCollect.Model.Enum.UploadStatus.UnUpload)
                    {
                        yield return uploadFileInfo;
                        continue;
                    }

                    #region 已经上传过一次的处理

                    uploadedCount += 1;
                    uploadedSize += uploadFileInfo.FileSize;

                    #endregion
                }
                // Reached only after the caller has read the whole sequence, because an iterator
                // runs the code after its loop only when enumeration finishes.
                var progressInfo = new QuestionUploadProgressEventArgs();
                progressInfo.FileUploadSize = new Dictionary<string, long>();
                progressInfo.QuestionId = info.Id;
                progressInfo.TotalFileCount = totalCount;
                progressInfo.UploadFileCount = uploadedCount;
                progressInfo.TotalFileSize = totalSize;
                progressInfo.UploadFileSize = uploadedSize;
                uploadProgressEventArgses.Add(progressInfo);
            }
        }


        /// <summary>
        /// 试题上传
        /// </summary>
        /// <param name="info"></param>
        private void UploadQuestion(QuestionInfo info)
        {
            bool success = true;
            try
            {
                // Submits a modified clone, so the QuestionInfo held by the caller keeps its own
                // child list and AttachIds.
                var val = ReplaceQuestionFileId(info); 
                // The service result counts as success only for Status 1; any other status or an
                // exception leads to UploadError.
                var result = ServiceV8.UploadQuestion(JsonConvert.SerializeObject(val));
                success = (result.Status == 1);
            }
            catch (Exception ex)
            {
                LogHelper.ErrorFormat("上传试题异常：{0}", ex);
                success = false;
            }
            // Removing an id always returns true, so the slot is freed and the final status is
            // reported here whether or not submission worked.
            var cancelAdd = AddUploadCount(info.Id, false);
            if (cancelAdd)
            {
                var status = success
                             ? QuestionUploadStatus.UploadSuccess
                             : QuestionUploadStatus.UploadError;
                OnQuestionUploadStatusChanged(info.Id,status);
            }
        }


        /// <summary>
        /// 试题上传
        /// </summary>
        /// <param name="questionId"></param>
        private void UploadQuestion(string questionId)
        {
            QuestionInfo info;
            // Taking the question out under lockProcess means this path submits it at most once;
            // if it is no longer there, because it was cancelled or already finished, nothing is
            // sent.
            lock (lockProcess)
            {
                info = uploadQuestionInfos.FirstOrDefault(m => m.Id == questionId);
                if(info==null) return;

                uploadQuestionInfos.Remove(info);
            }
            UploadQuestion(info);
        }

        /// <summary>
        /// Builds the payload from a clone: attachment ids become server ids, local image file ids
        /// inside text fields become server ids, and child questions are reduced to fresh copies of
        /// a few fields.
        /// </summary>
        private QuestionInfo ReplaceQuestionFileId(QuestionInfo val)
        {
            var currentVal = val.Clone();
            if (currentVal.UploadFileInfos != null)
            { 
                
                // Each attachment is matched to its upload record by FileId and contributes that
                // record's UploadFileId; attachments without a match are left out, and AttachIds
                // follows the order of AttachInfos.
                if (currentVal.AttachInfos != null && currentVal.AttachInfos.Any()&&currentVal.UploadFileInfos != null && currentVal.UploadFileInfos.Any())
                {
                    var list = new List<string>();
                    foreach (var attachInfo in currentVal.AttachInfos)
                    {
                        Console.WriteLine(attachInfo.FileName);
                        var tempInfo = currentVal.UploadFileInfos.FirstOrDefault(m => m.FileId == attachInfo.FileId);
                        if (tempInfo != null)
                        {
                            list.Add(tempInfo.UploadFileId);
                        }
                    }
                    currentVal.AttachIds = list;
                }


                // Only non-attachment files are substituted into text. Example: a file with FileId
                // "f1" and UploadFileId "s9" turns every "f1" in the Title, Answer and Analysis of
                // the question and of each child into "s9".
                foreach (var uploadFileInfo in currentVal.UploadFileInfos)
                {
                    var tempFile = uploadFileInfo;
                    //不是图片的不进行替换
                    if (tempFile.IsAttach)
                        continue;

                    // The QuestionInfo is accepted where a ChildQuestion is expected, so the
                    // question's own text fields are rewritten the same way as its children's.
                    ReplaceImageId(currentVal,tempFile.FileId,tempFile.UploadFileId);

                    if (currentVal.ChildQuestionInfos != null)
                    {
                        foreach (var childQuestion in currentVal.ChildQuestionInfos)
                        {
                            var tempQuestion = childQuestion;
                            ReplaceImageId(tempQuestion, tempFile.FileId, tempFile.UploadFileId);
                        }
                    }
                }
            }
            if (val.ChildQuestionInfos != null)
            {
                // The submitted child list carries only these seven fields of the clone's children,
                // which hold the server ids, copied into new ChildQuestion objects.
                var displayChildQuestions = new List<ChildQuestion>();
                foreach (var childQuestion in currentVal.ChildQuestionInfos)
                {
                    var tempQuestion = childQuestion;
                    var info = new ChildQuestion();
                    info.Analysis = tempQuestion.Analysis;
                    info.Answer = tempQuestion.Answer;
                    info.AnswerState = tempQuestion.AnswerState;
                    info.OptionNumber = tempQuestion.OptionNumber;
                    info.QuestionType = tempQuestion.QuestionType;
                    info.Sequence = tempQuestion.Sequence;
                    info.Title = tempQuestion.Title;
                    displayChildQuestions.Add(info);
                }
                currentVal.ChildQuestionInfos = displayChildQuestions;
            }
            return currentVal;
        }

        /// <summary>
        /// Plain string replacement of every occurrence, so any text in these fields equal to the
        /// FileId is replaced as well; null fields stay null.
        /// </summary>
        private void ReplaceImageId(ChildQuestion info,string srcStr,string replaceStr)
        {
            if (info.Title != null)
            {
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

        #endregion

        #region 文件上传相关

        /// <summary>
        /// 上传文件
        /// </summary>
        /// <param name="files"></param>
        private void UploadFiles(params UploadFileInfo[] files)
        {
            // StartUploadData belongs to the base class; this class's own transfer work for a file
            // is in the UploadData override below.
            foreach (UploadFileInfo t in files)
            {
                StartUploadData(t);
            }
        }



        #region 重写父类方法

        /// <summary>
        /// 检测文件列表中，是否包含重复的文件
        /// </summary>
        /// <param name="datas"></param>
        /// <param name="t"></param>
        /// <returns></returns>
        protected override bool CheckDataCanUpload(IEnumerable<UploadFileInfo> datas, UploadFileInfo t)
        {
            // Returns true only when no entry in datas has the same FileName. Example: with a.png
            // already listed, another a.png, even from a different question, gives false.
            return datas.All(m => m.FileName != t.FileName);
        }

        /// <summary>
        /// 调用数据库进行上传文件信息记录
        /// </summary>
        /// <param name="t"></param>
        protected override void UploadData(UploadFileInfo t)
        {
            #region 添加总进度信息
            //总进度信息加1
            base.UploadData(t);
            //总文件数量+1,总文件大小增加
            lock (lockProcess)
            {
                // Registers the file in its question's progress record with 0 bytes and counts it
                // once; a FileId already present is not counted again. Without this entry
                // OnQuestionUploadProgress ignores the file's callbacks.
                var processInfo = uploadProgressEventArgses.FirstOrDefault(m => m.QuestionId == t.QuestionId);
                if (processInfo != null && !(processInfo.FileUploadSize.ContainsKey(t.FileId)))
                {
                    processInfo.FileUploadSize.Add(t.FileId, 0);
                    processInfo.UploadFileCount += 1;
                }
            }
            #endregion

            #region 文件上传相关的处理
            var httpUploader = new HttpUploadHelper();
            // The helper is registered before StartUpload, so a completion that arrives at once
            // still finds it in dictFiles instead of being treated as belonging to a cancelled or
            // failed question.
            AddDict(t.QuestionId, httpUploader);

            httpUploader.UploadCompleted += HttpUploadOnUploadCompleted;
            httpUploader.UploadProgress += HttpUploadOnUploadProgress;
            // t is passed as the user argument; both event handlers read it back from Argment to
            // learn the file and its question.
            httpUploader.StartUpload(ServiceV8.GetUploadFileUrl(), t.FileId, t.FileName, ServiceConst.CompanyCode, t);
            #endregion
        }

        /// <summary>
        /// 添加文件上传对象到Dict中
        /// </summary>
        /// <param name="questionId"></param>
        /// <param name="httpUpload"></param>
        private void AddDict(string questionId,HttpUploadHelper httpUpload)
        {
            List<HttpUploadHelper> helpers;
            // Files of one question start on the queue thread while completions of others start
            // further files on upload threads, so dictFiles is only touched under lockProcess.
            lock (lockProcess)
            {
                // One list per question holds the helpers of its running files; UploadFileSuccess
                // uses it to find the last file, UploadFileError and CancelUploadQuestion to
                // cancel the rest.
                if (dictFiles.ContainsKey(questionId))
                {
                    helpers = dictFiles[questionId];
                    helpers.Add(httpUpload);
                }
                else
                {
                    helpers = new List<HttpUploadHelper>();
                    helpers.Add(httpUpload);
                    dictFiles.Add(questionId, helpers);
                }
            }
        }

        /// <summary>
        /// 文件上传收到进度信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="arg"></param>
        private void HttpUploadOnUploadProgress(object sender, UploadProgressEventArgs arg)
        {
            // Argment holds the UploadFileInfo that UploadData passed to StartUpload.
            UploadFileInfo fileInfo = arg.Argment as UploadFileInfo;
            OnQuestionUploadProgress(fileInfo, arg.UploadSize,false);
        }

        #endregion

        /// <summary>
        /// 取消该试题的上传操作
        /// </summary>
        /// <param name="questionId"></param>
        public void CancelUploadQuestion(string questionId)
        {
            try
            {
                // The question first leaves the waiting queue so the worker cannot start it, then
                // its waiting files are withdrawn from the base list, then its running helpers are
                // removed from dictFiles and cancelled. With the dictFiles entry gone, late
                // success or error callbacks for these files return without submitting or
                // reporting.
                lock (lockQueue)
                {
                    uploadQuestionList.RemoveAll(m => m.Id == questionId);
                }
                //将需要进行上传的进度信息移除（等待上传的文件）
                base.UploadCancelNot(m => m.QuestionId == questionId);
                lock (lockProcess)
                {
                    if (dictFiles.ContainsKey(questionId))
                    {
                        var list = dictFiles[questionId];
                        dictFiles.Remove(questionId);
                        foreach (var httpUpload in list)
                        {
                            httpUpload.CancelUpload();
                        }
                    }
                }
                // Frees the question's slot and reports None, which also drops it from
                // uploadQuestionInfos and removes its progress record; any exception in these
                // steps is swallowed.
                AddUploadCount(questionId,false);
                OnQuestionUploadStatusChanged(questionId,QuestionUploadStatus.None);
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// 某个文件上传失败了，触发整体试题上传失败，需要将所有的任务进行处理
        /// </summary>
        /// <param name="info"></param>
        /// <returns>true :当前是上传任务，false不正在上传中</returns>
        private bool UploadFileError(UploadFileInfo info)
        {
            // Only the first failing file of a question finds its dictFiles entry; later failures
            // of the same question return false without a second UploadError report.
            lock (lockProcess)
            {
                if (dictFiles.ContainsKey(info.QuestionId))
                {
                    // Frees the slot, and since removal always returns true, UploadError is raised
                    // every time this branch runs. OnQuestionUploadStatusChanged takes lockProcess
                    // again, which does not block because Monitor locks are re-entrant on the same
                    // thread.
                    var cancelAdd = AddUploadCount(info.QuestionId, false);

                    if (cancelAdd)
                    {
                        OnQuestionUploadStatusChanged(info.QuestionId, QuestionUploadStatus.UploadError);
                    }
                    //取消所有的上传操作
                    var list = dictFiles[info.QuestionId];
                    dictFiles.Remove(info.QuestionId);
                    foreach (var httpUpload in list)
                    {
                        // The failing file's own helper has already finished, so only its siblings
                        // are cancelled.
                        if (httpUpload.FileId == info.FileId)
                            continue;
                        httpUpload.CancelUpload();
                    }
                    return true;
                }
            }
            return false;

        }

        /// <summary>
        /// 某个文件上传成功
        /// </summary>
        /// <param name="info"></param>
        /// <param name="fileSize"></param>
        private void UploadFileSuccess(UploadFileInfo info,long fileSize)
        {
            OnQuestionFileUploadCompleted(info);
            // If the question was cancelled or has already failed, a late success is still
            // reported per file but does not submit the question. The question is submitted outside
            // the lock, so a slow submission does not hold up the other uploads.
            bool isLast;
            lock (lockProcess)
            {
                if (!dictFiles.ContainsKey(info.QuestionId)) return;
                var list = dictFiles[info.QuestionId];
                list.RemoveAll(m => m.FileId == info.FileId);
                //当前文件全部上传成功
                isLast = !(list.Any());
                if (isLast)
                {
                    dictFiles.Remove(info.QuestionId);
                }
            }
            if (isLast)
            {
                UploadQuestion(info.QuestionId);
            }
            else
            {
                // Reports the file's full size, which brings its entry in the progress record up
                // to the complete size.
                OnQuestionUploadProgress(info, fileSize,true);
            }
        }

        
        #region 文件上传事件处理

        /// <summary>
        /// 处理文件上传的状态改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="arg"></param>
        private void HttpUploadOnUploadCompleted(object sender, UploadCompletedEventArgs arg)
        {
            
            // Argment is the UploadFileInfo that UploadData passed to StartUpload.
            UploadFileInfo info = arg.Argment as UploadFileInfo;
            switch (arg.Status)
            {
                case ExamQueCollect.Model.Upload.UploadStatus.UploadNoServer:
                case ExamQueCollect.Model.Upload.UploadStatus.UploadError:
                case ExamQueCollect.Model.Upload.UploadStatus.UploadAnalysisError:
                case ExamQueCollect.Model.Upload.UploadStatus.UploadInvalidSize:
                case ExamQueCollect.Model.Upload.UploadStatus.Exception:
                case ExamQueCollect.Model.Upload.UploadStatus.FileNotFound:
                case ExamQueCollect.Model.Upload.UploadStatus.OpenFileError:
                case ExamQueCollect.Model.Upload.UploadStatus.UploadUrlError:
                // A timed-out file fails its question, which releases the question's slot.
                case ExamQueCollect.Model.Upload.UploadStatus.UploadTimeout:
                    // The base class is told first, then the whole question is failed and its
                    // other uploads cancelled.
                    base.UploadError(info);
                    UploadFileError(info);
                    break;
                case ExamQueCollect.Model.Upload.UploadStatus.UploadCancel:
                case ExamQueCollect.Model.Upload.UploadStatus.CloseCancel:
                    // Cancellations only update the base class; the question's status is not
                    // changed here.
                    base.UploadCancel(info);
                    break;

                case ExamQueCollect.Model.Upload.UploadStatus.UploadSuccess:
                    #region 上传成功
                    base.UploadSuccess(info);
                    //刷新上传信息
                    string appFileId = string.Empty;
                    // The server reply in Hint must carry a non-empty file id; it is stored in
                    // UploadFileId for ReplaceQuestionFileId to substitute later.
                    if (AnalsisUploadResult(arg.Hint, ref appFileId))
                    {
                        info.UploadFileId = appFileId;
                        UploadFileSuccess(info,arg.FileSize);
                    }
                    else
                    {
                        // An unreadable reply is handled as an analysis error by running this
                        // handler again, so after UploadSuccess the base class also gets
                        // UploadError and the question fails.
                        arg.Status = ExamQueCollect.Model.Upload.UploadStatus.UploadAnalysisError;
                        HttpUploadOnUploadCompleted(null, arg);
                    }
                    #endregion
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// 分析文件上传的结果
        /// </summary>
        /// <param name="jsonValue"></param>
        /// <param name="uploadFileId"></param>
        /// <returns></returns>
        private bool AnalsisUploadResult(string jsonValue, ref string uploadFileId)
        {
            try
            {
                // A reply that fails to deserialize, lacks FileUploadResult or has an empty FileId
                // gives false; the exception from a null result is caught below.
                var val = JsonConvert.DeserializeObject<JsonFileUploadResult>(jsonValue);
                uploadFileId = val.FileUploadResult.FileId;
                return !string.IsNullOrEmpty(uploadFileId);
            }
            catch (System.Exception ex)
            {
                return false;
            }
        }

        #endregion
        #endregion
        #region 线程处理逻辑

        /// <summary>
        /// 当前正在上传中的文件数
        /// </summary>
        private List<string> uploadingIdList;

        /// <summary>
        /// 上传文件需要的线程对象
        /// </summary>
        private Task queueTask = null;
        /// <summary>
        /// 最大同时上传的文件数量
        /// 默认为10个
        /// </summary>
        private int maxUploadCount = 10;
        /// <summary>
        /// 队列处理锁
        /// </summary>
        private object lockQueue = new object();
        /// <summary>
        /// 上传锁
        /// </summary>
        private object lockUpload = new object();
        /// <summary>
        /// 添加进度信息、表示某个任务已经完成了
        /// </summary>
        private object lockProcess = new object();
        /// <summary>
        /// 上传试题队列
        /// </summary>
        private List<QuestionInfo> uploadQuestionList;
        /// <summary>
        /// 添加要上传的试题到试题队列中
        /// </summary>
        /// <param name="questionInfos"></param>
        private void EnqueueQuestionInfo(params QuestionInfo[] questionInfos)
        {
            // Questions are appended in the given order, and nothing here stops the same question
            // from being queued twice.
            lock (lockQueue)
            {
                foreach (var questionInfo in questionInfos)
                {
                    uploadQuestionList.Add(questionInfo);
                }
            }
            // Starts the worker only on the first call; later calls find queueTask set and return.
            CreateQueueTask();
        }

        /// <summary>
        /// 创建一个线程用来上传文件
        /// </summary>
        private void CreateQueueTask()
        {
            lock (lockUpload)
            {
                if (queueTask != null)
                    return;
                // LongRunning tells the scheduler the work is long-lived; the loop in QueueTask
                // has no exit.
                queueTask = Task.Factory.StartNew(QueueTask, TaskCreationOptions.LongRunning);
            }
        }

        /// <summary>
        /// 循环上传文件中
        /// </summary>
        private void QueueTask()
        {
            QuestionInfo info = null;
            bool success = false;
            while (true)
            {
                // Counts questions in progress, not files: with ten ids in uploadingIdList the
                // worker waits in 200 ms steps until one is finished, failed or cancelled.
                if (!(uploadingIdList.Count < maxUploadCount))
                {
                    Thread.Sleep(200);
                    continue;
                }
                lock (lockQueue)
                {
                    // Dequeues under lockQueue, the same lock that EnqueueQuestionInfo and
                    // CancelUploadQuestion use for the queue.
                    success = TryDequeue(ref info);
                }
                if (!success)
                {
                    Thread.Sleep(200);
                    continue;
                }
                Thread.Sleep(10);
              
                // A question without files is submitted here on the worker thread before the next
                // one is taken.
                StartQuestionUpload(info);

            }
        }

        /// <summary>
        /// 获取一个待上传的试题信息
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        private bool TryDequeue(ref QuestionInfo info)
        {
            // Takes the oldest question first; it must be called with lockQueue held, as QueueTask
            // does.
            var tempList = uploadQuestionList.ToList();
            if (tempList.Any())
            {
                info = tempList.First();
                uploadQuestionList.RemoveAt(0);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 增加（减少）上传任务
        /// </summary>
        /// <param name="isAdd"></param>
        private bool AddUploadCount(string questionId,bool isAdd)
        {
            // For isAdd, returns false when the id is already present and leaves the list
            // unchanged; removal always returns true, even when the id was not in the list.
            bool isCanAdd = true;
            lock (lockUpload)
            {
                if (isAdd)
                {
                    if (!uploadingIdList.Contains(questionId))
                    {
                        uploadingIdList.Add(questionId);
                    }
                    else
                    {
                        isCanAdd = false;
                    }
                }
                else
                {
                    uploadingIdList.Remove(questionId);
                }
            }
            Debug.WriteLine("正在上传试题的数量：" + uploadingIdList.Count);
            return isCanAdd;   
        }

        #endregion
    }
}
