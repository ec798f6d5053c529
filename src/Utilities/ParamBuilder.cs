/*
 * Turns a query instance's parameter definitions into a name-to-value map. BuildParamData picks
 * each value's source (context company, stored value, Excel formula or ignore value) and wraps any
 * failure in an EvaluateException naming the query. Formulas are evaluated in the running Excel
 * application by GetFormulaParam, and both stored values and formula results are converted by
 * CastParamValue according to the parameter's data type.
 */
using Microsoft.Office.Interop.Excel;
using GarroLix.Contracts;
using GarroLix.Entities;
using GarroLix.Properties;
using System;
using System.Data;
using System.Diagnostics;
using System.Linq;

namespace GarroLix.Utilities
{
    public static class ParamBuilder
    {
        public static ParametersContent BuildParamData(Company contextCompany, QueryInstance instance, Microsoft.Office.Interop.Excel._Application excelApplication)
        {
            var dictParams = new ParametersContent();

            try
            {
                foreach (var item in instance.Parameters)
                {
                    // Branches are tried in order, so a company filter takes the company code only
                    // when its value type is ContextParameter; with no company the entry is still
                    // added, with a null value.
                    if (item.Type == ParameterType.CompanyFilter && item.ValueType == ParamValueType.ContextParameter)
                    {
                        dictParams.Parameters.Add(item.Name, contextCompany?.Codigo);
                    }
                    else if (item.ValueType == ParamValueType.Value)
                    {
                        dictParams.Parameters.Add(item.Name, CastParamValue(item, item.Value));
                    }
                    else if (item.ValueType == ParamValueType.Formula)
                    {
                        dictParams.Parameters.Add(item.Name, GetFormulaParam(excelApplication, item));
                    }
                    else if (item.IgnoreValue != null && (!(item.IgnoreValue is string strValue) || !String.IsNullOrWhiteSpace(strValue)))
                    {
                        dictParams.Parameters.Add(item.Name, item.IgnoreValue);
                    }
                }
            }
            catch (Exception ex)
            {
                // Dictionary.Add throws on a duplicate parameter name; that and every conversion
                // or evaluation failure end here, keeping only the inner message text.
                throw new EvaluateException(String.Format(Resources.RES_ErrorBuildParams, instance.Description, ex.Message));
            }

            return dictParams;
        }

        private static object GetFormulaParam(Microsoft.Office.Interop.Excel._Application excelApplication, ParameterInstance item)
        {
            object result;

            // Try to convert the formula to the alphanumeric version
            // For overcoming regional brand operators
            var formula = item.Formula;

            try
            {
                // ConvertFormula rewrites the R1C1-style formula into absolute A1 form; if it
                // throws, the stored text is evaluated unchanged.
                formula = excelApplication.ConvertFormula(item.Formula, XlReferenceStyle.xlR1C1, XlReferenceStyle.xlA1, XlReferenceType.xlAbsolute) as string;
            }
            catch (Exception ex)
            {
                // If it fails just keep going, is not that important
                Trace.TraceInformation($"Could not convert formula '{formula}' for parameter '{item.Caption}' of data type '{item.DataType}': {ex}.");
            }

            try
            {
                result = excelApplication.Evaluate(formula);
            }
            catch (Exception ex)
            {
                throw new EvaluateException(string.Format(Resources.RES_ErrorEvaluatingFormula, item.Formula, item.Caption, ex.Message));
            }

            // If the result is null then load the ignore value defined in the filter settings
            if (result == null)
            {
                return item.IgnoreValue;
            }

            // To prevent exception cast (int expected), because type excel missing value would be required
            if (result is int)
            {
                throw new InvalidOperationException(string.Format(Resources.RES_ErrorEvaluatingFormula, item.Formula, item.Caption));
            }

            // To include the case when user selects more than 1 cell
            var localrange = result as Range;
            // Only a one-cell range is unwrapped to its value, and an empty cell gives the ignore
            // value; a larger range stays a Range object and reaches conversion as is.
            if (localrange != null && localrange.Cells.Count == 1)
            {
                result = localrange.Value;
                if (result == null)
                {
                    return item.IgnoreValue;
                }
            }

