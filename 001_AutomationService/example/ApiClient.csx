// Calls each operation of the Automation Service's WCF API (IAutoService) on the running
// service, at the address its App.config gives:
//   csharp -r:System.ServiceModel -r:001_AutomationService/bin/Debug/net48/AutomationService.exe \
//     001_AutomationService/example/ApiClient.csx -- TASK_ID PARAMETER_ID TASK_NAME PARAMETER_NAME VALUE SCHEDULE_TASK_ID
using System.ServiceModel;
using Automation.Service.API;

var factory = new ChannelFactory<IAutoService>(new BasicHttpBinding(), "http://127.0.0.1:8731/AutomationService/");
IAutoService api = factory.CreateChannel();
int taskID = int.Parse(Args[0]);
Console.WriteLine("RunTask(" + taskID + "): " + api.RunTask(taskID));
Console.WriteLine("RunTask(" + taskID + ", [" + Args[1] + "], [" + Args[4] + "]): " + api.RunTask(taskID, new[] { int.Parse(Args[1]) }, new object[] { Args[4] }));
Console.WriteLine("RunTask(\"" + Args[2] + "\", [\"" + Args[3] + "\"], [" + Args[4] + "]): " + api.RunTask(Args[2], new[] { Args[3] }, new object[] { Args[4] }));
Console.WriteLine("RunSchedule(" + Args[5] + "): " + api.RunSchedule(int.Parse(Args[5])));
factory.Close();
