/*
 * Immutable value holding a machine name, a session name and a TSE flag. DataContractSerializer
 * serializes it from its private fields under the names ComputerName, SessionName and IsTSE.
 */
using System.Runtime.Serialization;

namespace MyIdentity.BI.DTO;

[DataContract(Name = "Session", Namespace = "TelbeZa.DataContract")]
public readonly struct SessionDTO
{
    #region Members attributes

    [DataMember(Name = "ComputerName")] private readonly string _machine;
    [DataMember(Name = "SessionName")] private readonly string _session;
    [DataMember(Name = "IsTSE")] private readonly bool _isTSE;

    #endregion

    #region Constructors

    /// <summary>
    /// default(SessionDTO) bypasses this constructor, which leaves both strings null and IsTSE
    /// false.
    /// </summary>
    public SessionDTO(string machine, string session, bool isTSE)
    {
        _machine = machine;
        _session = session;
        _isTSE = isTSE;
    }

    #endregion

    #region Members properties

    public string Machine => _machine;

    public string Session => _session;

    public bool IsTSE => _isTSE;

    #endregion
}
