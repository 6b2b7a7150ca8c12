/*
 * Recovers a run whose task could not be found in the loaded libraries. It reads the task's stored
 * files from the Task settings, writes each one into the AddIns folder under the application base
 * directory, and inspects every file that is a .NET assembly for task exports. If any export
 * carries this run's ContractName, the task is restarted with a message. Otherwise, or when no
 * files are stored, the run fails with an exception naming the machine.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Linq;
using System.ComponentModel.Composition;
using Automation.Foundation;
using Automation.Foundation.Data;
using Automation.Foundation.Reflection;

namespace Automation.Foundation.AdminTasks
{
    [Export("Automation.Foundation.Support.MissingTask", typeof(ITask))]
    [ExportMetadata("Admin", "True")]
    class MissingTask : AutomationFoundation
    {
        const string addInsDirectory = "AddIns";
        SettingsService settings = new SettingsService();

        public override void Run()
        {
            string machineName = Environment.MachineName;
            string exMessage = "Cannot find the task to run in dll libraries on " + machineName + " machine. Check if task dll was installed.";
            if (settings.Exists(SettingSet.Task, TaskID, SettingStructure.Task.Column.TaskFiles))
            {
                List<TaskFile> taskFiles = settings.GetSetting<List<TaskFile>>(SettingSet.Task, TaskID, SettingStructure.Task.Column.TaskFiles, true);
                // Sets the process-wide current directory to the application base so the relative
                // AddIns folder resolves beside the executable.
                Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
                string addInsDir = Path.GetFullPath(Path.Combine(Directory.GetCurrentDirectory(), addInsDirectory));
                // Every stored file is written even after a match is found; the flag only chooses
                // between restart and failure once the loop ends.
                bool moveTaskForward = false;
                foreach (var taskFile in taskFiles)
                {
                    string path = Path.GetFullPath(Path.Combine(addInsDir, taskFile.FileName));
                    // GetFullPath has already resolved any .. segments, so a stored name such as
                    // ..\x.dll becomes a path outside AddIns and is refused before anything is
                    // written.
                    if (!IsInsideDirectory(addInsDir, path))
                        throw new UnauthorizedAccessException("Task file name is outside of the " + addInsDirectory + " directory: " + taskFile.FileName);
                    if (File.Exists(path)) File.Delete(path);
                    File.WriteAllBytes(path, taskFile.Content);

                    bool isAssembly = false;
                    try
                    {
                        // Only reads the assembly identity; support files that are not assemblies
                        // raise BadImageFormatException and stay on disk without being loaded.
                        AssemblyName.GetAssemblyName(path);
                        isAssembly = true;
                    }
                    catch (System.IO.FileNotFoundException)
                    {
                        AddMessage("The file " + path + " cannot be found.");
                    }
                    catch (System.BadImageFormatException)
                    {
                        AddMessage("The file " + path + " is not an Assembly.");
                    }
                    
                    if (isAssembly)
                    {
                        Assembly newDLL = Assembly.LoadFile(path);
                        List<TaskInfo> taskInfos = new TaskAssembly().Parse(newDLL);
                        if (taskInfos.Count() > 0 && taskInfos.Any(m => m.ContractName == ContractName))
                            moveTaskForward = true;
                    }
                }
                if(moveTaskForward)
                {
                    RestartTask("Task files are installed to " + machineName + " machine and task is restarded.");
                }
                else
                {
                    throw new Exception(exMessage);
                }        
            }
            else
            {
                throw new Exception(exMessage);
            }
        }

        private static bool IsInsideDirectory(string directory, string path)
        {
            // A trailing separator is added so a sibling such as AddInsOld fails the prefix test
            // against AddIns; the folder path itself, lacking that separator, also does not count
            // as inside.
            string root = directory.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return path.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }
    }
}
