/*
 * Writes uploaded files into the AddIns folder under the application base directory, optionally
 * inside a sub-folder, and registers the tasks found in the files that are .NET assemblies. Run
 * resolves and creates the target folder, writes each file through PathInside, checks it with
 * AssemblyName.GetAssemblyName, and passes what TaskAssembly.Parse finds to WriteToDatabase.
 * WriteToDatabase inserts new tasks with their category and parameters, adds only missing
 * parameters to known tasks, and stores the full file list as a setting on each task.
 */
using System.Collections.Generic;
using Automation.Foundation.Data;
using System.ComponentModel.Composition;
using System.Linq;
using Automation.Foundation.Reflection;
using System.Reflection;
using System;
using System.IO;


namespace Automation.Foundation.AdminTasks
{
    [Export("Automation.Foundation.AdminTasks.LoadTaskFiles", typeof(ITask))]
    [ExportMetadata("Admin", "True")]
    [TaskMetadata("Load Task Files")]
    public class LoadTaskFiles : AutomationFoundation
    {
        const string addInsDirectory = "AddIns";
        [Parameter("List of Files")]
        public List<TaskFile> fileStreams;
        [Parameter("Category Name", required = false)]
        public string categoryName;
        [Parameter("Sub Directory", required = false)]
        public string subDirectory;
        public void Init()
        {
            EmailSuccessSubject = "Task files load completed";
            EmailFailureSubject = "Error occurred in the Task files load";
        }
        public override void Run()
        {
            Init();
            // Setting the current directory to the base directory makes the AddIns path below
            // resolve next to the application, not wherever the process was started.
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            string AddInsPath = Path.Combine(Directory.GetCurrentDirectory(), addInsDirectory);
            if (subDirectory != null && subDirectory.Length > 0)
            {
                // The sub-directory goes through the same containment check as file names, so a
                // value such as ..\Other throws instead of leaving AddIns.
                AddInsPath = PathInside(Path.Combine(Directory.GetCurrentDirectory(), addInsDirectory), subDirectory);
            }
            if (!Directory.Exists(AddInsPath))
            {
                Directory.CreateDirectory(AddInsPath);
            }

            // Files are handled one at a time, and an exception from one file stops the loop while
            // earlier files stay written and registered.
            foreach (var file in fileStreams)
            {
                string path = PathInside(AddInsPath, file.FileName);
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
                AddMessage("Writing path: " + path);
                File.WriteAllBytes(path, file.Content);
                bool ValidAssembly = false;
                // Only a missing file or a non-assembly image is caught and logged. Such a file
                // stays on disk but registers no tasks, and any other exception ends Run.
                try
                {
                    AssemblyName.GetAssemblyName(path);
                    ValidAssembly = true;
                }
                catch (FileNotFoundException)
                {
                    AddMessage("The file " + path + " cannot be found.");
                }
                catch (BadImageFormatException)
                {
                    AddMessage("The file " + path + " is not an Assembly.");
                }
                if(ValidAssembly)
                {
                    // Loaded from the file's bytes, so the file is not held open and a later
                    // upload of the same file can replace it.
                    Assembly asm = Assembly.Load(file.Content);
                    List<TaskInfo> newTasks = new TaskAssembly().Parse(asm);
                    // When Parse yields no TaskInfo entries, nothing for this file reaches the
                    // database.
                    if (newTasks.Count() > 0)
                    {
                        WriteToDatabase(newTasks);
                    }
                }
                
            }
        }
        /// <summary>
        /// Resolves relative against baseFolder and throws unless the result stays inside it. The
        /// root always ends in one separator. For base C:\App\AddIns, a.dll gives
        /// C:\App\AddIns\a.dll. Both ..\a.dll, which gives C:\App\a.dll, and ..\AddInsX\a.dll,
        /// which gives a sibling folder, fail the prefix test. A rooted relative replaces the base
        /// in Path.Combine and is rejected the same way.
        /// </summary>
        private static string PathInside(string baseFolder, string relative)
        {
            string root = Path.GetFullPath(baseFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string full = Path.GetFullPath(Path.Combine(root, relative));
            // The separator added to full lets the base folder itself pass, since C:\App\AddIns
            // plus a separator equals the root. The comparison ignores case, as Windows paths do.
            if (!(full + Path.DirectorySeparatorChar).StartsWith(root, StringComparison.OrdinalIgnoreCase))
            {
                throw new InvalidOperationException("Path " + relative + " is outside of " + baseFolder);
            }
            return full;
        }
        /// <summary>
        /// Inserts or updates each task, keyed by its unique ContractName, and stores the whole file
        /// list as a setting on each task.
        /// </summary>
        void WriteToDatabase(List<TaskInfo> tasks)
        {
            using (var dataContext = new AutomationDataContext(Data.ConnString.Automation))
            {
                int id = 0;
                foreach (var task in tasks)
                {
                    // Existing tasks keep their name, description and category. Only parameters
                    // not yet stored, matched by ObjectMemberName, are added.
                    var dbTask = dataContext.Tasks.SingleOrDefault(m => m.ContractName == task.ContractName);
                    if (dbTask != null)
                    {
                        foreach (var parameter in task.ParameterInfos)
                        {
                            var dbParameter = dataContext.TaskParameters.SingleOrDefault(m => m.TaskID == dbTask.TaskID && m.ObjectMemberName == parameter.ObjectName);
                            if (dbParameter == null)
                            {
                                // A null ParameterName falls back to the member name, and the
                                // description is copied only when a non-blank ParameterName was
                                // given.
                                var prm = new Data.TaskParameter
                                {
                                    TaskID = dbTask.TaskID,
                                    ObjectMemberName = parameter.ObjectName,
                                    ParameterName = parameter.ParameterName == null ? parameter.ObjectName : parameter.ParameterName,
                                    Required = parameter.Required,
                                    DataTypeID = parameter.DataTypeID,
                                    InterfaceTypeID = parameter.InterfaceTypeID,
                                    ListOrder = parameter.ListOrder
                                };
                                if (parameter.ParameterName != null && parameter.ParameterName.Trim().Length > 0)
                                {
                                    prm.ParameterDescription = parameter.ParameterDescription;
                                }
                                dataContext.TaskParameters.InsertOnSubmit(prm);
                            }
                        }
                        id = dbTask.TaskID;
                        dbTask.Updated = DateTime.Now;
                        // Changes are submitted per task, so tasks earlier in the list stay saved
                        // if a later one fails.
                        dataContext.SubmitChanges();
                    }
                    else
                    {
                        string catName;
                        // Only a null categoryName falls back to the task's own name as the
                        // category.
                        if (categoryName == null)
                        {
                            catName = task.TaskName;
                        }
                        else
                        {
                            catName = categoryName;
                        }
                        int catId;
                        // Both sides are trimmed before comparing, so a stored name with
                        // surrounding spaces still matches. More than one match throws.
                        var cat = dataContext.TaskCategories.SingleOrDefault(m => m.CategoryName.Trim() == catName.Trim());
                        if (cat == null)
                        {
                            var newCat = new TaskCategory
                            {
                                CategoryName = catName
                            };
                            dataContext.TaskCategories.InsertOnSubmit(newCat);
                            // Submitted at once so that the generated CategoryID is available for
                            // the new task.
                            dataContext.SubmitChanges();
                            catId = newCat.CategoryID;
                        }
                        else
                        {
                            catId = cat.CategoryID;
                        }
                        var newTask = new Data.Task
                        {
                            ContractName = task.ContractName,
                            TaskName = task.TaskName,
                            CategoryID = catId,
                            Created = DateTime.Now
                        };

                        // The new task is credited to the user of the run log row for the current
                        // RunID, when that row exists.
                        var runlog = dataContext.RunLogs.SingleOrDefault(m => m.RunID == this.RunID);
                        if (runlog != null)
                        {
                            newTask.UserID = runlog.UserID;
                        }
                        if (task.TaskDescription != null && task.TaskDescription.Trim().Length > 0)
                        {
                            newTask.TaskDescription = task.TaskDescription;
                        }
                        foreach (var parameter in task.ParameterInfos)
                        {
                            var record = new Data.TaskParameter
                            {
                                ObjectMemberName = parameter.ObjectName,
                                ParameterName = parameter.ParameterName == null ? parameter.ObjectName : parameter.ParameterName,
                                DataTypeID = parameter.DataTypeID,
                                InterfaceTypeID = parameter.InterfaceTypeID,
                                Required = parameter.Required,
                                ListOrder = parameter.ListOrder
                            };
                            if (parameter.ParameterName != null && parameter.ParameterName.Trim().Length > 0)
                            {
                                record.ParameterDescription = parameter.ParameterDescription;
                            }
                            // Parameters are added through the task's collection, so they are
                            // inserted together with it on submit.
                            newTask.TaskParameters.Add(record);
                        }

                        dataContext.Tasks.InsertOnSubmit(newTask);
                        dataContext.SubmitChanges();
                        id = newTask.TaskID;

                    }
                    // Every task of the file keeps the file list, for a missing task to be
                    // reinstalled from.
                    settings.SetSetting(SettingSet.Task, id, SettingStructure.Task.Column.TaskFiles, fileStreams, SettingKeyType.TaskInfo, true);
                }
            }
        }

        /// <summary>
        /// Used by every WriteToDatabase call of this instance to write the TaskFiles setting.
        /// </summary>
        SettingsService settings = new SettingsService();

    }
}
