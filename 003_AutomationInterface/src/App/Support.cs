/*
 * Prepares a SQL Server database for the automation tables, copies definition data from one such
 * database into another, and builds readable names and descriptions for schedules. SetupDatabase
 * checks for the nas_RunLog table and, if it is missing, runs the creation script from the site's
 * scripts folder, then the admin-task script unless the database is about to receive a transfer.
 * TransferDatabase then streams eleven nas_ tables, in a fixed order, from the old connection into
 * the new one with SqlBulkCopy. Both methods report problems as a message string, where an empty
 * string means success. SetupScheduleName relies on DayAccurance for the time-of-day phrase and
 * writes the finished name and description back onto the Schedule it is given.
 */
namespace Automation.Interface.App
{
    using Automation.Foundation.Data;
    using System;
    using System.Data.Linq;
    using System.Data.SqlClient;
    using System.IO;
    using System.Linq;
    using System.Web;

    /// <summary>
    /// Holds no fields, so each call works only on its arguments and one instance can serve any
    /// number of calls.
    /// </summary>
    public class Support
    {
        /// <summary>
        /// Returns an empty string when the database is ready or already set up. When transferDb is
        /// true, the target must not yet have the schema, and the admin-task script is skipped so
        /// the task tables stay empty for TransferDatabase to fill.
        /// </summary>
        public string SetupDatabase(string connString, bool transferDb)
        {
            string message = string.Empty;

            // The data context is disposed at the end of this block, including on each of the
            // early returns below.
            using (AutomationDataContext db = new AutomationDataContext(connString))
            {
                // False here covers both a missing database and a login that cannot reach it; the
                // method then returns a fixed hint and never tries to create the database.
                if (db.DatabaseExists())
                {
                    try
                    {
                        //check if nas_ tables exist
                        string qry = @"SELECT TOP 1 'Table Exists' FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_SCHEMA = 'dbo' AND  TABLE_NAME = 'nas_RunLog'";

                        // The query returns one row when nas_RunLog exists and none otherwise;
                        // ToList runs it at once, so Any only checks the rows already fetched.
                        // That one table stands for the whole schema in this check.
                        var result = db.ExecuteQuery<string>(qry).ToList();

                        if (!result.Any())
                        {
                            // MapPath resolves a path from the site root and needs a live request,
                            // so outside a web request this step fails and the general catch below
                            // returns that error as the message.
                            StreamReader sr = new StreamReader(HttpContext.Current.Server.MapPath(@"/scripts/CreateDatabase.sql"));

                            qry = sr.ReadToEnd();

                            // GO is a batch separator read by client tools, not by the server, so
                            // it is removed to let the whole script be sent as one command.
                            qry = qry.Replace("GO", string.Empty);

                            sr.Close();

                            // The script runs as a single batch; a server error here is caught as
                            // a SqlException and its text returned.
                            db.ExecuteCommand(qry);

                            // Only a fresh database that is not the target of a transfer gets the
                            // admin tasks.
                            if (!transferDb)
                            {
                                //update with admin task
                                StreamReader sr1 = new StreamReader(HttpContext.Current.Server.MapPath(@"/scripts/AddAdminTasksToDatabase.sql"));

                                qry = sr1.ReadToEnd();

                                qry = qry.Replace("GO", string.Empty);

                                sr1.Close();

                                db.ExecuteCommand(qry);
                            }
                        }
                        else
                        {
                            // Reaching this branch means nas_RunLog already exists, so transferDb
                            // alone decides the outcome. A non-transfer call on an existing schema
                            // changes nothing and returns an empty message.
                            if (result.Any() && transferDb)
                            {
                                message = "New database to transfer definitions is not empty";
                            }
                        }
                    }
                    catch (SqlException sqlEx)
                    {
                        // Server errors from the check query or either script end the method with
                        // the server's own message text.
                        message = sqlEx.Message;

                        return message;
                    }
                    catch (Exception ex)
                    {
                        // Covers non-SQL failures such as a missing script file or no current web
                        // request.
                        message = ex.Message;

                        return message;
                    }
                }
                else
                {
                    // Returned without touching the server any further.
                    message = "Check if database exists SQL Login is db owner and credentials are correct";

                    return message;
                }
            }

            // Empty unless a transfer target already held the schema.
            return message;
        }

