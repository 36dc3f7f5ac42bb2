/*
 * Evaluates a metadata expression against the entity and stores the result in the rule's property.
 * The expression is wrapped in a with(entityObject) block, so its bare names resolve against the
 * entity, which is set on a new script context under that name. The script engine registered as
 * "ExpressionCalculationEngine" runs it. A numeric result is converted to the property's runtime
 * type before it is written to the context's entity.
 */
using System;
using System.Text;
using VALRELIO.Runtime.DataObject;
using VALRELIO.Runtime.Scripts;
using VALRELIO.Runtime.DataObject.Entity;
using VALRELIO.Runtime.Metadata.Engine;
using VALRELIO.Runtime.Metadata.Model;
using VALRELIO.Runtime.Metadata.Model.Entity;
using VALRELIO.Runtime.Metadata.Model.Entity.Rules;
using VALRELIO.Runtime.RuleEngine;

namespace VALRELIO.Runtime.Rule
{
    [RuleAction("VALRELIO.Runtime.Metadata.Model.Entity.Rules.ExpressionCalculationRuleInfo")]
    public class ExpressionCalculationRuleAction : AbstractRuleAction
    {
        private IExpressionCalculationRuleInfo _metadataRuleInfo;
        /// <summary>
        /// A field initializer, so the engine is fetched once for each action instance and reused
        /// by every run of it.
        /// </summary>
        IScriptEngine scriptEngine = ScriptEngineManager.Manager.GetScriptEngine("ExpressionCalculationEngine", true);
        public ExpressionCalculationRuleAction(IExpressionCalculationRuleInfo metadataRuleInfo)
            : base(metadataRuleInfo)
        {
            this._metadataRuleInfo = metadataRuleInfo;
        }

        protected override void InnnerExcute(object entityObject, RuleContext context, ValidationResultCollection validationResult)
        {
            String expression = this._metadataRuleInfo.Expression;

            if (!string.IsNullOrEmpty(expression))
            {

                // Each run gets its own context, so the entityObject parameter refers only to the
                // current entity.
                IScriptContext scriptContext = ScriptEngineManager.Manager.CreateContext();
                scriptContext.SetParameter("entityObject", entityObject);

                StringBuilder scriptBuilder = new StringBuilder();
                scriptBuilder.Append(" with(entityObject)");
                scriptBuilder.Append(" { ");
                scriptBuilder.Append(expression);
                scriptBuilder.Append(" } ");

                Object result = scriptEngine.Run(scriptContext, scriptBuilder.ToString());

                if (result != null)
                {

                    // The conversion follows PropertyType, which the base class may leave null. A
                    // null or non-numeric type stores the result unconverted. Convert.ToInt32
                    // rounds, so a script result of 7.6 becomes 8 for an int property.
                    if (this.PropertyType == typeof(int))
                    {
                        result = Convert.ToInt32(result);
                    }
                    else if (this.PropertyType == typeof(long))
                    {
                        result = Convert.ToInt64(result);
                    }
                    else if (this.PropertyType == typeof(decimal))
                    {
                        result = Convert.ToDecimal(result);
                    }
                    else if (this.PropertyType == typeof(double))
                    {
                        result = Convert.ToDouble(result);
                    }

                }

                // A null result is written as well.
                RuleHelper.SetEntityPropertyValue(context.GetEntityObject(), this._metadataRuleInfo.PropertyName, result);

            }
        }
    }
}
