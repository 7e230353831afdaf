/*
 * Carries one log entry about a field action as an immutable data contract. It records when the
 * action happened and which model, table, range and field it touched. It also records who acted,
 * the audit execution type and GUID, and the workbook, machine and session. Distribution,
 * schedule, dashboard and tab context complete the entry. The constructor copies its 25 arguments
 * into readonly fields and the properties only read them back, so an instance does not change once
 * built. DataContractSerializer reads and writes the private fields under their DataMember names,
 * and on deserialization it fills them without running the constructor.
 */
#region Using Directives

using System;
using System.Runtime.Serialization;

using MyKernel.BI.BI.MyEnum;
#endregion

namespace MyKernel.BI.BI.Classe
{
	/// <summary>
	/// This class allow to transfert data of field logs
	/// </summary>
	[DataContract(Name = "DetailedFieldLogsDTO", Namespace = "TelbeZa.DataContract")]
	public sealed class DetailedFieldLogsDTO : IDetailedFields
	{
		#region members

		/// <summary>
		/// Each Name below is the element name on the wire in the TelbeZa.DataContract namespace.
		/// Renaming a private field does no harm, but changing a Name breaks readers of existing
		/// payloads.
		/// </summary>
		[DataMember(Name = "DatetimeLog")]
		private readonly DateTime datetimeLog;

		[DataMember(Name = "ModelId")]
		private readonly string modelId;

		[DataMember(Name = "ModelName")]
		private readonly string modelName;

		[DataMember(Name = "TableId")]
		private readonly string tableId;

		[DataMember(Name = "TableName")]
		private readonly string tableName;

		[DataMember(Name = "RangeAddress")]
		private readonly string rangeAddress;

		[DataMember(Name = "FieldId")]
		private readonly string fieldId;

		[DataMember(Name = "FieldName")]
		private readonly string fieldName;

		[DataMember(Name = "Login")]
		private readonly string login;

		[DataMember(Name = "FirstName")]
		private readonly string firstName;

		[DataMember(Name = "LastName")]
		private readonly string lastName;

		/// <summary>
		/// DataContractSerializer writes enum values by member name, so renaming or removing a
		/// member of EnumExecutionTypeAudit changes or breaks the serialized form.
		/// </summary>
		[DataMember(Name = "ExecutionTypeAudit")]
		private readonly EnumExecutionTypeAudit executionTypeAudit;

		[DataMember(Name = "ExecutionGuid")]
		private readonly Guid executionGuid;

		[DataMember(Name = "WorkbookName")]
		private readonly string workbookName;

		[DataMember(Name = "WorkbookPath")]
		private readonly string workbookPath;

		[DataMember(Name = "MachineName")]
		private readonly string machineName;

		[DataMember(Name = "SessionName")]
		private readonly string sessionName;

		/// <summary>
		/// These four names match the ones DetailedDistributionLogsDTO uses, so both contracts
		/// carry distribution and schedule context under the same element names.
		/// </summary>
		[DataMember(Name = "DistributionId")]
		private readonly string distributionId;

		[DataMember(Name = "DistributionName")]
		private readonly string distributionName;

		[DataMember(Name = "ScheduleId")]
		private readonly string scheduleId;

		[DataMember(Name = "ScheduleName")]
		private readonly string scheduleName;

		[DataMember(Name = "DashboardId")]
		private readonly string dashboardId;

		[DataMember(Name = "DashboardName")]
		private readonly string dashboardName;

		[DataMember(Name = "TabName")]
		private readonly string tabName;

		/// <summary>
		/// No member is marked IsRequired, so a payload that lacks an element deserializes to that
		/// field's default, for example false here or null for the strings.
		/// </summary>
		[DataMember(Name = "IsEmbedded")]
		private readonly bool isEmbedded;

		#endregion

		#region constructor

		/// <summary>
		/// Performs no checks, so null or empty strings are stored as given. Many adjacent
		/// parameters are strings, so swapping two arguments at a call site still compiles and
		/// silently mislabels the log.
		/// </summary>
		public DetailedFieldLogsDTO(
			DateTime datetimeLog,
			string modelId,
			string modelName,
			string tableId,
			string tableName,
			string rangeAddress,
			string fieldId,
			string fieldName,
			string login,
			string firstName,
			string lastName,
			EnumExecutionTypeAudit executionTypeAudit,
			Guid executionGuid,
			string workbookName,
			string workbookPath,
			string machineName,
			string sessionName,
			string distributionId,
			string distributionName,
			string scheduleId,
			string scheduleName,
			string dashboardId,
			string dashboardName,
			string tabName,
			bool isEmbedded)
		{
			this.datetimeLog = datetimeLog;
			this.modelId = modelId;
			this.modelName = modelName;
			this.tableId = tableId;
			this.tableName = tableName;
			this.rangeAddress = rangeAddress;
			this.fieldId = fieldId;
			this.fieldName = fieldName;
			this.login = login;
			this.firstName = firstName;
			this.lastName = lastName;
			this.executionTypeAudit = executionTypeAudit;
			this.executionGuid = executionGuid;
			this.workbookName = workbookName;
			this.workbookPath = workbookPath;
			this.machineName = machineName;
			this.sessionName = sessionName;
			this.distributionId = distributionId;
			this.distributionName = distributionName;
			this.scheduleId = scheduleId;
			this.scheduleName = scheduleName;
			this.dashboardId = dashboardId;
			this.dashboardName = dashboardName;
			this.tabName = tabName;
			this.isEmbedded = isEmbedded;
		}

		#endregion

		#region properties

		public DateTime DatetimeLog => datetimeLog;
		public string ModelId => modelId;
		public string ModelName => modelName;
		public string TableId => tableId;
		public string TableName => tableName;
		public string RangeAddress => rangeAddress;
		public string FieldId => fieldId;
		public string FieldName => fieldName;
		public string Login => login;
		public string FirstName => firstName;
		public string LastName => lastName;
		public EnumExecutionTypeAudit ExecutionTypeAudit => executionTypeAudit;
		public Guid ExecutionGuid => executionGuid;
		public string WorkbookName => workbookName;
		public string WorkbookPath => workbookPath;
		public string MachineName => machineName;
		public string SessionName => sessionName;
		public string DistributionId => distributionId;
		public string DistributionName => distributionName;
		public string ScheduleId => scheduleId;
		public string ScheduleName => scheduleName;
		public string DashboardId => dashboardId;
		public string DashboardName => dashboardName;
		public string TabName => tabName;
		public bool IsEmbedded => isEmbedded;

		#endregion
	}
}
