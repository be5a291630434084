// Stand-in for Dos.ORM (not served here): a column of an entity's table, used to build WHERE clauses.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Dos.ORM
{
    public class Field
    {
        public Field(string propertyName, string tableName)
            : this(propertyName, tableName, propertyName)
        {
        }

        public Field(string propertyName, string tableName, string columnName)
        {
            PropertyName = propertyName;
            TableName = tableName;
            Name = columnName;
        }

        /// <summary>
        /// Property of the entity class that holds the column's value.
        /// </summary>
        public string PropertyName { get; private set; }

        public string TableName { get; private set; }

        /// <summary>
        /// Column name in the table.
        /// </summary>
        public string Name { get; private set; }

        internal string QuotedName
        {
            get { return Name == "*" ? Name : "[" + Name + "]"; }
        }

        public static WhereClip operator ==(Field field, object value)
        {
            if (value == null)
            {
                return new WhereClip(field.QuotedName + " IS NULL");
            }
            return new WhereClip(field.QuotedName + " = ?", value);
        }

        public static WhereClip operator !=(Field field, object value)
        {
            if (value == null)
            {
                return new WhereClip(field.QuotedName + " IS NOT NULL");
            }
            return new WhereClip(field.QuotedName + " <> ?", value);
        }

        /// <summary>
        /// Column IN (values); an empty list matches no row.
        /// </summary>
        public WhereClip In<T>(IEnumerable<T> values)
        {
            return WhereClip.In(QuotedName, ((IEnumerable)values).Cast<object>().ToArray());
        }

        public override bool Equals(object obj)
        {
            var other = obj as Field;
            return !ReferenceEquals(other, null) && other.TableName == TableName && other.Name == Name;
        }

        public override int GetHashCode()
        {
            return (TableName + "." + Name).GetHashCode();
        }
    }
}
