/*
 * Edits or creates one automation task in a pop-up form. Page_Load reads task_id and CategoryID
 * from the query string. On the first request, Init fills the lookups and then loads either
 * defaults for a new task or the stored task row, its options XML and its per-task settings. The
 * custom-subject and custom-account check boxes enable their text boxes and reload values through
 * SetCustomSubjects, SetCustomAccount and GetDefaultSettings, each falling back from task settings
 * to application settings to built-in defaults. On submit, btnSubmit_Click validates the form,
 * inserts or updates the task through the shared AutomationDataContext, writes the other values
 * through SettingsService, and for new tasks adds parameter rows for the task type, then calls the
 * client's CloseOnSubmit.
 */
using Automation.Foundation;
using Automation.Foundation.Data;
using Telerik.Web.UI;
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using Automation.Foundation.Common;

namespace Automation.Interface.UserControls.Develop
{
    /// <summary>
    /// Code-behind for the task form. Its state lives in the controls, the query string and the two
    /// service fields, so every postback rebuilds its context from those.
    /// </summary>
    public class TaskDetails : UserControl
    {
        /// <summary>
        /// Control references matched by ID to the server controls in the markup; TaskID and
        /// NewTask decide which of them Init fills from the database.
        /// </summary>
        protected RadScriptManager RadScriptManager1;
        protected Label lblError;
        protected RadTextBox rtbTaskName;
        protected Label lbTaskType;
        protected RadComboBox rcbTaskType;
        protected UpdatePanel UpdatePanel1;
        protected Label lbContractName;
        protected RadTextBox rtbContractName;
        protected Label lbExecutablePath;
        protected RadTextBox rtbExecutablePath;
        protected Label lbApiUrl;
        protected RadTextBox rtbApiUrl;
        protected RadTextBox rtbDescription;
        protected Label blCategory;
        protected RadComboBox rcbCategory;
        protected RadComboBox rcbDefaultPriority;
        protected CheckBox cbPooled;
        protected RadNumericTextBox rntbNumberOfPools;
        protected CheckBox cbNoTaskLog;
        protected RadTextBox rtbMachineToRun;
        protected CheckBox cbCustomSubjects;
        protected RadTextBox rtbEmailStartSubject;
        protected RadTextBox rtbEmailSuccessSubject;
        protected RadTextBox rtbEmailFailureSubject;
        protected TextBox tbEmailFooter;
        protected Label Label1;
        protected CheckBox cbCustomAccount;
        protected Label Label2;
        protected RadTextBox rtbLogin;
        protected Label Label3;
        protected TextBox rtbPassword;
        protected Label Label4;
        protected RadTextBox rtbDomain;
        protected Button btnSubmit;
        protected Button btnCancel;
        protected RadAjaxManager RadAjaxManager1;

        /// <summary>
        /// One data context per control instance, that is per request. Init and btnSubmit_Click
        /// both query through it, and the edit path changes the task entity it loaded and commits
        /// with SubmitChanges.
        /// </summary>
        private readonly AutomationDataContext dataContext = new AutomationDataContext(ConnString.Automation);
        /// <summary>
        /// Reads and writes application-level and per-task settings, and the option values kept in
        /// a task's TaskOptionsXml.
        /// </summary>
        private readonly SettingsService settingsService = new SettingsService();

        protected void Page_Load(object sender, EventArgs e)
        {
            // With neither task_id nor CategoryID in the query string there is no task to edit and
            // no category to add to, so the response stops here.
            if (TaskID == -1 && CategoryID == -1) Response.End();
            if (!IsPostBack)
            {
                // Only the first request fills the form; on postbacks the controls keep their
                // posted and view-state values, which btnSubmit_Click then reads.
                Init();
            }
            else if (rtbPassword.Text.Length == 0)
            {
                // The saved password is never written into the page, so a box left empty keeps it.
                var runAccount = settingsService.GetSetting<RunAccountSetting>(SettingStructure.Application.Column.AccountSettings);
                // The task's stored account replaces the application account only for an existing
                // task whose custom account box is checked, matching what SetCustomAccount and
                // GetDefaultSettings show.
                if (cbCustomAccount.Checked && !NewTask) runAccount = settingsService.GetSetting<RunAccountSetting>(SettingSet.Task, TaskID, SettingStructure.Task.Column.AccountSettings, runAccount);
                // Refilling the box lets the login-and-password check in btnSubmit_Click pass, so
                // the account is stored again when the user did not retype the password.
                rtbPassword.Text = runAccount.Password == null ? string.Empty : Encryption.Decrypt(runAccount.Password, true);
            }
        }

