/*
 * Runs one task's lifecycle around the abstract Run method. Open loads the run's task, category,
 * input and parameters by RunID, marks the run Running, checks the license and sends a start
 * email. Dispose then closes a successful run, while HandleException closes a failed one. The
 * class collects a log through AddMessage, and its HTML form, MessageOutput, is stored after every
 * message and included in status updates and emails. Parameters are pushed onto the subclass by
 * reflection, in different ways for executable, API and MEF task types, and the email properties
 * are read when the completion notice is built.
 */
using Automation.Foundation.API;
using Automation.Foundation.Common;
using Automation.Foundation.Data;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Net.Mail;
using System.Reflection;
using System.Text;
using System.Web;
using static Automation.Foundation.Data.Lookups;
using Task = System.Threading.Tasks.Task;

namespace Automation.Foundation
{
   public abstract class AutomationFoundation : ServiceMethods, ITask, IDisposable
   {
      /// <summary>
      /// Compared case-insensitively in PopulateParameters: a string field or property with this
      /// name in a MEF task also overrides the start email subject.
      /// </summary>
      private const string EmailStartSubjectMemberName = "EmailStartSubject";

      /// <summary>
      /// The concrete task's work. Run state such as TaskID and the reflected parameter fields is
      /// only filled once Open has run.
      /// </summary>
      public abstract void Run();

      /// <summary>
      /// The order matters. SetCategoryAndTask comes first because it sets TaskTypeID, TaskID and
      /// ContractName, which CheckExpiration, PopulateParameters and the email settings read.
      /// AddParameters loads ObjectParameters so PopulateParameters reuses them. PopulateParameters
      /// runs before SendStartNotification so a parameter can override the start subject. Any
      /// exception thrown here escapes to the caller.
      /// </summary>
      public void Open()
      {
         SetCategoryAndTask();
         BeginTimer();
         UpdateStatus(StatusID.Running);
         CheckExpiration();
         SetupInput();
         AddParameters();
         PopulateParameters(this);
         SendStartNotification();

         // Assigned last, so any attachment list set before Open is replaced with an empty one.
         EmailAttachments = new List<EmailAttachment>();
      }

      /// <summary>
      /// Success-path ending: it logs the end time, marks the run Completed (which stores the final
      /// log, Output and Input), sends the completion email and then triggers any linked schedules.
      /// </summary>
      private void Close()
      {
         EndTimer();
         UpdateStatus(StatusID.Completed);
         SendNotification();
         CheckForLinkedShedules();
      }

      /// <summary>
      /// Only a run not flagged by HandleException or RestartTask is closed here. Those paths
      /// either finish the run themselves or leave it Submitted, so the ending steps are not
      /// repeated.
      /// </summary>
      public void Dispose()
      {
         if (!Failure)
         {
            Close();
         }
      }

      /// <summary>
      /// Logs each stored parameter as "name = value" and masks secrets, so a secret named pwd logs
      /// "pwd = ************". It also sets ObjectParameters, which PopulateParameters then reuses
      /// instead of loading them again.
      /// </summary>
      private void AddParameters()
      {
         ObjectParameters = GetObjectParameters(RunID);

         DataTypeSupport supporter = new DataTypeSupport();

         if (ObjectParameters.Count > 0)
         {
            AddMessage("Parameters:");
            foreach (var parameter in ObjectParameters)
            {
               AddMessage(string.Format("{0} = {1}",
                   parameter.ObjectMemberName,
                   (parameter.InterfaceTypeID == (short)InterfaceType.Secret ? "************" : supporter.GetValue(parameter.ParameterXml, parameter.DataTypeID).ToString())));
            }
         }
         else
         {
            AddMessage("No parameters");
         }
      }
      /// <summary>
      /// appTimer is static, so its start and end times are shared by every instance in the
      /// process.
      /// </summary>
      private void BeginTimer()
      {
         appTimer.StartCounter();
         AddMessage("Started: " + appTimer.StartTime.ToString("G", DateTimeFormatInfo.InvariantInfo));
         AddMessage("Submitted By: " + GetSubmitter(RunID));
      }
      private void EndTimer()
      {
         appTimer.EndCounter();
         AddMessage("Process Completed: " + appTimer.EndTime.ToString("G", DateTimeFormatInfo.InvariantInfo));
         AddMessage("Elapsed Time: " + appTimer.ElapsedTime.ToString());
      }

