/*
 * Local question store. Top-level questions are loaded lazily from SQLite into a cached list, with
 * their child questions, attachments and upload-file rows. Adds, updates, deletes and status
 * changes are written to the database and to that list before events go out to the view models,
 * and later edits are copied onto the cached instances rather than replacing them. The constructor
 * resets statuses left from the last run and subscribes to the upload proxy. UploadQuestion
 * gathers each question's files, marks it Waiting and passes it on, and the proxy's status reports
 * come back through ChangeQuestionStatus.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using ExamQueCollect.Common.Log;
using ExamQueCollect.DataAccess;
using ExamQueCollect.Extension;
using ExamQueCollect.IService;
using ExamQueCollect.Model.Common;
using ExamQueCollect.Model.Const;
using ExamQueCollect.Model.Enum;
using ExamQueCollect.Model.EventArg;
using ExamQueCollect.Model.MessageParam;
using ExamQueCollect.Model.Upload;
using ExamQueCollect.Service.Upload;

namespace ExamQueCollect.Service
{
    /// <summary>
    /// 试题的保存、删除、状态和上传（本地SQLite库，上传走QuestionUploadProxy）
    /// </summary>
    public class QuestionService : IQuestionService
    {
        private static readonly Regex imageRegex = new Regex("<img.+?src=\"(?<src>file:///(?<filePath>.+?))\".*?>", RegexOptions.IgnoreCase | RegexOptions.Singleline);

        /// <summary>
        /// 本地试题（第一次查询时从库中读出）；视图模型持有的就是这些实例，状态和修改都写回它们
        /// </summary>
        private List<QuestionInfo> questionInfos;
        /// <summary>
        /// Guards loading and changing questionInfos; GetQuestions hands out a copy made under this
        /// lock, so callers can enumerate while the list changes.
        /// </summary>
        private readonly object lockQuestions = new object();

        public event QuestionAddedHandel QuestionAdded;
        public event QuestionUpdatedHandel QuestionUpdated;
        public event QuestionDeletedHandel QuestionDeleted;
        public event QuestionBatchDeletedHandel QuestionBatchDeleted;
        public event QuestionStatusChangedHandel QuestionStatusChanged;
        public event QuestionUploadProcessHandel QuestionUploadProcess;
        public event QuestionChapterChangedHandel QuestionChapterChanged;

        public QuestionService()
        {
            // 上次退出时还在上传的试题记为上传失败，还在排队的恢复为未上传
            QuestionDal.UpdateQuestionErrorStatus();
            // Waiting ids are collected first and reset in a single call, which is skipped when
            // none are waiting.
            var waitingIds = QuestionDal.GetQuestion().Where(m => m.QuestionStatus == QuestionUploadStatus.Waiting).Select(m => m.Id).ToArray();
            if (waitingIds.Any())
            {
                QuestionDal.UpdateQuestionStatus(QuestionUploadStatus.Wait4Upload, waitingIds);
            }
            // These proxy callbacks drive the status, progress and file-completion handlers at the
            // end of this class.
            QuestionUploadProxy.Instance.QuestionUploadStatusChanged += UploadProxyOnStatusChanged;
            QuestionUploadProxy.Instance.QuestionUploadProgress += UploadProxyOnProgress;
            QuestionUploadProxy.Instance.QuestionFileUploadCompleted += UploadProxyOnFileUploadCompleted;
        }

        #region 查询

        public IEnumerable<QuestionInfo> GetQuestions()
        {
            lock (lockQuestions)
            {
                if (questionInfos == null)
                {
                    // The first call loads from the database; later calls reuse the list, even
                    // when it is empty.
                    questionInfos = LoadQuestions();
                }
                return questionInfos.ToList();
            }
        }

        private static List<QuestionInfo> LoadQuestions()
        {
            var all = QuestionDal.GetQuestion().ToList();
            var attachInfos = AttachInfoDal.GetAttach().ToList();
            var uploadFileInfos = UploadFileInfoDal.GetUploadFile().ToList();
            // The table holds children too. Only Origin rows become entries, and each gets the
            // Child rows whose ParentId is its Id, ordered by Sequence; child rows whose parent is
            // absent appear nowhere.
            var questions = all.Where(m => m.ChildType == ChildType.Origin).ToList();
            foreach (var question in questions)
            {
                var id = question.Id;
                question.ChildQuestionInfos = all.Where(m => m.ChildType == ChildType.Child && m.ParentId == id)
                    .OrderBy(m => m.Sequence).Cast<ChildQuestion>().ToList();
                question.AttachInfos = attachInfos.Where(m => m.QuesitonId == id).ToList();
                question.UploadFileInfos = uploadFileInfos.Where(m => m.QuestionId == id).ToList();
            }
            return questions;
        }

        private QuestionInfo Find(string questionId)
        {
            // Searches a copy of the cache, loading it if needed; returns null for an unknown id.
            return GetQuestions().FirstOrDefault(m => m.Id == questionId);
        }

        #endregion

        #region 添加、修改、删除

        public bool AddQuestion(QuestionInfo questionInfo)
        {
            return AddBatchQuestion(new[] { questionInfo });
        }

        public bool AddBatchQuestion(IEnumerable<QuestionInfo> questionInfos)
        {
            // Materialised once, because it is enumerated several times below.
            var infos = questionInfos.ToList();
            // 先读出已有的试题，新加的试题随后只加入一次
            GetQuestions();
            try
            {
                // Parents and their children go into one insert, with children flagged Child and
                // given the parent's Id by ToChild; all attachments follow. If either insert
                // throws, false is returned before the cache or any event is touched.
                QuestionDal.Insert(infos.SelectMany(WithChildren).ToArray());
                AttachInfoDal.Insert(infos.Where(m => m.AttachInfos != null).SelectMany(m => m.AttachInfos).ToArray());
            }
            catch (Exception ex)
            {
                LogHelper.Error("保存试题失败", ex);
                return false;
            }
            lock (lockQuestions)
            {
                // Only top-level questions enter the cache; children stay inside
                // ChildQuestionInfos.
                this.questionInfos.AddRange(infos);
            }
            for (int i = 0; i < infos.Count; i++)
            {
                // IsLast is set on the final question only: three questions raise false, false,
                // true.
                OnQuestionAdded(infos[i], i == infos.Count - 1);
            }
            return true;
        }

        public bool UpdateQuestion(QuestionInfo questionInfo)
        {
            try
            {
                // Set before the write so the stored row carries Modified too; it stays set on the
                // object even when the write fails.
                questionInfo.QuestionStatus = QuestionUploadStatus.Modified;
                if (questionInfo.ChildQuestionInfos != null)
                {
                    // Children are rebuilt as Child rows under this question by ToChild. ToChild
                    // reuses QuestionInfo children in place, and builds new rows for plain
                    // ChildQuestion objects, with a new GUID when Id is null.
                    questionInfo.ChildQuestionInfos = questionInfo.ChildQuestionInfos.Select(m => ToChild(questionInfo, m)).ToList();
                }
                QuestionDal.Update(questionInfo);
                // Attachments are replaced wholesale: every row for this Id is deleted and the
                // current list re-inserted; a null list leaves none.
                AttachInfoDal.Delete(questionInfo.Id);
                if (questionInfo.AttachInfos != null)
                {
                    AttachInfoDal.Insert(questionInfo.AttachInfos.ToArray());
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("修改试题失败", ex);
                return false;
            }
            var cached = Find(questionInfo.Id);
            // When the caller edited a separate copy, its values are copied onto the cached
            // instance so holders of that instance see them, and the event reports the cached
            // instance.
            if (cached != null && cached != questionInfo)
            {
                CopyQuestion(questionInfo, cached);
                questionInfo = cached;
            }
            QuestionUpdated?.Invoke(this, new QuestionEventArgs { QuestionInfo = questionInfo, IsLast = true });
            return true;
        }

        /// <summary>
        /// 把修改后的试题写回列表中的实例
        /// </summary>
        private static void CopyQuestion(QuestionInfo source, QuestionInfo target)
        {
            // Copies each public readable and writable non-indexed property; collections are
            // copied by reference, so target then shares source's child, attachment and file
            // lists.
            foreach (var property in typeof(QuestionInfo).GetProperties().Where(m => m.CanRead && m.CanWrite && m.GetIndexParameters().Length == 0))
            {
                property.SetValue(target, property.GetValue(source, null), null);
            }
        }

        /// <summary>
        /// 删除本地试题；正在上传（或等待上传）的试题不删除
        /// </summary>
        public bool DeleteQuestion(ViewControlType viewType, params string[] questionIds)
        {
            // Busy ids are dropped silently: deleting a and b while b is uploading deletes only a
            // and still returns true. Except also removes duplicate ids.
            var busyIds = GetQuestions()
                .Where(m => questionIds.Contains(m.Id) && (m.QuestionStatus == QuestionUploadStatus.Uploading || m.QuestionStatus == QuestionUploadStatus.Waiting))
                .Select(m => m.Id).ToList();
            var ids = questionIds.Except(busyIds).ToArray();
            if (!ids.Any())
            {
                // False only when every given id was busy, or none was given.
                return false;
            }
            QuestionDal.Delete(ids);
            lock (lockQuestions)
            {
                questionInfos.RemoveAll(m => ids.Contains(m.Id));
            }
            var arg = new QuestionDeleteEventArgs { QuestionIds = ids };
            // Deletions from the batch view raise QuestionBatchDeleted and all others raise
            // QuestionDeleted; exactly one of the two fires.
            if (viewType == ViewControlType.BatchControl)
            {
                QuestionBatchDeleted?.Invoke(this, arg);
            }
            else
            {
                QuestionDeleted?.Invoke(this, arg);
            }
            return true;
        }

        public bool ChangeQuestionStatus(QuestionUploadStatus questionStatus, params string[] questionIds)
        {
            try
            {
                QuestionDal.UpdateQuestionStatus(questionStatus, questionIds);
            }
            catch (Exception ex)
            {
                LogHelper.Error("修改试题状态失败", ex);
                return false;
            }
            // One event is raised per id, also for ids not in the cache; then QuestionInfo is null
            // and only QuestionId identifies the question.
            foreach (var questionId in questionIds)
            {
                var info = Find(questionId);
                if (info != null)
                {
                    info.QuestionStatus = questionStatus;
                }
                QuestionStatusChanged?.Invoke(this, new QuestionStatusEventArgs { QuestionInfo = info, QuestionId = questionId, QuestionStatus = questionStatus });
            }
            return true;
        }

        public bool UpdateQuestionProperty(PropertyChangeParam param)
        {
            try
            {
                QuestionDal.UpdateQuestionProperty(param);
            }
            catch (Exception ex)
            {
                LogHelper.Error("设置试题属性失败", ex);
                return false;
            }
            // The database write is followed by a reload, so the cached instances pick up the
            // changed columns.
            RaiseUpdated(param.QuestionIds);
            return true;
        }

        public bool UpdateQuestionChapter(ChapterChangedParam param)
        {
            try
            {
                QuestionDal.UpdateQuestionChapter(param);
            }
            catch (Exception ex)
            {
                LogHelper.Error("修改试题章节失败", ex);
                return false;
            }
            // 单题移动只改编辑中试题的章节（ChapterChanged消息），不重新载入它；列表听QuestionChapterChanged
            RaiseUpdated(param.QuestionIds, param.IsBatch);
            // Raised after the refresh with empty args, for single and batch moves alike.
            QuestionChapterChanged?.Invoke(this, EventArgs.Empty);
            return true;
        }

        private void RaiseUpdated(IEnumerable<string> questionIds, bool raise = true)
        {
            var ids = questionIds.ToList();
            // Rows are re-read from the database and copied onto the cached instances. The cached
            // child, attachment and file lists are put on each row first, so CopyQuestion keeps
            // them.
            var stored = QuestionDal.GetQuestion().Where(m => ids.Contains(m.Id)).ToList();
            var infos = GetQuestions().Where(m => ids.Contains(m.Id)).ToList();
            foreach (var info in infos)
            {
                // First expects every cached id in the list to still have a stored row.
                var row = stored.First(m => m.Id == info.Id);
                row.ChildQuestionInfos = info.ChildQuestionInfos;
                row.AttachInfos = info.AttachInfos;
                row.UploadFileInfos = info.UploadFileInfos;
                CopyQuestion(row, info);
            }
            // Nothing is raised when raise is false or there are no subscribers; IsLast marks the
            // last refreshed question.
            for (int i = 0; raise && i < infos.Count && QuestionUpdated != null; i++)
            {
                QuestionUpdated(this, new QuestionEventArgs { QuestionInfo = infos[i], IsLast = i == infos.Count - 1 });
            }
        }

        private void OnQuestionAdded(QuestionInfo info, bool isLast)
        {
            QuestionAdded?.Invoke(this, new QuestionEventArgs { QuestionInfo = info, IsLast = isLast });
        }

        /// <summary>
        /// 试题和它的子题（子题以子题类型、父题Id保存）
        /// </summary>
        private static IEnumerable<QuestionInfo> WithChildren(QuestionInfo info)
        {
            // Lazy sequence of the question followed by its children as Child rows: two parents
            // with 2 and 0 children give 4 rows.
            yield return info;
            if (info.ChildQuestionInfos == null)
            {
                yield break;
            }
            foreach (var child in info.ChildQuestionInfos)
            {
                yield return ToChild(info, child);
            }
        }

        private static QuestionInfo ToChild(QuestionInfo parent, ChildQuestion child)
        {
            // A child that is already a QuestionInfo is changed in place and returned, so the
            // caller's object gains ChildType and ParentId. Otherwise only the listed fields are
            // copied into a new row.
            var info = child as QuestionInfo;
            if (info == null)
            {
                info = new QuestionInfo
                {
                    Id = child.Id ?? Guid.NewGuid().ToString(),
                    QuestionType = child.QuestionType,
                    Title = child.Title,
                    AnswerState = child.AnswerState,
                    Answer = child.Answer,
                    Analysis = child.Analysis,
                    OptionNumber = child.OptionNumber,
                    Sequence = child.Sequence
                };
            }
            info.ChildType = ChildType.Child;
            info.ParentId = parent.Id;
            return info;
        }

        #endregion

        #region 默认值

        public QuestionInfo CreateDefaultQuestionInfo()
        {
            var info = new QuestionInfo();
            info.Id = Guid.NewGuid().ToString();
            // Type and difficulty come from stored parameters, falling back to Single and Low;
            // area, education and school type use the stored strings as they are.
            info.QuestionType = GetDefaultEnum(ParamNameConst.QuestionType, QuestionType.Single);
            info.DifficultyLevel = GetDefaultEnum(ParamNameConst.DifficultyLevel, DifficultyLevel.Low);
            info.SuitableArea = SystemParamDal.GetParamValue(ParamNameConst.SuitableArea);
            info.SuitableEducation = SystemParamDal.GetParamValue(ParamNameConst.SuitableEducation);
            info.SuitableSchoolType = SystemParamDal.GetParamValue(ParamNameConst.SuitableSchoolType);
            info.OptionNumber = 4;
            info.AnswerState = AnswerState.Online;
            info.ChildType = ChildType.Origin;
            info.SourceType = SourceType.Local;
            info.QuestionStatus = QuestionUploadStatus.Wait4Upload;
            info.Contributor = CommonConst.UserNo;
            info.Year = DateTime.Now.Year;
            // CreateTime is stored as text in 24-hour form; Year and CreateTime both use local
            // time.
            info.CreateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            info.ChildQuestionInfos = new List<ChildQuestion>();
            info.AttachInfos = new List<AttachInfo>();
            return info;
        }

        public QuestionInfo CreateDefaultChildQuestionInfo(string parentId)
        {
            // Same defaults as a top-level question, new Id included, then marked Child under
            // parentId.
            var info = CreateDefaultQuestionInfo();
            info.ChildType = ChildType.Child;
            info.ParentId = parentId;
            return info;
        }

        public void SaveDefaultQuestionType(QuestionType questionType)
        {
            // Saved as the enum's integer text, the form GetDefaultEnum reads back: a member with
            // value 2 is saved as "2".
            SystemParamDal.UpdateParamValue(ParamNameConst.QuestionType, ((int)questionType).ToString());
        }

        public void SaveDefaultDifficultyLevel(DifficultyLevel difficultyLevel)
        {
            SystemParamDal.UpdateParamValue(ParamNameConst.DifficultyLevel, ((int)difficultyLevel).ToString());
        }

        public void SaveDefaultSuitableArea(string value)
        {
            SystemParamDal.UpdateParamValue(ParamNameConst.SuitableArea, value);
        }

        public void SaveDefaultSuitableSchoolType(string value)
        {
            SystemParamDal.UpdateParamValue(ParamNameConst.SuitableSchoolType, value);
        }

        public void SaveDefaultSuitableEducation(string value)
        {
            SystemParamDal.UpdateParamValue(ParamNameConst.SuitableEducation, value);
        }

        private static T GetDefaultEnum<T>(string paramName, T defaultValue) where T : struct
        {
            int value;
            // A stored "3" gives the member with value 3 if one is defined; empty, non-numeric or
            // undefined numbers give defaultValue.
            if (int.TryParse(SystemParamDal.GetParamValue(paramName), out value) && Enum.IsDefined(typeof(T), value))
            {
                return (T)Enum.ToObject(typeof(T), value);
            }
            return defaultValue;
        }

        public SourceServerType GetNoSpecialTreeHint()
        {
            // Returns the platform type that LoginService.Init stored, which is V8 unless the
            // arguments named another.
            return CommonConst.SourceServerType;
        }

        #endregion

        #region 上传

        public void UploadQuestion(params QuestionInfo[] questionInfos)
        {
            foreach (var info in questionInfos)
            {
                // File lists are filled before the status change and the hand-off, so the proxy
                // receives questions with UploadFileInfos set.
                SetUploadFileInfos(info);
            }
            // Waiting goes to the database, the cache and QuestionStatusChanged; from here on
            // DeleteQuestion refuses these questions.
            ChangeQuestionStatus(QuestionUploadStatus.Waiting, questionInfos.Select(m => m.Id).ToArray());
            QuestionUploadProxy.Instance.QuestionUpload(questionInfos);
        }

        public void CancelUpload(string questionId)
        {
            QuestionUploadProxy.Instance.CancelUploadQuestion(questionId);
        }

        /// <summary>
        /// 试题要上传的文件：附件和题干、答案、解析中的本地图片；已上传过的沿用服务器文件Id
        /// </summary>
        private static void SetUploadFileInfos(QuestionInfo info)
        {
            // 文件Id是表的主键：别的试题已存的同一图片沿用它的行
            var stored = UploadFileInfoDal.GetUploadFile().ToList();
            var files = new List<UploadFileInfo>();
            if (info.AttachInfos != null)
            {
                foreach (var attachInfo in info.AttachInfos)
                {
                    // Attachments come first, keyed by their FileId and flagged IsAttach.
                    files.Add(GetUploadFileInfo(info.Id, attachInfo.FileId, attachInfo.FileName, true, stored));
                }
            }
            // Title, answer and analysis of the question and of each child are scanned; null or
            // empty texts are skipped.
            var texts = new List<string> { info.Title, info.Answer, info.Analysis };
            if (info.ChildQuestionInfos != null)
            {
                texts.AddRange(info.ChildQuestionInfos.SelectMany(m => new[] { m.Title, m.Answer, m.Analysis }));
            }
            foreach (Match match in texts.Where(m => !string.IsNullOrEmpty(m)).SelectMany(m => imageRegex.Matches(m).Cast<Match>()))
            {
                var src = match.Groups["src"].Value;
                var filePath = Uri.UnescapeDataString(match.Groups["filePath"].Value);
                // An image whose src is already listed, or whose file is missing, is skipped. Each
                // image therefore appears once per question, and missing files drop out silently.
                // The src itself serves as the FileId.
                if (files.Any(m => m.FileId == src) || !File.Exists(filePath))
                {
                    continue;
                }
                files.Add(GetUploadFileInfo(info.Id, src, filePath, false, stored));
            }
            // Only files with no stored row are inserted; reused rows keep their stored status, so
            // files already uploaded are not reset.
            var newFiles = files.Where(m => stored.All(s => s.FileId != m.FileId)).ToArray();
            UploadFileInfoDal.Insert(newFiles);
            // The question gets the full list, with new and reused rows alike.
            info.UploadFileInfos = files;
        }

        private static UploadFileInfo GetUploadFileInfo(string questionId, string fileId, string fileName, bool isAttach, IEnumerable<UploadFileInfo> stored)
        {
            var info = stored.FirstOrDefault(m => m.FileId == fileId);
            if (info == null)
            {
                info = new UploadFileInfo
                {
                    FileId = fileId,
                    QuestionId = questionId,
                    FileName = fileName,
                    UploadStatus = ExamQueCollect.Model.Enum.UploadStatus.UnUpload,
                    FileSize = File.Exists(fileName) ? new FileInfo(fileName).Length : 0
                };
            }
            // Set on reused rows too, in memory only, so each returned row belongs to this
            // question for this call.
            info.QuestionId = questionId;
            info.IsAttach = isAttach;
            return info;
        }

        private void UploadProxyOnStatusChanged(QuestionUploadStatusChangedEventArgs arg)
        {
            var status = arg.QuestionUploadStatus;
            // 取消上传时代理恢复为等待，本地记为未上传
            if (status == QuestionUploadStatus.Waiting)
            {
                status = QuestionUploadStatus.Wait4Upload;
            }
            // Goes through ChangeQuestionStatus, so the database, the cache and
            // QuestionStatusChanged all follow the proxy.
            ChangeQuestionStatus(status, arg.QuestionId);
        }

        private void UploadProxyOnProgress(QuestionUploadProgressEventArgs arg)
        {
            QuestionUploadProcess?.Invoke(this, arg);
        }

        private void UploadProxyOnFileUploadCompleted(UploadFileInfo info)
        {
            // Marking the row Success in the database lets a later SetUploadFileInfos reuse it
            // with that status.
            info.UploadStatus = ExamQueCollect.Model.Enum.UploadStatus.Success;
            UploadFileInfoDal.Update(info);
        }

        #endregion
    }
}
