using MyCore.FW.Classe;
using MyTranslation.FW;
using System;

namespace MyKernel.BI.BI.Classe;

/// <summary>
/// Token Drive helper.
/// </summary>
public static class EnumTokenDriveHelper
{
    /// <summary>
    /// Obtenir le libelle.
    /// </summary>
    /// <returns>Le libelle.</returns>
    public static string GetLibelle(this EnumTypeToken token) => token switch
    {
        EnumTypeToken.OAuth => Traduction.rs_APIOneDrive,
        EnumTypeToken.Graph => Traduction.rs_APIGraph,
        _ => throw new ArgumentOutOfRangeException(nameof(token), token, null),
    };
}
