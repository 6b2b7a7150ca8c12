#pragma warning disable 1591

namespace Automation.Foundation.Data
{
	using System.Data.Linq;
	using System.Data.Linq.Mapping;
	using System.Data;
	using System.Collections.Generic;
	using System.Linq.Expressions;
	using System.ComponentModel;
	using System;

	[global::System.Data.Linq.Mapping.DatabaseAttribute(Name="Automation")]
	public class AutomationDataContext : System.Data.Linq.DataContext
	{
		
		private static System.Data.Linq.Mapping.MappingSource mappingSource = new AttributeMappingSource();
		
		public AutomationDataContext() : 
				base(ConnString.Automation, mappingSource)
		{
		}
		
		public AutomationDataContext(string connection) : 
				base(connection, mappingSource)
		{
		}
		
		public AutomationDataContext(System.Data.IDbConnection connection) : 
				base(connection, mappingSource)
		{
		}
		
		public AutomationDataContext(string connection, System.Data.Linq.Mapping.MappingSource mappingSource) : 
				base(connection, mappingSource)
		{
		}
		
		public AutomationDataContext(System.Data.IDbConnection connection, System.Data.Linq.Mapping.MappingSource mappingSource) : 
				base(connection, mappingSource)
		{
		}
		
		public System.Data.Linq.Table<RunLog> RunLogs
		{
			get
			{
				return this.GetTable<RunLog>();
			}
		}
		
		public System.Data.Linq.Table<RunParameter> RunParameters
		{
			get
			{
				return this.GetTable<RunParameter>();
			}
		}
		
		public System.Data.Linq.Table<Schedule> Schedules
		{
			get
			{
				return this.GetTable<Schedule>();
			}
		}
		
		public System.Data.Linq.Table<ScheduleTask> ScheduleTasks
		{
			get
			{
				return this.GetTable<ScheduleTask>();
			}
		}
		
		public System.Data.Linq.Table<ScheduleTaskParameter> ScheduleTaskParameters
		{
			get
			{
				return this.GetTable<ScheduleTaskParameter>();
			}
		}
		
		public System.Data.Linq.Table<Setting> Settings
		{
			get
			{
				return this.GetTable<Setting>();
			}
		}
		
		public System.Data.Linq.Table<Task> Tasks
		{
			get
			{
				return this.GetTable<Task>();
			}
		}
		
		public System.Data.Linq.Table<TaskCategory> TaskCategories
		{
			get
			{
				return this.GetTable<TaskCategory>();
			}
		}
		
		public System.Data.Linq.Table<TaskParameter> TaskParameters
		{
			get
			{
				return this.GetTable<TaskParameter>();
			}
		}
		
		public System.Data.Linq.Table<TaskSchedule> TaskSchedules
		{
			get
			{
				return this.GetTable<TaskSchedule>();
			}
		}
		
		public System.Data.Linq.Table<TaskUser> TaskUsers
		{
			get
			{
				return this.GetTable<TaskUser>();
			}
		}
		
		public System.Data.Linq.Table<User> Users
		{
			get
			{
				return this.GetTable<User>();
			}
		}
		
		public System.Data.Linq.Table<UserRole> UserRoles
		{
			get
			{
				return this.GetTable<UserRole>();
			}
		}
	}
	
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.nas_RunLog")]
	public class RunLog : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private long _RunID;
		
		private int _TaskID;
		
		private byte _StatusID;
		
		private byte _PriorityID;
		
		private System.Nullable<int> _UserID;
		
		private System.Nullable<int> _ScheduleTaskID;
		
		private bool _Scheduled;
		
		private bool _NotifyOnlyUser;
		
		private System.Nullable<int> _ProcessID;
		
		private string _Comment;
		
		private string _Output;
		
		private System.DateTime _QueueTime;
		
		private System.Nullable<System.DateTime> _StartTime;
		
		private System.Nullable<System.DateTime> _EndTime;
		
		private string _RunOptionsXml;
		
		private string _OptionsJson;
		
		private EntitySet<RunParameter> _RunParameters;
		
		private EntityRef<Task> _Task;
		
		private EntityRef<User> _User;
		
