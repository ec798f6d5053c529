/*
 * Tests of ParamBuilder.BuildParamData, which turns a query's parameters into the values sent with
 * it. Built wraps one parameter in a query that has only that parameter and builds it with the
 * given company and the shared Excel application. It returns the value stored under the
 * parameter's name, or "(not sent)" when there is none. Value and Formula make parameters fed by a
 * fixed value or by a cell formula. Each has its own IgnoreValue, so a test can tell when that
 * value was sent instead.
 */
using System;
using System.Data;
using System.Linq;
using GarroLix.Contracts;
using GarroLix.Properties;
using GarroLix.Utilities;
using Xunit;

namespace GarroLix.Tests
{
    public class ParamBuilderTests
    {
        private static object Built(ParameterInstance parameter, Company company = null)
        {
            var built = ParamBuilder.BuildParamData(company, new QueryInstance { Description = "List", Parameters = new Parameters { parameter } }, Excel.App).Parameters;
            return built.TryGetValue(parameter.Name, out var value) ? value : "(not sent)";
        }

        /// <summary>
        /// Building must throw EvaluateException, and the helper returns that exception's message.
        /// </summary>
        private static string Error(ParameterInstance parameter) => Assert.Throws<EvaluateException>(() => Built(parameter)).Message;

        private static ParameterInstance Value(AttributeDataType type, object value) =>
            new ParameterInstance { Name = "P", Caption = "P", DataType = type, ValueType = ParamValueType.Value, Value = value, IgnoreValue = "ignored" };

        private static ParameterInstance Formula(AttributeDataType type, string formula) =>
            new ParameterInstance { Name = "P", Caption = "P", DataType = type, ValueType = ParamValueType.Formula, Formula = formula, IgnoreValue = -1 };

        [Fact]
        public void Values_are_cast_to_the_parameters_type_and_the_context_company_is_sent()
        {
            // Each fixed value is cast to the parameter's data type: a string becomes a bool or a
            // Guid, a double becomes a decimal, a long becomes an int, and a number becomes text.
            Assert.Equal(true, Built(Value(AttributeDataType.Boolean, "True")));
            // Date keeps only the day and drops the 13:30.
            Assert.Equal("2024-02-29", Built(Value(AttributeDataType.Date, new DateTime(2024, 2, 29, 13, 30, 0))));
            // DateTime from a number, and Time from a string, both come out as a full date and
            // time string.
            Assert.Equal("2024-02-29T13:30:00", Built(Value(AttributeDataType.DateTime, 45351.5625)));
            Assert.Equal("2024-02-29T13:30:00", Built(Value(AttributeDataType.Time, "2024-02-29 13:30")));
            var id = Guid.NewGuid();
            Assert.Equal(id, Built(Value(AttributeDataType.UniqueIdentifier, id.ToString())));
            Assert.Equal(12.5m, Built(Value(AttributeDataType.Money, 12.5)));
            Assert.Equal(3, Built(Value(AttributeDataType.ValueList, 3L)));
            Assert.Equal("7", Built(Value(AttributeDataType.Text, 7)));
            // A Binary parameter sends its ignore value, not the byte array.
            Assert.Equal("ignored", Built(Value(AttributeDataType.Binary, new byte[0])));

            // A CompanyFilter parameter filled from the context sends the Codigo of the company
            // that was passed in.
            var company = new ParameterInstance { Name = "CompanyKey", Type = ParameterType.CompanyFilter, ValueType = ParamValueType.ContextParameter };
            Assert.Equal("C01", Built(company, new Company { Codigo = "C01" }));

            // without a value, the ignore value is sent, unless it is blank
            Assert.Equal(0, Built(new ParameterInstance { Name = "P", ValueType = ParamValueType.None, IgnoreValue = 0 }));
            // An ignore value made only of white space counts as blank, so the parameter is left
            // out.
            Assert.Equal("(not sent)", Built(new ParameterInstance { Name = "P", ValueType = ParamValueType.None, IgnoreValue = " " }));
        }

        [Fact]
        public void Formulas_send_their_cells_value_else_the_ignore_value_and_report_bad_values()
        {
            // A new active sheet makes plain references like A1 resolve against the cells set
            // below.
            var sheet = Excel.NewSheet();
            Excel.Ui(() =>
            {
                Excel.Cell(1, 1).Value = 7;
                Excel.Cell(3, 1).Value = "abc";
                Excel.Cell(4, 1).Value = 9;
                var list = Formula(AttributeDataType.ValueListItem, "A1");
                list.ListItems = new[] { new ValueListItem { Value = 1, Description = "One" }, new ValueListItem { Value = 7, Description = "Seven" } }.ToList();

                // A1, addressed with the sheet name and absolute references or in R1C1 style,
                // reads 7 either way.
                Assert.Equal(7, Built(Formula(AttributeDataType.Integer, sheet.Name + "!$A$1")));
                Assert.Equal(7, Built(Formula(AttributeDataType.Integer, "R1C1")));
                // A ValueListItem formula yields the list item whose Value matches the cell, not
                // the bare number.
                Assert.Equal(7, ((ValueListItem)Built(list)).Value);
                // The empty cell A2 gives the ignore value -1.
                Assert.Equal(-1, Built(Formula(AttributeDataType.Integer, "A2")));

                // An unparsable formula, text that cannot convert, and a value absent from the
                // list each throw. Each message names the value and the parameter. For a list, the
                // message shows its items as "value - description", joined by comma and space.
                Assert.Contains(string.Format(Resources.RES_ErrorEvaluatingFormula, "nonsense(", "P"), Error(Formula(AttributeDataType.Integer, "nonsense(")));
                Assert.Contains(string.Format(Resources.RES_ErrorConvertValueToParamType, "abc", "P", "Integer"), Error(Formula(AttributeDataType.Integer, "A3")));
                list.Formula = "A4";
                Assert.Contains(string.Format(Resources.RES_ValueNotInList, 9, "P", "1 - One, 7 - Seven"), Error(list));
            });
        }
    }
}
