using System.Collections.Generic;
using System.Text;

namespace Automation.Interface.Design.templates
{
    /// <summary>
    /// One parameter of the snippet: its member name, data type and [Parameter] attribute.
    /// </summary>
    public class SnippetParameter
    {
        public string parameterMemberName;
        public string parameterDataType;
        public string parameterAtrribute;
    }

    /// <summary>
    /// Runtime text template: the source of a catalog task class, in the shape of the catalog's
    /// HelloWorld, for a task's contract name, class name, TaskMetadata attribute and parameters.
    /// </summary>
    public class CodeSnippet
    {
        private readonly string contractName;
        private readonly string className;
        private readonly string taskAttribute;
        private readonly List<SnippetParameter> parameters;

        public CodeSnippet(string contractName, string className, string taskAttribute, List<SnippetParameter> parameters)
        {
            this.contractName = contractName;
            this.className = className;
            this.taskAttribute = taskAttribute;
            this.parameters = parameters;
        }

        public string TransformText()
        {
            var text = new StringBuilder();
            text.AppendLine("using Automation.Foundation;");
            text.AppendLine("using System;");
            text.AppendLine("using System.ComponentModel.Composition;");
            text.AppendLine();
            text.AppendLine("namespace Automation.Catalogs");
            text.AppendLine("{");
            text.AppendLine("    [Export(\"" + contractName + "\", typeof(ITask))]");
            text.AppendLine("    " + taskAttribute);
            text.AppendLine("    public class " + className + " : AutomationFoundation");
            text.AppendLine("    {");
            foreach (SnippetParameter parameter in parameters)
            {
                text.AppendLine("        " + parameter.parameterAtrribute);
                text.AppendLine("        public " + parameter.parameterDataType + " " + parameter.parameterMemberName + ";");
                text.AppendLine();
            }
            text.AppendLine("        public override void Run()");
            text.AppendLine("        {");
            text.AppendLine("        }");
            text.AppendLine("    }");
            text.AppendLine("}");
            return text.ToString();
        }
    }
}
