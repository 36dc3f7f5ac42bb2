/*
 * Checks in the database that no other stored entity has the same values for the rule's property
 * and its extra unique properties. Excute first replaces a saved entity with its merged database
 * copy, gathers the property names and cuts any '@' suffix. GetCondtions turns each name into an "
 * And ..." SQL fragment and adds an exclusion of the entity's own key.
 * DataAccessHelper.CheckUnique receives the type name and that fragment, and a false result adds a
 * validation message.
 */
using System;
using System.Collections.Generic;
using VALRELIO.Runtime.RuleEngine;
using VALRELIO.Runtime.DataObject.Entity;
using VALRELIO.Runtime.Metadata.Model.Entity.Rules;
using VALRELIO.Runtime.Metadata.Model.Entity;
using VALRELIO.Runtime.Metadata.Engine;
using VALRELIO.Runtime.Metadata.Model;
using System.Text;
using VALRELIO.Runtime.EntityService.Conditions;
using System.Data;
using VALRELIO.Runtime.EntityService.Data;
using VALRELIO.Runtime.EntityService.Data.DataContext;
using VALRELIO.Runtime.Metadata.Model.Type;

namespace VALRELIO.Runtime.Rule
{
    /// <summary>
    /// 唯一规则动作.
    /// </summary>
    [RuleActionAttribute("VALRELIO.Runtime.Metadata.Model.Entity.Rules.UniqueRuleInfo")]
    public class UniqueRuleAction : IRuleAction
    {
        private IUniqueRuleInfo _metadataRuleInfo;
        public UniqueRuleAction(IUniqueRuleInfo metadataRuleInfo)
        {
            this._metadataRuleInfo = metadataRuleInfo;
        }

        /// <summary>
        /// 获取数据库查询中的唯一性判断
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="dateType"></param>
        /// <param name="propertyName"></param>
        /// <param name="columnName"></param>
        /// <returns></returns>
        private string GetCondition(IEntity entity, Type dateType, string propertyName, string columnName)
        {
            // A null value matches rows whose column is null, since "= null" matches nothing in
            // SQL; any other value is turned into a literal by Condition.ConvertToGSqlLiteral.
            if (entity.IsNull(propertyName))
            {
                return " And  " + columnName + " is null  ";
            }
            else 
            {
                return " And  " + columnName + " = " + Condition.ConvertToGSqlLiteral(entity[propertyName]);
            } 
        }

        /// <summary>
        /// 获取数据库查询中的唯一性判断
        /// </summary>
        /// <param name="value"></param>
        /// <param name="columnName"></param>
        /// <returns></returns>
        private string GetCondition(long value, string columnName)
        {
            // Used for link keys, which are already parsed to long, so the number is appended
            // without quoting.
            return " And " + columnName + " = " + value.ToString();
        }

        /// <summary>
        /// 获取实体属性的对应的数据库查询条件.
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="propertyNames"></param>
        /// <returns></returns>
        private string GetCondtions(IEntity entity, List<string> propertyNames)
        {
            StringBuilder whereStr = new StringBuilder();

            // The owner of the rule's owner is cast to PersistentEntityInfo, which supplies both
            // the property metadata and the entity key property.
            PersistentEntityInfo pInfo = (PersistentEntityInfo)this._metadataRuleInfo.Owner.Owner;

            foreach (string propertyName in propertyNames)
            {
                IPropertyInfo propertyInfo = pInfo[propertyName];
                Type dataType = propertyInfo.DataType.BasicRuntimeType;
                if (propertyInfo is IPersistentPropertyInfo)
                {
                    IPersistentPropertyInfo pPropertyInfo = (IPersistentPropertyInfo)propertyInfo;
                    whereStr.Append(GetCondition(entity, dataType, propertyName, pPropertyInfo.ColumnName));
                }
                else if (propertyInfo is ILinkPropertyInfo)
                {
                    ILinkPropertyInfo lPropertyInfo = (ILinkPropertyInfo)propertyInfo;
                    IEntity childEntity = entity[propertyName] as IEntity;
                    // A link property adds a condition only when it is a single reference whose
                    // key is non-empty, matching its column to that key; collections, null
                    // references and unkeyed children add nothing and so take no part in the
                    // check.
                    if (!lPropertyInfo.IsCollection && childEntity != null)
                    {
                        IEntityKey entityKey = childEntity.GetEntityKey();
                        if (entityKey != null && entityKey.Value != null && !string.IsNullOrEmpty(entityKey.Value.ToString()))
                        {
                            whereStr.Append(GetCondition(long.Parse(entityKey.Value.ToString()), lPropertyInfo.ColumnName));
                        }
                    }
                }
            }
            long entityID = 0;
            IEntityKey ownEntityKey = entity.GetEntityKey();
            // A null own key leaves entityID at 0. A positive id excludes the entity's own row
            // with "<>", so saving an existing entity again is not reported as a duplicate of
            // itself; e.g. id 42 appends " And " plus the key column plus " <> 42".
            if (ownEntityKey.Value != null)
            {
                entityID = long.Parse(ownEntityKey.Value.ToString());
            }
            if (entityID > 0)
            {
                IPersistentPropertyInfo keyPropertyInfo = (IPersistentPropertyInfo)pInfo[pInfo.EntityKey.PropertyName];
                whereStr.Append(" And " + keyPropertyInfo.ColumnName + " <> " + entityID.ToString());
            }
            return whereStr.ToString();
        }

        public void Excute(RuleContext context, ValidationResultCollection validationResult)
        {
            NoKeyNotifierList<string> uniqueNames = this._metadataRuleInfo.UniquePropertyNames;
            string propertyName = this._metadataRuleInfo.PropertyName;
            IEntity entity = context.GetEntityObject() as IEntity;
            //将已经保存到数据库的实体对象查询转为最新数据.
            entity = RuleHelper.CheckEntityStatus(entity);

            // The rule's own property comes first, followed by any extra unique property names;
            // duplicates are kept.
            List<string> properties = new List<string>();
            properties.Add(propertyName);
            if (uniqueNames != null && uniqueNames.Count > 0)
            {
                foreach (string uniqueName in uniqueNames)
                {
                    properties.Add(uniqueName);
                }
            }
            // The '@' suffixes are cut so the names are looked up in the metadata without them.
            RuleHelper.FormatArray(properties);

            bool isValid = DataAccessHelper.CheckUnique(entity.GetTypeName(), GetCondtions(entity, properties));
            if (!isValid)
            {
                // The rule's multilingual prompt is converted for SetValidationResult; the
                // fallback message takes the alias of the rule's property, looked up on the entity
                // returned by CheckEntityStatus.
                RuleHelper.SetValidationResult(validationResult, RuleHelper.ConvertoValidationMessage(this._metadataRuleInfo.Prompt), context.EventName, this._metadataRuleInfo.Name, this._metadataRuleInfo.PropertyName, RuleConst.UNIQUE, () =>
                    {
                        return new object[] { RuleHelper.GetPropertyAliasName(entity, propertyName) };
                    });
            }

        }
    }
}