      /// <summary>
      /// The license check is skipped when the task's contract name equals the subscription
      /// contract name. Otherwise, a negative Left aborts the run with an exception (the trial or
      /// subscription wording depends on pass). A Left from 0 to TrialPeriod-1 only adds a warning:
      /// with TrialPeriod 14 and Left 3, the log says 3 day(s).
      /// </summary>
      private void CheckExpiration()
      {
         if (ContractName != SettingsService.ProductSubscriptionContractName)
         {
            CheckInfo checkError;
            bool pass = Product.Check(out checkError);
            if (!pass && checkError.Left < 0)
            {
               throw new Exception("<span style=\"color:red\"><b>Automation trial version has expired. Visit https://vendor.example</b></span> to purchase a key.");
            }
            else if (!pass && checkError.Left >= 0 && checkError.Left < SettingsService.TrialPeriod)
            {
               AddMessage("<span style=\"color:blue\"><b>Automation trial version will expire in " + checkError.Left.ToString() + " day(s). Visit https://vendor.example</b></span> to purchase a key.</b></span>");
            }
            //Subscription check
            else if (pass && checkError.Left < 0)
            {
               throw new Exception("<span style=\"color:red\"><b>Automation subscription has expired. Visit https://vendor.example</b></span> to purchase a new key.");
            }
            else if (pass && checkError.Left >= 0 && checkError.Left < SettingsService.TrialPeriod)
            {
               AddMessage("<span style=\"color:blue\"><b>Automation subscription will expire in " + checkError.Left.ToString() + " day(s). Visit https://vendor.example</b></span> to purchase a new key.</b></span>");
            }
         }
      }

      /// <summary>
      /// Returns without sending when notifications are off and no single recipient is set. A
      /// NotifyOnlyPerson overrides both that flag and the stored start list.
      /// </summary>
      private void SendStartNotification()
      {
         if (EmailNoNotifications &&
             string.IsNullOrEmpty(NotifyOnlyPerson))
         {
            return;
         }

         if (NotifyOnlySubscriber)
         {
            ChangeNotifyOnlySubmitter(RunID, NotifyOnlySubscriber);
         }

         string[] notifiedList = (string.IsNullOrWhiteSpace(NotifyOnlyPerson) ? GetStartEmailList(RunID) : new string[] { NotifyOnlyPerson });

         // EmailFrom starts empty and is private. The default sender is filled in here and then
         // kept for the completion email.
         if (EmailFrom == string.Empty)
         {
            EmailFrom = GetDefaultFromEmail();
         }

         if (notifiedList.Length > 0)
         {
            //EmailStartSubject private property contains overriden value. No need to take setting anymore
            if (EmailStartSubject == null ||
                EmailStartSubject.Trim().Length == 0)
            {
               // The subject is looked up in order: task setting, then application setting, then
               // the application default. The task-name token is then replaced, so a template
               // containing it shows the actual TaskName.
               EmailStartSubject = settingsService.GetSetting<string>(SettingSet.Task, TaskID, SettingStructure.Task.Column.EmailStartSubject,
                                                                      settingsService.GetSetting<string>(SettingStructure.Application.Column.EmailStartSubject, SettingStructure.Application.Default.EmailStartSubject));
               EmailStartSubject = EmailStartSubject.Replace(SettingsService.SubjectTaskName, TaskName);
            }
            // The start email body is the log so far, which holds the header lines such as start
            // time, task, schedule and parameters.
            Email.Send(EmailFrom, notifiedList, EmailStartSubject, MessageOutput);
         }
      }

