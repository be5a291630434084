/*
 * Event data naming a question by id together with its QuestionUploadStatus value.
 */
using ExamQueCollect.Model.Enum;
using System;

namespace ExamQueCollect.Model.Upload
{
    public class QuestionUploadStatusChangedEventArgs:EventArgs
    {
        public string QuestionId { get; set; }
        public QuestionUploadStatus QuestionUploadStatus { get; set; }
    }
}
