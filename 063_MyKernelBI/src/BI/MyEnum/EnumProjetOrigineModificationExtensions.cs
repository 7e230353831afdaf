/*
 * Builds the notice shown when the project being worked on has been changed. It holds the base
 * sentence and an origin line, then an optional line naming who made the change. For some products
 * it ends with a warning of disconnection and return to the home screen.
 */
using MyCore.FW.Helper;
using MyIdentity.BI.MyEditeur.MyEnum;

using MyKernel.BI.Classe;

using MyTranslation.FW;

namespace MyKernel.BI.BI.MyEnum;

public static class EnumProjetOrigineModificationExtensions
{
    public static string ToMessageProjetModifiedConsequence(this EnumProjetOrigineModification origine, EnumProduit enumProduit, Jeton jetonModifcateur)
    {
        string retour = Traduction.rs_LeProjetSurLequelVousTravaillezAEteModifie;

        // Each origin adds a line of the form "   - Origine : text", with the text's first
        // character lowered. An origin with no case throws before anything else is added.
        switch (origine)
        {
            case EnumProjetOrigineModification.ImportExtension:
                retour += Environment.NewLine + "   - " + Traduction.rs_Origine + " : " +
                          Traduction.rs_ImportDUneExtension.SetFirstCharToLower();
                break;
            
            case EnumProjetOrigineModification.MajIdentifiantsModels:
                retour += Environment.NewLine + "   - " + Traduction.rs_Origine + " : " +
                          Traduction.rs_MajIdentifiantsModelsDuProjet.SetFirstCharToLower();
                break;

            case EnumProjetOrigineModification.SuppressionExtension:
                retour += Environment.NewLine + "   - " + Traduction.rs_Origine + " : " +
                          Traduction.rs_SuppressionExtension.SetFirstCharToLower();
                break;

            default:
                throw new ArgumentOutOfRangeException(nameof(origine), origine, null);
        }

        if (!string.IsNullOrEmpty(jetonModifcateur.NomUtilisateur))
        {
            retour += Environment.NewLine + "   - " + Traduction.rs_Par + " : " + jetonModifcateur.NomUtilisateur;
        }

        // Products not listed here, such as Center or ViewerPlus, fall through because there is no
        // default, so the message ends after the origin or user line and no exception is raised.
        // The warning is preceded by a blank line.
        switch (enumProduit)
        {
            case EnumProduit.EditeurVisualisation:
            case EnumProduit.Data:
            case EnumProduit.ETL:
            case EnumProduit.EditeurCreation:
            case EnumProduit.Messenger:
            case EnumProduit.MessengerRun:
            case EnumProduit.Administrator:
                retour += Environment.NewLine + Environment.NewLine + Traduction.rs_VousAllezEtreDeconnectedRedirigedVersEcranAccueil;
                break;
        }

        return retour;
    }
}