        /// <summary>
        /// Fills the form once. Lookups are bound before any SelectedValue is set, since a combo
        /// box can only select an item it already holds. A new task gets defaults; an existing one
        /// is loaded with Single, which throws if no task has that TaskID.
        /// </summary>
        void Init()
        {
            rcbDefaultPriority.DataSource = Lookups.Priorities;
            rcbDefaultPriority.DataBind();
            
            rcbTaskType.DataSource = Lookups.TaskTypes;
            rcbTaskType.DataBind();

            if (NewTask)
            {
                // Contract name is hidden for Executable and API tasks, yet btnSubmit_Click
                // requires it to be non-empty and unique across all tasks; a fresh GUID meets
                // both.
                rtbContractName.Text = Guid.NewGuid().ToString();
                // A new task goes into the category given by the CategoryID query value, so the
                // category picker is hidden.
                rcbCategory.Visible = false;
                blCategory.Visible = false;
                // Needs at least one priority flagged Default; otherwise FirstOrDefault returns
                // null and reading PriorityID throws.
                rcbDefaultPriority.SelectedValue = Lookups.Priorities.FirstOrDefault(m => m.Default).PriorityID.ToString();
                rcbTaskType.SelectedValue = ((int)TaskType.Executable).ToString();
                // Both custom boxes start unchecked, so subjects and account are filled from
                // application settings.
                GetDefaultSettings();
                cbNoTaskLog.Checked = settingsService.GetSetting<bool>(SettingStructure.Application.Column.NoTaskLog, SettingStructure.Application.Default.NoTaskLog);
                tbEmailFooter.Text = settingsService.GetSetting<string>(SettingStructure.Application.Column.EmailFooter, SettingStructure.Application.Default.EmailFooter);
            }
            else
            {
                rcbCategory.Visible = true;
                var task = dataContext.Tasks.Single(m => m.TaskID == TaskID);
                // Tasks flagged Admin can be viewed but not saved.
                btnSubmit.Enabled = !task.Admin;
                rtbTaskName.Text = task.TaskName;
                rtbContractName.Text = task.ContractName;
                rtbDescription.Text = task.TaskDescription;
                cbPooled.Checked = task.Pooled;

                // Task type, executable path, API URL and machine name are read from the task's
                // options XML, not from task columns or the settings store.
                rcbTaskType.SelectedValue = settingsService.GetOptionXML<int>(SettingStructure.Task.Column.TaskTypeID, task.TaskOptionsXml).ToString();
                rtbExecutablePath.Text = settingsService.GetOptionXML<string>(SettingStructure.Task.Column.ExecutablePath, task.TaskOptionsXml);
                rtbApiUrl.Text = settingsService.GetOptionXML<string>(SettingStructure.Task.Column.ApiUrl, task.TaskOptionsXml);
                rntbNumberOfPools.Text = task.PoolsCount.ToString();
                // Pool count is editable only while Pooled is checked; cbPooled_CheckedChanged
                // keeps this in step afterwards.
                rntbNumberOfPools.Enabled = task.Pooled;

                // Categories are bound only when editing, sorted by name, and the task's current
                // category is selected so the task can be moved.
                rcbCategory.DataSource = dataContext.TaskCategories.OrderBy(m => m.CategoryName).AsEnumerable();
                rcbCategory.DataBind();
                rcbCategory.SelectedValue = task.CategoryID.ToString();

                cbCustomSubjects.Checked = settingsService.GetSetting<bool>(SettingSet.Task, TaskID,
                    SettingStructure.Task.Column.CustomEmailSubjects, false);
                cbCustomAccount.Checked = settingsService.GetSetting<bool>(SettingSet.Task, TaskID,
                    SettingStructure.Task.Column.CustomAccountSettings, false);
                cbNoTaskLog.Checked = settingsService.GetSetting<bool>(SettingSet.Task, TaskID,
                    SettingStructure.Task.Column.NoTaskLog, false);
                tbEmailFooter.Text = settingsService.GetSetting<string>(SettingSet.Task, TaskID,
                    SettingStructure.Task.Column.EmailFooter, string.Empty);
                rtbMachineToRun.Text = settingsService.GetOptionXML<string>(SettingStructure.Task.Column.MachineToRun, task.TaskOptionsXml);
                // Falls back to Normal when the task has no stored default priority, whereas a new
                // task takes the lookup's Default entry.
                rcbDefaultPriority.SelectedValue = settingsService.GetSetting<int>(SettingSet.Task, TaskID, SettingStructure.Task.Column.DefaultPriorityID, (int)PriorityID.Normal).ToString();

                // Runs after the check boxes are set, so the subject and account boxes get task
                // values when custom and application defaults when not.
                SetCustomSubjects(cbCustomSubjects.Checked);
                SetCustomAccount(cbCustomAccount.Checked);
            }
            // Runs in both branches, after rcbTaskType has its selected value, so only the fields
            // for that type are visible.
            TypeOfTaskControlsVisible();
        }

