/*
 * Each theory pins an edge case of one rule action. The number range cases cover open, closed,
 * unbound, negated and empty ranges. Other cases cover which culture picks the message and the
 * alias, how values of either type are compared, and how aggregation treats children without a
 * value. The last case covers a custom rule whose type name lacks an assembly. Each case registers
 * its own entity type through Fixture, and a null message stands for no recorded result.
 */
using System.Collections.Generic;
using System.Globalization;
using VALRELIO.Runtime.Common.Context;
using VALRELIO.Runtime.DataObject.Entity;
using VALRELIO.Runtime.EntityService.Data.DataContext;
using VALRELIO.Runtime.Metadata.Model.Entity;
using VALRELIO.Runtime.Metadata.Model.Entity.Rules;
using Xunit;
using static VALRELIO.Runtime.Rule.Tests.Fixture;

namespace VALRELIO.Runtime.Rule.Tests
{
    /// <summary>
    /// The rules that the jobs rest on: ranges and their messages, the message culture, string
    /// comparison, aggregation over missing values and the custom rule's type name.
    /// </summary>
    public class RuleTests
    {
        /// <summary>
        /// UnEq excludes the bound and prints as "&lt;", while Close prints as "=&lt;" below and
        /// "&lt;=" above. Negated rows reject the inside of the range: 4 fails against 3..5, while
        /// 2 and 6 pass. A range of 5 closed to 5 open is empty, so 5 fails. 5.4 is expected to
        /// fail against the upper 5 even with NumberType Int, so it is not cut down to 5.
        /// </summary>
        [Theory]
        [InlineData("1", BoundType.Close, "5", BoundType.Close, false, 1, null)]
        [InlineData("1", BoundType.UnEq, "5", BoundType.Close, false, 1, "Quantity must satisfy 1<Quantity<=5.")]
        [InlineData("1", BoundType.Close, "5", BoundType.Close, false, 5, null)]
        [InlineData("1", BoundType.Close, "5", BoundType.UnEq, false, 5, "Quantity must satisfy 1=<Quantity<5.")]
        [InlineData("", BoundType.Unbound, "5", BoundType.UnEq, false, 5, "Quantity must satisfy Quantity<5.")]
        [InlineData("3", BoundType.Close, "5", BoundType.Close, true, 4, "Quantity must satisfy Quantity<3 or Quantity>5.")]
        [InlineData("3", BoundType.Close, "5", BoundType.Close, true, 2, null)]
        [InlineData("3", BoundType.Close, "5", BoundType.Close, true, 6, null)]
        [InlineData("3", BoundType.Close, "", BoundType.Unbound, true, 3, "Quantity must satisfy Quantity<3.")]
        [InlineData("5", BoundType.Close, "5", BoundType.Close, false, 5, null)]
        [InlineData("5", BoundType.Close, "5", BoundType.UnEq, false, 5, "Quantity must satisfy 5=<Quantity<5.")]
        [InlineData("1", BoundType.Close, "5", BoundType.Close, false, 5.4, "Quantity must satisfy 1=<Quantity<=5.")]
        public void NumberRangeChecksEachBound(string lower, BoundType lowerBound, string upper, BoundType upperBound, bool isNegated, object value, string message)
        {
            NumberRangeRuleInfo rule = new NumberRangeRuleInfo { NumberType = NumberType.Int, Lower = lower, LowerBound = lowerBound, Upper = upper, UpperBound = upperBound, IsNegated = isNegated };
            PersistentEntityInfo line = Register("OrderLine", Property("Quantity", typeof(int), "Quantity", rule));

            Assert.Equal(message == null ? new string[0] : new[] { message }, Run(new NumberRuleAction(rule), Entity(line, "Quantity", value)));
        }

