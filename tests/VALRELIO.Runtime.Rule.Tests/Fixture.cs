using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Threading;
using VALRELIO.Runtime.DataObject.Entity;
using VALRELIO.Runtime.Metadata.Engine;
using VALRELIO.Runtime.Metadata.Model;
using VALRELIO.Runtime.Metadata.Model.Entity;
using VALRELIO.Runtime.Metadata.Model.Entity.Rules;
using VALRELIO.Runtime.RuleEngine;

namespace VALRELIO.Runtime.Rule.Tests
{
    /// <summary>
    /// Registers metadata as the host does, and runs an action on an entity.
    /// </summary>
    static class Fixture
    {
        public static readonly CultureInfo English = new CultureInfo("en-US");

        private static int _count;

        /// <summary>
        /// A stored property whose alias in English is the given one; its column is its name.
        /// </summary>
        public static PersistentPropertyInfo Property(string name, Type type, string alias, params RuleInfo[] rules)
        {
            PersistentPropertyInfo property = new PersistentPropertyInfo(name, type, name);
            property.Alias.SetValue(English, alias);
            foreach (RuleInfo rule in rules)
            {
                property.AddRule(rule);
            }
            return property;
        }

        /// <summary>
        /// Registers a new entity type, keyed by Id, stored in the table.
        /// </summary>
        public static PersistentEntityInfo Register(string table, params PropertyInfo[] properties)
        {
            PersistentEntityInfo entityInfo = new PersistentEntityInfo("Type" + Interlocked.Increment(ref _count), table, "Id");
            entityInfo.AddProperty(new PersistentPropertyInfo("Id", typeof(long), "Id"));
            foreach (PropertyInfo property in properties)
            {
                entityInfo.AddProperty(property);
            }
            MetadataEngineFactory.Engine.Register(entityInfo);
            return entityInfo;
        }

        /// <summary>
        /// An entity of the type with key Id (0 when not given) and the given name, value pairs.
        /// </summary>
        public static VALRELIOEntity Entity(PersistentEntityInfo entityInfo, params object[] values)
        {
            VALRELIOEntity entity = new VALRELIOEntity(entityInfo.Name);
            entity["Id"] = 0L;
            for (int i = 0; i < values.Length; i += 2)
            {
                entity[(string)values[i]] = values[i + 1];
            }
            return entity;
        }

        /// <summary>
        /// The messages that the action records for the entity, in English.
        /// </summary>
        public static string[] Run(IRuleAction action, VALRELIOEntity entity)
        {
            CultureInfo.CurrentCulture = English;
            ValidationResultCollection results = new ValidationResultCollection();
            action.Excute(new RuleContext(entity, "Save"), results);
            return results.Select(result => result.Message).ToArray();
        }
    }

    /// <summary>
    /// A user's custom rule: the property's value must reach the argument "Minimum".
    /// </summary>
    public class MinimumRuleAction : IRuleAction
    {
        private Hashtable _arguments;

        public MinimumRuleAction(Hashtable arguments)
        {
            this._arguments = arguments;
        }

        public void Excute(RuleContext context, ValidationResultCollection validationResult)
        {
            ICustomRuleInfo rule = (ICustomRuleInfo)this._arguments["metadataRuleInfo"];
            IEntity entity = (IEntity)context.GetEntityObject();
            if (Convert.ToInt32(entity[rule.PropertyName]) < Convert.ToInt32(this._arguments["Minimum"]))
            {
                string prompt = ((MultilingualField)this._arguments["prompt"]).GetValue(CultureInfo.CurrentCulture);
                validationResult.AddValidationResult(new ValidationResult(prompt, context.EventName, rule.Name, rule.PropertyName));
            }
        }
    }
}