        /// <summary>
        /// Enables the three subject boxes to match the check box. When checked on an existing
        /// task, each box gets the task's value, else the application value, else the built-in
        /// default. When checked on a new task, the current text is kept for editing. When
        /// unchecked, the boxes reset to application defaults.
        /// </summary>
        void SetCustomSubjects(bool cbChecked)
        {
            rtbEmailStartSubject.Enabled = cbChecked;
            rtbEmailSuccessSubject.Enabled = cbChecked;
            rtbEmailFailureSubject.Enabled = cbChecked;

            if (cbChecked)
            {
                if (!NewTask)
                {
                    rtbEmailStartSubject.Text = settingsService.GetSetting<string>(SettingSet.Task, TaskID,
                        SettingStructure.Task.Column.EmailStartSubject, settingsService.GetSetting<string>(SettingStructure.Application.Column.EmailStartSubject, SettingStructure.Application.Default.EmailStartSubject));
                    rtbEmailSuccessSubject.Text = settingsService.GetSetting<string>(SettingSet.Task, TaskID,
                        SettingStructure.Task.Column.EmailSuccessSubject, settingsService.GetSetting<string>(SettingStructure.Application.Column.EmailSuccessSubject, SettingStructure.Application.Default.EmailSuccessSubject));
                    rtbEmailFailureSubject.Text = settingsService.GetSetting<string>(SettingSet.Task, TaskID,
                        SettingStructure.Task.Column.EmailFailureSubject, settingsService.GetSetting<string>(SettingStructure.Application.Column.EmailFailureSubject, SettingStructure.Application.Default.EmailFailureSubject));
                }
            }
            else
            {
                GetDefaultSettings(subjects: true, account: false);
            }
        }

        /// <summary>
        /// Same pattern for the run account. Login, password and domain are enabled to match the
        /// box. When checked on an existing task, the task's account is loaded, with the
        /// application account as fallback. When unchecked, the application account is shown.
        /// </summary>
        void SetCustomAccount(bool cbChecked)
        {
            rtbLogin.Enabled = cbChecked;
            rtbPassword.Enabled = cbChecked;
            rtbDomain.Enabled = cbChecked;

            if (cbChecked)
            {
                if (!NewTask)
                {
                    var runAccount = settingsService.GetSetting<RunAccountSetting>(SettingSet.Task, TaskID,
                        SettingStructure.Task.Column.AccountSettings, settingsService.GetSetting<RunAccountSetting>(SettingStructure.Application.Column.AccountSettings));
                    rtbLogin.Text = runAccount.Login;
                    // A null stored password becomes an empty box instead of being passed to
                    // Decrypt.
                    rtbPassword.Text = runAccount.Password == null ? string.Empty : Encryption.Decrypt(runAccount.Password, true);
                    rtbDomain.Text = runAccount.Domain;
                }
            }
            else
            {
                GetDefaultSettings(subjects: false, account: true);
            }
        }

