/*
 * Translates between integer parameter data-type ids and CLR types, picks the input control for
 * each id, and turns a parameter's stored XML into a typed value. ClrType is the one table the
 * public methods share: GetDataTypeID searches it in reverse, starting from a type, and GetValue
 * uses it to choose the type XmlSerializer reads.
 */
using System;
using Automation.Foundation.Data;

namespace Automation.Foundation.Common
{
    /// <summary>
    /// Maps parameter data types to CLR types and input controls, and reads a value from its XML.
    /// HttpHeader and EnvironmentVariable values are text.
    /// </summary>
    public class DataTypeSupport
    {
        private Type ClrType(int dataTypeID)
        {
            switch ((ParameterDataTypeID)dataTypeID)
            {
                case ParameterDataTypeID.Bool: return typeof(bool);
                case ParameterDataTypeID.Short: return typeof(short);
                case ParameterDataTypeID.Byte: return typeof(byte);
                case ParameterDataTypeID.Datetime: return typeof(DateTime);
                case ParameterDataTypeID.Double: return typeof(double);
                case ParameterDataTypeID.Int: return typeof(int);
                case ParameterDataTypeID.Long: return typeof(long);
                case ParameterDataTypeID.Bytes: return typeof(byte[]);
                case ParameterDataTypeID.Complex: return typeof(object);
                // Every id not listed here, String included, lands in this case, so several ids
                // share typeof(string).
                default: return typeof(string);
            }
        }

        public int GetDataTypeID(Type type)
        {
            // String is checked before the loop because several ids map to string. The loop runs
            // in enum value order, so it would return the lowest of those ids instead of String.
            if (type == typeof(string)) return (int)ParameterDataTypeID.String;
            if (type == typeof(object)) return (int)ParameterDataTypeID.Complex;
            foreach (ParameterDataTypeID id in Enum.GetValues(typeof(ParameterDataTypeID)))
            {
                if (ClrType((int)id) == type) return (int)id;
            }
            // Types that ClrType never gives, such as float or decimal, end here as Complex. By
            // contrast, typeof(int) stops in the loop at Int.
            return (int)ParameterDataTypeID.Complex;
        }

        public short GetInterfaceType(int dataTypeID)
        {
            switch ((ParameterDataTypeID)dataTypeID)
            {
                case ParameterDataTypeID.Bool: return (short)InterfaceType.Checkbox;
                case ParameterDataTypeID.Datetime: return (short)InterfaceType.DateTime;
                case ParameterDataTypeID.Bytes:
                case ParameterDataTypeID.Complex: return (short)InterfaceType.FileUpload;
                default: return (short)InterfaceType.TextBox;
            }
        }

        /// <summary>
        /// A value stored in binary form has no XML; it reads as empty text.
        /// </summary>
        public object GetValue(string parameterXml, int dataTypeID)
        {
            // Null XML gives string.Empty rather than null or a number, so even an Int id can
            // return a string.
            if (parameterXml == null || Lookups.IsBinery(dataTypeID)) return string.Empty;
            return Serialization.DeserializeFromString(parameterXml, ClrType(dataTypeID));
        }
    }
}
