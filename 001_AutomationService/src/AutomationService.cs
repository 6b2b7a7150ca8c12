/*
 * Runs as a Windows service that, once started, drives two timers and hosts a WCF endpoint.
 * OnStart sets the working directory, arms a fast polling timer and a five-minute slow timer, then
 * opens a ServiceHost for the API type, while OnStop disables both timers and closes the host.
 * Each fast tick checks that a connection string is set and the database answers, refreshes
 * machine, process-limit and polling values from a stored JSON setting, then schedules due tasks
 * and launches submitted ones through the process manager. Each slow tick trims the run log and
 * cancels orphaned tasks. Both handlers read and write the shared Properties.Settings.Default
 * values.
 */
using System;
using System.Collections.Generic;
using System.Timers;
using System.ServiceModel;
using System.ServiceProcess;
using Automation.Foundation.Support;
using Automation.Foundation;
using System.Linq;

namespace Automation.Service
{
    public class AutomationService : ServiceBase
    {
        /// <summary>
        /// Fast polling timer; its interval starts from PollingFrequencyMS and can be changed at
        /// runtime by OnElapsedTime.
        /// </summary>
        private System.Timers.Timer timer;
        private System.Timers.Timer timerSlow;
        private ProcessManager processManager;
        private UpdateTasks updateTasks;
        /// <summary>
        /// OnStart closes any existing host before creating a new one, and OnStop sets this back to
        /// null so a later start opens a fresh host.
        /// </summary>
        public ServiceHost serviceHost = null;
        public Automation.Foundation.SettingsService settings;
        private System.ComponentModel.IContainer components;

        public AutomationService()
        {
            this.timer = new System.Timers.Timer();
            this.timerSlow = new System.Timers.Timer();
            this.processManager = new ProcessManager();
            this.updateTasks = new UpdateTasks();
            this.settings = new Automation.Foundation.SettingsService();


            // Sets the ServiceName that identifies this service.
            this.InitializeComponent();
        }

        private void Initialize()
        {
        }

        protected override void OnStart(string[] args)
        {
            // Every exception here is only traced, so OnStart returns normally and the service
            // stays running even if setup stops partway, for example with timers armed but no host
            // open.
            try
            {
                //This is important to make sure setting applied.
                System.IO.Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
                // Clears earlier trace output before the start message below is written.
                TraceApp.DeleteTrace();
                this.Initialize();
                this.timer.Elapsed += new ElapsedEventHandler(this.OnElapsedTime);
                this.timer.Interval = Properties.Settings.Default.PollingFrequencyMS;
                this.timer.Enabled = true;

                this.timerSlow.Elapsed += new ElapsedEventHandler(this.OnElapsedTimeSlow);
                this.timerSlow.Interval = 5 * 60 * 1000; //Every 5 minutes, clean up database
                this.timerSlow.Enabled = true;

                // Service started and conifugred properly, write trace
                TraceApp.Write(Properties.Settings.Default.TraceEnabled, "Automation Service Started");

                if (serviceHost != null)
                {
                    serviceHost.Close();
                }

                serviceHost = new ServiceHost(typeof(Automation.Service.API.AutoService));

                serviceHost.Open();
            }
            catch (Exception exc)
            {
                TraceApp.Write(Properties.Settings.Default.TraceEnabled, "Automation Service in AutomationService.OnStart() : " + exc.Message);
            }            
        }