        /// <summary>
        /// Copies rows table by table from oldConnString to newConnString and returns any copy
        /// errors joined by spaces, or an empty string if every copy succeeded. The target is
        /// expected to be empty, as SetupDatabase with transferDb set leaves it. Each table's copy
        /// is caught separately, so one failure is recorded and the next table is still copied.
        /// Failures opening the source or running a SELECT are not caught here and reach the
        /// caller.
        /// </summary>
        public string TransferDatabase(string oldConnString, string newConnString)
        {
            string message = string.Empty;

            // One source connection serves every SELECT below, so each reader has to be closed
            // before the next ExecuteReader can run on it.
            using (SqlConnection sourceConnection = new SqlConnection(oldConnString))
            {
                sourceConnection.Open();

                // Unlike every later copy, this SqlBulkCopy is created without KeepIdentity, so
                // any identity column in the destination gets server-generated values rather than
                // the source's.
                SqlCommand cmd = new SqlCommand(@"SELECT [SetID]
                  , [KeyID]
                  , [Name]
                  , [ValueXml]
                  , [ValueJson]
                  , [ValueBinary]
                  , [Binary]
                  , [KeyTypeID]
              FROM[dbo].[nas_Settings]", sourceConnection);

                // The reader streams rows straight into the bulk copy instead of loading the table
                // into memory.
                SqlDataReader reader = cmd.ExecuteReader();

                // No column mappings are set, so SqlBulkCopy matches columns by position, and each
                // SELECT list must follow the destination table's column order. Each copy opens
                // its own connection from the connection string.
                using (SqlBulkCopy bulkCopy = new SqlBulkCopy(newConnString))
                {
                    bulkCopy.DestinationTableName = "dbo.nas_Settings";

                    try
                    {
                        // Sends every row the reader yields to the destination table.
                        bulkCopy.WriteToServer(reader);
                    }
                    catch (Exception ex)
                    {
                        // The first error is assigned; the later handlers append with a leading
                        // space instead.
                        message = ex.Message;
                    }
                    finally
                    {
                        // Closing the reader in finally frees the shared source connection for the
                        // next command even when the copy fails.
                        reader.Close();
                    }
                }

                //nas_TaskCategories
                cmd = new SqlCommand(@"SELECT [CategoryID]
                      ,[CategoryName]
                      ,[CategoryDescription]
                      ,[CategoryOptionsXml]
                      ,[OptionsJson]
                  FROM [dbo].[nas_TaskCategories]", sourceConnection);

                reader = cmd.ExecuteReader();

                // KeepIdentity keeps the source CategoryID values, so a category numbered 7 in the
                // source is still 7 in the target and task rows that carry CategoryID 7 still
                // point at it.
                using (SqlBulkCopy bulkCopy = new SqlBulkCopy(newConnString, SqlBulkCopyOptions.KeepIdentity))
                {
                    bulkCopy.DestinationTableName = "dbo.nas_TaskCategories";

                    try
                    {
                        bulkCopy.WriteToServer(reader);
                    }
                    catch (Exception ex)
                    {
                        // Errors are joined with a space, so failures A and B on two tables give
                        // "A B"; if the settings copy succeeded, the message starts with a space.
                        message += " " + ex.Message;
                    }
                    finally
                    {
                        reader.Close();
                    }
                }

                //nas_Tasks
                cmd = new SqlCommand(@"SELECT [TaskID]
                          ,[CategoryID]
                          ,[TaskName]
                          ,[TaskDescription]
                          ,[ContractName]
                          ,[Pooled]
                          ,[PoolsCount]
                          ,[Admin]
                          ,[UserID]
                          ,[Created]
                          ,[Updated]
                          ,[TaskOptionsXml]
                          ,[OptionsJson]
                      FROM [dbo].[nas_Tasks]", sourceConnection);

                // Tasks come after categories, so the CategoryID values they carry already exist
                // in the target when they arrive.
                reader = cmd.ExecuteReader();

                // Preserving TaskID matters because parameters, task users and schedule tasks all
                // carry it.
                using (SqlBulkCopy bulkCopy = new SqlBulkCopy(newConnString, SqlBulkCopyOptions.KeepIdentity))
                {
                    bulkCopy.DestinationTableName = "dbo.nas_Tasks";

                    try
                    {
                        bulkCopy.WriteToServer(reader);
                    }
                    catch (Exception ex)
                    {
                        message += " " + ex.Message;
                    }
                    finally
                    {
                        reader.Close();
                    }
                }

                //nas_TaskParameters
                cmd = new SqlCommand(@"SELECT [ParameterID]
                          ,[TaskID]
                          ,[ObjectMemberName]
                          ,[DataTypeID]
                          ,[ListOrder]
                          ,[Required]
                          ,[ParameterName]
                          ,[ParameterDescription]
                          ,[ParameterGroupID]
                          ,[InterfaceTypeID]
                          ,[ParameterOptionsXml]
                          ,[OptionsJson]
                      FROM [dbo].[nas_TaskParameters]", sourceConnection);

                // Parameter rows keep their ParameterID, which nas_ScheduleTaskParameters refers
                // to later.
                reader = cmd.ExecuteReader();

                using (SqlBulkCopy bulkCopy = new SqlBulkCopy(newConnString, SqlBulkCopyOptions.KeepIdentity))
                {
                    bulkCopy.DestinationTableName = "dbo.nas_TaskParameters";

                    try
                    {
                        bulkCopy.WriteToServer(reader);
                    }
                    catch (Exception ex)
                    {
                        message += " " + ex.Message;
                    }
                    finally
                    {
                        reader.Close();
                    }
                }

                //nas_Users
                cmd = new SqlCommand(@"SELECT [UserID]
                      ,[UserName]
                      ,[FirstName]
                      ,[LastName]
                      ,[Email]
                      ,[Active]
                      ,[UserOptionsXml]
                      ,[OptionsJson]
                  FROM [dbo].[nas_Users]", sourceConnection);

                // Users keep their UserID values, which several tables copied in this method
                // carry.
                reader = cmd.ExecuteReader();

                using (SqlBulkCopy bulkCopy = new SqlBulkCopy(newConnString, SqlBulkCopyOptions.KeepIdentity))
                {
                    bulkCopy.DestinationTableName = "dbo.nas_Users";

                    try
                    {
                        bulkCopy.WriteToServer(reader);
                    }
                    catch (Exception ex)
                    {
                        message += " " + ex.Message;
                    }
                    finally
                    {
                        reader.Close();
                    }
                }

                //nas_UserRoles
                cmd = new SqlCommand(@"SELECT [UserID]
                      ,[RoleID]
                  FROM [dbo].[nas_UserRoles]", sourceConnection);

                // RoleID values are copied unchanged; no roles table is copied here, so they rely
                // on whatever roles the destination already holds.
                reader = cmd.ExecuteReader();

                using (SqlBulkCopy bulkCopy = new SqlBulkCopy(newConnString, SqlBulkCopyOptions.KeepIdentity))
                {
                    bulkCopy.DestinationTableName = "dbo.nas_UserRoles";

                    try
                    {
                        bulkCopy.WriteToServer(reader);
                    }
                    catch (Exception ex)
                    {
                        message += " " + ex.Message;
                    }
                    finally
                    {
                        reader.Close();
                    }
                }

                //nas_TaskUsers
                cmd = new SqlCommand(@"SELECT [TaskID]
                          ,[UserID]
                          ,[CanRun]
                          ,[NotifyOnStart]
                          ,[NotifyOnSuccess]
                          ,[NotifyOnFailure]
                          ,[TaskUserOptionsXml]
                          ,[OptionsJson]
                      FROM [dbo].[nas_TaskUsers]", sourceConnection);

                // Links tasks to users along with their run and notification flags, so it needs
                // both IDs kept as in the source.
                reader = cmd.ExecuteReader();

                using (SqlBulkCopy bulkCopy = new SqlBulkCopy(newConnString, SqlBulkCopyOptions.KeepIdentity))
                {
                    bulkCopy.DestinationTableName = "dbo.nas_TaskUsers";

                    try
                    {
                        bulkCopy.WriteToServer(reader);
                    }
                    catch (Exception ex)
                    {
                        message += " " + ex.Message;
                    }
                    finally
                    {
                        reader.Close();
                    }
                }

                //nas_Schedules
                cmd = new SqlCommand(@"SELECT [ScheduleID]
                  ,[ScheduleName]
                  ,[ScheduleDescription]
                  ,[ScheduleTypeID]
                  ,[UserID]
                  ,[Recurring]
                  ,[OnetimeAccuranceDatetime]
                  ,[OccursOnceADay]
                  ,[OccursOnceTime]
                  ,[OccursEveryNumber]
                  ,[OccursEveryTimeTypeID]
                  ,[Monday]
                  ,[Tuesday]
                  ,[Wednesday]
                  ,[Thursday]
                  ,[Friday]
                  ,[Saturday]
                  ,[Sunday]
                  ,[StartingAt]
                  ,[EndingAt]
                  ,[RecursEvery]
                  ,[DayOfMonth]
                  ,[TheDay]
                  ,[DayOrderID]
                  ,[DayTypeID]
                  ,[StartDate]
                  ,[EndDate]
                  ,[HasEndDate]
                  ,[LastScheduleRun]
                  ,[Updated]
                  ,[Created]
                  ,[ScheduleOptionsXml]
                  ,[OptionsJson]
                 FROM [dbo].[nas_Schedules]", sourceConnection);

                // The whole schedule definition, including day flags and time window, is copied as
                // stored; names and descriptions are not rebuilt with SetupScheduleName.
                reader = cmd.ExecuteReader();

                using (SqlBulkCopy bulkCopy = new SqlBulkCopy(newConnString, SqlBulkCopyOptions.KeepIdentity))
                {
                    bulkCopy.DestinationTableName = "dbo.nas_Schedules";

                    try
                    {
                        bulkCopy.WriteToServer(reader);
                    }
                    catch (Exception ex)
                    {
                        message += " " + ex.Message;
                    }
                    finally
                    {
                        reader.Close();
                    }
                }

                //nas_ScheduleTasks
                cmd = new SqlCommand(@"SELECT [ScheduleTaskID]
                      ,[TaskID]
                      ,[ScheduleTaskName]
                      ,[ScheduleTaskDescription]
                      ,[Enabled]
                      ,[Comment]
                      ,[NotifyOnlyUser]
                      ,[PriorityID]
                      ,[UserID]
                      ,[Created]
                      ,[Updated]
                      ,[ScheduleTaskOptionsXml]
                      ,[OptionsJson]
                  FROM [dbo].[nas_ScheduleTasks]", sourceConnection);

                // Schedule tasks keep their ScheduleTaskID, which the two remaining tables refer
                // to.
                reader = cmd.ExecuteReader();

                using (SqlBulkCopy bulkCopy = new SqlBulkCopy(newConnString, SqlBulkCopyOptions.KeepIdentity))
                {
                    bulkCopy.DestinationTableName = "dbo.nas_ScheduleTasks";

                    try
                    {
                        bulkCopy.WriteToServer(reader);
                    }
                    catch (Exception ex)
                    {
                        message += " " + ex.Message;
                    }
                    finally
                    {
                        reader.Close();
                    }
                }

                //nas_ScheduleTaskParameters
                cmd = new SqlCommand(@"SELECT [ScheduleTaskID]
                      ,[ParameterID]
                      ,[ParameterXml]
                      ,[ParameterJson]
                      ,[ParameterBinary]
                  FROM [dbo].[nas_ScheduleTaskParameters]", sourceConnection);

                // Parameter values are copied in XML, JSON and binary form exactly as stored.
                reader = cmd.ExecuteReader();

                using (SqlBulkCopy bulkCopy = new SqlBulkCopy(newConnString, SqlBulkCopyOptions.KeepIdentity))
                {
                    bulkCopy.DestinationTableName = "dbo.nas_ScheduleTaskParameters";

                    try
                    {
                        bulkCopy.WriteToServer(reader);
                    }
                    catch (Exception ex)
                    {
                        message += " " + ex.Message;
                    }
                    finally
                    {
                        reader.Close();
                    }
                }

                //nas_TaskSchedules
                cmd = new SqlCommand(@"SELECT [ScheduleTaskID]
                      ,[ScheduleID]
                  FROM [dbo].[nas_TaskSchedules]", sourceConnection);

                // The link between schedule tasks and schedules is copied last, after both sides
                // are in place.
                reader = cmd.ExecuteReader();

                using (SqlBulkCopy bulkCopy = new SqlBulkCopy(newConnString, SqlBulkCopyOptions.KeepIdentity))
                {
                    bulkCopy.DestinationTableName = "dbo.nas_TaskSchedules";

                    try
                    {
                        bulkCopy.WriteToServer(reader);
                    }
                    catch (Exception ex)
                    {
                        message += " " + ex.Message;
                    }
                    finally
                    {
                        reader.Close();
                    }
                }
            }

            // Empty only when all eleven copies succeeded.
            return message;
        }

        /// <summary>
        /// Fills ScheduleName and ScheduleDescription on the given schedule in memory; nothing is
        /// saved. A one-time schedule must have OnetimeAccuranceDatetime set, and a schedule with
        /// HasEndDate must have EndDate set, or reading Value throws.
        /// </summary>
        public void SetupScheduleName(Schedule schedule)
        {
            string name = string.Empty;
            string description = string.Empty;

            if (!schedule.Recurring)
            {
                name = "Single";

                // Uses the current culture's short date and short time formats.
                description = "One-time occurrence at: " + schedule.OnetimeAccuranceDatetime.Value.ToShortDateString() +
                                " " + schedule.OnetimeAccuranceDatetime.Value.ToShortTimeString();
            }
            else
            {
                // A ScheduleTypeID that matches no case leaves both name and description empty,
                // although an end date is still appended below.
                switch (schedule.ScheduleTypeID)
                {
                    case (byte)ScheduleTypeID.Daily:
                        {
                            name = "Daily";

                            // For example, once a day at 9:00 with RecursEvery 2 gives "Once a day
                            // at: 9:00 AM every 2 day(s)" in an en-US culture.
                            description = DayAccurance(schedule);

                            description += " every " + schedule.RecursEvery.ToString() + " day(s)";

                            break;
                        }
                    case (byte)ScheduleTypeID.Weekly:
                        {
                            name = "Weekly";

                            description = DayAccurance(schedule);

                            // Collects the chosen days in Monday-to-Sunday order, each followed by
                            // ", ".
                            string s = string.Empty;

                            if (schedule.Monday)
                            {
                                s += "Monday, ";
                            }

                            if (schedule.Tuesday)
                            {
                                s += "Tuesday, ";
                            }

                            if (schedule.Wednesday)
                            {
                                s += "Wednesday, ";
                            }

                            if (schedule.Thursday)
                            {
                                s += "Thursday, ";
                            }

                            if (schedule.Friday)
                            {
                                s += "Friday, ";
                            }

                            if (schedule.Saturday)
                            {
                                s += "Saturday, ";
                            }

                            if (schedule.Sunday)
                            {
                                s += "Sunday, ";
                            }

                            // TrimEnd strips the trailing comma and space, so Monday and Friday
                            // become "Monday, Friday". With no day chosen the text reads " on "
                            // followed by nothing.
                            description += " on " + s.TrimEnd(new char[] { ',', ' ' });

                            description += " every " + schedule.RecursEvery.ToString() + " week(s)";

                            break;
                        }
                    case (byte)ScheduleTypeID.Monthly:
                        {
                            name = "Monthly";

                            description = DayAccurance(schedule);

                            // TheDay selects the ordinal form, such as "second weekday"; otherwise
                            // the numeric DayOfMonth is used.
                            if (schedule.TheDay)
                            {
                                string w = string.Empty;

                                // A DayOrderID matching none of these checks leaves w empty, so
                                // the day type then starts with a space.
                                if (schedule.DayOrderID == (byte)ScheduleDayOrderID.last)
                                {
                                    w = "last";
                                }

                                if (schedule.DayOrderID == (byte)ScheduleDayOrderID.first)
                                {
                                    w = "first";
                                }

                                if (schedule.DayOrderID == (byte)ScheduleDayOrderID.second)
                                {
                                    w = "second";
                                }

                                if (schedule.DayOrderID == (byte)ScheduleDayOrderID.third)
                                {
                                    w = "third";
                                }

                                if (schedule.DayOrderID == (byte)ScheduleDayOrderID.fourth)
                                {
                                    w = "fourth";
                                }

                                if (schedule.DayTypeID == (byte)ScheduleDayTypeID.Monday)
                                {
                                    w += " Monday";
                                }

                                if (schedule.DayTypeID == (byte)ScheduleDayTypeID.Tuesday)
                                {
                                    w += " Tuesday";
                                }

                                if (schedule.DayTypeID == (byte)ScheduleDayTypeID.Wednesday)
                                {
                                    w += " Wednesday";
                                }

                                if (schedule.DayTypeID == (byte)ScheduleDayTypeID.Thursday)
                                {
                                    w += " Thursday";
                                }

                                if (schedule.DayTypeID == (byte)ScheduleDayTypeID.Friday)
                                {
                                    w += " Friday";
                                }

                                if (schedule.DayTypeID == (byte)ScheduleDayTypeID.Saturday)
                                {
                                    w += " Saturday";
                                }

                                if (schedule.DayTypeID == (byte)ScheduleDayTypeID.Sunday)
                                {
                                    w += " Sunday";
                                }

                                if (schedule.DayTypeID == (byte)ScheduleDayTypeID.day)
                                {
                                    w += " day";
                                }

                                if (schedule.DayTypeID == (byte)ScheduleDayTypeID.weekday)
                                {
                                    w += " weekday";
                                }

                                // The weekendDay type renders as the single word "weekend".
                                if (schedule.DayTypeID == (byte)ScheduleDayTypeID.weekendDay)
                                {
                                    w += " weekend";
                                }

                                // For example, DayOrderID first with DayTypeID Friday gives " on
                                // the first Friday".
                                description += " on the " + w;
                            }
                            else
                            {
                                // A plain number with no ordinal suffix: DayOfMonth 15 with
                                // RecursEvery 3 ends as " on the 15 of every 3 month(s)".
                                description += " on the " + schedule.DayOfMonth.ToString();
                            }

                            description += " of every " + schedule.RecursEvery.ToString() + " month(s)";
                            break;
                        }
                }

                // Only recurring schedules get an end date in their description.
                if (schedule.HasEndDate)
                {
                    description += ", ends on " + schedule.EndDate.Value.ToShortDateString();
                }
            }

            schedule.ScheduleName = name;
            schedule.ScheduleDescription = description;
        }

        /// <summary>
        /// Builds the time-of-day phrase for a schedule and is called by SetupScheduleName for each
        /// recurring type. Times use the current culture's short time format.
        /// </summary>
        public string DayAccurance(Schedule s)
        {
            if (s.OccursOnceADay)
            {
                // OccursOnceTime is used only in this branch; the StartingAt and EndingAt window
                // is ignored.
                return "Once a day at: " + s.OccursOnceTime.ToShortTimeString();
            }
            else
            {
                string occ = string.Empty;

                // The window is built up front and added to every repeating form.
                string time = " between " + s.StartingAt.ToShortTimeString() + " and " + s.EndingAt.ToShortTimeString();

                // A unit that matches none of these cases leaves occ empty, giving text such as
                // "Every 15 (s) between ...".
                switch (s.OccursEveryTimeTypeID)
                {
                    case (byte)ScheduleTimeTypeID.hour:
                        {
                            occ = "hour";

                            break;
                        }
                    case (byte)ScheduleTimeTypeID.minute:
                        {
                            occ = "minute";

                            break;
                        }
                    case (byte)ScheduleTimeTypeID.second:
                        {
                            occ = "second";

                            break;
                        }
                }

                // For example, OccursEveryNumber 15 in minutes from 8:00 to 17:00 gives "Every 15
                // minute(s) between 8:00 AM and 5:00 PM" in an en-US culture.
                return "Every " + s.OccursEveryNumber.ToString() + " " + occ + "(s)" + time;
            }
        }
    }
}
