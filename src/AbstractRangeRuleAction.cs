/*
 * Base for rule actions that test a value against a lower and an upper limit. The constructor
 * copies both limits, the bound kind of each side and the negation flag from the range metadata
 * into settable properties. Subclasses read these when they compare a value and again when they
 * build the failure message.
 */
using VALRELIO.Runtime.Metadata.Model.Entity.Rules;

namespace VALRELIO.Runtime.Rule
{
    public abstract class AbstractRangeRuleAction<T> : AbstractRuleAction
    {
        protected AbstractRangeRuleAction(IRangeRuleInfo<T> metadataRuleInfo)
            : base(metadataRuleInfo)
        {
            this.Lower = metadataRuleInfo.Lower;
            this.Upper = metadataRuleInfo.Upper;
            this.LowerBound = metadataRuleInfo.LowerBound;
            this.UpperBound = metadataRuleInfo.UpperBound;
            this.IsNegated = metadataRuleInfo.IsNegated;
        }

        /// <summary>
        /// 最小值
        /// </summary>
        public T Lower { get; set; }

        /// <summary>
        /// 最小值是否允许等于
        /// </summary>
        public BoundType LowerBound { get; set; }

        /// <summary>
        /// 最大值
        /// </summary>
        public T Upper { get; set; }

        /// <summary>
        /// 最大值是否允许等于
        /// </summary>
        public BoundType UpperBound { get; set; }


        /// <summary>
        /// 取反
        /// </summary>
        public bool IsNegated { get; set; }
    }
}