        /// <summary>
        /// Loads application-level values into the subject boxes, the account boxes, or both. Both
        /// parts run unless a caller turns one off, as SetCustomSubjects and SetCustomAccount each
        /// do.
        /// </summary>
        void GetDefaultSettings(bool subjects = true, bool account = true)
        {
            if (subjects)
            {
                string emailStartSubject = settingsService.GetSetting<string>(SettingStructure.Application.Column.EmailStartSubject, SettingStructure.Application.Default.EmailStartSubject);
                string emailSuccessSubject = settingsService.GetSetting<string>(SettingStructure.Application.Column.EmailSuccessSubject, SettingStructure.Application.Default.EmailSuccessSubject);
                string emailFailureSubject = settingsService.GetSetting<string>(SettingStructure.Application.Column.EmailFailureSubject, SettingStructure.Application.Default.EmailFailureSubject);
                // A null or whitespace-only application value falls back to the built-in default;
                // for example, a stored start subject of three spaces trims to length 0, so
                // Default.EmailStartSubject is shown.
                rtbEmailStartSubject.Text = emailStartSubject != null && emailStartSubject.Trim().Length > 0 ? emailStartSubject : SettingStructure.Application.Default.EmailStartSubject;
                rtbEmailSuccessSubject.Text = emailSuccessSubject != null && emailSuccessSubject.Trim().Length > 0 ? emailSuccessSubject : SettingStructure.Application.Default.EmailSuccessSubject;
                rtbEmailFailureSubject.Text = emailFailureSubject != null && emailFailureSubject.Trim().Length > 0 ? emailFailureSubject : SettingStructure.Application.Default.EmailFailureSubject;
            }

            if (account)
            {
                // Unlike the subject reads, this GetSetting call passes no fallback value; login
                // and domain are copied as returned.
                RunAccountSetting runAccount = settingsService.GetSetting<RunAccountSetting>(SettingStructure.Application.Column.AccountSettings);
                rtbLogin.Text = runAccount.Login;
                rtbPassword.Text = runAccount.Password == null ? string.Empty : Encryption.Decrypt(runAccount.Password, true);
                rtbDomain.Text = runAccount.Domain;
            }
        }

