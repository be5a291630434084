using System;
using System.Collections.Generic;
using ExamQueCollect.Model.Common;
using ExamQueCollect.Model.EventArg;
using ExamQueCollect.Model.Enum;
using ExamQueCollect.Model.MessageParam;
using ExamQueCollect.Model.Upload;

namespace ExamQueCollect.IService
{
    /// <summary>
    /// Each change kind has its own delegate so subscribers can attach to additions, updates and
    /// deletions separately.
    /// </summary>
    public delegate void QuestionAddedHandel(object sender, QuestionEventArgs arg);
    public delegate void QuestionUpdatedHandel(object sender, QuestionEventArgs arg);
    /// <summary>
    /// Single and batch deletion share QuestionDeleteEventArgs, so a handler can serve both events.
    /// </summary>
    public delegate void QuestionDeletedHandel(object sender, QuestionDeleteEventArgs arg);
    public delegate void QuestionBatchDeletedHandel(object sender, QuestionDeleteEventArgs arg);
    public delegate void QuestionStatusChangedHandel(object sender, QuestionStatusEventArgs arg);
    /// <summary>
    /// 上传状态监视
    /// </summary>
    public delegate void QuestionUploadProcessHandel(object sender, QuestionUploadProgressEventArgs arg);
    /// <summary>
    /// Carries plain EventArgs, so handlers learn only that a chapter path changed and must re-read
    /// the question data.
    /// </summary>
    public delegate void QuestionChapterChangedHandel(object sender, EventArgs arg);
    /// <summary>
    /// Edits return bool for success instead of throwing, and the matching event reports each
    /// change to listeners.
    /// </summary>
    public interface IQuestionService
    {
        /// <summary>
        /// 获取所有的试题
        /// </summary>
        IEnumerable<QuestionInfo> GetQuestions();

        /// <summary>
        /// 添加试题
        /// </summary>
        event QuestionAddedHandel QuestionAdded;
        /// <summary>
        /// 更新试题
        /// </summary>
        event QuestionUpdatedHandel QuestionUpdated;
        /// <summary>
        /// 删除试题
        /// </summary>
        event QuestionDeletedHandel QuestionDeleted;
        /// <summary>
        /// 批量删除试题
        /// </summary>
        event QuestionBatchDeletedHandel QuestionBatchDeleted;
        /// <summary>
        /// 状态改变
        /// </summary>
        event QuestionStatusChangedHandel QuestionStatusChanged;
        /// <summary>
        /// Raised during UploadQuestion with progress details; CancelUpload stops one question by
        /// its id.
        /// </summary>
        event QuestionUploadProcessHandel QuestionUploadProcess;
        /// <summary>
        /// 章节路径改变
        /// </summary>
        event QuestionChapterChangedHandel QuestionChapterChanged;
        /// <summary>
        /// 添加试题
        /// </summary>
        bool AddQuestion(QuestionInfo questionInfo);
        /// <summary>
        /// 添加多道试题
        /// </summary>
        bool AddBatchQuestion(IEnumerable<QuestionInfo> questionInfos);
        /// <summary>
        /// 更新题目
        /// </summary>
        bool UpdateQuestion(QuestionInfo questionInfo);
        /// <summary>
        /// 删除题目
        /// </summary>
        bool DeleteQuestion(ViewControlType viewType,params string[] questionIds);
        /// <summary>
        /// 改变试题状态
        /// </summary>
        bool ChangeQuestionStatus(QuestionUploadStatus questionStatus, params string[] questionIds);
        /// <summary>
        /// 创建默认试题类
        /// </summary>
        QuestionInfo CreateDefaultQuestionInfo();
        /// <summary>
        /// 创建默认小题类
        /// </summary>
        QuestionInfo CreateDefaultChildQuestionInfo(string parentId);
        /// <summary>
        /// 保存默认题型
        /// </summary>
        void SaveDefaultQuestionType(QuestionType questionType);
        /// <summary>
        /// 保存默认难度
        /// </summary>
        void SaveDefaultDifficultyLevel(DifficultyLevel difficultyLevel);
        /// <summary>
        /// 保存默认适用区域
        /// </summary>
        void SaveDefaultSuitableArea(String value);
        /// <summary>
        /// 保存默认适用学校类型
        /// </summary>
        void SaveDefaultSuitableSchoolType(String value);
        /// <summary>
        /// 保存默认适用学历
        /// </summary>
        void SaveDefaultSuitableEducation(String value);
        /// <summary>
        /// 试题上传
        /// </summary>
        void UploadQuestion(params QuestionInfo[] questionInfos);
        /// <summary>
        /// 取消上传
        /// </summary>
        void CancelUpload(String questionId);
        /// <summary>
        /// 更新试题属性
        /// </summary>
        bool UpdateQuestionProperty(PropertyChangeParam param);
        /// <summary>
        /// 更新试题章节
        /// </summary>
        bool UpdateQuestionChapter(ChapterChangedParam param);
        /// <summary>
        /// 获取没有树结构的资源类型
        /// </summary>
        SourceServerType GetNoSpecialTreeHint();
    }
}