      /// <summary>
      /// Chooses the success or failure email from Failure. A table rendering error also switches a
      /// successful run to the failure email.
      /// </summary>
      private void SendNotification()
      {
         bool result = !Failure;
         if (EmailNoNotifications &&
             string.IsNullOrEmpty(NotifyOnlyPerson))
         {
            return;
         }

         if (NotifyOnlySubscriber)
         {
            ChangeNotifyOnlySubmitter(RunID, NotifyOnlySubscriber);
         }

         // GetEmailList receives the outcome, so success and failure notices can go to different
         // recipients.
         string[] notifiedList = (string.IsNullOrWhiteSpace(NotifyOnlyPerson) ? GetEmailList(result, RunID) : new string[] { NotifyOnlyPerson });


         if (notifiedList.Length == 0)
         {
            return;
         }

         if (EmailFrom == string.Empty)
         {
            EmailFrom = GetDefaultFromEmail();
         }

         // The footer comes only from the task setting, with an empty default. A non-empty footer
         // is wrapped in line breaks: "Thanks" becomes "\n\nThanks\n" and later
         // "<BR/><BR/>Thanks<BR/>".
         EmailFooter = settingsService.GetSetting<string>(SettingSet.Task, TaskID, SettingStructure.Task.Column.EmailFooter, string.Empty);
         EmailFooter = (EmailFooter.Length > 0 ? string.Format("\n\n{0}\n", EmailFooter) : EmailFooter);

         //Override email log msg setting if task has it enabled
         EmailNoLogMessage = EmailNoLogMessage || settingsService.GetSetting<bool>(SettingSet.Task, TaskID, SettingStructure.Task.Column.NoTaskLog, false);

         try
         {
            // The success body is built in this order: pretext, rendered tables, the task's own
            // success body, the log unless suppressed, then the footer. TablesConverter throws
            // when the table, direction and header counts disagree.
            EmailSuccessBody = EmailTablesPretext +
                               EmailFormat.TablesConverter(EmailTables, EmailTableDirections, EmailTableHeaders, ColumnFormats) +
                               EmailSuccessBody +
                               (EmailNoLogMessage ? string.Empty : MessageOutput) +
                               EmailFooter;
         }
         catch (Exception ex)
         {
            AddMessage("Automation completed successfuly, but an error occurred in  AutomationEmail.TablesConverter():");
            AddMessage(ex.Message);
            // Only the email changes here. On the Close path the stored status was already set to
            // Completed before this method ran.
            result = false;
         }

         if (result)
         {
            // Newlines in the task's own text and footer become HTML breaks, while the
            // MessageOutput part already uses <BR/>.
            EmailSuccessBody = EmailSuccessBody.Replace("\n", "<BR/>");
            try
            {
               //EmailSuccessSubject private property contains overriden value. No need to take setting anymore
               if (EmailSuccessSubject == null ||
                   EmailSuccessSubject.Trim().Length == 0)
               {
                  EmailSuccessSubject = settingsService.GetSetting<string>(SettingSet.Task, TaskID, SettingStructure.Task.Column.EmailSuccessSubject,
                                                                           settingsService.GetSetting<string>(SettingStructure.Application.Column.EmailSuccessSubject, SettingStructure.Application.Default.EmailSuccessSubject));
                  EmailSuccessSubject = EmailSuccessSubject.Replace(SettingsService.SubjectTaskName, TaskName);
               }

               Email.Send(EmailFrom, notifiedList, EmailCC, EmailSuccessSubject, EmailSuccessBody, EmailAttachments, EmailPriority);
            }
            catch (Exception exception)
            {
               // A send failure is only written to the console and does not change the run's
               // result.
               Console.WriteLine(exception.Message);
            }

         }
         else
         {
            try
            {
               //EmailFailureSubject private property contains overriden value. No need to take setting anymore
               if (EmailFailureSubject == null ||
                   EmailFailureSubject.Trim().Length == 0)
               {
                  EmailFailureSubject = settingsService.GetSetting<string>(SettingSet.Task, TaskID, SettingStructure.Task.Column.EmailFailureSubject,
                                                                           settingsService.GetSetting<string>(SettingStructure.Application.Column.EmailFailureSubject, SettingStructure.Application.Default.EmailFailureSubject));
                  EmailFailureSubject = EmailFailureSubject.Replace(SettingsService.SubjectTaskName, TaskName);
               }
               // The failure body is the task's own failure text, then the log unless suppressed,
               // then the footer; no tables are included.
               EmailFailureBody = EmailFailureBody + ((EmailNoLogMessage) ? string.Empty : MessageOutput) + EmailFooter;
               EmailFailureBody = EmailFailureBody.Replace("\n", "<BR/>");
               Email.Send(EmailFrom, notifiedList, EmailCC, EmailFailureSubject, EmailFailureBody, EmailAttachments, EmailPriority);

            }
            catch (Exception exception)
            {
               Console.WriteLine(exception.Message);
            }

         }
      }

