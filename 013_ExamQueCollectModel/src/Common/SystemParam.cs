/*
 * Maps rows of the SystemParam table onto a Dos.ORM Entity with an integer Id. Each row holds a
 * parameter name, its string value and a description. Setters report each change through the
 * nested _ Fields before storing. GetFields and GetValues list the four columns in matching order,
 * and Id serves as both the primary key and the identity column.
 */
using System;
using Dos.ORM;

namespace ExamQueCollect.Model.Common
{
    /// <summary>
    /// 系统参数表实体类（按参数名保存的默认值）
    /// </summary>
    [Serializable]
    [Table("SystemParam")]
    public class SystemParam : Entity
    {
        #region Model
        /// <summary>
        /// Defaults to 0 on a new instance.
        /// </summary>
        private int _Id;
        /// <summary>
        /// Nothing in this class makes names unique or checks them.
        /// </summary>
        private string _ParameterName;
        /// <summary>
        /// Values of every kind are held as text.
        /// </summary>
        private string _ParameterValue;
        private string _Description;

        /// <summary>
        /// 自增主键
        /// </summary>
        public int Id
        {
            set { OnPropertyValueChange(_.Id, _Id, value); _Id = value; }
            get { return _Id; }
        }
        public string ParameterName
        {
            set { OnPropertyValueChange(_.ParameterName, _ParameterName, value); _ParameterName = value; }
            get { return _ParameterName; }
        }
        public string ParameterValue
        {
            set { OnPropertyValueChange(_.ParameterValue, _ParameterValue, value); _ParameterValue = value; }
            get { return _ParameterValue; }
        }
        public string Description
        {
            set { OnPropertyValueChange(_.Description, _Description, value); _Description = value; }
            get { return _Description; }
        }
        #endregion Model

        #region Method
        /// <summary>
        /// 获取当前实体主键信息。
        /// </summary>
        public override Field[] GetPrimaryKeyFields()
        {
            return new Field[] { _.Id };
        }

        /// <summary>
        /// Id is filled by SQLite, so inserts leave it out.
        /// </summary>
        public override Field GetIdentityField()
        {
            // This is the same Field as the primary key, so the key column and the identity column
            // are one column.
            return _.Id;
        }

        /// <summary>
        /// 获取所有字段信息。
        /// </summary>
        public override Field[] GetFields()
        {
            return new Field[] {
                  _.Id
                , _.ParameterName
                , _.ParameterValue
                , _.Description
            };
        }

        /// <summary>
        /// 获取属性值。
        /// </summary>
        public override object[] GetValues()
        {
            // Backing fields in GetFields order; for example, index 2 is ParameterValue in both.
            return new object[] {
                  _Id
                , _ParameterName
                , _ParameterValue
                , _Description
            };
        }
        #endregion Method

        #region _Field
        /// <summary>
        /// 字段信息
        /// </summary>
        public class _
        {
            /// <summary>
            /// All stands for every column of SystemParam.
            /// </summary>
            public readonly static Field All = new Field("*", "SystemParam");
            public readonly static Field Id = new Field("Id", "SystemParam", "Id");
            public readonly static Field ParameterName = new Field("ParameterName", "SystemParam", "ParameterName");
            public readonly static Field ParameterValue = new Field("ParameterValue", "SystemParam", "ParameterValue");
            public readonly static Field Description = new Field("Description", "SystemParam", "Description");
        }
        #endregion _Field
    }
}
