/*
 * Each rule action is driven through Fixture: the test registers a fresh entity type whose
 * property carries the rule, builds entities, runs the action for the "Save" event in English, and
 * compares the recorded messages. JobTests checks one rule kind per test, with a failing and a
 * passing value. The calculated rules (aggregation and expression) record nothing and are checked
 * by the value they write back into the entity. StoredEntityTests builds a SQLite file with one
 * customer row and points DataAccessHelper at it, so the unique rule and the stored-entity check
 * have rows to read.
 */
using System;
using System.Collections.Generic;
using Microsoft.Data.Sqlite;
using VALRELIO.Runtime.DataObject.Entity;
using VALRELIO.Runtime.EntityService.Data;
using VALRELIO.Runtime.Metadata.Model.Entity;
using VALRELIO.Runtime.Metadata.Model.Entity.Rules;
using Xunit;
using static VALRELIO.Runtime.Rule.Tests.Fixture;

namespace VALRELIO.Runtime.Rule.Tests
{
    /// <summary>
    /// One test a rule kind: the message of a failing entity, and nothing for a passing one.
    /// </summary>
    public class JobTests
    {
        [Fact]
        public void NotNullFailsOnNullOnly()
        {
            NotNullRuleInfo rule = new NotNullRuleInfo();
            PersistentEntityInfo customer = Register("Customer", Property("Name", typeof(string), "Customer name", rule));
            NotNullRuleAction action = new NotNullRuleAction(rule);

            // The message is built from the English alias "Customer name". The empty string
            // passes, so this rule rejects only null, not empty text.
            Assert.Equal(new[] { "Customer name is required." }, Run(action, Entity(customer, "Name", null)));
            Assert.Empty(Run(action, Entity(customer, "Name", "")));
        }

        [Fact]
        public void StringLengthChecksTheLength()
        {
            // Close bounds include both ends. "ABCDE" has length 5, which is above the closed
            // upper 4, so it fails. "ABCD" has length 4, which equals that bound, so it passes.
            // The lower side prints as "=<" and the upper side as "<=".
            StringLengthRuleInfo rule = new StringLengthRuleInfo { Lower = 2, LowerBound = BoundType.Close, Upper = 4, UpperBound = BoundType.Close };
            PersistentEntityInfo customer = Register("Customer", Property("Code", typeof(string), "Code", rule));
            StringLengthRuleAction action = new StringLengthRuleAction(rule);

            Assert.Equal(new[] { "The length of Code must satisfy 2=<length<=4." }, Run(action, Entity(customer, "Code", "ABCDE")));
            Assert.Empty(Run(action, Entity(customer, "Code", "ABCD")));
        }

        /// <summary>
        /// Each row gives an operator, the rule value, a text that must fail and one that must
        /// pass. For example, "PSO" contains "SO" but does not start with it, so StartWithOp
        /// rejects it. NotEqOp fails only on the equal text "A1".
        /// </summary>
        [Theory]
        [InlineData(StringOperator.StartWithOp, "SO", "PSO", "SO1")]
        [InlineData(StringOperator.EndWithOp, "X", "X1", "1X")]
        [InlineData(StringOperator.ContainOp, "-", "A1", "A-1")]
        [InlineData(StringOperator.EqOp, "A1", "A12", "A1")]
        [InlineData(StringOperator.NotEqOp, "A1", "A1", "A12")]
        public void StringComparesWithEachOperator(StringOperator op, string value, string failing, string passing)
        {
            StringRuleInfo rule = new StringRuleInfo { Operator = op, Value = value };
            PersistentEntityInfo order = Register("SalesOrder", Property("Number", typeof(string), "Order number", rule));
            StringRuleAction action = new StringRuleAction(rule);

            Assert.Equal(new[] { "Order number does not match the required text." }, Run(action, Entity(order, "Number", failing)));
            Assert.Empty(Run(action, Entity(order, "Number", passing)));
        }

        [Fact]
        public void RegexMatchesWithTheRuleOptions()
        {
            // The pattern allows only lowercase letters. "ABC" passes only because of IgnoreCase,
            // while "ab1" fails on the digit.
            RegexRuleInfo rule = new RegexRuleInfo { Pattern = "^[a-z]+$", Options = Metadata.Model.Entity.Rules.RegexOptions.IgnoreCase | Metadata.Model.Entity.Rules.RegexOptions.CultureInvariant };
            PersistentEntityInfo customer = Register("Customer", Property("Code", typeof(string), "Code", rule));
            RegexRuleAction action = new RegexRuleAction(rule);

            Assert.Equal(new[] { "Code is not in the required format." }, Run(action, Entity(customer, "Code", "ab1")));
            Assert.Empty(Run(action, Entity(customer, "Code", "ABC")));
        }

