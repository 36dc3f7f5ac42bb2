using System;
using System.Collections.Generic;
using System.Globalization;

namespace VALRELIO.Runtime.RuleEngine
{
    /// <summary>
    /// A rule action: checks the entity of the context, records failures, or computes a property.
    /// </summary>
    public interface IRuleAction
    {
        void Excute(RuleContext context, ValidationResultCollection validationResult);
    }

    /// <summary>
    /// Names the rule info class (its full name) whose rules the action runs.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class RuleActionAttribute : Attribute
    {
        public RuleActionAttribute(string ruleInfoTypeName)
        {
            this.RuleInfoTypeName = ruleInfoTypeName;
        }

        /// <summary>
        /// 规则元数据类的全名
        /// </summary>
        public string RuleInfoTypeName { get; private set; }
    }

    /// <summary>
    /// The entity a rule runs on, and the event that runs it.
    /// </summary>
    public class RuleContext
    {
        private object _entityObject;

        public RuleContext(object entityObject, string eventName)
        {
            this._entityObject = entityObject;
            this.EventName = eventName;
        }

        /// <summary>
        /// 事件名称
        /// </summary>
        public string EventName { get; private set; }

        public object GetEntityObject()
        {
            return this._entityObject;
        }
    }

    /// <summary>
    /// One failed rule: its message, and the event, rule and property it came from.
    /// </summary>
    public class ValidationResult
    {
        public ValidationResult(string message, string eventName, string ruleName, string propertyName)
        {
            this.Message = message;
            this.EventName = eventName;
            this.RuleName = ruleName;
            this.PropertyName = propertyName;
        }

        public string Message { get; private set; }

        public string EventName { get; private set; }

        public string RuleName { get; private set; }

        public string PropertyName { get; private set; }
    }

    /// <summary>
    /// The failures recorded by the rules of one run.
    /// </summary>
    public class ValidationResultCollection : List<ValidationResult>
    {
        public void AddValidationResult(ValidationResult validationResult)
        {
            this.Add(validationResult);
        }
    }

    /// <summary>
    /// A message text for each culture; a culture it lacks has no text.
    /// </summary>
    public class ValidationMessage : Dictionary<CultureInfo, string>
    {
        public string GetValue(CultureInfo culture)
        {
            string value;
            this.TryGetValue(culture, out value);
            return value;
        }
    }
}
