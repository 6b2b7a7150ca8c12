/*
 * Tests the parts that work without a database: TaskAssembly.Parse reading task metadata from
 * exported classes, and the SettingsService helpers that keep typed options inside an XML or JSON
 * string. It also tests EmailFormat.TablesConverter, which turns a DataSet into HTML tables. The
 * option helpers take the previous string and return a new one, so calls are chained by passing
 * each result into the next, starting from null.
 */
using System;
using System.Data;
using System.Linq;
using Automation.Catalogs;
using Automation.Foundation;
using Automation.Foundation.Reflection;
using Xunit;

namespace Automation.Tests
{
    /// <summary>
    /// Unlike the other test classes, this one has no constructor check of the shared database.
    /// </summary>
    public class FoundationTests
    {
        [Fact]
        public void TaskAssemblyParseReadsTheHelloWorldCatalog()
        {
            // Parse reads each exported task class in the assembly with its parameter members; the
            // catalog assembly holds exactly one.
            var tasks = new TaskAssembly().Parse(typeof(HelloWorld).Assembly);

            var task = Assert.Single(tasks);
            Assert.Equal("4574464f-29ff-4331-9013-8ab7d342b9e7", task.ContractName);
            Assert.Equal("Hello World", task.TaskName);
            Assert.Equal("Automation System Test. Can be deleted.", task.TaskDescription);
            var parameter = Assert.Single(task.ParameterInfos);
            Assert.Equal("UserComment", parameter.ObjectName);
            Assert.Equal("User Comment", parameter.ParameterName);
            Assert.Equal(8, parameter.DataTypeID);
            Assert.Equal((short)InterfaceType.TextBox, parameter.InterfaceTypeID);
            // ListOrder 0 marks the task's first and only parameter.
            Assert.Equal(0, parameter.ListOrder);
            Assert.False(parameter.Required);
        }

        [Fact]
        public void TaskAssemblyParseOrdersPropertiesBeforeFields()
        {
            // Parsing this test assembly finds the nested Ordered class below.
            var tasks = new TaskAssembly().Parse(typeof(FoundationTests).Assembly);

            var task = tasks.Single(m => m.ContractName == "Tests.Ordered");
            Assert.Equal("Ordered", task.TaskName);
            // ListOrder puts the property Second before the field First, although First is
            // declared first.
            Assert.Equal(new[] { "Second", "First" }, task.ParameterInfos.OrderBy(m => m.ListOrder).Select(m => m.ObjectName));
            // The interface type follows the member's type: DateTime gives InterfaceType.DateTime
            // and bool gives Checkbox.
            Assert.Equal((short)InterfaceType.DateTime, task.ParameterInfos.Single(m => m.ObjectName == "Second").InterfaceTypeID);
            Assert.Equal((short)InterfaceType.Checkbox, task.ParameterInfos.Single(m => m.ObjectName == "First").InterfaceTypeID);
        }

        /// <summary>
        /// Exported under Tests.Ordered as an ITask, which is what Parse collects; Run does nothing
        /// because only the metadata is read.
        /// </summary>
        [System.ComponentModel.Composition.Export("Tests.Ordered", typeof(ITask))]
        public class Ordered : AutomationFoundation
        {
            [Parameter] public bool First;
            [Parameter] public DateTime Second { get; set; }
            public override void Run() { }
        }

        /// <summary>An export by contract name alone, which Parse passes over.</summary>
        [System.ComponentModel.Composition.Export("Tests.NamedOnly")]
        public class NamedOnly { }

        [Fact]
        public void OptionXmlRecordKeepsTypedValues()
        {
            var settings = new SettingsService();
            // Starting from null creates a new XML record holding one option.
            string xml = settings.SetOptionXML("Count", 5, null);
            xml = settings.SetOptionXML("When", (DateTime?)new DateTime(2026, 1, 2), xml);
            // Setting Count again makes later reads return 6 instead of 5.
            xml = settings.SetOptionXML("Count", 6, xml);

            Assert.Equal(6, settings.GetOptionXML<int>("Count", xml));
            Assert.Equal(new DateTime(2026, 1, 2), settings.GetOptionXML<DateTime?>("When", xml));
            // A name not in the record reads as the type's default, here null for string.
            Assert.Null(settings.GetOptionXML<string>("Missing", xml));
            Assert.True(settings.ExistsOptionXML("When", xml));

            xml = settings.DeleteOptionXML("When", xml);
            Assert.False(settings.ExistsOptionXML("When", xml));
            // Deleting the last remaining option returns null rather than an empty record.
            Assert.Null(settings.DeleteOptionXML("Count", xml));
        }