        /// <summary>
        /// Checks run in order, and the first failure writes its message to lblError and returns
        /// before anything is saved, so only one message shows at a time. Then the new-task branch
        /// inserts and the edit branch updates, and both end by clearing the error and closing the
        /// dialog.
        /// </summary>
        protected void btnSubmit_Click(object sender, EventArgs e)
        {
            if (rtbTaskName.Text.Trim() == string.Empty)
            {
                lblError.Text = "Please input task name";
                return;
            }
            if (rtbContractName.Text.Trim() == string.Empty)
            {
                lblError.Text = "Please input MEF contract name string";
                return;
            }
            // The path and URL checks apply only to the selected type; the hidden field of another
            // type may stay empty.
            if (rcbTaskType.SelectedValue == ((int)TaskType.Executable).ToString() && rtbExecutablePath.Text.Trim() == string.Empty)
            {
                lblError.Text = "Please input program, executable, script full path";
                return;
            }
            if (rcbTaskType.SelectedValue == ((int)TaskType.API).ToString() && rtbApiUrl.Text.Trim() == string.Empty)
            {
                lblError.Text = "Please enter API endpoint URL";
                return;
            }
            if (rcbTaskType.SelectedValue == ((int)TaskType.API).ToString() && (!rtbApiUrl.Text.StartsWith("http://") && !rtbApiUrl.Text.StartsWith("https://")))
            {
                lblError.Text = "Please enter API endpoint URL with http:// or https://";
                return;
            }
            // Subject boxes are required even when custom subjects are off; in that case they hold
            // the application defaults filled in by GetDefaultSettings.
            if (rtbEmailStartSubject.Text.Trim() == string.Empty)
            {
                lblError.Text = "Please input Email Start Subject";
                return;
            }
            if (rtbEmailSuccessSubject.Text.Trim() == string.Empty)
            {
                lblError.Text = "Please input Email Success Subject";
                return;
            }
            if (rtbEmailFailureSubject.Text.Trim() == string.Empty)
            {
                lblError.Text = "Please input Email Failure Subject";
                return;
            }
            // A login without a password is rejected; a password without a login passes, and then
            // no account is stored, since both must be non-empty.
            if (rtbLogin.Text.Trim().Length > 0 && rtbPassword.Text.Trim().Length == 0)
            {
                lblError.Text = "Please add password";
                return;
            }


           
                if (NewTask)
                {
                    // Task names must be unique within the category and contract names across all
                    // tasks, both compared after trimming each side.
                    if (dataContext.Tasks.Where(m => m.CategoryID == CategoryID).Any(m => m.TaskName.Trim() == rtbTaskName.Text.Trim()))
                    {
                        lblError.Text = "Please input unique task name for the project";
                        return;
                    }
                    if (dataContext.Tasks.Any(m => m.ContractName.Trim() == rtbContractName.Text.Trim()))
                    {
                        lblError.Text = "Please input unique contract Name for automation";
                        return;
                    }

                    // Add task
                    var newTask = new Foundation.Data.Task
                    {
                        CategoryID = CategoryID,
                        TaskName = rtbTaskName.Text,
                        ContractName = rtbContractName.Text,
                        TaskDescription = rtbDescription.Text,
                        Pooled = cbPooled.Checked,
                        PoolsCount = Convert.ToInt32(rntbNumberOfPools.Text),
                        Created = DateTime.Now
                    };

                    // The current user becomes the owner and gets a TaskUser row that may run the
                    // task and is notified on failure and success, but not on start.
                    var profile = new UserInfo();
                    int userID = profile.UserID;
                    newTask.UserID = userID;
                    newTask.TaskUsers.Add(new TaskUser()
                    {
                        UserID = userID,
                        CanRun = true,
                        NotifyOnFailure = true,
                        NotifyOnSuccess = true,
                        NotifyOnStart = false
                    });

                    // The task type is always written to the options XML; only the path or URL of
                    // the matching type follows, so a task of another type stores neither.
                    newTask.TaskOptionsXml = settingsService.SetOptionXML(SettingStructure.Task.Column.TaskTypeID, Convert.ToInt32(rcbTaskType.SelectedValue), newTask.TaskOptionsXml);
                    
                    if (rcbTaskType.SelectedValue == ((int)TaskType.Executable).ToString())
                    {
                        newTask.TaskOptionsXml = settingsService.SetOptionXML(SettingStructure.Task.Column.ExecutablePath, rtbExecutablePath.Text, newTask.TaskOptionsXml);
                    }
                    else if (rcbTaskType.SelectedValue == ((int)TaskType.API).ToString())
                    {
                        newTask.TaskOptionsXml = settingsService.SetOptionXML(SettingStructure.Task.Column.ApiUrl, rtbApiUrl.Text, newTask.TaskOptionsXml);
                    }

                    dataContext.Tasks.InsertOnSubmit(newTask);
                    // This first commit inserts the task so its database-assigned TaskID is
                    // available; every setting and parameter below is keyed by it.
                    dataContext.SubmitChanges();
                    int newTaskID = newTask.TaskID;

                    // Custom subject texts are stored only when the box is checked; the flag
                    // itself is stored either way.
                    if (cbCustomSubjects.Checked)
                    {
                        SetTaskSettings(newTaskID);
                    }
                    settingsService.SetSetting(SettingSet.Task,newTaskID, SettingStructure.Task.Column.CustomEmailSubjects, cbCustomSubjects.Checked);
                    settingsService.SetSetting(SettingSet.Task, newTaskID, SettingStructure.Task.Column.CustomAccountSettings, cbCustomAccount.Checked);
                    settingsService.SetSetting(SettingSet.Task, newTaskID, SettingStructure.Task.Column.DefaultPriorityID, Convert.ToInt32(rcbDefaultPriority.SelectedValue));
                    settingsService.SetSetting(SettingSet.Task, newTaskID, SettingStructure.Task.Column.NoTaskLog, cbNoTaskLog.Checked);
                    settingsService.SetSetting(SettingSet.Task, newTaskID, SettingStructure.Task.Column.EmailFooter, tbEmailFooter.Text);
                    // The machine name is set on the inserted entity after the first commit and is
                    // saved by the later SubmitChanges.
                    newTask.TaskOptionsXml = settingsService.SetOptionXML(SettingStructure.Task.Column.MachineToRun, rtbMachineToRun.Text, newTask.TaskOptionsXml);

                    if (rtbLogin.Text.Trim().Length > 0 && rtbPassword.Text.Trim().Length > 0)
                    {
                        // Login, password and domain are trimmed before storing, and the password
                        // is encrypted. Whatever the boxes hold is stored, whether typed in or
                        // filled from the application account.
                        RunAccountSetting accountSetting = new RunAccountSetting { Login = rtbLogin.Text.Trim(), Password = Encryption.Encrypt(rtbPassword.Text.Trim(), true), Domain = rtbDomain.Text.Trim() };
                        settingsService.SetSetting(SettingSet.Task, newTaskID, SettingStructure.Task.Column.AccountSettings, accountSetting);
                    }

                    // Executable tasks get one optional free-text parameter for arguments.
                    if (rcbTaskType.SelectedValue == ((int)TaskType.Executable).ToString())
                    {
                        // Add task parameter (args)
                        var argument_parameter = new TaskParameter
                        {
                            TaskID = newTaskID,
                            DataTypeID = (int)ParameterDataTypeID.String,
                            ObjectMemberName = "arguments",
                            ParameterName = "Arguments",
                            Required = false,
                            InterfaceTypeID = (short)InterfaceType.TextBox
                        };
                        dataContext.TaskParameters.InsertOnSubmit(argument_parameter);
                    }

                    // Created up front so the variable is assigned on every path; it is read only
                    // in the API branch after the commit.
                    TaskParameter argument_param_method = new TaskParameter();

                    // API tasks get a required Method drop-down, an optional Authorization
                    // drop-down and an optional integer Timeout in seconds.
                    if (rcbTaskType.SelectedValue == ((int)TaskType.API).ToString())
                    {
                        // Add task parameters for API
                        argument_param_method = new TaskParameter
                        {
                            TaskID = newTaskID,
                            DataTypeID = (int)ParameterDataTypeID.String,
                            ObjectMemberName = "Method",
                            ParameterName = "Method",
                            Required = true,
                            InterfaceTypeID = (short)InterfaceType.DropDown,
                        };

                        dataContext.TaskParameters.InsertOnSubmit(argument_param_method);

                        var argument_param_other = new TaskParameter
                        {
                            TaskID = newTaskID,
                            DataTypeID = (int)ParameterDataTypeID.String,
                            ObjectMemberName = "Authorization",
                            ParameterName = "Authorization",
                            Required = false,
                            InterfaceTypeID = (short)InterfaceType.DropDown,
                        };

                        dataContext.TaskParameters.InsertOnSubmit(argument_param_other);

                        argument_param_other = new TaskParameter
                        {
                            TaskID = newTaskID,
                            DataTypeID = (int)ParameterDataTypeID.Int,
                            ObjectMemberName = "Timeout",
                            ParameterName = "Timeout (s)",
                            Required = false,
                            InterfaceTypeID = (short)InterfaceType.TextBox
                        };

                        dataContext.TaskParameters.InsertOnSubmit(argument_param_other);
                    }


                    // Commit task and parameters
                    dataContext.SubmitChanges();

                    // The pick list is written after the commit because the Method parameter's
                    // ParameterID is known only once its row is inserted.
                    if (rcbTaskType.SelectedValue == ((int)TaskType.API).ToString())
                    {
                        // Any existing pick list for the parameter is read, with an empty list as
                        // fallback, and the five HTTP verbs are appended to it.
                        List<ParameterItem> pickItems = settingsService.GetSetting(SettingSet.Parameter, argument_param_method.ParameterID,
                            SettingStructure.Parameter.Column.PickList, new List<ParameterItem>());
                        pickItems.Add(new ParameterItem { Name = "GET", Value = "GET" });
                        pickItems.Add(new ParameterItem { Name = "POST", Value = "POST" });
                        pickItems.Add(new ParameterItem { Name = "PUT", Value = "PUT" });
                        pickItems.Add(new ParameterItem { Name = "DELETE", Value = "DELETE" });
                        pickItems.Add(new ParameterItem { Name = "PATCH", Value = "PATCH" });
                        settingsService.SetSetting(SettingSet.Parameter, argument_param_method.ParameterID,
                            SettingStructure.Parameter.Column.PickList, pickItems);

                        // Reloads the stored Method row, sets its interface type to DropDown and
                        // commits.
                        var method_param = dataContext.TaskParameters.Single(m => m.ParameterID == argument_param_method.ParameterID);
                        method_param.InterfaceTypeID = (short)InterfaceType.DropDown;
                        dataContext.SubmitChanges();
                    }
                }
                else
                {
                    // In edit mode both uniqueness checks exclude the task itself, and the name
                    // check uses the category now selected, so moving a task is checked against
                    // the target category.
                    if (
                        dataContext.Tasks.Where(m => m.CategoryID == Convert.ToInt32(rcbCategory.SelectedValue) &&
                                                     m.TaskID != TaskID).Any(m => m.TaskName.Trim() == rtbTaskName.Text.Trim()))
                    {
                        lblError.Text = "Please input unique task name for the project";
                        return;
                    }
                    if (dataContext.Tasks.Where(m => m.TaskID != TaskID).Any(m => m.ContractName.Trim() == rtbContractName.Text.Trim()))
                    {
                        lblError.Text = "Please input unique contract Name for the task";
                        return;
                    }

                    // Loaded in this request's data context, so the changes below are tracked and
                    // saved by the SubmitChanges at the end of this branch.
                    Foundation.Data.Task task = dataContext.Tasks.Single(m => m.TaskID == TaskID);
                    task.TaskName = rtbTaskName.Text;
                    task.ContractName = rtbContractName.Text;
                    task.TaskDescription = rtbDescription.Text;
                    task.Pooled = cbPooled.Checked;
                    task.PoolsCount = Convert.ToInt32(rntbNumberOfPools.Text);

                    task.TaskOptionsXml = settingsService.SetOptionXML(SettingStructure.Task.Column.TaskTypeID, Convert.ToInt32(rcbTaskType.SelectedValue), task.TaskOptionsXml);

                    if (rcbTaskType.SelectedValue == ((int)TaskType.Executable).ToString())
                    {
                        task.TaskOptionsXml = settingsService.SetOptionXML(SettingStructure.Task.Column.ExecutablePath, rtbExecutablePath.Text, task.TaskOptionsXml);
                    }
                    else if (rcbTaskType.SelectedValue == ((int)TaskType.API).ToString())
                    {
                        task.TaskOptionsXml = settingsService.SetOptionXML(SettingStructure.Task.Column.ApiUrl, rtbApiUrl.Text, task.TaskOptionsXml);
                    }

                    int user_id = new UserInfo().UserID;
                    // The editing user gets a TaskUser row only if they have none for this task
                    // and are not already the owner, and then becomes the owner. For example, user
                    // 7 editing a task owned by user 3, with no row of their own, gets a row, and
                    // UserID becomes 7.
                    if (!dataContext.TaskUsers.Any(m => m.UserID == user_id && m.TaskID == TaskID) && task.UserID != user_id)
                        task.TaskUsers.Add(new TaskUser()
                        {
                            UserID = user_id,
                            TaskID = TaskID,
                            CanRun = true,
                            NotifyOnFailure = true,
                            NotifyOnSuccess = true,
                            NotifyOnStart = false
                        });
                    task.UserID = user_id;
                    task.CategoryID = Convert.ToInt32(rcbCategory.SelectedValue);

                    // As for new tasks, subject texts are stored only when custom; the flags,
                    // priority, log and footer settings are always rewritten.
                    if (cbCustomSubjects.Checked)
                    {
                        SetTaskSettings(TaskID);
                    }
                    settingsService.SetSetting(SettingSet.Task, TaskID, SettingStructure.Task.Column.CustomEmailSubjects, cbCustomSubjects.Checked);
                    settingsService.SetSetting(SettingSet.Task, TaskID, SettingStructure.Task.Column.CustomAccountSettings, cbCustomAccount.Checked);
                    settingsService.SetSetting(SettingSet.Task, TaskID, SettingStructure.Task.Column.DefaultPriorityID, Convert.ToInt32(rcbDefaultPriority.SelectedValue));
                    settingsService.SetSetting(SettingSet.Task, TaskID, SettingStructure.Task.Column.NoTaskLog, cbNoTaskLog.Checked);
                    settingsService.SetSetting(SettingSet.Task, TaskID, SettingStructure.Task.Column.EmailFooter, tbEmailFooter.Text);
                    task.TaskOptionsXml = settingsService.SetOptionXML(SettingStructure.Task.Column.MachineToRun, rtbMachineToRun.Text, task.TaskOptionsXml);

                    // An empty login or password removes the task's stored account, after which
                    // SetCustomAccount and Page_Load read the application account for this task.
                    if (rtbLogin.Text.Trim().Length > 0 && rtbPassword.Text.Trim().Length > 0)
                    {
                        RunAccountSetting accountSetting = new RunAccountSetting { Login = rtbLogin.Text.Trim(), Password = Encryption.Encrypt(rtbPassword.Text.Trim(), true), Domain = rtbDomain.Text.Trim() };
                        settingsService.SetSetting(SettingSet.Task, TaskID, SettingStructure.Task.Column.AccountSettings, accountSetting);
                    }
                    else
                    {
                        settingsService.DeleteSettingColumn(SettingSet.Task, TaskID, SettingStructure.Task.Column.AccountSettings);
                    }

                    dataContext.SubmitChanges();
                }
                lblError.Text = string.Empty;
                // The client page's CloseOnSubmit closes the dialog; btnCancel_Click registers the
                // same script under the same key.
                string script = "<script>CloseOnSubmit()</script>";
                ScriptManager.RegisterStartupScript(Page, Page.GetType(), "CloseOnSubmit", script, false);
            
           
        }

