/*
 * Runs an external program as an admin task and turns what it produces into the run's result. Run
 * builds the command line from the argument list, publishes input and output cache file paths
 * through environment variables for the child process, starts the process with both streams
 * redirected, and waits for it. Afterwards it deletes the input file, reads Output from the output
 * file and calls Report, which fails the run whenever anything was written to standard error.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using Automation.Foundation;
using Automation.Foundation.Data;
using Automation.Foundation.Common;

/// Assembly dependencies
using System.ComponentModel.Composition;

namespace Automation.Foundation.AdminTasks
{
    [Export("Automation.Foundation.AdminTasks.RunExecOrScript", typeof(ITask))]
    [ExportMetadata("Admin", "True")]
    public class RunExecOrScript : AutomationFoundation
    {
        #region Parameters
        
        public string executablePath;
        public List<ExeArguments> exeArguments;
        private StringBuilder errorOutput;
        private List<String> executableOutputs;
        #endregion

        /// <summary>
        /// Must run before each execution so buffers from an earlier run are not reused; Run calls
        /// it first.
        /// </summary>
        public void Init()
        {
            errorOutput = new StringBuilder();
            executableOutputs = new List<string>();
        }

        public override void Run()
        {
            Init();

            string arguments = string.Empty;
            string consoleArguments = string.Empty;
            // Arguments are joined with single spaces and secret values are masked only in the
            // logged copy: values a and b, with b secret, give a b to the process and a
            // ************ in the message.
            foreach (var arg in exeArguments)
            {
                arguments += (arguments.Length == 0) ? string.Empty : " ";
                consoleArguments += (consoleArguments.Length == 0) ? string.Empty : " ";

                arguments += arg.Value;
                consoleArguments += arg.IsSecret == true ? "************" : arg.Value;

            }

            AddMessage("Run executable: " + executablePath);
            if (!string.IsNullOrEmpty(consoleArguments))
                AddMessage("Arguments: " + consoleArguments);

            var settings = new SettingsService();

            // Write input file
            string inputFilename = string.Empty;
            if (!string.IsNullOrEmpty(Input))
            {
                inputFilename = settings.WriteCache("Input_" + RunID.ToString(), Input);
            }
            // The child process finds its input file through this environment variable; with no
            // Input it is cleared, so no earlier run's file is named.
            Environment.SetEnvironmentVariable(SettingsService.InputFilePathVariableName, inputFilename);

            // Set environment output file
            string outputFilename = "Output_" + RunID.ToString() + ".txt";
            // The child writes its result to this full cache path, which is read back into Output
            // after it exits.
            Environment.SetEnvironmentVariable(SettingsService.OutputFilePathVariableName, settings.CacheFilePath(outputFilename));

            // Run executable
            var process = new Process
            {
                StartInfo =
                {
                    FileName = executablePath,
                    Arguments = arguments,
                    CreateNoWindow = true,
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true
                }
            };
            process.OutputDataReceived += process_OutputDataReceived;
            process.ErrorDataReceived += process_ErrorDataReceived;
            process.Start();
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            // WaitForExit without a timeout also waits for the asynchronous readers to reach end
            // of stream, so both buffers are complete before Report reads them.
            process.WaitForExit();
            process.Dispose();

            // Delete input file
            settings.DeleteCacheFile(inputFilename);

            // Read output;
            Output = settings.ReadCacheFile(settings.CacheFilePath(outputFilename));

            Report();
        }

        public void Report()
        {
            string exeOutput = string.Join("\n", executableOutputs);
            // Success is decided by standard error content, not by the exit code; any captured
            // stderr line throws after the email body and messages are filled.
            if (errorOutput.ToString().Length > 0)
            {
                if (exeOutput != null && exeOutput.Length >0)
                {
                    EmailFailureBody += "Executable output:\n" + exeOutput + "\n";
                    // On failure the joined standard output replaces the value read from the
                    // output file.
                    Output = exeOutput;
                }

                EmailFailureBody += "Error output:\n" + errorOutput?.ToString();
                EmailSuccessSubject = EmailFailureSubject;
                AddMessage(errorOutput.ToString());
                throw new Exception("Executable failed...");
            }

            if (executableOutputs.Count > 0)
            {
                EmailSuccessBody += "Executable output:\n" + exeOutput;
                AddMessage(exeOutput.ToString());

            }
            else
            {
                EmailSuccessBody += "No output\n\n";
                AddMessage("No output.\n\n");
            }

            AddMessage("Executable completed.");
        }

        void process_OutputDataReceived(object sendingProcess, DataReceivedEventArgs outLine)
        {
            // Empty lines are dropped, so the joined output holds no blank lines.
            if (!String.IsNullOrEmpty(outLine.Data))
            {
                executableOutputs.Add(outLine.Data);
            }
        }

        void process_ErrorDataReceived(object sendingProcess, DataReceivedEventArgs errLine)
        {
            if (!String.IsNullOrEmpty(errLine.Data))
            {
                errorOutput.Append(errLine.Data + "\n");
            }
        }
    }
}