      /// <summary>
      /// Besides the status, every update stores the current HTML log, Output and Input for the
      /// run. A false result means the run was not found, and it is only logged.
      /// </summary>
      private void UpdateStatus(StatusID StatusID)
      {
         if (!UpdateTask(RunID, StatusID, MessageOutput, Output, Input))
         {
            AddMessage("Cannot find run_id in the history log");
         }
      }

      /// <summary>
      /// Passes the run's Output, OutputFlag and task type along. Any non-empty error text is added
      /// to the log rather than thrown.
      /// </summary>
      private void CheckForLinkedShedules()
      {
         string errorMessage = CheckForLinkedShedules(RunID, Output, OutputFlag, TaskTypeID);
         if (errorMessage.Length > 0)
         {
            AddMessage(errorMessage);
         }
      }

      private void SetupInput()
      {
         Input = GetRunInput(RunID);
      }

      /// <summary>
      /// Throws when the run has no task, which stops Open before any status change. Only API tasks
      /// read ApiUrl from the options XML, and only Executable tasks read ExecutablePath;
      /// PopulateParameters later uses whichever one was set.
      /// </summary>
      private void SetCategoryAndTask()
      {
         Byte priorityID;
         var task = GetTask(RunID, out priorityID);
         if (task == null)
         {
            throw new Exception("Unable to get/set CategoryID and task_id for run_id = " + RunID.ToString());
         }

         AddMessage("Run Machine: " + Environment.MachineName);

         CategoryID = task.CategoryID;
         CategoryName = GetCategoryName(CategoryID);
         AddMessage("Category: " + CategoryName + " (ID = " + CategoryID.ToString() + ")");

         TaskID = task.TaskID;
         TaskTypeID = new SettingsService().GetOptionXML<int>(SettingStructure.Task.Column.TaskTypeID, task.TaskOptionsXml);
         if (TaskTypeID == (int)TaskType.API)
            ApiUrl = new SettingsService()
                                    .GetOptionXML<string>(SettingStructure.Task.Column.ApiUrl, task.TaskOptionsXml);
        else if (TaskTypeID == (int)TaskType.Executable)
            ExecutablePath = new SettingsService()
                                    .GetOptionXML<string>(SettingStructure.Task.Column.ExecutablePath, task.TaskOptionsXml);
         
         TaskName = GetTaskName(TaskID);
         AddMessage("Task: " + TaskName + " (ID = " + TaskID.ToString() + ")");

         ContractName = task.ContractName;

         string scheduleName = GetScheduleName(RunID);
         if (scheduleName.Length > 0)
         {
            AddMessage("Schedule: " + scheduleName);
         }

         // PriorityID is set only when the stored ID matches a known priority; otherwise it keeps
         // its default. Single throws if the ID matches more than one entry.
         var priorityList = Priorities.Where(m => m.PriorityID == priorityID);
         if (priorityList.Any())
         {
            PriorityID = priorityID;
            AddMessage("Priority: " + priorityList.Single().PriorityName);
         }
      }

      /// <summary>
      /// Every call writes to the console, appends "\n" plus the text and stores the whole HTML log
      /// for the run. For example, "A" then "B" gives "&lt;BR/&gt;A&lt;BR/&gt;B" inside the span.
      /// </summary>
      public void AddMessage(string message)
      {
         Console.WriteLine(message);
         _messages.Append("\n" + message);
         UpdateOutputMessage(RunID, MessageOutput);
      }

      /// <summary>
      /// Failure-path counterpart of Close. Setting Failure makes Dispose skip Close and makes
      /// SendNotification pick the failure email. The inner exception is added through ToString, so
      /// its full text, including the stack trace, is logged.
      /// </summary>
      public void HandleException(Exception exceptionMsg)
      {
         Failure = true;
         // The inner exception is appended after the label.
         AddMessage(exceptionMsg.Message + (exceptionMsg.InnerException == null ? string.Empty : " Inner Exception: " + exceptionMsg.InnerException.ToString()));

         UpdateStatus(StatusID.Failed);

         EndTimer();
         SendNotification();
         CheckForLinkedShedules();
      }

      /// <summary>
      /// Puts the run back to Submitted. Failure is set so Dispose does not mark the run Completed
      /// or send a completion email.
      /// </summary>
      public void RestartTask(string message)
      {
         //status failed to not chow success TICK  
         Failure = true;

         AddMessage(message);

         UpdateStatus(StatusID.Submitted);
      }

