/*
 * Shared helpers for the rule actions: reading and writing entity properties by dotted path,
 * comparing strings, numbers and dates against rule limits, building localized validation messages
 * and range texts, and reloading a saved entity before a rule runs. Every culture-dependent step
 * reads the culture through GetCurrentRequestCulture, so a message built by
 * GetValidationMessageFromResource is read back by SetValidationResult under the same culture.
 * Numeric and date comparisons all go through NumberCompare, whose CompareTo returns only -1, 0 or
 * 1, so callers test those exact values. The GetMessage delegate lets a rule put off building
 * message arguments until a resource message is needed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using VALRELIO.Runtime.Metadata.Model;
using VALRELIO.Runtime.Metadata.Model.Entity;
using VALRELIO.Runtime.Metadata.Engine;
using VALRELIO.Runtime.RuleEngine;
using VALRELIO.Runtime.DataObject.Entity;
using VALRELIO.Runtime.Metadata.Model.Entity.Rules;
using VALRELIO.Runtime.Resources;
using VALRELIO.Runtime.Common.Context;
using VALRELIO.Runtime.EntityService.Conditions;
using VALRELIO.Runtime.EntityService.Data.DataContext;
using VALRELIO.Runtime.EntityService.Data;
using System.Linq.Expressions;

namespace VALRELIO.Runtime.Rule
{

    /// <summary>
    /// 规则辅助类.
    /// </summary>
    class RuleHelper
    {
        /// <summary>
        /// 获取国际化信息提示.
        /// </summary>
        /// <param name="resouceId"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static ValidationMessage GetValidationMessageFromResource(string resouceId, params object[] args)
        {
            // Builds a single-entry message from the rule assembly's "Validation" resources,
            // keyed by the request culture that SetValidationResult reads it back by.
            ValidationMessage message = new ValidationMessage();
            ResourceContext resouceContext = new ResourceContext();
            resouceContext.Culture = GetCurrentRequestCulture();
            resouceContext.Assembly = RuleConst.ASSEMBLYNAME;
            resouceContext.ResouceName = RuleConst.RESOUCENAME;
            resouceContext.ResouceId = resouceId;
            // args may be null when the caller passed no GetMessage delegate; it is handed to the
            // resource lookup as given.
            resouceContext.Args = args;
            string value = VALRELIO.Runtime.Resources.ResourceBundleManager.GetString(resouceContext);
            message.Add(resouceContext.Culture, value);
            return message;
        }

        /// <summary>
        /// Prefers the client culture of the current request and falls back to the thread's
        /// CurrentCulture when there is no request context or the context carries no culture.
        /// </summary>
        private static System.Globalization.CultureInfo GetCurrentRequestCulture()
        {
            System.Globalization.CultureInfo culture = null;
            if (DataContextManager.RequestContext != null)
            {
                culture = DataContextManager.RequestContext.ClientCulture;
            }
            if (culture == null)
            {
                culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            }
            return culture;
        }

        /// <summary>
        /// 获取属性的对应的显示名称.
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        public static string GetPropertyAliasName(object entity, string propertyName)
        {
            // The entity must implement IEntity or the cast throws; its type name is the key for
            // the metadata lookup.
            string typeName = ((IEntity)entity).GetTypeName();
            IMetadataEngine engine = MetadataEngineFactory.Engine;
            // The metadata object is read as persistent entity info, and its indexer then finds
            // the property by its plain name.
            IPersistentEntityInfo metadataObject = engine.GetObject(typeName) as IPersistentEntityInfo;
            IPropertyInfo propertyInfo = metadataObject[propertyName];
            // The alias is read in the request culture; a null or empty alias falls back to the
            // property name, so "Code" with no alias returns "Code".
            string strAlias = propertyInfo.Alias.GetValue(GetCurrentRequestCulture());
            if (!string.IsNullOrEmpty(strAlias))
            {
                return strAlias;
            }
            return propertyName;
        }

        /// <summary>
        /// 根据元数据对象MultilingualField转换为ValidationMessage对象.
        /// </summary>
        /// <param name="multilingualField"></param>
        /// <returns></returns>
        public static ValidationMessage ConvertoValidationMessage(MultilingualField multilingualField)
        {
            // Copies every culture/value pair of the multilingual field; a null field yields an
            // empty message rather than null, so callers can pass the result straight to
            // SetValidationResult.
            ValidationMessage message = new ValidationMessage();
            if (multilingualField != null)
            {
                System.Globalization.CultureInfo[] cultures = multilingualField.Keys;
                foreach (System.Globalization.CultureInfo culture in cultures)
                {
                    message.Add(culture, multilingualField.GetValue(culture));
                }
            }
            return message;
        }

        /// <summary>
        /// 给实体对象的属性赋值.
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="propertyName"></param>
        /// <param name="propertyValue"></param>
        public static void SetEntityPropertyValue(object obj, string propertyName, object propertyValue)
        {
            // A null target or an empty path is ignored and nothing is set.
            if (obj == null || string.IsNullOrEmpty(propertyName))
            {
                return;
            }

            // A dotted path is walked one segment at a time: the first segment is read from obj
            // and the rest is set on that value recursively, so "Order.Customer.Name" reads Order,
            // then Customer, then sets Name. A null intermediate value ends the walk without
            // setting anything.
            if (propertyName.Contains("."))
            {
                string[] propertys = propertyName.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);

                object objValue = GetPropertyValue(obj, propertys[0]);
                if (objValue != null)
                {
                    // Only the leading "A." is cut off, so "A.X.A.Y" goes on with "X.A.Y".
                    SetEntityPropertyValue(objValue, propertyName.Substring(propertys[0].Length + 1), propertyValue);
                }
            }
            else
            {
                SetPropertyValue(obj, propertyName, propertyValue);
            }
        }

        /// <summary>
        /// 给实体对象的属性赋值.
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="propertyName"></param>
        /// <param name="propertyValue"></param>
        private static void SetPropertyValue(object obj, string propertyName, object propertyValue)
        {
            // A VALRELIOEntity is written through its indexer; any other object is written through
            // reflection on a property of that name. Any exception from either path is caught and
            // dropped, so a missing property or a value of the wrong type leaves the object
            // unchanged with no sign to the caller.
            try
            {
                if (obj is VALRELIOEntity)
                {
                    VALRELIOEntity entity = (VALRELIOEntity)obj;

                    entity[propertyName] = propertyValue;
                }
                else
                {
                    Type t = obj.GetType();
                    t.InvokeMember(propertyName,
                     System.Reflection.BindingFlags.SetProperty,
                     null,
                     obj,
                     new object[] { propertyValue });
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// 获取实体对象属性的值
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="propertyName"> 属性名</param>
        /// <returns></returns>
        public static object GetEntityPropertyValue(object obj, string propertyName)
        {
            object va = null;
            if (obj == null || string.IsNullOrEmpty(propertyName))
            {
                return null;
            }

            // Mirrors SetEntityPropertyValue: the first segment is read, the rest of the path is
            // resolved against it, and null is returned as soon as a segment yields null.
            if (propertyName.Contains("."))
            {
                string[] propertys = propertyName.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
                va = GetEntityPropertyValue(obj, propertys[0]);
                if (va != null)
                {
                    va = GetEntityPropertyValue(va, propertyName.Substring(propertys[0].Length + 1));
                }
            }
            else
            {
                va = GetPropertyValue(obj, propertyName);
            }
            return va;
        }

        /// <summary>
        /// 获取实体对象属性的值
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="propertyName"> 属性名</param>
        /// <returns></returns>
        private static object GetPropertyValue(object obj, string propertyName)
        {
            object va = null;
            // Same dispatch as SetPropertyValue; any exception yields null, so a null result does
            // not tell a missing property apart from a property whose value is null.
            try
            {
                if (obj is VALRELIOEntity)
                {
                    VALRELIOEntity entity = (VALRELIOEntity)obj;

                    va = entity[propertyName];
                }
                else
                {
                    Type t = obj.GetType();
                    va = t.InvokeMember(propertyName,
                     System.Reflection.BindingFlags.GetProperty,
                     null,
                     obj,
                     null);
                }
            }
            catch
            {
            }
            return va;
        }

        /// <summary>
        /// String或char比较大小.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="value"></param>
        /// <param name="compareValue"></param>
        /// <param name="comparisonOperation"></param>
        /// <returns></returns>
        public static bool StringCompareValue(RuleContext context, object value, object compareValue, ComparisonType comparisonOperation)
        {
            // string.Compare guarantees only the sign, so it is taken as exactly 1, 0 or -1; a
            // null value or compareValue throws on ToString.
            int result = Math.Sign(string.Compare(value.ToString(), compareValue.ToString()));
            // string.Compare with two strings uses the current culture and compares the texts, not
            // numbers, so "10" is less than "9" here; an operator not listed below leaves the
            // result false.
            bool isValid = false;
            if (comparisonOperation == ComparisonType.EQ && result == 0)
            {
                isValid = true;
            }
            else if (comparisonOperation == ComparisonType.NotEq && result != 0)
            {
                isValid = true;
            }
            else if (comparisonOperation == ComparisonType.Greater && result == 1)
            {
                isValid = true;
            }
            else if (comparisonOperation == ComparisonType.Less && result == -1)
            {
                isValid = true;
            }
            else if (comparisonOperation == ComparisonType.GreatOrEq && (result == 1 || result == 0))
            {
                isValid = true;
            }
            else if (comparisonOperation == ComparisonType.LessOrEq && (result == -1 || result == 0))
            {
                isValid = true;
            }
            return isValid;
        }

        /// <summary>
        /// 数字类型比较大小.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="value"></param>
        /// <param name="compareValue"></param>
        /// <param name="comparisonOperation"></param>
        /// <returns></returns>
        public static bool NumberCompareValue(RuleContext context, object value, object compareValue, ComparisonType comparisonOperation)
        {
            // The value is wrapped and compareValue is converted to its type (see NumberCompare),
            // so the result is only -1, 0 or 1; e.g. value 5 against 3 with GreatOrEq gives 1 and
            // is valid. An operator not in the switch leaves the result false.
            IComparable intputValue = new NumberCompare(value);

            int result = intputValue.CompareTo(compareValue);
            bool isValid = false;
            switch (comparisonOperation)
            {
                case ComparisonType.EQ:
                    if (result == 0)
                    {
                        isValid = true;
                    }
                    break;
                case ComparisonType.GreatOrEq:
                    if (result == 0 || result == 1)
                    {
                        isValid = true;
                    }
                    break;
                case ComparisonType.Greater:
                    if (result == 1)
                    {
                        isValid = true;
                    }
                    break;
                case ComparisonType.LessOrEq:
                    if (result == 0 || result == -1)
                    {
                        isValid = true;
                    }
                    break;
                case ComparisonType.Less:
                    if (result == -1)
                    {
                        isValid = true;
                    }
                    break;
                case ComparisonType.NotEq:
                    if (result != 0)
                    {
                        isValid = true;
                    }
                    break;
            }
            return isValid;
        }

        /// <summary>
        /// 数字类型比较大小.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="propertyValue"></param>
        /// <param name="uppper"></param>
        /// <param name="upperBound"></param>
        /// <param name="lower"></param>
        /// <param name="lowerBond"></param>
        /// <param name="isNegated"></param>
        /// <returns></returns>
        public static bool NumberCompareValue(RuleContext context, object propertyValue, object uppper, BoundType upperBound, object lower, BoundType lowerBond, bool isNegated)
        {
            // Checks propertyValue against an optional upper and lower limit, where an Unbound
            // side always passes. Without negation both sides must pass; with negation the result
            // is true when either side fails, meaning the value lies outside the range.
            bool maxIsValid = false;
            bool minIsValid = false;

            if (uppper != null && lower != null)
            {
                if (upperBound != BoundType.Unbound && lowerBond != BoundType.Unbound)
                {
                    // Equal upper and lower limits where either bound is UnEq hold no value and fail
                    // at once; e.g. upper 5 UnEq, lower 5 Close rejects every value, while both
                    // Close accept 5 itself.
                    if (uppper.ToString() == lower.ToString() && (upperBound == BoundType.UnEq || lowerBond == BoundType.UnEq))
                    {
                        return false;
                    }
                }
            }

            // Both sides are evaluated even when one fails. A limit must be non-null unless its
            // bound is Unbound, because NumberCompare cannot compare a null wrapped value.
            maxIsValid = CompareMaxValue(uppper, upperBound, propertyValue);
            minIsValid = CompareMinValue(lower, lowerBond, propertyValue);

            // Trace for lower 3 Close and upper 5 Close: value 4 passes both, so the negated check
            // gives false; value 6 fails the upper side, whose negation is true and is returned;
            // value 2 fails the lower side, so the negated lower check returns true at once.
            if (isNegated)
            {
                minIsValid = !minIsValid;
                maxIsValid = !maxIsValid;
                if (!minIsValid)
                {
                    return maxIsValid;
                }
                return true;
            }

            if (minIsValid)
            {
                return maxIsValid;
            }
            return false;
        }

        /// <summary>
        /// 设置验证结果.
        /// </summary>
        /// <param name="validationResult"></param>
        /// <param name="prompt"></param>
        /// <param name="eventName"></param>
        /// <param name="ruleName"></param>
        /// <param name="resouceID"></param>
        public static void SetValidationResult(ValidationResultCollection validationResult, ValidationMessage prompt, string eventName, string ruleName, string propertyName, string resouceID, GetMessage getMessage)
        {
            // A prompt that has text in the request culture is used as is. Only otherwise is
            // getMessage run and the rule's resource message formatted with its arguments, so
            // argument building such as alias lookups happens on that path alone.
            System.Globalization.CultureInfo curCulture = GetCurrentRequestCulture();
            string message = prompt.GetValue(curCulture);
            if (!string.IsNullOrEmpty(message))
            {
                validationResult.AddValidationResult(new ValidationResult(message, eventName, ruleName, propertyName));
                return;
            }
            object[] args = null;
            if (getMessage != null)
            {
                // With no delegate, args stays null and the resource text is fetched without
                // arguments.
                args = getMessage();
            }
            ValidationMessage valueMessage = GetValidationMessageFromResource(resouceID, args);
            message = valueMessage.GetValue(curCulture);
            validationResult.AddValidationResult(new ValidationResult(message, eventName, ruleName, propertyName));
        }

        /// <summary>
        /// 比较最小数据的值
        /// </summary>
        /// <param name="lowerValue"></param>
        /// <param name="lowerBond"></param>
        /// <param name="currentPropertyValue"></param>
        /// <returns></returns>
        private static bool CompareMinValue(object lowerValue, BoundType lowerBond, object currentPropertyValue)
        {
            // Unbound means there is no lower limit, so the check passes. The limit itself is
            // wrapped, so result compares the limit to the value: -1 means the limit is below it.
            // Close accepts limit <= value and UnEq only limit < value; e.g. lower 3 and value 3
            // give 0, which is true for Close and false for UnEq. Any other bound gives false.
            if (lowerBond == BoundType.Unbound)
            {
                return true;
            }

            bool minIsValid = false;
            IComparable intputValue = new NumberCompare(lowerValue);

            int result = intputValue.CompareTo(currentPropertyValue);
            switch (lowerBond)
            {
                case BoundType.Close:
                    if (result == 0 || result == -1)
                    {
                        minIsValid = true;
                    }
                    break;
                case BoundType.UnEq:
                    if (result == -1)
                    {
                        minIsValid = true;
                    }
                    break;
            }
            return minIsValid;
        }

        /// <summary>
        /// 比较最大数据的值
        /// </summary>
        /// <param name="upperValue"></param>
        /// <param name="upperBond"></param>
        /// <param name="currentPropertyValue"></param>
        /// <returns></returns>
        private static bool CompareMaxValue(object upperValue, BoundType upperBond, object currentPropertyValue)
        {
            // Mirror of CompareMinValue with the sign reversed: result 1 means the upper limit is
            // above the value. Close accepts limit >= value and UnEq only limit > value; e.g.
            // upper 5 and value 5 pass Close and fail UnEq.
            if (upperBond == BoundType.Unbound)
            {
                return true;
            }

            bool maxIsValid = false;
            IComparable intputValue = new NumberCompare(upperValue);

            int result = intputValue.CompareTo(currentPropertyValue);
            switch (upperBond)
            {
                case BoundType.Close:
                    if (result == 0 || result == 1)
                    {
                        maxIsValid = true;
                    }
                    break;
                case BoundType.UnEq:
                    if (result == 1)
                    {
                        maxIsValid = true;
                    }
                    break;
            }
            return maxIsValid;
        }

        /// <summary>
        /// 去除属性数组中迭代器属性.
        /// </summary>
        /// <param name="listPropertyName"></param>
        public static void FormatArray(List<string> listPropertyName)
        {
            // Each entry is cut at its first '@' and replaced in the caller's list, so "Name@x"
            // becomes "Name"; entries without '@' stay as they are.
            for (int i = 0; i < listPropertyName.Count; i++)
            {
                int index = listPropertyName[i].IndexOf("@");
                if (index != -1)
                {
                    listPropertyName[i] = listPropertyName[i].Substring(0, index);
                }
            }
        }

        /// <summary>
        /// 去除数组元素中属性数组中迭代器属性.
        /// </summary>
        /// <param name="arrayItem"></param>
        public static string FormatArrayItem(string arrayItem)
        {
            // Same cut as FormatArray for one string; arrayItem must not be null.
            int index = arrayItem.IndexOf("@");
            if (index != -1)
            {
                arrayItem = arrayItem.Substring(0, index);
            }
            return arrayItem;
        }

        /// <summary>
        /// 获取资源项的值.
        /// </summary>
        /// <param name="resouceID"></param>
        /// <returns></returns>
        public static string GetResourceValue(string resouceID)
        {
            // Reads a plain text from the same resource set as GetValidationMessageFromResource,
            // in the request culture and without format arguments.
            ResourceContext resouceContext = new ResourceContext() { Assembly = RuleConst.ASSEMBLYNAME, Culture = GetCurrentRequestCulture(), ResouceId = resouceID, ResouceName = RuleConst.RESOUCENAME };

            return VALRELIO.Runtime.Resources.ResourceBundleManager.GetString(resouceContext);
        }

        /// <summary>
        /// 格式化验证信息.
        /// </summary>
        /// <returns></returns>
        public static string FormatValidMessage<T>(bool isNegated, string propertyAliasName, BoundType upperBound, T upper, BoundType lowerBound, T lower)
        {
            // Builds the range text for a validation message. When both sides are bound the text
            // shows both limits, or, when negated, the two outside conditions joined by the
            // localized "or" text. Otherwise only the one bound side is shown, and with both sides
            // Unbound the result is an empty string.
            string message = "";
            string orStr = "";
            // Example: lower 3 Close, upper 5 UnEq and alias Age give "3=<Age<5"; negated, they
            // give "Age<3", then the "or" text, then "Age>=5".
            if (!(upperBound == BoundType.Unbound || lowerBound == BoundType.Unbound))
            {
                if (isNegated)
                {
                    // orStr is filled only when both sides are bound and the rule is negated, and
                    // it is joined with no extra spaces.
                    orStr = GetResourceValue(RuleConst.ORRELATION);
                }
                //两边都有边界信息.XXX大于等于3小于5
                if (upperBound == BoundType.Close)
                {
                    if (lowerBound == BoundType.Close)
                    {
                        message = ConvertToString(lower) + "=<" + propertyAliasName + "<=" + ConvertToString(upper);
                        if (isNegated)
                        {
                            message = propertyAliasName + "<" + ConvertToString(lower) + orStr + propertyAliasName + ">" + ConvertToString(upper);
                        }
                    }
                    else
                    {
                        message = ConvertToString(lower) + "<" + propertyAliasName + "<=" + ConvertToString(upper);
                        if (isNegated)
                        {
                            message = propertyAliasName + "<=" + ConvertToString(lower) + orStr + propertyAliasName + ">" + ConvertToString(upper);
                        }
                    }
                }
                else
                {
                    if (lowerBound == BoundType.Close)
                    {
                        message = ConvertToString(lower) + "=<" + propertyAliasName + "<" + ConvertToString(upper);
                        if (isNegated)
                        {
                            message = propertyAliasName + "<" + ConvertToString(lower) + orStr + propertyAliasName + ">=" + ConvertToString(upper);
                        }
                    }
                    else
                    {
                        message = ConvertToString(lower) + "<" + propertyAliasName + "<" + ConvertToString(upper);
                        if (isNegated)
                        {
                            message = propertyAliasName + "<=" + ConvertToString(lower) + orStr + propertyAliasName + ">=" + ConvertToString(upper);
                        }
                    }
                }
            }
            else
            {
                //正常流程（XXX大于等于3）
                if (upperBound == BoundType.Close)
                {
                    // Single-bound case, e.g. only upper 10 Close gives "Age<=10" and, negated,
                    // "Age>10".
                    message = propertyAliasName + "<=" + ConvertToString(upper);
                    if (isNegated)
                    {
                        message = propertyAliasName + ">" + ConvertToString(upper);
                    }
                }
                else if (upperBound == BoundType.UnEq)
                {
                    message = propertyAliasName + "<" + ConvertToString(upper);
                    if (isNegated)
                    {
                        message = propertyAliasName + ">=" + ConvertToString(upper);
                    }
                }
                else if (lowerBound == BoundType.Close)
                {
                    message = propertyAliasName + ">=" + ConvertToString(lower);
                    if (isNegated)
                    {
                        message = propertyAliasName + "<" + ConvertToString(lower);
                    }
                }
                else if (lowerBound == BoundType.UnEq)
                {
                    message = propertyAliasName + ">" + ConvertToString(lower);
                    if (isNegated)
                    {
                        message = propertyAliasName + "<=" + ConvertToString(lower);
                    }
                }
            }
            return message;
        }

        /// <summary>
        /// 根据值类型转换为相应的字符串
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        private static string ConvertToString(object obj)
        {
            // Limits are written with ToString, except that a DateTime shows only its date as
            // yyyy-MM-dd and null gives an empty string.
            if (obj == null)
            {
                return "";
            }
            Type dataType = obj.GetType();
            if (dataType == typeof(DateTime))
            {
                return ((DateTime)obj).ToString("yyyy-MM-dd");
            }
            else
            {
                return obj.ToString();
            }
        }

        /// <summary>
        /// 如果实体已经保存到数据库.
        /// </summary>
        /// <param name="entityObject"></param>
        /// <returns></returns>
        public static VALRELIOEntity CheckEntityStatus(object entityObject)
        {
            // The object must be a VALRELIOEntity whose key value parses as a long, or the cast or
            // long.Parse throws. A key above zero counts as already saved: its database copy is
            // loaded, Merge is called on that copy with the new entity, and the loaded instance is
            // returned instead of the argument. A key of zero or less, or no loaded
            // VALRELIOEntity, returns the argument unchanged.
            VALRELIOEntity newEntity = (VALRELIOEntity)entityObject;
            IEntityKey entityKey = newEntity.GetEntityKey();
            long entityID = long.Parse(entityKey.Value.ToString());
            if (entityID > 0)
            {
                object dbValue = DataAccessHelper.GetObject(entityKey);
                if (dbValue != null && dbValue is VALRELIOEntity)
                {
                    VALRELIOEntity oldEntity = (VALRELIOEntity)dbValue;
                    oldEntity.Merge(newEntity);
                    newEntity = oldEntity;
                }
            }
            return newEntity;
        }
    }

    /// <summary>
    /// Wraps one value so it can be compared with a value of a possibly different type; the wrapped
    /// value's runtime type picks the conversion used for the other operand.
    /// </summary>
    class NumberCompare : IComparable
    {
        private object _intputValue;
        public NumberCompare(object intputValue)
        {
            _intputValue = intputValue;
        }

        public int CompareTo(object compareValue)
        {
            // A null wrapped value throws here; compareValue is converted to the wrapped value's
            // type, except that an int or long is compared as a decimal, so int 5 against 5.4 is
            // less, not equal.
            Type dataType = _intputValue.GetType();
            if (dataType == typeof(int))
            {
                if (Convert.ToInt32(_intputValue) == Convert.ToDecimal(compareValue))
                {
                    return 0;
                }
                if (Convert.ToInt32(_intputValue) > Convert.ToDecimal(compareValue))
                {
                    return 1;
                }
                return -1;
            }

            if (dataType == typeof(long))
            {
                if (Convert.ToInt64(_intputValue) == Convert.ToDecimal(compareValue))
                {
                    return 0;
                }
                if (Convert.ToInt64(_intputValue) > Convert.ToDecimal(compareValue))
                {
                    return 1;
                }
                return -1;
            }

            // double and decimal convert the other operand to the same type; Convert on a string
            // operand parses it with the current culture's number format.
            if (dataType == typeof(double))
            {
                if (Convert.ToDouble(_intputValue) == Convert.ToDouble(compareValue))
                {
                    return 0;
                }
                if (Convert.ToDouble(_intputValue) > Convert.ToDouble(compareValue))
                {
                    return 1;
                }
                return -1;
            }

            if (dataType == typeof(decimal))
            {
                if (Convert.ToDecimal(_intputValue) == Convert.ToDecimal(compareValue))
                {
                    return 0;
                }
                if (Convert.ToDecimal(_intputValue) > Convert.ToDecimal(compareValue))
                {
                    return 1;
                }
                return -1;
            }

            // Dates are compared exactly, including the time of day, although ConvertToString
            // shows only the date part.
            if (dataType == typeof(DateTime))
            {
                if (Convert.ToDateTime(_intputValue) == Convert.ToDateTime(compareValue))
                {
                    return 0;
                }

                if (Convert.ToDateTime(_intputValue) > Convert.ToDateTime(compareValue))
                {
                    return 1;
                }
                return -1;
            }
            // Any other runtime type, such as string or float, throws.
            throw new Exception("不支持" + dataType.FullName + "类型比较");
        }
    }

    /// <summary>
    /// Supplies the format arguments for a resource message; SetValidationResult calls it only when
    /// the rule's prompt has no text in the request culture.
    /// </summary>
    internal delegate object[] GetMessage();
}
