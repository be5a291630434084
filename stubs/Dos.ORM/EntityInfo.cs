// Stand-in for Dos.ORM (not served here): table name and column map of an entity class, read once per type.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Dos.ORM
{
    internal class EntityInfo
    {
        private static readonly ConcurrentDictionary<Type, EntityInfo> cache = new ConcurrentDictionary<Type, EntityInfo>();

        private EntityInfo(Type type)
        {
            Type = type;
            var sample = (Entity)Activator.CreateInstance(type);
            Fields = sample.GetFields();
            IdentityField = sample.GetIdentityField();
            var table = (TableAttribute)Attribute.GetCustomAttribute(type, typeof(TableAttribute), true);
            TableName = table != null ? table.TableName : Fields.First().TableName;
        }

        public static EntityInfo Get(Type type)
        {
            return cache.GetOrAdd(type, t => new EntityInfo(t));
        }

        public Type Type { get; private set; }

        public string TableName { get; private set; }

        public string QuotedTable
        {
            get { return "[" + TableName + "]"; }
        }

        public Field[] Fields { get; private set; }

        public Field IdentityField { get; private set; }

        public Field GetField(string propertyName)
        {
            var field = Fields.FirstOrDefault(f => f.PropertyName == propertyName);
            if (ReferenceEquals(field, null))
            {
                throw new InvalidOperationException(string.Format("{0} has no mapped field {1}", Type.Name, propertyName));
            }
            return field;
        }

        public bool IsIdentity(Field field)
        {
            return !ReferenceEquals(IdentityField, null) && IdentityField.Equals(field);
        }

        /// <summary>
        /// Builds an entity from one row: each column is set through its property, then the
        /// set-tracking is cleared so the row counts as unchanged.
        /// </summary>
        public object CreateEntity(IDictionary<string, object> row)
        {
            var entity = (Entity)Activator.CreateInstance(Type);
            foreach (var field in Fields)
            {
                object value;
                if (!row.TryGetValue(field.Name, out value))
                {
                    continue;
                }
                PropertyInfo property = Type.GetProperty(field.PropertyName, BindingFlags.Public | BindingFlags.Instance);
                if (property == null || !property.CanWrite)
                {
                    continue;
                }
                property.SetValue(entity, DbValue.ToProperty(value, property.PropertyType), null);
            }
            entity.ClearModifyFields();
            return entity;
        }
    }
}