        /// <summary>
        /// Writes the three subject boxes as task settings tagged SettingKeyType.EmailSubject. It
        /// is called only when custom subjects are checked, so otherwise earlier stored subjects
        /// stay as they were.
        /// </summary>
        void SetTaskSettings(int taskID)
        {
            settingsService.SetSetting(SettingSet.Task, taskID,
                SettingStructure.Task.Column.EmailStartSubject, rtbEmailStartSubject.Text,
                SettingKeyType.EmailSubject);
            settingsService.SetSetting(SettingSet.Task, taskID,
                SettingStructure.Task.Column.EmailSuccessSubject, rtbEmailSuccessSubject.Text,
                SettingKeyType.EmailSubject);
            settingsService.SetSetting(SettingSet.Task, taskID,
                SettingStructure.Task.Column.EmailFailureSubject, rtbEmailFailureSubject.Text,
                SettingKeyType.EmailSubject);
        }

        /// <summary>
        /// Closes the dialog without saving; anything typed is dropped.
        /// </summary>
        protected void btnCancel_Click(object sender, EventArgs e)
        {
            lblError.Text = string.Empty;
            string script = "<script>CloseOnSubmit()</script>";
            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "CloseOnSubmit", script, false);
        }

        /// <summary>
        /// Posts back only to toggle the pool count box; btnSubmit_Click still reads the count text
        /// whether or not the box is enabled.
        /// </summary>
        protected void cbPooled_CheckedChanged(object sender, EventArgs e)
        {
            rntbNumberOfPools.Enabled = cbPooled.Checked;
        }


