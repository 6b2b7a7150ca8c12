/*
 * Turns uploaded files into a queued run of a file-loading task. Each file is copied into a
 * TaskFile with its name parts, content type, length and bytes. The first task whose ContractName
 * equals SettingsService.LoadTaskFilesContractName gets a RunLog. The log carries the file list as
 * a binary parameter and, when category_name was passed, that name as an XML parameter. It is
 * inserted with Submitted status and Admin priority. If no such task exists nothing is queued, but
 * a startup script closing the window is registered in both cases.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;

// Upload Telerik AJAX controls
using Telerik.Web.UI;
using System.IO;
using Automation.Foundation.Data;
using System.Linq;
using Automation.Foundation;

namespace Automation.Interface.UserControls.Develop
{
    public partial class UploadFiles : System.Web.UI.UserControl
    {
        private Automation.Foundation.Data.AutomationDataContext dataContext = new Automation.Foundation.Data.AutomationDataContext(Automation.Foundation.Data.ConnString.Automation);
        /// <summary>
        /// Returns an empty string when category_name is absent or empty; the length check below
        /// relies on this.
        /// </summary>
        private string CategoryName
        {
            get
            {
                if (Request.QueryString["category_name"] != null && Request.QueryString["category_name"].Length > 0)
                {
                    return Request.QueryString["category_name"].ToString();
                }
                return string.Empty;
            }
        }

        private UserInfo userInfo = new UserInfo();

        protected void Page_Load(object sender, EventArgs e)
        {
        }

        protected void btnCancel_Click(object sender, EventArgs e)
        {
            string script = "<script>CloseOnSubmit()</script>";
            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "CloseOnSubmit", script, false);
        }

        protected void btnUpload_Click(object sender, EventArgs e)
        {
            List<Automation.Foundation.TaskFile> filesList = new List<Automation.Foundation.TaskFile>();
            // Each file's stream is copied fully into memory so its bytes can be serialized
            // together with the rest of the list.
            for (int i = 0; i < RadUploadDll.UploadedFiles.Count; i++)
            {
                Stream sourceStream = RadUploadDll.UploadedFiles[i].InputStream;
                MemoryStream memoryStream = new MemoryStream();
                sourceStream.CopyTo(memoryStream);

                Automation.Foundation.TaskFile file = new Automation.Foundation.TaskFile();
                file.FileName = RadUploadDll.UploadedFiles[i].GetName();
                file.FileExtention = RadUploadDll.UploadedFiles[i].GetExtension();
                file.FileNameWithoutExtension = RadUploadDll.UploadedFiles[i].GetNameWithoutExtension();
                file.ContentType = RadUploadDll.UploadedFiles[i].ContentType;
                file.ContentLenght = RadUploadDll.UploadedFiles[i].ContentLength;
                file.Content = memoryStream.ToArray();
                filesList.Add(file);

                memoryStream.Dispose();
            }

            // If several tasks share the contract name, only the first one is used.
            IQueryable<Automation.Foundation.Data.Task> tasks = dataContext.Tasks.Where(m => m.ContractName == Foundation.SettingsService.LoadTaskFilesContractName);
            if (tasks.Any())
            {
                Automation.Foundation.Data.Task task = tasks.First();
                RunLog log = new RunLog();
                log.TaskID = task.TaskID;
                log.StatusID = (byte)StatusID.Submitted;

                // Binary [0] - TaskFile[]
                RunParameter filesInput = new RunParameter();
                // The task needs exactly one parameter whose ObjectMemberName is fileStreams; with
                // none, SingleOrDefault yields null and reading ParameterID throws.
                filesInput.ParameterID = task.TaskParameters.SingleOrDefault(m => m.ObjectMemberName == "fileStreams").ParameterID;
                filesInput.ParameterBinary = Automation.Foundation.Common.Serialization.SerializeToBinary(filesList);
                log.RunParameters.Add(filesInput);

                // XML [1] - Name of the folder in target repository
                if (CategoryName.Length > 0)
                {
                    // Without a category name, the categoryName parameter is left out of the run.
                    RunParameter categoryNameInput = new RunParameter();
                    categoryNameInput.ParameterID = task.TaskParameters.SingleOrDefault(m => m.ObjectMemberName == "categoryName").ParameterID;
                    categoryNameInput.ParameterXml = Automation.Foundation.Common.Serialization.SerializeToString(CategoryName);
                    log.RunParameters.Add(categoryNameInput);
                }

                // Queue time is the server's local time.
                log.QueueTime = DateTime.Now;
                log.PriorityID = (byte)PriorityID.Admin;
                log.UserID = userInfo.UserID;


                dataContext.RunLogs.InsertOnSubmit(log);
                // The log and its run parameters are inserted by a single SubmitChanges.
                dataContext.SubmitChanges();
            }

            string script = "<script>CloseOnSubmit()</script>";
            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "CloseOnSubmit", script, false);
        }
    }
}
