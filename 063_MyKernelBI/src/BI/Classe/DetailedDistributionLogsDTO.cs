#region Using Directives

using System;
using System.Runtime.Serialization;

#endregion

namespace MyKernel.BI.BI.Classe
{
	/// <summary>
	/// This class allow to transfert data of distribution logs
	/// </summary>
	[DataContract(Name = "DetailedDistributionLogsDTO", Namespace = "TelbeZa.DataContract")]
	public sealed class DetailedDistributionLogsDTO : IDetailedFields
	{
		#region members

		/// <summary>
		/// The DataMember names fix the wire contract in the TelbeZa.DataContract namespace. The
		/// private fields can be renamed freely, but changing a Name breaks clients that read these
		/// entries. The serializer fills these readonly fields directly, without calling the
		/// constructor.
		/// </summary>
		[DataMember(Name = "DatetimeLog")]
		private readonly DateTime datetimeLog;

		[DataMember(Name = "Login")]
		private readonly string login;

		[DataMember(Name = "FirstName")]
		private readonly string firstName;

		[DataMember(Name = "LastName")]
		private readonly string lastName;

		[DataMember(Name = "DistributionId")]
		private readonly string distributionId;

		[DataMember(Name = "DistributionName")]
		private readonly string distributionName;

		[DataMember(Name = "IsError")]
		private readonly bool isError;

		[DataMember(Name = "ScheduleId")]
		private readonly string scheduleId;

		[DataMember(Name = "ScheduleName")]
		private readonly string scheduleName;

		[DataMember(Name = "ExecutionGuid")]
		private readonly Guid executionGuid;

		#endregion

		#region constructor

		/// <summary>
		/// Stores every value as given, with no checks. Null strings and Guid.Empty are kept as
		/// they are.
		/// </summary>
		public DetailedDistributionLogsDTO(
			DateTime datetimeLog,
			string login,
			string firstName,
			string lastName,
			string distributionId,
			string distributionName,
			bool isError,
			string scheduleId,
			string scheduleName,
			Guid executionGuid)
		{
			this.datetimeLog = datetimeLog;
			this.login = login;
			this.firstName = firstName;
			this.lastName = lastName;
			this.distributionId = distributionId;
			this.distributionName = distributionName;
			// IsError is the only flag on a distribution entry. An entry carries no error text,
			// just whether the run failed.
			this.isError = isError;
			this.scheduleId = scheduleId;
			this.scheduleName = scheduleName;
			// ExecutionGuid ties this entry to the other log entries written during the same
			// execution.
			this.executionGuid = executionGuid;
		}

		#endregion

		#region properties

		public DateTime DatetimeLog => datetimeLog;
		public string Login => login;
		public string FirstName => firstName;
		public string LastName => lastName;
		public string DistributionId => distributionId;
		public string DistributionName => distributionName;
		public bool IsError => isError;
		public string ScheduleId => scheduleId;
		public string ScheduleName => scheduleName;
		public Guid ExecutionGuid => executionGuid;

		#endregion
	}
}
