namespace Automation.Interface.UserControls.New
{
    public partial class TriggerDetails
    {
        protected global::Telerik.Web.UI.RadScriptManager RadScriptManager1;
        protected global::System.Web.UI.WebControls.CheckBox cbRecurring;
        protected global::System.Web.UI.WebControls.Panel rapOneTime;
        protected global::Telerik.Web.UI.RadDatePicker rdpOneTimeDate;
        protected global::Telerik.Web.UI.RadTimePicker rdpOneTimeTime;
        protected global::System.Web.UI.WebControls.Label lblOneTimeError;
        protected global::System.Web.UI.WebControls.Panel rapRecurring;
        protected global::Telerik.Web.UI.RadComboBox rcbScheduleType;
        protected global::System.Web.UI.WebControls.Label lblRecurringError;
        protected global::System.Web.UI.WebControls.Label lblRecursEveryPretext;
        protected global::System.Web.UI.WebControls.RadioButtonList rblTheDay;
        protected global::Telerik.Web.UI.RadComboBox rcbDayOrder;
        protected global::Telerik.Web.UI.RadComboBox rcbDayType;
        protected global::Telerik.Web.UI.RadNumericTextBox rntbDayOfMonth;
        protected global::System.Web.UI.WebControls.Label lblRecursEveryMidText;
        protected global::Telerik.Web.UI.RadNumericTextBox rntbRecursEvery;
        protected global::System.Web.UI.WebControls.Label lblRecursEveryPostText;
        protected global::System.Web.UI.WebControls.CheckBox cbMonday;
        protected global::System.Web.UI.WebControls.CheckBox cbWednesday;
        protected global::System.Web.UI.WebControls.CheckBox cbFriday;
        protected global::System.Web.UI.WebControls.CheckBox cbSaturday;
        protected global::System.Web.UI.WebControls.CheckBox cbTuesday;
        protected global::System.Web.UI.WebControls.CheckBox cbThursday;
        protected global::System.Web.UI.WebControls.CheckBox cbSunday;
        protected global::System.Web.UI.WebControls.RadioButtonList rblOccursOnceADay;
        protected global::Telerik.Web.UI.RadTimePicker rdpOccursOnceTime;
        protected global::Telerik.Web.UI.RadNumericTextBox rntbOccursEvery;
        protected global::Telerik.Web.UI.RadComboBox rcbTimeType;
        protected global::Telerik.Web.UI.RadTimePicker rdpStartingAt;
        protected global::Telerik.Web.UI.RadTimePicker rdpEndingAt;
        protected global::Telerik.Web.UI.RadDatePicker rdpStartDate;
        protected global::System.Web.UI.WebControls.RadioButtonList rblHasEndDate;
        protected global::Telerik.Web.UI.RadDatePicker rdpEndDate;
        protected global::System.Web.UI.WebControls.Button btnSchedule;
        protected global::System.Web.UI.WebControls.Button btnCancel;
        protected global::Telerik.Web.UI.RadAjaxManager RadAjaxManager1;
    }
}
