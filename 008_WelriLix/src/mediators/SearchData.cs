/*
 * Pairs a chat message model and its data type with a timestamp parsed once, at construction, from
 * a string.
 */
using System;
using WelriLix.PlainObject.Sqlite;

namespace WelriLix.mediators {
    public class SearchData {
        private DateTime mTime;

        public IChatMessageModel Data { get; set; }
        public DataType DataType { get; set; }
        public DateTime Mtime { get { return mTime; } }

        public SearchData(IChatMessageModel data, DataType dataType, string mTime) {
            Data = data;
            DataType = dataType;
            // Parses using the current culture; null gives DateTime.MinValue, and unparseable text
            // throws FormatException.
            this.mTime = Convert.ToDateTime(mTime);
        }
    }
}
