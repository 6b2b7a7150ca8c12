/*
 * Runs as a setup custom action that makes sure an activation record exists, reports machine
 * details to a remote activation service, and may fetch database connection settings from it.
 * Install asks Product.Check for the activation state. If the product is not activated and no key
 * is stored, it creates a new code, time and token, stores them in the registry, and copies them
 * into the CheckInfo. Install then saves the target directory and product ID into stateSaver,
 * which the installer framework later hands to Commit as savedState, and calls InstallationInfo.
 * Commit writes the install location into the uninstall registry entries.
 */
using Automation.Foundation;
using Automation.Foundation.ActivationServiceReference;
using Common = Automation.Foundation.Common;
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.Security;
using System.Security.Permissions;
using System.ServiceModel;

namespace InstallSupport
{
    /// <summary>
    /// Lets installer tools that scan the assembly for installers, such as InstallUtil, create and
    /// run this class.
    /// </summary>
    [RunInstaller(true)]
    public class Installer1 : Installer
    {
        /// <summary>
        /// Created in InitializeComponent and released in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public Installer1()
        {
            InitializeComponent();
        }
        [SecurityPermissionAttribute(SecurityAction.Demand)]
        public override void Install(System.Collections.IDictionary stateSaver)
        {
            base.Install(stateSaver);

            CheckInfo checkInfo;
            // checkInfo is used later for the service report whether or not the product is
            // activated.
            var isActivated = Product.Check(out checkInfo);

            if (!isActivated)
            {
                // Any failure while reading or writing the key is ignored, and checkInfo keeps the
                // values Product.Check gave it.
                try
                {
                    var registryValue = Common.RegEdit.Read(SettingsService.KeyKey, true);

                    // A new key is made only when none is stored, so installing again over an
                    // existing key keeps the old code.
                    if (registryValue == null
                        || registryValue.Length == 0)
                    {
                        var now = DateTime.Now;
                        // The code is a GUID in hyphenated text form, such as 8-4-4-4-12 hex
                        // digits.
                        var code = Guid.NewGuid().ToString();

                        string token = Common.Encryption.GetToken();

                        string serializeToString = Common.Serialization.SerializeToString(new KeyCode()
                        {
                            Code = code,
                            DateTime = now,
                            Token = token
                        });

                        Common.RegEdit.Write(SettingsService.KeyKey, serializeToString, true);

                        // These fields get the same code, time and token just written to the
                        // registry, so the report sent in InstallationInfo matches the stored key.
                        checkInfo.RegDate = now;
                        checkInfo.RegCode = code;
                        checkInfo.Token = token;
                    }
                }
                catch (Exception e)
                {
                }
            }

            // The setup must pass DP_TargetDir and DP_ProductID. Without them ToString throws, and
            // because this is outside the try, Install fails.
            stateSaver.Add("TargetDir", Context.Parameters["DP_TargetDir"].ToString());
            stateSaver.Add("ProductID", Context.Parameters["DP_ProductID"].ToString());
            // Runs after the state is saved. InstallationInfo catches its own errors, so reporting
            // problems cannot fail Install.
            InstallationInfo(checkInfo);
        }

