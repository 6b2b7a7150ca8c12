<%@ Control Language="C#" AutoEventWireup="true" Inherits="Automation.Interface.UserControls.New.TriggerDetails" %>
<telerik:RadScriptManager ID="RadScriptManager1" runat="server" />
<telerik:RadAjaxManager ID="RadAjaxManager1" runat="server" />
<p><asp:CheckBox ID="cbRecurring" runat="server" Text="Recurring" AutoPostBack="true" OnCheckedChanged="cbRecurring_CheckedChanged" /></p>
<asp:Panel ID="rapOneTime" runat="server">
    <h3>One time</h3>
    Date <telerik:RadDatePicker ID="rdpOneTimeDate" runat="server" />
    Time <telerik:RadTimePicker ID="rdpOneTimeTime" runat="server" />
    <asp:Label ID="lblOneTimeError" runat="server" CssClass="error" />
</asp:Panel>
<asp:Panel ID="rapRecurring" runat="server">
    <h3>Frequency</h3>
    <p>
        Occurs <telerik:RadComboBox ID="rcbScheduleType" runat="server" DataTextField="Name" DataValueField="Value" AutoPostBack="true" OnSelectedIndexChanged="rcbScheduleType_SelectedIndexChanged" />
        <asp:Label ID="lblRecurringError" runat="server" CssClass="error" />
    </p>
    <p>
        <asp:Label ID="lblRecursEveryPretext" runat="server" Text="Recurs every" />
        <asp:RadioButtonList ID="rblTheDay" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" AutoPostBack="true" OnSelectedIndexChanged="rblTheDay_SelectedIndexChanged">
            <asp:ListItem Text="Day" Value="false" Selected="True" />
            <asp:ListItem Text="The" Value="true" />
        </asp:RadioButtonList>
        <telerik:RadComboBox ID="rcbDayOrder" runat="server" DataTextField="Name" DataValueField="Value" />
        <telerik:RadComboBox ID="rcbDayType" runat="server" DataTextField="Name" DataValueField="Value" />
        <telerik:RadNumericTextBox ID="rntbDayOfMonth" runat="server" MinValue="1" MaxValue="31" Value="1" NumberFormat-DecimalDigits="0" Width="50px" />
        <asp:Label ID="lblRecursEveryMidText" runat="server" Text="of every" />
        <telerik:RadNumericTextBox ID="rntbRecursEvery" runat="server" MinValue="1" MaxValue="100" Value="1" NumberFormat-DecimalDigits="0" Width="50px" />
        <asp:Label ID="lblRecursEveryPostText" runat="server" Text="day(s)" />
    </p>
    <p>
        <asp:CheckBox ID="cbMonday" runat="server" Text="Monday" />
        <asp:CheckBox ID="cbTuesday" runat="server" Text="Tuesday" />
        <asp:CheckBox ID="cbWednesday" runat="server" Text="Wednesday" />
        <asp:CheckBox ID="cbThursday" runat="server" Text="Thursday" />
        <asp:CheckBox ID="cbFriday" runat="server" Text="Friday" />
        <asp:CheckBox ID="cbSaturday" runat="server" Text="Saturday" />
        <asp:CheckBox ID="cbSunday" runat="server" Text="Sunday" />
    </p>
    <h3>Daily frequency</h3>
    <asp:RadioButtonList ID="rblOccursOnceADay" runat="server" AutoPostBack="true" OnSelectedIndexChanged="rblOccursOnceADay_SelectedIndexChanged">
        <asp:ListItem Text="Occurs once at" Value="true" Selected="True" />
        <asp:ListItem Text="Occurs every" Value="false" />
    </asp:RadioButtonList>
    <p>
        At <telerik:RadTimePicker ID="rdpOccursOnceTime" runat="server" />
    </p>
    <p>
        Every <telerik:RadNumericTextBox ID="rntbOccursEvery" runat="server" MinValue="1" MaxValue="1000" Value="1" NumberFormat-DecimalDigits="0" Width="50px" />
        <telerik:RadComboBox ID="rcbTimeType" runat="server" DataTextField="Name" DataValueField="Value" />
        starting at <telerik:RadTimePicker ID="rdpStartingAt" runat="server" />
        ending at <telerik:RadTimePicker ID="rdpEndingAt" runat="server" />
    </p>
    <h3>Duration</h3>
    <p>
        Start date <telerik:RadDatePicker ID="rdpStartDate" runat="server" />
        <asp:RadioButtonList ID="rblHasEndDate" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" AutoPostBack="true" OnSelectedIndexChanged="rblHasEndDate_SelectedIndexChanged">
            <asp:ListItem Text="End date" Value="true" />
            <asp:ListItem Text="No end date" Value="false" Selected="True" />
        </asp:RadioButtonList>
        <telerik:RadDatePicker ID="rdpEndDate" runat="server" />
    </p>
</asp:Panel>
<asp:Button ID="btnSchedule" runat="server" Text="Save" OnClick="btnSchedule_Click" />
<asp:Button ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" CausesValidation="false" />
