/*
 * Describes one discovered task export: its implementing type, MEF contract, class and display
 * names, and the ordered parameters that TaskAssembly.Parse attaches after its first pass.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Reflection;
using Automation.Foundation.Common;

namespace Automation.Foundation
{
	public class TaskInfo
	{
		public Type Type { get; set; }
		public string ContractName { get; set; }
		public string ClassName { get; set; }
		public string TaskName { get; set; }
		public string TaskDescription { get; set; }
		public string CategoryName { get; set; }
		public string CategoryDescription { get; set; }
		public List<ParameterInfo> ParameterInfos { get; set; }
	}
}
