/*
 * Polls the automation database for enabled schedules and queues a RunLog for schedules whose
 * timing rule matches the current moment. Update drives the whole pass: it resets the shared Tasks
 * and ScheduleToUpdates lists and the polling period, walks each schedule through one-time, daily,
 * weekly or monthly checks, and hands matching days to DayAccurance, which applies the time-of-day
 * rule and appends to both lists through Task. After the loop, one submission inserts the queued
 * runs and stamps each schedule's last run, and a SQL command from settings then fills the run
 * parameters. DayAccurance and Task depend on Update having reset that state first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Automation.Foundation;
using Automation.Foundation.Common;
using Automation.Foundation.Data;
using Automation.Service.Properties;

namespace Automation.Service.Rutine {
    public class SchedulesToRun {
        /// <summary>
        /// Polling period in milliseconds, copied from settings at the start of each Update; the
        /// seconds rule in DayAccurance divides by it, so it is only meaningful after Update has
        /// set it.
        /// </summary>
        internal double PollingFrequencyMS { get; set; }
        /// <summary>
        /// Runs queued during the current pass; rebuilt on every Update, inserted in one batch,
        /// then used to key the parameter update command.
        /// </summary>
        internal List<RunLog> Tasks { get; set; }
        /// <summary>
        /// Last-run stamps gathered during the pass and written to the Schedule rows just before
        /// the batch is submitted.
        /// </summary>
        internal List<ScheduleToUpdate> ScheduleToUpdates { get; set; }

        /// <summary>
        /// Evaluates every schedule once against the current local clock. Several rules only match
        /// at particular moments (a one-minute window, exact multiples of an interval), so whether
        /// a run is queued depends on this being called at each polling period.
        /// </summary>
        public void Update() {
            // The data context lives for the whole pass, so the inserts, the schedule updates and
            // the parameter commands all go through it.
            using (var db = new AutomationDataContext(ConnString.Automation)) {
                Tasks = new List<RunLog>();
                ScheduleToUpdates = new List<ScheduleToUpdate>();
                PollingFrequencyMS = Settings.Default.PollingFrequencyMS;
                // Takes the Schedule of each TaskSchedule whose ScheduleTask is enabled.
                var schedules = (from p in db.TaskSchedules where p.ScheduleTask.Enabled select p.Schedule);
                foreach (var s in schedules) {
                    // One-time schedules: once the occurrence time has passed, the run is queued
                    // and LastScheduleRun is set to that same occurrence time, so the inequality
                    // check above rejects it on every later poll. A null occurrence time never
                    // runs.
                    if (!s.Recurring) {
                        //One time scheduled using Local Time
                        if (s.OnetimeAccuranceDatetime != null &&
                            s.OnetimeAccuranceDatetime != s.LastScheduleRun) {
                            if (DateTime.Now > s.OnetimeAccuranceDatetime) {
                                // Only the first ScheduleTask linked to the schedule is queued;
                                // First throws if the schedule has none.
                                Tasks.Add(Task(s.TaskSchedules.Select(m => m.ScheduleTask).First()));
                                // Add Schedule informations to update lastRun property
                                ScheduleToUpdates.Add(new ScheduleToUpdate {
                                    ScheduleID = s.ScheduleID,
                                    LastScheduleTime = (DateTime)s.OnetimeAccuranceDatetime
                                });
                            }
                        }
                    } else {
                        // check out the time is in the running range in StartingAt EndingAt
                        if (DateTime.Now.TimeOfDay >= s.StartingAt.TimeOfDay &&
                            DateTime.Now.TimeOfDay <= s.EndingAt.TimeOfDay) {
                                    // within the EnableDate range if specified
                                    if (s.StartDate == null || DateTime.Now.Date >= s.StartDate.Value.Date) {
                                        // Recurring schedules reach this point only when the time
                                        // of day lies inclusively between StartingAt and EndingAt
                                        // and today falls within StartDate and, when HasEndDate is
                                        // set, EndDate; a null bound is treated as open.
                                        if (!s.HasEndDate || s.EndDate == null || DateTime.Now.Date <= s.EndDate.Value.Date) {
                                    // Day is the fallback for a ScheduleTypeID that is not daily,
                                    // weekly or monthly; such schedules are counted in days but
                                    // match none of the branches below, so nothing is queued for
                                    // them.
                                    DateInterval dateInterval = DateInterval.Day;
                                    //get the number of intervals (day) to next scheduled time compare to RecursEvery periodwise 
                                    // A schedule with no start date counts from its creation.
                                    DateTime lastScheduleRun = s.LastScheduleRun ?? s.StartDate ?? s.Created;
                                    switch (s.ScheduleTypeID) {
                                        //Daily
                                        case (byte)ScheduleTypeID.Daily:
                                            dateInterval = DateInterval.Day;
                                            break;
                                        //Weekly
                                        case (byte)ScheduleTypeID.Weekly:
                                            dateInterval = DateInterval.WeekOfYear;
                                            break;
                                        //Monthly
                                        case (byte)ScheduleTypeID.Monthly:
                                            dateInterval = DateInterval.Month;
                                            break;
                                    }
                                    // Only every RecursEvery-th period is eligible. Example:
                                    // weekly with RecursEvery 2 and three weeks counted since
                                    // lastScheduleRun gives 3 % 2 = 1 and is skipped; four weeks
                                    // gives 0 and passes. RecursEvery is the divisor, so it must
                                    // be nonzero.
                                    if (DateAndTime.DateDiff(dateInterval, lastScheduleRun, DateTime.Now) % s.RecursEvery == 0) {
                                        // Recurring Daily Task
                                        if (s.ScheduleTypeID == (byte)ScheduleTypeID.Daily) {
                                            DayAccurance(s);
                                            // Recurring Weekly Task
                                        } else if (s.ScheduleTypeID == (byte)ScheduleTypeID.Weekly) {
                                            // A continue inside these cases applies to the
                                            // enclosing foreach, so a weekday not ticked on the
                                            // schedule skips straight to the next schedule without
                                            // reaching DayAccurance.
                                            switch (DateTime.Today.DayOfWeek) {
                                                case DayOfWeek.Monday:
                                                    if (!s.Monday) {
                                                        continue;
                                                    }
                                                    break;
                                                case DayOfWeek.Tuesday:
                                                    if (!s.Tuesday) {
                                                        continue;
                                                    }
                                                    break;
                                                case DayOfWeek.Wednesday:
                                                    if (!s.Wednesday) {
                                                        continue;
                                                    }
                                                    break;
                                                case DayOfWeek.Thursday:
                                                    if (!s.Thursday) {
                                                        continue;
                                                    }
                                                    break;
                                                case DayOfWeek.Friday:
                                                    if (!s.Friday) {
                                                        continue;
                                                    }
                                                    break;
                                                case DayOfWeek.Saturday:
                                                    if (!s.Saturday) {
                                                        continue;
                                                    }
                                                    break;
                                                case DayOfWeek.Sunday:
                                                    if (!s.Sunday) {
                                                        continue;
                                                    }
                                                    break;
                                            }
                                            // Reached only when today's weekday flag is set.
                                            DayAccurance(s);
                                            // Recurring Monthly Task
                                        } else if (s.ScheduleTypeID == (byte)ScheduleTypeID.Monthly) {
                                            // Day of month pattern unless TheDay pattern is set
                                            if (!s.TheDay) {
                                                // Month has the same days
                                                if (DateTime.Now.Day == s.DayOfMonth) {
                                                    // With the plain day-of-month pattern, a DayOfMonth
                                                    // beyond the month's length (31 in April, for
                                                    // example) matches no day that month.
                                                    DayAccurance(s);
                                                }
                                            } else {
                                                // TheDay pattern: DayOrderID picks the occurrence
                                                // (1-based, or the last marker) and DayTypeID picks
                                                // what is counted: a calendar day, a weekday, a
                                                // weekend day, or a named day of the week.
                                                int orderID = s.DayOrderID;
                                                int typeID = s.DayTypeID;
                                                DateTime today = DateTime.Today;
                                                // days in current month
                                                int daysInMonth = DateTime.DaysInMonth(today.Year, today.Month);
                                                DayOfWeek dayInWeekOfMonth = DayOfWeek.Monday;
                                                // Day of the month by order number
                                                if (typeID == (int)ScheduleDayTypeID.day) {
                                                    //last day in month
                                                    if (orderID == (int)ScheduleDayOrderID.last) {
                                                        // For the calendar-day type the order number is
                                                        // compared directly with the day of the month,
                                                        // except that the last marker matches the month's
                                                        // final day (28 to 31).
                                                        if (DateTime.Now.Day == daysInMonth) {
                                                            DayAccurance(s);
                                                        }
                                                        //order number
                                                    } else if (DateTime.Now.Day == orderID) {
                                                        DayAccurance(s);
                                                    }
                                                    // every weekday in month i.e. everyWeekday in mnth
                                                } else if (typeID == (int)ScheduleDayTypeID.weekday) {
                                                    // Weekday dates of the current month in ascending
                                                    // order; the order number indexes it from 1, so
                                                    // order 3 matches the third Monday-to-Friday date of
                                                    // the month.
                                                    List<DateTime> weekdays = GetWeekdays(daysInMonth);
                                                    //last weekday in month
                                                    if (orderID == (int)ScheduleDayOrderID.last) {
                                                        if (today.Day == weekdays[weekdays.Count() - 1].Day) {
                                                            DayAccurance(s);
                                                        }
                                                        //order number
                                                    } else {
                                                        // orderID is used as a 1-based index here, so it
                                                        // must lie between 1 and the month's weekday count.
                                                        if (today.Day == weekdays[orderID - 1].Day) {
                                                            DayAccurance(s);
                                                        }
                                                    }
                                                    //every weekend dqy in month i.e. everyWeekendday in mnth
                                                } else if (typeID == (int)ScheduleDayTypeID.weekendDay) {
                                                    // Saturdays and Sundays of the month in date order;
                                                    // a month with four full weekends holds eight
                                                    // entries, and an order number above the count
                                                    // matches nothing.
                                                    List<DateTime> weekendDays = GetWeekends(daysInMonth);
                                                    //last weekendday in month
                                                    if (orderID == (int)ScheduleDayOrderID.last) {
                                                        if (today.Day == weekendDays[weekendDays.Count() - 1].Day) {
                                                            DayAccurance(s);
                                                        }
                                                        // check the order number if there is sunday or saturday first and 2nd second..
                                                    } else if (orderID <= weekendDays.Count()) {
                                                        if (today.Day == weekendDays[orderID - 1].Day) {
                                                            DayAccurance(s);
                                                        }
                                                    }
                                                } else {
                                                    // Named-day types map to a DayOfWeek; a typeID
                                                    // matching none of them keeps the Monday default set
                                                    // above.
                                                    switch (typeID) {
                                                        case (int)ScheduleDayTypeID.Monday:
                                                            dayInWeekOfMonth = DayOfWeek.Monday;
                                                            break;
                                                        case (int)ScheduleDayTypeID.Tuesday:
                                                            dayInWeekOfMonth = DayOfWeek.Tuesday;
                                                            break;
                                                        case (int)ScheduleDayTypeID.Wednesday:
                                                            dayInWeekOfMonth = DayOfWeek.Wednesday;
                                                            break;
                                                        case (int)ScheduleDayTypeID.Thursday:
                                                            dayInWeekOfMonth = DayOfWeek.Thursday;
                                                            break;
                                                        case (int)ScheduleDayTypeID.Friday:
                                                            dayInWeekOfMonth = DayOfWeek.Friday;
                                                            break;
                                                        case (int)ScheduleDayTypeID.Saturday:
                                                            dayInWeekOfMonth = DayOfWeek.Saturday;
                                                            break;
                                                        case (int)ScheduleDayTypeID.Sunday:
                                                            dayInWeekOfMonth = DayOfWeek.Sunday;
                                                            break;
                                                    }
                                                    // Not the named weekday today, so move on to the
                                                    // next schedule; continue here acts on the foreach.
                                                    if (DateTime.Today.DayOfWeek != dayInWeekOfMonth) {
                                                        continue;
                                                    }
                                                    // get a list of day of week (i.e. thursday, wednesday..) grouped by order number
                                                    List<DateTime> specialday = GetSpecialWeekdays(daysInMonth, dayInWeekOfMonth);
                                                    //last day (i.e 2nd Thursday, 3rd wednes..)  in the month
                                                    if (orderID == (int)ScheduleDayOrderID.last) {
                                                        // Example: with Thursdays on the 5th, 12th, 19th and
                                                        // 26th, the last marker matches the 26th and order 2
                                                        // matches specialday[1], the 12th.
                                                        if (specialday[specialday.Count() - 1].Day == DateTime.Today.Day) {
                                                            DayAccurance(s);
                                                        }
                                                    } else if (orderID <= specialday.Count()) // check the order number if there is sunday or saturday first and 2nd second..
                                                      {
                                                        if (specialday[orderID - 1].Day == DateTime.Today.Day) {
                                                            DayAccurance(s);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Append for instant run task
                db.RunLogs.InsertAllOnSubmit(Tasks);
                // Update all schedule's lastrun on submission after finishing the task
                foreach (ScheduleToUpdate update in ScheduleToUpdates) {
                    // Each schedule is fetched again by ID; Single throws if the ID does not match
                    // exactly one row.
                    var schedule = (from p in db.Schedules where p.ScheduleID == update.ScheduleID select p).Single();
                    schedule.LastScheduleRun = update.LastScheduleTime;
                }
                // One submission both inserts the queued RunLogs and saves the new LastScheduleRun
                // values.
                db.SubmitChanges();
                //Get SQL query to update parameters table
                string cmd = SettingsService.UpdateParametersCommand;
                //Update run parameters (parameter value) of which task is scheduled
                foreach (RunLog t in Tasks) {
                    // Runs after SubmitChanges so each RunLog is already stored when the command
                    // is given its RunID and ScheduleTaskID; Task copied only parameter IDs, and
                    // the values are left to this command.
                    db.ExecuteCommand(cmd, t.RunID, t.ScheduleTaskID);
                }
            }
        }

        /// <summary>
        /// Returns every Saturday and Sunday of the current month in date order; daysInMonth must
        /// match DateTime.Today's month, or constructing a date past the month's end throws.
        /// </summary>
        private List<DateTime> GetWeekends(int daysInMonth) {
            List<DateTime> weekendDays = new List<DateTime>();
            int year = DateTime.Today.Year;
            int month = DateTime.Today.Month;

            for (int i = 1; i <= daysInMonth; i++) {
                DateTime date = new DateTime(year, month, i);
                if (date.DayOfWeek == DayOfWeek.Saturday || date.DayOfWeek == DayOfWeek.Sunday) {
                    weekendDays.Add(date);
                }
            }
            return weekendDays;
        }
        /// <summary>
        /// Same scan as GetWeekends, keeping Monday to Friday instead.
        /// </summary>
        private List<DateTime> GetWeekdays(int daysInMonth) {
            List<DateTime> weekdays = new List<DateTime>();
            int year = DateTime.Today.Year;
            int month = DateTime.Today.Month;

            for (int i = 1; i <= daysInMonth; i++) {
                DateTime date = new DateTime(year, month, i);
                if (date.DayOfWeek != DayOfWeek.Saturday && date.DayOfWeek != DayOfWeek.Sunday) {
                    weekdays.Add(date);
                }
            }
            return weekdays;
        }
        /// <summary>
        /// Returns each date of the current month falling on dayOfWeek, in order; every month has
        /// four or five of them, so the list is never empty.
        /// </summary>
        private List<DateTime> GetSpecialWeekdays(int daysInMonth, DayOfWeek dayOfWeek) {
            List<DateTime> specialDay = new List<DateTime>();
            int year = DateTime.Today.Year;
            int month = DateTime.Today.Month;
            for (int i = 1; i <= daysInMonth; i++) {
                DateTime date = new DateTime(year, month, i);
                if (date.DayOfWeek == dayOfWeek) {
                    specialDay.Add(date);
                }
            }
            return specialDay;
        }
        //Accurance schedule dailywise
        private void DayAccurance(Schedule s) {
            // Occurse once a day
            if (s.OccursOnceADay) {
                // Since && binds tighter than ||, this reads: the set time has passed today and
                // either the schedule never ran or its last run was on an earlier date. A run
                // stamped earlier today therefore blocks any repeat that day.
                if (s.OccursOnceTime.TimeOfDay <= DateTime.Now.TimeOfDay &&
                    s.LastScheduleRun == null ||
                    (s.OccursOnceTime.TimeOfDay <= DateTime.Now.TimeOfDay && DateTime.Now.Date > s.LastScheduleRun.Value.Date)) {
                    //subtracting scheduled occurs one time time from current time to rise the specific accurance time difference
                    if ((DateTime.Now.TimeOfDay - s.OccursOnceTime.TimeOfDay).TotalMinutes <= 1) {
                        // The run is queued only within one minute after OccursOnceTime. Example:
                        // time 09:00, a poll at 09:00:40 gives 0.67 minutes and runs; a first poll
                        // at 09:05 gives 5 minutes and that day's run is skipped.
                        Tasks.Add(Task(s.TaskSchedules.Select(m => m.ScheduleTask).First()));
                        // The stamp is today's date plus the configured time, not the poll time,
                        // so the same-day check above holds wherever in the window the poll
                        // landed.
                        ScheduleToUpdates.Add(new ScheduleToUpdate {
                            ScheduleID = s.ScheduleID,
                            LastScheduleTime = DateTime.Now.Date + s.OccursOnceTime.TimeOfDay
                        });
                    }
                }
                // Once-a-day schedules stop here; the interval rules below apply only to schedules
                // that repeat within the day.
                return;
            }
            // Interval rules: a schedule that never ran fires at once, otherwise it fires when the
            // elapsed count is a nonzero multiple of OccursEveryNumber. The stamp is the poll
            // time, so counting restarts from each run.
            switch (s.OccursEveryTimeTypeID) {
                //Hours
                case (byte)ScheduleTimeTypeID.hour:
                    int hours = 0;
                    if (s.LastScheduleRun != null) {
                        hours = DateAndTime.DateDiff(DateInterval.Hour, s.LastScheduleRun.Value, DateTime.Now);
                    }
                    // Example: every 2 hours; a count of 1 since the last run leaves 1 % 2 = 1 and
                    // is skipped, a count of 2 queues the run. The hours >= 1 guard stops 0 % n
                    // from matching on polls right after a run.
                    if (s.LastScheduleRun == null || s.LastScheduleRun != null && hours % s.OccursEveryNumber == 0 && hours >= 1) {
                        Tasks.Add(Task(s.TaskSchedules.Select(m => m.ScheduleTask).First()));
                        ScheduleToUpdates.Add(new ScheduleToUpdate {
                            ScheduleID = s.ScheduleID,
                            LastScheduleTime = DateTime.Now
                        });
                    }
                    break;
                //Minutes
                case (byte)ScheduleTimeTypeID.minute:
                    int minutes = 0;
                    if (s.LastScheduleRun != null) {
                        minutes = DateAndTime.DateDiff(DateInterval.Minute, s.LastScheduleRun.Value, DateTime.Now);
                    }
                    // Same rule as the hour case, counted in minutes.
                    if (s.LastScheduleRun == null || (s.LastScheduleRun != null && minutes % s.OccursEveryNumber == 0 && minutes >= 1)) {
                        Tasks.Add(Task(s.TaskSchedules.Select(m => m.ScheduleTask).First()));
                        ScheduleToUpdates.Add(new ScheduleToUpdate {
                            ScheduleID = s.ScheduleID,
                            LastScheduleTime = DateTime.Now
                        });
                    }
                    break;
                //Second
                case (byte)ScheduleTimeTypeID.second:
                    int seconds = 0;
                    if (s.LastScheduleRun != null) {
                        seconds = DateAndTime.DateDiff(DateInterval.Second, s.LastScheduleRun.Value, DateTime.Now);
                    }
                    // Elapsed seconds and the interval are both converted to polling periods,
                    // rounding up; the elapsed count must be a multiple of the interval count and
                    // at least one period. Example: 5000 ms polling and every 12 seconds gives
                    // ceil(12/5) = 3 periods; 15 elapsed seconds gives 3 and runs, 10 gives 2 and
                    // is skipped.
                    if (s.LastScheduleRun == null || (s.LastScheduleRun != null && System.Math.Ceiling((decimal)seconds / (decimal)(PollingFrequencyMS / 1000)) % (System.Math.Ceiling((decimal)s.OccursEveryNumber / (decimal)(PollingFrequencyMS / 1000))) == 0 && seconds >= (PollingFrequencyMS / 1000))) {
                        Tasks.Add(Task(s.TaskSchedules.Select(m => m.ScheduleTask).First()));
                        ScheduleToUpdates.Add(new ScheduleToUpdate {
                            ScheduleID = s.ScheduleID,
                            LastScheduleTime = DateTime.Now
                        });
                    }
                    break;
            }
        }
        /// <summary>
        /// Builds an unsaved RunLog for the schedule task: status Submitted, queued now, flagged as
        /// scheduled, carrying the task, priority, comment and user of the schedule task.
        /// </summary>
        private RunLog Task(ScheduleTask s) {
            SettingsService settingsService = new SettingsService();
            RunLog t = new RunLog {
                TaskID = s.TaskID,
                PriorityID = s.PriorityID,
                Comment = s.Comment,
                StatusID = (int)StatusID.Submitted,
                QueueTime = DateTime.Now,
                Scheduled = true,
                UserID = s.UserID,
                ScheduleTaskID = s.ScheduleTaskID
            };

            //Run local run machine name if not found in scheduled task level machine to run
            string machineToRun = settingsService.GetOptionXML<string>(SettingStructure.Task.Column.MachineToRun, s.Task.TaskOptionsXml);

            // A blank or missing task-level machine falls back to the service's configured
            // MachineToRun setting.
            if (machineToRun == null || machineToRun.Trim().Length == 0) {
                machineToRun = Settings.Default.MachineToRun;
            }

            // When a machine name is known, a waiting message naming it is stored in the run's
            // options XML; with no machine anywhere the options are left as they were.
            if (machineToRun != null && machineToRun.Trim().Length > 0) {
                t.RunOptionsXml = settingsService.SetOptionXML(SettingStructure.Run.Column.WaitingMachineMessage,
                    "Waiting to run on " + machineToRun + " machine...", t.RunOptionsXml
                    );
            }

            // Each schedule task parameter becomes a RunParameter holding only its ParameterID;
            // its value is set later by the command Update executes with this run's ID.
            foreach (ScheduleTaskParameter sp in s.ScheduleTaskParameters) {
                RunParameter rp = new RunParameter {
                    ParameterID = sp.ParameterID
                };
                t.RunParameters.Add(rp);
            }
            return t;
        }

        /// <summary>
        /// Pending last-run stamp for one schedule, kept until the pass ends so all updates go out
        /// with the inserted runs in one submission.
        /// </summary>
        internal class ScheduleToUpdate {
            internal int ScheduleID { get; set; }
            internal DateTime LastScheduleTime { get; set; }
        }
    }
}