        [Fact]
        public void OptionJsonRecordSetsGetsAndDeletes()
        {
            var settings = new SettingsService();
            // Same chaining as the XML helpers, with null starting a new JSON record.
            string json = settings.SetOptionJson("MaxProcesses", 4, null);
            json = settings.SetOptionJson("MachineToRun", "node1", json);

            Assert.Equal(4, settings.GetOptionJson<int>("MaxProcesses", json));
            Assert.Equal("node1", settings.GetOptionJson<string>("MachineToRun", json));
            // The third argument is the value returned when the name is missing.
            Assert.Equal(7, settings.GetOptionJson("Missing", json, 7));
            Assert.True(settings.ExistsOptionJson("MachineToRun", json));

            json = settings.DeleteOptionJson("MachineToRun", json);
            Assert.False(settings.ExistsOptionJson("MachineToRun", json));
            // As with XML, removing the last option returns null.
            Assert.Null(settings.DeleteOptionJson("MaxProcesses", json));
        }

        /// <summary>
        /// One table with a text column and an int column; the pears row has DBNull for Amount,
        /// which the tests use to check empty cells.
        /// </summary>
        private static DataSet Tables()
        {
            var table = new DataTable();
            table.Columns.Add("Name");
            table.Columns.Add("Amount", typeof(int));
            table.Rows.Add("apples", 1000);
            table.Rows.Add("pears", DBNull.Value);
            var set = new DataSet();
            set.Tables.Add(table);
            return set;
        }

        [Fact]
        public void TablesConverterWritesHorizontalTablesWithColumnFormats()
        {
            // The format targets the Amount column and turns 1000 into "1,000 USD"; N0 adds group
            // separators by the current culture.
            var formats = new ColumnFormatList { new ColumnFormat(0, 1, value => ((int)value).ToString("N0") + " USD") };

            // One direction and one caption per table; the caption becomes a first row that spans
            // both columns.
            string html = EmailFormat.TablesConverter(Tables(), new[] { TableDirections.Horizontal }, new[] { "Fruit" }, formats);

            Assert.Contains("colSpan=\"2\">Fruit</TD>", html);
            Assert.Contains("NOWRAP>Amount</TD>", html);
            Assert.Contains("<TD align=\"right\" bgColor=\"#EEEEEE\" style=\"white-space:nowrap;\" NOWRAP>1,000 USD</TD>", html);
            // The DBNull amount comes out as an empty cell, so the int cast in the formatter is
            // not reached for it.
            Assert.Contains("<TD align=\"left\" bgColor=\"#EEEEEE\" style=\"white-space:nowrap;\" NOWRAP></TD>", html);
            Assert.EndsWith("</TABLE><BR />", html);
        }

        [Fact]
        public void TablesConverterWritesTheFirstRowVertically()
        {
            // Vertical writes column names down the left with values beside them from the first
            // row only, so pears never appears; an empty caption adds no spanning row.
            string html = EmailFormat.TablesConverter(Tables(), new[] { TableDirections.Vertical }, new[] { string.Empty }, new ColumnFormatList());

            Assert.DoesNotContain("colSpan", html);
            Assert.Contains("NOWRAP>Name</TD><TD align=\"right\" bgColor=\"#EEEEEE\" style=\"white-space:nowrap;\" NOWRAP>apples</TD>", html);
            Assert.DoesNotContain("pears", html);
        }

        [Fact]
        public void TablesConverterRejectsArraysOfDifferentLengths()
        {
            // Two directions with one caption throws ArgumentException, because the arrays must be
            // the same length as each other.
            Assert.Throws<ArgumentException>(() => EmailFormat.TablesConverter(Tables(),
                new[] { TableDirections.Horizontal, TableDirections.Vertical }, new[] { "one" }, new ColumnFormatList()));
            // An empty DataSet with empty arrays yields an empty string.
            Assert.Equal(string.Empty, EmailFormat.TablesConverter(new DataSet(), new TableDirections[0], new string[0], new ColumnFormatList()));
        }
    }
}
