using System.Collections.Generic;
using VALRELIO.Runtime.Metadata.Model.Entity.Rules;
using VALRELIO.Runtime.Metadata.Model.Type;

namespace VALRELIO.Runtime.Metadata.Model.Entity
{
    public interface IPropertyInfo
    {
        MultilingualField Alias { get; }

        DataType DataType { get; }
    }

    public interface IPersistentPropertyInfo : IPropertyInfo
    {
        string ColumnName { get; }
    }

    public interface ILinkPropertyInfo : IPropertyInfo
    {
        bool IsCollection { get; }

        string ColumnName { get; }
    }

    public interface IEntityInfo
    {
        Dictionary<string, IPropertyInfo> Properties { get; }
    }

    public interface IPersistentEntityInfo : IEntityInfo
    {
        IPropertyInfo this[string propertyName] { get; }
    }

    /// <summary>
    /// A property of an entity; it holds the rules that check it.
    /// </summary>
    public class PropertyInfo : MetadataObject, IPropertyInfo
    {
        public PropertyInfo(string name, System.Type basicRuntimeType)
        {
            this.Name = name;
            this.DataType = new DataType(basicRuntimeType);
        }

        /// <summary>
        /// 属性名称
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// 显示名称
        /// </summary>
        public MultilingualField Alias { get; } = new MultilingualField();

        public DataType DataType { get; private set; }

        public List<RuleInfo> Rules { get; } = new List<RuleInfo>();

        public void AddRule(RuleInfo rule)
        {
            rule.Owner = this;
            this.Rules.Add(rule);
        }
    }

    /// <summary>
    /// A property stored in a column of the entity's table.
    /// </summary>
    public class PersistentPropertyInfo : PropertyInfo, IPersistentPropertyInfo
    {
        public PersistentPropertyInfo(string name, System.Type basicRuntimeType, string columnName)
            : base(name, basicRuntimeType)
        {
            this.ColumnName = columnName;
        }

        public string ColumnName { get; private set; }
    }

    /// <summary>
    /// A property that links other entities: one, whose key is stored in ColumnName, or a collection.
    /// </summary>
    public class LinkPropertyInfo : PropertyInfo, ILinkPropertyInfo
    {
        public LinkPropertyInfo(string name, System.Type basicRuntimeType, string columnName, bool isCollection)
            : base(name, basicRuntimeType)
        {
            this.ColumnName = columnName;
            this.IsCollection = isCollection;
        }

        public bool IsCollection { get; private set; }

        public string ColumnName { get; private set; }
    }

    /// <summary>
    /// Names the property that holds an entity's key.
    /// </summary>
    public class EntityKeyInfo
    {
        public string PropertyName { get; set; }
    }

    /// <summary>
    /// An entity type stored in a table: its name, its key and its properties.
    /// </summary>
    public class PersistentEntityInfo : MetadataObject, IPersistentEntityInfo
    {
        public PersistentEntityInfo(string name, string tableName, string keyPropertyName)
        {
            this.Name = name;
            this.TableName = tableName;
            this.EntityKey = new EntityKeyInfo { PropertyName = keyPropertyName };
        }

        /// <summary>
        /// 实体类型名称
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// 表名
        /// </summary>
        public string TableName { get; private set; }

        public EntityKeyInfo EntityKey { get; private set; }

        public Dictionary<string, IPropertyInfo> Properties { get; } = new Dictionary<string, IPropertyInfo>();

        public IPropertyInfo this[string propertyName]
        {
            get
            {
                return this.Properties[propertyName];
            }
        }

        public void AddProperty(PropertyInfo property)
        {
            property.Owner = this;
            this.Properties.Add(property.Name, property);
        }
    }
}