		public RunLog()
		{
			this._RunParameters = new EntitySet<RunParameter>(new Action<RunParameter>(this.attach_RunParameters), new Action<RunParameter>(this.detach_RunParameters));
			this._Task = default(EntityRef<Task>);
			this._User = default(EntityRef<User>);
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RunID", AutoSync=AutoSync.OnInsert, DbType="BigInt NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
		public long RunID
		{
			get
			{
				return this._RunID;
			}
			set
			{
				if ((this._RunID != value))
				{
					this.SendPropertyChanging();
					this._RunID = value;
					this.SendPropertyChanged("RunID");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_TaskID", DbType="Int NOT NULL")]
		public int TaskID
		{
			get
			{
				return this._TaskID;
			}
			set
			{
				if ((this._TaskID != value))
				{
					if (this._Task.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._TaskID = value;
					this.SendPropertyChanged("TaskID");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_StatusID", DbType="TinyInt NOT NULL")]
		public byte StatusID
		{
			get
			{
				return this._StatusID;
			}
			set
			{
				if ((this._StatusID != value))
				{
					this.SendPropertyChanging();
					this._StatusID = value;
					this.SendPropertyChanged("StatusID");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_PriorityID", DbType="TinyInt NOT NULL")]
		public byte PriorityID
		{
			get
			{
				return this._PriorityID;
			}
			set
			{
				if ((this._PriorityID != value))
				{
					this.SendPropertyChanging();
					this._PriorityID = value;
					this.SendPropertyChanged("PriorityID");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_UserID", DbType="Int")]
		public System.Nullable<int> UserID
		{
			get
			{
				return this._UserID;
			}
			set
			{
				if ((this._UserID != value))
				{
					if (this._User.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._UserID = value;
					this.SendPropertyChanged("UserID");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ScheduleTaskID", DbType="Int")]
		public System.Nullable<int> ScheduleTaskID
		{
			get
			{
				return this._ScheduleTaskID;
			}
			set
			{
				if ((this._ScheduleTaskID != value))
				{
					this.SendPropertyChanging();
					this._ScheduleTaskID = value;
					this.SendPropertyChanged("ScheduleTaskID");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Scheduled", DbType="Bit NOT NULL")]
		public bool Scheduled
		{
			get
			{
				return this._Scheduled;
			}
			set
			{
				if ((this._Scheduled != value))
				{
					this.SendPropertyChanging();
					this._Scheduled = value;
					this.SendPropertyChanged("Scheduled");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_NotifyOnlyUser", DbType="Bit NOT NULL")]
		public bool NotifyOnlyUser
		{
			get
			{
				return this._NotifyOnlyUser;
			}
			set
			{
				if ((this._NotifyOnlyUser != value))
				{
					this.SendPropertyChanging();
					this._NotifyOnlyUser = value;
					this.SendPropertyChanged("NotifyOnlyUser");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ProcessID", DbType="Int")]
		public System.Nullable<int> ProcessID
		{
			get
			{
				return this._ProcessID;
			}
			set
			{
				if ((this._ProcessID != value))
				{
					this.SendPropertyChanging();
					this._ProcessID = value;
					this.SendPropertyChanged("ProcessID");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Comment", DbType="NVarChar(MAX)", UpdateCheck=UpdateCheck.Never)]
		public string Comment
		{
			get
			{
				return this._Comment;
			}
			set
			{
				if ((this._Comment != value))
				{
					this.SendPropertyChanging();
					this._Comment = value;
					this.SendPropertyChanged("Comment");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Output", DbType="NVarChar(MAX)", UpdateCheck=UpdateCheck.Never)]
		public string Output
		{
			get
			{
				return this._Output;
			}
			set
			{
				if ((this._Output != value))
				{
					this.SendPropertyChanging();
					this._Output = value;
					this.SendPropertyChanged("Output");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_QueueTime", DbType="DateTime NOT NULL")]
		public System.DateTime QueueTime
		{
			get
			{
				return this._QueueTime;
			}
			set
			{
				if ((this._QueueTime != value))
				{
					this.SendPropertyChanging();
					this._QueueTime = value;
					this.SendPropertyChanged("QueueTime");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_StartTime", DbType="DateTime")]
		public System.Nullable<System.DateTime> StartTime
		{
			get
			{
				return this._StartTime;
			}
			set
			{
				if ((this._StartTime != value))
				{
					this.SendPropertyChanging();
					this._StartTime = value;
					this.SendPropertyChanged("StartTime");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_EndTime", DbType="DateTime")]
		public System.Nullable<System.DateTime> EndTime
		{
			get
			{
				return this._EndTime;
			}
			set
			{
				if ((this._EndTime != value))
				{
					this.SendPropertyChanging();
					this._EndTime = value;
					this.SendPropertyChanged("EndTime");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RunOptionsXml", DbType="NVarChar(MAX)", UpdateCheck=UpdateCheck.Never)]
		public string RunOptionsXml
		{
			get
			{
				return this._RunOptionsXml;
			}
			set
			{
				if ((this._RunOptionsXml != value))
				{
					this.SendPropertyChanging();
					this._RunOptionsXml = value;
					this.SendPropertyChanged("RunOptionsXml");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_OptionsJson", DbType="NVarChar(MAX)", UpdateCheck=UpdateCheck.Never)]
		public string OptionsJson
		{
			get
			{
				return this._OptionsJson;
			}
			set
			{
				if ((this._OptionsJson != value))
				{
					this.SendPropertyChanging();
					this._OptionsJson = value;
					this.SendPropertyChanged("OptionsJson");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="nas_RunLog_nas_RunParameter", Storage="_RunParameters", ThisKey="RunID", OtherKey="RunID")]
		public EntitySet<RunParameter> RunParameters
		{
			get
			{
				return this._RunParameters;
			}
			set
			{
				this._RunParameters.Assign(value);
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="nas_Task_nas_RunLog", Storage="_Task", ThisKey="TaskID", OtherKey="TaskID", IsForeignKey=true, DeleteOnNull=true, DeleteRule="CASCADE")]
		public Task Task
		{
			get
			{
				return this._Task.Entity;
			}
			set
			{
				Task previousValue = this._Task.Entity;
				if (((previousValue != value) 
							|| (this._Task.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						this._Task.Entity = null;
						previousValue.RunLogs.Remove(this);
					}
					this._Task.Entity = value;
					if ((value != null))
					{
						value.RunLogs.Add(this);
						this._TaskID = value.TaskID;
					}
					else
					{
						this._TaskID = default(int);
					}
					this.SendPropertyChanged("Task");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="nas_User_nas_RunLog", Storage="_User", ThisKey="UserID", OtherKey="UserID", IsForeignKey=true, DeleteRule="SET NULL")]
		public User User
		{
			get
			{
				return this._User.Entity;
			}
			set
			{
				User previousValue = this._User.Entity;
				if (((previousValue != value) 
							|| (this._User.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						this._User.Entity = null;
						previousValue.RunLogs.Remove(this);
					}
					this._User.Entity = value;
					if ((value != null))
					{
						value.RunLogs.Add(this);
						this._UserID = value.UserID;
					}
					else
					{
						this._UserID = default(Nullable<int>);
					}
					this.SendPropertyChanged("User");
				}
			}
		}
		
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		
		private void attach_RunParameters(RunParameter entity)
		{
			this.SendPropertyChanging();
			entity.RunLog = this;
		}
		
		private void detach_RunParameters(RunParameter entity)
		{
			this.SendPropertyChanging();
			entity.RunLog = null;
		}
	}
	
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.nas_RunParameters")]
	public class RunParameter : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private long _RunID;
		
		private int _ParameterID;
		
		private string _ParameterXml;
		
		private System.Data.Linq.Binary _ParameterBinary;
		
		private EntityRef<RunLog> _RunLog;
		
		private EntityRef<TaskParameter> _TaskParameter;
		
		public RunParameter()
		{
			this._RunLog = default(EntityRef<RunLog>);
			this._TaskParameter = default(EntityRef<TaskParameter>);
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RunID", DbType="BigInt NOT NULL", IsPrimaryKey=true)]
		public long RunID
		{
			get
			{
				return this._RunID;
			}
			set
			{
				if ((this._RunID != value))
				{
					if (this._RunLog.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._RunID = value;
					this.SendPropertyChanged("RunID");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ParameterID", DbType="Int NOT NULL", IsPrimaryKey=true)]
		public int ParameterID
		{
			get
			{
				return this._ParameterID;
			}
			set
			{
				if ((this._ParameterID != value))
				{
					if (this._TaskParameter.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._ParameterID = value;
					this.SendPropertyChanged("ParameterID");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ParameterXml", DbType="NVarChar(MAX)", UpdateCheck=UpdateCheck.Never)]
		public string ParameterXml
		{
			get
			{
				return this._ParameterXml;
			}
			set
			{
				if ((this._ParameterXml != value))
				{
					this.SendPropertyChanging();
					this._ParameterXml = value;
					this.SendPropertyChanged("ParameterXml");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ParameterBinary", DbType="VarBinary(MAX)", UpdateCheck=UpdateCheck.Never)]
		public System.Data.Linq.Binary ParameterBinary
		{
			get
			{
				return this._ParameterBinary;
			}
			set
			{
				if ((this._ParameterBinary != value))
				{
					this.SendPropertyChanging();
					this._ParameterBinary = value;
					this.SendPropertyChanged("ParameterBinary");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="nas_RunLog_nas_RunParameter", Storage="_RunLog", ThisKey="RunID", OtherKey="RunID", IsForeignKey=true, DeleteOnNull=true, DeleteRule="CASCADE")]
		public RunLog RunLog
		{
			get
			{
				return this._RunLog.Entity;
			}
			set
			{
				RunLog previousValue = this._RunLog.Entity;
				if (((previousValue != value) 
							|| (this._RunLog.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						this._RunLog.Entity = null;
						previousValue.RunParameters.Remove(this);
					}
					this._RunLog.Entity = value;
					if ((value != null))
					{
						value.RunParameters.Add(this);
						this._RunID = value.RunID;
					}
					else
					{
						this._RunID = default(long);
					}
					this.SendPropertyChanged("RunLog");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="nas_TaskParameter_nas_RunParameter", Storage="_TaskParameter", ThisKey="ParameterID", OtherKey="ParameterID", IsForeignKey=true)]
		public TaskParameter TaskParameter
		{
			get
			{
				return this._TaskParameter.Entity;
			}
			set
			{
				TaskParameter previousValue = this._TaskParameter.Entity;
				if (((previousValue != value) 
							|| (this._TaskParameter.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						this._TaskParameter.Entity = null;
						previousValue.RunParameters.Remove(this);
					}
					this._TaskParameter.Entity = value;
					if ((value != null))
					{
						value.RunParameters.Add(this);
						this._ParameterID = value.ParameterID;
					}
					else
					{
						this._ParameterID = default(int);
					}
					this.SendPropertyChanged("TaskParameter");
				}
			}
		}
		
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
	
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.nas_Schedules")]
	public class Schedule : INotifyPropertyChanging, INotifyPropertyChanged
	{
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private int _ScheduleID;
		
		private string _ScheduleName;
		
		private string _ScheduleDescription;
		
		private byte _ScheduleTypeID;
		
		private System.Nullable<int> _UserID;
		
		private bool _Recurring;
		
		private System.Nullable<System.DateTime> _OnetimeAccuranceDatetime;
		
		private bool _OccursOnceADay;
		
		private System.DateTime _OccursOnceTime;
		
		private int _OccursEveryNumber;
		
		private byte _OccursEveryTimeTypeID;
		
		private bool _Monday;
		
		private bool _Tuesday;
		
		private bool _Wednesday;
		
		private bool _Thursday;
		
		private bool _Friday;
		
		private bool _Saturday;
		
		private bool _Sunday;
		
		private System.DateTime _StartingAt;
		
		private System.DateTime _EndingAt;
		
		private int _RecursEvery;
		
		private byte _DayOfMonth;
		
		private bool _TheDay;
		
		private byte _DayOrderID;
		
		private byte _DayTypeID;
		
		private System.Nullable<System.DateTime> _StartDate;
		
		private System.Nullable<System.DateTime> _EndDate;
		
		private bool _HasEndDate;
		
		private System.Nullable<System.DateTime> _LastScheduleRun;
		
		private System.Nullable<System.DateTime> _Updated;
		
		private System.DateTime _Created;
		
		private string _ScheduleOptionsXml;
		
		private string _OptionsJson;
		
		private EntitySet<TaskSchedule> _TaskSchedules;
		
		private EntityRef<User> _User;
		
		public Schedule()
		{
			this._TaskSchedules = new EntitySet<TaskSchedule>(new Action<TaskSchedule>(this.attach_TaskSchedules), new Action<TaskSchedule>(this.detach_TaskSchedules));
			this._User = default(EntityRef<User>);
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ScheduleID", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
		public int ScheduleID
		{
			get
			{
				return this._ScheduleID;
			}
			set
			{
				if ((this._ScheduleID != value))
				{
					this.SendPropertyChanging();
					this._ScheduleID = value;
					this.SendPropertyChanged("ScheduleID");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ScheduleName", DbType="NVarChar(512)")]
		public string ScheduleName
		{
			get
			{
				return this._ScheduleName;
			}
			set
			{
				if ((this._ScheduleName != value))
				{
					this.SendPropertyChanging();
					this._ScheduleName = value;
					this.SendPropertyChanged("ScheduleName");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ScheduleDescription", DbType="NVarChar(1024)")]
		public string ScheduleDescription
		{
			get
			{
				return this._ScheduleDescription;
			}
			set
			{
				if ((this._ScheduleDescription != value))
				{
					this.SendPropertyChanging();
					this._ScheduleDescription = value;
					this.SendPropertyChanged("ScheduleDescription");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ScheduleTypeID", DbType="TinyInt NOT NULL")]
		public byte ScheduleTypeID
		{
			get
			{
				return this._ScheduleTypeID;
			}
			set
			{
				if ((this._ScheduleTypeID != value))
				{
					this.SendPropertyChanging();
					this._ScheduleTypeID = value;
					this.SendPropertyChanged("ScheduleTypeID");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_UserID", DbType="Int")]
		public System.Nullable<int> UserID
		{
			get
			{
				return this._UserID;
			}
			set
			{
				if ((this._UserID != value))
				{
					if (this._User.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._UserID = value;
					this.SendPropertyChanged("UserID");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Recurring", DbType="Bit NOT NULL")]
		public bool Recurring
		{
			get
			{
				return this._Recurring;
			}
			set
			{
				if ((this._Recurring != value))
				{
					this.SendPropertyChanging();
					this._Recurring = value;
					this.SendPropertyChanged("Recurring");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_OnetimeAccuranceDatetime", DbType="DateTime")]
		public System.Nullable<System.DateTime> OnetimeAccuranceDatetime
		{
			get
			{
				return this._OnetimeAccuranceDatetime;
			}
			set
			{
				if ((this._OnetimeAccuranceDatetime != value))
				{
					this.SendPropertyChanging();
					this._OnetimeAccuranceDatetime = value;
					this.SendPropertyChanged("OnetimeAccuranceDatetime");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_OccursOnceADay", DbType="Bit NOT NULL")]
		public bool OccursOnceADay
		{
			get
			{
				return this._OccursOnceADay;
			}
			set
			{
				if ((this._OccursOnceADay != value))
				{
					this.SendPropertyChanging();
					this._OccursOnceADay = value;
					this.SendPropertyChanged("OccursOnceADay");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_OccursOnceTime", DbType="DateTime NOT NULL")]
		public System.DateTime OccursOnceTime
		{
			get
			{
				return this._OccursOnceTime;
			}
			set
			{
				if ((this._OccursOnceTime != value))
				{
					this.SendPropertyChanging();
					this._OccursOnceTime = value;
					this.SendPropertyChanged("OccursOnceTime");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_OccursEveryNumber", DbType="Int NOT NULL")]
		public int OccursEveryNumber
		{
			get
			{
				return this._OccursEveryNumber;
			}
			set
			{
				if ((this._OccursEveryNumber != value))
				{
					this.SendPropertyChanging();
					this._OccursEveryNumber = value;
					this.SendPropertyChanged("OccursEveryNumber");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_OccursEveryTimeTypeID", DbType="TinyInt NOT NULL")]
		public byte OccursEveryTimeTypeID
		{
			get
			{
				return this._OccursEveryTimeTypeID;
			}
			set
			{
				if ((this._OccursEveryTimeTypeID != value))
				{
					this.SendPropertyChanging();
					this._OccursEveryTimeTypeID = value;
					this.SendPropertyChanged("OccursEveryTimeTypeID");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Monday", DbType="Bit NOT NULL")]
		public bool Monday
		{
			get
			{
				return this._Monday;
			}
			set
			{
				if ((this._Monday != value))
				{
					this.SendPropertyChanging();
					this._Monday = value;
					this.SendPropertyChanged("Monday");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Tuesday", DbType="Bit NOT NULL")]
		public bool Tuesday
		{
			get
			{
				return this._Tuesday;
			}
			set
			{
				if ((this._Tuesday != value))
				{
					this.SendPropertyChanging();
					this._Tuesday = value;
					this.SendPropertyChanged("Tuesday");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Wednesday", DbType="Bit NOT NULL")]
		public bool Wednesday
		{
			get
			{
				return this._Wednesday;
			}
			set
			{
				if ((this._Wednesday != value))
				{
					this.SendPropertyChanging();
					this._Wednesday = value;
					this.SendPropertyChanged("Wednesday");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Thursday", DbType="Bit NOT NULL")]
		public bool Thursday
		{
			get
			{
				return this._Thursday;
			}
			set
			{
				if ((this._Thursday != value))
				{
					this.SendPropertyChanging();
					this._Thursday = value;
					this.SendPropertyChanged("Thursday");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Friday", DbType="Bit NOT NULL")]
		public bool Friday
		{
			get
			{
				return this._Friday;
			}
			set
			{
				if ((this._Friday != value))
				{
					this.SendPropertyChanging();
					this._Friday = value;
					this.SendPropertyChanged("Friday");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Saturday", DbType="Bit NOT NULL")]
		public bool Saturday
		{
			get
			{
				return this._Saturday;
			}
			set
			{
				if ((this._Saturday != value))
				{
					this.SendPropertyChanging();
					this._Saturday = value;
					this.SendPropertyChanged("Saturday");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Sunday", DbType="Bit NOT NULL")]
		public bool Sunday
		{
			get
			{
				return this._Sunday;
			}
			set
			{
				if ((this._Sunday != value))
				{
					this.SendPropertyChanging();
					this._Sunday = value;
					this.SendPropertyChanged("Sunday");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_StartingAt", DbType="DateTime NOT NULL")]
		public System.DateTime StartingAt
		{
			get
			{
				return this._StartingAt;
			}
			set
			{
				if ((this._StartingAt != value))
				{
					this.SendPropertyChanging();
					this._StartingAt = value;
					this.SendPropertyChanged("StartingAt");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_EndingAt", DbType="DateTime NOT NULL")]
		public System.DateTime EndingAt
		{
			get
			{
				return this._EndingAt;
			}
			set
			{
				if ((this._EndingAt != value))
				{
					this.SendPropertyChanging();
					this._EndingAt = value;
					this.SendPropertyChanged("EndingAt");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RecursEvery", DbType="Int NOT NULL")]
		public int RecursEvery
		{
			get
			{
				return this._RecursEvery;
			}
			set
			{
				if ((this._RecursEvery != value))
				{
					this.SendPropertyChanging();
					this._RecursEvery = value;
					this.SendPropertyChanged("RecursEvery");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DayOfMonth", DbType="TinyInt NOT NULL")]
		public byte DayOfMonth
		{
			get
			{
				return this._DayOfMonth;
			}
			set
			{
				if ((this._DayOfMonth != value))
				{
					this.SendPropertyChanging();
					this._DayOfMonth = value;
					this.SendPropertyChanged("DayOfMonth");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_TheDay", DbType="Bit NOT NULL")]
		public bool TheDay
		{
			get
			{
				return this._TheDay;
			}
			set
			{
				if ((this._TheDay != value))
				{
					this.SendPropertyChanging();
					this._TheDay = value;
					this.SendPropertyChanged("TheDay");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DayOrderID", DbType="TinyInt NOT NULL")]
		public byte DayOrderID
		{
			get
			{
				return this._DayOrderID;
			}
			set
			{
				if ((this._DayOrderID != value))
				{
					this.SendPropertyChanging();
					this._DayOrderID = value;
					this.SendPropertyChanged("DayOrderID");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DayTypeID", DbType="TinyInt NOT NULL")]
		public byte DayTypeID
		{
			get
			{
				return this._DayTypeID;
			}
			set
			{
				if ((this._DayTypeID != value))
				{
					this.SendPropertyChanging();
					this._DayTypeID = value;
					this.SendPropertyChanged("DayTypeID");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_StartDate", DbType="DateTime")]
		public System.Nullable<System.DateTime> StartDate
		{
			get
			{
				return this._StartDate;
			}
			set
			{
				if ((this._StartDate != value))
				{
					this.SendPropertyChanging();
					this._StartDate = value;
					this.SendPropertyChanged("StartDate");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_EndDate", DbType="DateTime")]
		public System.Nullable<System.DateTime> EndDate
		{
			get
			{
				return this._EndDate;
			}
			set
			{
				if ((this._EndDate != value))
				{
					this.SendPropertyChanging();
					this._EndDate = value;
					this.SendPropertyChanged("EndDate");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_HasEndDate", DbType="Bit NOT NULL")]
		public bool HasEndDate
		{
			get
			{
				return this._HasEndDate;
			}
			set
			{
				if ((this._HasEndDate != value))
				{
					this.SendPropertyChanging();
					this._HasEndDate = value;
					this.SendPropertyChanged("HasEndDate");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_LastScheduleRun", DbType="DateTime")]
		public System.Nullable<System.DateTime> LastScheduleRun
		{
			get
			{
				return this._LastScheduleRun;
			}
			set
			{
				if ((this._LastScheduleRun != value))
				{
					this.SendPropertyChanging();
					this._LastScheduleRun = value;
					this.SendPropertyChanged("LastScheduleRun");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Updated", DbType="DateTime")]
		public System.Nullable<System.DateTime> Updated
		{
			get
			{
				return this._Updated;
			}
			set
			{
				if ((this._Updated != value))
				{
					this.SendPropertyChanging();
					this._Updated = value;
					this.SendPropertyChanged("Updated");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Created", DbType="DateTime NOT NULL")]
		public System.DateTime Created
		{
			get
			{
				return this._Created;
			}
			set
			{
				if ((this._Created != value))
				{
					this.SendPropertyChanging();
					this._Created = value;
					this.SendPropertyChanged("Created");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ScheduleOptionsXml", DbType="NVarChar(MAX)")]
		public string ScheduleOptionsXml
		{
			get
			{
				return this._ScheduleOptionsXml;
			}
			set
			{
				if ((this._ScheduleOptionsXml != value))
				{
					this.SendPropertyChanging();
					this._ScheduleOptionsXml = value;
					this.SendPropertyChanged("ScheduleOptionsXml");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_OptionsJson", DbType="NVarChar(MAX)")]
		public string OptionsJson
		{
			get
			{
				return this._OptionsJson;
			}
			set
			{
				if ((this._OptionsJson != value))
				{
					this.SendPropertyChanging();
					this._OptionsJson = value;
					this.SendPropertyChanged("OptionsJson");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="nas_Schedule_nas_TaskSchedule", Storage="_TaskSchedules", ThisKey="ScheduleID", OtherKey="ScheduleID")]
		public EntitySet<TaskSchedule> TaskSchedules
		{
			get
			{
				return this._TaskSchedules;
			}
			set
			{
				this._TaskSchedules.Assign(value);
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="nas_User_nas_Schedule", Storage="_User", ThisKey="UserID", OtherKey="UserID", IsForeignKey=true, DeleteRule="SET NULL")]
		public User User
		{
			get
			{
				return this._User.Entity;
			}
			set
			{
				User previousValue = this._User.Entity;
				if (((previousValue != value) 
							|| (this._User.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						this._User.Entity = null;
						previousValue.Schedules.Remove(this);
					}
					this._User.Entity = value;
					if ((value != null))
					{
						value.Schedules.Add(this);
						this._UserID = value.UserID;
					}
					else
					{
						this._UserID = default(Nullable<int>);
					}
					this.SendPropertyChanged("User");
				}
			}
		}
		
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		
		private void attach_TaskSchedules(TaskSchedule entity)
		{
			this.SendPropertyChanging();
			entity.Schedule = this;
		}
		
		private void detach_TaskSchedules(TaskSchedule entity)
		{
			this.SendPropertyChanging();
			entity.Schedule = null;
		}
	}
	
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.nas_ScheduleTasks")]
	public class ScheduleTask : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private int _ScheduleTaskID;
		
		private int _TaskID;
		
		private string _ScheduleTaskName;
		
		private string _ScheduleTaskDescription;
		
		private bool _Enabled;
		
		private string _Comment;
		
		private bool _NotifyOnlyUser;
		
		private byte _PriorityID;
		
		private System.Nullable<int> _UserID;
		
		private System.DateTime _Created;
		
		private System.Nullable<System.DateTime> _Updated;
		
		private string _ScheduleTaskOptionsXml;
		
		private string _OptionsJson;
		
		private EntitySet<ScheduleTaskParameter> _ScheduleTaskParameters;
		
		private EntitySet<TaskSchedule> _TaskSchedules;
		
		private EntityRef<Task> _Task;
		
		private EntityRef<User> _User;
		
		public ScheduleTask()
		{
			this._ScheduleTaskParameters = new EntitySet<ScheduleTaskParameter>(new Action<ScheduleTaskParameter>(this.attach_ScheduleTaskParameters), new Action<ScheduleTaskParameter>(this.detach_ScheduleTaskParameters));
			this._TaskSchedules = new EntitySet<TaskSchedule>(new Action<TaskSchedule>(this.attach_TaskSchedules), new Action<TaskSchedule>(this.detach_TaskSchedules));
			this._Task = default(EntityRef<Task>);
			this._User = default(EntityRef<User>);
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ScheduleTaskID", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
		public int ScheduleTaskID
		{
			get
			{
				return this._ScheduleTaskID;
			}
			set
			{
				if ((this._ScheduleTaskID != value))
				{
					this.SendPropertyChanging();
					this._ScheduleTaskID = value;
					this.SendPropertyChanged("ScheduleTaskID");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_TaskID", DbType="Int NOT NULL")]
		public int TaskID
		{
			get
			{
				return this._TaskID;
			}
			set
			{
				if ((this._TaskID != value))
				{
					if (this._Task.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._TaskID = value;
					this.SendPropertyChanged("TaskID");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ScheduleTaskName", DbType="NVarChar(512) NOT NULL", CanBeNull=false)]
		public string ScheduleTaskName
		{
			get
			{
				return this._ScheduleTaskName;
			}
			set
			{
				if ((this._ScheduleTaskName != value))
				{
					this.SendPropertyChanging();
					this._ScheduleTaskName = value;
					this.SendPropertyChanged("ScheduleTaskName");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ScheduleTaskDescription", DbType="NVarChar(1024)")]
		public string ScheduleTaskDescription
		{
			get
			{
				return this._ScheduleTaskDescription;
			}
			set
			{
				if ((this._ScheduleTaskDescription != value))
				{
					this.SendPropertyChanging();
					this._ScheduleTaskDescription = value;
					this.SendPropertyChanged("ScheduleTaskDescription");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Enabled", DbType="Bit NOT NULL")]
		public bool Enabled
		{
			get
			{
				return this._Enabled;
			}
			set
			{
				if ((this._Enabled != value))
				{
					this.SendPropertyChanging();
					this._Enabled = value;
					this.SendPropertyChanged("Enabled");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Comment", DbType="NVarChar(MAX)", UpdateCheck=UpdateCheck.Never)]
		public string Comment
		{
			get
			{
				return this._Comment;
			}
			set
			{
				if ((this._Comment != value))
				{
					this.SendPropertyChanging();
					this._Comment = value;
					this.SendPropertyChanged("Comment");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_NotifyOnlyUser", DbType="Bit NOT NULL")]
		public bool NotifyOnlyUser
		{
			get
			{
				return this._NotifyOnlyUser;
			}
			set
			{
				if ((this._NotifyOnlyUser != value))
				{
					this.SendPropertyChanging();
					this._NotifyOnlyUser = value;
					this.SendPropertyChanged("NotifyOnlyUser");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_PriorityID", DbType="TinyInt NOT NULL")]
		public byte PriorityID
		{
			get
			{
				return this._PriorityID;
			}
			set
			{
				if ((this._PriorityID != value))
				{
					this.SendPropertyChanging();
					this._PriorityID = value;
					this.SendPropertyChanged("PriorityID");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_UserID", DbType="Int")]
		public System.Nullable<int> UserID
		{
			get
			{
				return this._UserID;
			}
			set
			{
				if ((this._UserID != value))
				{
					if (this._User.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._UserID = value;
					this.SendPropertyChanged("UserID");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Created", DbType="DateTime NOT NULL")]
		public System.DateTime Created
		{
			get
			{
				return this._Created;
			}
			set
			{
				if ((this._Created != value))
				{
					this.SendPropertyChanging();
					this._Created = value;
					this.SendPropertyChanged("Created");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Updated", DbType="DateTime")]
		public System.Nullable<System.DateTime> Updated
		{
			get
			{
				return this._Updated;
			}
			set
			{
				if ((this._Updated != value))
				{
					this.SendPropertyChanging();
					this._Updated = value;
					this.SendPropertyChanged("Updated");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ScheduleTaskOptionsXml", DbType="NVarChar(MAX)", UpdateCheck=UpdateCheck.Never)]
		public string ScheduleTaskOptionsXml
		{
			get
			{
				return this._ScheduleTaskOptionsXml;
			}
			set
			{
				if ((this._ScheduleTaskOptionsXml != value))
				{
					this.SendPropertyChanging();
					this._ScheduleTaskOptionsXml = value;
					this.SendPropertyChanged("ScheduleTaskOptionsXml");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_OptionsJson", DbType="NVarChar(MAX)", UpdateCheck=UpdateCheck.Never)]
		public string OptionsJson
		{
			get
			{
				return this._OptionsJson;
			}
			set
			{
				if ((this._OptionsJson != value))
				{
					this.SendPropertyChanging();
					this._OptionsJson = value;
					this.SendPropertyChanged("OptionsJson");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="nas_ScheduleTask_nas_ScheduleTaskParameter", Storage="_ScheduleTaskParameters", ThisKey="ScheduleTaskID", OtherKey="ScheduleTaskID")]
		public EntitySet<ScheduleTaskParameter> ScheduleTaskParameters
		{
			get
			{
				return this._ScheduleTaskParameters;
			}
			set
			{
				this._ScheduleTaskParameters.Assign(value);
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="nas_ScheduleTask_nas_TaskSchedule", Storage="_TaskSchedules", ThisKey="ScheduleTaskID", OtherKey="ScheduleTaskID")]
		public EntitySet<TaskSchedule> TaskSchedules
		{
			get
			{
				return this._TaskSchedules;
			}
			set
			{
				this._TaskSchedules.Assign(value);
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="nas_Task_nas_ScheduleTask", Storage="_Task", ThisKey="TaskID", OtherKey="TaskID", IsForeignKey=true, DeleteOnNull=true, DeleteRule="CASCADE")]
		public Task Task
		{
			get
			{
				return this._Task.Entity;
			}
			set
			{
				Task previousValue = this._Task.Entity;
				if (((previousValue != value) 
							|| (this._Task.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						this._Task.Entity = null;
						previousValue.ScheduleTasks.Remove(this);
					}
					this._Task.Entity = value;
					if ((value != null))
					{
						value.ScheduleTasks.Add(this);
						this._TaskID = value.TaskID;
					}
					else
					{
						this._TaskID = default(int);
					}
					this.SendPropertyChanged("Task");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="nas_User_nas_ScheduleTask", Storage="_User", ThisKey="UserID", OtherKey="UserID", IsForeignKey=true, DeleteRule="SET NULL")]
		public User User
		{
			get
			{
				return this._User.Entity;
			}
			set
			{
				User previousValue = this._User.Entity;
				if (((previousValue != value) 
							|| (this._User.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						this._User.Entity = null;
						previousValue.ScheduleTasks.Remove(this);
					}
					this._User.Entity = value;
					if ((value != null))
					{
						value.ScheduleTasks.Add(this);
						this._UserID = value.UserID;
					}
					else
					{
						this._UserID = default(Nullable<int>);
					}
					this.SendPropertyChanged("User");
				}
			}
		}
		
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		
		private void attach_ScheduleTaskParameters(ScheduleTaskParameter entity)
		{
			this.SendPropertyChanging();
			entity.ScheduleTask = this;
		}
		
		private void detach_ScheduleTaskParameters(ScheduleTaskParameter entity)
		{
			this.SendPropertyChanging();
			entity.ScheduleTask = null;
		}
		
		private void attach_TaskSchedules(TaskSchedule entity)
		{
			this.SendPropertyChanging();
			entity.ScheduleTask = this;
		}
		
		private void detach_TaskSchedules(TaskSchedule entity)
		{
			this.SendPropertyChanging();
			entity.ScheduleTask = null;
		}
	}
	
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.nas_ScheduleTaskParameters")]
	public class ScheduleTaskParameter : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private int _ScheduleTaskID;
		
		private int _ParameterID;
		
		private string _ParameterXml;
		
		private string _ParameterJson;
		
		private System.Data.Linq.Binary _ParameterBinary;
		
		private EntityRef<ScheduleTask> _ScheduleTask;
		
		private EntityRef<TaskParameter> _TaskParameter;
		
		public ScheduleTaskParameter()
		{
			this._ScheduleTask = default(EntityRef<ScheduleTask>);
			this._TaskParameter = default(EntityRef<TaskParameter>);
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ScheduleTaskID", DbType="Int NOT NULL", IsPrimaryKey=true)]
		public int ScheduleTaskID
		{
			get
			{
				return this._ScheduleTaskID;
			}
			set
			{
				if ((this._ScheduleTaskID != value))
				{
					if (this._ScheduleTask.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._ScheduleTaskID = value;
					this.SendPropertyChanged("ScheduleTaskID");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ParameterID", DbType="Int NOT NULL", IsPrimaryKey=true)]
		public int ParameterID
		{
			get
			{
				return this._ParameterID;
			}
			set
			{
				if ((this._ParameterID != value))
				{
					if (this._TaskParameter.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._ParameterID = value;
					this.SendPropertyChanged("ParameterID");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ParameterXml", DbType="NVarChar(MAX)")]
		public string ParameterXml
		{
			get
			{
				return this._ParameterXml;
			}
			set
			{
				if ((this._ParameterXml != value))
				{
					this.SendPropertyChanging();
					this._ParameterXml = value;
					this.SendPropertyChanged("ParameterXml");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ParameterJson", DbType="NVarChar(MAX)")]
		public string ParameterJson
		{
			get
			{
				return this._ParameterJson;
			}
			set
			{
				if ((this._ParameterJson != value))
				{
					this.SendPropertyChanging();
					this._ParameterJson = value;
					this.SendPropertyChanged("ParameterJson");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ParameterBinary", DbType="VarBinary(MAX)", UpdateCheck=UpdateCheck.Never)]
		public System.Data.Linq.Binary ParameterBinary
		{
			get
			{
				return this._ParameterBinary;
			}
			set
			{
				if ((this._ParameterBinary != value))
				{
					this.SendPropertyChanging();
					this._ParameterBinary = value;
					this.SendPropertyChanged("ParameterBinary");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="nas_ScheduleTask_nas_ScheduleTaskParameter", Storage="_ScheduleTask", ThisKey="ScheduleTaskID", OtherKey="ScheduleTaskID", IsForeignKey=true, DeleteOnNull=true, DeleteRule="CASCADE")]
		public ScheduleTask ScheduleTask
		{
			get
			{
				return this._ScheduleTask.Entity;
			}
			set
			{
				ScheduleTask previousValue = this._ScheduleTask.Entity;
				if (((previousValue != value) 
							|| (this._ScheduleTask.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						this._ScheduleTask.Entity = null;
						previousValue.ScheduleTaskParameters.Remove(this);
					}
					this._ScheduleTask.Entity = value;
					if ((value != null))
					{
						value.ScheduleTaskParameters.Add(this);
						this._ScheduleTaskID = value.ScheduleTaskID;
					}
					else
					{
						this._ScheduleTaskID = default(int);
					}
					this.SendPropertyChanged("ScheduleTask");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="nas_TaskParameter_nas_ScheduleTaskParameter", Storage="_TaskParameter", ThisKey="ParameterID", OtherKey="ParameterID", IsForeignKey=true)]
		public TaskParameter TaskParameter
		{
			get
			{
				return this._TaskParameter.Entity;
			}
			set
			{
				TaskParameter previousValue = this._TaskParameter.Entity;
				if (((previousValue != value) 
							|| (this._TaskParameter.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						this._TaskParameter.Entity = null;
						previousValue.ScheduleTaskParameters.Remove(this);
					}
					this._TaskParameter.Entity = value;
					if ((value != null))
					{
						value.ScheduleTaskParameters.Add(this);
						this._ParameterID = value.ParameterID;
					}
					else
					{
						this._ParameterID = default(int);
					}
					this.SendPropertyChanged("TaskParameter");
				}
			}
		}
		
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
	
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.nas_Settings")]
	public class Setting : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private int _SetID;
		
		private int _KeyID;
		
		private string _Name;
		
		private string _ValueXml;
		
		private string _ValueJson;
		
		private System.Data.Linq.Binary _ValueBinary;
		
		private bool _Binary;
		
		private int _KeyTypeID;
		
		public Setting()
		{
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_SetID", DbType="Int NOT NULL", IsPrimaryKey=true)]
		public int SetID
		{
			get
			{
				return this._SetID;
			}
			set
			{
				if ((this._SetID != value))
				{
					this.SendPropertyChanging();
					this._SetID = value;
					this.SendPropertyChanged("SetID");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_KeyID", DbType="Int NOT NULL", IsPrimaryKey=true)]
		public int KeyID
		{
			get
			{
				return this._KeyID;
			}
			set
			{
				if ((this._KeyID != value))
				{
					this.SendPropertyChanging();
					this._KeyID = value;
					this.SendPropertyChanged("KeyID");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Name", DbType="NVarChar(256) NOT NULL", CanBeNull=false, IsPrimaryKey=true)]
		public string Name
		{
			get
			{
				return this._Name;
			}
			set
			{
				if ((this._Name != value))
				{
					this.SendPropertyChanging();
					this._Name = value;
					this.SendPropertyChanged("Name");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ValueXml", DbType="NVarChar(MAX)", UpdateCheck=UpdateCheck.Never)]
		public string ValueXml
		{
			get
			{
				return this._ValueXml;
			}
			set
			{
				if ((this._ValueXml != value))
				{
					this.SendPropertyChanging();
					this._ValueXml = value;
					this.SendPropertyChanged("ValueXml");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ValueJson", DbType="NVarChar(MAX)", UpdateCheck=UpdateCheck.Never)]
		public string ValueJson
		{
			get
			{
				return this._ValueJson;
			}
			set
			{
				if ((this._ValueJson != value))
				{
					this.SendPropertyChanging();
					this._ValueJson = value;
					this.SendPropertyChanged("ValueJson");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ValueBinary", DbType="VarBinary(MAX)", UpdateCheck=UpdateCheck.Never)]
		public System.Data.Linq.Binary ValueBinary
		{
			get
			{
				return this._ValueBinary;
			}
			set
			{
				if ((this._ValueBinary != value))
				{
					this.SendPropertyChanging();
					this._ValueBinary = value;
					this.SendPropertyChanged("ValueBinary");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Binary", DbType="Bit NOT NULL")]
		public bool Binary
		{
			get
			{
				return this._Binary;
			}
			set
			{
				if ((this._Binary != value))
				{
					this.SendPropertyChanging();
					this._Binary = value;
					this.SendPropertyChanged("Binary");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_KeyTypeID", DbType="Int NOT NULL")]
		public int KeyTypeID
		{
			get
			{
				return this._KeyTypeID;
			}
			set
			{
				if ((this._KeyTypeID != value))
				{
					this.SendPropertyChanging();
					this._KeyTypeID = value;
					this.SendPropertyChanged("KeyTypeID");
				}
			}
		}
		
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
	
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.nas_Tasks")]
	public class Task : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private int _TaskID;
		
		private int _CategoryID;
		
		private string _TaskName;
		
		private string _TaskDescription;
		
		private string _ContractName;
		
		private bool _Pooled;
		
		private int _PoolsCount;
		
		private bool _Admin;
		
		private System.Nullable<int> _UserID;
		
		private System.DateTime _Created;
		
		private System.Nullable<System.DateTime> _Updated;
		
		private string _TaskOptionsXml;
		
		private string _OptionsJson;
		
		private EntitySet<RunLog> _RunLogs;
		
		private EntitySet<ScheduleTask> _ScheduleTasks;
		
		private EntitySet<TaskParameter> _TaskParameters;
		
		private EntitySet<TaskUser> _TaskUsers;
		
		private EntityRef<TaskCategory> _TaskCategory;
		
		public Task()
		{
			this._RunLogs = new EntitySet<RunLog>(new Action<RunLog>(this.attach_RunLogs), new Action<RunLog>(this.detach_RunLogs));
			this._ScheduleTasks = new EntitySet<ScheduleTask>(new Action<ScheduleTask>(this.attach_ScheduleTasks), new Action<ScheduleTask>(this.detach_ScheduleTasks));
			this._TaskParameters = new EntitySet<TaskParameter>(new Action<TaskParameter>(this.attach_TaskParameters), new Action<TaskParameter>(this.detach_TaskParameters));
			this._TaskUsers = new EntitySet<TaskUser>(new Action<TaskUser>(this.attach_TaskUsers), new Action<TaskUser>(this.detach_TaskUsers));
			this._TaskCategory = default(EntityRef<TaskCategory>);
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_TaskID", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
		public int TaskID
		{
			get
			{
				return this._TaskID;
			}
			set
			{
				if ((this._TaskID != value))
				{
					this.SendPropertyChanging();
					this._TaskID = value;
					this.SendPropertyChanged("TaskID");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CategoryID", DbType="Int NOT NULL")]
		public int CategoryID
		{
			get
			{
				return this._CategoryID;
			}
			set
			{
				if ((this._CategoryID != value))
				{
					if (this._TaskCategory.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._CategoryID = value;
					this.SendPropertyChanged("CategoryID");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_TaskName", DbType="NVarChar(512) NOT NULL", CanBeNull=false)]
		public string TaskName
		{
			get
			{
				return this._TaskName;
			}
			set
			{
				if ((this._TaskName != value))
				{
					this.SendPropertyChanging();
					this._TaskName = value;
					this.SendPropertyChanged("TaskName");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_TaskDescription", DbType="NVarChar(1024)")]
		public string TaskDescription
		{
			get
			{
				return this._TaskDescription;
			}
			set
			{
				if ((this._TaskDescription != value))
				{
					this.SendPropertyChanging();
					this._TaskDescription = value;
					this.SendPropertyChanged("TaskDescription");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ContractName", DbType="NVarChar(256) NOT NULL", CanBeNull=false)]
		public string ContractName
		{
			get
			{
				return this._ContractName;
			}
			set
			{
				if ((this._ContractName != value))
				{
					this.SendPropertyChanging();
					this._ContractName = value;
					this.SendPropertyChanged("ContractName");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Pooled", DbType="Bit NOT NULL")]
		public bool Pooled
		{
			get
			{
				return this._Pooled;
			}
			set
			{
				if ((this._Pooled != value))
				{
					this.SendPropertyChanging();
					this._Pooled = value;
					this.SendPropertyChanged("Pooled");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_PoolsCount", DbType="Int NOT NULL")]
		public int PoolsCount
		{
			get
			{
				return this._PoolsCount;
			}
			set
			{
				if ((this._PoolsCount != value))
				{
					this.SendPropertyChanging();
					this._PoolsCount = value;
					this.SendPropertyChanged("PoolsCount");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Admin", DbType="Bit NOT NULL")]
		public bool Admin
		{
			get
			{
				return this._Admin;
			}
			set
			{
				if ((this._Admin != value))
				{
					this.SendPropertyChanging();
					this._Admin = value;
					this.SendPropertyChanged("Admin");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_UserID", DbType="Int")]
		public System.Nullable<int> UserID
		{
			get
			{
				return this._UserID;
			}
			set
			{
				if ((this._UserID != value))
				{
					this.SendPropertyChanging();
					this._UserID = value;
					this.SendPropertyChanged("UserID");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Created", DbType="DateTime NOT NULL")]
		public System.DateTime Created
		{
			get
			{
				return this._Created;
			}
			set
			{
				if ((this._Created != value))
				{
					this.SendPropertyChanging();
					this._Created = value;
					this.SendPropertyChanged("Created");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Updated", DbType="DateTime")]
		public System.Nullable<System.DateTime> Updated
		{
			get
			{
				return this._Updated;
			}
			set
			{
				if ((this._Updated != value))
				{
					this.SendPropertyChanging();
					this._Updated = value;
					this.SendPropertyChanged("Updated");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_TaskOptionsXml", DbType="NVarChar(MAX)", UpdateCheck=UpdateCheck.Never)]
		public string TaskOptionsXml
		{
			get
			{
				return this._TaskOptionsXml;
			}
			set
			{
				if ((this._TaskOptionsXml != value))
				{
					this.SendPropertyChanging();
					this._TaskOptionsXml = value;
					this.SendPropertyChanged("TaskOptionsXml");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_OptionsJson", DbType="NVarChar(MAX)", UpdateCheck=UpdateCheck.Never)]
		public string OptionsJson
		{
			get
			{
				return this._OptionsJson;
			}
			set
			{
				if ((this._OptionsJson != value))
				{
					this.SendPropertyChanging();
					this._OptionsJson = value;
					this.SendPropertyChanged("OptionsJson");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="nas_Task_nas_RunLog", Storage="_RunLogs", ThisKey="TaskID", OtherKey="TaskID")]
		public EntitySet<RunLog> RunLogs
		{
			get
			{
				return this._RunLogs;
			}
			set
			{
				this._RunLogs.Assign(value);
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="nas_Task_nas_ScheduleTask", Storage="_ScheduleTasks", ThisKey="TaskID", OtherKey="TaskID")]
		public EntitySet<ScheduleTask> ScheduleTasks
		{
			get
			{
				return this._ScheduleTasks;
			}
			set
			{
				this._ScheduleTasks.Assign(value);
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="nas_Task_nas_TaskParameter", Storage="_TaskParameters", ThisKey="TaskID", OtherKey="TaskID")]
		public EntitySet<TaskParameter> TaskParameters
		{
			get
			{
				return this._TaskParameters;
			}
			set
			{
				this._TaskParameters.Assign(value);
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="nas_Task_nas_TaskUser", Storage="_TaskUsers", ThisKey="TaskID", OtherKey="TaskID")]
		public EntitySet<TaskUser> TaskUsers
		{
			get
			{
				return this._TaskUsers;
			}
			set
			{
				this._TaskUsers.Assign(value);
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="nas_TaskCategory_nas_Task", Storage="_TaskCategory", ThisKey="CategoryID", OtherKey="CategoryID", IsForeignKey=true)]
		public TaskCategory TaskCategory
		{
			get
			{
				return this._TaskCategory.Entity;
			}
			set
			{
				TaskCategory previousValue = this._TaskCategory.Entity;
				if (((previousValue != value) 
							|| (this._TaskCategory.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						this._TaskCategory.Entity = null;
						previousValue.Tasks.Remove(this);
					}
					this._TaskCategory.Entity = value;
					if ((value != null))
					{
						value.Tasks.Add(this);
						this._CategoryID = value.CategoryID;
					}
					else
					{
						this._CategoryID = default(int);
					}
					this.SendPropertyChanged("TaskCategory");
				}
			}
		}
		
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		
		private void attach_RunLogs(RunLog entity)
		{
			this.SendPropertyChanging();
			entity.Task = this;
		}
		
		private void detach_RunLogs(RunLog entity)
		{
			this.SendPropertyChanging();
			entity.Task = null;
		}
		
		private void attach_ScheduleTasks(ScheduleTask entity)
		{
			this.SendPropertyChanging();
			entity.Task = this;
		}
		
		private void detach_ScheduleTasks(ScheduleTask entity)
		{
			this.SendPropertyChanging();
			entity.Task = null;
		}
		
		private void attach_TaskParameters(TaskParameter entity)
		{
			this.SendPropertyChanging();
			entity.Task = this;
		}
		
		private void detach_TaskParameters(TaskParameter entity)
		{
			this.SendPropertyChanging();
			entity.Task = null;
		}
		
		private void attach_TaskUsers(TaskUser entity)
		{
			this.SendPropertyChanging();
			entity.Task = this;
		}
		
		private void detach_TaskUsers(TaskUser entity)
		{
			this.SendPropertyChanging();
			entity.Task = null;
		}
	}
	
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.nas_TaskCategories")]
	public class TaskCategory : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private int _CategoryID;
		
		private string _CategoryName;
		
		private string _CategoryDescription;
		
		private string _CategoryOptionsXml;
		
		private string _OptionsJson;
		
		private EntitySet<Task> _Tasks;
		
		public TaskCategory()
		{
			this._Tasks = new EntitySet<Task>(new Action<Task>(this.attach_Tasks), new Action<Task>(this.detach_Tasks));
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CategoryID", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
		public int CategoryID
		{
			get
			{
				return this._CategoryID;
			}
			set
			{
				if ((this._CategoryID != value))
				{
					this.SendPropertyChanging();
					this._CategoryID = value;
					this.SendPropertyChanged("CategoryID");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CategoryName", DbType="NVarChar(512) NOT NULL", CanBeNull=false)]
		public string CategoryName
		{
			get
			{
				return this._CategoryName;
			}
			set
			{
				if ((this._CategoryName != value))
				{
					this.SendPropertyChanging();
					this._CategoryName = value;
					this.SendPropertyChanged("CategoryName");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CategoryDescription", DbType="NVarChar(1024)")]
		public string CategoryDescription
		{
			get
			{
				return this._CategoryDescription;
			}
			set
			{
				if ((this._CategoryDescription != value))
				{
					this.SendPropertyChanging();
					this._CategoryDescription = value;
					this.SendPropertyChanged("CategoryDescription");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CategoryOptionsXml", DbType="NVarChar(MAX)", UpdateCheck=UpdateCheck.Never)]
		public string CategoryOptionsXml
		{
			get
			{
				return this._CategoryOptionsXml;
			}
			set
			{
				if ((this._CategoryOptionsXml != value))
				{
					this.SendPropertyChanging();
					this._CategoryOptionsXml = value;
					this.SendPropertyChanged("CategoryOptionsXml");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_OptionsJson", DbType="NVarChar(MAX)", UpdateCheck=UpdateCheck.Never)]
		public string OptionsJson
		{
			get
			{
				return this._OptionsJson;
			}
			set
			{
				if ((this._OptionsJson != value))
				{
					this.SendPropertyChanging();
					this._OptionsJson = value;
					this.SendPropertyChanged("OptionsJson");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="nas_TaskCategory_nas_Task", Storage="_Tasks", ThisKey="CategoryID", OtherKey="CategoryID")]
		public EntitySet<Task> Tasks
		{
			get
			{
				return this._Tasks;
			}
			set
			{
				this._Tasks.Assign(value);
			}
		}
		
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		
		private void attach_Tasks(Task entity)
		{
			this.SendPropertyChanging();
			entity.TaskCategory = this;
		}
		
		private void detach_Tasks(Task entity)
		{
			this.SendPropertyChanging();
			entity.TaskCategory = null;
		}
	}
	
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.nas_TaskParameters")]
	public class TaskParameter : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private int _ParameterID;
		
		private int _TaskID;
		
		private string _ObjectMemberName;
		
		private int _DataTypeID;
		
		private short _ListOrder;
		
		private bool _Required;
		
		private string _ParameterName;
		
		private string _ParameterDescription;
		
		private System.Nullable<int> _ParameterGroupID;
		
		private short _InterfaceTypeID;
		
		private string _ParameterOptionsXml;
		
		private string _OptionsJson;
		
		private EntitySet<RunParameter> _RunParameters;
		
		private EntitySet<ScheduleTaskParameter> _ScheduleTaskParameters;
		
		private EntityRef<Task> _Task;
		
		public TaskParameter()
		{
			this._RunParameters = new EntitySet<RunParameter>(new Action<RunParameter>(this.attach_RunParameters), new Action<RunParameter>(this.detach_RunParameters));
			this._ScheduleTaskParameters = new EntitySet<ScheduleTaskParameter>(new Action<ScheduleTaskParameter>(this.attach_ScheduleTaskParameters), new Action<ScheduleTaskParameter>(this.detach_ScheduleTaskParameters));
			this._Task = default(EntityRef<Task>);
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ParameterID", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
		public int ParameterID
		{
			get
			{
				return this._ParameterID;
			}
			set
			{
				if ((this._ParameterID != value))
				{
					this.SendPropertyChanging();
					this._ParameterID = value;
					this.SendPropertyChanged("ParameterID");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_TaskID", DbType="Int NOT NULL")]
		public int TaskID
		{
			get
			{
				return this._TaskID;
			}
			set
			{
				if ((this._TaskID != value))
				{
					if (this._Task.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._TaskID = value;
					this.SendPropertyChanged("TaskID");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ObjectMemberName", DbType="NVarChar(256) NOT NULL", CanBeNull=false)]
		public string ObjectMemberName
		{
			get
			{
				return this._ObjectMemberName;
			}
			set
			{
				if ((this._ObjectMemberName != value))
				{
					this.SendPropertyChanging();
					this._ObjectMemberName = value;
					this.SendPropertyChanged("ObjectMemberName");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DataTypeID", DbType="Int NOT NULL")]
		public int DataTypeID
		{
			get
			{
				return this._DataTypeID;
			}
			set
			{
				if ((this._DataTypeID != value))
				{
					this.SendPropertyChanging();
					this._DataTypeID = value;
					this.SendPropertyChanged("DataTypeID");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ListOrder", DbType="SmallInt NOT NULL")]
		public short ListOrder
		{
			get
			{
				return this._ListOrder;
			}
			set
			{
				if ((this._ListOrder != value))
				{
					this.SendPropertyChanging();
					this._ListOrder = value;
					this.SendPropertyChanged("ListOrder");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Required", DbType="Bit NOT NULL")]
		public bool Required
		{
			get
			{
				return this._Required;
			}
			set
			{
				if ((this._Required != value))
				{
					this.SendPropertyChanging();
					this._Required = value;
					this.SendPropertyChanged("Required");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ParameterName", DbType="NVarChar(512) NOT NULL", CanBeNull=false)]
		public string ParameterName
		{
			get
			{
				return this._ParameterName;
			}
			set
			{
				if ((this._ParameterName != value))
				{
					this.SendPropertyChanging();
					this._ParameterName = value;
					this.SendPropertyChanged("ParameterName");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ParameterDescription", DbType="NVarChar(1024)")]
		public string ParameterDescription
		{
			get
			{
				return this._ParameterDescription;
			}
			set
			{
				if ((this._ParameterDescription != value))
				{
					this.SendPropertyChanging();
					this._ParameterDescription = value;
					this.SendPropertyChanged("ParameterDescription");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ParameterGroupID", DbType="Int")]
		public System.Nullable<int> ParameterGroupID
		{
			get
			{
				return this._ParameterGroupID;
			}
			set
			{
				if ((this._ParameterGroupID != value))
				{
					this.SendPropertyChanging();
					this._ParameterGroupID = value;
					this.SendPropertyChanged("ParameterGroupID");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_InterfaceTypeID", DbType="SmallInt NOT NULL")]
		public short InterfaceTypeID
		{
			get
			{
				return this._InterfaceTypeID;
			}
			set
			{
				if ((this._InterfaceTypeID != value))
				{
					this.SendPropertyChanging();
					this._InterfaceTypeID = value;
					this.SendPropertyChanged("InterfaceTypeID");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ParameterOptionsXml", DbType="NVarChar(MAX)", UpdateCheck=UpdateCheck.Never)]
		public string ParameterOptionsXml
		{
			get
			{
				return this._ParameterOptionsXml;
			}
			set
			{
				if ((this._ParameterOptionsXml != value))
				{
					this.SendPropertyChanging();
					this._ParameterOptionsXml = value;
					this.SendPropertyChanged("ParameterOptionsXml");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_OptionsJson", DbType="NVarChar(MAX)", UpdateCheck=UpdateCheck.Never)]
		public string OptionsJson
		{
			get
			{
				return this._OptionsJson;
			}
			set
			{
				if ((this._OptionsJson != value))
				{
					this.SendPropertyChanging();
					this._OptionsJson = value;
					this.SendPropertyChanged("OptionsJson");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="nas_TaskParameter_nas_RunParameter", Storage="_RunParameters", ThisKey="ParameterID", OtherKey="ParameterID")]
		public EntitySet<RunParameter> RunParameters
		{
			get
			{
				return this._RunParameters;
			}
			set
			{
				this._RunParameters.Assign(value);
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="nas_TaskParameter_nas_ScheduleTaskParameter", Storage="_ScheduleTaskParameters", ThisKey="ParameterID", OtherKey="ParameterID")]
		public EntitySet<ScheduleTaskParameter> ScheduleTaskParameters
		{
			get
			{
				return this._ScheduleTaskParameters;
			}
			set
			{
				this._ScheduleTaskParameters.Assign(value);
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="nas_Task_nas_TaskParameter", Storage="_Task", ThisKey="TaskID", OtherKey="TaskID", IsForeignKey=true, DeleteOnNull=true, DeleteRule="CASCADE")]
		public Task Task
		{
			get
			{
				return this._Task.Entity;
			}
			set
			{
				Task previousValue = this._Task.Entity;
				if (((previousValue != value) 
							|| (this._Task.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						this._Task.Entity = null;
						previousValue.TaskParameters.Remove(this);
					}
					this._Task.Entity = value;
					if ((value != null))
					{
						value.TaskParameters.Add(this);
						this._TaskID = value.TaskID;
					}
					else
					{
						this._TaskID = default(int);
					}
					this.SendPropertyChanged("Task");
				}
			}
		}
		
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		
		private void attach_RunParameters(RunParameter entity)
		{
			this.SendPropertyChanging();
			entity.TaskParameter = this;
		}
		
		private void detach_RunParameters(RunParameter entity)
		{
			this.SendPropertyChanging();
			entity.TaskParameter = null;
		}
		
		private void attach_ScheduleTaskParameters(ScheduleTaskParameter entity)
		{
			this.SendPropertyChanging();
			entity.TaskParameter = this;
		}
		
		private void detach_ScheduleTaskParameters(ScheduleTaskParameter entity)
		{
			this.SendPropertyChanging();
			entity.TaskParameter = null;
		}
	}
	
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.nas_TaskSchedules")]
	public class TaskSchedule : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private int _ScheduleTaskID;
		
		private int _ScheduleID;
		
		private EntityRef<ScheduleTask> _ScheduleTask;
		
		private EntityRef<Schedule> _Schedule;
		
		public TaskSchedule()
		{
			this._ScheduleTask = default(EntityRef<ScheduleTask>);
			this._Schedule = default(EntityRef<Schedule>);
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ScheduleTaskID", DbType="Int NOT NULL", IsPrimaryKey=true)]
		public int ScheduleTaskID
		{
			get
			{
				return this._ScheduleTaskID;
			}
			set
			{
				if ((this._ScheduleTaskID != value))
				{
					if (this._ScheduleTask.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._ScheduleTaskID = value;
					this.SendPropertyChanged("ScheduleTaskID");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ScheduleID", DbType="Int NOT NULL", IsPrimaryKey=true)]
		public int ScheduleID
		{
			get
			{
				return this._ScheduleID;
			}
			set
			{
				if ((this._ScheduleID != value))
				{
					if (this._Schedule.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._ScheduleID = value;
					this.SendPropertyChanged("ScheduleID");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="nas_ScheduleTask_nas_TaskSchedule", Storage="_ScheduleTask", ThisKey="ScheduleTaskID", OtherKey="ScheduleTaskID", IsForeignKey=true, DeleteOnNull=true, DeleteRule="CASCADE")]
		public ScheduleTask ScheduleTask
		{
			get
			{
				return this._ScheduleTask.Entity;
			}
			set
			{
				ScheduleTask previousValue = this._ScheduleTask.Entity;
				if (((previousValue != value) 
							|| (this._ScheduleTask.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						this._ScheduleTask.Entity = null;
						previousValue.TaskSchedules.Remove(this);
					}
					this._ScheduleTask.Entity = value;
					if ((value != null))
					{
						value.TaskSchedules.Add(this);
						this._ScheduleTaskID = value.ScheduleTaskID;
					}
					else
					{
						this._ScheduleTaskID = default(int);
					}
					this.SendPropertyChanged("ScheduleTask");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="nas_Schedule_nas_TaskSchedule", Storage="_Schedule", ThisKey="ScheduleID", OtherKey="ScheduleID", IsForeignKey=true, DeleteOnNull=true, DeleteRule="CASCADE")]
		public Schedule Schedule
		{
			get
			{
				return this._Schedule.Entity;
			}
			set
			{
				Schedule previousValue = this._Schedule.Entity;
				if (((previousValue != value) 
							|| (this._Schedule.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						this._Schedule.Entity = null;
						previousValue.TaskSchedules.Remove(this);
					}
					this._Schedule.Entity = value;
					if ((value != null))
					{
						value.TaskSchedules.Add(this);
						this._ScheduleID = value.ScheduleID;
					}
					else
					{
						this._ScheduleID = default(int);
					}
					this.SendPropertyChanged("Schedule");
				}
			}
		}
		
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
	
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.nas_TaskUsers")]
	public class TaskUser : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private int _TaskID;
		
		private int _UserID;
		
		private bool _CanRun;
		
		private bool _NotifyOnStart;
		
		private bool _NotifyOnSuccess;
		
		private bool _NotifyOnFailure;
		
		private string _TaskUserOptionsXml;
		
		private string _OptionsJson;
		
		private EntityRef<Task> _Task;
		
		private EntityRef<User> _User;
		
		public TaskUser()
		{
			this._Task = default(EntityRef<Task>);
			this._User = default(EntityRef<User>);
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_TaskID", DbType="Int NOT NULL", IsPrimaryKey=true)]
		public int TaskID
		{
			get
			{
				return this._TaskID;
			}
			set
			{
				if ((this._TaskID != value))
				{
					if (this._Task.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._TaskID = value;
					this.SendPropertyChanged("TaskID");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_UserID", DbType="Int NOT NULL", IsPrimaryKey=true)]
		public int UserID
		{
			get
			{
				return this._UserID;
			}
			set
			{
				if ((this._UserID != value))
				{
					if (this._User.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._UserID = value;
					this.SendPropertyChanged("UserID");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CanRun", DbType="Bit NOT NULL")]
		public bool CanRun
		{
			get
			{
				return this._CanRun;
			}
			set
			{
				if ((this._CanRun != value))
				{
					this.SendPropertyChanging();
					this._CanRun = value;
					this.SendPropertyChanged("CanRun");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_NotifyOnStart", DbType="Bit NOT NULL")]
		public bool NotifyOnStart
		{
			get
			{
				return this._NotifyOnStart;
			}
			set
			{
				if ((this._NotifyOnStart != value))
				{
					this.SendPropertyChanging();
					this._NotifyOnStart = value;
					this.SendPropertyChanged("NotifyOnStart");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_NotifyOnSuccess", DbType="Bit NOT NULL")]
		public bool NotifyOnSuccess
		{
			get
			{
				return this._NotifyOnSuccess;
			}
			set
			{
				if ((this._NotifyOnSuccess != value))
				{
					this.SendPropertyChanging();
					this._NotifyOnSuccess = value;
					this.SendPropertyChanged("NotifyOnSuccess");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_NotifyOnFailure", DbType="Bit NOT NULL")]
		public bool NotifyOnFailure
		{
			get
			{
				return this._NotifyOnFailure;
			}
			set
			{
				if ((this._NotifyOnFailure != value))
				{
					this.SendPropertyChanging();
					this._NotifyOnFailure = value;
					this.SendPropertyChanged("NotifyOnFailure");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_TaskUserOptionsXml", DbType="NVarChar(MAX)", UpdateCheck=UpdateCheck.Never)]
		public string TaskUserOptionsXml
		{
			get
			{
				return this._TaskUserOptionsXml;
			}
			set
			{
				if ((this._TaskUserOptionsXml != value))
				{
					this.SendPropertyChanging();
					this._TaskUserOptionsXml = value;
					this.SendPropertyChanged("TaskUserOptionsXml");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_OptionsJson", DbType="NVarChar(MAX)", UpdateCheck=UpdateCheck.Never)]
		public string OptionsJson
		{
			get
			{
				return this._OptionsJson;
			}
			set
			{
				if ((this._OptionsJson != value))
				{
					this.SendPropertyChanging();
					this._OptionsJson = value;
					this.SendPropertyChanged("OptionsJson");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="nas_Task_nas_TaskUser", Storage="_Task", ThisKey="TaskID", OtherKey="TaskID", IsForeignKey=true, DeleteOnNull=true, DeleteRule="CASCADE")]
		public Task Task
		{
			get
			{
				return this._Task.Entity;
			}
			set
			{
				Task previousValue = this._Task.Entity;
				if (((previousValue != value) 
							|| (this._Task.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						this._Task.Entity = null;
						previousValue.TaskUsers.Remove(this);
					}
					this._Task.Entity = value;
					if ((value != null))
					{
						value.TaskUsers.Add(this);
						this._TaskID = value.TaskID;
					}
					else
					{
						this._TaskID = default(int);
					}
					this.SendPropertyChanged("Task");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="nas_User_nas_TaskUser", Storage="_User", ThisKey="UserID", OtherKey="UserID", IsForeignKey=true, DeleteOnNull=true, DeleteRule="CASCADE")]
		public User User
		{
			get
			{
				return this._User.Entity;
			}
			set
			{
				User previousValue = this._User.Entity;
				if (((previousValue != value) 
							|| (this._User.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						this._User.Entity = null;
						previousValue.TaskUsers.Remove(this);
					}
					this._User.Entity = value;
					if ((value != null))
					{
						value.TaskUsers.Add(this);
						this._UserID = value.UserID;
					}
					else
					{
						this._UserID = default(int);
					}
					this.SendPropertyChanged("User");
				}
			}
		}
		
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
	
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.nas_Users")]
	public class User : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private int _UserID;
		
		private string _UserName;
		
		private string _FirstName;
		
		private string _LastName;
		
		private string _Email;
		
		private bool _Active;
		
		private string _UserOptionsXml;
		
		private string _OptionsJson;
		
		private EntitySet<RunLog> _RunLogs;
		
		private EntitySet<ScheduleTask> _ScheduleTasks;
		
		private EntitySet<Schedule> _Schedules;
		
		private EntitySet<TaskUser> _TaskUsers;
		
		private EntitySet<UserRole> _UserRoles;
		
		public User()
		{
			this._RunLogs = new EntitySet<RunLog>(new Action<RunLog>(this.attach_RunLogs), new Action<RunLog>(this.detach_RunLogs));
			this._ScheduleTasks = new EntitySet<ScheduleTask>(new Action<ScheduleTask>(this.attach_ScheduleTasks), new Action<ScheduleTask>(this.detach_ScheduleTasks));
			this._Schedules = new EntitySet<Schedule>(new Action<Schedule>(this.attach_Schedules), new Action<Schedule>(this.detach_Schedules));
			this._TaskUsers = new EntitySet<TaskUser>(new Action<TaskUser>(this.attach_TaskUsers), new Action<TaskUser>(this.detach_TaskUsers));
			this._UserRoles = new EntitySet<UserRole>(new Action<UserRole>(this.attach_UserRoles), new Action<UserRole>(this.detach_UserRoles));
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_UserID", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
		public int UserID
		{
			get
			{
				return this._UserID;
			}
			set
			{
				if ((this._UserID != value))
				{
					this.SendPropertyChanging();
					this._UserID = value;
					this.SendPropertyChanged("UserID");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_UserName", DbType="NVarChar(256) NOT NULL", CanBeNull=false)]
		public string UserName
		{
			get
			{
				return this._UserName;
			}
			set
			{
				if ((this._UserName != value))
				{
					this.SendPropertyChanging();
					this._UserName = value;
					this.SendPropertyChanged("UserName");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_FirstName", DbType="NVarChar(256)")]
		public string FirstName
		{
			get
			{
				return this._FirstName;
			}
			set
			{
				if ((this._FirstName != value))
				{
					this.SendPropertyChanging();
					this._FirstName = value;
					this.SendPropertyChanged("FirstName");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_LastName", DbType="NVarChar(256)")]
		public string LastName
		{
			get
			{
				return this._LastName;
			}
			set
			{
				if ((this._LastName != value))
				{
					this.SendPropertyChanging();
					this._LastName = value;
					this.SendPropertyChanged("LastName");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Email", DbType="NVarChar(256)")]
		public string Email
		{
			get
			{
				return this._Email;
			}
			set
			{
				if ((this._Email != value))
				{
					this.SendPropertyChanging();
					this._Email = value;
					this.SendPropertyChanged("Email");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Active", DbType="Bit NOT NULL")]
		public bool Active
		{
			get
			{
				return this._Active;
			}
			set
			{
				if ((this._Active != value))
				{
					this.SendPropertyChanging();
					this._Active = value;
					this.SendPropertyChanged("Active");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_UserOptionsXml", DbType="NVarChar(MAX)", UpdateCheck=UpdateCheck.Never)]
		public string UserOptionsXml
		{
			get
			{
				return this._UserOptionsXml;
			}
			set
			{
				if ((this._UserOptionsXml != value))
				{
					this.SendPropertyChanging();
					this._UserOptionsXml = value;
					this.SendPropertyChanged("UserOptionsXml");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_OptionsJson", DbType="NVarChar(MAX)", UpdateCheck=UpdateCheck.Never)]
		public string OptionsJson
		{
			get
			{
				return this._OptionsJson;
			}
			set
			{
				if ((this._OptionsJson != value))
				{
					this.SendPropertyChanging();
					this._OptionsJson = value;
					this.SendPropertyChanged("OptionsJson");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="nas_User_nas_RunLog", Storage="_RunLogs", ThisKey="UserID", OtherKey="UserID")]
		public EntitySet<RunLog> RunLogs
		{
			get
			{
				return this._RunLogs;
			}
			set
			{
				this._RunLogs.Assign(value);
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="nas_User_nas_ScheduleTask", Storage="_ScheduleTasks", ThisKey="UserID", OtherKey="UserID")]
		public EntitySet<ScheduleTask> ScheduleTasks
		{
			get
			{
				return this._ScheduleTasks;
			}
			set
			{
				this._ScheduleTasks.Assign(value);
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="nas_User_nas_Schedule", Storage="_Schedules", ThisKey="UserID", OtherKey="UserID")]
		public EntitySet<Schedule> Schedules
		{
			get
			{
				return this._Schedules;
			}
			set
			{
				this._Schedules.Assign(value);
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="nas_User_nas_TaskUser", Storage="_TaskUsers", ThisKey="UserID", OtherKey="UserID")]
		public EntitySet<TaskUser> TaskUsers
		{
			get
			{
				return this._TaskUsers;
			}
			set
			{
				this._TaskUsers.Assign(value);
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="nas_User_nas_UserRole", Storage="_UserRoles", ThisKey="UserID", OtherKey="UserID")]
		public EntitySet<UserRole> UserRoles
		{
			get
			{
				return this._UserRoles;
			}
			set
			{
				this._UserRoles.Assign(value);
			}
		}
		
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		
		private void attach_RunLogs(RunLog entity)
		{
			this.SendPropertyChanging();
			entity.User = this;
		}
		
		private void detach_RunLogs(RunLog entity)
		{
			this.SendPropertyChanging();
			entity.User = null;
		}
		
		private void attach_ScheduleTasks(ScheduleTask entity)
		{
			this.SendPropertyChanging();
			entity.User = this;
		}
		
		private void detach_ScheduleTasks(ScheduleTask entity)
		{
			this.SendPropertyChanging();
			entity.User = null;
		}
		
		private void attach_Schedules(Schedule entity)
		{
			this.SendPropertyChanging();
			entity.User = this;
		}
		
		private void detach_Schedules(Schedule entity)
		{
			this.SendPropertyChanging();
			entity.User = null;
		}
		
		private void attach_TaskUsers(TaskUser entity)
		{
			this.SendPropertyChanging();
			entity.User = this;
		}
		
		private void detach_TaskUsers(TaskUser entity)
		{
			this.SendPropertyChanging();
			entity.User = null;
		}
		
		private void attach_UserRoles(UserRole entity)
		{
			this.SendPropertyChanging();
			entity.User = this;
		}
		
		private void detach_UserRoles(UserRole entity)
		{
			this.SendPropertyChanging();
			entity.User = null;
		}
	}
	
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.nas_UserRoles")]
	public class UserRole : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private int _UserID;
		
		private int _RoleID;
		
		private EntityRef<User> _User;
		
		public UserRole()
		{
			this._User = default(EntityRef<User>);
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_UserID", DbType="Int NOT NULL", IsPrimaryKey=true)]
		public int UserID
		{
			get
			{
				return this._UserID;
			}
			set
			{
				if ((this._UserID != value))
				{
					if (this._User.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._UserID = value;
					this.SendPropertyChanged("UserID");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RoleID", DbType="Int NOT NULL", IsPrimaryKey=true)]
		public int RoleID
		{
			get
			{
				return this._RoleID;
			}
			set
			{
				if ((this._RoleID != value))
				{
					this.SendPropertyChanging();
					this._RoleID = value;
					this.SendPropertyChanged("RoleID");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="nas_User_nas_UserRole", Storage="_User", ThisKey="UserID", OtherKey="UserID", IsForeignKey=true, DeleteOnNull=true, DeleteRule="CASCADE")]
		public User User
		{
			get
			{
				return this._User.Entity;
			}
			set
			{
				User previousValue = this._User.Entity;
				if (((previousValue != value) 
							|| (this._User.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						this._User.Entity = null;
						previousValue.UserRoles.Remove(this);
					}
					this._User.Entity = value;
					if ((value != null))
					{
						value.UserRoles.Add(this);
						this._UserID = value.UserID;
					}
					else
					{
						this._UserID = default(int);
					}
					this.SendPropertyChanged("User");
				}
			}
		}
		
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
#pragma warning restore 1591
