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
}
#pragma warning restore 1591
