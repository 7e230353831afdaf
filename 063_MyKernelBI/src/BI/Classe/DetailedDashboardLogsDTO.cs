/*
 * Records one dashboard view log entry: time, login and names, dashboard id and name, tab, an
 * execution Guid and an embedded flag. It is passed across a data contract as an unchanging value.
 * All nine values are set in the constructor into readonly fields, and the properties only read
 * them back.
 */
using System;
using System.Runtime.Serialization;

namespace MyKernel.BI.BI.Classe
{
    [DataContract(Name = "DetailedDashboardLogsDTO", Namespace = "TelbeZa.DataContract")]
    public sealed class DetailedDashboardLogsDTO : IDetailedFields
    {
        /// <summary>
        /// The DataMember attributes sit on the private fields, so the data contract serializer
        /// reads and writes these fields directly. The get-only properties are not part of the
        /// contract.
        /// </summary>
        [DataMember(Name = "DatetimeLog")] private readonly DateTime _datetimeLog;

        [DataMember(Name = "Login")] private readonly string _login;

        [DataMember(Name = "FirstName")] private readonly string _firstname;

        [DataMember(Name = "LastName")] private readonly string _lastname;

        [DataMember(Name = "DashboardId")] private readonly string _dashboardId;

        [DataMember(Name = "DashboardName")] private readonly string _dashboardName;

        [DataMember(Name = "TabName")] private readonly string _tabName;

        [DataMember(Name = "ExecutionGuid")] private readonly Guid _executionGuid;

        [DataMember(Name = "IsEmbedded")] private readonly bool _isEmbedded;

        /// <summary>
        /// Values are stored as given, with no checks, so null strings go through to the serialized
        /// form as they are.
        /// </summary>
        public DetailedDashboardLogsDTO(DateTime datetimeLog, string login, string firstName, string lastName, string dashboardId, string dashboardName, string tabName, Guid executionGuid, bool isEmbedded)
        {
            _datetimeLog = datetimeLog;
            _login = login;
            _firstname = firstName;
            _lastname = lastName;
            _dashboardId = dashboardId;
            _dashboardName = dashboardName;
            _tabName = tabName;
            _executionGuid = executionGuid;
            _isEmbedded = isEmbedded;
        }

        public DateTime DatetimeLog => _datetimeLog;

        public string Login => _login;

        public string FirstName => _firstname;

        public string LastName => _lastname;

        public string DashboardId => _dashboardId;

        public string DashboardName => _dashboardName;

        public string TabName => _tabName;

        public Guid ExecutionGuid => _executionGuid;

        public bool IsEmbedded => _isEmbedded;
    }
}