        protected void cbCustomSubjects_CheckedChanged(object sender, EventArgs e)
        {
            SetCustomSubjects(cbCustomSubjects.Checked);
        }

        protected void cbCustomAccount_CheckedChanged(object sender, EventArgs e)
        {
            SetCustomAccount(cbCustomAccount.Checked);
        }

        /// <summary>
        /// Shows exactly one type-specific pair of fields: executable path for Executable, API URL
        /// for API, and contract name for any other type.
        /// </summary>
        void TypeOfTaskControlsVisible()
        {
            if (rcbTaskType.SelectedValue == ((int)TaskType.Executable).ToString())
            {
                lbContractName.Visible = false;
                rtbContractName.Visible = false;
                lbApiUrl.Visible = false;
                rtbApiUrl.Visible = false;
                lbExecutablePath.Visible = true;
                rtbExecutablePath.Visible = true;
            }
            else if (rcbTaskType.SelectedValue == ((int)TaskType.API).ToString())
            {
                lbContractName.Visible = false;
                rtbContractName.Visible = false;
                lbExecutablePath.Visible = false;
                rtbExecutablePath.Visible = false;
                lbApiUrl.Visible = true;
                rtbApiUrl.Visible = true;
            }
            else
            {
                lbApiUrl.Visible = false;
                rtbApiUrl.Visible = false;
                lbExecutablePath.Visible = false;
                rtbExecutablePath.Visible = false;
                lbContractName.Visible = true;
                rtbContractName.Visible = true;
            }
        }

