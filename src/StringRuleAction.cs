/*
 * Tests a property's text against the rule's fixed comparison value with the rule's string
 * operator, and adds a localized validation result when the test fails.
 */
using System;
using VALRELIO.Runtime.RuleEngine;
using VALRELIO.Runtime.DataObject.Entity;
using VALRELIO.Runtime.Metadata.Model.Entity.Rules;
using VALRELIO.Runtime.Metadata.Model.Entity;
using VALRELIO.Runtime.Metadata.Engine;
using VALRELIO.Runtime.Metadata.Model;

namespace VALRELIO.Runtime.Rule
{
    /// <summary>
    /// 字符串规则动作执行.
    /// </summary>
    [RuleActionAttribute("VALRELIO.Runtime.Metadata.Model.Entity.Rules.StringRuleInfo")]
    public class StringRuleAction : AbstractRuleAction
    {
        /// <summary>
        /// Typed reference to the rule metadata, used to read the string-specific Value and
        /// Operator.
        /// </summary>
        private IStringRuleInfo _metadataRuleInfo;
        public StringRuleAction(IStringRuleInfo metadataRuleInfo)
            : base(metadataRuleInfo)
        {
            this._metadataRuleInfo = metadataRuleInfo;
        }

        protected override void InnnerExcute(object entityObject, RuleContext context, ValidationResultCollection validationResult)
        {
            object value = RuleHelper.GetEntityPropertyValue(entityObject, this._metadataRuleInfo.PropertyName);
            string compareValue = this._metadataRuleInfo.Value;
            bool isValid = false;
            // Nothing is checked when either the property value or the comparison value is null;
            // values that are not strings are compared through ToString.
            if (value != null && compareValue != null)
            {
                string entityVale = value.ToString();

                // StartsWith and EndsWith with a single string argument use the current culture,
                // while Contains, == and != compare ordinally. For example, "ABC123" passes
                // StartWithOp "ABC" but fails EqOp "abc123". An operator not listed here leaves
                // isValid false, so a result is added.
                switch (this._metadataRuleInfo.Operator)
                {
                    case StringOperator.StartWithOp:
                        if (entityVale.StartsWith(compareValue))
                        {
                            isValid = true;
                        }
                        break;
                    case StringOperator.EndWithOp:
                        if (entityVale.EndsWith(compareValue))
                        {
                            isValid = true;
                        }
                        break;
                    case StringOperator.ContainOp:
                        if (entityVale.Contains(compareValue))
                        {
                            isValid = true;
                        }
                        break;
                    case StringOperator.EqOp:
                        if (entityVale == compareValue)
                        {
                            isValid = true;
                        }
                        break;
                    case StringOperator.NotEqOp:
                        if (entityVale != compareValue)
                        {
                            isValid = true;
                        }
                        break;
                }

                if (!isValid)
                {
                    // The only message argument is the property's alias.
                    RuleHelper.SetValidationResult(validationResult, this.Prompt, context.EventName, this.RuleName, this.PropertyName, RuleConst.STRING, () =>
                        {
                            return new object[] { RuleHelper.GetPropertyAliasName(entityObject, PropertyName) };
                        });
                }
            }
        }
    }
}
