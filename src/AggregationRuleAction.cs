/*
 * Computes a sum, average, maximum or minimum over one property of an entity's child entities and
 * writes it to the rule's property. InnnerExcute reads the child collection named by
 * LinkPropertyName and finds the child metadata from the first child's type name, which gives the
 * runtime type of the aggregated property. GetValue then dispatches on the aggregation type. Only
 * Int32, Int64, Decimal and Double properties are aggregated, and null child values are skipped by
 * every aggregation. For any other type, an empty collection, or children whose values are all
 * null, nothing is written.
 */
using VALRELIO.Runtime.DataObject.Entity;
using VALRELIO.Runtime.Metadata.Engine;
using VALRELIO.Runtime.Metadata.Model;
using VALRELIO.Runtime.Metadata.Model.Entity;
using VALRELIO.Runtime.Metadata.Model.Entity.Rules;
using VALRELIO.Runtime.RuleEngine;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VALRELIO.Runtime.Rule
{
    [RuleAction("VALRELIO.Runtime.Metadata.Model.Entity.Rules.AggregationRuleInfo")]
    public class AggregationRuleAction : AbstractRuleAction
    {
        /// <summary>
        /// Kept so the link, aggregation type and aggregated property, which the base class does
        /// not copy, are available at run time.
        /// </summary>
        private IAggregationRuleInfo _metadataRuleInfo;

        public AggregationRuleAction(IAggregationRuleInfo metadataRuleInfo)
            : base(metadataRuleInfo)
        {
            this._metadataRuleInfo = metadataRuleInfo;
        }

        protected override void InnnerExcute(object entityObject, RuleContext context, ValidationResultCollection validationResult)
        {
            string entityCollection = _metadataRuleInfo.LinkPropertyName;
            entityCollection = RuleHelper.FormatArrayItem(entityCollection);
            var value = RuleHelper.GetEntityPropertyValue(entityObject, entityCollection);

            if (value != null)
            {
                // A value that is not an entity collection ends the rule without a message.
                if (!(value is IEnumerable<IEntity>)) return;
                var childrenEntity = (IEnumerable<IEntity>)value;
                if (childrenEntity != null)
                {
                    var engine = MetadataEngineFactory.Engine;
                    if (childrenEntity.Count() > 0)
                    {
                        // The metadata of the first child decides the property type used for every
                        // child in the collection.
                        IEntityInfo childEntityInfo = engine.GetObject<IEntityInfo>(childrenEntity.FirstOrDefault().GetTypeName());

                        AggregationType aggregationType = _metadataRuleInfo.AggregationType;
                        string aggregationPropertyName = _metadataRuleInfo.AggregationPropertyName;
                        aggregationPropertyName = RuleHelper.FormatArrayItem(aggregationPropertyName);
                        var entityProp = childEntityInfo.Properties[aggregationPropertyName];

                        Type propertyType = entityProp.DataType.BasicRuntimeType;

                        object result = GetValue(propertyType, childrenEntity, aggregationType, aggregationPropertyName);

                        // A null result leaves the target property as it was. The result is
                        // written to the entity from the context, not to the object that came back
                        // from CheckEntityStatus.
                        if (result != null)
                        {
                            RuleHelper.SetEntityPropertyValue(context.GetEntityObject(), _metadataRuleInfo.PropertyName, result);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The type is matched by its Name. An AggregationType outside the four cases, or any other
        /// property type, yields null.
        /// </summary>
        private object GetValue(Type propertyType, IEnumerable<IEntity> childrenEntity, AggregationType aggregation, string childrenEntityPropertyName)
        {
            object result = null;
            if (propertyType.Name == "Int32" || propertyType.Name == "Int64" || propertyType.Name == "Decimal" || propertyType.Name == "Double")
            {
                switch (aggregation)
                {
                    case AggregationType.Sum:
                        result = SumPropertyValue(childrenEntity, childrenEntityPropertyName);
                        break;
                    case AggregationType.Avg:
                        var total = SumPropertyValue(childrenEntity, childrenEntityPropertyName);
                        if (total != null)
                        {
                            // The divisor counts only the children that hold a value, as the sum
                            // does: three children with values 4, null and 8 give 12 / 2 = 6.
                            result = Avg(total, childrenEntity.Count(item => !item.IsNull(childrenEntityPropertyName)));
                        }
                        break;
                    case AggregationType.Max:
                        result = ComparePropertyValue(CompareType.Max, childrenEntity, childrenEntityPropertyName);
                        break;
                    case AggregationType.Min:
                        result = ComparePropertyValue(CompareType.Min, childrenEntity, childrenEntityPropertyName);
                        break;
                }
            }
            return result;
        }

        private object ComparePropertyValue(CompareType compareType, IEnumerable<IEntity> childrenEntity, string childrenEntityPropertyName)
        {
            // The first non-null value seeds the result and is then compared with itself, which
            // leaves it unchanged. Each later value replaces it when larger (Max) or smaller
            // (Min). For values 5, null, 9 and 2, Max gives 9 and Min gives 2.
            object result = null;
            if (childrenEntity != null)
            {
                foreach (var item in childrenEntity)
                {
                    if (!item.IsNull(childrenEntityPropertyName))
                    {
                        if (result == null)
                        {
                            result = item[childrenEntityPropertyName];
                        }

                        if (compareType == CompareType.Max)
                        {
                            result = Max(result, item[childrenEntityPropertyName]);
                        }
                        else
                        {
                            result = Min(result, item[childrenEntityPropertyName]);
                        }
                    }
                }
            }
            return result;
        }

        private object SumPropertyValue(IEnumerable<IEntity> childrenEntity, string childrenEntityPropertyName)
        {
            object total = null;

            // The first non-null value starts the total as it is, so the total keeps that value's
            // boxed type. Values 3, null and 4 give 7.
            bool isFirst = true;
            foreach (var item in childrenEntity)
            {
                if (!item.IsNull(childrenEntityPropertyName))
                {
                    if (isFirst)
                    {
                        total = item[childrenEntityPropertyName];
                        isFirst = false;
                    }
                    else
                    {
                        total = Sum(total, item[childrenEntityPropertyName]);
                    }
                }
            }

            return total;
        }

        /// <summary>
        /// The total's runtime type, taken from the first summed value, picks the branch. num is at
        /// least 1 here, because a non-null total needs one non-null child. Integer types truncate:
        /// a total of 7 over 2 gives 3 for Int32 but 3.5 for Double.
        /// </summary>
        private object Avg(object total, int num)
        {
            object result = null;

            Type type = total.GetType();
            switch (type.Name)
            {
                case "Int32":
                    result = Convert.ToInt32(total) / num;
                    break;
                case "Int64":
                    result = Convert.ToInt64(total) / num;
                    break;
                case "Decimal":
                    result = Convert.ToDecimal(total) / num;
                    break;
                case "Double":
                    result = Convert.ToDouble(total) / num;
                    break;
            }
            return result;
        }

        /// <summary>
        /// b is converted to a's type, so every value is added in the type of the first one. A type
        /// other than the four named gives null.
        /// </summary>
        private object Sum(object a, object b)
        {
            object result = null;
            Type type = a.GetType();
            switch (type.Name)
            {
                case "Int32":
                    result = Convert.ToInt32(a) + Convert.ToInt32(b);
                    break;
                case "Int64":
                    result = Convert.ToInt64(a) + Convert.ToInt64(b);
                    break;
                case "Decimal":
                    result = Convert.ToDecimal(a) + Convert.ToDecimal(b);
                    break;
                case "Double":
                    result = Convert.ToDouble(a) + Convert.ToDouble(b);
                    break;
            }
            return result;
        }
        /// <summary>
        /// Returns the original boxed argument, not a converted copy; on equal values b is
        /// returned.
        /// </summary>
        private object Max(object a, object b)
        {
            object result = null;
            Type type = a.GetType();
            switch (type.Name)
            {
                case "Int32":
                    result = Convert.ToInt32(a) > Convert.ToInt32(b) ? a : b;
                    break;
                case "Int64":
                    result = Convert.ToInt64(a) > Convert.ToInt64(b) ? a : b;
                    break;
                case "Decimal":
                    result = Convert.ToDecimal(a) > Convert.ToDecimal(b) ? a : b;
                    break;
                case "Double":
                    result = Convert.ToDouble(a) > Convert.ToDouble(b) ? a : b;
                    break;
            }
            return result;
        }
        /// <summary>
        /// Returns whichever argument Max did not pick. For Min(5, 2), Max returns a, so b (2)
        /// comes back; on equal values b is returned.
        /// </summary>
        private object Min(object a, object b)
        {
            var max = Max(a, b);
            if (max.Equals(a))
            {
                return b;
            }
            else { return a; }

        }

        /// <summary>
        /// Selects the comparison made inside ComparePropertyValue.
        /// </summary>
        private enum CompareType
        {
            Max,
            Min
        }
    }
}
