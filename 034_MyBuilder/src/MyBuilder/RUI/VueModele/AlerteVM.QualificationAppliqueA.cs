/*
 * Chooses which EnumAlerteAppliqueA scopes an alert may apply to, based on the EnumFonction of the
 * field. The static iterator is lazy. Scopes are produced only as a caller enumerates them, and
 * each enumeration restarts from the top.
 */
using MyBuilder.BI.BI.Classe;
using MyBuilder.Engine.MyEnum;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.RUI.VueModele;
using MyTableur.FW.FW.MyEnum;
using MyTranslation.FW;


namespace MyBuilder.RUI.VueModele;

public partial class AlerteVM : ProprieteSelectedBase, ISelectionAnnulable
{
    #region Propriétés
    #region Properties

    private static IEnumerable<EnumAlerteAppliqueA> GetEnumerateEnumQualification(EnumFonction fonction)
    {
        // MONTANT gets the widest choice: the three general line scopes, plus the scope tied to
        // the identifier of the line the alert is attached to.
        if (fonction == EnumFonction.MONTANT)
        {
            yield return EnumAlerteAppliqueA.TOUTES_LES_LIGNES;
            yield return EnumAlerteAppliqueA.TOUTES_LES_LIGNES_QUI_ONT_UN_IDENTIFIANT;
            yield return EnumAlerteAppliqueA.TOUTES_LES_LIGNES_QUI_ONT_LE_MEME_IDENTIFIANT;
            yield return EnumAlerteAppliqueA.TOUTES_LES_LIGNES_QUI_ONT_LE_MEME_IDENTIFIANT_QUE_LA_LIGNE_A_LAQUELLE_ELLE_EST_RATACHEE;
        }
        else if (fonction == EnumFonction.LIBELLE)
        {
            // LIBELLE allows only the attached-line scope.
            yield return EnumAlerteAppliqueA.TOUTES_LES_LIGNES_QUI_ONT_LE_MEME_IDENTIFIANT_QUE_LA_LIGNE_A_LAQUELLE_ELLE_EST_RATACHEE;
        }
        else if (fonction == EnumFonction.BORNE)
        {
            yield return EnumAlerteAppliqueA.BORNES_DE_GROUPE;
        }
        else
        {
            // Every other function, including any value not tested above, gets the three general
            // scopes without the attached-line one.
            yield return EnumAlerteAppliqueA.TOUTES_LES_LIGNES;
            yield return EnumAlerteAppliqueA.TOUTES_LES_LIGNES_QUI_ONT_UN_IDENTIFIANT;
            yield return EnumAlerteAppliqueA.TOUTES_LES_LIGNES_QUI_ONT_LE_MEME_IDENTIFIANT;
        }
    }
    #endregion

    #endregion
}
