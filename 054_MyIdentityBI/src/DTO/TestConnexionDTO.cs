/*
 * Result of a connection test, carrying a success flag, a message and a detail, serialized with
 * lowercase member names.
 */
using System.Runtime.Serialization;

namespace MyIdentity.BI.DTO;

[DataContract]
public sealed class TestConnexionDTO
{
    #region Constructors

    public TestConnexionDTO(bool isOperationReussie, string message, string detail)
    {
        Succes = isOperationReussie;
        Message = message;
        Detail = detail;
    }

    /// <summary>
    /// Leaves Succes false, and Message and Detail null, until they are set.
    /// </summary>
    public TestConnexionDTO() { }

    #endregion

    #region Members properties

    [DataMember(Name = "succes")]
    public bool Succes { get; set; }

    [DataMember(Name = "message")]
    public string Message { get; set; }

    [DataMember(Name = "detail")]
    public string Detail { get; set; }

    #endregion
}
