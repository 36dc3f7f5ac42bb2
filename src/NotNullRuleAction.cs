/*
 * Fails when the entity's property value is null, adding a NOTNULL entry whose only message
 * argument is the property's display name. Unlike the other checks, it builds the prompt from its
 * own metadata on each failure rather than using the base class's Prompt.
 */
using VALRELIO.Runtime.DataObject;
using VALRELIO.Runtime.Metadata.Engine;
using VALRELIO.Runtime.Metadata.Model;
using VALRELIO.Runtime.Metadata.Model.Entity;
using VALRELIO.Runtime.Metadata.Model.Entity.Rules;
using VALRELIO.Runtime.RuleEngine;

namespace VALRELIO.Runtime.Rule
{
    [RuleAction("VALRELIO.Runtime.Metadata.Model.Entity.Rules.NotNullRuleInfo")]
    public class NotNullRuleAction : AbstractRuleAction
    {
        /// <summary>
        /// Kept for the prompt and property name read on each run.
        /// </summary>
        private INotNullRuleInfo _metadataRuleInfo;

        public NotNullRuleAction(INotNullRuleInfo metadataRuleInfo)
            : base(metadataRuleInfo)
        {
            this._metadataRuleInfo = metadataRuleInfo;
        }

        protected override void InnnerExcute(object entityObject, RuleContext context, ValidationResultCollection validationResult)
        {
            object value = RuleHelper.GetEntityPropertyValue(entityObject, this._metadataRuleInfo.PropertyName);

            bool excuteResult = false;

            // Only null fails; any other value returned, an empty string included, passes.
            if (value != null)
            {
                excuteResult = true;
            }

            if (!excuteResult)
            {
                RuleHelper.SetValidationResult(
                   validationResult,
                   RuleHelper.ConvertoValidationMessage(this._metadataRuleInfo.Prompt),
                   context.EventName,
                   this.RuleName,
                   this.PropertyName,
                   RuleConst.NOTNULL,
                   () =>
                   {
                       string propertyAliasName = RuleHelper.GetPropertyAliasName(entityObject, this.PropertyName);

                       return new object[] { propertyAliasName };
                   }
               );
            }
        }
    }
}
