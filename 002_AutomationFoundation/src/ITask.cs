/*
 * Contract every task exposes: open, run, message and exception hooks, a RunID, a NotifyOnlyPerson
 * string, and IDisposable.
 */
using System;
using Automation.Foundation.Data;

namespace Automation.Foundation
{
    public interface ITask:IDisposable
    {
        void Open();

        void HandleException(Exception exception);
        void AddMessage(String message);
        void Run();

        long RunID { get;  set; }

        String NotifyOnlyPerson { get; set; }
    }
}
