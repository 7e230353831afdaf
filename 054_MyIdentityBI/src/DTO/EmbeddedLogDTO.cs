/*
 * Holds an unchangeable log entry: a timestamp, the account id and name, client, project,
 * dashboard guid and name, login, an attributes string, and outcome flags with an error message.
 * The constructor sets every value once, and each one is read back through a matching getter. The
 * struct carries no DataContract or DataMember attributes, so unlike the other DTOs here it
 * declares no serialized names.
 */
using System;

namespace MyIdentity.BI.DTO
{
    public readonly struct EmbeddedLogDTO
    {
        /// <summary>
        /// Date is stored exactly as passed, with its Kind unchanged; nothing here converts it to
        /// UTC or local time.
        /// </summary>
        private readonly DateTime _Date;
        private readonly int _AccountId;
        private readonly string _AccounrName;
        private readonly string _ClientId;
        private readonly string _ProjectName;
        private readonly string _DashBoardGuid;
        private readonly string _DashBoardName;
        private readonly string _Login;
        private readonly string _Attributes;
        private readonly bool _IsPublic;
        /// <summary>
        /// IsSuccess and ErrorMessage are stored independently of each other; nothing here requires
        /// a message on failure or clears it on success.
        /// </summary>
        private readonly bool _IsSuccess;
        private readonly string _ErrorMessage;
        private readonly bool _IsInside;
        private readonly string _ConnectorName;

        public EmbeddedLogDTO(DateTime date, int accountId, string accountName, string clientId, string projectName
            , string dashBoardGuid, string dashBoardName, string login, string attributes, bool isPublic, bool isSuccess
            , string errorMessage, bool isInside, string connectorName)
        {
            this._Date = date;
            this._AccountId = accountId;
            this._AccounrName = accountName;
            this._ClientId = clientId;
            this._ProjectName = projectName;
            this._DashBoardGuid = dashBoardGuid;
            this._DashBoardName = dashBoardName;
            this._Login = login;
            this._Attributes = attributes;
            this._IsPublic = isPublic;
            this._IsSuccess = isSuccess;
            this._ErrorMessage = errorMessage;
            this._IsInside = isInside;
            this._ConnectorName = connectorName;
        }

        public DateTime Date { get { return this._Date; } }
        public int AccountId { get { return this._AccountId; } }
        public string AccountName { get { return this._AccounrName; } }
        public string ClientId { get { return this._ClientId; } }
        public string ProjectName { get { return this._ProjectName; } }
        public string DashBoardGuid { get { return this._DashBoardGuid; } }
        public string DashBoardName { get { return this._DashBoardName; } }
        public string Login { get { return this._Login; } }
        public string Attributes { get { return this._Attributes; } }
        public bool IsPublic { get { return this._IsPublic; } }
        public bool IsSuccess { get { return this._IsSuccess; } }
        public string ErrorMessage { get { return this._ErrorMessage; } }
        public bool IsInside { get { return this._IsInside; } }
        public string ConnectorName { get { return this._ConnectorName; } }
    }
}