      /// <summary>
      /// Any error from the settings lookup is rethrown with a message naming the parameter and
      /// target type; only the inner exception's message text is kept.
      /// </summary>
      public T GetParameter<T>(string parameterName, T defaultValue)
      {
         try
         {
            return settingsService.GetParameter<T>(parameterName, RunID, defaultValue);
         }
         catch (Exception ex)
         {
            throw new Exception("Error in populating parameter: Cannot cast " + parameterName + " as " + typeof(T).Name + " data type.\nCheck Type in a code.\n" + ex.Message);
         }
      }
      /// <summary>
      /// Same as the two-argument form with default(T) as the fallback, for example null for string
      /// or 0 for int.
      /// </summary>
      public T GetParameter<T>(string parameterName)
      {
         return GetParameter<T>(parameterName, default(T));
      }

      /// <summary>
      /// catalog is the task object itself, since Open passes this, and values are set on its
      /// public members according to TaskTypeID. paramName and paramType track the current member
      /// so the wrapped error can name it. If a required field is absent, the null lookup's
      /// exception is wrapped the same way.
      /// </summary>
      private void PopulateParameters(object catalog)
      {
         string paramName = string.Empty;
         Type paramType = null;

         if (ObjectParameters == null)
         {
            ObjectParameters = GetObjectParameters(RunID);
         }

         try
         {
            DataTypeSupport supporter = new DataTypeSupport();
            if (TaskTypeID == (int)TaskType.Executable)
            {
               // Executable tasks need public fields named exeArguments and executablePath. Binary
               // parameters are skipped, environment-variable parameters go into the process
               // environment, and the rest become arguments in stored order, each with a secret
               // flag.
               paramName = "exeArguments";
               List<ExeArguments> exeArguments = new List<ExeArguments>();
               foreach (ObjectParameter pm in ObjectParameters)
               {
                  if (!pm.Binary)
                  {
                     if (pm.DataTypeID == (int)ParameterDataTypeID.EnvironmentVariable)
                     {
                        Environment.SetEnvironmentVariable(pm.ObjectMemberName,
                            supporter.GetValue(pm.ParameterXml, pm.DataTypeID).ToString(),
                            EnvironmentVariableTarget.Process);
                     }
                     else
                     {
                        exeArguments.Add(
                           new ExeArguments()
                           { 
                              Value = supporter.GetValue(pm.ParameterXml, pm.DataTypeID).ToString(), 
                              IsSecret = pm.InterfaceTypeID == (short)InterfaceType.Secret
                           });
                     }
                  }
               }

               // GetFields returns public fields only, so these names must be declared as public
               // fields, not properties.
               var prop = catalog.GetType().GetFields().FirstOrDefault(m => m.Name == paramName);
               prop.SetValue(catalog, exeArguments);
               paramName = "executablePath";
               prop = catalog.GetType().GetFields().FirstOrDefault(m => m.Name == paramName);
               prop.SetValue(catalog, ExecutablePath);
            }

            if (TaskTypeID == (int)TaskType.API)
            {
               // For API tasks, header-type parameters become HttpHeaders, and parameters named
               // timeout or method (in any case) go to the Timeout and Method fields as typed
               // values. Other non-secret parameters are URL-encoded into QueryString, so a=1 and
               // b="x y" give "a=1&b=x+y". Secret parameters that are not headers are left out.
               var apiParams = string.Empty;

               //Task type is API headers
               List<HttpHeader> httpHeaders = new List<HttpHeader>();
               foreach (ObjectParameter pm in ObjectParameters)
               {
                  // task type headers
                  if (pm.DataTypeID == (int)ParameterDataTypeID.HttpHeader)
                     httpHeaders
                        .Add(new HttpHeader()
                        {
                           Name = pm.ObjectMemberName,
                           Value = supporter.GetValue(pm.ParameterXml, pm.DataTypeID).ToString()
                        });
                  // if it is Timeout
                  else if (pm.ObjectMemberName.ToLower() == "timeout")
                  {
                     var to = catalog.GetType().GetFields().FirstOrDefault(m => m.Name == "Timeout");
                     to.SetValue(catalog, supporter.GetValue(pm.ParameterXml, pm.DataTypeID));
                  }
                  // if it is Method
                  else if (pm.ObjectMemberName.ToLower() == "method")
                  {
                     var to = catalog.GetType().GetFields().FirstOrDefault(m => m.Name == "Method");
                     to.SetValue(catalog, supporter.GetValue(pm.ParameterXml, pm.DataTypeID));
                  }
                  //ordinary param into QueryString
                  else if (pm.InterfaceTypeID != (short)InterfaceType.Secret)
                  {
                     apiParams = apiParams +
                                 (apiParams.Length == 0 ? string.Empty : "&") +
                                 pm.ObjectMemberName + "=" + HttpUtility.UrlEncode(supporter.GetValue(pm.ParameterXml, pm.DataTypeID).ToString());
                  }
               }
               // The API subclass must expose public fields named QueryString, Url and
               // HttpHeaders.
               paramName = "QueryString";
               var prop = catalog.GetType().GetFields().FirstOrDefault(m => m.Name == paramName);
               prop.SetValue(catalog, apiParams);
               paramName = "Url";
               prop = catalog.GetType().GetFields().FirstOrDefault(m => m.Name == paramName);
               prop.SetValue(catalog, ApiUrl);
               paramName = "HttpHeaders";
               prop = catalog.GetType().GetFields().FirstOrDefault(m => m.Name == paramName);
               prop.SetValue(catalog, httpHeaders);

            }

            if (TaskTypeID == (int)TaskType.MEF)
            {
               //Get the fields and properties from the catalog(script's class). Match  
               //the parameters with the script I added 
               foreach (ObjectParameter p in ObjectParameters)
               {
                  // For MEF tasks, each parameter is matched by exact, case-sensitive name to a
                  // public field and to a public property. Both are set if both exist, and
                  // unmatched names are ignored.
                  paramName = p.ObjectMemberName;
                  var declaredFields = catalog.GetType().GetFields().Where(m => m.Name == paramName);
                  if (declaredFields.Any())
                  {
                     FieldInfo fld = declaredFields.First();
                     paramType = fld.FieldType;
                     // Binary parameters are deserialized from the stored bytes; others are parsed
                     // from XML into the member's declared type, so a type mismatch raises the
                     // wrapped "Cannot cast" error.
                     var value = (p.Binary ? Serialization.DeserializeFromBinary(p.ParameterBinery) : Serialization.DeserializeFromString(p.ParameterXml, paramType));
                     fld.SetValue(catalog, value);
                     if (paramType == typeof(string) && paramName.ToLower() == EmailStartSubjectMemberName.ToLower())
                     {
                        EmailStartSubject = value.ToString();
                     }
                  }
                  var declaredProps = catalog.GetType().GetProperties().Where(m => m.Name == paramName);
                  if (declaredProps.Any())
                  {
                     PropertyInfo prop = declaredProps.First();
                     paramType = prop.PropertyType;
                     var value = (p.Binary ? Serialization.DeserializeFromBinary(p.ParameterBinery) : Serialization.DeserializeFromString(p.ParameterXml, paramType));
                     prop.SetValue(catalog, value, null);
                     if (paramType == typeof(string) && paramName.ToLower() == EmailStartSubjectMemberName.ToLower())
                     {
                        EmailStartSubject = value.ToString();
                     }
                  }

                  // Environment-variable parameters are also exported to the process environment,
                  // whether or not a member matched.
                  if (p.DataTypeID == (int)ParameterDataTypeID.EnvironmentVariable)
                  {
                     Environment.SetEnvironmentVariable(p.ObjectMemberName,
                         supporter.GetValue(p.ParameterXml, p.DataTypeID).ToString(),
                         EnvironmentVariableTarget.Process);
                  }
               }
            }
         }
         catch (Exception ex)
         {
            throw new Exception("Error in populating parameter: Cannot cast " + paramName + " as " + paramType?.Name + " data type.\nCheck Type in a code.\n" + ex.Message);
         }

      }

