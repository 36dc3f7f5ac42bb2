/*
 * Checks that the text length of a rule's property lies within the rule's integer limits, and adds
 * a localized validation result when it does not.
 */
using VALRELIO.Runtime.RuleEngine;
using VALRELIO.Runtime.DataObject.Entity;
using VALRELIO.Runtime.Metadata.Model.Entity.Rules;
using VALRELIO.Runtime.Metadata.Model.Entity;
using VALRELIO.Runtime.Metadata.Engine;
using VALRELIO.Runtime.Metadata.Model;

namespace VALRELIO.Runtime.Rule
{
    /// <summary>
    /// 字符串长度规则动作执行.
    /// </summary>
    [RuleActionAttribute("VALRELIO.Runtime.Metadata.Model.Entity.Rules.StringLengthRuleInfo")]
    public class StringLengthRuleAction : AbstractRangeRuleAction<int>
    {
        public StringLengthRuleAction(IStringLengthRuleInfo metadataRuleInfo) : base(metadataRuleInfo)
        {
        }

        protected override void InnnerExcute(object entityObject, RuleContext context, ValidationResultCollection validationResult)
        {
            object value = RuleHelper.GetEntityPropertyValue(entityObject, this.PropertyName);
            int length = 0;
            // A null property value is not checked, so no result is added; an empty string has
            // length 0 and is checked like any other.
            if (value != null)
            {
                length = value.ToString().Length;
                bool isValid = RuleHelper.NumberCompareValue(context, length, this.Upper, this.UpperBound, this.Lower, this.LowerBound, this.IsNegated);
                if (!isValid)
                {
                    // The message arguments are the property's alias and the range text, in which
                    // the localized length label stands in place of the property name; e.g. lower
                    // 2 Close and upper 10 Close give "2=<", the label, then "<=10".
                    RuleHelper.SetValidationResult(validationResult, this.Prompt, context.EventName, this.RuleName, this.PropertyName, RuleConst.STRINGLENGTH, () =>
                        {
                            string propertyAliasName = RuleHelper.GetPropertyAliasName(entityObject, PropertyName);
                            string lengthStr = RuleHelper.GetResourceValue(RuleConst.LENGTHNAME);
                            string message = RuleHelper.FormatValidMessage(IsNegated, lengthStr, UpperBound, Upper, LowerBound, Lower);
                            return new object[] { propertyAliasName, message };
                        });
                }
            }
        }
    }
}
