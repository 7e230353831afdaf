using System.Collections.Generic;
using IxbeRix.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Securite.Classe;

/// <summary>
/// The Data editor's checks of rights: the logged user's right on an item, read from the item's sharing rights and
/// the project's users, and whether a right lets that user write.
/// </summary>
internal static class DroitChecker
{
    /// <summary>
    /// The right of the user logged on the project source: their own entry, else the highest of their application
    /// and directory groups' rights.
    /// </summary>
    internal static EnumDroit GetDroitUtilisateurLogue(Droit droit, SourceProjetClient sourceProjet, Projet projet) => droit.GetItemProjetDroitUtilisateur(sourceProjet, projet.GestionUtilisateurs);

    internal static EnumDroit GetDroit(Droit droit, Utilisateur utilisateur, Projet projet) => droit.GetDroitUtilisateur(projet.GestionUtilisateurs, utilisateur);

    /// <summary>
    /// A right from Modification upwards lets the user change the item or add to it.
    /// </summary>
    internal static bool CanEcriture(EnumDroit droit) => droit.IsDroitModification();

    internal static bool EstAutoriseEdition(EnumDroit droit, IEnumerable<IPartageVM> partages) => CanEcriture(droit);

    internal static bool PeutModifier(EnumDroit droit, IEnumerable<IPartageVM> partages) => CanEcriture(droit);

    /// <summary>
    /// Items are dropped into a folder that the user may write to.
    /// </summary>
    internal static bool IsPrioritaireDroit(EnumDroit droit, IEnumerable<IPartageVM> partages) => CanEcriture(droit);

    internal static bool CheckHasDroitPublicationdDossier(EnumDroit droit, IEnumerable<IPartageVM> partages) => CanEcriture(droit);

    /// <summary>
    /// The owner's right, which moves an item even while it is locked.
    /// </summary>
    internal static bool IsDroitPublic(EnumDroit droit) => droit == EnumDroit.Proprietaire;

    /// <summary>
    /// The filters of a shared model are changed with the right to write to the model.
    /// </summary>
    internal static bool IsAllowedToModelePartageModifie(IPartageVM modele, IEnumerable<IPartageVM> partages) => modele != null && CanEcriture(modele.DroitUtilisateurLogued);
}
