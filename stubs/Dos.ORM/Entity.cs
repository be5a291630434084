// Stand-in for Dos.ORM (not served here): base of the mapped entity classes; records which properties were set.
using System;
using System.Collections.Generic;

namespace Dos.ORM
{
    [Serializable]
    public abstract class Entity
    {
        [NonSerialized]
        private List<Field> modifyFields;

        /// <summary>
        /// Called by each property setter; the field is marked as set, so Update(entity, where)
        /// writes it.
        /// </summary>
        protected void OnPropertyValueChange(Field field, object oldValue, object newValue)
        {
            if (modifyFields == null)
            {
                modifyFields = new List<Field>();
            }
            if (!modifyFields.Contains(field))
            {
                modifyFields.Add(field);
            }
        }

        public virtual Field[] GetPrimaryKeyFields()
        {
            return new Field[0];
        }

        public abstract Field[] GetFields();

        public abstract object[] GetValues();

        /// <summary>
        /// The auto-increment column, left out of inserts; null when the table has none.
        /// </summary>
        public virtual Field GetIdentityField()
        {
            return null;
        }

        internal IEnumerable<Field> GetModifyFields()
        {
            return modifyFields ?? new List<Field>();
        }

        internal void ClearModifyFields()
        {
            modifyFields = null;
        }
    }
}
