using GalroVik.FW.Interface;
using IxbeRix.RUI.VueModele.Interface;
using MyData.RUI.VueModele.Interface;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyKernel.BI.BI.Classe;
using MyTranslation.FW;

namespace MyData.RUI.VueModele;

/// <summary>
/// The checks of a rename, a paste and an added model: an item that another user edits is left alone, and an added
/// model is loaded with its connection.
/// </summary>
public sealed partial class ProjetDataDC
{
    /// <summary>An item that another user holds cannot be changed: the user is told who holds it, and the change is cancelled.</summary>
    private RetourAvecErreur DemanderReeditionVerrouillageOrAnnuler(IItemProjetVM element, bool isSilencieux)
    {
        if (element is IPartageVM { IsVerrouilleForOthers: true })
            return new RetourAvecErreur(false, string.Format(Traduction.rs_ElementXPeutPasEtreModifieCarUtilise, element.Nom));
        return RetourAvecErreur.OperationReussie;
    }

    /// <summary>The added model is loaded with its connection, as the project's other models are.</summary>
    private IRetourAvecErreur VerifierAssocationDWModele(ItemModeleDataVM item, bool a, bool b, bool c, bool d, bool e) => ChargerModele(item);
}

/// <summary>
/// What the copy and paste of models reads on a model and its fields.
/// </summary>
internal static class ModeleCopieEtats
{
    extension(ItemModeleDataVM item)
    {
        /// <summary>A model of a database connection other than the datawarehouse: it reads the source's tables.</summary>
        public bool IsInterface => item.ObjetBinded.GetConnexionBaseDeDonneeParent() is { IsDatawarehouse: false };
    }

    extension(Champ champ)
    {
        /// <summary>A field of a model that the ETL writes to the datawarehouse.</summary>
        public bool IsDatawarehouse => champ.Owner is Modele { IsDestinationDW: true };
    }
}
