/*
 * Common base of the rule actions. The constructor takes the rule name, the property name, the
 * prompt and the property's runtime type from the rule metadata. Excute runs the subclass check
 * only when the context holds an entity. It passes that entity through
 * RuleHelper.CheckEntityStatus first and hands the returned object, not the original, to
 * InnnerExcute, together with the collection that failures are added to.
 */
using VALRELIO.Runtime.Metadata.Model.Entity;
using VALRELIO.Runtime.Metadata.Model.Entity.Rules;
using VALRELIO.Runtime.Metadata.Utils;
using VALRELIO.Runtime.RuleEngine;
using System;

namespace VALRELIO.Runtime.Rule
{
    public abstract class AbstractRuleAction : IRuleAction
    {
        /// <summary>
        /// 属性类型
        /// </summary>
        public Type PropertyType { get; set; }

        /// <summary>
        /// 规则名称
        /// </summary>
        public string RuleName { get; set; }

        /// <summary>
        /// 属性名称
        /// </summary>
        public string PropertyName { get; set; }

        /// <summary>
        /// 提示语句
        /// </summary>
        public ValidationMessage Prompt { get; set; }

        public void Excute(RuleContext context, ValidationResultCollection validationResult)
        {
            object entityObject = context.GetEntityObject();

            if (entityObject != null)
            {
                entityObject = RuleHelper.CheckEntityStatus(entityObject);

                InnnerExcute(entityObject, context, validationResult);
            }
        }

        protected abstract void InnnerExcute(object entityObject, RuleContext context, ValidationResultCollection validationResult);

        protected AbstractRuleAction(IRuleInfo metadataRuleInfo)
        {
            this.RuleName = metadataRuleInfo.Name;
            this.PropertyName = metadataRuleInfo.PropertyName;

            // Only constraint rules carry a prompt; for any other rule Prompt stays null.
            if (metadataRuleInfo is IConstraintRuleInfo)
            {
                this.Prompt = RuleHelper.ConvertoValidationMessage(((IConstraintRuleInfo)metadataRuleInfo).Prompt);
            }

            // When no persistent entity info is found for the rule, PropertyType stays null, and
            // subclasses that read it see no type.
            var persitentEntity = MetadataUtils.GetParent<IPersistentEntityInfo>(metadataRuleInfo);
            if (persitentEntity != null)
            {
                this.PropertyType = persitentEntity[metadataRuleInfo.PropertyName].DataType.BasicRuntimeType;
            }
        }
    }
}
