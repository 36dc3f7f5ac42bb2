/*
 * Runs a rule action class named in metadata. TypeName is split at its first comma into a class
 * name and an assembly name. The assembly is loaded, and the class is created by reflection with a
 * single Hashtable argument. The table holds the metadata's key/value arguments plus the prompt
 * and the rule metadata. The created action's Excute is then called with the same context and
 * result collection.
 */
using VALRELIO.Runtime.DataObject;
using VALRELIO.Runtime.Metadata.Engine;
using VALRELIO.Runtime.Metadata.Model;
using VALRELIO.Runtime.Metadata.Model.Entity;
using VALRELIO.Runtime.Metadata.Model.Entity.Rules;
using VALRELIO.Runtime.RuleEngine;
using System;
using System.Collections;
using System.Reflection;

namespace VALRELIO.Runtime.Rule
{
    [RuleAction("VALRELIO.Runtime.Metadata.Model.Entity.Rules.CustomRuleInfo")]
    public class CustomRuleAction : AbstractRuleAction
    {
        private ICustomRuleInfo _metadataRuleInfo;

        public CustomRuleAction(ICustomRuleInfo metadataRuleInfo)
            : base(metadataRuleInfo)
        {
            this._metadataRuleInfo = metadataRuleInfo;
        }

        protected override void InnnerExcute(object entityObject, RuleContext context, ValidationResultCollection validationResult)
        {
            var typeName = this._metadataRuleInfo.TypeName;
            if (!string.IsNullOrEmpty(typeName))
            {
                string classNmae = "";
                string assemblyName = "";
                int indexOfComma = typeName.IndexOf(",");
                // A type name without a comma, or with nothing before or after it, leaves a part
                // empty, and the rule does nothing.
                if (indexOfComma != -1)
                {
                    classNmae = typeName.Substring(0, indexOfComma);
                    assemblyName = typeName.Substring(indexOfComma + 1);

                }

                if (classNmae != "" && assemblyName != "")
                {
                    Hashtable arguments = new Hashtable();

                    Assembly assembly = Assembly.Load(assemblyName);

                    Type type = assembly.GetType(classNmae);
                    var args = _metadataRuleInfo.Arguments;
                    if (args != null)
                    {
                        for (int i = 0; i < args.Count; i++)
                        {
                            // Hashtable.Add throws on a duplicate key. Argument keys must
                            // therefore be distinct and must not be "prompt" or
                            // "metadataRuleInfo", which are added after them.
                            arguments.Add(args[i].Key, args[i].Value);
                        }
                    }

                    arguments.Add("prompt", _metadataRuleInfo.Prompt);
                    arguments.Add("metadataRuleInfo", _metadataRuleInfo);


                    if (type != null)
                    {
                        // The named class needs a public constructor that takes the Hashtable as
                        // its single argument.
                        var ruleAction = Activator.CreateInstance(type, arguments) as IRuleAction;

                        ruleAction.Excute(context, validationResult);
                    }
                }
            }
        }
    }
}
