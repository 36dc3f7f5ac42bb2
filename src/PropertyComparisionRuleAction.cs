/*
 * Compares two properties of the same entity with the operator from metadata and reports a
 * PROPERTY_COMPARISION failure when the comparison does not hold. Strings go through
 * RuleHelper.StringCompareValue and any other type through RuleHelper.NumberCompareValue. If
 * either value is null, nothing is checked. If the two runtime types differ, no comparison is made
 * and the rule fails.
 */
using VALRELIO.Runtime.DataObject;
using VALRELIO.Runtime.Metadata.Engine;
using VALRELIO.Runtime.Metadata.Model;
using VALRELIO.Runtime.Metadata.Model.Entity;
using VALRELIO.Runtime.Metadata.Model.Entity.Rules;
using VALRELIO.Runtime.RuleEngine;
using System;

namespace VALRELIO.Runtime.Rule
{
    [RuleAction("VALRELIO.Runtime.Metadata.Model.Entity.Rules.PropertyComparisionRuleInfo")]
    public class PropertyComparisionRuleAction : AbstractRuleAction
    {
        private IPropertyComparisionRuleInfo _metadataRuleInfo;

        public PropertyComparisionRuleAction(IPropertyComparisionRuleInfo metadataRuleInfo)
            : base(metadataRuleInfo)
        {
            this._metadataRuleInfo = metadataRuleInfo;
        }

        protected override void InnnerExcute(object entityObject, RuleContext context, ValidationResultCollection validationResult)
        {
            object value = RuleHelper.GetEntityPropertyValue(entityObject, this._metadataRuleInfo.PropertyName);
            object otherValue = RuleHelper.GetEntityPropertyValue(entityObject, this._metadataRuleInfo.PropertyToCompare);

            // Both values must be present; a null on either side passes the rule without a
            // message.
            if (value != null && otherValue != null)
            {
                bool excuteResult = false;

                Type type = value.GetType();
                Type otherType = otherValue.GetType();

                // Types must match exactly: an int beside a long fails even when the numbers are
                // equal, because excuteResult stays false.
                if (otherType == type)
                {
                    if (type == typeof(string))
                    {
                        excuteResult = RuleHelper.StringCompareValue(context, value as string, otherValue as string, this._metadataRuleInfo.ComparisonOperator);
                    }
                    else
                    {
                        // Any non-string type goes to NumberCompareValue, the same helper the
                        // range rules use for DateTime values.
                        excuteResult = RuleHelper.NumberCompareValue(context, value, otherValue, this._metadataRuleInfo.ComparisonOperator);
                    }
                }

                if (!excuteResult)
                {
                    // The failure is recorded under PropertyName, while the message names both
                    // properties.
                    RuleHelper.SetValidationResult(
                        validationResult,
                        this.Prompt,
                        context.EventName,
                        this.RuleName,
                        this.PropertyName,
                        RuleConst.PROPERTYCOMPARISION,
                        () =>
                        {
                            // The text joins both display names with the operator symbol, so Start
                            // and End with Less give Start<End. An operator outside the six cases
                            // gives an empty text.
                            string propertyAliasName = RuleHelper.GetPropertyAliasName(entityObject, this._metadataRuleInfo.PropertyName);
                            string comparePropertyAliasName = RuleHelper.GetPropertyAliasName(entityObject, this._metadataRuleInfo.PropertyToCompare);
                            string result = "";

                            switch (this._metadataRuleInfo.ComparisonOperator)
                            {
                                case ComparisonType.EQ:
                                    result = propertyAliasName + "=" + comparePropertyAliasName;
                                    break;
                                case ComparisonType.NotEq:
                                    result = propertyAliasName + "!=" + comparePropertyAliasName;
                                    break;
                                case ComparisonType.Greater:
                                    result = propertyAliasName + ">" + comparePropertyAliasName;
                                    break;
                                case ComparisonType.GreatOrEq:
                                    result = propertyAliasName + ">=" + comparePropertyAliasName;
                                    break;
                                case ComparisonType.LessOrEq:
                                    result = propertyAliasName + "<=" + comparePropertyAliasName;
                                    break;
                                case ComparisonType.Less:
                                    result = propertyAliasName + "<" + comparePropertyAliasName;
                                    break;
                            }

                            // Unlike the other rules, the single message argument is this combined
                            // text.
                            return new object[] { result };
                        }
                    );
                }

            }
        }
    }
}