        /// <summary>
        /// The request culture is French in both rows. A French prompt is used as written. An
        /// English prompt is not used; the default English text is expected instead, with the
        /// French alias "Nom du client".
        /// </summary>
        [Theory]
        [InlineData("fr-FR", "Le nom est obligatoire.", "Le nom est obligatoire.")]
        [InlineData("en-US", "Name is required.", "Nom du client is required.")]
        public void MessageFollowsTheRequestCulture(string promptCulture, string prompt, string message)
        {
            CultureInfo french = new CultureInfo("fr-FR");
            NotNullRuleInfo rule = new NotNullRuleInfo();
            rule.Prompt.SetValue(new CultureInfo(promptCulture), prompt);
            PersistentPropertyInfo name = Property("Name", typeof(string), "Customer name", rule);
            name.Alias.SetValue(french, "Nom du client");
            PersistentEntityInfo customer = Register("Customer", name);

            DataContextManager.RequestContext = new RequestContext { ClientCulture = french };
            try
            {
                Assert.Equal(new[] { message }, Run(new NotNullRuleAction(rule), Entity(customer, "Name", null)));
            }
            finally
            {
                // RequestContext is static, so it is cleared even when the assertion throws,
                // keeping the French culture out of later tests.
                DataContextManager.RequestContext = null;
            }
        }

        /// <summary>
        /// Strings compare by value, so "b" is greater than "a". The last row expects the int 5 and
        /// the long 5 to fail EQ. The message uses the aliases, "Code" and "Parent code".
        /// </summary>
        [Theory]
        [InlineData(ComparisonType.EQ, "b", "b", null)]
        [InlineData(ComparisonType.NotEq, "b", "b", "The values must satisfy Code!=Parent code.")]
        [InlineData(ComparisonType.Greater, "b", "a", null)]
        [InlineData(ComparisonType.Less, "b", "a", "The values must satisfy Code<Parent code.")]
        [InlineData(ComparisonType.GreatOrEq, "a", "b", "The values must satisfy Code>=Parent code.")]
        [InlineData(ComparisonType.LessOrEq, "a", "b", null)]
        [InlineData(ComparisonType.EQ, 5, 5L, "The values must satisfy Code=Parent code.")]
        public void PropertyComparisionComparesStrings(ComparisonType comparison, object value, object otherValue, string message)
        {
            PropertyComparisionRuleInfo rule = new PropertyComparisionRuleInfo { PropertyToCompare = "ParentCode", ComparisonOperator = comparison };
            PersistentEntityInfo account = Register("Account", Property("Code", typeof(string), "Code", rule), Property("ParentCode", typeof(string), "Parent code"));

            Assert.Equal(message == null ? new string[0] : new[] { message }, Run(new PropertyComparisionRuleAction(rule), Entity(account, "Code", value, "ParentCode", otherValue)));
        }

        /// <summary>
        /// The middle child has no Quantity. The average of 4 and 8 is 6, and the minimum is 4, so
        /// the missing value is skipped rather than counted as zero.
        /// </summary>
        [Theory]
        [InlineData(AggregationType.Avg, 6)]
        [InlineData(AggregationType.Min, 4)]
        public void AggregationSkipsChildrenWithoutValue(AggregationType aggregationType, int result)
        {
            AggregationRuleInfo rule = new AggregationRuleInfo { LinkPropertyName = "Lines", AggregationType = aggregationType, AggregationPropertyName = "Quantity" };
            PersistentEntityInfo line = Register("OrderLine", Property("Quantity", typeof(int), "Quantity"));
            PersistentEntityInfo order = Register("SalesOrder", Property("Quantity", typeof(int), "Quantity", rule));
            VALRELIOEntity entity = Entity(order, "Lines", new List<IEntity> { Entity(line, "Quantity", 4), Entity(line, "Quantity", null), Entity(line, "Quantity", 8) });

            Run(new AggregationRuleAction(rule), entity);
            Assert.Equal(result, entity["Quantity"]);
        }

        [Fact]
        public void CustomRuleWithoutAssemblyDoesNothing()
        {
            // The type name has no assembly part. Age 17 is below the minimum of 18, yet no
            // message is expected and the run is not expected to throw.
            CustomRuleInfo rule = new CustomRuleInfo { TypeName = "VALRELIO.Runtime.Rule.Tests.MinimumRuleAction" };
            rule.Arguments.Add(new KeyValuePair<string, string>("Minimum", "18"));
            PersistentEntityInfo customer = Register("Customer", Property("Age", typeof(int), "Age", rule));

            Assert.Empty(Run(new CustomRuleAction(rule), Entity(customer, "Age", 17)));
        }
    }
}
