using System.Runtime.Serialization;

namespace MyIdentity.BI.MyEnum;

/// <summary>
/// Énumeration des différentes éditions d'un produit
/// </summary>
[DataContract(Name = "Edition", Namespace = "TelbeZa.DataContract")]
public enum EnumEditionProduit
{
    /// <summary>
    /// Starter
    /// </summary>
    [EnumMember(Value = "Connect")]
    Starter = 0,
    
    /// <summary>
    /// BE
    /// </summary>
    [EnumMember(Value = "Premium")]
    BusinessEvolution = 2,
    // kernel-k-bi: named by MyKernel.BI (063) GestionPermissionsByLicences, appended
    Advanced,
    Professionnel,
    AucuneLimiteEdition = 5,
    Basic = 6,

    /// <summary>
    /// Studio
    /// </summary>
    Studio = 7
}

