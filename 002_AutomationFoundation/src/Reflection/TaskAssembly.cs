/*
 * Discovers the tasks in an assembly by reflection and describes each one with its parameters. A
 * first pass turns every ITask export with a non-blank contract name into a TaskInfo, taking the
 * display name and description from TaskMetadata when present. A second pass walks each TaskInfo's
 * properties and then its fields, turning each one marked with Parameter into a ParameterInfo
 * whose data type and interface type come from DataTypeSupport. The result holds one entry per
 * export, not one per type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reflection;
using Automation.Foundation.Common;

namespace Automation.Foundation.Reflection
{
  public class TaskAssembly
  {
    public List<TaskInfo> Parse(Assembly assembly)
    {
      DataTypeSupport dataTypeSupport = new DataTypeSupport();

      List<TaskInfo> taskInfos = new List<TaskInfo>();

      // GetTypes throws ReflectionTypeLoadException if any type in the assembly cannot be loaded,
      // so one bad type stops the whole parse.
      foreach (Type type in assembly.GetTypes())
      {
        // Attributes are matched by exact type, so subclasses of ExportAttribute are not seen. The
        // contract type is compared by full name rather than by identity, so an ITask of the same
        // name from another loaded copy also matches. A class with two such exports yields two
        // TaskInfo entries that share one Type.
        foreach (object t in type.GetCustomAttributes(true).Where(m => m.GetType() == typeof(ExportAttribute) && ((ExportAttribute)m).ContractType?.ToString() == typeof(ITask).ToString()))
        {
          string contractName = ((ExportAttribute)t).ContractName;
          // A null or whitespace contract name is skipped; a name such as " Report " is stored as
          // "Report".
          if (contractName == null || contractName.Trim().Length == 0) continue;

          TaskInfo ti = new TaskInfo { Type = type, ContractName = contractName.Trim(), ClassName = type.Name, TaskName = type.Name };

          // SingleOrDefault throws if the type carries more than one TaskMetadata.
          object a = type.GetCustomAttributes(true).SingleOrDefault(m => m.GetType() == typeof (TaskMetadata));
          if (a != null)
          {
            TaskMetadata taskMetadata = (TaskMetadata)a;
            // Blank metadata values leave the class name in place; non-blank ones are stored
            // untrimmed.
            if(taskMetadata.TaskName != null && taskMetadata.TaskName.Trim().Length > 0) ti.TaskName = taskMetadata.TaskName;
            if(taskMetadata.TaskDescription != null && taskMetadata.TaskDescription.Trim().Length > 0) ti.TaskDescription = taskMetadata.TaskDescription;
					}

          taskInfos.Add(ti);
        }
      }

      //Add Parameters
      foreach(TaskInfo taskInfo in taskInfos)
      {
        List<ParameterInfo> parameterInfos = new List<ParameterInfo>();

        foreach (PropertyInfo property in taskInfo.Type.GetProperties())
        {
          // Only public members are read, because GetProperties and GetFields are called without
          // binding flags.
          object attribute = property.GetCustomAttributes(true).SingleOrDefault(x => x.GetType() == typeof(Parameter));
          if (attribute != null)
          {
            Parameter parameter = (Parameter)attribute;

            ParameterInfo parameterInfo = new ParameterInfo { ObjectName = property.Name, ParameterName = property.Name, DataTypeID = dataTypeSupport.GetDataTypeID(property.PropertyType) };
            if (parameter.ParameterName != null && parameter.ParameterName.Trim().Length > 0) parameterInfo.ParameterName = parameter.ParameterName;
            if (parameter.ParameterDescription != null && parameter.ParameterDescription.Trim().Length > 0) parameterInfo.ParameterDescription = parameter.ParameterDescription;

            // An explicit interface type wins; otherwise it is derived from the data type, as for fields.
            if(parameter.interfaceType != InterfaceType.NotSpecified) parameterInfo.InterfaceTypeID = (short)parameter.interfaceType;
            else parameterInfo.InterfaceTypeID = dataTypeSupport.GetInterfaceType(parameterInfo.DataTypeID);

            parameterInfo.Required = parameter.required;

            parameterInfos.Add(parameterInfo);
          }

        } //foreach (PropertyInfo

        foreach (FieldInfo field in taskInfo.Type.GetFields())
        {
          object attribute = field.GetCustomAttributes(true).SingleOrDefault(x => x.GetType() == typeof(Parameter));
          if (attribute != null)
          {
            Parameter parameter = (Parameter)attribute;

            ParameterInfo parameterInfo = new ParameterInfo { ObjectName = field.Name, ParameterName = field.Name, DataTypeID = dataTypeSupport.GetDataTypeID(field.FieldType) };
            if (parameter.ParameterName != null && parameter.ParameterName.Trim().Length > 0) parameterInfo.ParameterName = parameter.ParameterName;
            if (parameter.ParameterDescription != null && parameter.ParameterDescription.Trim().Length > 0) parameterInfo.ParameterDescription = parameter.ParameterDescription;

            if(parameter.interfaceType != InterfaceType.NotSpecified) parameterInfo.InterfaceTypeID = (short)parameter.interfaceType;
            else parameterInfo.InterfaceTypeID = dataTypeSupport.GetInterfaceType(parameterInfo.DataTypeID);
            
            parameterInfo.Required = parameter.required;
            parameterInfos.Add(parameterInfo);
          } 
      
        } //foreach (FieldInfo

        //Assign ordinal based on Property then Field
        short listOrder = 0;
        // Reflection does not promise declaration order, so ListOrder follows whatever order
        // GetProperties and GetFields return. For two marked properties and one marked field, the
        // values are 0, 1 and 2.
        foreach (ParameterInfo parameterInfo in parameterInfos)
        {
          parameterInfo.ListOrder = listOrder++;
        }

        taskInfo.ParameterInfos = parameterInfos;

      } //foreach(TaskInfo

      return taskInfos;
    }
  }
}