        [SecurityPermissionAttribute(SecurityAction.Demand)]
        public override void Commit(System.Collections.IDictionary savedState)
        {
            base.Commit(savedState);
            // Any exception in the registry updates below is caught and ignored, so Commit does
            // not fail because of them.
            try
            {
                // These keys were saved by Install into stateSaver and come back here as
                // savedState.
                string id = savedState["ProductID"].ToString();
                string wow64UninstallKey = @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\";
                string uninstallKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\";
                // Doubled backslashes are collapsed. For example, C:\\App\\ becomes C:\App\.
                string targetDir = savedState["TargetDir"].ToString().Replace(@"\\", @"\");

                // OpenSubKey returns null when the product has no uninstall entry in this view,
                // and that view is then skipped.
                Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(uninstallKey + id, true);
                if (key != null)
                {
                    // finally closes the key even if SetValue throws.
                    try { key.SetValue(SettingsService.InstallLocation, targetDir); }
                    finally { key.Close(); }
                }
                // The same value goes to the WOW6432Node entry, where uninstall entries for 32-bit
                // installs on 64-bit Windows are kept. Either entry, both, or neither may exist.
                key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(wow64UninstallKey + id, true);
                if (key != null)
                {
                    try { key.SetValue(SettingsService.InstallLocation, targetDir); }
                    finally { key.Close(); }
                }
            }
            catch (Exception e)
            {
            }
        }

        [SecurityPermissionAttribute(SecurityAction.Demand)]
        public override void Rollback(System.Collections.IDictionary savedState)
        {
            base.Rollback(savedState);
        }

        [SecurityPermissionAttribute(SecurityAction.Demand)]
        public override void Uninstall(System.Collections.IDictionary savedState)
        {
            base.Uninstall(savedState);
        }

        private void InstallationInfo(Automation.Foundation.CheckInfo checkInfo)
        {
            SettingsService settingsService = new SettingsService();

            var binding = new BasicHttpsBinding();
            // The largest message size the binding accepts.
            binding.MaxReceivedMessageSize = int.MaxValue;
            // Transport mode means the call runs over HTTPS.
            binding.Security.Mode = BasicHttpsSecurityMode.Transport;
            // A send that takes longer than 60 seconds times out. The catch below then ends the
            // report without failing the install.
            binding.SendTimeout = new TimeSpan(0, 0, 60);

            try
            {
                // The using block disposes the client after the report and any SetupRemoteDB call.
                using (Automation.Foundation.ActivationServiceReference.ActivationServiceClient client =
                        new Automation.Foundation.ActivationServiceReference.ActivationServiceClient(binding
                            , new EndpointAddress(SettingsService.ActivationServiceAddress)))
                {
                    // Starts as null. Each SetOptionXML call takes the previous string and returns
                    // it with one more option added, so the chain below builds a single settings
                    // document.
                    string __settings = null;

                    __settings = settingsService.SetOptionXML(
                        Automation.Foundation.Data.SettingStructure.InstallInfo.Column.MachineName,
                        System.Environment.MachineName,
                        __settings);

                    __settings = settingsService.SetOptionXML(
                        Automation.Foundation.Data.SettingStructure.InstallInfo.Column.UserDomainName,
                        System.Environment.UserDomainName,
                        __settings);

                    __settings = settingsService.SetOptionXML(
                        Automation.Foundation.Data.SettingStructure.InstallInfo.Column.Version,
                        System.Environment.Version.ToString(),
                        __settings);

                    __settings = settingsService.SetOptionXML(
                        Automation.Foundation.Data.SettingStructure.InstallInfo.Column.CurrentDirectory,
                        System.Environment.CurrentDirectory,
                        __settings);

                    __settings = settingsService.SetOptionXML(
                        Automation.Foundation.Data.SettingStructure.InstallInfo.Column.HasShutdownStarted,
                        System.Environment.HasShutdownStarted,
                        __settings);

                    __settings = settingsService.SetOptionXML(
                        Automation.Foundation.Data.SettingStructure.InstallInfo.Column.Is64BitOperatingSystem,
                        System.Environment.Is64BitOperatingSystem,
                        __settings);

                    __settings = settingsService.SetOptionXML(
                        Automation.Foundation.Data.SettingStructure.InstallInfo.Column.Is64BitProcess,
                        System.Environment.Is64BitProcess,
                        __settings);

                    __settings = settingsService.SetOptionXML(
                        Automation.Foundation.Data.SettingStructure.InstallInfo.Column.OSVersion,
                        System.Environment.OSVersion.ToString(),
                        __settings);

                    __settings = settingsService.SetOptionXML(
                        Automation.Foundation.Data.SettingStructure.InstallInfo.Column.ProcessorCount,
                        System.Environment.ProcessorCount,
                        __settings);

                    // UniqueID is the GUID made in Install when a new key was created. Otherwise
                    // it is whatever RegCode Product.Check supplied.
                    __settings = settingsService.SetOptionXML(
                        Automation.Foundation.Data.SettingStructure.InstallInfo.Column.UniqueID,
                        checkInfo.RegCode,
                        __settings);

                    __settings = settingsService.SetOptionXML(
                        Automation.Foundation.Data.SettingStructure.InstallInfo.Column.Token,
                        checkInfo.Token,
                        __settings);

                    // FromWhere is always the literal "Computer" for reports from this installer.
                    __settings = settingsService.SetOptionXML(
                        Automation.Foundation.Data.SettingStructure.InstallInfo.Column.FromWhere,
                        "Computer",
                        __settings);

                    __settings = settingsService.SetOptionXML(
                        Automation.Foundation.Data.SettingStructure.InstallInfo.Column.DaysLeft,
                        checkInfo.Left,
                        __settings);

                    __settings = settingsService.SetOptionXML(
                        Automation.Foundation.Data.SettingStructure.InstallInfo.Column.ActiveDate,
                        checkInfo.ActiveDate,
                        __settings);

                    __settings = settingsService.SetOptionXML(
                        Automation.Foundation.Data.SettingStructure.InstallInfo.Column.RegDate,
                        checkInfo.RegDate,
                        __settings);

                    __settings = settingsService.SetOptionXML(
                        Automation.Foundation.Data.SettingStructure.InstallInfo.Column.Activated,
                        checkInfo.Activated,
                        __settings);

                    // The whole document goes to the service in one call, before any database
                    // setup.
                    client.InstallationInfo(__settings);

                    var connectionData = new SettingsService().Load<ConnectionData>();

                    // Remote setup is requested when any connection field is null or empty. The
                    // password is stored protected, so it is unprotected before its length is
                    // checked. For example, with Server "db1", Database and Login set, and a
                    // password that unprotects to "", SetupRemoteDB still runs.
                    if (connectionData.Server == null
                        || connectionData.Server.Length == 0
                        || connectionData.Database == null
                        || connectionData.Database.Length == 0
                        || connectionData.Login == null
                        || connectionData.Login.Length == 0
                        || connectionData.Password == null
                        || Common.Encryption.UnprotectString(connectionData.Password).Length == 0)
                    {
                        // The open client is passed along so the database request goes to the same
                        // endpoint.
                        SetupRemoteDB(checkInfo.RegCode, client);
                    }
                }
            }
            catch (Exception e)
            {
            }
        }

        private void SetupRemoteDB(string UniqueID, ActivationServiceClient client)
        {
            SettingsService settingsService = new SettingsService();

            // The service is asked for connection settings for this installation's unique ID.
            string settings = client.SetupRemoteDB(UniqueID);

            // An empty reply leaves the stored connection unchanged.
            if (settings.Length == 0)
                return;

            string server = settingsService.GetOptionXML<string>(Automation.Foundation.Data.SettingStructure.Database.Column.Server, settings);
            string database = settingsService.GetOptionXML<string>(Automation.Foundation.Data.SettingStructure.Database.Column.Database, settings);
            string login = settingsService.GetOptionXML<string>(Automation.Foundation.Data.SettingStructure.Database.Column.Login, settings);
            // The password is protected before saving, which matches the UnprotectString check in
            // InstallationInfo.
            byte[] password = Common.Encryption.ProtectString(settingsService.GetOptionXML<string>(Automation.Foundation.Data.SettingStructure.Database.Column.Password, settings));

            // The database type is always set to SqlServer for connections fetched this way.
            ConnectionData connectionData = new ConnectionData()
            {
                Server = server,
                Database = database,
                Login = login,
                Password = password,
                DbType = (byte)Automation.Foundation.Data.DbType.SqlServer
            };

            // After this save, all four fields are filled. The completeness check in
            // InstallationInfo would then skip remote setup, as long as the reply had every value.
            settingsService.Save(connectionData);
        }

        /// <summary>
        /// Releases the components container only on explicit disposal, then lets the base
        /// Installer clean up.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the container that Dispose releases. No components are added to it.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
    }
}