        protected override void OnStop()
        {
            this.timer.Enabled = false;
            this.timerSlow.Enabled = false;

            if (serviceHost != null)
            {
                serviceHost.Close();
                serviceHost = null;
            }

            TraceApp.Write(Properties.Settings.Default.TraceEnabled, "Automation Service Stopped");
        }

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread and keeps firing on its
        /// interval, so a tick that runs longer than the interval can overlap the next one.
        /// </summary>
        private void OnElapsedTime(object sender, ElapsedEventArgs e)
        {
            if (!Automation.Foundation.Data.ConnString.ConnenctionStringIsSet)
            {
                TraceApp.Write(Properties.Settings.Default.TraceEnabled, "Automation Service connection string is not configured");
                return;
            }
            

            // The context is opened only to test reachability and is disposed before any work
            // below starts.
            using (var ctx = new Foundation.Data.AutomationDataContext(Automation.Foundation.Data.ConnString.Automation))
            {
                if (!ctx.DatabaseExists())
                {
                    TraceApp.Write(Properties.Settings.Default.TraceEnabled, "Automation Service cannot connect to database *" + Automation.Foundation.Data.ConnString.Automation + "*");
                    return;
                }
                
            }

            // Settings refresh has its own try so that a settings failure still lets scheduling
            // and launching run below.
            try
            {
                //Refresh setting values
                string serviceSetting = settings.GetSetting<string>(Foundation.Data.SettingStructure.Application.Column.AutomationServiceProperties);
                // Each option is read by name from the serviceSetting string, and the current
                // value is passed as the third argument.
                Properties.Settings.Default.MachineToRun = settings.GetOptionJson<string>(Foundation.Data.SettingStructure.Application.Column.MachineToRun, serviceSetting,
                                                                                           Properties.Settings.Default.MachineToRun);
                Properties.Settings.Default.MaxProcesses = settings.GetOptionJson<int>(Foundation.Data.SettingStructure.Application.Column.MaxProcesses, serviceSetting,
                                                                                          Properties.Settings.Default.MaxProcesses);
                var pollingFrequency = settings.GetOptionJson<int>(Foundation.Data.SettingStructure.Application.Column.PollingFrequencyMS, serviceSetting,
                                                                                          Convert.ToInt32(Properties.Settings.Default.PollingFrequencyMS));
                //Need to updated timer
                if (Properties.Settings.Default.PollingFrequencyMS != pollingFrequency)
                {
                    Properties.Settings.Default.PollingFrequencyMS = pollingFrequency;
                    this.timer.Stop();
                    this.timer.Interval = Properties.Settings.Default.PollingFrequencyMS;
                    this.timer.Start();
                }                   
            }
            catch (Exception exc)
            {
                // The trace write is wrapped in an empty catch so that a failing write cannot
                // escape the Elapsed handler.
                try
                {
                    TraceApp.Write(Properties.Settings.Default.TraceEnabled, "Automation Service Error: " + exc.Message);
                }
                catch { }
            }

            try
            {
                // Time based scheduled tasks
                // Insert task into Queue table and update state to QUEUE
                this.updateTasks.SchedulerTasks();

                // After tasks are marked in Queue table, now start processing    
                var tasks = this.processManager.GetSubmittedTasks(this.processManager.RunningProcesses);
                this.processManager.LaunchProcesses(tasks);
            }
            catch (Exception exc)
            {
                try
                {
                    TraceApp.Write(Properties.Settings.Default.TraceEnabled, "Automation Service Error: " + exc.Message);
                }
                catch { }
            }
        }          

        /// <summary>
        /// Unlike the fast tick, this returns silently without tracing when the connection string
        /// or database is unavailable.
        /// </summary>
        private void OnElapsedTimeSlow(object sender, ElapsedEventArgs e)
        {
            if (!Automation.Foundation.Data.ConnString.ConnenctionStringIsSet)
                return;

            using (var ctx = new Foundation.Data.AutomationDataContext(Automation.Foundation.Data.ConnString.Automation))
            {
                if (!ctx.DatabaseExists())
                    return;

                // Number of history entries to keep in RunLog
                try
                {
                    // Keeps 1000 entries when the connection string contains that host text,
                    // otherwise 5000, and the count is formatted into CleanUpRunLogCommand.
                    var runLogRetentionKeepLatestEntries = Foundation.Data.ConnString.Automation.Contains("cloudhost.example") ? 1000 : 5000;

                    ctx.ExecuteCommand(string.Format(SettingsService.CleanUpRunLogCommand, runLogRetentionKeepLatestEntries));
                }
                catch (Exception exc)
                {
                    try
                    {
                        TraceApp.Write(Properties.Settings.Default.TraceEnabled, "Automation Service Error: " + exc.Message);
                    }
                    catch { }
                }

            }


            // Mark all tasks by user identity as CANCEL is task is recently started but not running. 
            // Eg: IIS recycle/restart or machine reboot
            new UpdateTasks().CancelOrphanTaks();                
        }

        protected override void Dispose(bool disposing)
        {
            // Releases components only on an explicit Dispose, then lets the base class release
            // its own resources.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.ServiceName = "AutoService";
        }
    }
}
