/*
 * Edits the timing of one scheduled task in a web form. On the first load it reads the schedule
 * picked by the query string into the Telerik pickers and lists. On save it checks the inputs,
 * then either links a new Schedule to the task through a TaskSchedule or updates the existing row
 * in place, and commits through one data context. The ScheduleTaskID and ScheduleID query values
 * drive both paths, with -1 meaning absent or not a number. The change handlers and FillSchedule
 * share the same show/enable helpers, so a loaded form and an edited form follow the same rules,
 * and save or cancel ends by registering the CloseOnSubmit startup script.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Telerik.Web.UI;
using Automation.Foundation;
using Automation.Foundation.Data;
using Automation.Interface.App;

namespace Automation.Interface.UserControls.New
{
    public partial class TriggerDetails : System.Web.UI.UserControl
    {
        #region VARIABLES
        /// <summary>
        /// Schedule type ids are compared with ScheduleTypeID and with the values of
        /// rcbScheduleType. Any id other than these three falls to the default branch of
        /// SetScheduleTypeControls and changes no control.
        /// </summary>
        private const byte SCHEDULE_TYPE_DAILY = 1;
        private const byte SCHEDULE_TYPE_WEEKLY = 2;
        private const byte SCHEDULE_TYPE_MONTHLY = 3;

        /// <summary>
        /// There is one data context per control instance, so entities loaded or added in
        /// btnSchedule_Click are tracked and written by the single SubmitChanges at its end.
        /// </summary>
        private AutomationDataContext dataContext = new AutomationDataContext(ConnString.Automation);
        private SettingsService settings = new SettingsService();
        private Support support = new Support();
        /// <summary>
        /// Reads ScheduleTaskID from the query string. A missing key and text that Int32.TryParse
        /// rejects (for example "abc", or a number above Int32.MaxValue) both give -1, and
        /// Page_Load then ends the response.
        /// </summary>
        private int ScheduleTaskID
        {
            get
            {
                if (Request.QueryString["ScheduleTaskID"] != null)
                {
                    int scheduleTaskID;
                    if (Int32.TryParse(Request.QueryString["ScheduleTaskID"], out scheduleTaskID))
                    {
                        return scheduleTaskID;
                    }
                    else
                    {
                        return -1;
                    }
                }
                else
                {
                    return -1;
                }
            }
        }
        /// <summary>
        /// Parsed the same way as ScheduleTaskID. Here -1 is not an error: FillSchedule finds no
        /// row and keeps the defaults, and btnSchedule_Click creates a new schedule.
        /// </summary>
        private int ScheduleID
        {
            get
            {
                if (Request.QueryString["ScheduleID"] != null)
                {
                    int scheduleID;
                    if (Int32.TryParse(Request.QueryString["ScheduleID"], out scheduleID))
                    {
                        return scheduleID;
                    }
                    else
                    {
                        return -1;
                    }
                }
                else
                {
                    return -1;
                }
            }
        }
        #endregion

        #region OTHER METHODS

        /// <summary>
        /// Response.End stops the request when there is no usable task id. On postbacks the
        /// controls keep their posted state, so FillSchedule runs only on the first request and
        /// does not overwrite the user's edits.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (ScheduleTaskID != -1)
            {
                if (!IsPostBack)
                {
                    this.FillSchedule();
                }
            }
            else
            {
                Response.End();
            }
        }

        private void FillSchedule()
        {
            // InitSchedule must run first so the combo boxes have their items bound before
            // SelectedValue is set, and so that a new schedule starts with default dates and
            // times.
            InitSchedule();
            var schedule = dataContext.Schedules.Where(m => m.ScheduleID == ScheduleID).FirstOrDefault();
            if (schedule != null)    /// If no schedule has been defined before, then the schedule is null
            {
                if (ScheduleID != -1)
                {

                    cbRecurring.Checked = schedule.Recurring;
                    ShowRecurring(schedule.Recurring);

                    if (schedule.Recurring)
                    {

                        rdpStartDate.SelectedDate = schedule.StartDate;

                        if (schedule.HasEndDate)
                        {
                            rdpEndDate.SelectedDate = schedule.EndDate;
                        }

                        // bool.ToString gives "True" or "False", and lowercasing yields "true" or
                        // "false". Convert.ToBoolean in the save and change handlers parses either
                        // case back.
                        rblHasEndDate.SelectedValue = schedule.HasEndDate.ToString().ToLower();
                        HasEndDate(schedule.HasEndDate);

                        // This is called before the time values are set, so the enabled state
                        // matches the saved mode: once-a-day enables only the single time picker,
                        // and otherwise the interval, unit and window pickers.
                        this.EnableOccuranceOnceAday(schedule.OccursOnceADay);

                        rblOccursOnceADay.SelectedValue = schedule.OccursOnceADay.ToString().ToLower();
                        if (schedule.OccursOnceADay)
                        {
                            rdpOccursOnceTime.SelectedDate = schedule.OccursOnceTime;
                        }
                        else
                        {
                            rntbOccursEvery.Value = schedule.OccursEveryNumber;
                            rcbTimeType.SelectedValue = schedule.OccursEveryTimeTypeID.ToString();
                            // The time pickers carry only a time of day on the picker's MinDate
                            // date. A stored StartingAt of any date at 14:30 becomes MinDate's
                            // date at 14:30.
                            rdpStartingAt.SelectedDate = rdpStartingAt.MinDate.Date + schedule.StartingAt.TimeOfDay;
                            rdpEndingAt.SelectedDate = rdpEndingAt.MinDate.Date + schedule.EndingAt.TimeOfDay;
                        }

                        // SetScheduleTypeControls resets RecursEvery, DayOfMonth and the monthly
                        // selections to their defaults. It has to run before the lines below copy
                        // in the saved values, or those values would be overwritten with 1 and the
                        // first items.
                        this.SetScheduleTypeControls(schedule.ScheduleTypeID);

                        // For monthly schedules, TheDay decides whether the day-of-month box or
                        // the order and type combos show. This runs after SetScheduleTypeControls,
                        // which hides the combos for monthly.
                        if (schedule.ScheduleTypeID == SCHEDULE_TYPE_MONTHLY)
                        {
                            this.SetTheDayControls(schedule.TheDay);
                        }

                        rcbScheduleType.SelectedValue = schedule.ScheduleTypeID.ToString();

                        rntbRecursEvery.Value = schedule.RecursEvery;
                        rntbDayOfMonth.Value = schedule.DayOfMonth;
                        rblTheDay.SelectedValue = schedule.TheDay.ToString().ToLower();
                        rcbDayOrder.SelectedValue = schedule.DayOrderID.ToString();
                        rcbDayType.SelectedValue = schedule.DayTypeID.ToString();

                        cbMonday.Checked = schedule.Monday;
                        cbTuesday.Checked = schedule.Tuesday;
                        cbWednesday.Checked = schedule.Wednesday;
                        cbThursday.Checked = schedule.Thursday;
                        cbFriday.Checked = schedule.Friday;
                        cbSaturday.Checked = schedule.Saturday;
                        cbSunday.Checked = schedule.Sunday;
                    }
                    else
                    {
                        rdpOneTimeDate.SelectedDate = schedule.OnetimeAccuranceDatetime;
                        rdpOneTimeTime.SelectedDate = rdpOneTimeTime.MinDate.Date + schedule.OnetimeAccuranceDatetime.Value.TimeOfDay;
                    }
                }
            }
        }

        /// <summary>
        /// Binds the four lookup lists and gives every picker a default: the one-time pickers and
        /// the start date get the current time, the end date gets 30 days later, and the daily
        /// window runs from midnight to 23:59 on the picker's MinDate date.
        /// </summary>
        private void InitSchedule()
        {
            rcbScheduleType.DataSource = Lookups.ScheduleTypes;
            rcbTimeType.DataSource = Lookups.ScheduleTimeTypes;
            rcbScheduleType.DataBind();
            rcbTimeType.DataBind();

            rdpOneTimeDate.SelectedDate = DateTime.Now;
            rdpOneTimeTime.SelectedDate = DateTime.Now;
            rdpStartingAt.SelectedDate = rdpStartingAt.MinDate.Date;
            // AddHours(24).AddMinutes(-1) from midnight gives 23:59 on the same date, the latest
            // minute before the next day.
            rdpEndingAt.SelectedDate = rdpStartingAt.MinDate.Date.AddHours(24).AddMinutes(-1);
            rdpOccursOnceTime.SelectedDate = rdpStartingAt.MinDate.Date;

            rdpStartDate.SelectedDate = DateTime.Now;
            rdpEndDate.SelectedDate = DateTime.Now.AddDays(30);

            rcbDayOrder.DataSource = Lookups.ScheduleDayOrders;
            rcbDayType.DataSource = Lookups.ScheduleDayTypes;
            rcbDayOrder.DataBind();
            rcbDayType.DataBind();
        }

        /// <summary>
        /// Checks only the panel that is in use, then copies the form onto a Schedule and saves it.
        /// An empty required picker makes it return with no message, and only order errors set
        /// lblRecurringError or lblOneTimeError, which are cleared first so an old message does not
        /// stay after the user corrects it.
        /// </summary>
        protected void btnSchedule_Click(object sender, EventArgs e)
        {

            lblRecurringError.Text = String.Empty;
            lblOneTimeError.Text = String.Empty;

            if (cbRecurring.Checked)
            {

                // Both dates are required here even when rblHasEndDate is false. The start/end
                // order check below applies only when an end date is chosen.
                if (!rdpStartDate.SelectedDate.HasValue || !rdpEndDate.SelectedDate.HasValue)
                {
                    return;
                }
                else
                {

                    if (Convert.ToBoolean(rblHasEndDate.SelectedValue))
                    {
                        // Only the date parts are compared, so a start and end on the same day
                        // pass.
                        if (rdpStartDate.SelectedDate.Value.Date > rdpEndDate.SelectedDate.Value.Date)
                        {
                            lblRecurringError.Text = "Start date must be less that the end date";
                            return;
                        }
                    }

                    if (Convert.ToBoolean(rblOccursOnceADay.SelectedValue))
                    {
                        if (!rdpOccursOnceTime.SelectedDate.HasValue)
                        {
                            return;
                        }
                    }
                    else
                    {
                        if (!rdpStartingAt.SelectedDate.HasValue || !rdpEndingAt.SelectedDate.HasValue)
                        {
                            return;
                        }
                        else
                        {
                            // Times of day are compared because the time pickers share the MinDate
                            // date. Equal times pass, e.g. starting and ending at 09:00.
                            if (rdpStartingAt.SelectedDate.Value.TimeOfDay > rdpEndingAt.SelectedDate.Value.TimeOfDay)
                            {
                                lblRecurringError.Text = "Starting time must be less that the ending time";
                                return;
                            }
                        }
                    }
                }
            }
            else
            {
                if (!rdpOneTimeDate.SelectedDate.HasValue || !rdpOneTimeTime.SelectedDate.HasValue)
                {
                    return;
                }
                else
                {

                    // The date picker's date is joined with the time picker's time of day and
                    // compared with the server's local DateTime.Now. Today's date with a time one
                    // minute ago is rejected.
                    if (rdpOneTimeDate.SelectedDate.Value.Date + rdpOneTimeTime.SelectedDate.Value.TimeOfDay < DateTime.Now)
                    {
                        lblOneTimeError.Text = "DateTime must be greater than the current DateTime";
                        return;
                    }
                }
            }


            /// Determine if the schedule being saved must be a new one, or of an existing one
            Foundation.Data.Schedule resultSchedule;
            // A schedule that no longer exists is saved as a new one, as the form shows it.
            if (ScheduleID == -1 || !dataContext.Schedules.Any(m => m.ScheduleID == ScheduleID))
            {

                /// Create the new schedule and save it
                var scheduleTask = dataContext.ScheduleTasks.Where(m => m.ScheduleTaskID == ScheduleTaskID).FirstOrDefault();
                // The new Schedule is wrapped in a TaskSchedule and added to the task's
                // TaskSchedules collection, so SubmitChanges inserts both the link and the
                // schedule for the task found by ScheduleTaskID.
                var taskSchedule = new TaskSchedule()
                {
                    Schedule = new Foundation.Data.Schedule() { Created = DateTime.Now, Updated = DateTime.Now }
                };
                scheduleTask.TaskSchedules.Add(taskSchedule);

                taskSchedule.Schedule.Recurring = cbRecurring.Checked;
                if (!cbRecurring.Checked)
                {
                    taskSchedule.Schedule.OnetimeAccuranceDatetime = rdpOneTimeDate.SelectedDate.Value.Date + rdpOneTimeTime.SelectedDate.Value.TimeOfDay;
                }

                // In this branch the type, day and time fields are written for one-time schedules
                // too, taking whatever values the hidden recurring controls hold, such as the
                // defaults from InitSchedule.
                byte scheduleType = Convert.ToByte(rcbScheduleType.SelectedValue);
                taskSchedule.Schedule.ScheduleTypeID = scheduleType;

                taskSchedule.Schedule.OnetimeAccuranceDatetime = rdpOneTimeDate.SelectedDate.Value.Date + rdpOneTimeTime.SelectedDate.Value.TimeOfDay;

                // Convert.ToByte on the numeric box's value rounds fractions to the nearest
                // integer, turns null into 0, and throws OverflowException outside 0 to 255. The
                // same holds for the other byte conversions of numeric inputs.
                taskSchedule.Schedule.DayOfMonth = Convert.ToByte(rntbDayOfMonth.Value);
                taskSchedule.Schedule.RecursEvery = Convert.ToInt32(rntbRecursEvery.Value);
                taskSchedule.Schedule.TheDay = Convert.ToBoolean(rblTheDay.SelectedValue);
                taskSchedule.Schedule.DayOrderID = Convert.ToByte(rcbDayOrder.SelectedValue);
                taskSchedule.Schedule.DayTypeID = Convert.ToByte(rcbDayType.SelectedValue);

                // Weekday flags are written only for weekly schedules. Other types keep the
                // entity's default flags on insert, or their stored flags on update.
                if (scheduleType == SCHEDULE_TYPE_WEEKLY)
                {
                    taskSchedule.Schedule.Monday = cbMonday.Checked;
                    taskSchedule.Schedule.Tuesday = cbTuesday.Checked;
                    taskSchedule.Schedule.Wednesday = cbWednesday.Checked;
                    taskSchedule.Schedule.Thursday = cbThursday.Checked;
                    taskSchedule.Schedule.Friday = cbFriday.Checked;
                    taskSchedule.Schedule.Saturday = cbSaturday.Checked;
                    taskSchedule.Schedule.Sunday = cbSunday.Checked;
                }

                taskSchedule.Schedule.OccursOnceADay = Convert.ToBoolean(rblOccursOnceADay.SelectedValue);
                taskSchedule.Schedule.OccursOnceTime = rdpOccursOnceTime.SelectedDate.Value;
                taskSchedule.Schedule.OccursEveryNumber = Convert.ToInt32(rntbOccursEvery.Value);
                taskSchedule.Schedule.OccursEveryTimeTypeID = Convert.ToByte(rcbTimeType.SelectedValue);
                // StartingAt and EndingAt store the pickers' whole DateTime, whose date part is
                // the picker's MinDate date. FillSchedule reads back only TimeOfDay.
                taskSchedule.Schedule.StartingAt = rdpStartingAt.SelectedDate.Value;
                taskSchedule.Schedule.EndingAt = rdpEndingAt.SelectedDate.Value;
                taskSchedule.Schedule.HasEndDate = Convert.ToBoolean(rblHasEndDate.SelectedValue);
                taskSchedule.Schedule.StartDate = rdpStartDate.SelectedDate;
                taskSchedule.Schedule.EndDate = rdpEndDate.SelectedDate;

                taskSchedule.Schedule.Created = DateTime.Now;

                resultSchedule = taskSchedule.Schedule;
            }
            else
            {
                /// Get the schedule
                resultSchedule = dataContext.Schedules.Where(m => m.ScheduleID == ScheduleID).FirstOrDefault();
                // The tracked entity is changed in place. Created is left as stored and Updated is
                // refreshed, and SubmitChanges writes only these changes.
                resultSchedule.Recurring = cbRecurring.Checked;
                resultSchedule.Updated = DateTime.Now;

                // Updating a one-time schedule changes only the occurrence datetime. The recurring
                // fields keep their stored values, so switching the row back to recurring shows
                // them again.
                if (!cbRecurring.Checked)
                {
                    resultSchedule.OnetimeAccuranceDatetime = rdpOneTimeDate.SelectedDate.Value.Date + rdpOneTimeTime.SelectedDate.Value.TimeOfDay;
                }
                else
                {
                    byte scheduleType = Convert.ToByte(rcbScheduleType.SelectedValue);
                    resultSchedule.ScheduleTypeID = scheduleType;

                    resultSchedule.OnetimeAccuranceDatetime = rdpOneTimeDate.SelectedDate.Value.Date + rdpOneTimeTime.SelectedDate.Value.TimeOfDay;

                    resultSchedule.DayOfMonth = Convert.ToByte(rntbDayOfMonth.Value);
                    resultSchedule.RecursEvery = Convert.ToInt32(rntbRecursEvery.Value);
                    resultSchedule.TheDay = Convert.ToBoolean(rblTheDay.SelectedValue);
                    resultSchedule.DayOrderID = Convert.ToByte(rcbDayOrder.SelectedValue);
                    resultSchedule.DayTypeID = Convert.ToByte(rcbDayType.SelectedValue);

                    if (scheduleType == SCHEDULE_TYPE_WEEKLY)
                    {
                        resultSchedule.Monday = cbMonday.Checked;
                        resultSchedule.Tuesday = cbTuesday.Checked;
                        resultSchedule.Wednesday = cbWednesday.Checked;
                        resultSchedule.Thursday = cbThursday.Checked;
                        resultSchedule.Friday = cbFriday.Checked;
                        resultSchedule.Saturday = cbSaturday.Checked;
                        resultSchedule.Sunday = cbSunday.Checked;
                    }

                    resultSchedule.OccursOnceADay = Convert.ToBoolean(rblOccursOnceADay.SelectedValue);
                    resultSchedule.OccursOnceTime = rdpOccursOnceTime.SelectedDate.Value;
                    resultSchedule.OccursEveryNumber = Convert.ToInt32(rntbOccursEvery.Value);
                    resultSchedule.OccursEveryTimeTypeID = Convert.ToByte(rcbTimeType.SelectedValue);
                    resultSchedule.StartingAt = rdpStartingAt.SelectedDate.Value;
                    resultSchedule.EndingAt = rdpEndingAt.SelectedDate.Value;
                    resultSchedule.HasEndDate = Convert.ToBoolean(rblHasEndDate.SelectedValue);
                    resultSchedule.StartDate = rdpStartDate.SelectedDate;
                    resultSchedule.EndDate = rdpEndDate.SelectedDate;
                }
            }
            // SetupScheduleName gets the filled schedule before SubmitChanges, so anything it sets
            // on the entity is saved in the same commit.
            support.SetupScheduleName(resultSchedule);
            dataContext.SubmitChanges();

            // The script calls a client-side CloseOnSubmit function that the hosting page must
            // define. The last argument is false because the string already has its own script
            // tags, and the key plus page type keep duplicate registrations within one request to
            // a single output.
            string script = "<script>CloseOnSubmit()</script>";
            System.Web.UI.ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "CloseOnSubmit", script, false);


        }

        /// <summary>
        /// Cancel skips checking and saving and only emits the same close script, so no edits reach
        /// the data context.
        /// </summary>
        protected void btnCancel_Click(object sender, EventArgs e)
        {
            string script = "<script>CloseOnSubmit()</script>";
            System.Web.UI.ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "CloseOnSubmit", script, false);
        }

        private void ShowRecurring(bool show)
        {
            rapOneTime.Visible = !show;
            rapRecurring.Visible = show;
        }

        /// <summary>
        /// Switches between the two daily-frequency modes. true enables only the once-a-day time,
        /// and false enables the every-N interval, its unit and the start/end window.
        /// </summary>
        private void EnableOccuranceOnceAday(bool enable)
        {
            rdpOccursOnceTime.Enabled = enable;
            rdpStartingAt.Enabled = !enable;
            rdpEndingAt.Enabled = !enable;
            rcbTimeType.Enabled = !enable;
            rntbOccursEvery.Enabled = !enable;
        }

        private void HasEndDate(bool has)
        {
            rdpEndDate.Enabled = has;
        }

        /// <summary>
        /// Adapts the recurrence row to the schedule type. Daily and weekly show "Recurs every N
        /// day(s)/week(s)", weekly also shows the seven day boxes, and monthly shows a day of month
        /// followed by "of every N month(s)". Each known type resets the interval to 1, and monthly
        /// also resets the day fields to the first item and day 1.
        /// </summary>
        private void SetScheduleTypeControls(byte scheduleTypeID)
        {
            switch (scheduleTypeID)
            {
                case SCHEDULE_TYPE_DAILY:
                    rntbRecursEvery.Value = 1;
                    lblRecursEveryPretext.Text = "Recurs every:";
                    lblRecursEveryPretext.Visible = true;
                    rntbDayOfMonth.Visible = false;
                    lblRecursEveryMidText.Visible = false;
                    lblRecursEveryPostText.Text = "day(s)";
                    cbMonday.Visible = false;
                    cbTuesday.Visible = false;
                    cbWednesday.Visible = false;
                    cbThursday.Visible = false;
                    cbFriday.Visible = false;
                    cbSaturday.Visible = false;
                    cbSunday.Visible = false;
                    rblTheDay.Visible = false;
                    rcbDayOrder.Visible = false;
                    rcbDayType.Visible = false;
                    break;
                case SCHEDULE_TYPE_WEEKLY:
                    rntbRecursEvery.Value = 1;
                    lblRecursEveryPretext.Text = "Recurs every:";
                    lblRecursEveryPretext.Visible = true;
                    rntbDayOfMonth.Visible = false;
                    lblRecursEveryMidText.Visible = false;
                    lblRecursEveryPostText.Text = "week(s)";
                    cbMonday.Visible = true;
                    cbTuesday.Visible = true;
                    cbWednesday.Visible = true;
                    cbThursday.Visible = true;
                    cbFriday.Visible = true;
                    cbSaturday.Visible = true;
                    cbSunday.Visible = true;
                    rblTheDay.Visible = false;
                    rcbDayOrder.Visible = false;
                    rcbDayType.Visible = false;
                    break;
                case SCHEDULE_TYPE_MONTHLY:
                    rntbRecursEvery.Value = 1;
                    rblTheDay.SelectedIndex = 0;
                    rcbDayOrder.SelectedIndex = 0;
                    rcbDayType.SelectedIndex = 0;
                    lblRecursEveryPretext.Visible = false;
                    rntbDayOfMonth.Visible = true;
                    rntbDayOfMonth.Value = 1;
                    lblRecursEveryMidText.Visible = true;
                    // The &nbsp; entities keep the words spaced and on one line in the label's
                    // HTML output.
                    lblRecursEveryMidText.Text = "&nbsp;of&nbsp;every&nbsp;";
                    lblRecursEveryPostText.Text = "month(s)";
                    cbMonday.Visible = false;
                    cbTuesday.Visible = false;
                    cbWednesday.Visible = false;
                    cbThursday.Visible = false;
                    cbFriday.Visible = false;
                    cbSaturday.Visible = false;
                    cbSunday.Visible = false;
                    rblTheDay.Visible = true;
                    rcbDayOrder.Visible = false;
                    rcbDayType.Visible = false;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// true shows the day order and day type combos in place of the numeric day of month, and
        /// false does the reverse.
        /// </summary>
        private void SetTheDayControls(bool theDay)
        {
            rntbDayOfMonth.Visible = !theDay;
            rcbDayOrder.Visible = theDay;
            rcbDayType.Visible = theDay;
        }

        #endregion

        #region EVENTS
        /// <summary>
        /// The handlers below only change which controls are shown or enabled, based on the value
        /// just posted. Nothing is written to the data context until btnSchedule_Click.
        /// </summary>
        protected void cbRecurring_CheckedChanged(object sender, EventArgs e)
        {
            ShowRecurring(cbRecurring.Checked);
        }

        protected void rblOccursOnceADay_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.EnableOccuranceOnceAday(Convert.ToBoolean(rblOccursOnceADay.SelectedValue));
        }

        protected void rblHasEndDate_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.HasEndDate(Convert.ToBoolean(rblHasEndDate.SelectedValue));
        }

        /// <summary>
        /// e.Value is the newly selected item's value. Convert.ToByte throws on text that is not a
        /// number or lies outside 0 to 255.
        /// </summary>
        protected void rcbScheduleType_SelectedIndexChanged(object sender, Telerik.Web.UI.RadComboBoxSelectedIndexChangedEventArgs e)
        {
            this.SetScheduleTypeControls(Convert.ToByte(e.Value));
        }

        protected void rblTheDay_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.SetTheDayControls(Convert.ToBoolean(rblTheDay.SelectedValue));
        }
        #endregion
    }
}
