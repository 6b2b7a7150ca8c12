/*
 * Exposes automation operations over WCF: AutoService implements the IAutoService contract by
 * forwarding each run request to the matching method inherited from ServiceMethods, and separately
 * reads and writes ConnectionData through SettingsService.
 */
using Automation.Foundation;
using Automation.Foundation.API;
using Automation.Foundation.Data;
using System.Threading.Tasks;
using System.ServiceModel;

namespace Automation.Service.API
{
    class AutoService : ServiceMethods, IAutoService
    {
        public bool WriteDataSettings(ConnectionData connectionData)
        {
            return new SettingsService().Save(connectionData);
        }

        public ConnectionData ReadDataSettings()
        {
            return new SettingsService().Load<ConnectionData>();
        }

        /// <summary>
        /// Explicit implementation; the body hands the call to the ServiceMethods overload with the
        /// same parameters and returns its result.
        /// </summary>
        bool IAutoService.RunTask(int taskID, int[] parameterIDs, object[] parameterValue)
        {
            return base.RunTask(taskID, parameterIDs, parameterValue);
        }

        bool IAutoService.RunTask(string taskName, string[] parameterNames, object[] parameterValue)
        {
            return base.RunTask(taskName, parameterNames, parameterValue);
        }

        bool IAutoService.RunTask(int taskID)
        {
            return base.RunTask(taskID);
        }

        bool IAutoService.RunSchedule(int scheduleTaskID)
        {
            return base.RunSchedule(scheduleTaskID);
        }
    }

    [ServiceContract()]
    public interface IAutoService
    {
        //Run Task
        [OperationContract()]
        bool RunTask(int taskID, int[] parameterIDs, object[] parameterValue);

        /// <summary>
        /// WCF requires unique operation names within a contract, so the overloads sharing the
        /// RunTask method name are published under distinct names.
        /// </summary>
        [OperationContract(Name = "RunTaskByName")]
        bool RunTask(string taskName, string[] parameterNames, object[] parameterValue);

        [OperationContract(Name = "RunTaskNoParams")]
        bool RunTask(int taskID);

        //Run Schedule
        [OperationContract]
        bool RunSchedule(int scheduleTaskID);
        
    }
}
