/*
 * Event data carrying the Ids of the questions being deleted, so one event can cover several.
 */
using System;
using System.Collections.Generic;

namespace ExamQueCollect.Model.EventArg
{
    public class QuestionDeleteEventArgs : System.EventArgs
    {
        /// <summary>
        /// 试题Id
        /// </summary>
        public IEnumerable<string> QuestionIds { get; set; }
    }
}
