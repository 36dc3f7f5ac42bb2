/*
 * Holds string constants shared by the rule actions: an assembly name, a resource name, and the
 * codes the actions pass to RuleHelper.SetValidationResult to tag their failures, such as NUMBER
 * and REGEX.
 */
namespace VALRELIO.Runtime.Rule
{
    /// <summary>
    /// Has no access modifier, so it is internal and visible only inside its own assembly.
    /// </summary>
    class RuleConst
    {
        public const string ASSEMBLYNAME = "VALRELIO.Runtime.Rule";
        public const string RESOUCENAME = "Validation";

        public const string DATETIMERANGE = "DATETIME_RANGE";

        public const string NUMBER = "NUMBER";

        public const string PROPERTYCOMPARISION = "PROPERTY_COMPARISION";

        public const string REGEX = "REGEX";

        public const string STRING = "STRING";

        public const string STRINGLENGTH = "STRING_LENGTH";

        public const string UNIQUE = "UNIQUE";

        public const string NOTNULL = "NOTNULL";
        public const string ORRELATION = "OR_RELATION";

        public const string LENGTHNAME = "LENGTH_NAME";
    }
}
