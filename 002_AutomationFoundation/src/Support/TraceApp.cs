/*
 * Appends a line of text to a file in the current directory (trace.txt unless another name is
 * given), but only when the caller's flag is true. DeleteTrace removes the default file.
 */
using System.IO;
using System.ComponentModel.Composition.Hosting;
using Automation.Foundation.Common;

namespace Automation.Foundation.Support
{
	public class TraceApp
	{
		public static void Write(bool write, string contents)
		{
			TraceApp.Write(write, contents, "trace.txt");
		}

		public static void Write(bool write, string contents, string fileName)
		{
			if (!write) return;

			StreamWriter objStreamWriter = new StreamWriter(new FileStream(Directory.GetCurrentDirectory() + "\\" + fileName, FileMode.OpenOrCreate, FileAccess.Write));

			// OpenOrCreate opens at position zero, so without this seek new text would overwrite
			// the existing lines.
			objStreamWriter.BaseStream.Seek(0, SeekOrigin.End);
			objStreamWriter.WriteLine(contents);
			objStreamWriter.Flush();
			objStreamWriter.Close();
		}

		public static void DeleteTrace()
		{
			System.IO.File.Delete(Directory.GetCurrentDirectory() + "\\trace.txt");
		}
	} //TraceApp
}
