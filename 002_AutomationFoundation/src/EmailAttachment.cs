/*
 * Holds an attachment's file path and a deleteFile flag.
 */
namespace Automation.Foundation
{
    public struct EmailAttachment
    {
        public string filePath;
        public bool deleteFile;
    }
}
