/*
 * Activates the product on this machine by sending the subscription key, machine details and the
 * values read by Product.Check to an activation web service, then saving the key data it returns.
 * Run first stops when MachineToRun names another machine. It builds the request as XML through
 * chained SetOptionXML calls and reads the reply fields with GetOptionXML. A successful reply is
 * serialised, passed through Encryption.ProtectString and saved as an InstallOption. Product.Check
 * then runs again to report the new state.
 */
using System;
using Automation.Foundation.ActivationServiceReference;
using Automation.Foundation.Common;
using System.ComponentModel.Composition;


namespace Automation.Foundation.AdminTasks
{
    [Export("Automation.Foundation.AdminTasks.ProductSubscription", typeof(ITask))]
    [ExportMetadata("Admin", "True")]
    [TaskMetadata("Product Activation", "Activate the product  with a key")]
    public class ProductSubscription : AutomationFoundation
    {
        [Parameter("Activatation Key", required = true)]
        public string SubscriptionKey;
        [Parameter("Machine Name To Activate", required = false)]
        public string MachineToRun;
        public override void Run()
        {
            // The names are compared case-insensitively through ToUpper, and a blank or missing
            // MachineToRun means this machine. A mismatch only logs and returns, so the task ends
            // without error and nothing is activated.
            if(MachineToRun != null && MachineToRun.Trim().Length > 0 && Environment.MachineName.ToUpper() != MachineToRun.ToUpper())
            {
                AddMessage("Product activation task run on machine " + Environment.MachineName
                    + " and was not activated. Please stop Automation Service on the " + Environment.MachineName
                    + " machine to be able to activate product on target machine "
                  + MachineToRun + " and restart the task. Start Automation service on " +
                     Environment.MachineName + " after activation of the target machine.");
                return;
            }
            CheckInfo k;
            Product.Check(out k);
            AddMessage("Product current status:");
            AddMessage(k.Message);
            AddMessage("");

            // Transport security mode needs an https endpoint address; the SendTimeout here is 60
            // minutes.
            var binding = new System.ServiceModel.BasicHttpBinding();
            binding.MaxReceivedMessageSize = 2147483647;
            binding.Security.Mode = System.ServiceModel.BasicHttpSecurityMode.Transport;
            binding.SendTimeout = new TimeSpan(0, 60, 0);
            var settingsService = new Automation.Foundation.SettingsService();
            var success = false;
            var errorString = string.Empty;
            string keyObject = string.Empty;
            var messageString = string.Empty;
            DateTime? addDays;
            // The client is disposed when the using block ends, before the reply values are acted
            // on.
            using (var client = new ActivationServiceClient(binding, new System.ServiceModel.EndpointAddress(SettingsService.ActivationServiceAddress)))
            {
                // The input string is threaded through each SetOptionXML call, starting from null,
                // so each call receives the result of the one before.
                string input = null;
                input = settingsService.SetOptionXML(Data.SettingStructure.InstallInfo.Column.SubscriptionKey, SubscriptionKey,
                    input);
                input = settingsService.SetOptionXML(Data.SettingStructure.InstallInfo.Column.MachineName, System.Environment.MachineName, input);
                input = settingsService.SetOptionXML(Data.SettingStructure.InstallInfo.Column.UserDomainName, System.Environment.UserDomainName,
                    input);
                input = settingsService.SetOptionXML(Data.SettingStructure.InstallInfo.Column.Version, System.Environment.Version.ToString(), input);
                input = settingsService.SetOptionXML(Data.SettingStructure.InstallInfo.Column.CurrentDirectory, System.Environment.CurrentDirectory,
                    input);
                input = settingsService.SetOptionXML(Data.SettingStructure.InstallInfo.Column.HasShutdownStarted, System.Environment.HasShutdownStarted,
                    input);
                input = settingsService.SetOptionXML(Data.SettingStructure.InstallInfo.Column.Is64BitOperatingSystem, System.Environment.Is64BitOperatingSystem,
                    input);
                input = settingsService.SetOptionXML(Data.SettingStructure.InstallInfo.Column.Is64BitProcess, System.Environment.Is64BitProcess, input);
                input = settingsService.SetOptionXML(Data.SettingStructure.InstallInfo.Column.OSVersion, System.Environment.OSVersion.ToString(), input);
                input = settingsService.SetOptionXML(Data.SettingStructure.InstallInfo.Column.ProcessorCount, System.Environment.ProcessorCount, input);

                // Values from the CheckInfo filled by Product.Check are sent along with the
                // machine details.
                input = settingsService.SetOptionXML(Data.SettingStructure.InstallInfo.Column.UniqueID, k.RegCode, input);
                input = settingsService.SetOptionXML(Data.SettingStructure.InstallInfo.Column.FromWhere, "MEF", input);
                input = settingsService.SetOptionXML(Data.SettingStructure.InstallInfo.Column.DaysLeft, k.Left, input);
                input = settingsService.SetOptionXML(Data.SettingStructure.InstallInfo.Column.ActiveDate, k.ActiveDate, input);
                input = settingsService.SetOptionXML(Data.SettingStructure.InstallInfo.Column.RegDate, k.RegDate, input);
                input = settingsService.SetOptionXML(Data.SettingStructure.InstallInfo.Column.Activated, k.Activated, input);
                try
                {
                    // Any exception from the call or from reading the reply is replaced by the
                    // same connectivity message.
                    keyObject = client.GetProductKey(input);
                    success = settingsService.GetOptionXML<bool>(Data.SettingStructure.InstallInfo.Column.AddSubscription, keyObject);
                    var addDay = settingsService.GetOptionXML<int>(Data.SettingStructure.InstallInfo.Column.ActiveDays, keyObject);
                    errorString = settingsService.GetOptionXML<string>(Data.SettingStructure.InstallInfo.Column.Error, keyObject);
                    messageString = settingsService.GetOptionXML<string>(Data.SettingStructure.InstallInfo.Column.Message, keyObject);
                    addDays = settingsService.GetOptionXML<DateTime?>(Data.SettingStructure.InstallInfo.Column.NewActiveDate, keyObject);
                }
                catch (System.Exception)
                {
                    throw new Exception("Please check Internet connection or Firewall settings to open inbound/outbound for port 80,443");
                }
            }
            // keyObject can be null here only when the service itself returned null, since a
            // failed call has already thrown.
            if (keyObject != null)
            {
                // Activation needs both AddSubscription true and a NewActiveDate. Otherwise the
                // service's Error text becomes the exception message.
                if (success && addDays != null)
                {
                    if (messageString.Length > 0)
                    {
                        AddMessage(messageString);
                    }
                    // The saved KeyCode pairs the RegCode sent to the service with the new date
                    // the service returned.
                    var koj = Serialization.SerializeToString(new KeyCode()
                    {
                        Code = k.RegCode,
                        DateTime = addDays.Value
                    }
                   );
                    settingsService.Save(new Automation.Foundation.InstallOption()
                    {
                        CodeBytes = Encryption.ProtectString(koj)
                    });

                    // Check runs again so that the log shows the state after the new key is saved.
                    Product.Check(out k);
                    AddMessage(k.Message);
                    AddMessage("");
                }
                else
                {
                    AddMessage("");
                    throw new Exception(errorString);
                }

            }
            else
            {
                AddMessage("");
                throw new Exception("Subscription key is wrong. Please try again.");
            }
        }
    }
}
