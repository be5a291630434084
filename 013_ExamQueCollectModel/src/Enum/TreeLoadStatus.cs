/*
 * Lists the states a tree load can report, numbered zero to three.
 */
using System;

namespace ExamQueCollect.Model.Enum
{
    public enum TreeLoadStatus
    {
        Loading = 0,
        Error = 1,
        NoSpecial = 2,
        Success = 3
    }
}
