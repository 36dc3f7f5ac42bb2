/*
 * Describes the rules that metadata attaches to entity properties. Each interface is a read-only
 * view, and each class is a settable implementation of it. A rule is bound to its property through
 * the Owner it inherits from MetadataObject, which PropertyInfo.AddRule sets, and PropertyName is
 * read through that link. Constraint rules add a per-culture prompt and range rules add two bounds
 * with a BoundType each, while the aggregation and expression-calculation rules carry no prompt.
 */
using System;
using System.Collections.Generic;

namespace VALRELIO.Runtime.Metadata.Model.Entity.Rules
{
    public interface IRuleInfo
    {
        string Name { get; }

        string PropertyName { get; }

        MetadataObject Owner { get; }
    }

    /// <summary>
    /// A rule that reports a failure, with the prompt it shows.
    /// </summary>
    public interface IConstraintRuleInfo : IRuleInfo
    {
        MultilingualField Prompt { get; }
    }

    /// <summary>
    /// Each bound has its own BoundType, so a range can be open at one end and closed at the other.
    /// </summary>
    public interface IRangeRuleInfo<T> : IConstraintRuleInfo
    {
        T Lower { get; }

        T Upper { get; }

        BoundType LowerBound { get; }

        BoundType UpperBound { get; }

        bool IsNegated { get; }
    }

    public interface INotNullRuleInfo : IConstraintRuleInfo
    {
    }

    /// <summary>
    /// Bounds are character counts, such as 4 to 10 with both ends Close for an order number.
    /// </summary>
    public interface IStringLengthRuleInfo : IRangeRuleInfo<int>
    {
    }

    public interface IDateTimeRangeRuleInfo : IRangeRuleInfo<DateTime>
    {
    }

    /// <summary>
    /// Bounds are text, such as "1" and "100", and NumberType names the numeric type they stand
    /// for.
    /// </summary>
    public interface INumberRuleInfo : IRangeRuleInfo<string>
    {
        NumberType NumberType { get; }
    }

    /// <summary>
    /// PropertyToCompare names another property of the same entity type, such as Price for a rule
    /// held by Discount.
    /// </summary>
    public interface IPropertyComparisionRuleInfo : IConstraintRuleInfo
    {
        string PropertyToCompare { get; }

        ComparisonType ComparisonOperator { get; }
    }

    public interface IRegexRuleInfo : IConstraintRuleInfo
    {
        string Pattern { get; }

        RegexOptions Options { get; }
    }

    public interface IStringRuleInfo : IConstraintRuleInfo
    {
        string Value { get; }

        StringOperator Operator { get; }
    }

    public interface IUniqueRuleInfo : IConstraintRuleInfo
    {
        NoKeyNotifierList<string> UniquePropertyNames { get; }
    }

    /// <summary>
    /// LinkPropertyName names a collection link of the owner's entity, and AggregationPropertyName
    /// names a property of the linked entities, such as Lines and Amount.
    /// </summary>
    public interface IAggregationRuleInfo : IRuleInfo
    {
        string LinkPropertyName { get; }

        AggregationType AggregationType { get; }

        string AggregationPropertyName { get; }
    }

    /// <summary>
    /// Arguments are name/value text pairs, so numbers travel as strings such as "2".
    /// </summary>
    public interface ICustomRuleInfo : IConstraintRuleInfo
    {
        string TypeName { get; }

        NoKeyNotifierList<KeyValuePair<string, string>> Arguments { get; }
    }

    public interface IExpressionCalculationRuleInfo : IRuleInfo
    {
        string Expression { get; }
    }

    /// <summary>
    /// Unbound is 0, so a range bound that is never set counts as having no bound.
    /// </summary>
    public enum BoundType
    {
        /// <summary>
        /// 无边界
        /// </summary>
        Unbound,
        /// <summary>
        /// 允许等于边界
        /// </summary>
        Close,
        /// <summary>
        /// 不允许等于边界
        /// </summary>
        UnEq
    }

    public enum NumberType
    {
        Int,
        Long,
        Decimal,
        Double
    }

    public enum ComparisonType
    {
        EQ,
        NotEq,
        Greater,
        Less,
        GreatOrEq,
        LessOrEq
    }

    public enum StringOperator
    {
        StartWithOp,
        EndWithOp,
        ContainOp,
        EqOp,
        NotEqOp
    }

    public enum AggregationType
    {
        Sum,
        Avg,
        Max,
        Min
    }

