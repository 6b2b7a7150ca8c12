/*
 * Declares two attributes that can be read by reflection. Parameter marks a task's public fields
 * or properties as inputs, with an optional name and description. TaskMetadata names a task class
 * and can describe it. Both keep their text in private fields that are exposed through read-only
 * properties.
 */
using System;
using Automation.Foundation.Data;
using Automation.Foundation.Common;


namespace Automation.Foundation
{
   //Used to mark the public properties and can be used by reflection
   [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
   public class Parameter : Attribute
   {
      private string parameterName;
      private string parameterDescription;

      /// <summary>
      /// Every constructor sets this to true, so only a named argument such as required = false can
      /// clear it.
      /// </summary>
      public bool required;

      /// <summary>
      /// Public field that is only set through a named argument; otherwise it holds the enum's
      /// default value.
      /// </summary>
      public InterfaceType interfaceType;

      public Parameter()
      {
         required = true;
      }

      public Parameter(string parameterName)
      {
         this.parameterName = parameterName;
         required = true;
      }

      public Parameter(string parameterName, string parameterDescription)
      {
         this.parameterName = parameterName;
         this.parameterDescription = parameterDescription;
			required = true;
      }

      public string ParameterName
      {
         get { return parameterName; }
      }
      public string ParameterDescription
      {
         get { return parameterDescription; }
      }

   }

   [AttributeUsage(AttributeTargets.Class)]
   public class TaskMetadata : Attribute
   {
      private string taskName;
      private string taskDescription;
      public TaskMetadata(string taskName)
      {
         this.taskName = taskName;
      }

      public TaskMetadata(string taskName, string taskDescription)
      {
         this.taskName = taskName;
         this.taskDescription = taskDescription;
      }

      public string TaskName
      {
         get { return taskName; }
      }

      public string TaskDescription
      {
         get { return taskDescription; }
      }
   }

}
