/*
 * Checks that an entity's DateTime property lies between the configured lower and upper limits.
 * RuleHelper.NumberCompareValue applies each side's bound kind and the negation flag. A null
 * property value is not checked. On failure a DATETIME_RANGE entry is added to the result
 * collection with the rule's prompt and event name, plus a callback that builds the message
 * arguments.
 */
using VALRELIO.Runtime.DataObject;
using VALRELIO.Runtime.DataObject.Entity;
using VALRELIO.Runtime.Metadata.Engine;
using VALRELIO.Runtime.Metadata.Model;
using VALRELIO.Runtime.Metadata.Model.Entity;
using VALRELIO.Runtime.Metadata.Model.Entity.Rules;
using VALRELIO.Runtime.Metadata.Utils;
using VALRELIO.Runtime.RuleEngine;
using System;

namespace VALRELIO.Runtime.Rule
{
    [RuleAction("VALRELIO.Runtime.Metadata.Model.Entity.Rules.DateTimeRangeRuleInfo")]
    public class DateTimeRangeRuleAction : AbstractRangeRuleAction<DateTime>
    {
        /// <summary>
        /// All limits and flags come from the base constructor; this class keeps no state of its
        /// own.
        /// </summary>
        public DateTimeRangeRuleAction(IDateTimeRangeRuleInfo metadataRuleInfo)
            : base(metadataRuleInfo)
        {
        }

        protected override void InnnerExcute(object entityObject, RuleContext context, ValidationResultCollection validationResult)
        {
            bool excuteResult = false;

            object value = RuleHelper.GetEntityPropertyValue(entityObject, this.PropertyName);

            if (value != null)
            {
                // The helper takes the value, then the upper limit and its bound, then the lower
                // limit and its bound, then the negation flag.
                excuteResult =
                    RuleHelper.NumberCompareValue(
                        context,
                        value,
                        this.Upper,
                        this.UpperBound,
                        this.Lower,
                        this.LowerBound,
                        this.IsNegated
                    );

                if (!excuteResult)
                {
                    RuleHelper.SetValidationResult(
                        validationResult,
                        this.Prompt,
                        context.EventName,
                        this.RuleName,
                        this.PropertyName,
                        RuleConst.DATETIMERANGE,
                        () =>
                        {
                            // The callback yields two message arguments: the property's display
                            // name and a text describing the range, with the upper limit again
                            // passed before the lower one.
                            string propertyAliasName = RuleHelper.GetPropertyAliasName(entityObject, this.PropertyName);
                            string result = RuleHelper.FormatValidMessage(this.IsNegated, propertyAliasName, this.UpperBound, this.Upper, this.LowerBound, this.Lower);

                            return new object[] { propertyAliasName, result };
                        }
                    );
                }
            }
        }
    }
}
