-- Creates the Automation schema: one table per entity of the data model.
SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO
CREATE TABLE [dbo].[nas_TaskCategories](
	[CategoryID] [int] IDENTITY(1,1) NOT NULL,
	[CategoryName] [nvarchar](512) NOT NULL,
	[CategoryDescription] [nvarchar](1024) NULL,
	[CategoryOptionsXml] [nvarchar](max) NULL,
	[OptionsJson] [nvarchar](max) NULL,
 CONSTRAINT [PK_nas_TaskCategories] PRIMARY KEY CLUSTERED 
(
	[CategoryID] ASC
) ON [PRIMARY]
) ON [PRIMARY]
GO
CREATE TABLE [dbo].[nas_Users](
	[UserID] [int] IDENTITY(1,1) NOT NULL,
	[UserName] [nvarchar](256) NOT NULL,
	[FirstName] [nvarchar](256) NULL,
	[LastName] [nvarchar](256) NULL,
	[Email] [nvarchar](256) NULL,
	[Active] [bit] NOT NULL,
	[UserOptionsXml] [nvarchar](max) NULL,
	[OptionsJson] [nvarchar](max) NULL,
 CONSTRAINT [PK_nas_Users] PRIMARY KEY CLUSTERED 
(
	[UserID] ASC
) ON [PRIMARY]
) ON [PRIMARY]
GO
CREATE TABLE [dbo].[nas_UserRoles](
	[UserID] [int] NOT NULL,
	[RoleID] [int] NOT NULL,
 CONSTRAINT [PK_nas_UserRoles] PRIMARY KEY CLUSTERED 
(
	[UserID] ASC,
	[RoleID] ASC
) ON [PRIMARY]
) ON [PRIMARY]
GO
CREATE TABLE [dbo].[nas_Tasks](
	[TaskID] [int] IDENTITY(1,1) NOT NULL,
	[CategoryID] [int] NOT NULL,
	[TaskName] [nvarchar](512) NOT NULL,
	[TaskDescription] [nvarchar](1024) NULL,
	[ContractName] [nvarchar](256) NOT NULL,
	[Pooled] [bit] NOT NULL,
	[PoolsCount] [int] NOT NULL,
	[Admin] [bit] NOT NULL,
	[UserID] [int] NULL,
	[Created] [datetime] NOT NULL,
	[Updated] [datetime] NULL,
	[TaskOptionsXml] [nvarchar](max) NULL,
	[OptionsJson] [nvarchar](max) NULL,
 CONSTRAINT [PK_nas_Tasks] PRIMARY KEY CLUSTERED 
(
	[TaskID] ASC
) ON [PRIMARY]
) ON [PRIMARY]
GO
CREATE TABLE [dbo].[nas_TaskParameters](
	[ParameterID] [int] IDENTITY(1,1) NOT NULL,
	[TaskID] [int] NOT NULL,
	[ObjectMemberName] [nvarchar](256) NOT NULL,
	[DataTypeID] [int] NOT NULL,
	[ListOrder] [smallint] NOT NULL,
	[Required] [bit] NOT NULL,
	[ParameterName] [nvarchar](512) NOT NULL,
	[ParameterDescription] [nvarchar](1024) NULL,
	[ParameterGroupID] [int] NULL,
	[InterfaceTypeID] [smallint] NOT NULL,
	[ParameterOptionsXml] [nvarchar](max) NULL,
	[OptionsJson] [nvarchar](max) NULL,
 CONSTRAINT [PK_nas_TaskParameters] PRIMARY KEY CLUSTERED 
(
	[ParameterID] ASC
) ON [PRIMARY]
) ON [PRIMARY]
GO
CREATE TABLE [dbo].[nas_TaskUsers](
	[TaskID] [int] NOT NULL,
	[UserID] [int] NOT NULL,
	[CanRun] [bit] NOT NULL,
	[NotifyOnStart] [bit] NOT NULL,
	[NotifyOnSuccess] [bit] NOT NULL,
	[NotifyOnFailure] [bit] NOT NULL,
	[TaskUserOptionsXml] [nvarchar](max) NULL,
	[OptionsJson] [nvarchar](max) NULL,
 CONSTRAINT [PK_nas_TaskUsers] PRIMARY KEY CLUSTERED 
(
	[TaskID] ASC,
	[UserID] ASC
) ON [PRIMARY]
) ON [PRIMARY]
GO
CREATE TABLE [dbo].[nas_Schedules](
	[ScheduleID] [int] IDENTITY(1,1) NOT NULL,
	[ScheduleName] [nvarchar](512) NULL,
	[ScheduleDescription] [nvarchar](1024) NULL,
	[ScheduleTypeID] [tinyint] NOT NULL,
	[UserID] [int] NULL,
	[Recurring] [bit] NOT NULL,
	[OnetimeAccuranceDatetime] [datetime] NULL,
	[OccursOnceADay] [bit] NOT NULL,
	[OccursOnceTime] [datetime] NOT NULL,
	[OccursEveryNumber] [int] NOT NULL,
	[OccursEveryTimeTypeID] [tinyint] NOT NULL,
	[Monday] [bit] NOT NULL,
	[Tuesday] [bit] NOT NULL,
	[Wednesday] [bit] NOT NULL,
	[Thursday] [bit] NOT NULL,
	[Friday] [bit] NOT NULL,
	[Saturday] [bit] NOT NULL,
	[Sunday] [bit] NOT NULL,
	[StartingAt] [datetime] NOT NULL,
	[EndingAt] [datetime] NOT NULL,
	[RecursEvery] [int] NOT NULL,
	[DayOfMonth] [tinyint] NOT NULL,
	[TheDay] [bit] NOT NULL,
	[DayOrderID] [tinyint] NOT NULL,
	[DayTypeID] [tinyint] NOT NULL,
	[StartDate] [datetime] NULL,
	[EndDate] [datetime] NULL,
	[HasEndDate] [bit] NOT NULL,
	[LastScheduleRun] [datetime] NULL,
	[Updated] [datetime] NULL,
	[Created] [datetime] NOT NULL,
	[ScheduleOptionsXml] [nvarchar](max) NULL,
	[OptionsJson] [nvarchar](max) NULL,
 CONSTRAINT [PK_nas_Schedules] PRIMARY KEY CLUSTERED 
(
	[ScheduleID] ASC
) ON [PRIMARY]
) ON [PRIMARY]
GO
CREATE TABLE [dbo].[nas_ScheduleTasks](
	[ScheduleTaskID] [int] IDENTITY(1,1) NOT NULL,
	[TaskID] [int] NOT NULL,
	[ScheduleTaskName] [nvarchar](512) NOT NULL,
	[ScheduleTaskDescription] [nvarchar](1024) NULL,
	[Enabled] [bit] NOT NULL,
	[Comment] [nvarchar](max) NULL,
	[NotifyOnlyUser] [bit] NOT NULL,
	[PriorityID] [tinyint] NOT NULL,
	[UserID] [int] NULL,
	[Created] [datetime] NOT NULL,
	[Updated] [datetime] NULL,
	[ScheduleTaskOptionsXml] [nvarchar](max) NULL,
	[OptionsJson] [nvarchar](max) NULL,
 CONSTRAINT [PK_nas_ScheduleTasks] PRIMARY KEY CLUSTERED 
(
	[ScheduleTaskID] ASC
) ON [PRIMARY]
) ON [PRIMARY]
GO
CREATE TABLE [dbo].[nas_ScheduleTaskParameters](
	[ScheduleTaskID] [int] NOT NULL,
	[ParameterID] [int] NOT NULL,
	[ParameterXml] [nvarchar](max) NULL,
	[ParameterJson] [nvarchar](max) NULL,
	[ParameterBinary] [varbinary](max) NULL,
 CONSTRAINT [PK_nas_ScheduleTaskParameters] PRIMARY KEY CLUSTERED 
(
	[ScheduleTaskID] ASC,
	[ParameterID] ASC
) ON [PRIMARY]
) ON [PRIMARY]
GO
CREATE TABLE [dbo].[nas_TaskSchedules](
	[ScheduleTaskID] [int] NOT NULL,
	[ScheduleID] [int] NOT NULL,
 CONSTRAINT [PK_nas_TaskSchedules] PRIMARY KEY CLUSTERED 
(
	[ScheduleTaskID] ASC,
	[ScheduleID] ASC
) ON [PRIMARY]
) ON [PRIMARY]
GO
CREATE TABLE [dbo].[nas_RunLog](
	[RunID] [bigint] IDENTITY(1,1) NOT NULL,
	[TaskID] [int] NOT NULL,
	[StatusID] [tinyint] NOT NULL,
	[PriorityID] [tinyint] NOT NULL,
	[UserID] [int] NULL,
	[ScheduleTaskID] [int] NULL,
	[Scheduled] [bit] NOT NULL,
	[NotifyOnlyUser] [bit] NOT NULL,
	[ProcessID] [int] NULL,
	[Comment] [nvarchar](max) NULL,
	[Output] [nvarchar](max) NULL,
	[QueueTime] [datetime] NOT NULL,
	[StartTime] [datetime] NULL,
	[EndTime] [datetime] NULL,
	[RunOptionsXml] [nvarchar](max) NULL,
	[OptionsJson] [nvarchar](max) NULL,
 CONSTRAINT [PK_nas_RunLog] PRIMARY KEY CLUSTERED 
(
	[RunID] ASC
) ON [PRIMARY]
) ON [PRIMARY]
GO
CREATE TABLE [dbo].[nas_RunParameters](
	[RunID] [bigint] NOT NULL,
	[ParameterID] [int] NOT NULL,
	[ParameterXml] [nvarchar](max) NULL,
	[ParameterBinary] [varbinary](max) NULL,
 CONSTRAINT [PK_nas_RunParameters] PRIMARY KEY CLUSTERED 
(
	[RunID] ASC,
	[ParameterID] ASC
) ON [PRIMARY]
) ON [PRIMARY]
GO
CREATE TABLE [dbo].[nas_Settings](
	[SetID] [int] NOT NULL,
	[KeyID] [int] NOT NULL,
	[Name] [nvarchar](256) NOT NULL,
	[ValueXml] [nvarchar](max) NULL,
	[ValueJson] [nvarchar](max) NULL,
	[ValueBinary] [varbinary](max) NULL,
	[Binary] [bit] NOT NULL,
	[KeyTypeID] [int] NOT NULL,
 CONSTRAINT [PK_nas_Settings] PRIMARY KEY CLUSTERED 
(
	[SetID] ASC,
	[KeyID] ASC,
	[Name] ASC
) ON [PRIMARY]
) ON [PRIMARY]
GO
ALTER TABLE [dbo].[nas_UserRoles]  WITH CHECK ADD  CONSTRAINT [FK_nas_UserRoles_nas_Users_UserID] FOREIGN KEY([UserID])
REFERENCES [dbo].[nas_Users] ([UserID])
ON DELETE CASCADE
GO
ALTER TABLE [dbo].[nas_Tasks]  WITH CHECK ADD  CONSTRAINT [FK_nas_Tasks_nas_TaskCategories_CategoryID] FOREIGN KEY([CategoryID])
REFERENCES [dbo].[nas_TaskCategories] ([CategoryID])
GO
ALTER TABLE [dbo].[nas_TaskParameters]  WITH CHECK ADD  CONSTRAINT [FK_nas_TaskParameters_nas_Tasks_TaskID] FOREIGN KEY([TaskID])
REFERENCES [dbo].[nas_Tasks] ([TaskID])
ON DELETE CASCADE
GO
ALTER TABLE [dbo].[nas_TaskUsers]  WITH CHECK ADD  CONSTRAINT [FK_nas_TaskUsers_nas_Tasks_TaskID] FOREIGN KEY([TaskID])
REFERENCES [dbo].[nas_Tasks] ([TaskID])
ON DELETE CASCADE
GO
ALTER TABLE [dbo].[nas_TaskUsers]  WITH CHECK ADD  CONSTRAINT [FK_nas_TaskUsers_nas_Users_UserID] FOREIGN KEY([UserID])
REFERENCES [dbo].[nas_Users] ([UserID])
ON DELETE CASCADE
GO
ALTER TABLE [dbo].[nas_Schedules]  WITH CHECK ADD  CONSTRAINT [FK_nas_Schedules_nas_Users_UserID] FOREIGN KEY([UserID])
REFERENCES [dbo].[nas_Users] ([UserID])
ON DELETE SET NULL
GO
ALTER TABLE [dbo].[nas_ScheduleTasks]  WITH CHECK ADD  CONSTRAINT [FK_nas_ScheduleTasks_nas_Tasks_TaskID] FOREIGN KEY([TaskID])
REFERENCES [dbo].[nas_Tasks] ([TaskID])
ON DELETE CASCADE
GO
ALTER TABLE [dbo].[nas_ScheduleTasks]  WITH CHECK ADD  CONSTRAINT [FK_nas_ScheduleTasks_nas_Users_UserID] FOREIGN KEY([UserID])
REFERENCES [dbo].[nas_Users] ([UserID])
ON DELETE SET NULL
GO
ALTER TABLE [dbo].[nas_ScheduleTaskParameters]  WITH CHECK ADD  CONSTRAINT [FK_nas_ScheduleTaskParameters_nas_ScheduleTasks_ScheduleTaskID] FOREIGN KEY([ScheduleTaskID])
REFERENCES [dbo].[nas_ScheduleTasks] ([ScheduleTaskID])
ON DELETE CASCADE
GO
ALTER TABLE [dbo].[nas_ScheduleTaskParameters]  WITH CHECK ADD  CONSTRAINT [FK_nas_ScheduleTaskParameters_nas_TaskParameters_ParameterID] FOREIGN KEY([ParameterID])
REFERENCES [dbo].[nas_TaskParameters] ([ParameterID])
GO
ALTER TABLE [dbo].[nas_TaskSchedules]  WITH CHECK ADD  CONSTRAINT [FK_nas_TaskSchedules_nas_ScheduleTasks_ScheduleTaskID] FOREIGN KEY([ScheduleTaskID])
REFERENCES [dbo].[nas_ScheduleTasks] ([ScheduleTaskID])
ON DELETE CASCADE
GO
ALTER TABLE [dbo].[nas_TaskSchedules]  WITH CHECK ADD  CONSTRAINT [FK_nas_TaskSchedules_nas_Schedules_ScheduleID] FOREIGN KEY([ScheduleID])
REFERENCES [dbo].[nas_Schedules] ([ScheduleID])
ON DELETE CASCADE
GO
ALTER TABLE [dbo].[nas_RunLog]  WITH CHECK ADD  CONSTRAINT [FK_nas_RunLog_nas_Tasks_TaskID] FOREIGN KEY([TaskID])
REFERENCES [dbo].[nas_Tasks] ([TaskID])
ON DELETE CASCADE
GO
ALTER TABLE [dbo].[nas_RunLog]  WITH CHECK ADD  CONSTRAINT [FK_nas_RunLog_nas_Users_UserID] FOREIGN KEY([UserID])
REFERENCES [dbo].[nas_Users] ([UserID])
ON DELETE SET NULL
GO
ALTER TABLE [dbo].[nas_RunParameters]  WITH CHECK ADD  CONSTRAINT [FK_nas_RunParameters_nas_RunLog_RunID] FOREIGN KEY([RunID])
REFERENCES [dbo].[nas_RunLog] ([RunID])
ON DELETE CASCADE
GO
ALTER TABLE [dbo].[nas_RunParameters]  WITH CHECK ADD  CONSTRAINT [FK_nas_RunParameters_nas_TaskParameters_ParameterID] FOREIGN KEY([ParameterID])
REFERENCES [dbo].[nas_TaskParameters] ([ParameterID])
GO
