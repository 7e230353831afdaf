/*
 * Immutable description of an FTP server certificate: validity dates, serial number, public key,
 * thumbprint, subject and issuer. The constructor sets every field, and read-only properties
 * expose them. Serialization goes through the private readonly fields marked as data members, not
 * through the properties.
 */
using System;
using System.Runtime.Serialization;

namespace MyMessenger.BI.Service;

[DataContract(Name = "CertificateFTP", Namespace = "TelbeZa.DataContract")]
public sealed class CertificatFTP
{
    public CertificatFTP(DateTime effectiveDateTime, DateTime expirationDateTime, string numeroSerie, string publicKey, string empreinte, string subject, string issuer)
    {
        mEffectiveDateTime = effectiveDateTime;
        mExpirationDateTime = expirationDateTime;
        mNumeroSerie = numeroSerie;
        mPublicKey = publicKey;
        mEmpreinte = empreinte;
        mSubject = subject;
        mIssuer = issuer;
    }

    #region Propriétés

    public DateTime EffectiveDateTime => mEffectiveDateTime;

    public DateTime ExpirationDateTime => mExpirationDateTime;

    public string NumeroSerie => mNumeroSerie;

    public string PublicKey => mPublicKey;

    public string Empreinte => mEmpreinte;

    public string Subject => mSubject;

    public string Issuer => mIssuer;

    #endregion
    #region Attributs

    /// <summary>
    /// Wire names come from these Name values. Renaming a field or property keeps the contract;
    /// changing a Name does not.
    /// </summary>
    [DataMember(Name = "EffectiveDateTime")]
    private readonly DateTime        mEffectiveDateTime;
    [DataMember(Name = "ExpirationDateTime")]
    private readonly DateTime        mExpirationDateTime;
    [DataMember(Name = "SerialNumber")]
    private readonly string          mNumeroSerie;
    /// <summary>
    /// The wire name is _ublicKey exactly as written; a data contract matches members by this
    /// string.
    /// </summary>
    [DataMember(Name = "_ublicKey")]
    private readonly string          mPublicKey;
    [DataMember(Name = "Thumbprint")]
    private readonly string          mEmpreinte;
    [DataMember(Name = "Subject")]
    private readonly string          mSubject;
    [DataMember(Name = "Issuer")]
    private readonly string          mIssuer;

    #endregion
}