        [Fact]
        public void NumberRangeWithOneSide()
        {
            // An empty Upper with Unbound leaves the range open above, so the message names only
            // the lower side. 0 is below the closed lower bound 1 and fails, while 1000 passes.
            NumberRangeRuleInfo rule = new NumberRangeRuleInfo { NumberType = NumberType.Int, Lower = "1", LowerBound = BoundType.Close, Upper = "", UpperBound = BoundType.Unbound };
            PersistentEntityInfo line = Register("OrderLine", Property("Quantity", typeof(int), "Quantity", rule));
            NumberRuleAction action = new NumberRuleAction(rule);

            Assert.Equal(new[] { "Quantity must satisfy Quantity>=1." }, Run(action, Entity(line, "Quantity", 0)));
            Assert.Empty(Run(action, Entity(line, "Quantity", 1000)));
        }

        [Fact]
        public void DateTimeRangeChecksTheDate()
        {
            DateTimeRangeRuleInfo rule = new DateTimeRangeRuleInfo { Lower = new DateTime(2026, 1, 1), LowerBound = BoundType.Close, Upper = new DateTime(2026, 12, 31), UpperBound = BoundType.Close };
            PersistentEntityInfo order = Register("SalesOrder", Property("DeliveryDate", typeof(DateTime), "Delivery date", rule));
            DateTimeRangeRuleAction action = new DateTimeRangeRuleAction(rule);

            // A day past the closed upper bound fails, and a mid-year day passes. The bounds
            // appear in the message as year-month-day with the property's alias.
            Assert.Equal(new[] { "Delivery date must satisfy 2026-01-01=<Delivery date<=2026-12-31." }, Run(action, Entity(order, "DeliveryDate", new DateTime(2027, 1, 1))));
            Assert.Empty(Run(action, Entity(order, "DeliveryDate", new DateTime(2026, 6, 1))));
        }

        [Fact]
        public void PropertyComparisionComparesTwoNumbers()
        {
            PropertyComparisionRuleInfo rule = new PropertyComparisionRuleInfo { PropertyToCompare = "Stock", ComparisonOperator = ComparisonType.LessOrEq };
            PersistentEntityInfo line = Register("OrderLine", Property("Quantity", typeof(int), "Quantity", rule), Property("Stock", typeof(int), "Stock"));
            PropertyComparisionRuleAction action = new PropertyComparisionRuleAction(rule);

            // LessOrEq compares Quantity on the left with Stock on the right: 11 <= 10 is false
            // and records the message, while the equal values 10 and 10 pass.
            Assert.Equal(new[] { "The values must satisfy Quantity<=Stock." }, Run(action, Entity(line, "Quantity", 11, "Stock", 10)));
            Assert.Empty(Run(action, Entity(line, "Quantity", 10, "Stock", 10)));
        }

        [Fact]
        public void AggregationSumsTheChildren()
        {
            AggregationRuleInfo rule = new AggregationRuleInfo { LinkPropertyName = "Lines", AggregationType = AggregationType.Sum, AggregationPropertyName = "Amount" };
            PersistentEntityInfo line = Register("OrderLine", Property("Amount", typeof(decimal), "Amount"));
            PersistentEntityInfo order = Register("SalesOrder", Property("Total", typeof(decimal), "Total", rule));
            VALRELIOEntity entity = Entity(order, "Lines", new List<IEntity> { Entity(line, "Amount", 4.5m), Entity(line, "Amount", 8m) });

            // Calculated rules record no message. The sum of the children's Amount, 4.5 + 8 =
            // 12.5, is written into the order's Total.
            Assert.Empty(Run(new AggregationRuleAction(rule), entity));
            Assert.Equal(12.5m, entity["Total"]);

            // LinkPropertyName can be a dotted path. The invoice's Order is an entity whose
            // BackOrder is the sales order above, and that order's Lines sum to 12.5 again.
            AggregationRuleInfo backOrderRule = new AggregationRuleInfo { LinkPropertyName = "Order.BackOrder.Lines", AggregationType = AggregationType.Sum, AggregationPropertyName = "Amount" };
            VALRELIOEntity invoice = Entity(Register("Invoice", Property("Total", typeof(decimal), "Total", backOrderRule)), "Order", Entity(order, "BackOrder", entity));
            Run(new AggregationRuleAction(backOrderRule), invoice);
            Assert.Equal(12.5m, invoice["Total"]);
        }