      /// <summary>
      /// Log text with "\n" separators. It is read only through MessageOutput, which turns them
      /// into &lt;BR/&gt;.
      /// </summary>
      private readonly StringBuilder _messages = new StringBuilder();

      public long RunID { get; set; }

      string _emailFrom = string.Empty;
      public string NotifyOnlyPerson { get; set; }

      public int CategoryID { get; set; }

      public int TaskID { get; set; }
      public int TaskTypeID { get; set; }
      public string ExecutablePath { get; set; }
      public string ApiUrl { get; set; }

      public Byte PriorityID { get; set; }

      /// <summary>
      /// Private flag set by HandleException and RestartTask, and read by Dispose and
      /// SendNotification.
      /// </summary>
      bool Failure { get; set; }

      public string ContractName { get; set; }

      string _emailFooter = string.Empty;
      string[] _emailCC = new string[] { };
      DataSet _emailTables = new DataSet();
      TableDirections[] _emailTableDirections = new TableDirections[] { };
      string[] _emailTableHeaders = new string[] { };
      private ColumnFormatList columnFormatList = new ColumnFormatList();
      string _emailTablesPretext = string.Empty;

      /// <summary>
      /// Private, so in this class only a MEF parameter named EmailStartSubject sets it. When it is
      /// empty, the settings chain supplies the subject.
      /// </summary>
      private string EmailStartSubject { get; set; }
      public string EmailSuccessSubject { get; set; }
      public string EmailFailureSubject { get; set; }
      public string EmailSuccessBody { get; set; }
      public string EmailFailureBody { get; set; }
      public MailPriority? EmailPriority { get; set; }
      public string TaskName { get; set; }
      public string CategoryName { get; set; }

