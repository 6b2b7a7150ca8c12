/*
 * Run status values starting at 1, and linked-schedule trigger events numbered from 0.
 */
namespace Automation.Foundation.Data
{
    public enum Linced
    {
        Submitted = 1,
        Queued,
        Running,
        Failed,
        Completed
    }

    public enum LinkedScheduleEventID
    {
        OnSuccess = 0,
        OnFailure,
        Always,
        OnOutputFlag
    }
}
