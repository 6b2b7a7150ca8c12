/*
 * A task exported through MEF that writes its optional user comment to the console, or a fixed
 * message when none is given.
 */
using Automation.Foundation;
using System;
using System.ComponentModel.Composition;

namespace Automation.Catalogs
{
    [Export("4574464f-29ff-4331-9013-8ab7d342b9e7", typeof(ITask))]
    [TaskMetadata("Hello World", "Automation System Test. Can be deleted.")]
    public class HelloWorld : AutomationFoundation
    {
        [Parameter("User Comment", required = false)]
        public string UserComment = null;

        public override void Run()
        {
            // A comment of only whitespace, such as "  ", trims to length 0 and counts as absent.
            if (this.UserComment != null && this.UserComment.Trim().Length > 0)
            {
                // With no separator or newline, the comment "hi" prints as "User comment:hi".
                Console.Write("User comment:");
                Console.Write(this.UserComment);
            }
            else
            {
                Console.Write("No user comment");
            }
        }
    }
}