      /// <summary>
      /// Null until Open runs, which assigns an empty list.
      /// </summary>
      public List<EmailAttachment> EmailAttachments { get; set; }

      /// <summary>
      /// Built fresh on every read: a log of "\nStarted" becomes "&lt;BR/&gt;Started" inside the
      /// Times New Roman span.
      /// </summary>
      public string MessageOutput
      {
         get
         {
            return "<span style=\"font-family:Times New Roman;\">" +
                       _messages.ToString()
                                .Replace("\n", "<BR/>") +
                   "</span>";
         }
      }

      private string EmailFrom
      {
         get { return _emailFrom; }
         set { _emailFrom = value; }
      }

      private string[] EmailCC
      {
         get { return _emailCC; }
         set { _emailCC = value; }
      }

      /// <summary>
      /// Tables rendered into the success email. There must be at least as many tables as
      /// EmailTableDirections entries, and the directions and EmailTableHeaders must have equal
      /// lengths.
      /// </summary>
      public DataSet EmailTables
      {
         get { return _emailTables; }
         set { _emailTables = value; }
      }

      public TableDirections[] EmailTableDirections
      {
         get { return _emailTableDirections; }
         set { _emailTableDirections = value; }
      }

      public string[] EmailTableHeaders
      {
         get { return _emailTableHeaders; }
         set { _emailTableHeaders = value; }
      }

      /// <summary>
      /// Placed before the rendered tables in the success body.
      /// </summary>
      public string EmailTablesPretext
      {
         get { return _emailTablesPretext; }
         set { _emailTablesPretext = value; }
      }

      private bool _notifyOnlySubscriber = false;
      public bool NotifyOnlySubscriber
      {
         get { return _notifyOnlySubscriber; }
         set { _notifyOnlySubscriber = value; }
      }

      private bool _emailNoNotifications = false;
      public bool EmailNoNotifications
      {
         get { return _emailNoNotifications; }
         set { _emailNoNotifications = value; }
      }

      /// <summary>
      /// Can also be forced on by the task's NoTaskLog setting; either one drops the log from the
      /// completion email.
      /// </summary>
      public bool EmailNoLogMessage { get; set; }

      public string EmailFooter
      {
         get { return _emailFooter; }
         set { _emailFooter = value; }
      }

      /// <summary>
      /// Per-cell formatters that SendNotification passes to TablesConverter.
      /// </summary>
      public ColumnFormatList ColumnFormats
      {
         get { return columnFormatList; }
         set { columnFormatList = value; }
      }

      /// <summary>
      /// Null until AddParameters or PopulateParameters loads it for the run.
      /// </summary>
      List<ObjectParameter> ObjectParameters { get; set; }

      private SettingsService settingsService = new SettingsService();

      private static TimeCounter appTimer = new TimeCounter();

      public string Input { get; set; }
      public string Output { get; set; }
      /// <summary>
      /// Passed with Output to the linked-schedule check when the run ends.
      /// </summary>
      public bool OutputFlag { get; set; }

      protected AutomationFoundation()
      {
      }
   }

}
