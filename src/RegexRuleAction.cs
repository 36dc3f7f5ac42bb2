/*
 * Matches the string form of an entity property against the pattern from metadata and adds a REGEX
 * entry on a mismatch. The metadata's option flags are mapped onto the .NET RegexOptions of the
 * same names. A null value or an empty pattern skips the check.
 */
using VALRELIO.Runtime.DataObject;
using VALRELIO.Runtime.Metadata.Engine;
using VALRELIO.Runtime.Metadata.Model;
using VALRELIO.Runtime.Metadata.Model.Entity;
using VALRELIO.Runtime.Metadata.Model.Entity.Rules;
using VALRELIO.Runtime.RuleEngine;
using System;
using System.Text.RegularExpressions;

namespace VALRELIO.Runtime.Rule
{
    [RuleAction("VALRELIO.Runtime.Metadata.Model.Entity.Rules.RegexRuleInfo")]
    public class RegexRuleAction : AbstractRuleAction
    {
        private IRegexRuleInfo _metadataRuleInfo;

        public RegexRuleAction(IRegexRuleInfo metadataRuleInfo)
            : base(metadataRuleInfo)
        {
            this._metadataRuleInfo = metadataRuleInfo;
        }

        /// <summary>
        /// Flags are mapped by name. Enum.Format with "G" writes a flags value as comma-separated
        /// names such as "IgnoreCase, Multiline". Each name is trimmed, parsed into the .NET enum
        /// and OR-ed in. Every name must exist in System.Text.RegularExpressions.RegexOptions, or
        /// Enum.Parse throws.
        /// </summary>
        private System.Text.RegularExpressions.RegexOptions ConverToRegexOptions(Metadata.Model.Entity.Rules.RegexOptions regexOptions)
        {
            string flagNames = Enum.Format(typeof(Metadata.Model.Entity.Rules.RegexOptions), regexOptions, "G");

            string[] flags = flagNames.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

            System.Text.RegularExpressions.RegexOptions regexOpts = (System.Text.RegularExpressions.RegexOptions)Enum.Parse(typeof(System.Text.RegularExpressions.RegexOptions), flags[0].Trim());

            for (int i = 1; i < flags.Length; i++)
            {
                regexOpts |= (System.Text.RegularExpressions.RegexOptions)Enum.Parse(typeof(System.Text.RegularExpressions.RegexOptions), flags[i].Trim());
            }

            return regexOpts;
        }

        protected override void InnnerExcute(object entityObject, RuleContext context, ValidationResultCollection validationResult)
        {
            object value = RuleHelper.GetEntityPropertyValue(entityObject, this._metadataRuleInfo.PropertyName);
            string pattern = this._metadataRuleInfo.Pattern;

            bool excuteResult = false;

            if (value != null && !string.IsNullOrEmpty(pattern))
            {
                // The value is matched through ToString, so a number 42 is tested as "42". IsMatch
                // succeeds on a match anywhere in the text unless the pattern is anchored.
                excuteResult = Regex.IsMatch(value.ToString(), pattern, ConverToRegexOptions(this._metadataRuleInfo.Options));

                if (!excuteResult)
                {
                    RuleHelper.SetValidationResult(
                        validationResult,
                        this.Prompt,
                        context.EventName,
                        this.RuleName,
                        this.PropertyName,
                        RuleConst.REGEX,
                        () =>
                        {
                            return new object[] { RuleHelper.GetPropertyAliasName(entityObject, this.PropertyName) };
                        }
                    );
                }

            }
        }
    }
}
