// Stand-in for Dos.ORM (not served here): names the table an entity class is stored in.
using System;

namespace Dos.ORM
{
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class TableAttribute : Attribute
    {
        public TableAttribute(string tableName)
        {
            TableName = tableName;
        }

        public string TableName { get; private set; }
    }
}
