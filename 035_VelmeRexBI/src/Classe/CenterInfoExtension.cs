/*
 * Holds the identity, display name, contact and licence state of one center extension. Five values
 * are fixed once object initialization ends, while the id and the expired and inactive licence
 * flags can change later.
 */
#region

using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

#endregion

namespace VelmeRex.BI.Classe;

[DataContract]
public sealed class CenterInfoExtension
{
    #region Champs

    private string? _id;
    private readonly bool _isExtension;
    private bool _isLicenceLocativeExpired;
    private readonly bool _isLicenseCommercial;
    private bool _isLicenseInactive;
    private readonly string? _name;
    private readonly string _contactExtension;

    #endregion

    #region Constructeurs

    public CenterInfoExtension()
    {
    }

    #endregion

    #region Prop

    /// <summary>
    /// The getter returns the field as it stands, so before any assignment it yields null even
    /// though the property type is non-nullable.
    /// </summary>
    public string IdExtension
    {
        get => _id!;
        set => _id = value;
    }

    public bool IsExtension
    {
        get => _isExtension;
        init => _isExtension = value;
    }

    public bool IsLicenceLocativeExpired
    {
        get => _isLicenceLocativeExpired;
        set => _isLicenceLocativeExpired = value;
    }

    public bool IsLicenseCommercial
    {
        get => _isLicenseCommercial;
        init => _isLicenseCommercial = value;
    }

    public bool IsLicenseInactive
    {
        get => _isLicenseInactive;
        set => _isLicenseInactive = value;
    }

    public string? Name
    {
        get => _name!;
        init => _name = value;
    }

    /// <summary>
    /// The init accessor stores whatever it receives, so a null passed here is returned unchanged
    /// by the getter.
    /// </summary>
    public string? ContactExtension
    {
        get => _contactExtension!;
        init => _contactExtension = value!;
    }
    #endregion
}
