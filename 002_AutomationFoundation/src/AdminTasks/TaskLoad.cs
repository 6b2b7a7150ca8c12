/*
 * Admin task that uploads a file, such as a task library, into the AddIns folder beside the
 * application or into a subfolder of it. Run resolves the target folder and file to full paths,
 * refuses any that leave AddIns, creates the folder if needed, and replaces an existing file with
 * the uploaded bytes.
 */
using System;
using System.Data.Linq;
using Automation.Foundation.Data;
using System.IO;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using Automation.Foundation.Common;

namespace Automation.Foundation.AdminTasks
{
    [Export("0b8682a8-de76-4386-8f96-682301121e6f", typeof(ITask))]
    [ExportMetadata("Admin", "True")]
    [TaskMetadata("Load Task File", "Upload task dll and support files")]
    public class TaskLoad : AutomationFoundation
    {
        const string addInsDirectory = "AddIns";

        #region Parameters
        [Parameter("File Stream of Bytes")]
        public byte[] fileStream;

        [Parameter("File Name")]
        public string fileName;

        [Parameter("Category Name", required = false)]
        public string categoryName;

        [Parameter("Sub Directory", "Subdirectory of AddIns directory to write task dll",required =false)]
        public string subDirectory;



        #endregion

        private AutomationDataContext dataContext = new AutomationDataContext(ConnString.Automation);

        public void Init()
        {
            // Subjects are built from fileName, so Init must follow parameter assignment; Run
            // calls it first.
            EmailSuccessSubject = fileName + " file load completed";
            EmailFailureSubject = "Error occurred in " + fileName + " file load";
        }

        public override void Run()
        {
            Init();

            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            string addInsRoot = Path.GetFullPath(Path.Combine(Directory.GetCurrentDirectory(), addInsDirectory));
            string addInsDir = addInsRoot;
            if(subDirectory!=null && subDirectory.Length>0)
            {
                addInsDir = Path.GetFullPath(Path.Combine(addInsRoot, subDirectory));
            }

            // The root itself is allowed separately because IsInsideDirectory needs a separator
            // after the root, which a bare root path lacks.
            if (!string.Equals(addInsDir, addInsRoot, StringComparison.OrdinalIgnoreCase) && !IsInsideDirectory(addInsRoot, addInsDir))
                throw new UnauthorizedAccessException("Sub directory is outside of the " + addInsDirectory + " directory: " + subDirectory);

            string addIn = Path.GetFullPath(Path.Combine(addInsDir, fileName));
            // The file is checked against the root, not the subfolder: with subDirectory sub, a
            // file name ..\x.dll lands directly in AddIns and is accepted, while ..\..\x.dll is
            // refused.
            if (!IsInsideDirectory(addInsRoot, addIn))
                throw new UnauthorizedAccessException("File name is outside of the " + addInsDirectory + " directory: " + fileName);

            if (!Directory.Exists(addInsDir)) Directory.CreateDirectory(addInsDir);

            if (File.Exists(addIn)) File.Delete(addIn);

            AddMessage("Writing path: " + addIn);
            File.WriteAllBytes(addIn, fileStream);
        }

        private static bool IsInsideDirectory(string directory, string path)
        {
            // Appending the separator keeps a sibling like AddInsOld from matching the prefix
            // AddIns.
            string root = directory.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return path.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }
    }
}
