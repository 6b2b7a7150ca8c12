/*
 * Drives the task runner the way the service does: a test queues a run, RunTask runs it by run ID
 * and returns its log, and the test checks the log's status and output, the stored run options and
 * the mails sent. loadCatalog uploads the sample catalog once per test process through the
 * load-task-files admin task. The Hello World tests read it first so the task is registered before
 * they queue it. Helpers build shell-script tasks, HTTP API tasks and schedules whose values fill
 * parameters by position. A small local HTTP listener records what the API task sends.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Automation.Foundation;
using Automation.Foundation.API;
using Automation.Foundation.Common;
using Automation.Foundation.Data;
using Xunit;
using static Automation.Tests.TestEnvironment;

namespace Automation.Tests
{
    /// <summary>
    /// Each job runs as the service starts it: a queued run, then Task.exe RUN_ID in the runner's
    /// folder.
    /// </summary>
    public class RunnerTests
    {
        /// <summary>
        /// Contract name under which the sample catalog exports Hello World, the same one
        /// FoundationTests reads from the catalog assembly.
        /// </summary>
        const string HelloWorldContract = "4574464f-29ff-4331-9013-8ab7d342b9e7";

        public RunnerTests()
        {
            Assert.NotNull(Database);
        }

        /// <summary>
        /// Lazy runs the upload once whichever test asks first, and every later caller gets the
        /// same reload run ID; the default Lazy mode also keeps tests running in parallel from
        /// uploading twice.
        /// </summary>
        static readonly Lazy<long> loadCatalog = new Lazy<long>(() =>
        {
            int taskID = TaskID(SettingsService.LoadTaskFilesContractName);
            // The catalog dll already in the runner's AddIns folder is read and sent back as the
            // upload content, with its length.
            byte[] content = File.ReadAllBytes(Path.Combine(RunnerFolder, "AddIns/Automation.Catalogs.dll"));
            var files = new List<TaskFile> { new TaskFile { FileName = "Automation.Catalogs.dll", Content = content, ContentLenght = content.Length } };
            var parameters = new List<DataParameter>
            {
                new DataParameter { ParameterID = ParameterID(taskID, "fileStreams"), ValueBytes = Serialization.SerializeToBinary(files) },
                new DataParameter { ParameterID = ParameterID(taskID, "categoryName"), Value = Serialization.SerializeToString("Samples") }
            };
            // The first upload, commented "load", registers the catalog's tasks under the Samples
            // category.
            RunTask(new Tasks().Add(taskID, (byte)PriorityID.Admin, "load", parameters));
            // A second upload of the catalog adds the parameters its registered tasks lack.
            using (var db = new AutomationDataContext())
            {
                // Removes Hello World's parameter rows so the reload has parameters to restore;
                // the load test then expects exactly one UserComment row.
                db.TaskParameters.DeleteAllOnSubmit(db.TaskParameters.Where(m => m.Task.ContractName == HelloWorldContract));
                db.SubmitChanges();
            }
            // The reload run is what loadCatalog returns, so the load test checks the second pass.
            long runID = new Tasks().Add(taskID, (byte)PriorityID.Admin, "reload", parameters);
            RunTask(runID);
            return runID;
        });

        static int ParameterID(int taskID, string member)
        {
            using (var db = new AutomationDataContext())
            {
                // Single throws unless exactly one parameter of the task has that member name.
                return db.TaskParameters.Single(m => m.TaskID == taskID && m.ObjectMemberName == member).ParameterID;
            }
        }

        [Fact]
        public void LoadTaskFilesWritesTheCatalogAndRegistersItsTasks()
        {
            // The log checked is the reload run's, which must still report the path it wrote.
            var log = RunTask(loadCatalog.Value);

            Assert.Equal((byte)StatusID.Completed, log.StatusID);
            Assert.Contains("Writing path: " + Path.Combine(RunnerFolder, "AddIns", "Automation.Catalogs.dll"), log.Output);
            using (var db = new AutomationDataContext())
            {
                var task = db.Tasks.Single(m => m.ContractName == HelloWorldContract);
                Assert.Equal("Hello World", task.TaskName);
                Assert.Equal("Automation System Test. Can be deleted.", task.TaskDescription);
                Assert.Equal("Samples", task.TaskCategory.CategoryName);
                var parameter = task.TaskParameters.Single();
                Assert.Equal("UserComment", parameter.ObjectMemberName);
                Assert.Equal("User Comment", parameter.ParameterName);
                Assert.False(parameter.Required);
                // Task files are kept as a binary setting under the task's ID, so they are read
                // with the true flag.
                var files = new SettingsService().GetSetting<List<TaskFile>>(SettingSet.Task, task.TaskID, SettingStructure.Task.Column.TaskFiles, true);
                Assert.Equal("Automation.Catalogs.dll", files.Single().FileName);
            }
        }

        [Fact]
        public void HelloWorldRunsWithAndWithoutItsCommentAndMailsItsUsers()
        {
            // Reading Value makes sure the catalog is loaded before the task is looked up; the
            // local itself is not used.
            long load = loadCatalog.Value;
            int taskID = TaskID(HelloWorldContract);
            AddTaskUser(taskID, "hello.user@example.test");
            // Queues by task name with UserComment filled; LastRun then returns this run for
            // RunTask.
            Assert.True(new ServiceMethods().RunTask("Hello World", new[] { "UserComment" }, new object[] { "hi there" }));

            var log = RunTask(LastRun(taskID));

            Assert.Equal((byte)StatusID.Completed, log.StatusID);
            Assert.Contains("UserComment = hi there", log.Output);
            Assert.Contains("Task: Hello World (ID = " + taskID + ")", log.Output);
            // The task user receives both a started and a completed mail naming this run ID.
            Assert.Contains(Mails("Task Hello World started"), m => m.Contains("X-Envelope-To: hello.user@example.test") && m.Contains("Run ID = " + log.RunID));
            Assert.Contains(Mails("Task Hello World completed"), m => m.Contains("X-Envelope-To: hello.user@example.test") && m.Contains("Run ID = " + log.RunID));

            // Queued by ID with no values, the output reports that there are no parameters.
            Assert.True(new ServiceMethods().RunTask(taskID));
            log = RunTask(LastRun(taskID));
            Assert.Equal((byte)StatusID.Completed, log.StatusID);
            Assert.Contains("No parameters", log.Output);
        }
   
        internal static string Script(string name, string text)
        {
            // All scripts share one temp folder, and a script of the same name is overwritten, so
            // each test uses its own file names.
            string folder = Path.Combine(Path.GetTempPath(), "automation-tests");
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, name);
            File.WriteAllText(path, text);
            return path;
        }

        /// <summary>
        /// Registers a task of type 1 that runs /bin/sh, with a fixed line as task input and four
        /// parameters in this order: script path, first argument, a secret, and GREETING as an
        /// environment variable; the contract name is the name with an "exec." prefix.
        /// </summary>
        internal static int ExecTask(string name, string script)
        {
            var settings = new SettingsService();
            string options = settings.SetOptionXML(SettingStructure.Task.Column.TaskTypeID, 1, null);
            options = settings.SetOptionXML(SettingStructure.Task.Column.ExecutablePath, "/bin/sh", options);
            return AddTask(name, "exec." + name, options, settings.SetOptionJson(SettingStructure.Task.Column.Input, "line from the task input", null),
                Parameter("script", ParameterDataTypeID.String), Parameter("first", ParameterDataTypeID.String),
                Parameter("password", ParameterDataTypeID.String, InterfaceType.Secret), Parameter("GREETING", ParameterDataTypeID.EnvironmentVariable));
        }

        [Fact]
        public void RunExecOrScriptPassesArgumentsEnvironmentAndFiles()
        {
            // The script prints its first argument, the length of its second and GREETING, then
            // copies the input file and writes the output file; the runner is expected to set
            // INPUT_FILE_PATH and OUTPUT_FILE_PATH.
            string script = Script("job.sh", "echo \"first=$1 secret_length=${#2} greeting=$GREETING\"\ncat \"$INPUT_FILE_PATH\"\necho result-of-run > \"$OUTPUT_FILE_PATH\"\n");
            int taskID = ExecTask("ExecJob", script);

            // Values fill the parameters by position: script path, alpha, s3cret, hello.
            var log = RunTask(Queue(taskID, script, "alpha", "s3cret", "hello"));

            Assert.Equal((byte)StatusID.Completed, log.StatusID);
            Assert.Contains("Run executable: /bin/sh", log.Output);
            // The secret argument is masked by a fixed run of asterisks in the log, so its real
            // length shows only through the script's secret_length=6.
            Assert.Contains("Arguments: " + script + " alpha ************", log.Output);
            Assert.DoesNotContain("s3cret", log.Output);
            // Output lines are joined with <BR/> in the log, and the task input line is what the
            // script read from the input file.
            Assert.Contains("first=alpha secret_length=6 greeting=hello<BR/>line from the task input", log.Output);
            // What the script wrote to OUTPUT_FILE_PATH is stored as the run's Output option.
            Assert.Equal("result-of-run\n", RunOption(log, SettingStructure.Run.Column.Output));
            // The input file the runner created in Cache for this run is gone once the run ends.
            Assert.Empty(Directory.GetFiles(Path.Combine(RunnerFolder, "Cache"), "Input_" + log.RunID + "*"));
        }

        [Fact]
        public void RunExecOrScriptFailsOnErrorOutputAndTruncatesLongOutput()
        {
            // The script exits 0, yet text on standard error fails the run; standard output
            // written before it is still kept as the run output.
            string script = Script("fail.sh", "echo partial\necho broken >&2\n");
            var log = RunTask(Queue(ExecTask("ExecFailure", script), script, "a", "b", "c"));

            Assert.Equal((byte)StatusID.Failed, log.StatusID);
            Assert.Contains("broken", log.Output);
            Assert.Contains("Executable failed...", log.Output);
            Assert.Equal("partial", RunOption(log, SettingStructure.Run.Column.Output));

            // Writes 60000 x characters to the output file, more than the log limit.
            script = Script("long.sh", "head -c 60000 /dev/zero | tr '\\0' x > \"$OUTPUT_FILE_PATH\"\n");
            log = RunTask(Queue(ExecTask("ExecLong", script), script, "a", "b", "c"));

            Assert.Equal((byte)StatusID.Completed, log.StatusID);
            string output = RunOption(log, SettingStructure.Run.Column.Output);
            // The stored output keeps MaxLogStringSize characters, then "..." and a note citing
            // 50000, so the note and the constant must agree.
            Assert.StartsWith(new string('x', SettingsService.MaxLogStringSize) + "...", output);
            Assert.EndsWith("(run output is truncated to 50000 characters in the log only)", output);
        }
   
        /// <summary>
        /// The test's own HTTP server on a port of this machine, which CallApiUrl checks first: it
        /// answers the given number of requests and records them.
        /// </summary>
        static System.Threading.Tasks.Task<List<string>> Serve(int requests)
        {
            var listener = new System.Net.HttpListener();
            // Registers its prefix and starts listening before returning, so a run queued right
            // afterwards can connect.
            listener.Prefixes.Add("http://127.0.0.1:18081/api/");
            listener.Start();
            return System.Threading.Tasks.Task.Run(() =>
            {
                var seen = new List<string>();
                try
                {
                    // Answers exactly the given number of requests in arrival order and then
                    // closes the listener, even if a request throws.
                    for (int i = 0; i < requests; i++)
                    {
                        var context = listener.GetContext();
                        string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                        // Each record holds method, path with query, the X-Token header and the
                        // request body.
                        seen.Add(context.Request.HttpMethod + " " + context.Request.Url.PathAndQuery + " token=" + context.Request.Headers["X-Token"] + " body=" + body);
                        // Only the items path is answered with 200 and a small JSON body; any
                        // other path gets 404 with a plain text body.
                        bool found = context.Request.Url.AbsolutePath == "/api/items";
                        context.Response.StatusCode = found ? 200 : 404;
                        byte[] answer = System.Text.Encoding.UTF8.GetBytes(found ? "{\"id\":7}" : "no such item");
                        context.Response.OutputStream.Write(answer, 0, answer.Length);
                        context.Response.Close();
                    }
                }
                finally
                {
                    listener.Close();
                }
                return seen;
            });
        }

        /// <summary>
        /// Registers a task of type 2 that calls url, with JSON task input and five parameters in
        /// order: name as a query value, X-Token as an HTTP header, Method, Timeout and a secret
        /// key.
        /// </summary>
        static int ApiTask(string name, string url)
        {
            var settings = new SettingsService();
            string options = settings.SetOptionXML(SettingStructure.Task.Column.TaskTypeID, 2, null);
            options = settings.SetOptionXML(SettingStructure.Task.Column.ApiUrl, url, options);
            return AddTask(name, "api." + name, options, settings.SetOptionJson(SettingStructure.Task.Column.Input, "{\"a\":1}", null),
                Parameter("name", ParameterDataTypeID.String), Parameter("X-Token", ParameterDataTypeID.HttpHeader),
                Parameter("Method", ParameterDataTypeID.String), Parameter("Timeout", ParameterDataTypeID.Int),
                Parameter("key", ParameterDataTypeID.String, InterfaceType.Secret));
        }

        [Fact]
        public void CallApiUrlSendsQueryHeadersMethodAndInput()
        {
            // The listener must start before the two runs and serve exactly two requests for
            // server.Result to be ready.
            var server = Serve(2);
            // Values in order: name, token, method, timeout and secret key.
            var log = RunTask(Queue(ApiTask("ApiPost", "http://127.0.0.1:18081/api/items?x=1"), "big widget", "abc", "POST", 30, "hidden"));

            Assert.Equal((byte)StatusID.Completed, log.StatusID);
            // The name is appended to the existing query with & and encoded so the space becomes
            // +; the secret key is not added to the query.
            Assert.Contains("Call to http://127.0.0.1:18081/api/items?x=1&name=big+widget", log.Output);
            Assert.Contains("StatusCode: OK", log.Output);
            // The 200 response body becomes the run's Output option.
            Assert.Equal("{\"id\":7}", RunOption(log, SettingStructure.Run.Column.Output));

            log = RunTask(Queue(ApiTask("ApiMissing", "http://127.0.0.1:18081/api/missing"), "w", "abc", "GET", 30, "hidden"));

            Assert.Equal((byte)StatusID.Failed, log.StatusID);
            Assert.Contains("StatusCode: NotFound<BR/>Response: no such item", log.Output);
            // A 404 fails the run; here the query starts with ? because the URL had none.
            Assert.Contains("Inner Exception: System.Exception: Call to http://127.0.0.1:18081/api/missing?name=w failed.", log.Output);
            // Waits up to 10 seconds for both requests; the POST carried the task input as its
            // body while the GET sent none.
            Assert.True(server.Wait(10000));
            Assert.Equal(new[] { "POST /api/items?x=1&name=big+widget token=abc body={\"a\":1}", "GET /api/missing?name=w token=abc body=" }, server.Result);
        }

        /// <summary>
        /// Creates an enabled normal-priority schedule and stores each value against the task's
        /// parameter at the same ListOrder position; more values than parameters throws, fewer
        /// leaves the rest without a row.
        /// </summary>
        internal static int ScheduleTask(int taskID, string name, params object[] values)
        {
            using (var db = new AutomationDataContext())
            {
                var scheduleTask = new Foundation.Data.ScheduleTask { TaskID = taskID, ScheduleTaskName = name, Enabled = true, PriorityID = (byte)PriorityID.Normal, Created = DateTime.Now };
                var parameters = db.TaskParameters.Where(m => m.TaskID == taskID).OrderBy(m => m.ListOrder).ToList();
                for (int i = 0; i < values.Length; i++)
                {
                    scheduleTask.ScheduleTaskParameters.Add(new ScheduleTaskParameter { ParameterID = parameters[i].ParameterID, ParameterXml = Serialization.SerializeToString(values[i]) });
                }
                db.ScheduleTasks.InsertOnSubmit(scheduleTask);
                db.SubmitChanges();
                // The generated key is read after SubmitChanges, which fills it into the inserted
                // object.
                return scheduleTask.ScheduleTaskID;
            }
        }

        [Fact]
        public void FinishedRunQueuesItsLinkedSchedulesWithOutputAndEnvironment()
        {
            string parentScript = Script("parent.sh", "echo parent-output > \"$OUTPUT_FILE_PATH\"\n");
            string childScript = Script("child.sh", "echo \"child sees $GREETING\"\ncat \"$INPUT_FILE_PATH\"\n");
            int parentTask = ExecTask("LinkParent", parentScript);
            // The fourth value sets GREETING for the parent; the child schedules give no GREETING
            // of their own.
            int parent = ScheduleTask(parentTask, "parent schedule", parentScript, "a", "b", "linked-hello");
            int child = ScheduleTask(ExecTask("LinkChild", childScript), "child schedule", childScript, "c", "d");
            int onFailure = ScheduleTask(ExecTask("LinkFailure", childScript), "failure schedule", childScript);
            int onFlag = ScheduleTask(ExecTask("LinkFlag", childScript), "flag schedule", childScript);
            int scheduleUser = AddTaskUser(parentTask, "schedule.user@example.test");
            var settings = new SettingsService();
            // Three linked schedules hang off the parent, one for each event: success, failure and
            // output flag; only the success link should queue a run.
            settings.SetSetting(SettingSet.ScheduleTask, parent, SettingStructure.ScheduleTask.Column.LinkedSchedules, new List<ScheduleTaskLinkedSchedule>
            {
                new ScheduleTaskLinkedSchedule { LinkedScheduleTaskID = child, EventID = (int)LinkedScheduleEventID.OnSuccess },
                new ScheduleTaskLinkedSchedule { LinkedScheduleTaskID = onFailure, EventID = (int)LinkedScheduleEventID.OnFailure },
                new ScheduleTaskLinkedSchedule { LinkedScheduleTaskID = onFlag, EventID = (int)LinkedScheduleEventID.OnOutputFlag }
            });
            // The schedule's user asks for success notice only, so a completed mail but no started
            // mail is expected for the parent's run.
            settings.SetSetting(SettingSet.ScheduleTask, parent, SettingStructure.ScheduleTask.Column.Users, new List<ScheduleTaskUser>
            {
                new ScheduleTaskUser { UserID = scheduleUser, NotifyOnSuccess = true }
            });
            Assert.True(new ServiceMethods().RunSchedule(parent));

            var log = RunTask(LastRun(parentTask));

            Assert.Equal((byte)StatusID.Completed, log.StatusID);
            Assert.Contains("GREETING = linked-hello", log.Output);
            Assert.Contains("Linked schedule \"child schedule\" of \"LinkChild\" task from \"Tests\" category has been submitted.", log.Output);
            Assert.Contains(Mails("Task LinkParent completed"), m => m.Contains("Run ID = " + log.RunID) && m.Contains("X-Envelope-To: schedule.user@example.test"));
            Assert.DoesNotContain(Mails("Task LinkParent started"), m => m.Contains("Run ID = " + log.RunID));
            using (var db = new AutomationDataContext())
            {
                // The failure and flag schedules got no run because the parent succeeded and
                // raised no flag.
                Assert.False(db.RunLogs.Any(m => m.ScheduleTaskID == onFailure || m.ScheduleTaskID == onFlag));
                var queued = db.RunLogs.Single(m => m.ScheduleTaskID == child);
                Assert.Equal((byte)StatusID.Queued, queued.StatusID);
                Assert.True(queued.Scheduled);
                // The queued child records that a schedule started it and names the parent
                // schedule, task and category.
                Assert.StartsWith("Started by the schedule: \"parent schedule\" of \"LinkParent\" task from \"Tests\" category.", queued.Comment);

                // The child run is started here on its own RunID.
                var childLog = RunTask(queued.RunID);

                Assert.Equal((byte)StatusID.Completed, childLog.StatusID);
                // The child sees the parent's GREETING and reads the parent's output as its input
                // file, so both the environment and the output are passed along the link.
                Assert.Contains("child sees linked-hello<BR/>parent-output", childLog.Output);
                // The parent's output is also stored as the child run's Input option.
                Assert.Equal("parent-output\n", RunOption(childLog, SettingStructure.Run.Column.Input));
            }
        }

        [Fact]
        public void ALinkedRunWithoutInputIsNotGivenTheParentsInputFile()
        {
            // The parent writes no output, and the child prints its input path in brackets.
            string parentScript = Script("quiet-parent.sh", "true\n"), childScript = Script("bare-child.sh", "echo \"input=[$INPUT_FILE_PATH]\"\n");
            int parentTask = ExecTask("QuietParent", parentScript), childTask = ExecTask("BareChild", childScript);
            using (var db = new AutomationDataContext())
            {
                // Clearing OptionsJson drops the fixed task input that ExecTask set, so the child
                // has no input of its own.
                db.Tasks.Single(m => m.TaskID == childTask).OptionsJson = null;
                db.SubmitChanges();
            }
            int parent = ScheduleTask(parentTask, "quiet parent", parentScript), child = ScheduleTask(childTask, "bare child", childScript);
            new SettingsService().SetSetting(SettingSet.ScheduleTask, parent, SettingStructure.ScheduleTask.Column.LinkedSchedules, new List<ScheduleTaskLinkedSchedule>
            {
                new ScheduleTaskLinkedSchedule { LinkedScheduleTaskID = child, EventID = (int)LinkedScheduleEventID.OnSuccess }
            });
            Assert.True(new ServiceMethods().RunSchedule(parent));
            Assert.Equal((byte)StatusID.Completed, RunTask(LastRun(parentTask)).StatusID);

            var childLog = RunTask(LastRun(childTask));

            Assert.Equal((byte)StatusID.Completed, childLog.StatusID);
            // Empty brackets show INPUT_FILE_PATH is empty or unset for the child.
            Assert.Contains("input=[]", childLog.Output);
        }

        [Fact]
        public void RunnerRecordsFailuresBeforeTheTaskLoads()
        {
            // A run ID with no row; the failure is mailed to DefaultTo with the run ID and the
            // missing-run message.
            RunTask(99999999);
            Assert.Contains(Mails("Error occurred in Task Load()"), m => m.Contains("Run ID: 99999999<BR/>") && m.Contains("Cannot find run_id in the database") && m.Contains("X-Envelope-To: " + DefaultTo));

            // Starts the runner by hand under mono with a non-numeric argument, which must end it
            // with exit code 255 and a mail about the failed cast.
            var info = new System.Diagnostics.ProcessStartInfo("mono", "Task.exe abc") { WorkingDirectory = RunnerFolder, UseShellExecute = false };
            using (var process = System.Diagnostics.Process.Start(info))
            {
                process.WaitForExit(60000);
                Assert.Equal(255, process.ExitCode);
            }
            Assert.Contains(Mails("Error occurred in Task Load()"), m => m.Contains("Argument Exception : Cannot cast first argument abc as long data type"));
        }

        [Fact]
        public void RunFailsWithTheTrialMessageWhenNoTrialIsRegistered()
        {
            long load = loadCatalog.Value;
            int taskID = TaskID(HelloWorldContract);
            AddTaskUser(taskID, "trial.user@example.test");
            Assert.True(new ServiceMethods().RunTask(taskID));
            // A new temp path that does not exist yet is given to RunTask as the third argument,
            // so the run finds no registered trial there.
            string emptyRegistry = Path.Combine(Path.GetTempPath(), "automation-no-trial-" + Guid.NewGuid());

            var log = RunTask(LastRun(taskID), null, emptyRegistry);

            Assert.Equal((byte)StatusID.Failed, log.StatusID);
            Assert.Contains("Automation trial version has expired.", log.Output);
            Assert.Contains(Mails("Task Hello World failed"), m => m.Contains("Run ID = " + log.RunID) && m.Contains("X-Envelope-To: trial.user@example.test"));
        }

        [Fact]
        public void NotifyOnlyPersonGetsTheMailsInsteadOfTheTaskUsers()
        {
            long load = loadCatalog.Value;
            int taskID = TaskID(HelloWorldContract);
            Assert.True(new ServiceMethods().RunTask(taskID));

            // The second argument is a notify-only address, which replaces the task users for this
            // run.
            var log = RunTask(LastRun(taskID), "only.me@example.test");

            Assert.Contains("Notify Only Person = only.me@example.test", log.Output);
            var mails = Mails("Task Hello World").Where(m => m.Contains("Run ID = " + log.RunID)).ToList();
            Assert.Equal(2, mails.Count);
            // The started and completed mails both go to that address alone; including the next
            // header line means nothing else may follow it on the To line.
            Assert.All(mails, m => Assert.Contains("X-Envelope-To: only.me@example.test\r\nX-Authenticated-User", m));
        }
   
        [Fact]
        public void MissingTaskReinstallsStoredFilesAndRestartsOrFails()
        {
            long load = loadCatalog.Value;
            int taskID = TaskID(HelloWorldContract);
            string catalog = Path.Combine(RunnerFolder, "AddIns/Automation.Catalogs.dll");
            byte[] content = File.ReadAllBytes(catalog);
            // Deleting the catalog dll leaves the task without code; the finally block writes the
            // saved bytes back even if an assert fails.
            File.Delete(catalog);
            try
            {
                Assert.True(new ServiceMethods().RunTask(taskID));
                var log = RunTask(LastRun(taskID));

                // The runner reinstalls the stored task files, marks the run Submitted and asks
                // for a restart; running the same run ID again then completes.
                Assert.Equal((byte)StatusID.Submitted, log.StatusID);
                Assert.Contains("Task files are installed to " + Environment.MachineName + " machine and task is restarded.", log.Output);
                // The reinstalled file must match the deleted one byte for byte.
                Assert.Equal(content, File.ReadAllBytes(catalog));
                Assert.Equal((byte)StatusID.Completed, RunTask(log.RunID).StatusID);
            }
            finally
            {
                File.WriteAllBytes(catalog, content);
            }

            // A task with no dll behind it; if queuing returns false, run ID 0 is run instead, and
            // the asserts below then check that run.
            var missing = RunTask(new ServiceMethods().RunTask(AddTask("Nowhere", "tests.nowhere", null, null)) ? LastRun(TaskID("tests.nowhere")) : 0);

            Assert.Equal((byte)StatusID.Failed, missing.StatusID);
            Assert.Contains("Cannot find the task to run in dll libraries on " + Environment.MachineName + " machine. Check if task dll was installed.", missing.Output);
        }
    }
}
