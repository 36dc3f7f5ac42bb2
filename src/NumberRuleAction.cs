/*
 * Checks a numeric property against limits that the metadata stores as strings. The NumberType
 * from metadata decides whether the limits are converted to decimal, double, int or long.
 * RuleHelper.NumberCompareValue then compares the value with them using each side's bound kind and
 * the negation flag. A null property value is not checked. On failure a NUMBER entry is added,
 * with the display name and a range text built from the limits converted the same way.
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
    [RuleAction("VALRELIO.Runtime.Metadata.Model.Entity.Rules.NumberRangeRuleInfo")]
    public class NumberRuleAction : AbstractRangeRuleAction<string>
    {
        /// <summary>
        /// Fixed at construction. A value outside the four handled types leaves the result false,
        /// so every non-null value then fails.
        /// </summary>
        private NumberType _numberType;

        public NumberRuleAction(INumberRuleInfo metadataRuleInfo)
            : base(metadataRuleInfo)
        {
            // The base constructor has already copied the limits, as strings.
            this._numberType = metadataRuleInfo.NumberType;
        }

        protected override void InnnerExcute(object entityObject, RuleContext context, ValidationResultCollection validationResult)
        {
            bool excuteResult = false;
            object value = RuleHelper.GetEntityPropertyValue(entityObject, this.PropertyName);
            if (value != null)
            {
                // An empty limit of an Unbound side becomes "0", so the Convert calls below do not
                // fail on it. The change is written back to the property and so lasts for later
                // runs.
                if (this.UpperBound == BoundType.Unbound && string.IsNullOrEmpty(this.Upper))
                {
                    this.Upper = "0";
                }

                // The same holds for the lower limit.
                if (this.LowerBound == BoundType.Unbound && string.IsNullOrEmpty(this.Lower))
                {
                    this.Lower = "0";
                }

                // Convert parses with the current culture, so reading "1.5" depends on the decimal
                // separator. A non-numeric limit throws FormatException, as does "1.5" when
                // NumberType is Int.
                switch (this._numberType)
                {
                    case NumberType.Decimal:
                        excuteResult = RuleHelper.NumberCompareValue(context, value, Convert.ToDecimal(this.Upper), this.UpperBound, Convert.ToDecimal(this.Lower), this.LowerBound, this.IsNegated);
                        break;
                    case NumberType.Double:
                        excuteResult = RuleHelper.NumberCompareValue(context, value, Convert.ToDouble(this.Upper), this.UpperBound, Convert.ToDouble(this.Lower), this.LowerBound, this.IsNegated);
                        break;
                    case NumberType.Int:
                        // A limit beyond the Int32 range throws OverflowException here.
                        excuteResult = RuleHelper.NumberCompareValue(context, value, Convert.ToInt32(this.Upper), this.UpperBound, Convert.ToInt32(this.Lower), this.LowerBound, this.IsNegated);
                        break;
                    case NumberType.Long:
                        excuteResult = RuleHelper.NumberCompareValue(context, value, Convert.ToInt64(this.Upper), this.UpperBound, Convert.ToInt64(this.Lower), this.LowerBound, this.IsNegated);
                        break;
                }

                if (!excuteResult)
                {
                    RuleHelper.SetValidationResult(
                        validationResult,
                        this.Prompt,
                        context.EventName,
                        this.RuleName,
                        this.PropertyName,
                        RuleConst.NUMBER,
                        () =>
                        {
                            string propertyAliasName = RuleHelper.GetPropertyAliasName(entityObject, this.PropertyName);
                            // For a NumberType outside the four cases the range text stays empty.
                            string result = "";

                            // The limits are converted again exactly as for the comparison, so the
                            // message shows the numbers that were compared.
                            switch (_numberType)
                            {
                                case NumberType.Decimal:
                                    result = RuleHelper.FormatValidMessage(this.IsNegated, propertyAliasName, this.UpperBound, Convert.ToDecimal(this.Upper), this.LowerBound, Convert.ToDecimal(this.Lower));
                                    break;
                                case NumberType.Double:
                                    result = RuleHelper.FormatValidMessage(this.IsNegated, propertyAliasName, this.UpperBound, Convert.ToDouble(this.Upper), this.LowerBound, Convert.ToDouble(this.Lower));
                                    break;
                                case NumberType.Int:
                                    result = RuleHelper.FormatValidMessage(this.IsNegated, propertyAliasName, this.UpperBound, Convert.ToInt32(this.Upper), this.LowerBound, Convert.ToInt32(this.Lower));
                                    break;
                                case NumberType.Long:
                                    result = RuleHelper.FormatValidMessage(this.IsNegated, propertyAliasName, this.UpperBound, Convert.ToInt64(this.Upper), this.LowerBound, Convert.ToInt64(this.Lower));
                                    break;
                            }

                            return new object[] { propertyAliasName, result };
                        }
                    );
                }
            }
        }
    }
}
