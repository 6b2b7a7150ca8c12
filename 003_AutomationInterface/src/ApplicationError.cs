/*
 * Builds an HTML report of the last unhandled server error for the current request. The report
 * holds the user, the request URL, and the message and stack trace of the base exception, followed
 * by any inner exceptions separated by horizontal rules. Error stays null when the server has no
 * last error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Text;

namespace Automation.Interface
{
	public class ApplicationError
	{
		#region Private fields
		#endregion

		#region Public properties
		public string Error { get; set; }
		#endregion

		#region Constructors
		public ApplicationError()
		{
			// The name is read before the error test, so it is empty for anonymous requests rather
			// than absent.
			string lTmpUser = HttpContext.Current.User.Identity.Name;

			//  If we are dealing with an error, let's build a message with the error
			//  detailing the user and the last error.
			if (HttpContext.Current.Server.GetLastError() != null)
			{
				//  Get the last error (base exception)
				Exception lTmpException = HttpContext.Current.Server.GetLastError().GetBaseException();
				StringBuilder lTmpStringBuilder = new StringBuilder();
				lTmpStringBuilder.Append("<b>User: </b>");
				lTmpStringBuilder.Append(lTmpUser);
				lTmpStringBuilder.Append("<br />");
				lTmpStringBuilder.Append("<b>Request URL: </b>");
				lTmpStringBuilder.Append(HttpContext.Current.Request.Url.ToString());
				lTmpStringBuilder.Append("<br />");
				lTmpStringBuilder.Append("<b>Message: </b>");
				// Breaks the message onto a new HTML line after each " at ", so wrapped messages
				// read one frame per line.
				lTmpStringBuilder.Append(lTmpException.Message.Replace(" at ", " at<br />"));
				lTmpStringBuilder.Append("<br />");
				lTmpStringBuilder.Append("<b>Stack Trace: </b>");
				lTmpStringBuilder.Append("<br />");
				// Converts CRLF line breaks in the stack trace into HTML breaks for display in an
				// email or page.
				lTmpStringBuilder.Append(lTmpException.StackTrace.Replace("\r\n", "<br />"));
				lTmpStringBuilder.Append("<br />");

				//  Walk down the inner exceptions
				for (Exception lTmpInnerException = lTmpException.InnerException; lTmpInnerException != null; lTmpInnerException = lTmpInnerException.InnerException)
				{
					// Each inner exception gets its own block, from outermost to innermost.
					lTmpStringBuilder.Append("<hr />");
					lTmpStringBuilder.Append("<b>Message: </b>");
					lTmpStringBuilder.Append(lTmpInnerException.Message.Replace(" at ", " at<br />"));
					lTmpStringBuilder.Append("<br />");
					lTmpStringBuilder.Append("<b>Stack Trace: </b>");
					lTmpStringBuilder.Append("<br />");
					lTmpStringBuilder.Append(lTmpInnerException.StackTrace.Replace("\r\n", "<br />"));
					lTmpStringBuilder.Append("<br />");
				}
				Error = lTmpStringBuilder.ToString();
			}
		}
		#endregion

		
	}
}
