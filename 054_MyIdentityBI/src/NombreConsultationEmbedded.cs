/*
 * Two immutable int wrappers for embedded use: an allowed access count, built from a licence count
 * or a plain int, and a consultation count. Each serializes its single value as Count under its
 * own contract name. Mixed <= and >= operators compare a consultation count with an allowed count,
 * in either operand order, by their int values.
 */
using System.Runtime.Serialization;

namespace MyIdentity.BI;

[DataContract(Name = "CountAllowedAccessEmbedded", Namespace = "TelbeZa.DataContract")]
public readonly struct NombreAccesAutorisedEmbedded
{
    #region Members global.license
    [DataMember(Name = "Count")]
    private readonly int _nbAccess;
    #endregion

    #region constructor
    public NombreAccesAutorisedEmbedded(NombreLicenceEmbedded nbLicence)
    {
        // Takes NombreLicence from the licence count, so the allowed access count equals the
        // number of licences.
        _nbAccess = nbLicence.NombreLicence;
    }

    public NombreAccesAutorisedEmbedded(int nbAccess)
    {
        _nbAccess = nbAccess;
    }

    #endregion

    #region Complément a int

    public int NombreAcces => _nbAccess;


    /// <summary>
    /// Formats the wrapped int; for example, 1234 with "N0" and an invariant provider gives
    /// "1,234".
    /// </summary>
    public string ToString(string format, IFormatProvider provider)
    {
        return NombreAcces.ToString(format, provider);
    }

    #endregion
}

[DataContract(Name = "CountConsultEmbedded", Namespace = "TelbeZa.DataContract")]
public readonly struct NombreConsultationEmbedded(int nbre)
{
    #region Members global.license

    [DataMember(Name = "Count")]
    private readonly int _nbConsultation = nbre;

    #endregion
    #region Complément a int

    public int NombreConsultation => _nbConsultation;


    public string ToString(string format, IFormatProvider provider)
    {
        return NombreConsultation.ToString(format, provider);
    }

    /// <summary>
    /// All four operators are defined here, covering both operand orders; with 5 consultations and
    /// 5 allowed accesses, each of them returns true.
    /// </summary>
    public static bool operator <=(NombreConsultationEmbedded a, NombreAccesAutorisedEmbedded b)
    {
        return a.NombreConsultation <= b.NombreAcces;
    }

    public static bool operator >=(NombreConsultationEmbedded a, NombreAccesAutorisedEmbedded b)
    {
        return a.NombreConsultation >= b.NombreAcces;
    }

    public static bool operator <=(NombreAccesAutorisedEmbedded a, NombreConsultationEmbedded b)
    {
        return a.NombreAcces <= b.NombreConsultation;
    }

    public static bool operator >=(NombreAccesAutorisedEmbedded a, NombreConsultationEmbedded b)
    {
        return a.NombreAcces >= b.NombreConsultation;
    }

    #endregion
}
