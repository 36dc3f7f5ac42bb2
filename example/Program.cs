/*
 * Runs the rule engine end to end against a scratch SQLite file. It creates a SalesOrder table
 * with one stored row, registers OrderLine and SalesOrder metadata with the shared metadata
 * engine, and fills a new order entity with values and three child lines. Every rule of every
 * property is then turned into an action found by reflection and run with a "Save" context. All
 * failures land in one collection, which is printed along with Total and Amount. The connection
 * string must be set before anything reads data, and a type's metadata must be registered before
 * its entities resolve keys or rows through it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Microsoft.Data.Sqlite;
using VALRELIO.Runtime.DataObject.Entity;
using VALRELIO.Runtime.EntityService.Data;
using VALRELIO.Runtime.Metadata.Engine;
using VALRELIO.Runtime.Metadata.Model;
using VALRELIO.Runtime.Metadata.Model.Entity;
using VALRELIO.Runtime.Metadata.Model.Entity.Rules;
using VALRELIO.Runtime.RuleEngine;

namespace VALRELIO.Runtime.Rule.Example
{
    /// <summary>
    /// Does the host's part: stores one sales order, registers the metadata of its type with one
    /// rule of each kind, and runs every rule on a new order through the action that its
    /// RuleAction attribute names.
    /// </summary>
    class Program
    {
        static void Main()
        {
            // Alias and prompt texts are stored under the current culture, and
            // MaximumLinesRuleAction reads its prompt back with it, so fixing the culture here
            // makes those keys match on any machine.
            CultureInfo.CurrentCulture = new CultureInfo("en-US");
            // A fresh file per run means the CREATE TABLE below never meets a table from an
            // earlier run; DataAccessHelper opens every later connection from this static string.
            DataAccessHelper.ConnectionString = "Data Source=" + Path.Combine(Path.GetTempPath(), "valrelio-example-" + Guid.NewGuid() + ".db");
            using (SqliteConnection connection = new SqliteConnection(DataAccessHelper.ConnectionString))
            {
                connection.Open();
                SqliteCommand command = connection.CreateCommand();
                // Column names equal the property names, because the Property helper uses each
                // name as its column. The stored row carries the number SO-001, the same one the
                // new order is given below.
                command.CommandText = "CREATE TABLE SalesOrder (Id INTEGER PRIMARY KEY, Number TEXT, Customer TEXT, Email TEXT, Currency TEXT, Quantity INTEGER, OrderDate TEXT, Price REAL, Discount REAL, Total REAL, Amount REAL);"
                    + "INSERT INTO SalesOrder (Id, Number, Customer) VALUES (1, 'SO-001', 'Ann');";
                command.ExecuteNonQuery();
            }

            // OrderLine needs metadata of its own because the LinesTotal rule reads Amount off
            // each child entity.
            PersistentEntityInfo line = new PersistentEntityInfo("OrderLine", "OrderLine", "Id");
            line.AddProperty(new PersistentPropertyInfo("Id", typeof(long), "Id"));
            line.AddProperty(new PersistentPropertyInfo("Amount", typeof(decimal), "Amount"));
            MetadataEngineFactory.Engine.Register(line);

            CustomRuleInfo maximumLines = new CustomRuleInfo { Name = "MaximumLines", TypeName = "VALRELIO.Runtime.Rule.Example.MaximumLinesRuleAction, VALRELIO.Runtime.Rule.Example" };
            // Arguments are text pairs; MaximumLinesRuleAction converts Maximum to a number when
            // it runs.
            maximumLines.Arguments.Add(new KeyValuePair<string, string>("Maximum", "2"));
            maximumLines.Prompt.SetValue(CultureInfo.CurrentCulture, "An order holds at most 2 lines.");
            UniqueRuleInfo uniqueNumber = new UniqueRuleInfo { Name = "UniqueNumber" };

            PersistentEntityInfo order = new PersistentEntityInfo("SalesOrder", "SalesOrder", "Id");
            order.AddProperty(new PersistentPropertyInfo("Id", typeof(long), "Id"));
            order.AddProperty(Property("Number", typeof(string), "Order number", uniqueNumber, new StringLengthRuleInfo { Name = "NumberLength", Lower = 4, LowerBound = BoundType.Close, Upper = 10, UpperBound = BoundType.Close }));
            order.AddProperty(Property("Customer", typeof(string), "Customer", new NotNullRuleInfo { Name = "CustomerRequired" }));
            order.AddProperty(Property("Email", typeof(string), "E-mail", new RegexRuleInfo { Name = "EmailFormat", Pattern = @"^[^@\s]+@[^@\s]+$" }));
            order.AddProperty(Property("Currency", typeof(string), "Currency", new StringRuleInfo { Name = "Euro", Operator = StringOperator.EqOp, Value = "EUR" }));
            order.AddProperty(Property("Quantity", typeof(int), "Quantity", new NumberRangeRuleInfo { Name = "QuantityRange", NumberType = NumberType.Int, Lower = "1", LowerBound = BoundType.Close, Upper = "100", UpperBound = BoundType.Close }));
            // Close on the lower bound admits the bound itself, while UnEq on the upper one
            // excludes it, giving a half-open range.
            order.AddProperty(Property("OrderDate", typeof(DateTime), "Order date", new DateTimeRangeRuleInfo { Name = "OrderDateRange", Lower = new DateTime(2026, 1, 1), LowerBound = BoundType.Close, Upper = new DateTime(2027, 1, 1), UpperBound = BoundType.UnEq }));
            order.AddProperty(Property("Price", typeof(decimal), "Price"));
            order.AddProperty(Property("Discount", typeof(decimal), "Discount", new PropertyComparisionRuleInfo { Name = "DiscountBelowPrice", PropertyToCompare = "Price", ComparisonOperator = ComparisonType.LessOrEq }));
            order.AddProperty(Property("Total", typeof(decimal), "Total", new AggregationRuleInfo { Name = "LinesTotal", LinkPropertyName = "Lines", AggregationType = AggregationType.Sum, AggregationPropertyName = "Amount" }));
            order.AddProperty(Property("Amount", typeof(decimal), "Amount", new ExpressionCalculationRuleInfo { Name = "PriceTimesQuantity", Expression = "Price * Quantity - Discount" }));
            // A collection link has no column, and since it is not an IPersistentPropertyInfo,
            // DataAccessHelper.GetObject skips it when reading rows.
            LinkPropertyInfo lines = new LinkPropertyInfo("Lines", typeof(IEntity), null, true);
            lines.AddRule(maximumLines);
            order.AddProperty(lines);
            MetadataEngineFactory.Engine.Register(order);

            // Customer is never set, so the indexer returns null for it. The e-mail has no '@',
            // Quantity 120 lies above 100, Discount 30 exceeds Price 20, and three lines exceed
            // the Maximum of 2.
            VALRELIOEntity entity = new VALRELIOEntity("SalesOrder");
            // Id is a long to match the type declared for it; no stored row has key 0.
            entity["Id"] = 0L;
            entity["Number"] = "SO-001";
            entity["Email"] = "ann.example.org";
            entity["Currency"] = "EUR";
            entity["Quantity"] = 120;
            entity["OrderDate"] = new DateTime(2026, 12, 13);
            entity["Price"] = 20m;
            entity["Discount"] = 30m;
            List<IEntity> orderLines = new List<IEntity>();
            // The line amounts sum to 12.5 + 20 + 7.5 = 40, and Price * Quantity - Discount here
            // is 20 * 120 - 30 = 2370.
            foreach (decimal amount in new[] { 12.5m, 20m, 7.5m })
            {
                VALRELIOEntity orderLine = new VALRELIOEntity("OrderLine");
                orderLine["Amount"] = amount;
                orderLines.Add(orderLine);
            }
            // List<IEntity> implements ICollection, which is how MaximumLinesRuleAction counts the
            // lines.
            entity["Lines"] = orderLines;

            ValidationResultCollection results = new ValidationResultCollection();
            foreach (IPropertyInfo property in order.Properties.Values)
            {
                // The cast is needed because IPropertyInfo exposes no Rules; AddProperty only
                // accepts PropertyInfo, so every value is one.
                foreach (RuleInfo rule in ((PropertyInfo)property).Rules)
                {
                    // Each rule gets a fresh context on the same entity, but all results
                    // accumulate in the one collection.
                    CreateAction(rule).Excute(new RuleContext(entity, "Save"), results);
                }
            }

            foreach (ValidationResult result in results)
            {
                Console.WriteLine("{0} on {1}: {2}", result.RuleName, result.PropertyName, result.Message);
            }
            Console.WriteLine("Total (Sum of the line amounts): {0}", entity["Total"]);
            Console.WriteLine("Amount (Price * Quantity - Discount): {0}", entity["Amount"]);
        }

        static PersistentPropertyInfo Property(string name, Type type, string alias, params RuleInfo[] rules)
        {
            // The column name is the property name, and AddRule sets each rule's Owner so that its
            // PropertyName resolves to this property.
            PersistentPropertyInfo property = new PersistentPropertyInfo(name, type, name);
            property.Alias.SetValue(CultureInfo.CurrentCulture, alias);
            foreach (RuleInfo rule in rules)
            {
                property.AddRule(rule);
            }
            return property;
        }

        /// <summary>
        /// Builds the action whose RuleAction attribute names the full name of the rule's class.
        /// </summary>
        static IRuleAction CreateAction(RuleInfo rule)
        {
            // Only the assembly holding AbstractRuleAction is searched, and the attribute's name
            // must equal the rule class's full name exactly; the first match wins. The rule is
            // passed as the single constructor argument, so a matching type without such a
            // constructor makes Activator throw.
            foreach (Type type in typeof(AbstractRuleAction).Assembly.GetTypes())
            {
                RuleActionAttribute attribute = (RuleActionAttribute)Attribute.GetCustomAttribute(type, typeof(RuleActionAttribute));
                if (attribute != null && attribute.RuleInfoTypeName == rule.GetType().FullName)
                {
                    return (IRuleAction)Activator.CreateInstance(type, rule);
                }
            }
            throw new InvalidOperationException("No action runs " + rule.GetType().FullName);
        }
    }

    /// <summary>
    /// A user's custom rule: the collection property holds at most "Maximum" entities.
    /// </summary>
    public class MaximumLinesRuleAction : IRuleAction
    {
        /// <summary>
        /// Expects the keys metadataRuleInfo (the ICustomRuleInfo), prompt (a MultilingualField)
        /// and Maximum.
        /// </summary>
        private Hashtable _arguments;

        public MaximumLinesRuleAction(Hashtable arguments)
        {
            this._arguments = arguments;
        }

        public void Excute(RuleContext context, ValidationResultCollection validationResult)
        {
            ICustomRuleInfo rule = (ICustomRuleInfo)this._arguments["metadataRuleInfo"];
            // The rule's PropertyName comes from its owner, here Lines. When the value is unset or
            // not an ICollection, nothing is reported.
            ICollection lines = ((IEntity)context.GetEntityObject())[rule.PropertyName] as ICollection;
            // A count equal to Maximum passes: with Maximum 2, three lines fail and two pass. A
            // missing Maximum converts from null to 0.
            if (lines != null && lines.Count > Convert.ToInt32(this._arguments["Maximum"]))
            {
                // GetValue returns null when no prompt exists for the current culture, and that
                // null then becomes the message.
                string prompt = ((MultilingualField)this._arguments["prompt"]).GetValue(CultureInfo.CurrentCulture);
                validationResult.AddValidationResult(new ValidationResult(prompt, context.EventName, rule.Name, rule.PropertyName));
            }
        }
    }
}