    /// <summary>
    /// Each name is one of System.Text.RegularExpressions.RegexOptions, which it is mapped to by name.
    /// </summary>
    [Flags]
    public enum RegexOptions
    {
        /// <summary>
        /// The values equal those of the same-named System.Text.RegularExpressions.RegexOptions
        /// members, and [Flags] lets them combine: IgnoreCase | Multiline is 3.
        /// </summary>
        None = 0,
        IgnoreCase = 1,
        Multiline = 2,
        ExplicitCapture = 4,
        Singleline = 16,
        IgnorePatternWhitespace = 32,
        CultureInvariant = 512
    }

    /// <summary>
    /// A rule held by the property that it checks.
    /// </summary>
    public abstract class RuleInfo : MetadataObject, IRuleInfo
    {
        /// <summary>
        /// 规则名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The name of the property that holds the rule.
        /// </summary>
        public string PropertyName
        {
            // Owner must be a PropertyInfo. A rule read before AddRule has a null Owner and throws
            // NullReferenceException, and any other owner type throws InvalidCastException.
            get
            {
                return ((PropertyInfo)this.Owner).Name;
            }
        }
    }

    /// <summary>
    /// Prompt is created empty and has no setter, so texts go in through SetValue, one per culture.
    /// </summary>
    public abstract class ConstraintRuleInfo : RuleInfo, IConstraintRuleInfo
    {
        /// <summary>
        /// 提示语句
        /// </summary>
        public MultilingualField Prompt { get; } = new MultilingualField();
    }

    /// <summary>
    /// IsNegated defaults to false and both bounds default to Unbound until they are set.
    /// </summary>
    public abstract class RangeRuleInfo<T> : ConstraintRuleInfo, IRangeRuleInfo<T>
    {
        public T Lower { get; set; }

        public T Upper { get; set; }

        public BoundType LowerBound { get; set; }

        public BoundType UpperBound { get; set; }

        public bool IsNegated { get; set; }
    }

    public class NotNullRuleInfo : ConstraintRuleInfo, INotNullRuleInfo
    {
    }

    public class StringLengthRuleInfo : RangeRuleInfo<int>, IStringLengthRuleInfo
    {
    }

    public class DateTimeRangeRuleInfo : RangeRuleInfo<DateTime>, IDateTimeRangeRuleInfo
    {
    }

    /// <summary>
    /// NumberType defaults to Int, the first member.
    /// </summary>
    public class NumberRangeRuleInfo : RangeRuleInfo<string>, INumberRuleInfo
    {
        public NumberType NumberType { get; set; }
    }

    public class PropertyComparisionRuleInfo : ConstraintRuleInfo, IPropertyComparisionRuleInfo
    {
        public string PropertyToCompare { get; set; }

        public ComparisonType ComparisonOperator { get; set; }
    }

    /// <summary>
    /// Options defaults to None.
    /// </summary>
    public class RegexRuleInfo : ConstraintRuleInfo, IRegexRuleInfo
    {
        public string Pattern { get; set; }

        public RegexOptions Options { get; set; }
    }

    public class StringRuleInfo : ConstraintRuleInfo, IStringRuleInfo
    {
        public string Value { get; set; }

        public StringOperator Operator { get; set; }
    }

    public class UniqueRuleInfo : ConstraintRuleInfo, IUniqueRuleInfo
    {
        /// <summary>
        /// Further properties whose values must clash together with the rule's own.
        /// </summary>
        public NoKeyNotifierList<string> UniquePropertyNames { get; } = new NoKeyNotifierList<string>();
    }

    /// <summary>
    /// Has no prompt, because it derives from RuleInfo rather than ConstraintRuleInfo.
    /// </summary>
    public class AggregationRuleInfo : RuleInfo, IAggregationRuleInfo
    {
        public string LinkPropertyName { get; set; }

        public AggregationType AggregationType { get; set; }

        public string AggregationPropertyName { get; set; }
    }

    public class CustomRuleInfo : ConstraintRuleInfo, ICustomRuleInfo
    {
        /// <summary>
        /// "Namespace.Class,Assembly" of an IRuleAction with a Hashtable constructor.
        /// </summary>
        public string TypeName { get; set; }

        /// <summary>
        /// Pairs keep their insertion order, and a name may appear twice because the list does not
        /// check keys.
        /// </summary>
        public NoKeyNotifierList<KeyValuePair<string, string>> Arguments { get; } = new NoKeyNotifierList<KeyValuePair<string, string>>();
    }

    public class ExpressionCalculationRuleInfo : RuleInfo, IExpressionCalculationRuleInfo
    {
        /// <summary>
        /// JavaScript over the entity's properties.
        /// </summary>
        public string Expression { get; set; }
    }
}
