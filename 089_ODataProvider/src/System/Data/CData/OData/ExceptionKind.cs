using EvdeFen.Sql;
using System.Data.Common;

namespace System.Data.CData.OData {
    /// <summary>
    /// OtherError is 0, so default(ExceptionKind) is OtherError. Values follow declaration order,
    /// so inserting a kind renumbers every kind after it.
    /// </summary>
    public enum ExceptionKind {
        OtherError,          //identify other error
        ConfigurationError,  //identify configuration error, e.g. String out of System.Data.CData.OData Required.
        AuthenticationError, //identify usually 401 error
        SqlSyntaxError,      //identify error on invalid syntax in query
        NetworkError,        // identify error on network Glitch
        PermissionsError,    //identify error on unathorized account
        ApiLimitError,       // identify error Api Limit usage
        CertValidation,      // identify error on Certificate Validation
        DynamicsSQL,         // Indentify error on having incompatible SQL with Microsoft Dynamics
    }
}
