/*
 * Extension methods giving an edition's translated label and its feature rules. Starter and
 * BusinessEvolution both pass the export, unserialised model, model folder connection and web
 * service model checks, while only BusinessEvolution has unlimited projects and active extensions.
 */
using MyCore.FW.Helper;
using System.Diagnostics.CodeAnalysis;
using MyCore.FW.Classe;
using static MyTranslation.FW.Traduction;
using MyCore.FW;

namespace MyIdentity.BI.MyEnum;

public static class EnumEditionProduitHelper
{
    #region Valeurs

    /// <summary>
    /// Only these two editions have labels; any other value throws ArgumentOutOfRangeException
    /// carrying that value.
    /// </summary>
    public static string GetLibelle(this EnumEditionProduit edition) => edition switch
    {
        EnumEditionProduit.Starter => rs_EditionFreemium,
        EnumEditionProduit.BusinessEvolution => rs_EditionBusiness,
        _ => throw new ArgumentOutOfRangeException(nameof(edition), edition, null)
    };

    public static bool IsAutoriseExport(this EnumEditionProduit edition) => edition.IsIn(EnumEditionProduit.BusinessEvolution, EnumEditionProduit.Starter);
    public static bool IsAutoriseModelesNonSerialised(this EnumEditionProduit edition) => edition.IsIn(EnumEditionProduit.BusinessEvolution, EnumEditionProduit.Starter);
    /// <summary>
    /// Returns 1 for Starter and -1 for every other edition, BusinessEvolution included.
    /// </summary>
    public static int GetNombreConnexionSourcesBrided(this EnumEditionProduit edition) => edition == EnumEditionProduit.Starter ? 1 : -1;
    public static bool IsAutoriseCreationConnexionDossierModele(this EnumEditionProduit edition) => edition.IsIn(EnumEditionProduit.BusinessEvolution, EnumEditionProduit.Starter);
    /// <summary>
    /// Starter, and any edition other than BusinessEvolution, gets false from both limit checks.
    /// </summary>
    public static bool IsNombreProjetsIllimited(this EnumEditionProduit edition) => edition.IsIn(EnumEditionProduit.BusinessEvolution);
    public static bool IsNombreExtensionsActivesIllimited(this EnumEditionProduit edition) => edition.IsIn(EnumEditionProduit.BusinessEvolution);

    /// <summary>
    /// Retourne true si les modèles webService peuvent être utilisés
    /// </summary>
    public static bool IsAutoriseModelesWebService(this EnumEditionProduit edition) => edition.IsIn(EnumEditionProduit.BusinessEvolution, EnumEditionProduit.Starter);

    #endregion
}
