namespace Automation.Interface.UserControls.Develop
{
    public partial class UploadFiles
    {
        protected global::System.Web.UI.ScriptManager ScriptManager1;
        protected global::Telerik.Web.UI.RadUpload RadUploadDll;
        protected global::System.Web.UI.WebControls.Button btnUpload;
        protected global::System.Web.UI.WebControls.Button btnCancel;
    }
}