        [Fact]
        public void ExpressionCalculationRunsJavaScript()
        {
            // The expression names the entity's properties directly. With Price 2.5 and Quantity 3
            // the product is 7.5, which JavaScript's Math.round takes to 8, so Total is expected
            // to hold the decimal 8.
            ExpressionCalculationRuleInfo rule = new ExpressionCalculationRuleInfo { Expression = "Math.round(Price * Quantity)" };
            PersistentEntityInfo line = Register("OrderLine", Property("Price", typeof(decimal), "Price"), Property("Quantity", typeof(int), "Quantity"), Property("Total", typeof(decimal), "Total", rule));
            VALRELIOEntity entity = Entity(line, "Price", 2.5m, "Quantity", 3);

            Assert.Empty(Run(new ExpressionCalculationRuleAction(rule), entity));
            Assert.Equal(8m, entity["Total"]);
        }

        [Fact]
        public void CustomRuleLoadsTheTypeWithItsArguments()
        {
            // TypeName carries the assembly name, so MinimumRuleAction can be created. That action
            // reads "Minimum", "metadataRuleInfo" and "prompt" from its Hashtable and fails only
            // on a strict less-than. So Age 17 records the English prompt and 18 passes.
            CustomRuleInfo rule = new CustomRuleInfo { Name = "MinimumAge", TypeName = "VALRELIO.Runtime.Rule.Tests.MinimumRuleAction, VALRELIO.Runtime.Rule.Tests" };
            rule.Arguments.Add(new KeyValuePair<string, string>("Minimum", "18"));
            rule.Prompt.SetValue(English, "Too young.");
            PersistentEntityInfo customer = Register("Customer", Property("Age", typeof(int), "Age", rule));
            CustomRuleAction action = new CustomRuleAction(rule);

            Assert.Equal(new[] { "Too young." }, Run(action, Entity(customer, "Age", 17)));
            Assert.Empty(Run(action, Entity(customer, "Age", 18)));
        }
    }

    /// <summary>
    /// The rules that read the store: a SQLite database in a temp file, with one stored customer.
    /// </summary>
    public class StoredEntityTests
    {
        private PersistentEntityInfo _customer;

        private VALRELIOEntity _region;

        private UniqueRuleInfo _unique = new UniqueRuleInfo();

        private NotNullRuleInfo _notNull = new NotNullRuleInfo();

        public StoredEntityTests()
        {
            // Each test gets a new instance of this class, so each test gets its own database
            // file. The connection string is static, so the most recent constructor decides which
            // file is used.
            DataAccessHelper.ConnectionString = "Data Source=" + System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid() + ".db");
            using (SqliteConnection connection = new SqliteConnection(DataAccessHelper.ConnectionString))
            {
                connection.Open();
                SqliteCommand command = connection.CreateCommand();
                // The doubled quote escapes an apostrophe inside SQL, so row 1 stores the code
                // C'1, matching the "C'1" the tests use. Its REGION_ID 7 matches the Id of the
                // region entity below.
                command.CommandText = "CREATE TABLE Customer (Id INTEGER PRIMARY KEY, Code TEXT, Name TEXT, REGION_ID INTEGER); INSERT INTO Customer VALUES (1, 'C''1', 'Ann', 7);";
                command.ExecuteNonQuery();
            }
            // Adding Region makes the unique rule on Code check the pair of Code and Region: the
            // same code in another region is not a duplicate.
            this._unique.UniquePropertyNames.Add("Region");
            this._region = Entity(Register("Region"), "Id", 7L);
            // The link property maps Region to the REGION_ID column, which is where the stored
            // row's 7 lives.
            this._customer = Register("Customer", Property("Code", typeof(string), "Code", this._unique), Property("Name", typeof(string), "Name", this._notNull), new LinkPropertyInfo("Region", typeof(long), "REGION_ID", false));
        }

        [Fact]
        public void UniqueFindsAnotherStoredRow()
        {
            UniqueRuleAction action = new UniqueRuleAction(this._unique);

            // A new entity (Id 0) with code C'1 and region 7 collides with stored row 1. With
            // region 8 there is no match. Row 1 itself, with Id 1, is not counted as another row.
            Assert.Equal(new[] { "Code already exists." }, Run(action, Entity(this._customer, "Code", "C'1", "Region", this._region)));
            Assert.Empty(Run(action, Entity(this._customer, "Code", "C'1", "Region", Entity(Register("Region"), "Id", 8L))));
            Assert.Empty(Run(action, Entity(this._customer, "Id", 1L, "Code", "C'1", "Region", this._region)));
        }

        [Fact]
        public void StoredEntityIsCheckedWithItsStoredValues()
        {
            // The entity sets no Name, yet no message is expected. Its Id 1 matches the stored
            // row, whose Name is 'Ann'.
            Assert.Empty(Run(new NotNullRuleAction(this._notNull), Entity(this._customer, "Id", 1L, "Code", "C2")));
        }
    }
}
