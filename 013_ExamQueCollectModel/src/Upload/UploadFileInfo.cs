/*
 * Maps one row of the UploadFile table through the Dos.ORM Entity base. Each value sits in a
 * private backing field, and every mapped setter reports the column, old value and new value to
 * OnPropertyValueChange before storing. The nested _ class holds the static Field descriptors that
 * the setters, GetPrimaryKeyFields and GetFields all refer to. GetFields and GetValues list the
 * same six columns in the same order, with FileId as the key.
 */
using Dos.ORM;
using System;

namespace ExamQueCollect.Model.Upload
{
    [Serializable]
    [Table("UploadFile")]
    public class UploadFileInfo : Entity
    {
        #region Model

        private string _FileId;

        /// <summary>
        /// 文件ID
        /// </summary>
        public string FileId
        {
            get
            {
                return _FileId;
            }
            set
            {
                // The change is reported before the field is overwritten, because _FileId still
                // holds the previous value to pass along.
                OnPropertyValueChange(_.FileId, _FileId, value);
                this._FileId = value;
            }
        }

        private string _QuestionId;

        /// <summary>
        /// 所属的question
        /// </summary>
        public string QuestionId
        {
            get
            {
                return _QuestionId;
            }
            set
            {
                OnPropertyValueChange(_.QuestionId, _QuestionId, value);
                this._QuestionId = value;
            }
        }

        private string _UploadFileId;

        /// <summary>
        /// 服务端返回的fileid
        /// </summary>
        public string UploadFileId
        {
            get
            {
                return _UploadFileId;
            }
            set
            {
                OnPropertyValueChange(_.UploadFileId, _UploadFileId, value);
                this._UploadFileId = value;
            }
        }

        private string _FileName;

        /// <summary>
        /// 文件名
        /// </summary>
        public string FileName
        {
            get
            {
                return _FileName;
            }
            set
            {
                OnPropertyValueChange(_.FileName, _FileName, value);
                this._FileName = value;
            }
        }

        /// <summary>
        /// Fully qualified because inside this namespace a bare UploadStatus would resolve to
        /// ExamQueCollect.Model.Upload.UploadStatus, a different enum with values 0 to 15.
        /// </summary>
        private ExamQueCollect.Model.Enum.UploadStatus _UploadStatus;

        /// <summary>
        /// 状态 上传是否完成
        /// </summary>
        public ExamQueCollect.Model.Enum.UploadStatus UploadStatus
        {
            get
            {
                return _UploadStatus;
            }
            set
            {
                OnPropertyValueChange(_.UploadStatus, _UploadStatus, value);
                this._UploadStatus = value;
            }
        }

        private long _FileSize;

        /// <summary>
        /// 文件大小
        /// </summary>
        public long FileSize
        {
            get
            {
                return _FileSize;
            }
            set
            {
                OnPropertyValueChange(_.FileSize, _FileSize, value);
                this._FileSize = value;
            }
        }

        private bool _IsAttach;

        /// <summary>
        /// 是否为附件
        /// </summary>
        public bool IsAttach
        {
            // Unlike the other properties, IsAttach skips OnPropertyValueChange and has no entry
            // in _, GetFields or GetValues, so it is not among the mapped columns.
            get { return _IsAttach; }
            set { _IsAttach = value; }
        }

        /// <summary>
        /// 获取设置了主键特性的字段列表
        /// </summary>
        public override Field[] GetPrimaryKeyFields()
        {
            // FileId alone forms the primary key.
            return new Field[] { _.FileId };
        }

        /// <summary>
        /// 获取字段
        /// </summary>
        public override Field[] GetFields()
        {
            // The six mapped columns in declaration order; IsAttach and _.All are left out.
            return new Field[]
            {
                _.FileId,
                _.QuestionId,
                _.UploadFileId,
                _.FileName,
                _.UploadStatus,
                _.FileSize
            };
        }

        /// <summary>
        /// 获取字段值
        /// </summary>
        public override object[] GetValues()
        {
            // Reads the backing fields directly, in the same order as GetFields, so a value and
            // its column share a position; for example index 4 is _UploadStatus and
            // _.UploadStatus.
            return new object[]
            {
                _FileId,
                _QuestionId,
                _UploadFileId,
                _FileName,
                _UploadStatus,
                _FileSize
            };
        }

        /// <summary>
        /// Static column descriptors; each Field names its column and the UploadFile table.
        /// </summary>
        public class _
        {
            /// <summary>
            /// Uses "*" to stand for every column and appears in neither GetFields nor
            /// GetPrimaryKeyFields.
            /// </summary>
            public static readonly Field All = new Field("*", "UploadFile");

            public static readonly Field FileId = new Field("FileId", "UploadFile", "FileId");

            public static readonly Field QuestionId = new Field("QuestionId", "UploadFile", "QuestionId");

            public static readonly Field UploadFileId = new Field("UploadFileId", "UploadFile", "UploadFileId");

            public static readonly Field FileName = new Field("FileName", "UploadFile", "FileName");

            public static readonly Field UploadStatus = new Field("UploadStatus", "UploadFile", "UploadStatus");

            public static readonly Field FileSize = new Field("FileSize", "UploadFile", "FileSize");
        }

        #endregion Model
    }
}
