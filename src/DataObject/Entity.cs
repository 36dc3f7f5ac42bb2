using System.Collections.Generic;
using VALRELIO.Runtime.Metadata.Engine;
using VALRELIO.Runtime.Metadata.Model.Entity;

namespace VALRELIO.Runtime.DataObject.Entity
{
    public interface IEntity
    {
        string GetTypeName();

        bool IsNull(string propertyName);

        object this[string propertyName] { get; set; }

        IEntityKey GetEntityKey();
    }

    public interface IEntityKey
    {
        /// <summary>
        /// 实体类型名称
        /// </summary>
        string TypeName { get; }

        object Value { get; }
    }

    public class EntityKey : IEntityKey
    {
        public EntityKey(string typeName, object value)
        {
            this.TypeName = typeName;
            this.Value = value;
        }

        public string TypeName { get; private set; }

        public object Value { get; private set; }
    }

    /// <summary>
    /// An entity of a named type, holding its values by property name. A child collection is a
    /// property holding a list of entities.
    /// </summary>
    public class VALRELIOEntity : IEntity
    {
        private string _typeName;

        private Dictionary<string, object> _values = new Dictionary<string, object>();

        public VALRELIOEntity(string typeName)
        {
            this._typeName = typeName;
        }

        /// <summary>
        /// The value of the property; an unset one reads as null.
        /// </summary>
        public object this[string propertyName]
        {
            get
            {
                object value;
                this._values.TryGetValue(propertyName, out value);
                return value;
            }
            set
            {
                this._values[propertyName] = value;
            }
        }

        public string GetTypeName()
        {
            return this._typeName;
        }

        public bool IsNull(string propertyName)
        {
            return this[propertyName] == null;
        }

        /// <summary>
        /// Tells whether the entity holds a value for the name; scripts resolve through it only the
        /// names it holds.
        /// </summary>
        public bool ContainsKey(string propertyName)
        {
            return this._values.ContainsKey(propertyName);
        }

        /// <summary>
        /// The key of the entity, read from the key property that its metadata names.
        /// </summary>
        public IEntityKey GetEntityKey()
        {
            PersistentEntityInfo entityInfo = MetadataEngineFactory.Engine.GetObject<PersistentEntityInfo>(this._typeName);
            return new EntityKey(this._typeName, this[entityInfo.EntityKey.PropertyName]);
        }

        /// <summary>
        /// Copies onto this entity the values that the other holds.
        /// </summary>
        public void Merge(VALRELIOEntity entity)
        {
            foreach (KeyValuePair<string, object> value in entity._values)
            {
                this._values[value.Key] = value.Value;
            }
        }
    }
}
