/*
 * Serializable carrier for one file: its name and name parts, content type, length and raw bytes.
 */
using System;

namespace Automation.Foundation
{
	[Serializable]
	public class TaskFile
	{
		public string FileName { get; set; }
		public string FileExtention { get; set; }
		public string FileNameWithoutExtension { get; set; }
		public long ContentLenght { get; set; }
		public string ContentType { get; set; }
		public byte[] Content { get; set; }
	}
}
