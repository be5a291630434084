/*
 * Three choices an upload dialog can return; Cancel is zero, so it is the default.
 */
using System;

namespace ExamQueCollect.Model.Enum
{
    public enum UploadDialogResult
    {
         Cancel,
         Continue,
         Skip
    }
}
