/*
 * One task parameter as found by reflection: member name, display name, type IDs, requirement and
 * ListOrder position.
 */
namespace Automation.Foundation
{
	public class ParameterInfo
	{
		public int DataTypeID { get; set; }
		public string ObjectName { get; set; }
		public string ParameterName { get; set; }
		public string ParameterDescription { get; set; }
		public bool Required { get; set; }
		public short ListOrder { get; set; }
		public short InterfaceTypeID { get; set; }
	}
}
