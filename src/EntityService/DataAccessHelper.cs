using System;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.Data.Sqlite;
using VALRELIO.Runtime.DataObject.Entity;
using VALRELIO.Runtime.Metadata.Engine;
using VALRELIO.Runtime.Metadata.Model.Entity;

namespace VALRELIO.Runtime.EntityService.Data
{
    /// <summary>
    /// Reads the stored rows of the registered entity types from a SQLite database.
    /// </summary>
    public static class DataAccessHelper
    {
        /// <summary>
        /// The SQLite connection string, such as "Data Source=/tmp/app.db".
        /// </summary>
        public static string ConnectionString { get; set; }

        /// <summary>
        /// The stored row of the key as an entity, its columns mapped to properties by the
        /// metadata; null when there is no such row.
        /// </summary>
        public static object GetObject(IEntityKey entityKey)
        {
            PersistentEntityInfo entityInfo = MetadataEngineFactory.Engine.GetObject<PersistentEntityInfo>(entityKey.TypeName);
            IPersistentPropertyInfo keyProperty = (IPersistentPropertyInfo)entityInfo[entityInfo.EntityKey.PropertyName];
            using (SqliteConnection connection = Open())
            using (SqliteCommand command = connection.CreateCommand())
            {
                command.CommandText = "SELECT * FROM " + entityInfo.TableName + " WHERE " + keyProperty.ColumnName + " = $key";
                command.Parameters.AddWithValue("$key", entityKey.Value);
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    if (!reader.Read())
                    {
                        return null;
                    }
                    VALRELIOEntity entity = new VALRELIOEntity(entityKey.TypeName);
                    foreach (KeyValuePair<string, IPropertyInfo> property in entityInfo.Properties)
                    {
                        IPersistentPropertyInfo persistentProperty = property.Value as IPersistentPropertyInfo;
                        if (persistentProperty != null)
                        {
                            object value = reader[persistentProperty.ColumnName];
                            entity[property.Key] = value is DBNull ? null : Convert.ChangeType(value, persistentProperty.DataType.BasicRuntimeType, CultureInfo.InvariantCulture);
                        }
                    }
                    return entity;
                }
            }
        }

        /// <summary>
        /// True when no row of the entity's table matches the conditions, a text that follows
        /// "WHERE 1=1".
        /// </summary>
        public static bool CheckUnique(string typeName, string conditions)
        {
            PersistentEntityInfo entityInfo = MetadataEngineFactory.Engine.GetObject<PersistentEntityInfo>(typeName);
            using (SqliteConnection connection = Open())
            using (SqliteCommand command = connection.CreateCommand())
            {
                command.CommandText = "SELECT COUNT(*) FROM " + entityInfo.TableName + " WHERE 1=1" + conditions;
                return Convert.ToInt64(command.ExecuteScalar()) == 0;
            }
        }

        private static SqliteConnection Open()
        {
            SqliteConnection connection = new SqliteConnection(ConnectionString);
            connection.Open();
            return connection;
        }
    }
}

namespace VALRELIO.Runtime.EntityService.Conditions
{
    public class Condition
    {
        /// <summary>
        /// The text in which the store keeps a date.
        /// </summary>
        private const string DATEFORMAT = "yyyy-MM-dd HH:mm:ss.FFFFFFF";

        /// <summary>
        /// The SQL literal of a value: NULL, a number in the invariant culture, or a quoted text
        /// with its quotes doubled (a date in the text the store keeps).
        /// </summary>
        public static string ConvertToGSqlLiteral(object value)
        {
            if (value == null)
            {
                return "NULL";
            }
            TypeCode typeCode = Convert.GetTypeCode(value);
            if (typeCode >= TypeCode.SByte && typeCode <= TypeCode.Decimal)
            {
                return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
            string text = value is DateTime ? ((DateTime)value).ToString(DATEFORMAT, CultureInfo.InvariantCulture) : value.ToString();
            return "'" + text.Replace("'", "''") + "'";
        }
    }
}
