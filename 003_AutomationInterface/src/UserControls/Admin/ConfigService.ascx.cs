/*
 * Edits three options of the automation service, which are kept together as one JSON string in a
 * single application setting. Fill reads that string once and takes each option out of it, using a
 * default where one is passed. Submit reads the current string again and replaces the three
 * options one call at a time, passing each result to the next call. It then writes the whole
 * string back, so any other options in the JSON are kept. The polling interval is stored in
 * milliseconds and shown in seconds.
 */
using Automation.Foundation;
using Automation.Foundation.Data;
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace Automation.Interface.UserControls.Admin
{
    public partial class ConfigService : System.Web.UI.UserControl
    {
        SettingsService settings = new SettingsService();

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                lblMessage.ForeColor = System.Drawing.Color.Red;
                Fill();
                if (Request.QueryString["errorMessage"] != null)
                {
                    lblMessage.Text = HttpUtility.HtmlEncode(Request.QueryString["errorMessage"].ToString());
                }
            }
        }

        private void Fill()
        {
            string properties = settings.GetSetting<string>(SettingStructure.Application.Column.AutomationServiceProperties);
            // Falls back to the service's built-in value when the option is absent from the JSON.
            rntbMaxProcesses.Value = settings.GetOptionJson<int>(SettingStructure.Application.Column.MaxProcesses, properties, SettingsService.MaxProcesses);
            // Dividing by 1000.0 keeps fractions; for example, a stored 2500 shows as 2.5 seconds.
            rntbPollingF.Value = settings.GetOptionJson<int>(SettingStructure.Application.Column.PollingFrequencyMS, properties, SettingsService.PollingFrequencyMS) / 1000.0;
            // No default is passed for the machine name.
            rtbMachineToRun.Text = settings.GetOptionJson<string>(SettingStructure.Application.Column.MachineToRun, properties);
        }

        protected void btnSubmit_Click(object sender, EventArgs e)
        {
            //perserve other possible settings
            string properties = settings.GetSetting<string>(SettingStructure.Application.Column.AutomationServiceProperties);

            // Each call returns the updated JSON, which must be passed to the next call or the
            // earlier change is lost; an empty box here converts to 0.
            properties = settings.SetOptionJson(SettingStructure.Application.Column.MaxProcesses, Convert.ToInt32(rntbMaxProcesses.Value), properties);
            // Seconds are turned back into milliseconds; for example, 2.5 gives 2500. An empty
            // value saves the default.
            properties = settings.SetOptionJson(SettingStructure.Application.Column.PollingFrequencyMS, (int)((rntbPollingF.Value ?? SettingsService.PollingFrequencyMS / 1000.0) * 1000), properties);
            properties = settings.SetOptionJson(SettingStructure.Application.Column.MachineToRun, rtbMachineToRun.Text, properties);

            // Nothing is saved until this single write of the combined string.
            settings.SetSetting(SettingStructure.Application.Column.AutomationServiceProperties, properties);

            lblMessage.ForeColor = System.Drawing.Color.Green;
            lblMessage.Text = "Updated";
        }

    }


}
