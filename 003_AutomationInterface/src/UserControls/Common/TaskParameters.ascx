<%@ Control Language="C#" AutoEventWireup="true" Inherits="Automation.Interface.UserControls.Common.TaskParameters" %>
<telerik:RadGrid ID="rgParameters" runat="server" AutoGenerateColumns="false" OnNeedDataSource="rgParameters_NeedDataSource" OnItemCreated="rgParameters_ItemCreated">
    <MasterTableView DataKeyNames="ParameterID,DataTypeID,InterfaceTypeID,Required" AutoGenerateColumns="false" NoMasterRecordsText="This task has no parameters.">
        <Columns>
            <telerik:GridBoundColumn DataField="ParameterName" HeaderText="Parameter" HtmlEncode="true" />
            <telerik:GridBoundColumn DataField="DataTypeName" HeaderText="Type" />
            <telerik:GridTemplateColumn UniqueName="Value" HeaderText="Value">
                <ItemTemplate>
                    <asp:PlaceHolder ID="phValue" runat="server" />
                    <asp:Literal ID="litBrake" runat="server" Text="<br />" Visible="false" />
                    <asp:Label ID="lblError" runat="server" CssClass="error" Visible="false" />
                </ItemTemplate>
            </telerik:GridTemplateColumn>
            <telerik:GridTemplateColumn UniqueName="Description">
                <ItemTemplate>
                    <asp:LinkButton ID="ibDescription" runat="server" Text="?" ToolTip="Description" CommandArgument='<%# Eval("ParameterID") %>' OnCommand="ibDescription_Command" />
                </ItemTemplate>
            </telerik:GridTemplateColumn>
        </Columns>
    </MasterTableView>
</telerik:RadGrid>
<telerik:RadToolTip ID="rttParameter" runat="server" />
