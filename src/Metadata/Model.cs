using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace VALRELIO.Runtime.Metadata.Model
{
    /// <summary>
    /// Base of every metadata object: each knows the object that holds it.
    /// </summary>
    public abstract class MetadataObject
    {
        /// <summary>
        /// 所属对象
        /// </summary>
        public MetadataObject Owner { get; set; }
    }

    /// <summary>
    /// A text for each culture, such as an alias or a prompt.
    /// </summary>
    public class MultilingualField
    {
        private Dictionary<CultureInfo, string> _values = new Dictionary<CultureInfo, string>();

        public CultureInfo[] Keys
        {
            get
            {
                return this._values.Keys.ToArray();
            }
        }

        /// <summary>
        /// The text of the culture, or null when the field has none for it.
        /// </summary>
        public string GetValue(CultureInfo culture)
        {
            string value;
            this._values.TryGetValue(culture, out value);
            return value;
        }

        public void SetValue(CultureInfo culture, string value)
        {
            this._values[culture] = value;
        }
    }

    /// <summary>
    /// A plain list of metadata values.
    /// </summary>
    public class NoKeyNotifierList<T> : List<T>
    {
    }
}

namespace VALRELIO.Runtime.Metadata.Model.Type
{
    /// <summary>
    /// The data type of a property.
    /// </summary>
    public class DataType
    {
        public DataType(System.Type basicRuntimeType)
        {
            this.BasicRuntimeType = basicRuntimeType;
        }

        /// <summary>
        /// 运行时类型
        /// </summary>
        public System.Type BasicRuntimeType { get; private set; }
    }
}

namespace VALRELIO.Runtime.Metadata.Utils
{
    using VALRELIO.Runtime.Metadata.Model;

    public static class MetadataUtils
    {
        /// <summary>
        /// The nearest owner of the metadata object that is a T, or null.
        /// </summary>
        public static T GetParent<T>(object metadataObject) where T : class
        {
            MetadataObject owner = metadataObject is MetadataObject ? ((MetadataObject)metadataObject).Owner : null;
            while (owner != null && !(owner is T))
            {
                owner = owner.Owner;
            }
            return owner as T;
        }
    }
}

namespace VALRELIO.Runtime.Metadata.Engine
{
    using System.Collections.Concurrent;
    using VALRELIO.Runtime.Metadata.Model.Entity;

    public interface IMetadataEngine
    {
        object GetObject(string typeName);

        T GetObject<T>(string typeName);

        void Register(PersistentEntityInfo entityInfo);
    }

    public static class MetadataEngineFactory
    {
        public static IMetadataEngine Engine { get; } = new MetadataEngine();
    }

    /// <summary>
    /// Holds the entity metadata that the caller registers, by type name.
    /// </summary>
    class MetadataEngine : IMetadataEngine
    {
        private ConcurrentDictionary<string, object> _objects = new ConcurrentDictionary<string, object>();

        public object GetObject(string typeName)
        {
            object metadataObject;
            this._objects.TryGetValue(typeName, out metadataObject);
            return metadataObject;
        }

        public T GetObject<T>(string typeName)
        {
            return (T)this.GetObject(typeName);
        }

        public void Register(PersistentEntityInfo entityInfo)
        {
            this._objects[entityInfo.Name] = entityInfo;
        }
    }
}
