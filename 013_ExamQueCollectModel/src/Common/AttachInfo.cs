/*
 * Maps one row of the Attach table to an object for the Dos.ORM library, with FileId as the only
 * primary key column. Each property setter reports the column, the old value and the new value to
 * the inherited Entity before storing. The nested _ class holds one shared Field descriptor per
 * column. GetFields and GetValues are read as parallel arrays, so a column must sit at the same
 * position in both.
 */
using System;
using Dos.ORM;

namespace ExamQueCollect.Model.Common
{
    /// <summary>
    /// 附件表实体类
    /// </summary>
    [Serializable]
    [Table("Attach")]
    public class AttachInfo : Entity
    {


        #region Model
        /// <summary>
        /// These backing fields hold the column values, and GetValues returns them directly rather
        /// than going through the properties.
        /// </summary>
        private string _FileId;
        private string _QuesitonId;
        private string _FileName;
        private Int64 _FileSize;
        private string _ExtentOne;
        private string _ExtentTwo;
        private string _ExtentThree;

        public string FileId
        {
            // The change is reported before the assignment so the base class receives the previous
            // value; swapping the two statements would pass the new value as both old and new.
            set { OnPropertyValueChange(_.FileId, _FileId, value); _FileId = value; }
            get { return _FileId; }
        }
        public string QuesitonId
        {
            set { OnPropertyValueChange(_.QuesitonId, _QuesitonId, value); _QuesitonId = value; }
            get { return _QuesitonId; }
        }
        public string FileName
        {
            set { OnPropertyValueChange(_.FileName, _FileName, value); _FileName = value; }
            get { return _FileName; }
        }
        public Int64 FileSize
        {
            set { OnPropertyValueChange(_.FileSize, _FileSize, value); _FileSize = value; }
            get { return _FileSize; }
        }
        public string ExtentOne
        {
            set { OnPropertyValueChange(_.ExtentOne, _ExtentOne, value); _ExtentOne = value; }
            get { return _ExtentOne; }
        }
        public string ExtentTwo
        {
            set { OnPropertyValueChange(_.ExtentTwo, _ExtentTwo, value); _ExtentTwo = value; }
            get { return _ExtentTwo; }
        }
        public string ExtentThree
        {
            set { OnPropertyValueChange(_.ExtentThree, _ExtentThree, value); _ExtentThree = value; }
            get { return _ExtentThree; }
        }
        #endregion Model

        #region Method
        /// <summary>
        /// 获取当前实体主键信息。
        /// </summary>
        public override Field[] GetPrimaryKeyFields() {
            // FileId alone identifies a row, so this array has exactly one entry.
            return new Field[] { 
                _.FileId
			};
        }

        /// <summary>
        /// 获取所有字段信息。
        /// </summary>
        public override Field[] GetFields() {
            // The order must match GetValues entry for entry: for example, index 3 is FileSize in
            // both arrays. A new column needs a backing field, a property, a _ entry and a slot at
            // the same position in each array.
            return new Field[] {
                  _.FileId
				, _.QuesitonId
				, _.FileName
				, _.FileSize
				, _.ExtentOne
				, _.ExtentTwo
				, _.ExtentThree
			};
        }
        /// <summary>
        /// 获取属性值。
        /// </summary>
        public override object[] GetValues() {
            return new object[] {
                _FileId
				, _QuesitonId
				, _FileName
				, _FileSize
				, _ExtentOne
				, _ExtentTwo
				, _ExtentThree
			};
        }
        #endregion Method

        #region _Field
        /// <summary>
        /// 字段信息
        /// </summary>
        public class _ {
            /// <summary>
            /// All refers to every column of Attach through the * wildcard rather than naming a
            /// single column.
            /// </summary>
            public readonly static Field All = new Field("*", "Attach");
            /// <summary>
            /// These static readonly descriptors are shared by every instance; the setters and both
            /// arrays refer to the same objects.
            /// </summary>
            public readonly static Field FileId = new Field("FileId", "Attach", "FileId");
            public readonly static Field QuesitonId = new Field("QuesitonId", "Attach", "QuesitonId");
            public readonly static Field FileName = new Field("FileName", "Attach", "FileName");
            public readonly static Field FileSize = new Field("FileSize", "Attach", "FileSize");
            public readonly static Field ExtentOne = new Field("ExtentOne", "Attach", "ExtentOne");
            public readonly static Field ExtentTwo = new Field("ExtentTwo", "Attach", "ExtentTwo");
            public readonly static Field ExtentThree = new Field("ExtentThree", "Attach", "ExtentThree");
        }
        #endregion _Field
    }
}
