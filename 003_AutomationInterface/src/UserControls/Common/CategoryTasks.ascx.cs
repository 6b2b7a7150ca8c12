/*
 * A pair of linked drop-downs lets the user pick a task category and then a task from it, showing
 * each one's description in a tooltip. The lists are filtered by the user's roles and task links.
 * The chosen task is saved as a per-user setting under a key built from the page title. OnInit
 * runs the access check, then fills categories, restores the saved task's category, fills tasks
 * and reselects the saved task. Page_Load then fills the descriptions. Selection handlers save the
 * new choice, rebind as needed and raise TaskChanged.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Telerik.Web.UI;
using System.Data.SqlClient;
using Automation.Foundation.Data;
using Automation.Foundation;

namespace Automation.Interface.UserControls.Common
{
    public partial class CategoryTasks : System.Web.UI.UserControl
    {
        /// <summary>
        /// One data context per control instance, shared by every query here.
        /// </summary>
        private AutomationDataContext dataContext = new AutomationDataContext(ConnString.Automation);
        /// <summary>
        /// Replaced in OnInit by the result of AccessException.Check; all role and UserID filters
        /// read that result.
        /// </summary>
        private UserInfo userInfo = new UserInfo();
        SettingsService settingsService = new SettingsService();
        /// <summary>
        /// Setting key; for a page titled "Run Jobs" it is "RunJobsTaskId", so pages with the same
        /// title share one remembered task.
        /// </summary>
        private string PageTaskUID { get; set; }
        /// <summary>
        /// Set in OnInit from the request path; when true, non-admin users also see tasks they are
        /// linked to without CanRun.
        /// </summary>
        public bool ShowAllTasks { get; set; }

        /// <summary>
        /// Raised after either combo changes and the new task has been saved, with the combo's own
        /// event args.
        /// </summary>
        public event EventHandler TaskChanged;

        protected override void OnInit(System.EventArgs e)
        {
            // Matches any lower-cased request path containing the history log page path.
            ShowAllTasks = this.Page.Request.Path.ToLower().Contains("pages/history/log.aspx");
            PageTaskUID = this.Page.Title.Replace(" ", String.Empty) + "TaskId";

            base.OnInit(e);

            // Must run before FillCategories, whose filters depend on the user's roles and UserID.
            userInfo = AccessException.Check();

            if (!Page.IsPostBack)
            {
                FillCategories();

                // Only a positive saved ID triggers the lookup below.
                int selected_task_id = settingsService.GetSetting<int>(
                    SettingSet.User, userInfo.UserID, PageTaskUID);

                if (selected_task_id > 0)
                {
                    var selected_task = (from m in dataContext.Tasks
                                         where m.TaskID == selected_task_id
                                         select m);
                    // The saved task may no longer exist; Any guards Single from an empty result.
                    if (selected_task.Any())
                    {
                        var CategoryID = selected_task.Single().CategoryID.ToString();
                        // The saved task's category is selected only if the user's filtered list
                        // contains it.
                        if (rcbCategory.Items.Any(m => m.Value == CategoryID))
                        {
                            rcbCategory.SelectedValue = CategoryID;
                        }
                    }
                }

                // Runs after the category selection so the task list belongs to that category.
                FillTasks();

                var task_id = selected_task_id.ToString();
                // If the saved task is not in the rebound list, the combo keeps its bound default.
                if (rcbTask.Items.Any(m => m.Value == task_id))
                {
                    rcbTask.SelectedValue = task_id;
                }
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                // FillCategoryDescription also calls FillTaskDescription when a category is
                // selected, so this second call matters only when no category is.
                FillCategoryDescription();
                FillTaskDescription();
            }
        }

        private void FillTasks()
        {
            int categoryID = -1;
            // Parsing fails when the category combo is empty, leaving the task combo unbound.
            if (Int32.TryParse(rcbCategory.SelectedValue, out categoryID))
            {
                // Developers and Admins see every task in the category; the filters here
                // match FillCategories so the two lists agree.
                var tasks = 
                    (!userInfo.IsInRole(RoleID.Developer) && !userInfo.IsInRole(RoleID.Admin)) 
                        ? 
                        ( ShowAllTasks 
                            ? 
                            (from m in dataContext.Tasks
                            where m.CategoryID == categoryID  
                            && m.TaskUsers.Any(a => a.TaskID == m.TaskID && a.UserID == userInfo.UserID)
                            orderby m.TaskID
                            select m) 

                             :
                            (from m in dataContext.Tasks
                                where m.CategoryID == categoryID
                                && m.TaskUsers.Any(a => a.TaskID == m.TaskID && a.UserID == userInfo.UserID && a.CanRun)
                                orderby m.TaskID
                                select m) )
                        : (from m in dataContext.Tasks
                             where m.CategoryID == categoryID
                             orderby m.TaskID
                             select m);
                
                // The query is deferred and runs when DataBind enumerates it.
                rcbTask.DataSource = tasks;
                rcbTask.DataBind();                
            }
        }

        private void FillCategories()
        {
            // Other users see only categories holding at least one task linked to them, linked
            // with CanRun unless ShowAllTasks is set.
            if (!userInfo.IsInRole(RoleID.Developer) && !userInfo.IsInRole(RoleID.Admin))
            {
                rcbCategory.DataSource = 
                    ShowAllTasks ?
                    (from m in dataContext.TaskCategories
                    where m.Tasks.Any(a => a.TaskUsers.Any(b => a.TaskID == b.TaskID && b.UserID == userInfo.UserID))
                    orderby m.CategoryName
                    select m) :
                    (from m in dataContext.TaskCategories
                        where m.Tasks.Any(a => a.TaskUsers.Any(b => a.TaskID == b.TaskID && b.UserID == userInfo.UserID && b.CanRun))
                        orderby m.CategoryName
                        select m);
            }
            else
            {
                rcbCategory.DataSource = (from m in dataContext.TaskCategories
                                          orderby m.CategoryName
                                          select m);
            }

            rcbCategory.DataBind();
        }

        private void FillCategoryDescription()
        {
            // An empty value means no category is selected, so the icon is hidden and no query
            // runs.
            if (rcbCategory.SelectedValue.Length == 0)
            {
                ImageCategoryInfo.Visible = false;
            }
            else
            {
                // Single expects exactly one category row for the selected ID.
                var categoryDescription =
                    (from m in dataContext.TaskCategories
                     where m.CategoryID == Convert.ToInt32(rcbCategory.SelectedValue)
                     select m.CategoryDescription).Single();

                // A null or whitespace-only description hides the icon but still gives the tooltip
                // placeholder text.
                if (categoryDescription == null || categoryDescription.Trim().Length == 0)
                {
                    ImageCategoryInfo.Visible = false;
                    rttCategory.Text = "No description";
                }
                else
                {
                    ImageCategoryInfo.Visible = true;
                    rttCategory.Text = categoryDescription;
                }

                // The task list may have been rebound for a new category, so its description is
                // refreshed too.
                FillTaskDescription();
            }
        }

        private void FillTaskDescription()
        {
            if (rcbTask.SelectedValue.Length == 0)
            {
                ImageTaskInfo.Visible = false;
            }
            else
            {
                var taskDescription =
                    (from m in dataContext.Tasks
                     where m.TaskID == Convert.ToInt32(rcbTask.SelectedValue)
                     select m.TaskDescription).Single();

                if (taskDescription == null || taskDescription.Trim().Length == 0)
                {
                    ImageTaskInfo.Visible = false;
                    rttTask.Text = "No description";
                }
                else
                {
                    ImageTaskInfo.Visible = true;
                    rttTask.Text = taskDescription;
                }
            }
        }

        /// <summary>
        /// Returns -1 when no task is selected or its value is not an integer; subscribers to
        /// TaskChanged read the current task here.
        /// </summary>
        public int TaskID
        {
            get
            {
                int taskID = -1;
                if (Int32.TryParse(this.rcbTask.SelectedValue, out taskID))
                {
                    return taskID;
                }
                else
                {
                    return -1;
                }
            }
        }

        protected void rcbCategory_SelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            var categoryID = Convert.ToInt32(rcbCategory.SelectedValue);

            // The first task by TaskID, filtered by the same access rules as FillTasks, is what
            // gets remembered for the new category; a category with no visible task remembers 0,
            // nothing.
            int taskID = 
                (!userInfo.IsInRole(RoleID.Developer) && !userInfo.IsInRole(RoleID.Admin))
                ? 
                        (
                        ShowAllTasks
                            ?
                            (from m in dataContext.Tasks
                             where m.CategoryID == categoryID
                             && m.TaskUsers.Any(a => a.TaskID == m.TaskID && a.UserID == userInfo.UserID)
                             orderby m.TaskID
                             select m.TaskID).FirstOrDefault()
            
                             :
                            (from m in dataContext.Tasks
                                where m.CategoryID == categoryID
                                && m.TaskUsers.Any(a => a.TaskID == m.TaskID && a.UserID == userInfo.UserID && a.CanRun)
                                orderby m.TaskID
                                select m.TaskID).FirstOrDefault()
                        )                  
                : (from m in dataContext.Tasks
                    where m.CategoryID == categoryID
                    orderby m.TaskID
                    select m.TaskID).FirstOrDefault();
            

            // Uses the same filter and TaskID order as FillTasks, so the saved ID is the task that
            // heads the rebound list.
            settingsService.SetSetting(
                SettingSet.User, userInfo.UserID, PageTaskUID, taskID);

            // Rebinding must follow the category change so the task combo matches it.
            FillTasks();
            // Also refreshes the task description through FillTaskDescription.
            FillCategoryDescription();

            OnTaskChanged(e);
        }

        protected void rcbTask_SelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            FillTaskDescription();

            // Each task selection overwrites the remembered task for this page key.
            settingsService.SetSetting(
                SettingSet.User, userInfo.UserID, PageTaskUID,
                Convert.ToInt32(rcbTask.SelectedValue));

            OnTaskChanged(e);
        }

        protected void OnTaskChanged(RadComboBoxSelectedIndexChangedEventArgs e)
        {
            // The null check skips raising when nothing has subscribed.
            if (TaskChanged != null)
            {
                TaskChanged(this, e);
            }
        }
    }
}