        /// <summary>
        /// Parsed from the task_id query value on every access. A missing value gives -1, which
        /// means a new task, and '42' gives 42. An unparsable value gives 0, since int.TryParse
        /// writes 0 when it fails.
        /// </summary>
        int TaskID
        {
            get
            {
                int _task_id = -1;
                if (Request.QueryString["task_id"] != null) int.TryParse(Request.QueryString["task_id"], out _task_id);
                return _task_id;
            }
        }

        bool NewTask
        {
            get { return TaskID == -1; }
        }

        /// <summary>
        /// Parsed from the CategoryID query value on every access; a missing or unparsable value
        /// gives -1. Only the new-task path uses it, as the target category.
        /// </summary>
        int CategoryID
        {
            get
            {
                if (Request.QueryString["CategoryID"] != null)
                {
                    int _category_id = -1;
                    if (int.TryParse(Request.QueryString["CategoryID"], out _category_id))
                    {
                        return _category_id;
                    }
                    else
                    {
                        return -1;
                    }
                }
                return -1;
            }
        }

        /// <summary>
        /// Only changes which fields are shown; the selected type is read again when saving.
        /// </summary>
        protected void rcbTaskType_SelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            lblError.Text = string.Empty;
            TypeOfTaskControlsVisible();
        }
    }
}