            if (item.DataType == AttributeDataType.ValueListItem)
            {
                try
                {
                    // Convert.ToInt32 rounds halves to even, so 2.5 becomes 2 and 3.5 becomes 4;
                    // Single then needs exactly one list item with that Value and returns the item
                    // itself, not the number.
                    var intResult = Convert.ToInt32(result);
                    return item.ListItems.Single(i => i.Value == intResult);
                }
                catch (InvalidOperationException ex)
                {
                    Trace.TraceInformation($"Could not find value '{result}' on list items for parameter '{item.Caption}' of data type '{item.DataType}': {ex}.");
                    // Reached when no list item, or more than one, matches; the message lists
                    // every valid item.
                    throw new InvalidOperationException(String.Format(Resources.RES_ValueNotInList, result, item.Caption, string.Join(", ", item.ListItems.Select(i => i.ToString()))));
                }
                catch (Exception ex) when (ex is InvalidCastException || ex is FormatException)
                {
                    Trace.TraceInformation($"Could not convert value '{result}' for parameter '{item.Caption}' of data type '{item.DataType}': {ex}");
                    throw new InvalidCastException(string.Format(Resources.RES_ErrorConvertValueToParamType, Convert.ToString(result), item.Caption, item.DataType.ToString()));
                }
            }
            else
            {
                try
                {
                    // Any failure of CastParamValue, including an unhandled data type, is reported
                    // as an InvalidCastException naming the parameter.
                    return CastParamValue(item, result);
                }
                catch (Exception)
                {
                    Trace.TraceInformation($"Could not convert value '{result}' for parameter '{item.Caption}' of data type '{item.DataType}'. ");
                    throw new InvalidCastException(string.Format(Resources.RES_ErrorConvertValueToParamType, Convert.ToString(result), item.Caption, item.DataType.ToString()));
                }
            }
        }

        /// <summary>
        /// A null value fails for value-type targets and gives null for string types.
        /// </summary>
        private static object CastParamValue(ParameterInstance item, object value)
        {
            switch (item.DataType)
            {
                case AttributeDataType.Boolean:
                    return Convert.ChangeType(value, typeof(Boolean));
                case AttributeDataType.DateTime:
                case AttributeDataType.Date:
                case AttributeDataType.Time:
                    {
                        // Date parameters become "yyyy-MM-dd" text, while DateTime and Time use
                        // the sortable "s" pattern with both date and time parts. A double is read
                        // as an Excel OLE Automation date serial before formatting.
                        var format = item.DataType == AttributeDataType.Date ? "yyyy-MM-dd" : "s";
                        if (value is double v)
                        {
                            return DateTime.FromOADate(v).ToString(format);
                        }
                        else
                        {
                            return ((DateTime)Convert.ChangeType(value, typeof(DateTime))).ToString(format);
                        }
                    }
                case AttributeDataType.Decimal:
                case AttributeDataType.Money:
                case AttributeDataType.Number:
                case AttributeDataType.Percentage:
                case AttributeDataType.Currency:
                    // Numeric kinds become decimal, so text such as "1.5" is parsed using the
                    // current culture's decimal separator.
                    return Convert.ChangeType(value, typeof(decimal));
                case AttributeDataType.LongText:
                case AttributeDataType.Memo:
                case AttributeDataType.ShortText:
                case AttributeDataType.Text:
                case AttributeDataType.String:
                case AttributeDataType.Password:
                case AttributeDataType.Phone:
                case AttributeDataType.Email:
                case AttributeDataType.Url:
                case AttributeDataType.View:
                    return Convert.ChangeType(value, typeof(string));
                case AttributeDataType.AutoNumber:
                case AttributeDataType.Integer:
                case AttributeDataType.ValueList:
                case AttributeDataType.LineNumber:
                case AttributeDataType.ValueListItem:
                    // Integer kinds round rather than truncate: a double of 2.5 converts to 2 and
                    // 3.5 converts to 4.
                    return Convert.ChangeType(value, typeof(int));
                case AttributeDataType.UniqueIdentifier:
                    // Goes through text, so both Guid values and their string forms are accepted.
                    return Guid.Parse(Convert.ToString(value));
                case AttributeDataType.LocalizableAttribute:
                case AttributeDataType.Binary:
                case AttributeDataType.Image:
                    // These types, and DateRange below without a trace, ignore the supplied value
                    // and return the ignore value.
                    Trace.TraceInformation("Data type not supported for parameter values.");
                    return item.IgnoreValue;
                case AttributeDataType.DateRange:
                    return item.IgnoreValue;
            }

            throw new NotImplementedException("DEFAULT");
        }
    }
}
